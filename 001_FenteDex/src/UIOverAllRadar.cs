/*
 * Drives the minimap panel: the scene map, the player's marker and coordinates, markers for other
 * entities and NPCs, a dungeon guide mark and a three-bar ping display. Awake looks up the child
 * widgets, builds a radar slot for each existing entity id, registers the event handlers and loads
 * the current map. OnRemove clears that state and removes the same handlers. Every marker goes
 * through one scene-to-map step that depends on mMapOriSize, mCurrentZoom and the rotation in
 * mTransMatrixX and mTransMatrixY, so LoadSceneComplete must set these before any position means
 * anything. Update does its real work once per mUpdateRecycle seconds.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;
using FenteDex;
using Common;

public class UIOverAllRadar : GameUIPanelBase
{
    /// <summary>
    /// This is the number of seconds between position refreshes; Update adds frame time to
    /// mCurrentUpdate until it reaches this value.
    /// </summary>
    public float mUpdateRecycle = 0.5f;
    public const float mGuideExistsTime = 2f;
    public float mCurrentUpdate = 0;
    private Vector3 mPlayerIconOriScale = new Vector3();
    /// <summary>
    /// These NPC markers are reused by index across the rebuilds in OnNpcAdded.
    /// </summary>
    private List<RadarNPCInfo> mRadarNPCList = new List<RadarNPCInfo>();   
    /// <summary>
    /// The map background is scaled to this side length in panel units; divided by mMapOriSize, it
    /// gives mCurrentZoom.
    /// </summary>
    public float mMapSpriteSize = 190;
    public float mCurrentZoom = 0;
    /// <summary>
    /// This is the scene extent covered by the map, taken from the main camera's CameraState width
    /// and forced to 1 when it is not positive.
    /// </summary>
    public float mMapOriSize = 0;
    private ushort mMapId = 0;
    public Vector3 mMainPartInitLocalPos = new Vector3();
    /// <summary>
    /// It is set in Awake, so GetInstance returns null until a panel has woken.
    /// </summary>
    private static UIOverAllRadar _Instance;
    private Vector3 mTempVectorContainer = new Vector3();
    private Vector3 mNpcVectorContainer = new Vector3();
    //UI中心点到position标记点的偏移
    Vector3 mMainFrameToPlayerOffset = new Vector3();
    StringBuilder mLabStrBuilder;
    UserEntity mUserEntity = null;
    private Vector3 mPlayerPosition = new Vector3();
    private int mPlayerPosX = 0;
    private int mplayerPosY = 0;
    public float mMapRotationAngle = 0.0f;
    /// <summary>
    /// These are the rows of the 2x2 rotation applied to every map point, rebuilt by
    /// ComputeTransMatrix whenever the map changes.
    /// </summary>
    public Vector2 mTransMatrixX = new Vector2();
    public Vector2 mTransMatrixY = new Vector2();

    /// <summary>
    /// There are 256 slots, indexed by the byte entity id and allocated in Awake.
    /// </summary>
    private RadarObjectInfo[] mRadarObjectsList;

    /// <summary>
    /// This counts down to the next ping check; because it starts at 0, the first displayed frame
    /// checks at once.
    /// </summary>
    float mPingRateTime = 0.0f;

    //是否显示
    bool mDisplaying = false;
    bool mIsInDungeon = false;

    /// <summary>
    /// There are three ping bar objects: index 0 is on for every ping, and 1 and 2 light up for
    /// better pings.
    /// </summary>
    GameObject[] mPingObjArray = new GameObject[3];

    #region UI Component
    UILabel mPositionLabel = null;

    GameObject mPlayerIcon = null;
    GameObject mMapBackGroundFrame = null;
    GameObject mapBackGround = null;
    UISlicedSprite backgroundSprite = null;
	UILabel mLoactionName = null;
    GameObject mDungeonGuideObj = null;
    #endregion

    // 当地图正在切换中时，为true；否则为false
    // 此flag主要用于解决小地图无缘无故闪烁掉这种现象
    public bool mIsChangeScence = false;

    /// <summary>
    /// This is the player icon's z from Awake; it is kept when the icon moves, so only x and y
    /// change.
    /// </summary>
    static float mPlayerIconLocalZ = 0f;

    public static UIOverAllRadar GetInstance()
    {
        return _Instance;
    }

	// 给实体计算地图位置
    public void ComputeEntityLocalPos(ref Vector3 localPosition, EntityCL entity)
    {
        if (entity == null)
        {
            return;
        }
        // Map coordinates are centred on the map. With mMapOriSize 380 and zoom 0.5, a show point
        // with x 100 and z 290 gives scene_x (290-190)*0.5 = 50 and scene_y (190-100)*0.5 = 45,
        // which angle 0 leaves as (50, 45, 0). A null entity leaves localPosition untouched.
        mTempVectorContainer = SceneManager.GetInstance().GetScene2ShowPoint(entity.GetPosition());
       
        // 点向量
        float scene_x = (mTempVectorContainer.z - mMapOriSize / 2) * mCurrentZoom;
        float scene_y = (mMapOriSize / 2 - mTempVectorContainer.x) * mCurrentZoom;
        localPosition.Set( scene_x * mTransMatrixX.x + scene_y * mTransMatrixX.y
                            , scene_x * mTransMatrixY.x + scene_y * mTransMatrixY.y 
                            , 0 );        
    }
    //计算NPC的位置
    public void ComuterNpcLocalPos(ref Vector3 localPosition)
    {
        // localPosition comes in as a client scene position and is overwritten with map
        // coordinates, using the same centring and rotation as ComputeEntityLocalPos.
        mNpcVectorContainer = SceneManager.GetInstance().GetScene2ShowPoint(localPosition);
        // 点向量
        float scene_x = (mNpcVectorContainer.z - mMapOriSize / 2) * mCurrentZoom;
        float scene_y = (mMapOriSize / 2 - mNpcVectorContainer.x) * mCurrentZoom;
        localPosition.Set(scene_x * mTransMatrixX.x + scene_y * mTransMatrixX.y
                            , scene_x * mTransMatrixY.x + scene_y * mTransMatrixY.y
                            , 0);
    }

    //计算偏转矩阵 在x-z平面内，对于相对于水平方向标准朝向中心的点，逆时针旋转角度mSceneRotationAngle后的x、z坐标
    private void ComputeTransMatrix()
    {
        // radian holds the sine. At 45 degrees the sine and cosine are both about 0.707, so a
        // point (10, 0) maps to (7.07, -7.07).
        float radian = Mathf.Sin(mMapRotationAngle / 180 * Mathf.PI);
        float cosValue = Mathf.Cos(mMapRotationAngle / 180 * Mathf.PI);
        mTransMatrixX.Set(cosValue, radian);
        mTransMatrixY.Set(-radian,cosValue);
    }

    //标记释放无效的掩码
    private void ForceFlushEntitys()
    {
        // This walks slots 0 to 254, skips empty ones and deactivates those that report IsFree.
        for (byte iter = 0; iter < byte.MaxValue; ++iter)
        {
            if (mRadarObjectsList[iter] != null)
            {
                if (mRadarObjectsList[iter].IsFree())  //无效了就释放它
                {
                    mRadarObjectsList[iter].UnActive();
                }
            }
        }
    }

    #region Addtional function
    void LoadSceneComplete(ClientEvent eve)
    {
        UIAtlas tempAtlas = UIResourceManager.instance.GetResource<UIAtlas>(SceneManager.GetInstance().GetSceneName(mMapId), null);
        // The map id is refreshed from GameClient before SetSceneMap uses it to name the texture
        // and pick the rotation.
        mMapId = Singleton<GameClient>.Instance.MapID;
        CameraState camera = UnityEngine.Camera.main.gameObject.GetComponent<CameraState>();
        if (camera!=null)
        {
            mMapOriSize = camera.mWidth;
        }
        // SetSceneMap must run first because it sets mMapRotationAngle, which SetBackGroundSize
        // reads to decide the 45-degree zoom reduction.
        SetSceneMap();
        SetBackGroundSize();
        // the new map's place at once: the label kept the last map's until an update cycle had found the user again
        mUserEntity = Singleton<EntityManager>.GetInstance().GetEntity(0) as UserEntity;
        // forceUpdate rewrites the label even when the truncated coordinates equal the previous
        // map's.
        UpdateUserPosition(true);
    }
    //设置背景大小
    void SetBackGroundSize()
    {
        if (mapBackGround != null)
        {
            mTempVectorContainer.Set(mMapSpriteSize, mMapSpriteSize, 1);
            mapBackGround.transform.localScale = mTempVectorContainer;
        }
        else
        {
            Debug.Log("mMapBackGroundFrame didn't found");
        }
        // This guards the division below; a non-positive width becomes 1, which makes the zoom
        // equal to the sprite size.
        if (mMapOriSize <= 0)
        {
            Debug.Log("mMapOriSize didn't <= 0");
            mMapOriSize = 1;
        }
        mCurrentZoom = mMapSpriteSize / mMapOriSize;       //camerastate width
        // Rotated maps divide the zoom by 1.4. With size 190 and width 380 the zoom is 0.5, or
        // about 0.357 at plus or minus 45 degrees.
        if (this.mMapRotationAngle == 45.0f || this.mMapRotationAngle == -45.0f)
        {
            this.mCurrentZoom /= 1.4f;
        }
    }
    void SetSceneMap()
    {
        string textureName = SceneManager.GetInstance().GetSceneName(mMapId);
        if (mLoactionName!=null)
        {
            mLoactionName.text = SceneManager.GetInstance().GetSceneShowName(mMapId);
        }
        if (mMapBackGroundFrame != null)
        {
            // The sprite comes from mapBackGround and is fetched here if Awake left it unset.
            if (backgroundSprite == null)
            {
                backgroundSprite = mapBackGround.GetComponent<UISlicedSprite>();
            }
            if (backgroundSprite != null)
            {
                // SceneMapLoadComplete is passed as the load callback and reruns this whole
                // method, label and rotation included. The sprite is assigned only when an atlas
                // is returned.
                UIAtlas myAtlas = UIResourceManager.instance.GetAtlasResource(textureName, backgroundSprite, SceneMapLoadComplete);
                if (myAtlas != null)
                {
                    backgroundSprite.atlas = myAtlas;
                    backgroundSprite.spriteName = textureName;
                    backgroundSprite.enabled = true;
                }
            }
        }
        //根据场景类型设置旋转角度
        SceneMapInfo.MapType tempMapType = SceneManager.GetInstance().GetSceneType(mMapId);
        // LeftTop maps turn by 45 degrees and RightTop maps by -45; all others are not rotated.
        // ComputeTransMatrix then rebuilds the rotation from the new angle.
        switch (tempMapType)
        {
            case SceneMapInfo.MapType.LeftTop:
                this.mMapRotationAngle = 45f;
                break;
            case SceneMapInfo.MapType.RightTop:
                this.mMapRotationAngle = -45f;
                break;
            default:
                this.mMapRotationAngle = 0f;
                break;
        }
        ComputeTransMatrix();
    }
    void SceneMapLoadComplete(AssetCollectDepEx assetDep)
    {
        SetSceneMap();
    }
    void RefreshWindow()
    {
        // This flag gates OnEntityAdded; it is refreshed on show and whenever the dungeon run
        // changes.
        mIsInDungeon = Singleton<DungeonManager>.GetInstance ().DungeonPlaying ();
    }

	//刷新ping值
    void RefreshPing()
    {
        // Frame time counts down. On expiry the timer restarts at the configured rate, or at 15
        // seconds if that rate is not positive.
        mPingRateTime -= Time.deltaTime;
        if (mPingRateTime < 0.0f)
        {
            //ping值刷新频率
            if (xyjClient.Setting.Ping.RefreshPingRate <= 0f)
            {
                mPingRateTime = 15.0f;
            }
            else
            {
                mPingRateTime = xyjClient.Setting.Ping.RefreshPingRate;
            }
            
            uint pingTime = Singleton<GameClient>.GetInstance().GetPingTime();
            // A ping below PingFastValue shows three bars, one below PingNormalValue shows two,
            // and any other shows one. With thresholds 100 and 200, a ping of 150 shows two.
            if (pingTime < xyjClient.Setting.Ping.PingFastValue)
            {
                ObjectCommon.SetObjActive(mPingObjArray[0], true);
                ObjectCommon.SetObjActive(mPingObjArray[1], true);
                ObjectCommon.SetObjActive(mPingObjArray[2], true);
            }
            else if (pingTime >= xyjClient.Setting.Ping.PingFastValue && pingTime < xyjClient.Setting.Ping.PingNormalValue)
            {
                ObjectCommon.SetObjActive(mPingObjArray[0], true);
                ObjectCommon.SetObjActive(mPingObjArray[1], true);
                ObjectCommon.SetObjActive(mPingObjArray[2], false);
            }
            else
            {
                ObjectCommon.SetObjActive(mPingObjArray[0], true);
                ObjectCommon.SetObjActive(mPingObjArray[1], false);
                ObjectCommon.SetObjActive(mPingObjArray[2], false);
            }
        }
    }
    #endregion

    #region Event handle functions
    //NPC数量变化
    void OnNpcAdded(ClientEvent eve)
    {
        // All NPC markers are hidden first. Markers beyond the current NPC count stay hidden, and
        // existing ones are reused in the dictionary's enumeration order.
        foreach (var npc in mRadarNPCList)
        {
            npc.UnActive();
        }

        Dictionary<uint, MapNpcAllInfo> npcList = Singleton<MapNpcManger>.GetInstance().MapNpcAllList;
        byte index = 0;                                                    
        foreach (KeyValuePair<uint, MapNpcAllInfo> npcInfo in npcList)
        {
            if (index < 0 || index >= npcList.Count)
                break;
            RadarNPCInfo npc = null;
            if (index < mRadarNPCList.Count)
            {
                npc = mRadarNPCList[index];
                npc.SetData(npcInfo.Value.strId, (uint)npcInfo.Value.state);
            }
            else
            {
                npc = new RadarNPCInfo(npcInfo.Value.strId, (uint)npcInfo.Value.state);
                mRadarNPCList.Add(npc);
            }

            if (npc == null)
            {
                continue;
            }

            // The server position is converted to client space in mNpcVectorContainer, which
            // ComuterNpcLocalPos then rewrites in place as map coordinates.
            GameClient.ServerPosToClientPos((int)npcInfo.Value.pos.x, (int)npcInfo.Value.pos.y, 0, ref mNpcVectorContainer.x, ref mNpcVectorContainer.y, ref mNpcVectorContainer.z);
                                                        
            UIOverAllRadar overAllRadar = UIOverAllRadar.GetInstance();
            if (overAllRadar == null)
                return;
            
            overAllRadar.ComuterNpcLocalPos(ref mNpcVectorContainer);
            
            // The conversion leaves z at 0, so every NPC marker ends at -0.5.
            mNpcVectorContainer.z -= 0.5f;
            npc.ReActive();
            // The marker is parented to the map frame, or to nothing if the frame was not found.
            npc.SetInfo((mMapBackGroundFrame == null) ? null : mMapBackGroundFrame.transform);

            npc.SetLocation(mNpcVectorContainer);
            
            index++;
        }
    }
    void OnNpcUpdate(ClientEvent eve)
    {
        // An icon-change event rebuilds every NPC marker from MapNpcManger.
        OnNpcAdded(null);
    }
    //实体删除
    public void OnEntityDeleted(ClientEvent eve)
    {
        byte eid = 0;
        // The id is a byte, so it always falls within the 256 slots. An unknown id gets an
        // inactive placeholder slot with no entity, which OnEntityAdded can later reactivate.
        eve.GetParameter(ref eid, 0);
        if (mRadarObjectsList[eid] == null)
        {
            mRadarObjectsList[eid] = new RadarObjectInfo(eid);
            mRadarObjectsList[eid].SetInfo(null, (mMapBackGroundFrame == null) ? null : mMapBackGroundFrame.transform, Time.frameCount);
            mRadarObjectsList[eid].UnActive();
        }
        else
        {
            mRadarObjectsList[eid].UnActive();
        }
    }
    //实体增加
    void OnEntityAdded(ClientEvent eve)
    {
        // Outside a dungeon, new entities get no marker.
        if (mIsInDungeon==false)
        {
            return;
        }

        byte eid = 0;
        eve.GetParameter(ref eid, 0);
        EntityCL entityCL = Singleton<EntityManager>.GetInstance().GetEntity(eid);
        // Id 0 is the entity fetched as the UserEntity, and mPlayerIcon shows it instead of a
        // slot.
        if (eid == 0)
        {
            return;
        }
        if (mRadarObjectsList[eid] == null)
        {
            mRadarObjectsList[eid] = new RadarObjectInfo(eid);
            mRadarObjectsList[eid].SetInfo(entityCL, (mMapBackGroundFrame == null) ? null : mMapBackGroundFrame.transform, Time.frameCount);
        }
        else
        {
            // An existing slot is reused with the new entity rather than rebuilt.
            mRadarObjectsList[eid].ReActive(entityCL);
        }
    }
    //副本指引
    void OnDungeonGuide(ClientEvent eve)
    {
        if (mDungeonGuideObj == null)
        {
            return;
        }

        int x = 0;
        int y = 0;
        // Parameters 0 and 1 are the server x and y. The result goes through the same centring and
        // rotation as entity markers, with z set to 0.
        eve.GetParameter(ref x, 0);
        eve.GetParameter(ref y, 1);

        GameClient.ServerPosToClientPos(x, y, 0, ref mTempVectorContainer.x, ref mTempVectorContainer.y, ref mTempVectorContainer.z);
        mTempVectorContainer = SceneManager.GetInstance().GetScene2ShowPoint(mTempVectorContainer);

        // 点向量
        float scene_x = (mTempVectorContainer.z - mMapOriSize / 2) * mCurrentZoom;
        float scene_y = (mMapOriSize / 2 - mTempVectorContainer.x) * mCurrentZoom;
        mTempVectorContainer.Set(scene_x * mTransMatrixX.x + scene_y * mTransMatrixX.y,
                                scene_x * mTransMatrixY.x + scene_y * mTransMatrixY.y,
                                0);
        mDungeonGuideObj.transform.localPosition = mTempVectorContainer;
        mDungeonGuideObj.SetActive(true);
    }
    void OnDungeonGuideEnd(ClientEvent eve)
    {
        if (mDungeonGuideObj != null)
        {
            mDungeonGuideObj.SetActive(false);
        }
    }
    void OnDungeonRunChanged(ClientEvent eve)
    {
        RefreshWindow();
        OnNpcAdded(null);
    }

    void UpdateEntityIcon(ClientEvent eve)
    {
        if (eve != null)
        {
            byte eid = 0;
            eve.GetParameter(ref eid, 0);
            if (mRadarObjectsList[eid] != null)
            {
                mRadarObjectsList[eid].ChangeIcon();
            }
        }
    }
    //更新人物的坐标
    void UpdateUserPosition(bool forceUpdate=false)
    {
        if (mUserEntity != null)
        {
            // Nothing moves until the user entity is Ready.
            if (mUserEntity.GetEntityStatus() != EntityCL.TEntityStatus.Ready)
            {
                return;
            }
            ComputeEntityLocalPos(ref mTempVectorContainer, mUserEntity);
            // mPlayerPosition keeps the marker's map x and y.
            if (mTempVectorContainer.x != mPlayerPosition.x || mTempVectorContainer.y != mPlayerPosition.y)
            {
                mPlayerPosition.x = mTempVectorContainer.x;
                mPlayerPosition.y = mTempVectorContainer.y;
            }
            if (mPlayerIcon!=null)
            {
                // The icon keeps its original z, so only its x and y follow the player.
                mTempVectorContainer.z = mPlayerIconLocalZ;
                mPlayerIcon.transform.localPosition = mTempVectorContainer;
            }
            mTempVectorContainer = SceneManager.GetInstance().GetScene2ShowPoint(mUserEntity.GetPosition());

            // The label is rewritten only when the truncated scene x or z changes. For example,
            // 123.9 and 123.2 both show 123, so moving between them does no string work.
            if (forceUpdate || (int)mTempVectorContainer.x != mPlayerPosX || (int)mTempVectorContainer.z != mplayerPosY)
            {
                mPlayerPosX = (int)mTempVectorContainer.x;
                mplayerPosY = (int)mTempVectorContainer.z;
                if (mPositionLabel != null)
                {
                    mPlayerPosition = mTempVectorContainer;

                    // The builder is emptied and reused each time instead of being allocated
                    // again.
                    mLabStrBuilder.Length = 0;
                    mLabStrBuilder.AppendFormat("{0}, {1}", mPlayerPosX, mplayerPosY);

                    mPositionLabel.text = mLabStrBuilder.ToString();
                }
            }
        }
        else
        {
            // With no user yet, this cycle only looks up entity 0, and the marker moves on the
            // next cycle.
            mUserEntity = Singleton<EntityManager>.GetInstance().GetEntity(0) as UserEntity;
        }
    }

    void UpdateAllEnityInRadar(float deltaTime)
    {
        //更新RadarICON位置和朝向。（上一帧未在小地图显示的实体需重新显示）
        for (int iter = 0; iter < byte.MaxValue; ++iter)
        {
            if (mRadarObjectsList[iter] != null)
            {
                // Each slot positions itself from the map size, the scene width and the zoom.
                mRadarObjectsList[iter].OnUpdate(mMapSpriteSize, mMapOriSize, mCurrentZoom);
            }
        }
    }
    #endregion   

    void Update()
    {
        // mDisplaying is set in Awake and cleared in OnRemove.
        if (!mDisplaying)//不显示
        {
            return;
        }
        //刷新ping值
        RefreshPing();

        // Between refreshes only time accumulates. On the first frame of each cycle, when
        // mCurrentUpdate is 0, the player icon toggles between its original scale and 1.2 times
        // that, so it pulses about every half second plus one frame.
        if (mCurrentUpdate < mUpdateRecycle)
        {
            if (mPlayerIcon != null)
            {
                if (mCurrentUpdate == 0)
                {
                    if (mPlayerIcon.transform.localScale == mPlayerIconOriScale)
                    {
                        mPlayerIcon.transform.localScale = mPlayerIconOriScale * 1.2f;
                    }
                    else
                    {
                        mPlayerIcon.transform.localScale = mPlayerIconOriScale;
                    }
                }

            }
            mCurrentUpdate += Time.deltaTime;
            return;
        }
        // The timer is reset before the refresh so that the next frame starts a new cycle and
        // toggles the icon scale.
        mCurrentUpdate = 0;

        //刷新人物坐标
        UpdateUserPosition();

        //所有实体坐标跟新
        UpdateAllEnityInRadar(Time.deltaTime);
    }
   
    public override void OnShow()
    {
        RefreshWindow();
    }
    
	//Destroy
    public override void OnRemove()
    {
        mUserEntity = null;
        mUpdateRecycle = 0.5f;
        mCurrentUpdate = 0f;
        mMapSpriteSize = 190f;
        mCurrentZoom = 0f;
        mMapOriSize = 0f;
        mMapId = 0;
        mMapRotationAngle = 0f;

        // Emptying the slots and the NPC list lets the next Awake rebuild them. mPlayerIconLocalZ
        // is static, so it is reset here as well.
        System.Array.Clear(mRadarObjectsList, 0, mRadarObjectsList.Length);
        mRadarNPCList.Clear();
        
        mPlayerIconLocalZ = 0f;
        System.Array.Clear(mPingObjArray, 0, mPingObjArray.Length);
        mPingRateTime = 0f;
        mDisplaying = false;

        mPositionLabel = null;
        mPlayerIcon = null;
        mMapBackGroundFrame = null;
        mapBackGround = null;
        backgroundSprite = null;
        mLoactionName = null;
        mDungeonGuideObj = null;

        mIsChangeScence = false;

        {
            // This removes exactly the ten handler pairs Awake added, so a removed panel receives
            // no further events.
            RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUIAddEntity, OnEntityAdded);
            RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUIDeleteEnity, OnEntityDeleted);
            RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUIRadarChangeEntityIcon, this.UpdateEntityIcon);
            RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GELoadSceneEnd, LoadSceneComplete);
            RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GERefreshRadar, LoadSceneComplete);
            RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUIDUNDEONGGUIDE, OnDungeonGuide);
            RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUIDUNGEONGUIDEEND, OnDungeonGuideEnd);
            RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUIDungeonRunChanged, OnDungeonRunChanged);
            RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUserChangedSceneSuccess, OnNpcAdded);
            RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUIRadarChangeEntityIcon, OnNpcUpdate);
        }
    }
    
    public override void OnClose()
	{
        // Dropping the user makes the next refresh look up entity 0 again.
        mUserEntity = null;
    }

    #region Monobehaviour
    void Awake()
    {
        // The display is turned on first, so Update runs as soon as the panel exists.
        mDisplaying = true;
        {
            GameObject childObject = null;
            mTempVectorContainer = new Vector3();
            mLabStrBuilder = new StringBuilder(32);
            mMapId = (Singleton<GameClient>.Instance.MapID);        
            _Instance = this;
            
            //UI
            {
                string mapBackGroundFrameFile = "Anchor_Bottom/Window/o/bf";
                mMapBackGroundFrame = ObjectCommon.GetChild(this.gameObject, mapBackGroundFrameFile, true);
                //玩家
                string playerPositionIconFile = "Anchor_Bottom/Window/o/bf/ss2";
                mPlayerIcon = ObjectCommon.GetChild(this.gameObject, playerPositionIconFile, true);
                if (mPlayerIcon != null)
                {
                    // These values are captured once: Update scales the icon relative to
                    // mPlayerIconOriScale, and UpdateUserPosition reuses this z.
                    mPlayerIconLocalZ = mPlayerIcon.transform.localPosition.z;
                    ExUITweenScale tweenScaleHandle = mPlayerIcon.GetComponent<ExUITweenScale>();
                    if (tweenScaleHandle != null)
                    {
                        // The tween component is removed, which leaves the icon's scale to the
                        // toggle in Update.
                        GameObject.Destroy(tweenScaleHandle);
                    }
                    mPlayerIconOriScale = mPlayerIcon.transform.localScale;
                }
                string dungeonGuideObjFile = "Anchor_Bottom/Window/o/bf/ss3";
                mDungeonGuideObj = ObjectCommon.GetChild(this.gameObject, dungeonGuideObjFile, true);
                if (mDungeonGuideObj != null)
                {
                    // The guide mark stays hidden until OnDungeonGuide places it.
                    mDungeonGuideObj.SetActive(false);
                }

                string locaitonNameFile = "Anchor_Bottom/Window/o/l1";
                mLoactionName = ObjectCommon.GetChildComponent<UILabel>(this.gameObject, locaitonNameFile);
                string playerPositionLabelFile = "Anchor_Bottom/Window/o/l2";
                mPositionLabel = ObjectCommon.GetChildComponent<UILabel>(this.gameObject, playerPositionLabelFile);
                mapBackGround = ObjectCommon.GetChild(mMapBackGroundFrame, "ss1", true);
                if (mapBackGround != null)
                {
                    backgroundSprite = mapBackGround.GetComponent<UISlicedSprite>();
                }

                childObject = ObjectCommon.GetChild(this.gameObject, "Anchor_Bottom/Window", true);
            }

            // There is one slot for each possible byte entity id.
            mRadarObjectsList = new RadarObjectInfo[256];

            mPingObjArray[0] = ObjectCommon.GetChild(this.gameObject, "Anchor_Bottom/Window/o/xinhao/s", true);
            mPingObjArray[1] = ObjectCommon.GetChild(this.gameObject, "Anchor_Bottom/Window/o/xinhao/m", true);
            mPingObjArray[2] = ObjectCommon.GetChild(this.gameObject, "Anchor_Bottom/Window/o/xinhao/l", true);

            // Entities present before the panel opened get slots here, with id 0 skipped. Unlike
            // OnEntityAdded, this pass does not depend on the dungeon flag.
            for (byte iter = 1; iter < byte.MaxValue; ++iter)
            {
                EntityCL entity = Singleton<EntityManager>.GetInstance().GetEntity(iter);
                if (entity == null)
                {
                    continue;
                }
                if (mRadarObjectsList[iter] == null)
                {
                    mRadarObjectsList[iter] = new RadarObjectInfo(iter);
                    mRadarObjectsList[iter].SetInfo(entity, (mMapBackGroundFrame == null) ? null : mMapBackGroundFrame.transform, Time.frameCount);
                }
                else
                {
                    mRadarObjectsList[iter].ReActive(entity);
                }
            }
            {
                // The handlers are registered before the first load so that later scene and entity
                // events reach the panel.
                RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUIAddEntity, OnEntityAdded);
                RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUIDeleteEnity, this.OnEntityDeleted);
                RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUIRadarChangeEntityIcon, this.UpdateEntityIcon);
                RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GELoadSceneEnd, this.LoadSceneComplete);
                RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GERefreshRadar, this.LoadSceneComplete);
                RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUIDUNDEONGGUIDE, OnDungeonGuide);
                RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUIDUNGEONGUIDEEND, OnDungeonGuideEnd);
                RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUIDungeonRunChanged, OnDungeonRunChanged);
                RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUserChangedSceneSuccess, OnNpcAdded);
                RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUIRadarChangeEntityIcon, OnNpcUpdate);
            }
            
            // OnNpcAdded comes after LoadSceneComplete because NPC positions need the zoom and
            // rotation it sets.
            LoadSceneComplete(null);
            OnNpcAdded(null);
        }
    }
#endregion

    private void OnDrawNPCQuestIcon(ClientEvent eve)
	{
		
	}
}
