/*
 * Manages particle effects: it builds effect GameObjects from loaded templates, pools them, and
 * returns or destroys them when their lifetime ends. CreateParticleInstance first tries the
 * name-keyed cache, then a template clone. If neither exists, it returns a placeholder object at
 * once and starts an asset load whose callbacks store the template and notify the instance. Update
 * counts down each tracked effect's timeout, recycles the expired ones through RemoveFX, and
 * destroys at most one queued GameObject per call. A weight sorts each effect name into a high or
 * low list, and that list decides what UnLoadFx and ClearAllCache keep or drop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using FenteDex;


public class FxManager : Singleton<FxManager>
{
    /// <summary>
    /// A pooled record that ties a live ParticleInstance to the seconds left before Update hands it
    /// to RemoveFX.
    /// </summary>
    public class Fx2Remove : IDisposable, IPooledObjSupporter
    {
        public ParticleInstance Instance;
        public float TimeOut;
        public bool TestNoMoreParticles;
        public Fx2Remove()
        {

        }
        /// <summary>
        /// Clears every field so a record reused from fx2RomvePool starts with no instance and no
        /// time left.
        /// </summary>
        public void Reset()
        {
            Instance = null;
            TimeOut = 0;
            TestNoMoreParticles = false; //true 只要粒子数为0立刻删除
        }
        public void Dispose()
        {

        }
    };

    #region Fx-Weight
    public const int DefaultFxWeight = 10;
    public const int PlayerFxWeight = 1;
    public const int UserFxWeight = 0;
    public const int NpcFxWeight = 3;
    /// <summary>
    /// Keeps only the low 16 bits of a weight. AddWeightKey puts a name in the high list only when
    /// those bits are zero. For example, DefaultFxWeight 10 gives 10, so the name goes to the low
    /// list; UserFxWeight 0 gives 0, so it goes to the high list.
    /// </summary>
    const int FxTypeWeightFilter = 0x0000FFFF;
    /// <summary>
    /// All set bits lie above the low 16, so masking this with FxTypeWeightFilter gives 0 and the
    /// name is filed as high.
    /// </summary>
    public const int HightRightWeight = 0x00FF0000;
    public const int LowRightWeight = 0x00000000;
    const int FxRightWeightFilter = 0x0FFF0000;//判断粒子最高权限
    #endregion

    public const float FX_MANAGER_DEFAULT_TIMEOUT = 5.0f;
    /// <summary>
    /// Init returns early once isInited is set, so a second call does no harm.
    /// </summary>
    public FxManager()
    {
        Init();
    }

    public const string FakeGameObjectName = "tempFxObject";

    /// <summary>
    /// Tracks names whose assets are already loading, so a second request for the same effect can
    /// join the pending load instead of starting another.
    /// </summary>
    CSmallResourceLoadingWaiter mResourceWaiter;

    /// <summary>
    /// Cached inactive effect objects, keyed by effect name; placeholder objects share the
    /// FakeGameObjectName key.
    /// </summary>
    ObjectCachePool gameObjectPool;
    ObjectCachePool.CacheReleaser mGameObjectReleaser;

    ObjectPool particleInstancePool;
    ObjectPool fx2RomvePool;
    /// <summary>
    /// Parent for active effect objects; pooled ones sit under PoolObjectMounter.
    /// </summary>
    Transform mDissociateFxMounter;
    Transform PoolObjectMounter;
    Vector3 QuietFxLocalPos;
    Vector3 QuietFxScale;


    /// <summary>
    /// Count of registered non-placeholder effect objects, never allowed below zero.
    /// </summary>
    int ActiveParticleSystem;

    //为基本的粒子创建模版
    Dictionary<string, GameObject> fxTempleteMap;

    //存储key以权限区别
    List<string> mHighRighKey;
    /// <summary>
    /// Names filed by AddWeightKey. Low-list names lose their templates and cached objects in
    /// UnLoadFx and ClearAllCache; high-list names keep their templates there unless ClearAllCache
    /// is asked to drop them.
    /// </summary>
    List<string> mLowRighKey;

    //objectDestroyList
    List<GameObject> mObjectToDestroy;

    /// <summary>
    /// Scene effects start visible, synced effects on, and the high-LOD layout off.
    /// </summary>
    bool mUpSceneFxs;
    bool mUpSyncFxs;
    bool mUseAbsFxs;

    /// <summary>
    /// Builds the pools, mounters and maps, and hooks the scene-load event. It must run before any
    /// other member is used, because those members read the fields it creates.
    /// </summary>
    public void Init()
    {
        if (isInited)
        {
            return;
        }
        mResourceWaiter = new CSmallResourceLoadingWaiter();
        mResourceWaiter.Init();

        Fx2RemoveList = new List<Fx2Remove>();
        mGameObjectReleaser = new ObjectCachePool.CacheReleaser();
        mGameObjectReleaser.RegisterRelease(ReleaseFxGameObject);
        gameObjectPool = new ObjectCachePool(mGameObjectReleaser, 32, 128);

        // Both mounters survive scene loads, so pooled and active effect objects parented to them
        // are not unloaded with the scene.
        GameObject mounterObj = new GameObject("FxInPoolMounter");
        GameObject.DontDestroyOnLoad(mounterObj);
        Transform tran = mounterObj.transform;
        tran.position = Vector3.zero;
        tran.localScale = Vector3.one;
        tran.rotation = Quaternion.identity;
        PoolObjectMounter = tran;

        mounterObj = new GameObject("DissocateFxMounter");
        GameObject.DontDestroyOnLoad(mounterObj);
        tran = mounterObj.transform;
        tran.position = Vector3.zero;
        tran.localScale = Vector3.one;
        tran.rotation = Quaternion.identity;
        mDissociateFxMounter = tran;

        QuietFxLocalPos.Set(0f, 0f, 0f);
        QuietFxScale.Set(1f, 1f, 1f);

        particleInstancePool = new ObjectPool();
        particleInstancePool.Initialize(typeof(ParticleInstance), null, DefaultFxWeight, 200);

        fx2RomvePool = new ObjectPool();
        fx2RomvePool.Initialize(typeof(Fx2Remove), null, DefaultFxWeight, 100);

        ActiveParticleSystem = 0;

        fxTempleteMap = new Dictionary<string, GameObject>();
        mHighRighKey = new List<string>();
        mLowRighKey = new List<string>();

        mObjectToDestroy = new List<GameObject>();
        mUpSceneFxs = true;
        mUpSyncFxs = true;
        mUseAbsFxs = false;
        // Applies the current scene-effect switch once now, and again after every scene load.
        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(GameEventID.GELoadSceneEnd, OnSceneLoadCompleteChangeFxs);
        OnSceneLoadCompleteChangeFxs(null);
        isInited = true;

    }

    #region params details
    /// <summary>
    /// The enum's numeric value is used directly as the creation weight.
    /// </summary>
    public int GetEntityTypeFxWeight(EntityType type)
    {
        return (int)type;
    }
    #endregion


    #region create function
    //获得模板签名
    public void PreLoadFxTemplate(string name, int createWeight = 0)
    {
        // Empty names are ignored before they are filed by weight.
        if (string.IsNullOrEmpty(name))
        {
            return;
        }
        AddWeightKey(name, createWeight);
        ParticleResourceData tPSData = ParticleManager.instance.GetParticleResourceData(name);
        if (tPSData == null)
        {
            return;
        }
        // If the asset loads, DelegateAddTemplete stores the prefab as the template for this name.
        AssetCollectDepEx.AssetCollectDepComplete CreateFxCallbacks = new AssetCollectDepEx.AssetCollectDepComplete(DelegateAddTemplete);

        bool IsLoadingResource = mResourceWaiter.IsResourceLoading(name);
        // When a load for the name is already pending, the request joins it and no second download
        // starts. A false return falls through to a direct download with a fresh delegate.
        bool ret = mResourceWaiter.RegisterLoadingResource(name, CloneFromTemplete, null, ref CreateFxCallbacks);
        if (ret)
        {
            if (!IsLoadingResource)
            {
                AssetManager.instance.GetCollectDepAsset(tPSData.mParticlePrefab
                        , tPSData.mParticleResources
                        , CreateFxCallbacks
                        , AssetPRI.DownloadPRI_Plain);
            }
        }
        else
        {
            CreateFxCallbacks = null;
            CreateFxCallbacks += DelegateAddTemplete;
            AssetManager.instance.GetCollectDepAsset(tPSData.mParticlePrefab
                , tPSData.mParticleResources
                , CreateFxCallbacks
                , AssetPRI.DownloadPRI_Plain);
        }
    }

    /// <summary>
    /// Returns a stopped instance, or null when the name is empty or the pool yields nothing. If no
    /// cached object or template exists, the instance wraps a placeholder and the asset load is
    /// started; fx.LoadResourceComplete is attached so the instance can receive the real object
    /// later.
    /// </summary>
    public ParticleInstance CreateParticleInstance(string name, Vector3 pos, int createrWeight = DefaultFxWeight, bool useFake = false)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        ParticleInstance fx = particleInstancePool.RentObject() as ParticleInstance;
        if (fx == null)
        {
            return null;
        }

        // With useFake, a placeholder is used even when a template exists.
        GameObject temp = null;
        if (useFake)
        {
            temp = RentFakeGameObject(pos);
            fx.IsUsingFakeObject = true;
        }

        if (temp == null)
        {
            // IsSystemLeisure returns true as written, so the placeholder branch below is not
            // reached through it.
            if (IsSystemLeisure(createrWeight))
            {
                temp = gameObjectPool.TryHitCache(name) as GameObject;
                if (temp == null)
                {
                    temp = CloneFromTemplete(name);
                }
            }
            else
            {
                temp = RentFakeGameObject(pos);
            }
        }

        // The name is filed by weight even when creation falls back to a placeholder, so the later
        // cleanup lists already know it.
        AddWeightKey(name, createrWeight);
        // No cache hit and no template means the asset is not yet loaded.
        if (temp == null)
        {
            temp = RentFakeGameObject(pos);
            fx.Cast(temp, true);
            fx.IsUsingFakeObject = true;
            ParticleResourceData tPSData = ParticleManager.instance.GetParticleResourceData(name);

            if (tPSData == null)
            {
                return fx;
            }
            AssetCollectDepEx.AssetCollectDepComplete CreateFxCallbacks = new AssetCollectDepEx.AssetCollectDepComplete(DelegateAddTemplete);

            bool IsLoadingResource = mResourceWaiter.IsResourceLoading(name);
            // CloneFromTemplete and the instance callback are handed to the waiter, so when the
            // pending load finishes it can produce an object for this instance.
            bool ret = mResourceWaiter.RegisterLoadingResource(name, CloneFromTemplete, fx.LoadResourceComplete, ref CreateFxCallbacks);
            if (ret)
            {
                if (!IsLoadingResource)
                {
                    AssetManager.instance.GetCollectDepAsset(tPSData.mParticlePrefab,
                            tPSData.mParticleResources, CreateFxCallbacks, AssetPRI.DownloadPRI_Plain);
                }
            }
            else
            {
                // The delegate is rebuilt from scratch here so only the template store and this
                // instance's callback run.
                CreateFxCallbacks = null;
                CreateFxCallbacks = DelegateAddTemplete;
                CreateFxCallbacks += fx.LoadResourceComplete;
                AssetManager.instance.GetCollectDepAsset(tPSData.mParticlePrefab,
                            tPSData.mParticleResources, CreateFxCallbacks, AssetPRI.DownloadPRI_Plain);
            }
        }
        else
        {
            // Moves a cached or cloned object under the active mounter, switches it on and places
            // it at pos.
            RecoverGameObject(ref temp, pos);
            fx.Cast(temp, true);
        }
        if (fx.InstanceObject != null)
        {
            fx.Pos = pos;   // 保存一下位置
            fx.PSName = name;
        }
        if (fx != null)
        {
            // Every created instance is returned stopped; the caller starts it.
            fx.Stop();
        }
        return fx;
    }

    /// <summary>
    /// Creates with the default weight and queues removal after lifeTime seconds, 5 by default.
    /// </summary>
    public ParticleInstance CreateParticleInstanceWithLifeTime(string name, Vector3 pos, float lifeTime = FxManager.FX_MANAGER_DEFAULT_TIMEOUT)
    {
        ParticleInstance fx = CreateParticleInstance(name, pos);
        if (fx != null)
            AddFX(fx, lifeTime);
        return fx;

    }
    #endregion

    #region pool-Object action
    /// <summary>
    /// If the pool refuses the object, it is queued for destruction rather than left in the scene.
    /// </summary>
    public void AddObjectToCache(string key, GameObject obj)
    {
        if (string.IsNullOrEmpty(key) || obj == null)
        {
            return;
        }
        if (!gameObjectPool.AddCache(key, obj))
        {
            PushGameObjectToDestroy(obj);
        }
    }

    /// <summary>
    /// Only objects whose name contains FakeGameObjectName are taken back; they are parked inactive
    /// before caching.
    /// </summary>
    public void GiveBackFakeGameObject(GameObject obj)
    {
        if (obj == null || !obj.name.Contains(FxManager.FakeGameObjectName))
        {
            return;
        }
        QuietGameObject(ref obj);
        if (!gameObjectPool.AddCache(FxManager.FakeGameObjectName, obj))
        {
            PushGameObjectToDestroy(obj);
        }
    }

    //对象池挂载
    public GameObject RentFakeGameObject(Vector3 pos)
    {
        // A cache hit is reactivated and moved to pos. A newly made object keeps its default
        // position and parent.
        GameObject temp = gameObjectPool.TryHitCache(FakeGameObjectName) as GameObject;
        if (temp == null)
        {
            temp = new GameObject(FakeGameObjectName);
        }
        else
        {
            RecoverGameObject(ref temp, pos);
        }
        return temp;
    }
    #endregion

    /// <summary>
    /// Parents the object to mDissociateFxMounter and activates it before moving it, so pos is a
    /// world position.
    /// </summary>
    private void RecoverGameObject(ref GameObject Go, Vector3 pos)
    {
        if (Go == null)
        {
            return;
        }
        Go.transform.parent = mDissociateFxMounter;
        Go.SetActive(true);

        Go.transform.position = pos;
    }

    /// <summary>
    /// Selects which parts of an effect show. With an FxClassDefine component, the high flag
    /// applies LOD2 and otherwise LOD0. Without one, the high flag shows only child 0 and otherwise
    /// shows every child.
    /// </summary>
    public void FixFxsActive4Device(GameObject FxObject)
    {
        if (FxObject == null)
        {
            return;
        }
        if (mUseAbsFxs == true)
        {
            int iFxCount = FxObject.transform.childCount;
            for (int i = 0; i < iFxCount; i++)
            {
                FxClassDefine fxClassDefine = FxObject.GetComponent<FxClassDefine>();

                //T3 特效定义方式
                if (fxClassDefine != null)
                {
                    int iLOD = (int)FxLOD.LOD2;//分配到最高LOD
                    fxClassDefine.ApplyConf(iLOD);
                }
                //MOBA 特效定义方式
                else
                {
                    Transform child = FxObject.transform.GetChild(i);
                    if (child == null)
                        continue;
                    // With three children, child 0 is active and children 1 and 2 are hidden.
                    if (i == 0)
                    {
                        child.gameObject.SetActive(true);
                    }
                    else
                    {
                        child.gameObject.SetActive(false);
                    }
                }
            }
        }
        else
        {
            int iFxCount = FxObject.transform.childCount;
            for (int i = 0; i < iFxCount; i++)
            {
                FxClassDefine fxClassDefine = FxObject.GetComponent<FxClassDefine>();

                //T3特效
                if (fxClassDefine != null)
                {
                    int iLOD = (int)FxLOD.LOD0;//分配到最低LOD
                    fxClassDefine.ApplyConf(iLOD);
                }

                //MOBA特效
                else
                {
                    Transform child = FxObject.transform.GetChild(i);
                    if (child != null)
                    {
                        child.gameObject.SetActive(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Parks an object inactive under PoolObjectMounter at the local origin with unit scale and no
    /// rotation, ready for reuse.
    /// </summary>
    private void QuietGameObject(ref GameObject Go)
    {

        if (Go == null)
        {
            return;
        }
        Go.SetActive(false);
        Go.transform.parent = PoolObjectMounter.transform;
        Go.transform.localPosition = QuietFxLocalPos;
        Go.transform.localRotation = Quaternion.identity;
        Go.transform.localScale = QuietFxScale;
    }

    //特效权限管理        
    private void AddWeightKey(string name, int weight)
    {
        if (string.IsNullOrEmpty(name))
        {
            return;
        }
        // For example, weight 0x00FF0003 masks to 3, so the name is filed as low.
        int curWeight = weight & FxTypeWeightFilter;
        if (mHighRighKey.Contains(name) || mLowRighKey.Contains(name))
        {
            // A zero low part promotes a low name to high. A nonzero one never demotes, so once a
            // name is high it stays high until the list is cleared.
            if (curWeight == 0)
            {
                if (mLowRighKey.Contains(name))
                {
                    mLowRighKey.Remove(name);
                    mHighRighKey.Add(name);
                }
                else
                {
                    return;
                }
            }
            else
            {
                if (mHighRighKey.Contains(name))
                {
                    return;
                }
                else
                {
                    return;
                }
            }
        }
        else
        {
            if (curWeight == 0)
            {
                mHighRighKey.Add(name);
            }
            else
            {
                mLowRighKey.Add(name);
            }
        }
    }

    //判断特效系统层次
    bool IsSystemLeisure(int weight)
    {
        return true;    //游戏中，不受粒子数量影响马上创建粒子效果
    }

    #region particle life management
    //激活的粒子系统数
    public void RegisterActiveParticleInstance(GameObject go)
    {
        // Placeholder objects are not counted; this matches on the exact name, not a substring.
        if (go != null && go.name != FakeGameObjectName)
        {
            ActiveParticleSystem++;
        }
    }
    public void UnRegisterActiveParticleInstance(GameObject go)
    {
        if (go != null && go.name != FakeGameObjectName)
        {
            ActiveParticleSystem--;
        }
        // Keeps the count at zero or above even when unregister calls outnumber register calls.
        if (ActiveParticleSystem < 0)
        {
            ActiveParticleSystem = 0;

        }

    }
    /// <summary>
    /// Effects awaiting removal, counted down by Update.
    /// </summary>
    List<Fx2Remove> Fx2RemoveList;
    #endregion

    public int GetNumFxToRemove()
    {
        return Fx2RemoveList.Count;
    }

    /// <summary>
    /// Clears the instance and detaches its object. A placeholder is cached under
    /// FakeGameObjectName, a real object under its effect name, and either is queued for
    /// destruction if the pool refuses it. Both the instance and the record go back to their pools
    /// by hash code.
    /// </summary>
    public void RemoveFX(Fx2Remove tmpFx)
    {
        if (tmpFx.Instance != null)
        {
            string name = tmpFx.Instance.PSName;
            bool tFlag = tmpFx.Instance.IsUsingFakeObject;
            ParticleInstance tmpInstance = tmpFx.Instance;
            // The name and placeholder flag are read before Clear and UnCast, so they still
            // describe the object being recycled.
            tmpInstance.Clear(true);
            GameObject temp = tmpFx.Instance.UnCast();
            if (temp != null)
            {
                QuietGameObject(ref temp);
                if (tFlag)
                {
                    if (!gameObjectPool.AddCache(FakeGameObjectName, temp))
                    {
                        PushGameObjectToDestroy(temp);
                    }
                }
                else if (!gameObjectPool.AddCache(name, temp))
                {
                    PushGameObjectToDestroy(temp);
                }
            }
            particleInstancePool.GiveBackObject(tmpInstance.GetHashCode());
        }
        fx2RomvePool.GiveBackObject(tmpFx.GetHashCode());
    }
    /// <summary>
    /// Must be called each frame with the elapsed seconds. For example, a timeout of 0.1 with
    /// deltaTime 0.05 expires on the second call.
    /// </summary>
    public void Update(float deltaTime)
    {
        for (int i = 0; i < Fx2RemoveList.Count; i++)
        {
            Fx2Remove tmpFx = Fx2RemoveList[i];
            if (tmpFx == null)
            {
                continue;
            }
            tmpFx.TimeOut -= deltaTime;
            if (tmpFx.TimeOut <= 0)
            {

                // Stepping the index back after RemoveAt keeps the next entry from being skipped.
                Fx2RemoveList.RemoveAt(i);
                i--;
                RemoveFX(tmpFx);

            }
        }
        // Destroying one object per call spreads destruction cost over frames.
        GameObject tDestroyGo = PopGameObjectToDestroy();
        if (tDestroyGo != null)
        {
            GameObject.Destroy(tDestroyGo);
        }
        mResourceWaiter.Update(deltaTime);
    }

    /// <summary>
    /// Lets the object cache run its own periodic work; kept apart from Update.
    /// </summary>
    public void PoolUpdate()
    {
        if (gameObjectPool != null)
        {
            gameObjectPool.Update();
        }
    }

    public void AddFX(ParticleInstance fx)
    {
        AddFX(fx, 0);
    }

    public void AddFX(ParticleInstance fx, float timeOut)
    {
        AddFX(fx, timeOut, false);
    }

    /// <summary>
    /// A zero timeout stops the effect at once, and the next Update removes it. If the instance is
    /// already tracked, only its timeout is replaced, so no duplicate record is made.
    /// </summary>
    public void AddFX(ParticleInstance fx, float timeOut, bool testNoMoreParticles)
    {
        if (fx == null)
        {
            return;
        }
        if (timeOut == 0)
        {
            fx.Stop();
        }
        for (int i = 0; i < Fx2RemoveList.Count; i++)
        {
            if (Fx2RemoveList[i] != null && Fx2RemoveList[i].Instance == fx)
            {
                Fx2RemoveList[i].TimeOut = timeOut;
                return;
            }
        }
        Fx2Remove tmpRemove = fx2RomvePool.RentObject() as Fx2Remove;
        if (tmpRemove == null)
        {
            return;
        }
        tmpRemove.Instance = fx;
        tmpRemove.TimeOut = timeOut;
        tmpRemove.TestNoMoreParticles = testNoMoreParticles;
        Fx2RemoveList.Add(tmpRemove);
    }

    /// <summary>
    /// Same as CreateParticleInstanceWithLifeTime with an explicit timeout.
    /// </summary>
    public ParticleInstance InstantFx(string fxName, Vector3 pos, float timeOut)
    {
        ParticleInstance tFx = CreateParticleInstanceWithLifeTime(fxName, pos, timeOut);
        return tFx;
    }

    /// <summary>
    /// Returns every non-empty tracked effect's object and instance to their pools without running
    /// RemoveFX, then empties the list. Records whose instance is empty are dropped from the list
    /// but not given back.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < Fx2RemoveList.Count; i++)
        {
            Fx2Remove tmpFx = Fx2RemoveList[i];
            if (tmpFx != null && tmpFx.Instance != null && tmpFx.Instance.Empty() == false)
            {
                string name = tmpFx.Instance.PSName;
                bool tFlag = tmpFx.Instance.IsUsingFakeObject;
                ParticleInstance tInstance = tmpFx.Instance;
                GameObject temp = tmpFx.Instance.UnCast();
                QuietGameObject(ref temp);
                if (tFlag)
                    GiveBackFakeGameObject(temp);
                else
                    AddObjectToCache(name, temp);
                particleInstancePool.GiveBackObject(tInstance.GetHashCode());
                fx2RomvePool.GiveBackObject(tmpFx.GetHashCode());
            }
        }
        Fx2RemoveList.Clear();
    }

    bool isInited;


    //释放fxObject
    private void ReleaseFxGameObject(object obj)
    {
        // Called by the cache releaser; released objects are queued for destruction, not destroyed
        // immediately.
        GameObject go = obj as GameObject;
        if (go != null)
        {
            PushGameObjectToDestroy(go);
        }
    }

    /// <summary>
    /// Runs when an asset load completes. On success it instantiates the prefab and parks it; if a
    /// template with that name already exists, the new copy goes into the object cache instead.
    /// </summary>
    private void DelegateAddTemplete(AssetCollectDepEx assetDep)
    {
        if (assetDep == null || !assetDep.isDone || assetDep._error || assetDep.GetAsset() == null)
        {
            return;
        }
        assetDep.LoadAll();

        //直接使用prefab
        GameObject go = assetDep.GetAsset().Instantiate() as GameObject;
        if (go == null)
        {
            return;
        }
        QuietGameObject(ref go);
        if (!AddTemplate(go))
        {
            if (go != null)
            {
                AddObjectToCache(go.name, go);
            }
        }
    }

    /// <summary>
    /// Returns false for null or an already-present name. The map key is the object's name, which
    /// CloneFromTemplete later looks up by effect name.
    /// </summary>
    private bool AddTemplate(GameObject template)
    {
        if (template != null)
        {
            if (fxTempleteMap.ContainsKey(template.name))
            {//已经装载
                return false;
            }
 

            QuietGameObject(ref template);
            fxTempleteMap.Add(template.name, template);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Clones are activated at the origin and renamed to the key, so the name Unity gives a clone
    /// is replaced.
    /// </summary>
    private GameObject CloneFromTemplete(string name)
    {
        if (name == null || name == string.Empty)
        {
            return null;
        }
        GameObject template = null;
        if (fxTempleteMap.TryGetValue(name, out template))
        {
            GameObject obj = GameObject.Instantiate(template) as GameObject;
            if (obj != null)
            {
                RecoverGameObject(ref obj, Vector3.zero);
                obj.name = name;
            }
            return obj;
        }
        return null;
    }

    /// <summary>
    /// Drops templates and cached objects for every low-list name and empties that list. For
    /// high-list names it only shrinks the cache by its free count, so their templates stay.
    /// </summary>
    void UnLoadFx(ClientEvent eve)
    {
        for (int i = 0; i < mLowRighKey.Count; i++)
        {
            string key = mLowRighKey[i];
            GameObject template = null;
            if (fxTempleteMap.TryGetValue(key, out template))
            {
                PushGameObjectToDestroy(template);
                fxTempleteMap.Remove(key);

            }
            gameObjectPool.ClearCache(key);
        }
        mLowRighKey.Clear();
        for (int i = 0; i < mHighRighKey.Count; i++)
        {
            gameObjectPool.ShrinkCache(mHighRighKey[i], gameObjectPool.GetFreeCacheCount(mHighRighKey[i]));
        }
    }

    /// <summary>
    /// Duplicates are ignored, so an object is queued at most once.
    /// </summary>
    void PushGameObjectToDestroy(GameObject go)
    {
        if (go != null && mObjectToDestroy.Contains(go) == false)
        {
            mObjectToDestroy.Add(go);
        }
    }

    /// <summary>
    /// Returns the most recently queued object, or null when the queue is empty.
    /// </summary>
    GameObject PopGameObjectToDestroy()
    {
        GameObject result = null;
        if (mObjectToDestroy.Count > 0)
        {
            result = mObjectToDestroy[mObjectToDestroy.Count - 1];
            mObjectToDestroy.RemoveAt(mObjectToDestroy.Count - 1);
        }

        return result;
    }

    /// <summary>
    /// Recycles every tracked effect, empties the object cache, and drops low-list templates, plus
    /// high-list ones when asked. It then destroys every queued object at once instead of one per
    /// Update.
    /// </summary>
    public void ClearAllCache(bool clearHighWeightResource = false)
    {
        for (int i = 0; i < Fx2RemoveList.Count; i++)
        {
            Fx2Remove tmpFx = Fx2RemoveList[i];
            if (tmpFx == null)
            {
                continue;
            }
            Fx2RemoveList.RemoveAt(i);
            i--;
            RemoveFX(tmpFx);
        }
        gameObjectPool.ClearAllCache();

        List<string> Keys = new List<string>();

        for (int i = 0; i < mLowRighKey.Count; i++)
        {
            if (fxTempleteMap.ContainsKey(mLowRighKey[i]))
            {
                Keys.Add(mLowRighKey[i]);
            }
        }
        mLowRighKey.Clear();
        if (clearHighWeightResource)
        {
            for (int i = 0; i < mHighRighKey.Count; i++)
            {
                if (fxTempleteMap.ContainsKey(mHighRighKey[i]))
                {
                    Keys.Add(mHighRighKey[i]);
                }
            }
            mHighRighKey.Clear();
        }

        for (int j = 0; j < Keys.Count; j++)
        {
            PushGameObjectToDestroy(fxTempleteMap[Keys[j]]);
            fxTempleteMap.Remove(Keys[j]);

        }

        // Walking from the end destroys objects in the same order as repeated pops.
        int objectCount = mObjectToDestroy.Count;
        for (int i = objectCount-1; i >=0 ; i--)
        {
            GameObject tempDelGo = mObjectToDestroy[i];
            if (tempDelGo != null)
            {
                GameObject.Destroy(tempDelGo);
            }
        }
        mObjectToDestroy.Clear();
 
    }

    /// <summary>
    /// Asks the instance pool whether the instance with this hash code is free.
    /// </summary>
    public bool isParticleIdle(int hashCode)
    {
        return particleInstancePool.isIdle(hashCode);
    }

    /// <summary>
    /// 回收ParticleSystem
    /// </summary>
    /// <param name="key">回收的key,仅用于标识，可以不是ParticleSystem对应的key</param>
    /// <param name="go">要回收的ParticleSystem对象</param>
    /// <returns></returns>
    public bool RecycleParticleSystem(string key, GameObject go)
    {
        if (string.IsNullOrEmpty(key))
            return false;
        if (go == null)
            return false;
        // Returns false when the pool refuses the object; this method does not queue it for
        // destruction.
        if (!gameObjectPool.AddCache(key, go))
        {
            return false;
        }
        return true;
    }

    public bool IsSyncFxUp()
    {
        return mUpSyncFxs;
    }

    public bool IsSceneFxUp()
    {
        return mUpSceneFxs;
    }

    public bool IsUsingAbsFxs()
    {
        return mUseAbsFxs;
    }

    public void SwitchUseAbsSyncFx(bool switcher)
    {
        mUseAbsFxs = switcher;

    }

    public void SwitchSyncFx(bool switcher)
    {
        mUpSyncFxs = switcher;
    }

    /// <summary>
    /// Does nothing when the flag is unchanged or the scene-effect parent is missing or already in
    /// the requested state. Otherwise it toggles the parent and the static effects of characters
    /// with ids 0 to 254.
    /// </summary>
    public void SwitchSceneFxs(bool switcher)
    {
        if (mUpSceneFxs == switcher)
        {
            return;
        }
        mUpSceneFxs = switcher;
        GameObject scneFxObject = SceneFxSignal.GetSceneFxParent();
        if (scneFxObject == null)
        {
            return;
        }
        if (scneFxObject.activeSelf == switcher)
        {
            return;
        }
        scneFxObject.SetActive(switcher);
        // Ids outside 0 to 254 are not visited.
        for (int i = 0; i < 255; ++i)
        {
            CharacterEntity entity = Singleton<EntityManager>.GetInstance().GetEntity(i) as CharacterEntity;
            if (entity == null)
            {
                continue;
            }
            entity.SwitchAllStaticFxs(switcher);
        }     
    }

    /// <summary>
    /// Quality levels above 2 count as low-end; for example, level 3 returns true and level 2
    /// returns false.
    /// </summary>
    public bool IsLQDeviceToShutDownFx()
    {
        int level = HardWareQuality.GetQualityLevel();
        if (level > 2)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Brings the scene-effect parent in line with mUpSceneFxs after each scene load.
    /// </summary>
    private void OnSceneLoadCompleteChangeFxs(ClientEvent eve)
    {
        GameObject scneFxObject = SceneFxSignal.GetSceneFxParent();
        if (scneFxObject == null)
        {
            return;
        }
        if (scneFxObject.activeSelf == mUpSceneFxs)
        {
            return;
        }
        scneFxObject.SetActive(mUpSceneFxs);     
    }
}
