/*
 * Drives one map change as a chain of asynchronous steps plus polling. Init starts an empty-level
 * load and a preload download of the scene asset, its preload objects and per-map height/block
 * data; when unused assets are freed and the download is done, OnUpdate finishes the bundle loads
 * and starts the real level load. Once the level is in, LoadLevelComplete matches configured
 * dynamic objects to scene GameObjects and keys them by id. DynamicObjLoadBegin then streams each
 * id's resources one batch at a time, and OnUpdate releases the collected dependencies one per
 * frame before closing the load screen. SceneMapInfo maps a map's type string to an enum.
 */
using UnityEngine;
using System.Collections.Generic;

using LitJson;

namespace FenteDex
{
    public class SceneEx
    {
        public delegate void VoidDelegate();
        /// <summary>
        /// A negative limit makes FindNearObject accept an object at any distance, because it tests
        /// compDis &lt; 0 before comparing distances.
        /// </summary>
        const float MAX_SCENE_SIZE = -1;
        /// <summary>
        /// Invoked once from LoadLevelComplete after the level objects are indexed; the receiver
        /// can then call DynamicObjLoadBegin to start streaming.
        /// </summary>
        public VoidDelegate OnLoadLevelCompleteHandler;

        const float VIEW_DISTANCE = 15.0f;
        public string mSceneName;
        public bool mScenePreLoaded = false;
        protected UILoadSceneEx mLoadScene;
        protected SceneData mSceneData = new SceneData();
        protected ushort mSceneID = ushort.MaxValue;

        protected List<GameObject> mSceneObjs = new List<GameObject>();
        protected List<GameObject> mTopObjs = new List<GameObject>();
        /// <summary>
        /// Ids come from one counter in ParaseConfig, so a key in mObjRes never appears in
        /// mNoActiveObjRes, and FindNearObject reports which pair of dictionaries owns the id.
        /// </summary>
        protected Dictionary<int, List<ResourceData>> mObjRes = new Dictionary<int, List<ResourceData>>();
        protected Dictionary<int, List<GameObject>> mObjs = new Dictionary<int, List<GameObject>>();
        /// <summary>
        /// Objects in these groups are deactivated after the level loads and only reactivated when
        /// their batch finishes.
        /// </summary>
        protected Dictionary<int, List<ResourceData>> mNoActiveObjRes = new Dictionary<int, List<ResourceData>>();
        protected Dictionary<int, List<GameObject>> mNoActiveObjs = new Dictionary<int, List<GameObject>>();

        protected bool mActive = true;
        private bool mInformSceneLoaded = false;
        /// <summary>
        /// mUnLoaded and mPreDonwloaded are set by independent callbacks, and OnUpdate waits for
        /// both before calling LoadSceneEnd; mLoadedLevel and mUnLoaded together gate
        /// mScenePreLoaded.
        /// </summary>
        protected bool mLoadedLevel = false, mUnLoaded = false, mPreDonwloaded = false;
        protected bool mLoadSceneEnd = false;
        /// <summary>
        /// URLs already loaded through LoadSceneEnd, used to skip re-requesting the same paths for
        /// preload and dynamic-object batches.
        /// </summary>
        protected List<string> mLoadedResource = new List<string>();
        /// <summary>
        /// Dependencies held for this scene; OnSceneResLoaded and Release zero their ref counts to
        /// free them.
        /// </summary>
        protected List<AssetCollectDepEx> mAssetDepList = new List<AssetCollectDepEx>();

        protected AssetCollectDepEx mPreloadResources;

        protected string mSceneMusic = "100030003/Scene Music/clgy.ogg";

        private bool bLoginScene = false;

        public float progress
        {
            get
            {
                // Each stage reads 0 until SceneManager holds its async handle, since Init nulls
                // all three handles.
                float progress1 = (null == SceneManager.Instance.mLoadLevelAsync) ? 0.0f : SceneManager.Instance.mLoadLevelAsync.progress;
                float progress2 = (null == SceneManager.Instance.mLoadEmptyAsync) ? 0.0f : SceneManager.Instance.mLoadEmptyAsync.progress;
                float progress3 = (null == SceneManager.Instance.mUnLoadAsync) ? 0.0f : SceneManager.Instance.mUnLoadAsync.progress;

                float progress4 = 0.0f;
                if (null != mPreloadResources && mPreloadResources.assetCount > 0)
                {
                    // Fraction of preload assets finished, e.g. 5 of 10 complete gives 0.5.
                    progress4 = mPreloadResources.completeCount / (float)mPreloadResources.assetCount;
                }

                // Login weights sum to 1.0 with the level load counted at 0.4, since there is no
                // pool unload stage.
                if (bLoginScene)
                    return progress2 * 0.1f + progress3 * 0.3f + progress4 * 0.2f + progress1 * 0.4f;

                // Pool unload progress counts as 1 once the unused-asset callback has run,
                // otherwise it is read from PoolManager if one exists.
                float progress5 = mUnLoaded ? 1.0f :
                    (PoolManager.Instance == null || PoolManager.Instance.GetUnLoadAsyc() == null
                    ? 0.0f : PoolManager.Instance.GetUnLoadAsyc().progress);

                // Weights sum to 1.0; e.g. empty level and unload done, preload at 0.5 and nothing
                // else gives 0.1 + 0.3 + 0.1 = 0.5.
                return (progress2 * 0.1f + progress3 * 0.3f + progress4 * 0.2f + progress1 * 0.3f + progress5 * 0.1f);
            }
        }

        public void Release()
        {
            // Marks every held dependency for quick removal with a zero ref count, and clears
            // mActive so batches finishing later return early in DynamicObjLoadEnd.
            for (int i = 0; i < mAssetDepList.Count; i++)
            {
                AssetCollectDepEx assetDep = mAssetDepList[i];
                if (null == assetDep)
                {
                    continue;
                }

                assetDep.RemoveQuickly = true;
                assetDep.refCount = 0;
            }

            mActive = false;
        }

        /// <summary>
        /// Entry point for a new map; the id and name are stored after LoadEmptyLevel starts but
        /// before ParseSceneConfig needs the name.
        /// </summary>
        public void Init(ushort id, string name, bool loginScene = false)
        {
            bLoginScene = loginScene;

            // Clearing the handles makes progress start from 0 instead of reading the previous
            // scene's loads.
            SceneManager.Instance.mLoadLevelAsync = null;
            SceneManager.Instance.mLoadEmptyAsync = null;
            SceneManager.Instance.mUnLoadAsync = null;

            mPreloadResources = null;

            LoadEmptyLevel();
            SceneManager.Instance.loadingScene = true;

            mSceneID = id;
            mSceneName = name;

            // Reads the scene config synchronously and, if it exists, starts the preload download
            // at once, in parallel with the empty-level load.
            ParseSceneConfig();

            // The listener stays off until LoadLevelComplete re-enables it, and only on the login
            // scene.
            if (Camera.main != null)
            {
                AudioListener al = Camera.main.gameObject.GetComponent<AudioListener>();

                if (al != null)
                    al.enabled = false;
            }
        }

        void LoadEmptyLevel()
        {
            // Outside the login flow, the login, character and download windows are closed before
            // the empty level replaces the scene.
            if (bLoginScene == false)
            {
                GameUIManager.instance.RemoveWindow("PLo_Login", true);
                GameUIManager.instance.RemoveWindow("PCP_CharCreate", true);
                GameUIManager.instance.RemoveWindow("PCP_CharSelect", true);
                GameUIManager.instance.RemoveWindow("PDL_DownLoad", true);
            }

            // The empty level frees the old scene first; its completion runs UnloadUnusedAssets.
            SceneManager.Instance.LoadSceneAsync("LoadEmpty", UnloadUnusedAssets, LoadLevelType.EmptyLevel);
        }

        void UnloadUnusedAssets()
        {
            // init the datas
            if (false == bLoginScene)
            {
                // Game data is initialised here while the empty level is shown: the database loads
                // first, and inventory init starts only on a later pass if the database was
                // already done.
                if (false == ScriptsLoader.mInitDBDone)
                {
                    ScriptsLoader.LoadDB(null);
                }
                else if (!Singleton<InventoryManagerEx>.GetInstance().IsInitFinished())
                {
                    InventoriesManager.instance.StartingInit();
                }
            }

            // The callback sets mUnLoaded, one of the two conditions OnUpdate needs before
            // LoadSceneEnd.
            SceneManager.Instance.OnUnloadUnusedAssets(OnUnloadUnusedAssets);
        }

        /// <summary>
        /// Appends the package folder, client version and all-scene asset name to
        /// emptySceneStringBuilder, then requests the asset named by sceneStringBuilder at plain
        /// priority, with LoadSceneConfigEnd as the callback.
        /// </summary>
        protected void LoadSceneConfigBegin()
        {
            int clientVersion = Singleton<ServiceManager>.GetInstance().GetVersionToInt32;
            SceneManager.GetInstance().emptySceneStringBuilder.AppendFormat("{0}{1}{2}{3}", PkgSetting.PkgAssetFolder, clientVersion, "/", PkgSetting.PkgAllSceneAsset);
            AssetManager.instance.GetAsset(SceneManager.GetInstance().sceneStringBuilder.ToString(), LoadSceneConfigEnd, AssetPRI.DownloadPRI_Plain);
        }

        /// <summary>
        /// Reads the scene's config text out of the loaded bundle by scene name; a missing or
        /// non-text object stops the chain without starting the preload.
        /// </summary>
        protected void LoadSceneConfigEnd(AssetEx asset)
        {
            Object obj = asset.Load(mSceneName);
            if (obj == null) return;
            TextFileHolder txtConfig = obj as TextFileHolder;
            if (txtConfig == null) return;

            mSceneData = JsonMapper.ToObject<SceneData>(txtConfig.bin);

            mSceneMusic = mSceneData.mMusicPath;

            LoadSceneBegin();
        }

        /// <summary>
        /// Same deserialise-then-begin steps as LoadSceneConfigEnd, but from a config already held
        /// by ResourceConfigManager; a missing config leaves mSceneData and the default music
        /// unchanged and nothing is downloaded.
        /// </summary>
        protected void ParseSceneConfig()
        {
            TextFileHolder txtConfig = ResourceConfigManager.instance.GetConfig(mSceneName);
            if (txtConfig == null) return;

            mSceneData = JsonMapper.ToObject<SceneData>(txtConfig.bin);

            mSceneMusic = mSceneData.mMusicPath;

            LoadSceneBegin();
        }

        // Check Resource In LocalCache.If not found,down load it from the web serve
        // if found load the resource
        protected void LoadSceneBegin()
        {
            // Maps each URL to its expected size; using the indexer means a duplicate path keeps
            // only the last size.
            Dictionary<string, int> resourcesUrl = new Dictionary<string, int>();

            //add prefeb
            foreach (ResourceData resData in mSceneData.mPreloadObjs)
            {
                // Paths loaded in an earlier scene are skipped.
                if (!mLoadedResource.Contains(resData.mPath))
                {
                    resourcesUrl[resData.mPath] = resData.mSize;
                }
            }

            // Height and block data are per map, named by appending the MapID to the base name,
            // and get size 0; the login scene has no map and skips them.
            if(!bLoginScene)
            {
                string heightInfoName = string.Format("{0}{1}", "HeightInfo", Singleton<GameClient>.GetInstance().MapID);
                string heightInfoPath = ScriptsLoader.getGameURL("HeightInfo", heightInfoName);
                string blockInfoName = string.Format("{0}{1}", "BlockInfo", Singleton<GameClient>.GetInstance().MapID);
                string blockInfoPath = ScriptsLoader.getGameURL("BlockInfo", blockInfoName);

                if (false == string.IsNullOrEmpty(heightInfoPath))
                {
                    resourcesUrl[heightInfoPath] = 0;
                }
                if (false == string.IsNullOrEmpty(blockInfoPath))
                {
                    resourcesUrl[blockInfoPath] = 0;
                }
            }

            // Downloads the scene asset and all collected URLs as one dependency set at high
            // priority; LoadSceneComplete only sets a flag, and OnUpdate does the actual loading.
            mPreloadResources = AssetManager.instance.GetCollectDepAsset(mSceneData.mSceneData.mPath, mSceneData.mSceneData.mSize,
                resourcesUrl, LoadSceneComplete, true, AssetPRI.DownloadPRI_High);
            // Holds a reference so the set survives until LoadSceneEnd records it in
            // mAssetDepList.
            mPreloadResources.refCount++;

            AssetManager.SetDLThreadNum(xyjClient.MaxDownloadCount);
        }

        protected void LoadSceneComplete(AssetCollectDepEx assetDep)
        {
            mPreDonwloaded = true;
        }

        /// <summary>
        /// Called from OnUpdate; the flag is set first so a null set still stops OnUpdate from
        /// calling again.
        /// </summary>
        protected void LoadSceneEnd(AssetCollectDepEx assetDep)
        {
            mLoadSceneEnd = true;

            if (assetDep == null) return;
            if (!mAssetDepList.Contains(assetDep))
                mAssetDepList.Add(assetDep);

            AssetEx[] deps = assetDep.GetDeps();
            if (deps != null)
            {
                for (int i = 0; i < deps.Length; i++)
                {
                    AssetEx asset = deps[i];
                    if (asset != null)
                    {
                        asset.LoadAll();
                        // Recording each dependency URL lets later preload and dynamic-object
                        // requests skip it.
                        mLoadedResource.Add(asset.url);
                    }
                }
            }

            assetDep.GetAsset().LoadAll();

            // disable current main camera to avoid repeating render and other problems
            if (Camera.main != null)
            {
                // The old main camera is disabled before the new level loads.
                Camera.main.gameObject.SetActive(false);
            }

            SceneManager.Instance.emptySceneStringBuilder.AppendFormat("{0}{1}", mSceneName, "(Clone)");
            // Appends the scene name with "(Clone)" to emptySceneStringBuilder, then starts the
            // level load using the name in sceneStringBuilder.
            SceneManager.Instance.LoadSceneAsync(SceneManager.Instance.sceneStringBuilder.ToString(), OnLoadLevelAsyncComplete, LoadLevelType.NewLevel);
        }

        /// <summary>
        /// Level load finished; the scene counts as preloaded only if the unused-asset pass has
        /// also completed.
        /// </summary>
        protected void OnLoadLevelAsyncComplete()
        {
            mLoadedLevel = true;

            OnPreloadComplete();
        }

        void OnUnloadUnusedAssets()
        {
            System.GC.Collect();
            mUnLoaded = true;
        }

        /// <summary>
        /// Both flags are needed because the level load and the unused-asset unload finish in
        /// either order.
        /// </summary>
        void OnPreloadComplete()
        {
            if (mUnLoaded && mLoadedLevel)
            {
                mScenePreLoaded = true;
            }
        }

        /// <summary>
        /// Runs from OnUpdate once mScenePreLoaded is set; resetting the flag makes it run once per
        /// scene.
        /// </summary>
        protected void LoadLevelComplete()
        {
            if (mScenePreLoaded)
            {
                SceneManager.Instance.mSceneName = mSceneName;

                // Parse Dynamic Objs from config file
                // read the config and found out the objs
                ParaseConfig();

                // disable all the mObjs declare in this launcher config
                DisableAllDynamicObjs();

                mScenePreLoaded = false;

                if (bLoginScene && Camera.main != null)
                {
                    AudioListener al = Camera.main.GetComponent<AudioListener>();

                    if (al != null)
                        al.enabled = true;
                }

                // Streaming of dynamic objects starts only if a receiver calls
                // DynamicObjLoadBegin, for example from this handler.
                if (null != OnLoadLevelCompleteHandler)
                {
                    OnLoadLevelCompleteHandler();
                }
            }
        }

        /// <summary>
        /// Polled every frame once streaming has no ids left: each call releases one held
        /// dependency, and the call after the list empties resets the flag and closes the load
        /// screen.
        /// </summary>
        protected void OnSceneResLoaded()
        {
            if (mAssetDepList.Count == 0)
            {
                mAssetDepList.Clear();
                mInformSceneLoaded = false;
                
                SceneManager.Instance.CloseSceneLoad();

                return;
            }

            // Releases the oldest entry first; e.g. three held sets take three frames, and the
            // fourth call closes the load screen.
            AssetCollectDepEx assetDep = mAssetDepList[0];
            if (assetDep == null) return;

            assetDep.RemoveQuickly = true;
            assetDep.refCount = 0;
            
            mAssetDepList.RemoveAt(0);
        }

        /// <summary>
        /// Builds one low-priority batch for an id, storing the id as the first batch parameter so
        /// DynamicObjLoadEnd can find its objects; paths already loaded are left out.
        /// </summary>
        protected void OnLoadResBegin(int id, List<ResourceData> resListData)
        {
            if (id == -1 || resListData == null) return;
            BatchAssetEx batchAssets = AssetManager.instance.CreateBatchAsset(DynamicObjLoadEnd);
            batchAssets.batchParams.Add(id);

            foreach (ResourceData resData in resListData)
            {
                if (!mLoadedResource.Contains(resData.mPath))
                {
                    // Each added dependency takes a reference, which OnSceneResLoaded or Release
                    // later zeroes.
                    AssetCollectDepEx assetDep = AssetManager.instance.AddAsset2Batch(batchAssets, resData.mPath, resData.mSize, null, AssetPRI.DownloadPRI_Low);
                    assetDep.refCount++;
                }

            }
            // download the seleted obj
            batchAssets.FoundComplete();
        }

        /// <summary>
        /// Picks the next id to stream: first any object within 20 units of the player, then any
        /// remaining object at all; with nothing left it hands over to OnSceneResLoaded through
        /// OnUpdate.
        /// </summary>
        public void DynamicObjLoadBegin()
        {
            bool bIsActiveOBJ = false;
            int nextIndex = FindNearObject(ref bIsActiveOBJ, 20.0f);
            if (nextIndex == -1)
            {
                nextIndex = FindNearObject(ref bIsActiveOBJ, MAX_SCENE_SIZE);
                if (nextIndex == -1)
                {
                    mInformSceneLoaded = true;
                    return;
                }

            }
            // The flag says whether the id came from the active or the deactivated dictionary,
            // which determines where its resource list is read from.
            if (bIsActiveOBJ)
                OnLoadResBegin(nextIndex, mObjRes[nextIndex]);
            else
                OnLoadResBegin(nextIndex, mNoActiveObjRes[nextIndex]);
        }

        /// <summary>
        /// Batch callback; loads every asset, turns that id's objects off and on again, removes the
        /// id from both dictionary pairs and requests the next id, so batches run one after another
        /// until none remain.
        /// </summary>
        protected void DynamicObjLoadEnd(BatchAssetEx batch)
        {
            // After Release the chain stops here and no further ids are requested.
            if (!mActive) return;
            if (batch.batchParams == null || batch.batchParams.Count < 1) return;
            // The id placed by OnLoadResBegin; a batch without parameters is ignored and the chain
            // does not continue.
            var id = (int)batch.batchParams[0];

            foreach (AssetCollectDepEx collDep in batch.collectDepAssets)
            {
                if (!mAssetDepList.Contains(collDep))
                    mAssetDepList.Add(collDep);

                AssetEx asset = collDep.GetAsset();
                if (asset != null)asset.LoadAll();
            }

            if (mObjs.ContainsKey(id))
            {
                foreach (var obj in mObjs[id])
                {
                    RefurbishMaterialAll(obj);
                    obj.SetActive(false);
                    obj.SetActive(true);
                }
                // Removing the id keeps FindNearObject from choosing it again, which is how the
                // chain terminates.
                mObjs.Remove(id);
                if (mObjRes.ContainsKey(id))
                    mObjRes.Remove(id);
            }

            if (mNoActiveObjs.ContainsKey(id))
            {
                // Deactivated objects become active here once their resources are loaded.
                foreach (var obj in mNoActiveObjs[id])
                {
                    RefurbishMaterialAll(obj);
                    obj.SetActive(false);
                    obj.SetActive(true);
                }
                mNoActiveObjs.Remove(id);
                if (mNoActiveObjRes.ContainsKey(id))
                    mNoActiveObjRes.Remove(id);
            }

            DynamicObjLoadBegin();

        }

        /// <summary>
        /// Reassigns each material's shader to itself, then repeats for every child, covering the
        /// whole hierarchy under gObj.
        /// </summary>
        protected void RefurbishMaterialAll(GameObject gObj)
        {
            if (null == gObj) return;

            if (gObj.renderer != null)
            {
                for (int i = 0; i < gObj.renderer.materials.Length; i++)
                {
                    Material mtl = gObj.renderer.materials[i];
                    if (mtl != null)
                    {
                        if (mtl.shader != null)
                            mtl.shader = mtl.shader;
                        gObj.renderer.materials[i] = mtl;
                    }
                }
            }

            for (int i = 0; i < gObj.transform.childCount; i++)
            {
                GameObject Child = gObj.transform.GetChild(i).gameObject;
                RefurbishMaterialAll(Child);
            }
        }

        /// <summary>
        /// Only the deactivated-group objects are switched off; active-group objects stay visible
        /// while their resources stream in.
        /// </summary>
        void DisableAllDynamicObjs()
        {
            //Diable the model in dynamic objs dict
            foreach (List<GameObject> objList in mNoActiveObjs.Values)
            {
                foreach (GameObject obj in objList)
                {
                    obj.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Indexes configured dynamic objects: root GameObjects matched by name share one id if the
        /// entry has resources, otherwise the entry's children are matched below each root.
        /// </summary>
        protected void ParaseConfig()
        {
            mSceneObjs.Clear();
            // FindObjectsOfType returns active objects only, so inactive roots cannot be matched.
            Object[] parObjs = Object.FindObjectsOfType(typeof(GameObject));

            foreach (Object obj in parObjs)
            {
                GameObject tempObj = obj as GameObject;
                if (tempObj.transform.parent == null)
                    mTopObjs.Add(tempObj);
            }

            // The counter continues through the deactivated list, so ids stay unique across both
            // dictionary pairs.
            int id = 0;
            foreach (GOResource objData in mSceneData.mDynamicObjs)
            {
                string name = objData.mName;
                List<GameObject> foundTopObjs = new List<GameObject>();
                foreach (GameObject rootObj in mTopObjs)
                {
                    if (rootObj.name == name)
                    {
                        foundTopObjs.Add(rootObj);
                        mSceneObjs.Add(rootObj);
                    }
                }

                if (foundTopObjs.Count <= 0) continue;

                // E.g. two roots named the same, with resources, both go under id 0 and load in
                // one batch; without resources the search descends into their children instead.
                if ( objData.mHasResource != false )
                {
                    mObjs[id] = foundTopObjs;
                    mObjRes[id++] = objData.mResources;
                }
                else
                {
                    foreach (GameObject fObj in foundTopObjs)
                    {
                        RelatObjAtConfig(objData, fObj, ref id);
                    }
                }
            }

            //Save the model object that is diabled
            foreach (GOResource objData in mSceneData.mDynamicNoActiveObjs)
            {
                string name = objData.mName;
                List<GameObject> foundTopObjs = new List<GameObject>();
                foreach (GameObject rootObj in mTopObjs)
                {
                    if (rootObj.name == name)
                    {
                        foundTopObjs.Add(rootObj);
                    }
                }

                if (foundTopObjs.Count <= 0) continue;

                // Same matching as the active list, but results go to the dictionaries that
                // DisableAllDynamicObjs switches off; matched roots are not added to mSceneObjs.
                if ( objData.mHasResource != false )
                {
                    mNoActiveObjs[id] = foundTopObjs;
                    mNoActiveObjRes[id++] = objData.mResources;
                }
                else
                {
                    foreach (GameObject fObj in foundTopObjs)
                    {
                        RelatNoActiveObjAtConfig(objData, fObj, ref id);
                    }
                }
            }
        }

        /// <summary>
        /// Walks the config tree in step with the scene tree: a child entry with resources claims
        /// the next id for all same-named direct children, otherwise the walk descends one more
        /// level.
        /// </summary>
        protected void RelatObjAtConfig(GOResource goResource, GameObject parObj, ref int id)
        {
            foreach (GOResource children in goResource.mGoChildren)
            {
                string name = children.mName;
                List<GameObject> foundChilds = GetObjsAtNameInChildren(parObj, name);
                if (foundChilds != null && foundChilds.Count > 0)
                {
                    if ( children.mHasResource != false )
                    {
                        mObjs[id] = foundChilds;
                        mObjRes[id++] = children.mResources;
                    }
                    else
                    {
                        foreach (GameObject fObj in foundChilds)
                        {
                            RelatObjAtConfig(children, fObj, ref id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of RelatObjAtConfig that fills the deactivated-object dictionaries, sharing the
        /// same id counter.
        /// </summary>
        protected void RelatNoActiveObjAtConfig(GOResource goResource, GameObject parObj, ref int id)
        {

            foreach (GOResource children in goResource.mGoChildren)
            {
                string name = children.mName;
                List<GameObject> foundChilds = GetObjsAtNameInChildren(parObj, name);
                if (foundChilds != null && foundChilds.Count > 0)
                {
                    if ( children.mHasResource != false )
                    {
                        mNoActiveObjs[id] = foundChilds;
                        mNoActiveObjRes[id++] = children.mResources;
                    }
                    else
                    {
                        foreach (GameObject fObj in foundChilds)
                        {
                            RelatNoActiveObjAtConfig(children, fObj, ref id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matches direct children only; a null parent or empty name returns null, which callers
        /// treat like no match.
        /// </summary>
        List<GameObject> GetObjsAtNameInChildren(GameObject parent, string name)
        {
            if (parent == null || string.IsNullOrEmpty(name)) return null;
            List<GameObject> foundGObjs = new List<GameObject>();
            for (int i = 0; i < parent.transform.childCount; i++)
            {
                GameObject Child = parent.transform.GetChild(i).gameObject;
                if (Child.name == name)
                    foundGObjs.Add(Child);
            }
            return foundGObjs;
        }

        /// <summary>
        /// Returns the key of the first object within distance in dictionary order, not necessarily
        /// the closest; -1 if none, and any object matches when distance is negative.
        /// </summary>
        protected int FindNearObject(Vector3 playerPos, float distance, Dictionary<int, List<GameObject>> OBJs)
        {
            int result = -1;
            float compDis = distance;
            float objDis = 0.0f;

            foreach (KeyValuePair<int, List<GameObject>> pair in OBJs)
            {
                foreach (GameObject obj in pair.Value)
                {
                    objDis = GameClient.GetDistanceProx(playerPos, obj.transform.position);
                    if (compDis < 0 || objDis <= compDis)
                    {
                        result = pair.Key;
                        return result;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the entity with id 0 as the player, or the origin if it is absent; active objects
        /// are preferred over deactivated ones at the same distance limit.
        /// </summary>
        protected int FindNearObject(ref bool bIsActiveOBJ, float distance)
        {
            Vector3 playerPos = Vector3.zero;
            EntityCL playerEntity = Singleton<EntityManager>.GetInstance().GetEntity(0);
            if (playerEntity != null)
            {
                playerPos = ((UserEntity)playerEntity).GetPosition();
            }

            int result = -1;

            result = FindNearObject(playerPos, distance, mObjs);

            if (result != -1)
            {
                bIsActiveOBJ = true;
                return result;
            }

            result = FindNearObject(playerPos, distance, mNoActiveObjs);
            bIsActiveOBJ = false;
            return result;
        }

        /// <summary>
        /// Appends "Data/Scene/" plus the resource path to emptySceneStringBuilder; a null resource
        /// appends nothing and nothing is returned.
        /// </summary>
        protected void GetResourcePath(ResourceData resourceData)
        {
            if (resourceData == null) return;
            SceneManager.GetInstance().emptySceneStringBuilder.AppendFormat("{0}/{1}/{2}", "Data", "Scene", resourceData.mPath);
        }

        /// <summary>
        /// Polls the loading stages each frame, so flags set in callbacks are acted on here in this
        /// order.
        /// </summary>
        public void OnUpdate()
        {
            // The level load begins only after both the unused-asset pass and the preload download
            // have completed, and only once.
            if (mUnLoaded && mPreDonwloaded && !mLoadSceneEnd)
            {
                LoadSceneEnd(mPreloadResources);
            }

            if (false != mScenePreLoaded)
            {
                LoadLevelComplete();
            }

            if (mInformSceneLoaded)
            {
                OnSceneResLoaded();
            }
        }

        protected void OnNextResBegin()
        {
            DynamicObjLoadBegin();
        }

        /// <summary>
        /// Music path from the scene config, or the default when no config was parsed.
        /// </summary>
        public string GetSceneMusicConf()
        {
            return mSceneMusic;
        }

    }

    // 场景地图的ShowName，场景加载的预制等信息
    public class SceneMapInfo
    {
        /// <summary>
        /// Names must match the mapType strings exactly for GetMapType to parse them.
        /// </summary>
        public enum MapType
        {
            Default,        // 默认
            LeftTop,        // 左上信息框
            RightTop,       // 右上信息框
            None,           // 不显示
        }

        public string showName;
        public string sceneName;
        public ushort ID;
        public string mapType;      // 地图类型(无,左上,右上)
        public string dungeonSheet; // 副本图文件名

        /// <summary>
        /// Parses mapType by enum name, e.g. "LeftTop" gives LeftTop; a null, unknown or
        /// differently cased string throws and falls back to None, so Default is returned only for
        /// an explicit "Default".
        /// </summary>
        public MapType GetMapType()
        {
            MapType eType = MapType.Default;

            try
            {
                eType = (MapType)System.Enum.Parse(typeof(MapType), mapType);
            }
            catch
            {
                eType = MapType.None;
            }

            return eType;
        }
    }
};
