/*
 * Shows a scene minimap panel: it loads the current map's sprite, places the player arrow, up to
 * three teammate dots, quest-giver icons, NPC and monster name labels and a dungeon guide marker,
 * and reports player and cursor positions in scene coordinates. World and server positions are
 * placed through ConvertCoordinate, which maps scene display coordinates onto the map sprite's
 * local space and, for the two diagonal map types, rotates them by 45°; GetCursorGamePos goes the
 * other way, from the mouse to scene coordinates. Awake finds the child widgets and subscribes to
 * five client events, OnRemove unsubscribes them, and OnShow rebuilds the markers. Update
 * refreshes the cursor text, the player arrow, late-resolving NPC names and teammate names every
 * frame. Clicking the map walks there by AI; double-clicking sends a fly request to the server.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using FenteDex;
using T3Sheets;
using GalsaTix;
using Common;
public class UISceneMapPanel : GameUIPanelBase
{
	private UILabel mPlayerPosLabel;
	private UILabel mCursorPosLabel;
	private UISprite mSceneMap;
	private GameObject mPlayerIcon;
	private GameObject mSceneMapObj;
	/// <summary>
	/// Name sources for the teammate dots; index i lines up with mMatesList[i] and mNameLabels[i],
	/// and Awake adds three entries to each.
	/// </summary>
	private List<GalsaTix.StringText> mNames = new List<GalsaTix.StringText>();
	
	/// <summary>
	/// Shared scratch buffer; every writer resets Length to 0 first, so its content is only valid
	/// until the next format call.
	/// </summary>
	private StringBuilder mStrBuilder = new StringBuilder(32);
	private string mPlayerPosStr = string.Empty;
	private string mCursorPosStr = string.Empty;
	private string mOutSceneStr = string.Empty;

	/// <summary>
	/// Number of leading entries in mMatesList used by teammates, set by resetMatePos and read by
	/// the name loop in Update.
	/// </summary>
	private byte mMatesCount;
	private Vector3 mPlayerScenePos;
	/// <summary>
	/// True while the pointer hovers the map, set by OnHover; it gates the cursor readout in
	/// Update.
	/// </summary>
	private bool mIsOnMap;
	private ushort mapId;
	/// <summary>
	/// Scene size taken from the main camera's CameraState; ConvertCoordinate divides by these and
	/// GetCursorGamePos scales by them, so they need nonzero values from SetSceneSize.
	/// </summary>
	private int mSceneWidth;
	private int mSceneHeight;
	/// <summary>
	/// Quest-giver icons, destroyed and rebuilt as a whole by SetMissionGiverIcon.
	/// </summary>
	private List<GameObject> mMissionObjList;

	/// <summary>
	/// NPC and monster labels, destroyed and rebuilt by resetNpcName; Update also appends labels
	/// for NPCs whose names arrive late.
	/// </summary>
	private List<GameObject> mNameObjList;

	private GameObject mDungeonGuideObj;

	/// <summary>
	/// Scratch vector reused by every placement; ConvertCoordinate overwrites it in place.
	/// </summary>
	private Vector3 mTempVec3 = Vector3.zero;
	/// <summary>
	/// ConvertCoordinate writes only x and y here, so every converted point comes out with z = -10.
	/// </summary>
	private Vector3 mConvertVec3 = new Vector3(0, 0, -10);

	private List<GameObject> mMatesList = new List<GameObject>();

	private List<UILabel> mNameLabels = new List<UILabel>();
	
	void Awake()
	{
		// 坐标前面的字
		mPlayerPosStr = 
			GalsaTix.StringManagerParser.instance().GetStaticStringVal("PlayPos");
		mCursorPosStr = 
			GalsaTix.StringManagerParser.instance().GetStaticStringVal("CursorPos");
		mOutSceneStr = 
			GalsaTix.StringManagerParser.instance().GetStaticStringVal("OutScene");
		
		GameObject go = null;
		// 玩家坐标文本
		go = ObjectCommon.GetChild(gameObject, "l2");
		if (null != go)
		{
			mPlayerPosLabel = go.GetComponent<UILabel>();
		}
		// 鼠标坐标文本
		go = ObjectCommon.GetChild(gameObject, "l1");
		if (null != go)
		{
			mCursorPosLabel = go.GetComponent<UILabel>();
		}
		// 场景地图
		go = ObjectCommon.GetChild(gameObject, "Scene_map/s1", true);
		if (null != go)
		{
			mSceneMap = go.GetComponent<UISprite>();
		}
		// 关闭按钮
		go = ObjectCommon.GetChild(gameObject, "b1");
		if (null != go)
		{
			ExUIButton cloceButton = go.GetComponent<ExUIButton>();
			if (null != cloceButton)
			{
				cloceButton.OnButtonClick += OnButtonCloseClick;
			}
		}
		// 玩家位置
		mPlayerIcon = ObjectCommon.GetChild(gameObject, "Scene_map/s2", true);
		// 添加NPC
		mSceneMapObj = ObjectCommon.GetChild(gameObject, "Scene_map", true);
		if (mSceneMapObj != null)
		{
			// Listener on the map root: hover drives the cursor readout, a click walks there, a
			// double-click flies.
			UIEventListener mSceneMapObjListener = mSceneMapObj.AddComponent<UIEventListener>();
			mSceneMapObjListener.onHover = OnHover;
			mSceneMapObjListener.onDoubleClick = OnGMFly;
			mSceneMapObjListener.onClick = OnGotoPlace;
		}
		// 加载人物坐标
		for (byte i = 1; i <= 3; ++i)
		{
			mStrBuilder.Length = 0;
			mStrBuilder.AppendFormat("tm{0}", i.ToString());
			GameObject mateDot = ObjectCommon.GetChild(gameObject, mStrBuilder.ToString());
			UIEventListener dotListener = mateDot.AddComponent<UIEventListener>();
			dotListener.onHover = OnMateHover;
			
			mMatesList.Add(mateDot);
			
			go = ObjectCommon.GetChild(mateDot, "l1");
			if (null != go)
			{
				UILabel nameLabel = go.GetComponent<UILabel>();
				mNameLabels.Add(nameLabel);
			}
			mNames.Add(new GalsaTix.StringText());
		}
		// Cached so OnShow can tell whether the map changed and reload the sprite only then.
		mapId = Singleton<GameClient>.Instance.MapID;
		// 设置地图大小
		SetSceneSize();
		// 加载当前地图
		SetSceneMap();
		// 挂载npc图标
		mMissionObjList = new List<GameObject>();
		mNameObjList = new List<GameObject>();


		// Each handler added here is removed in OnRemove; the two lists must stay matched.
		RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEUIFreshSceneMap, OnFreshQuestIcon);
		RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEUIFreshSceneMapNpc, OnNpcNameReset);
		RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEUITeamMemPositionChanged, OnTeamMatesPosChanged);
		RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GELoadSceneEnd, OnLoadSceneComplete);
		RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUIDUNDEONGGUIDE, OnDungeonGuide);
	}
	void Start () {
	
	}

	void Update()
	{
		// 鼠标指向地图上鼠标业务坐标点
		if (mIsOnMap)
		{
			Vector3 cursorGamePos = GetCursorGamePos();
			// 出场景判断
			if ((int)cursorGamePos.x <= mSceneWidth && 
			    (int)cursorGamePos.x >= 0 &&
			    (int)cursorGamePos.y <= mSceneHeight &&
			    (int)cursorGamePos.y >= 0)
			{
				mStrBuilder.Length = 0;
				mStrBuilder.AppendFormat("{0} : {1} , {2}", 
				                         mCursorPosStr, 
				                         (int)cursorGamePos.x, 
				                         (int)cursorGamePos.y);
				mCursorPosLabel.text = mStrBuilder.ToString();
			}
			else
			{
				mStrBuilder.Length = 0;
				mStrBuilder.AppendFormat("{0} : {1}",
				                         mCursorPosStr, 
				                         mOutSceneStr);
				mCursorPosLabel.text = mStrBuilder.ToString();
			}
		}
		// 设置玩家脚下坐标文本
		if (mPlayerIcon != null)
		{
			SetPlayerIconPos();
		}

		if(Singleton<DungeonManager>.GetInstance().DungeonPlaying()){
			UpdateFaunaMap();
		}

		//遍历npc图标
		Dictionary<uint, MapNpcInfo> mapNpcInfo = Singleton<MapNpcManger>.GetInstance().MapNpcList;
		// Adds labels for NPCs whose name string wasn't available at the last resetNpcName; once
		// alreadyGet is set the NPC is skipped on later frames, so each label is built once.
		foreach(var npcInfo in mapNpcInfo){
			if(npcInfo.Value.alreadyGet){
				continue;
			}
			string loadedText = string.Empty;
			// A lookup that still fails leaves alreadyGet false, so the NPC is retried next frame
			// without creating an object.
			if(!StringManagerClient.instance().getString(npcInfo.Value.strId, ref loadedText)){
				continue;
			}
			GameClient.ServerPosToClientPos((int)npcInfo.Value.pos.x,(int)npcInfo.Value.pos.y,0, ref mTempVec3.x, ref mTempVec3.y, ref mTempVec3.z);
			ConvertCoordinate(ref mTempVec3);
			
			uint strId = npcInfo.Value.strId;

			string strText = string.Empty;

			npcInfo.Value.alreadyGet = StringManagerClient.instance().getString(strId,ref strText);
			
			GameObject objNpcName = NGUITools.AddChild(mSceneMapObj);
			
			if(null!=objNpcName && npcInfo.Value.alreadyGet)
			{
				ExUIRichLabel richLabel = objNpcName.AddComponent<ExUIRichLabel>();
				richLabel.font = mCursorPosLabel.font;
				richLabel.maxWidth = 50;

				strText = string.Format("<S=TagNPC>{0}</S>", GetShortNpcName(strText));
				//传送点信息赋值给超链接
				mStrBuilder.Length = 0;
				// The link carries the map id, the NPC's server position and its dictionary key,
				// followed by the styled short name.
				mStrBuilder.AppendFormat("<E=28,{0},{1},{2},{3}>{4}</E>", 
				                         Singleton<GameClient>.GetInstance().MapID.ToString(),
				                         npcInfo.Value.pos.x.ToString(),
				                         npcInfo.Value.pos.y.ToString(),
				                         npcInfo.Key.ToString(),
				                         strText);
				richLabel.text = mStrBuilder.ToString();

				richLabel.transform.localPosition = new Vector3(mTempVec3.x, mTempVec3.y, -10);
			}
			mNameObjList.Add(objNpcName);
		}
		// Only the first mMatesCount entries are live; a name is re-read only while its StringText
		// reports NeedUpdate.
		for (byte i = 0; i < mMatesCount; ++i)
		{
			// 如果有更新，重新设置队友名字
			if (0 != mNames[i].StrId && mNames[i].NeedUpdate)
			{
				if (mNames[i].GetString())
				{
					string mateName = mNames[i].StrText;
					// Cuts at the first '$', e.g. "Ann$2" becomes "Ann"; unlike GetShortNpcName, a
					// leading '$' leaves an empty name.
					int index = mateName.IndexOf("$");
					if (-1 != index)
					{
						mateName = mateName.Substring(0, index);
					}
					mNameLabels[i].text = mateName;
				}
			}
		}
	}

	private void UpdateFaunaMap()
	{
	}
	/// <summary>
	/// View size will read really view 
	/// </summary>
	/// <param name="eve"></param>
	private void OnLoadSceneComplete(ClientEvent eve)
	{
		SetSceneSize();
	}

	/// <summary>
	/// Runs from Awake, OnShow and after each scene load; if the main camera has no CameraState the
	/// previous size is kept.
	/// </summary>
	private void SetSceneSize()
	{
		CameraState cameraState = Camera.main.gameObject.GetComponent<CameraState>();
		if (cameraState != null)
		{
			mSceneWidth = cameraState.mWidth;
			mSceneHeight = cameraState.mHeight;
		}
	}

	private string GetShortNpcName(string value)
	{
		// Example: "Guard$North" returns "Guard"; with no '$', or a '$' at index 0, the whole
		// value is returned.
		int index = value.IndexOf('$');

		string shorName = string.Empty;

		if(index > 0)
		{
			shorName = value.Substring(0,index);
		}else
		{
			shorName = value;
		}

		return shorName;
	}
	
	private void OnFreshQuestIcon(ClientEvent eve)
	{
		SetMissionGiverIcon();
	}
	
	private void SetPlayerIconPos()
	{
		CharacterEntity entity =  Singleton<EntityManager>.GetInstance().GetUserEntity();
		if (entity == null)
			return;
		
		// The text shows the display point's z before its x, matching ConvertCoordinate, which
		// puts z on the horizontal axis.
		mPlayerScenePos = SceneManager.GetInstance().GetScene2ShowPoint(entity.GetPosition());

		mStrBuilder.Length = 0;
		mStrBuilder.AppendFormat("{0} : {1} , {2}", mPlayerPosStr, (int)mPlayerScenePos.z, (int)mPlayerScenePos.x);
		mPlayerPosLabel.text = mStrBuilder.ToString();

		
		// The icon position starts again from the raw entity position, since ConvertCoordinate
		// applies GetScene2ShowPoint itself.
		mPlayerScenePos = entity.GetPosition();
		ConvertCoordinate(ref mPlayerScenePos);
		mPlayerIcon.transform.localPosition = mPlayerScenePos;

		Vector3 angle =  entity.GetInstance().InstanceObject.transform.eulerAngles;

		// Each map type has its own base angle (-45 for RightTop, -135 for LeftTop, otherwise
		// -90), from which the entity's yaw is subtracted; e.g. yaw 30 on a RightTop map gives
		// -75.
		if(SceneManager.GetInstance().GetSceneType(mapId) == SceneMapInfo.MapType.RightTop)
		{
			mPlayerIcon.transform.localEulerAngles = new Vector3(0,0,-45 - angle.y);
		}else if(SceneManager.GetInstance().GetSceneType(mapId) == SceneMapInfo.MapType.LeftTop)
		{
			mPlayerIcon.transform.localEulerAngles = new Vector3(0,0,-135 - angle.y);
		}else
		{
			mPlayerIcon.transform.localEulerAngles = new Vector3(0,0,-90 - angle.y);
		}
	}
	
	/// <summary>
	/// Returns the cursor in scene coordinates: the sprite's left/top corner (min) and right/bottom
	/// corner (max) are projected to screen, and the mouse's fraction across that span is scaled by
	/// the scene size. Example: min (100,500), max (500,100) gives span (400,-400); mouse (300,200)
	/// yields x = 0.5 * mSceneWidth and y = 0.75 * mSceneHeight, so y grows as the mouse moves
	/// down.
	/// </summary>
	private Vector3 GetCursorGamePos()
	{
		// 鼠标坐标（UI空间）
		Vector3 m = UnityEngine.Input.mousePosition;
		// 计算地图左下角的屏幕坐标
		Vector3 mapPos = mSceneMap.transform.position;
		Vector3 min = mapPos;
		min.x -= mSceneMap.transform.lossyScale.x / 2;
		min.y += mSceneMap.transform.lossyScale.y / 2;
		min = GameUICursor.instance.uiCamera.WorldToScreenPoint(min);
		
		Vector3 max = mapPos;
		max.x += mSceneMap.transform.lossyScale.x / 2;
		max.y -= mSceneMap.transform.lossyScale.y / 2;
		max = GameUICursor.instance.uiCamera.WorldToScreenPoint(max);
		
		// 偏移坐标原点
		max -= min;
		// 求鼠标点在UI空间下的地图坐标（左下角为原点）
		Vector3 mm = new Vector3();
		mm.x = ((m.x - min.x) * (1 / max.x)) * mSceneWidth;
		mm.y = ((m.y - min.y) * (1 / max.y)) * mSceneHeight;

		// Diagonal maps rotate the point by +45° (RightTop) or -45° (LeftTop), shift it by a
		// quarter of the scene size times √2 and scale by √2; mSceneWidth / 4 is integer division,
		// e.g. 1026 becomes 256, before the float multiply.
		if(SceneManager.GetInstance().GetSceneType(mapId) == SceneMapInfo.MapType.RightTop)
		{
			Vector3 mmBack = new Vector3(mm.x ,mm.y ,0);

			mm.x =  (Mathf.Cos(45.0f / 180*Mathf.PI) * mmBack.x - 
			         Mathf.Sin(45.0f / 180* Mathf.PI) * mmBack.y - 
			         mSceneWidth /4 * Mathf.Sqrt(2)) * Mathf.Sqrt(2);

			mm.y =  (Mathf.Sin(45.0f / 180*Mathf.PI) * mmBack.x + 
			         Mathf.Cos(45.0f / 180* Mathf.PI) * mmBack.y +
			         mSceneHeight/4 * Mathf.Sqrt(2)) * Mathf.Sqrt(2);
		}
		else if(SceneManager.GetInstance().GetSceneType(mapId) == SceneMapInfo.MapType.LeftTop)
		{
			Vector3 mmBack = new Vector3(mm.x ,mm.y ,0);

			
			mm.x =  (Mathf.Cos(-45.0f / 180*Mathf.PI) * mmBack.x - 
			         Mathf.Sin(-45.0f / 180* Mathf.PI) * mmBack.y - 
			         mSceneWidth /4 * Mathf.Sqrt(2)) * Mathf.Sqrt(2);

			mm.y =  (Mathf.Sin(-45.0f / 180*Mathf.PI) * mmBack.x + 
			         Mathf.Cos(-45.0f / 180* Mathf.PI) * mmBack.y +
			         mSceneHeight / 4 * Mathf.Sqrt(2)) * Mathf.Sqrt(2);
		}



		return mm;
	}
	
	// 地图类型
	private void SetSceneMap()
	{
		// The scene name serves as both the atlas name and the sprite name.
		string scenceMapText = SceneManager.GetInstance().GetSceneName(mapId);
		if (mSceneMap != null)
		{
			// 切换场景
			UIAtlas atlas = UIResourceManager.instance
				.GetResource<UIAtlas>(scenceMapText, SceneMapLoadComplete);
			// When the atlas isn't ready, nothing changes now; SceneMapLoadComplete was passed as
			// the load callback and runs this method again.
			if (atlas != null)
			{
				mSceneMap.atlas = atlas;
				mSceneMap.spriteName = scenceMapText;
				mSceneMap.enabled = true;
			}
			else
			{
				return;
			}
		}
	}
	
	private void SceneMapLoadComplete(AssetCollectDepEx assetDep)
	{
		SetSceneMap();
	}
	
	void OnHover(GameObject go, bool isHover)
	{
		// Hover is ignored while the component is disabled; leaving the map resets the label to
		// the out-of-scene text.
		if (enabled && isHover)
		{
			mIsOnMap = true;
		}
		else
		{
			mIsOnMap = false;
			mStrBuilder.Length = 0;
			mStrBuilder.AppendFormat("{0} : {1}",
			                         mCursorPosStr,
			                         mOutSceneStr);
			mCursorPosLabel.text = mStrBuilder.ToString();
		}
	}

	void OnMateHover(GameObject go, bool isHover)
	{
		if (isHover)
		{
			ObjectCommon.GetChild(go, "l1").SetActive(true);
		}
		else
		{
			ObjectCommon.GetChild(go, "l1").SetActive(false);
		}
	}
	
	public override void OnClose()
	{
		
	}

	/// <summary>
	/// Drops references and unregisters the five handlers added in Awake.
	/// </summary>
	public override void OnRemove()
	{
		mPlayerPosLabel = null;
		mCursorPosLabel = null;
		mPlayerPosStr = string.Empty;
		mCursorPosStr = string.Empty;
		mOutSceneStr = string.Empty;
		mSceneMap = null;
		mPlayerIcon = null;
		mSceneMapObj = null;
		mNames = null;
		mMatesCount = 0;
		mIsOnMap = false;
		mapId = 0;
		mSceneWidth = 0;
		mSceneHeight = 0;
		mMissionObjList = null;
		mNameObjList = null;
		mMatesList = null;
		mNameLabels = null;
		RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GEUIFreshSceneMap, OnFreshQuestIcon);
		RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GEUIFreshSceneMapNpc, OnNpcNameReset);
		RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GEUITeamMemPositionChanged, OnTeamMatesPosChanged);
		RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GELoadSceneEnd, OnLoadSceneComplete);
		RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUIDUNDEONGGUIDE, OnDungeonGuide);
	}
	
	/// <summary>
	/// The map sprite and scene size are refreshed before the markers are placed, since each
	/// placement goes through ConvertCoordinate.
	/// </summary>
	public override void OnShow()
	{
		ushort id = Singleton<GameClient>.Instance.MapID;
		if (mapId != id)
		{
			mapId = id;
			// 替换地图资源
			SetSceneMap();
		}
		// 同步大小
		SetSceneSize();
		// 挂载图标
		SetMissionGiverIcon();
		// 挂载所有NPC名称
		resetNpcName();
		resetMatePos();
	}

	private void OnTeamMatesPosChanged(ClientEvent eve)
	{
		resetMatePos();
	}

	/// <summary>
	/// Double-click: the cursor's scene y becomes world x and its x becomes world z, the same axis
	/// pairing ConvertCoordinate uses; the point is mapped back through GetShowPoint2Scene and
	/// sampled for ground height.
	/// </summary>
	void OnGMFly(GameObject go)
	{
		AIController.GetInstance().Stop();
		Vector3 mmPos = GetCursorGamePos();
		Vector3 worldPos = new Vector3(
			mmPos.y, // z
			0,
			mmPos.x  //x
			);
		worldPos = SceneManager.GetInstance().GetShowPoint2Scene(worldPos);
		worldPos.y = SceneManager.GetInstance().GetHeight(worldPos);
		// Ground heights under 5 cancel the request; otherwise coordinates are truncated to whole
		// units and y is raised by one before sending with orientation 0 on the current map.
		if (worldPos.y < 5)
		{
			Debug.Log(" So low !! ");
			return;
		}
		
		float x = (int)worldPos.x;
		float y = (int)(worldPos.y + 1);
		float z = (int)worldPos.z;
		float orentation = 0.0f;
		bool toEntryPos = true;
		
		ushort mapId = Singleton<GameClient>.GetInstance().MapID;
		T3MsgHandle.MsgEntity.C2SFlyPlayer(x, y, z, orentation, mapId, toEntryPos);
	}

	/// <summary>
	/// Single click: same axis swap as OnGMFly but without the GetShowPoint2Scene step, then the AI
	/// walks to the sampled ground point.
	/// </summary>
	void OnGotoPlace(GameObject go)
	{
		Vector3 mmPos = GetCursorGamePos();
		Vector3 cursorPos = new Vector3(mmPos.y, 0, mmPos.x);
		cursorPos.y = SceneManager.GetInstance().GetHeight(cursorPos);
		AIController.GetInstance().MoveToPosByAI(cursorPos);
	}
	
	/// <summary>
	/// The panel does not hide itself here; it raises GEShowWindow naming this panel and leaves the
	/// rest to that event's listeners.
	/// </summary>
	private void OnButtonCloseClick()
	{
		ClientEvent evt = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
		if (evt != null)
		{
			evt.SetID(Common.GameEventID.GEShowWindow);
			evt.AddParameter("PSM_SceneMap");
			RealSingleton<ClientEventManager>.Instance.PushEvent(evt);
		}
	}

	/// <summary>
	/// Walks the four team slots, skipping empty ones (NameId 0) and the local player's own index,
	/// and packs the rest into the dots in order. A mate on another map still takes a dot and gets
	/// a position and name id, but the dot is deactivated.
	/// </summary>
	void resetMatePos()
	{
		mMatesCount = 0;
		for (byte teamIndex = 0; teamIndex < 4; ++teamIndex)
		{
			// teamMateCount holds the slot's name id, not a count.
			int teamMateCount = TeamManager.GetInstance().TeamMates[teamIndex].NameId;
			if (teamMateCount == 0)
			{
				continue;
			}
			if (teamIndex == TeamManager.GetInstance().GetMIndex())
			{
				continue;
			}
			
			ObjectCommon.SetActive(mMatesList[mMatesCount], TeamManager.GetInstance().TeamMates[teamIndex].mapId == Singleton<GameClient>.Instance.MapID);
			

			GameClient.ServerPosToClientPos(TeamManager.GetInstance().TeamMates[teamIndex].posX, 
			                                TeamManager.GetInstance().TeamMates[teamIndex].posY, 0, 
			                                ref mTempVec3.x, ref mTempVec3.y, ref mTempVec3.z);
			ConvertCoordinate(ref mTempVec3);
			mMatesList[mMatesCount].transform.localPosition = mTempVec3;
			
			// 无需解析队友名字
			mNames[mMatesCount].SetId(TeamManager.GetInstance().TeamMates[teamIndex].NameId);

			// Name labels start hidden; OnMateHover shows them and Update fills in the text once
			// the name resolves.
			mNameLabels[mMatesCount].gameObject.SetActive(false);

			mMatesCount++;
		}
		// Leftover dots, e.g. the third when only two others are in the team, are hidden.
		for (byte i = mMatesCount; i < 3; ++i)
		{
			ObjectCommon.SetActive(mMatesList[i], false);
		}
	}

	//Mission Icon
	private void IconLoadComplete(AssetCollectDepEx assetDep)
	{
		// Any atlas finishing its load rebuilds every icon, because SetMissionGiverIcon clears and
		// recreates them all.
		SetMissionGiverIcon();
	}
	
	private void SetMissionGiverIcon()
	{
		if(null == mSceneMapObj)
		{
			return;
		}
		// 清空
		foreach (var mission in mMissionObjList)
		{
			UnityEngine.MonoBehaviour.DestroyImmediate(mission);
		}
		mMissionObjList.Clear();

		Dictionary<uint, CNPCMissionGiverDesc> missionGiverList =  QuestIconManager.GetInstance().MissionGiverDescList;

		foreach(var missionGiver in missionGiverList)
		{
			string iconSpriteName = QuestIconManager.GetInstance().GetQuestSymbol(missionGiver.Value._MissionGiverState);

			if(iconSpriteName == string.Empty)
			{
				continue;
			}
			// Uses the first entry registered for the symbol; an atlas still loading skips this
			// giver until IconLoadComplete reruns the method.
			string atlasName = 	UIResourceManager.instance.mSpriteMap[iconSpriteName][0].atlas;

			if(string.Empty ==atlasName)
			{
				continue;
			}

			UIAtlas uiSpriteTemp= UIResourceManager.instance
				.GetResource<UIAtlas>(atlasName, IconLoadComplete);

			if (uiSpriteTemp == null)
			{
				continue;
			}

			string sprite = UIResourceManager.instance.mSpriteMap[iconSpriteName][0].sprite;
			if(string.Empty == sprite)
			{
				continue;
			}
			UISprite uiSprite = NGUITools.AddWidget<UISprite>(mSceneMapObj);
			uiSprite.gameObject.layer = gameObject.layer;
			// Icon positions are used as given, without ServerPosToClientPos.
			mTempVec3.Set(missionGiver.Value._IconPos.x,missionGiver.Value._IconPos.y,0);
			ConvertCoordinate(ref mTempVec3);
			uiSprite.transform.localPosition = mTempVec3;
			uiSprite.atlas = uiSpriteTemp;
			uiSprite.spriteName =  sprite;
			uiSprite.MakePixelPerfect();
			mMissionObjList.Add(uiSprite.gameObject);
		}

	}
	//npc name

	void OnNpcNameReset(ClientEvent eve)
	{
		resetNpcName();
	}

	/// <summary>
	/// Rebuilds NPC labels, then monster labels; both go into mNameObjList so the next reset clears
	/// both.
	/// </summary>
	void resetNpcName()
	{
		if(null == mSceneMapObj)
		{
			return;
		}
		//clear first


		foreach(var npcName in mNameObjList)
		{
			UnityEngine.MonoBehaviour.DestroyImmediate(npcName);
		}
		mNameObjList.Clear(); 

		Dictionary<uint, MapNpcInfo> mapNpcInfo = Singleton<MapNpcManger>.GetInstance().MapNpcList;
		foreach(var npcInfo in mapNpcInfo){

			
			GameClient.ServerPosToClientPos((int)npcInfo.Value.pos.x,(int)npcInfo.Value.pos.y,0, ref mTempVec3.x, ref mTempVec3.y, ref mTempVec3.z);
			ConvertCoordinate(ref mTempVec3);
			
			uint strId = npcInfo.Value.strId;

			string strText = string.Empty;

			// Recording whether the name resolved lets Update create the label later if it didn't.
			npcInfo.Value.alreadyGet = StringManagerClient.instance().getString(strId,ref strText);
			
			GameObject objNpcName = NGUITools.AddChild(mSceneMapObj);
			
			if(null!=objNpcName && npcInfo.Value.alreadyGet)
			{
				ExUIRichLabel richLabel = objNpcName.AddComponent<ExUIRichLabel>();
				richLabel.font = mCursorPosLabel.font;
				richLabel.maxWidth = 50;
				
				strText = string.Format("<S=TagNPC>{0}</S>", GetShortNpcName(strText));
				//传送点信息赋值给超链接
				mStrBuilder.Length = 0;
				mStrBuilder.AppendFormat("<E=28,{0},{1},{2},{3}>{4}</E>", 
				                         Singleton<GameClient>.GetInstance().MapID.ToString(),
				                         npcInfo.Value.pos.x.ToString(),
				                         npcInfo.Value.pos.y.ToString(),
				                         npcInfo.Key.ToString(),
				                         strText);

				richLabel.text = mStrBuilder.ToString();
			
				richLabel.transform.localPosition = mTempVec3;

			}
			// The child is tracked even when no label was attached, so the next reset destroys it.
			mNameObjList.Add(objNpcName);

	}

		Dictionary<string, Vector2> plantPoint =  Singleton<MapMonsterManger>.GetInstance().dictionary;
		
		
		foreach ( var li in plantPoint )
		{
			
			string plantName = li.Key;
			// Monster names come from the NpcSheet keyed by the dictionary key plus ".creature";
			// keys without such a sheet are skipped.
			string keyName = plantName + ".creature"; 
			EntitySheet sheet = SheetManager.GetInstance().GetNpcSheet(keyName);
			
			T3Sheets.NpcSheet npcSheet = sheet as T3Sheets.NpcSheet;
			if(null == npcSheet)
			{
				continue;
			}
			string strText = npcSheet.mShowName;
			
			mTempVec3.Set(li.Value.x, li.Value.y,0);
			
			ConvertCoordinate(ref mTempVec3);
			
			GameObject objNpcName = NGUITools.AddChild(mSceneMapObj);
			if(null!=objNpcName)
			{
				ExUIRichLabel richLabel = objNpcName.AddComponent<ExUIRichLabel>();
				richLabel.font = mCursorPosLabel.font;
				richLabel.maxWidth = 50;
				
	
				// Monster labels get the TagMonster style and no link.
				strText = string.Format("<S=TagMonster>{0}</S>", strText);
				richLabel.text = strText;

				richLabel.transform.localPosition = mTempVec3;
				mNameObjList.Add(objNpcName);
				
			}
			
		}

	}
	//Dungeon Guide
	private void OnDungeonGuide(ClientEvent eve)
	{
		// Parameters 0 and 1 are the guide point's server x and y.
		int posX = 0;
		int posY =0;
		eve.GetParameter<int>(ref posX, 0);
		eve.GetParameter<int>(ref posY, 1);
		
		GameClient.ServerPosToClientPos(posX, posY, 0, ref mTempVec3.x, ref mTempVec3.y, ref mTempVec3.z);
		
		//transfer to Coordinate
		ConvertCoordinate(ref mTempVec3);
		Debug.Log("on recieved the dungeon guide");
		// Only one guide marker exists at a time; the previous one is destroyed before the new one
		// is added.
		if (mDungeonGuideObj != null)
		{
			UnityEngine.MonoBehaviour.DestroyImmediate(mDungeonGuideObj);
		}
		GameObject objGuide = NGUITools.AddChild(mSceneMapObj);
		mDungeonGuideObj = objGuide;
		UISprite sprTemp = objGuide.AddComponent<UISprite>();
		sprTemp.gameObject.layer = gameObject.layer;
		sprTemp.transform.localPosition = mTempVec3;
		sprTemp.MakePixelPerfect();

	}

	#region 修改坐标
	/// <summary>
	/// Maps a scene position onto the map sprite: after GetScene2ShowPoint, z runs left to right
	/// across localScale.y and x runs top to bottom across localScale.x, centred on the sprite.
	/// Example: mSceneWidth = mSceneHeight = 100, scale 200 x 200, z = 25, x = 75 gives (-50, -50).
	/// </summary>
	private void ConvertCoordinate(ref Vector3 objVec)
	{
		objVec = SceneManager.GetInstance().GetScene2ShowPoint(objVec);
		mConvertVec3.x = objVec.z / mSceneWidth * mSceneMap.transform.localScale.y - mSceneMap.transform.localScale.y / 2;
		mConvertVec3.y = mSceneMap.transform.localScale.x / 2 - objVec.x / mSceneHeight * mSceneMap.transform.localScale.x;
		objVec = mConvertVec3;
		// Diagonal maps rotate by ±45° and scale by √2 / 2, so each axis becomes half the sum or
		// difference: RightTop turns (-50, -50) into (0, -50). Reading from mConvertVec3 rather
		// than objVec keeps the y step from seeing the already rotated x.
		if(SceneManager.GetInstance().GetSceneType(mapId) == SceneMapInfo.MapType.RightTop)
		{
			objVec.x = (Mathf.Cos(45.0f / 180*Mathf.PI) * mConvertVec3.x - Mathf.Sin(45.0f / 180* Mathf.PI) * mConvertVec3.y) * Mathf.Sqrt(2) * 0.5f;
			objVec.y = (Mathf.Sin(45.0f / 180*Mathf.PI) * mConvertVec3.x + Mathf.Cos(45.0f / 180* Mathf.PI) * mConvertVec3.y) * Mathf.Sqrt(2) * 0.5f;
		}else if( SceneManager.GetInstance().GetSceneType(mapId) == SceneMapInfo.MapType.LeftTop)
		{
			objVec.x = (Mathf.Cos(-45.0f / 180*Mathf.PI) * mConvertVec3.x - Mathf.Sin(-45.0f / 180* Mathf.PI) * mConvertVec3.y) * Mathf.Sqrt(2) * 0.5f;
			objVec.y = (Mathf.Sin(-45.0f / 180*Mathf.PI) * mConvertVec3.x + Mathf.Cos(-45.0f / 180* Mathf.PI) * mConvertVec3.y) * Mathf.Sqrt(2) * 0.5f;
		}
	}
	#endregion

}
