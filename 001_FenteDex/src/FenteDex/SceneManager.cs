/*
 * Manages scene loading as a persistent MonoBehaviour singleton. LoadMapid fills a map-id table
 * from XML, and LoadScene uses it to find the scene name, replace the current SceneEx and show the
 * loading window, while Update drives the SceneEx and copies its progress to that window. When the
 * level loads, OnLoadLevelComplete reads that map's block and height data, sets up the camera, and
 * starts pool unloading. OnLoadSceneEnd finishes only after both OnUserComplete and
 * UnLoadPoolComplete have run. The class also provides terrain-height raycasts, camera-offset
 * conversions and newbie-land checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Common;
using UnityEngine;
using LitJson;

namespace FenteDex
{
    public class SceneManager : MonoBehaviour
    {
        protected static SceneManager mInstance; // 单件实例
        /// <summary>
        /// This is a shared builder; emptySceneStringBuilder clears it before returning it, so text
        /// from any earlier use is lost.
        /// </summary>
        protected StringBuilder mSceneString = new StringBuilder();

        public bool loadingScene; // 是否加载中

        protected AsyncOperation mCurAsync; // 当前异步强求
        private UILoadSceneEx mLoadScene; // 加载界面

        /// <summary>
        /// The coroutines hold these operations, and the matching flags stay true while each is
        /// being awaited.
        /// </summary>
        public AsyncOperation mLoadLevelAsync;
        public AsyncOperation mLoadEmptyAsync;
        public AsyncOperation mUnLoadAsync;
        protected bool mLoadingLevelAsync;
        protected bool mLoadingEmptyAsync;
        protected bool mUnLoadingAsync;

        /// <summary>
        /// Layer indices are resolved by name once, when the class is first initialised;
        /// NameToLayer returns -1 for a layer name that is not defined.
        /// </summary>
        static public int mAirWall = LayerMask.NameToLayer("AirWall");
        static public int mObject = LayerMask.NameToLayer("Object");
        static public int mVegetation = LayerMask.NameToLayer("Vegetation");
        static public int mPointToObject = LayerMask.NameToLayer("PointToObject");
        static public int mTerrain = LayerMask.NameToLayer("Terrain");

        // 场景地图大小
        static public ushort mSceneSize = 0;
        /// <summary>
        /// The last scene name requested through LoadLoginScene. LoadScene clears it so that the
        /// next login request always builds a new scene.
        /// </summary>
        private string mStartLoginName = string.Empty;

        /// <summary>
        /// Parsed JSON tables, loaded lazily by GetBlockURL and GetHeightURL and then reused.
        /// </summary>
        private GameDataList mBlockCfg;
        private GameDataList mHeightCfg;

        /// <summary>
        /// 场景加载完成调用。
        /// </summary>
        public delegate void VoidDelegate();
        /// <summary>
        /// Set when LoadLoginScene finds the scene already in place. Update invokes it once on the
        /// next frame and then clears it.
        /// </summary>
        private SceneEx.VoidDelegate mLoadLoginSceneCompleteHanlder = null;

        // 新手村Id列表
        List<int> mSafeLandIdList;

        public SceneEx mScene = null;                              // 当前场景
        /// <summary>
        /// GetHeight reuses this straight-down direction and ray on every call instead of
        /// allocating new ones.
        /// </summary>
        Vector3 dir = new Vector3(0, -1, 0);
        Ray mRay = new Ray();
        public string mSceneName = string.Empty; // 场景名

        // 地形地图配置表
        private Dictionary<ushort, SceneMapInfo> mapid2SceneName = new Dictionary<ushort, SceneMapInfo>();
        /// <summary>
        /// mSceneLoaded becomes true in OnLoadSceneEnd. mUserComplete and mPoolUnLoaded are the two
        /// gates that OnLoadSceneEnd waits for.
        /// </summary>
        public bool mSceneLoaded;
        protected bool   mUserComplete;
        protected bool   mPoolUnLoaded;
        private bool bQuestFbStart = false;

        /// <summary>
        /// 场景管理器单件
        /// </summary>
        static public SceneManager Instance
        {
            // On first access this creates a GameObject that survives level loads, attaches the
            // component, and names it "SceneManager" through the shared builder.
            get
            {
                if (mInstance == null)
                {
                    GameObject go = new GameObject();
                    DontDestroyOnLoad(go);
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localRotation = Quaternion.identity;
                    go.transform.localScale = Vector3.one;
                    mInstance = go.AddComponent<SceneManager>();
                    mInstance.emptySceneStringBuilder.AppendFormat("SceneManager");
                    go.name = mInstance.sceneStringBuilder.ToString();
                }

                return mInstance;
            }
        }
        static public SceneManager GetInstance()
        {
            return Instance;
        }

        public StringBuilder sceneStringBuilder
        {
            get
            {
                return mSceneString;
            }
        }

        public StringBuilder emptySceneStringBuilder
        {
            get
            {
                // This empties the builder, so the AppendFormat that follows leaves exactly one
                // name in it.
                mSceneString.Remove(0, mSceneString.Length);
                return mSceneString;
            }
        }

        ~SceneManager()
        {
            mapid2SceneName = null;
        }

        /// <summary>
        /// 初始化场景管理器
        /// </summary>
        public void Init()
        {
        }

        public void Clear()
        {
        }

        /// <summary>
        /// On the first call this reads the BlockInfo config and parses it. If the config is
        /// missing it returns null and retries on the next call. It returns the mPath of the entry
        /// named fileName, or null when there is no such entry.
        /// </summary>
        public string GetBlockURL(string fileName)
        {
            if (mBlockCfg == null)
            {
                var txtFile = ResourceConfigManager.instance.GetConfig("BlockInfo");
                if (txtFile == null)
                {
                    Debug.LogError("Can Not Find the config of BlockInfo");
                    return null;
                }

                mBlockCfg = JsonMapper.ToObject<GameDataList>(txtFile.bin);
            }

            if (mBlockCfg == null)
            {
                return null;
            }

            var data = mBlockCfg.GetData(fileName);
            if (data == null)
            {
                Debug.LogError("Can Not Find the config of " + fileName);
                return null;
            }

            return data.mPath;
        }

        /// <summary>
        /// This works the same way as GetBlockURL but uses the HeightInfo config and its own cache.
        /// </summary>
        public string GetHeightURL(string fileName)
        {
            if (mHeightCfg == null)
            {
                var txtFile = ResourceConfigManager.instance.GetConfig("HeightInfo");
                if (txtFile == null)
                {
                    Debug.LogError("Can Not Find the config of HeightInfo");
                    return null;
                }

                mHeightCfg = JsonMapper.ToObject<GameDataList>(txtFile.bin);
            }

            if (mHeightCfg == null)
            {
                return null;
            }

            var data = mHeightCfg.GetData(fileName);
            if (data == null)
            {
                Debug.LogError("Can Not Find the config of " + fileName);
                return null;
            }

            return data.mPath;
        }

        /// <summary>
        /// 加载Mapid
        /// </summary>
        /// <param name="xmlText">Mapid文件内容</param>
        /// <return>是否加载成功</return>
        public bool LoadMapid( string xmlText )
        {
            // The table is cleared first, so a false return partway through leaves only the maps
            // parsed before the failure.
            mapid2SceneName.Clear();

            Mono.Xml.SecurityParser sp = new Mono.Xml.SecurityParser();
            sp.LoadXml(xmlText);

            System.Security.SecurityElement pRoot = sp.ToXml();
            if (pRoot == null)
            {
                return false;
            }

            ArrayList childList = pRoot.Children;
            if (childList == null)
            {
                return false;
            }
            for (int i = 0; i < childList.Count; ++i)
            {
                System.Security.SecurityElement pElement = childList[i] as System.Security.SecurityElement;
                // Children that are not "map" elements, or that have no attributes, are skipped
                // rather than treated as errors.
                if (pElement == null || !string.Equals(pElement.Tag, "map"))
                {
                    continue;
                }

                if (pElement.Attributes == null)
                {
                    continue;
                }

                // A map element with no id attribute is stored under id 0.
                ushort mapid = 0;
                SceneMapInfo sceneInfo = new SceneMapInfo();

                if ( pElement.Attributes[ "id" ] != null )
                {
                    string id = pElement.Attribute( "id" );
                    if (string.IsNullOrEmpty(id))
                    {
                        // An id attribute that is present but empty aborts the whole load.
                        return false;
                    }

                    // UInt16.Parse throws if the id is not a number or is outside 0 to 65535.
                    mapid = UInt16.Parse(id);
                    sceneInfo.ID = mapid;
                }

                if (pElement.Attributes[ "scenename" ] != null)
                {
                    sceneInfo.sceneName = pElement.Attribute( "scenename" );
                }

                if (pElement.Attributes[ "showname" ] != null)
                {
                    sceneInfo.showName = pElement.Attribute( "showname" );
                }

                if (pElement.Attributes["maptype"] != null)
                {
                    sceneInfo.mapType = pElement.Attribute("maptype");
                }

                if (pElement.Attributes["dungeonSheet"] != null)
                {
                    sceneInfo.dungeonSheet = pElement.Attribute("dungeonSheet");
                }

                // Dictionary.Add throws when two map elements share the same id.
                mapid2SceneName.Add( mapid, sceneInfo );
            }

            return true;
        }

        /// <summary>
        /// 获取场景名
        /// </summary>
        /// <param name="mapid"></param>
        /// <returns></returns>
        public string GetSceneName( ushort mapid )
        {
            // A null result means the map id is unknown, and LoadScene relies on it to abort.
            bool found = mapid2SceneName.ContainsKey( mapid );
            if (!found)
            {
                return null;
            }

            return mapid2SceneName[mapid].sceneName;
        }

        /// <summary>
        /// Unlike GetSceneName, the lookups below return string.Empty or MapType.None for an
        /// unknown id.
        /// </summary>
        public string GetSceneShowName( ushort mapid )
        {
            if ( !mapid2SceneName.ContainsKey( mapid ) )
            {
                return string.Empty;
            }

            return mapid2SceneName[mapid].showName;
        }

        public string GetDungeonSheet( ushort mapid )
        {
            if ( mapid2SceneName.ContainsKey( mapid ) )
            {
                return mapid2SceneName[ mapid ].dungeonSheet;
            }

            return string.Empty;
        }

        public SceneMapInfo.MapType GetSceneType(ushort mapid)
        {
            if (mapid2SceneName.ContainsKey(mapid))
            {
                return mapid2SceneName[mapid].GetMapType();
            }

            return SceneMapInfo.MapType.None;
        }

        /// <summary>
        /// 加载场景
        /// </summary>
        /// <param name="mapid"></param>
        public void LoadScene(ushort mapid)
        {
            // An unknown map id returns silently; the current scene stays loaded and nothing is
            // reset.
            string sceneName = GetSceneName(mapid);
            if (sceneName == null)
            {
                return;
            }

            if ( mScene != null )
            {
                mScene.Release();
            }

            mStartLoginName = string.Empty;

            // All completion gates are reset before the new SceneEx starts, so OnLoadSceneEnd
            // cannot fire early with stale flags.
            InitSceneVariable();

            mScene = new SceneEx();
            // OnLoadLevelComplete is the entry point for the rest of the load sequence after the
            // level is in.
            mScene.OnLoadLevelCompleteHandler = OnLoadLevelComplete;
            mScene.Init(mapid, sceneName);
            // Joystick input stays off while loading; OnLoadSceneEnd turns it back on 0.5 seconds
            // after loading finishes.
            if (CustomManager.GetInstance().CustomJoystickInput != null)
            {
                CustomManager.GetInstance().CustomJoystickInput.EnableEasyTouch(false);
            }

            // 加载场景界面
            mLoadScene = GameUIManager.instance.GetWindow("PLS_LoadScene") as UILoadSceneEx;
            // While topDynamic is true, Update copies the progress of the SceneEx into this
            // window.
            mLoadScene.topDynamic = true;
            mLoadScene.autoProgress = false;
            mLoadScene.topText = GalsaTix.StringManagerParser.instance().GetStaticStringVal("LoadScene");
            // This value is set to 100 for the duration of the load and returns to 1 in
            // OnLoadSceneEnd.
            AssetManager.instance.mAssetPF = 100;
            ClientEvent clientEvent = ClientEventManager.GetInstance().CreateEvent();
            if(clientEvent != null)
            {
                clientEvent.SetID(GameEventID.GEUIRadarChangeSceneMap);
                ClientEventManager.Instance.PushEvent(clientEvent);
            }
            CharacterSpawnManager.GetInstance().Clear( mapid );
            SpawnDataManager.GetInstance().Clear( mapid );
        }

        /// <summary>
        /// The login path has three cases. If the same name was requested before and mSceneName
        /// already matches it, nothing reloads and fun runs on the next Update. If the name matches
        /// but the scene is still loading, only the completion handler is swapped. In any other
        /// case the old scene is released and a new one is created with map id 0. For example,
        /// asking for "Login" twice while the first load is still running returns the same SceneEx,
        /// and only the second callback runs.
        /// </summary>
        public SceneEx LoadLoginScene(string sceneName, SceneEx.VoidDelegate fun,bool showLoadScene = false)
        {
            if (mStartLoginName == sceneName)
            {
                if (mSceneName == sceneName)//场景名和要加载的场景一致，就不再加载场景了
                {
                    mLoadLoginSceneCompleteHanlder = fun;
                    return mScene;
                }

                if (mScene != null)
                {//这种可能是，按home键再恢复的时候两次进入该函数
                    mScene.OnLoadLevelCompleteHandler = fun;
                    return mScene;
                }
            }

            mStartLoginName = sceneName;
            if (mScene != null)
            {
                mScene.Release();
            }
            
            mScene = new SceneEx();
            mScene.OnLoadLevelCompleteHandler = fun;
            mScene.Init(0, sceneName, true);
            if (showLoadScene)
            {
                mLoadScene = GameUIManager.instance.GetWindow("PLS_LoadScene") as UILoadSceneEx;
                if (mLoadScene != null)
                {
                    GameUIManager.instance.ShowWindow("PLS_LoadScene", true);
                    mLoadScene.topDynamic = true;
                    mLoadScene.autoProgress = false;
                    mLoadScene.topText = GalsaTix.StringManagerParser.instance().GetStaticStringVal("LoadScene");
                }
            }

            return mScene;
        }

        public void OnUnloadUnusedAssets(VoidDelegate fun)
        {
            StartCoroutine(UnloadUnusedAssets(fun));
        }
        /// <summary>
        /// This awaits Resources.UnloadUnusedAssets, then forces a garbage collection, then invokes
        /// the callback; mUnLoadingAsync stays true for the whole sequence.
        /// </summary>
        IEnumerator UnloadUnusedAssets( VoidDelegate fun )
        {
            mUnLoadingAsync = true;

            mUnLoadAsync = Resources.UnloadUnusedAssets();
            yield return mUnLoadAsync;

            System.GC.Collect();

            if( fun != null )
            {
                fun();
            }

            mUnLoadingAsync = false;
        }

        public void LoadSceneAsync( string name, VoidDelegate fun, LoadLevelType type )
        {
            StartCoroutine( LoadLevelAsync( name, fun, type ) );
        }

        /// <summary>
        /// The type decides which operation field and flag track the load. A type not handled by
        /// the switch loads nothing but still invokes fun.
        /// </summary>
        IEnumerator LoadLevelAsync( string name, VoidDelegate fun, LoadLevelType type )
        {
            switch (type)
            {
            case LoadLevelType.EmptyLevel:
                {
                    mLoadingEmptyAsync = true;

                    mLoadEmptyAsync = Application.LoadLevelAsync(name);
                    yield return mLoadEmptyAsync;
                    mLoadingEmptyAsync = false;
                }
                break;
            case LoadLevelType.NewLevel:
                {
                    mLoadingLevelAsync = true;

                    mLoadLevelAsync = Application.LoadLevelAsync(name);
                    yield return mLoadLevelAsync;
                    mLoadingLevelAsync = false;
                }
                break;
            }

            if (fun != null)
            {
                fun();
            }

			mCurAsync = null;
        }

        private void Update()
        {
            // The login callback runs at most once per request because it is cleared straight
            // after the call.
            if (mLoadLoginSceneCompleteHanlder != null)
            {
                mLoadLoginSceneCompleteHanlder();
                mLoadLoginSceneCompleteHanlder = null;
            }
            if ( mScene != null )
            {
                mScene.OnUpdate();
            }

            if (mScene != null && mLoadScene != null && mLoadScene.topDynamic)
            {
                mLoadScene.progress = mScene.progress;
            }
        }

        /// <summary>
        /// 场景坐标到相机坐标
        /// </summary>
        /// <param name="pos">逻辑坐标</param>
        /// <returns></returns>
        public Vector3 GetScene2ShowPoint(Vector3 pos)
        {
            // Converts to camera-relative coordinates by subtracting the camera offset from x and
            // z, leaving y unchanged. For example, (105, 3, 210) with mX 100 and mZ 200 becomes
            // (5, 3, 10). With no camera state the input comes back unchanged, and
            // GetShowPoint2Scene applies the inverse.
            if (MainGame.mCameraState == null)
            {
                return pos;
            }

            Vector3 t = pos;
            t.Set(pos.x - MainGame.mCameraState.mX, pos.y, pos.z - MainGame.mCameraState.mZ);

            return t;
        }

        /// <summary>
        /// 相机坐标到场景坐标
        /// </summary>
        /// <param name="pos">逻辑坐标</param>
        /// <returns></returns>
        public Vector3 GetShowPoint2Scene(Vector3 pos)
        {
            if (MainGame.mCameraState == null)
            {
                return pos;
            }

            Vector3 t = pos;
            t.Set(pos.x + MainGame.mCameraState.mX, pos.y, pos.z + MainGame.mCameraState.mZ);

            return t;
        }

        /// <summary>
        /// 场景显示区域宽度
        /// </summary>
        /// <returns></returns>
        public int GetShowSceneWidth()
        {
            return MainGame.mCameraState.mWidth;
        }

        /// <summary>
        /// 场景显示区域高度
        /// </summary>
        /// <returns></returns>
        public int GetShowSceneHigh()
        {
            return MainGame.mCameraState.mHeight;
        }

        /// <summary>
        ///  高度要求X,Z必须是场景坐标,获取的高度仍然是场景坐标,未经过Scene2Show换算.
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        public float GetHeight(Vector3 pos)
        {
            // pos is a struct copy, so moving it to y = 1000 does not affect the caller. The
            // 2000-unit ray therefore covers heights from 1000 down to -1000.
            float ret = pos.y;
            pos.y = 1000;
            mRay.direction = dir;
            mRay.origin = pos;

            //有精度问题
            RaycastHit[] hits = Physics.RaycastAll(mRay, 2000.0f);
            if (hits.Length == 0)
            {
                return ret;
            }

            float maxHeight = float.MinValue;
            for (int i = 0; i < hits.Length; i++)
            {
                int layer = hits[i].collider.gameObject.layer;

                // Only the Object, Vegetation, PointToObject and Terrain layers count; hits on
                // AirWall and any other layer are ignored.
                if (layer == mObject || layer == mVegetation || layer == mPointToObject || layer == mTerrain)
                {
                    if (hits[i].point.y > maxHeight)
                        maxHeight = hits[i].point.y;
                }
            }
            // If nothing qualifying was hit, the caller's original y is returned without the 0.1
            // lift.
            if (maxHeight == float.MinValue)
            {
                return ret;
            }
            // The highest qualifying hit is returned with 0.1 added. For example, a Terrain hit at
            // 12.0 and an Object hit at 14.5 give 14.6.
            return maxHeight + 0.1f;
        }

        /// <summary>
        /// 得到所有的新手村的ID
        /// </summary>
        /// <returns></returns>
        public List<int> GetSafeLandIDList()
        {
            // The list is built lazily from the settings with duplicates removed, so [3, 5, 3]
            // becomes [3, 5]. When the settings yield no ids the list stays empty and is rebuilt
            // on every call.
            if (mSafeLandIdList == null || mSafeLandIdList.Count == 0)
            {
                mSafeLandIdList = new List<int>();
                List<int> ids = xyjClient.Setting.NewbieLand;
                if (ids != null)
                {
                    for (int i = 0; i < ids.Count; i++)
                    {
                        if (mSafeLandIdList.Contains(ids[i]))
                            continue;
                        mSafeLandIdList.Add(ids[i]);
                    }
                }
            }
            return mSafeLandIdList;
        }

        /// <summary>
        /// 指定地图是否是新手村
        /// </summary>
        /// <param name="curSceneID"></param>
        /// <returns></returns>
        public bool IsInSafeLand(int curSceneID)
        {
            List<int> ids = GetSafeLandIDList();
            if (ids == null)
                return false;

            if (!ids.Contains(curSceneID))
                return false;

            return true;
        }

        public void CloseSceneLoad()
        {
            if (mScene != null)
            {
                mScene.Release();
                mScene = null;
            }
        }

        /// <summary>
        /// mUserComplete ends up false, so every gate here starts closed and OnLoadSceneEnd waits
        /// for both OnUserComplete and UnLoadPoolComplete.
        /// </summary>
        private void InitSceneVariable()
        {
            mSceneLoaded = false;
            mUserComplete = true;
            mUserComplete = false;
            mPoolUnLoaded = false;
			this.bQuestFbStart = false;
        }

        /// <summary>
        /// Runs when the pool has finished unloading. The load-end event is pushed and the
        /// scene-changing flag is cleared even when OnLoadSceneEnd returns early because the user
        /// side is not complete yet.
        /// </summary>
        private void UnLoadPoolComplete()
        {
            if ( PoolManager.Instance != null )
            {
                PoolManager.Instance.UnRegisterUnLoadAssetsComplete();
            }

            mPoolUnLoaded = true;
            OnLoadSceneEnd();

			ClientEventManager.GetInstance().PushEvent(GameEventID.GELoadSceneEnd);

		    //场景加载成功后，设置为非切换状态
			UserController.ScenceChanging = false;
        }

        public void OnUserComplete()
        {
            mUserComplete = true;
            OnLoadSceneEnd();
        }

        /// <summary>
        /// The two completion callbacks can arrive in either order; whichever comes second passes
        /// this check and does the finishing work.
        /// </summary>
        public void OnLoadSceneEnd()
        {
            if (!mUserComplete || !mPoolUnLoaded)
            {
                return;
            }

            if (mLoadScene != null)
            {
                mLoadScene.topDynamic = false;
            }

            AssetManager.instance.mAssetPF = 1;

            if ( Camera.main != null )
            {
                AudioListener listener = Camera.main.GetComponent<AudioListener>();
                if (listener != null)
                {
                    listener.enabled = true;
                }
            }

            mSceneLoaded = true;

            if ( mScene != null )
            {
                mScene.DynamicObjLoadBegin();
            }

            HardWareQuality.SetTerrainQuality();
            HardWareQuality.SetCameraQuality();
            // Invoke looks the method up by its name string, so renaming EnableEasyTouch would
            // silently stop the joystick from being re-enabled.
            Invoke( "EnableEasyTouch", 0.5f );

            GameUIManager.instance.ShowWindow("PLS_LoadScene", false);
            mLoadScene = null;

            // The main window is not shown while the story panel is open.
            if (!GameUIManager.instance.IsPanelVisible("PSt_Story"))
            {
                GameUIManager.instance.ShowMainWindow(true);
            }
            PetHouseManager.GetInstance().OnMainWindowOk();

            // 进入副本显示副本统计
            if (DungeonManager.GetInstance().DungeonPlaying() && DungeonManager.GetInstance().GetDunType() != Common.TDungeonType.PetHouse)
            {
                GameUIManager.instance.ShowWindow("PFT_FubenStatistics", true);
            }

            // 更新摇杆相机参数
            CustomManager.GetInstance().CustomJoystickInput.easyTouch.SetMainCamera(Camera.main);

            // Integer division halves the download thread count; for example, 5 becomes 2.
            AssetManager.SetDLThreadNum(xyjClient.MaxDownloadCount / 2);

            // Entity 0 is cast to UserEntity, and its lighting is changed only when that cast
            // succeeds.
            UserEntity userEntity = EntityManager.GetInstance().GetEntity(0) as UserEntity;
            if (userEntity != null)
            {
                userEntity.ChangeUserLight();
            }

            // This adds a blend component to the main camera and fades it in (see
            // ScreenEffectManager).
            ScreenEffectManager.GetInstance().ScreenStepOnStepShow();
            EntityManager.GetInstance().UpdateAllEntityHeight();
        }

        private void EnableEasyTouch()
        {
            if (CustomManager.GetInstance().CustomJoystickInput != null)
            {
                CustomManager.GetInstance().CustomJoystickInput.EnableEasyTouch(true);
            }
        }

        /// <summary>
        /// Pushes GELoadAllObjEnd with a flag that is true when entity 0 exists, then loads the
        /// height and block data for the current map. If either file is missing or shorter than 2
        /// bytes, the method returns before OnUserComplete and pool unloading run, so
        /// OnLoadSceneEnd does not run for that load.
        /// </summary>
        private void OnLoadLevelComplete()// 场景
        {
			// 通知ui 场景加载成功
            ClientEvent clientEvent = ClientEventManager.GetInstance().CreateEvent();
            if (clientEvent != null)
            {
                clientEvent.SetID(GameEventID.GELoadAllObjEnd);
                EntityCL user = null;
                user = EntityManager.GetInstance().GetEntity(0);
                if (user == null)bQuestFbStart = false;
                else bQuestFbStart = true;
                clientEvent.AddParameter(bQuestFbStart);
                ClientEventManager.GetInstance().PushEvent(clientEvent);
            }
			
			ushort mapid = GameClient.GetInstance().MapID;
			// The config key is the prefix joined with the map id; map 12 gives "HeightInfo12".
			string heightInfo = string.Format("{0}{1}", "HeightInfo", mapid);
			string heightInfoURL = GetHeightURL(heightInfo);
			byte[] heightData = ScriptsLoader.LoadPkgConfig(heightInfoURL, heightInfo, mapid.ToString());
			if (heightData == null || heightData.Length < 2)
			{
				DebugLog.LogError("height file error ,mapid" + mapid.ToString());
				return;
			}

			string blockInfo = string.Format("{0}{1}", "BlockInfo", mapid);
			string blockInfoURL = GetBlockURL(blockInfo);
			byte[] blockData = ScriptsLoader.LoadPkgConfig(blockInfoURL, blockInfo, mapid.ToString());
			if (blockData == null || blockData.Length < 2)
			{
				DebugLog.LogError("block file error ,mapid" + mapid.ToString());
				return;
			}

			// The first two block bytes form a little-endian size. For example, bytes 0x00 and
			// 0x02 give (2 << 8) | 0 = 512.
			mSceneSize =  (ushort)(blockData[1] << 8);
			mSceneSize |= blockData[0];
                
            SimpleWorld.GetInstance().LoadBlockAndHeight( blockData, heightData );
            // GameObject.Find returns null when no object is named "AirWall", and that null is
            // passed on unchanged.
            GameObject goWall = GameObject.Find("AirWall");
                AIController.GetInstance().SetAirWall(goWall);

                // Camera setup and OnUserComplete happen only when entity 0 already exists;
                // otherwise mUserComplete stays false until something else calls OnUserComplete.
                EntityCL userEntity = EntityManager.GetInstance().GetEntity(0);
                if (userEntity != null)
                {
                    if (Camera.main != null)
                    {
                        SmoothCameraAdvanced.Instance.OnInit();
                        CameraState camState = Camera.main.gameObject.GetComponent<CameraState>();
                        if (camState != null)
                        {
                            SmoothCameraAdvanced.Instance.SightType = (SmoothCameraAdvanced.CameraSight)camState.SightType;
                        }
                        else
                        {
                            SmoothCameraAdvanced.Instance.SightType = SmoothCameraAdvanced.CameraSight.Default;
                        }

                        SmoothCameraAdvanced.Instance.SetCameraTransfom(userEntity.GetInstance().InstanceObject.transform);
                    }

                    OnUserComplete();
                }

				// Without a PoolManager the pool gate is closed immediately by calling the
				// completion handler directly.
				if (PoolManager.Instance != null)
				{
					PoolManager.Instance.StartUnLoadResourceInPool();
					PoolManager.Instance.RegisterUnLoadAssetsComplete(UnLoadPoolComplete);
				}
				else
				{
					UnLoadPoolComplete();
				}
        }
    }
}
