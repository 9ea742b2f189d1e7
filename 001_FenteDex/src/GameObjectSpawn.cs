/*
 * Loads a scene prop, either as one prefab asset found by base name or as a separate mesh and
 * material, and builds a GameObject from them. Load(meshFile, matFile) first takes mesh and
 * material from CharacterSpawnManager's cache and queues only the missing ones in an asset batch,
 * mesh before material. ResourceComplete reads them back in that order, caches them and calls
 * Generate, which puts the material on the object's renderer. LoadCompleteEvent fires after
 * success and after each handled failure, so handlers must check GetGameObjectSpawned for null.
 * Reset clears the loaded data but keeps handlers; ResetCallBack removes them.
 */
using UnityEngine;
using System;
using System.Text;
using FenteDex;

/// <summary>
/// 游戏装饰物对象
/// 场景内的棺材，宝箱，木箱等对象
/// </summary>
public class GameObjectSpawn
{
	#region 回调

    /// <summary>
    /// 加载资源的回调
    /// </summary>
    public event LoadCompleteHandle LoadCompleteEvent;
    public delegate void LoadCompleteHandle();

    #endregion

    #region Member

    /// <summary>
    /// 对象的名字前缀 比如石头对象分为石头mesh 石头Material 这时候mGoBaseName 即是石头模型文件名
    /// </summary>
    private string mGoBaseName;

    /// <summary>
    /// 创建GameObject 约定贴图和模型 需要统一路径！
    /// </summary>
    private GameObject mGameObjectSpawned = null;
    /// <summary>
    /// Mesh object from the cache or the batch; Generate casts it to GameObject and then clears
    /// this field.
    /// </summary>
    private UnityEngine.Object mMeshObj = null;
    private Material mMaterialObj = null;

    /// <summary>
    /// 对象模型文件
    /// </summary>
    private string mObjectFileName = null;

    /// <summary>
    /// 材质资源文件
    /// </summary>
    private string mMaterialFileName = null;

    /// <summary>
    /// 资源索引
    /// </summary>
    private int mAssetIndex = 0;

    /// <summary>
    /// 辅助字符串
    /// </summary>
    public static StringBuilder mTempText = new StringBuilder(128);
    #endregion

    #region 外部接口

    /// <summary>
    /// 清除
    /// </summary>
    public void Reset()
    {
        // Leaves LoadCompleteEvent and mAssetIndex as they are, and only drops mGameObjectSpawned
        // without destroying it.
        mGoBaseName = string.Empty;
        mObjectFileName = string.Empty;
        mMaterialFileName = string.Empty;
        mGameObjectSpawned = null;
        mMaterialObj = null;
        mMeshObj = null;
    }

    public void ResetCallBack()
    {
        LoadCompleteEvent = null;
    }

    /// <summary>
    /// 得到游戏生成对象
    /// </summary>
    /// <returns></returns>
    public GameObject GetGameObjectSpawned()
    {
        // Activates the object before handing it out, so every call undoes an earlier
        // SetActive(false).
        if (mGameObjectSpawned != null)
            mGameObjectSpawned.SetActive(true);
        return mGameObjectSpawned;
    }

    public void SetActive(bool active)
    {
        if (mGameObjectSpawned != null)
            mGameObjectSpawned.SetActive(active);
    }
    #endregion
    /// <summary>
    /// 构造
    /// </summary>
    /// <param name="goBaseName"></param>
    /// <param name="folderName"></param>
    public GameObjectSpawn()
    {
    }

    public GameObjectSpawn(string goBaseName, string folderName)
    {
        // Only goBaseName is kept; it is the key Load() turns into a path.
        mGoBaseName = goBaseName;
    }

    /// <summary>
    /// 加载装饰物对象 通用方式需要事先加入资源查找表
    /// </summary>
    public void Load()
    {
        // GetAssetPath yields an empty string for a name missing from the version map, and that
        // path is queued as it is.
        string path = CharacterVersionManager.GetInstance().GetAssetPath(mGoBaseName);

        //加载模型 通过mGoBaseName！
        BatchAssetEx mBatch = AssetManager.instance.CreateBatchAsset(_onAssetLoadingComplete);
        AssetManager.instance.AddAsset2Batch(mBatch, path, null, AssetPRI.DownloadPRI_Plain);
        mBatch.FoundComplete();
    }

    /// <summary>
    /// 加载装饰物对象
    /// </summary>
    /// <param name="meshFile"></param>
    /// <param name="matFile"></param>
    public bool Load(string meshFile, string matFile, bool isPriorLoad = false)
    {
        // Returns false without loading or firing the event when either name is missing; otherwise
        // it returns true even if loading fails later.
        if (string.IsNullOrEmpty(meshFile) || string.IsNullOrEmpty(matFile))
        {
            return false;
        }
        AssetPRI priLevel =AssetPRI.DownloadPRI_Plain;
        // Prior loads are queued at urgent priority instead of plain.
        if (isPriorLoad)
            priLevel = AssetPRI.DownloadPRI_Urgent;
        string relMeshFile = CharacterVersionManager.GetInstance().GetAssetPath(meshFile);
        string relMatFile = CharacterVersionManager.GetInstance().GetAssetPath(matFile);
        BatchAssetEx mBatch = AssetManager.instance.CreateBatchAsset(ResourceComplete);

        //加载模型 通过mGoBaseName！
        mMeshObj = CharacterSpawnManager.GetInstance().GetObjMesh(meshFile);
        // A cache hit keeps the mesh out of the batch and leaves mObjectFileName unchanged, which
        // decides the asset order ResourceComplete reads.
        if (mMeshObj == null)
        {
            AssetManager.instance.AddAsset2Batch(mBatch, relMeshFile, null, priLevel);
            mObjectFileName = meshFile;
        }

        //加载材质
        mMaterialObj = CharacterSpawnManager.GetInstance().GetObjMaterial(matFile);
        if (mMaterialObj == null)
        {
            AssetManager.instance.AddAsset2Batch(mBatch, relMatFile, null, priLevel);
            mMaterialFileName = matFile;
        }
        // With both parts cached nothing is queued, so the object is built and the event raised
        // before Load returns; otherwise FoundComplete starts the batch and ResourceComplete
        // finishes the work later.
        if (mBatch.assetCount < 1)
        {
            Generate();
            if (LoadCompleteEvent != null)
                LoadCompleteEvent();
        }
        else
        {
            mBatch.FoundComplete();
        }


        return true;
    }

    /// <summary>
    /// 生成
    /// </summary>
    public void Generate()
    {
        // Needs both parts; with either missing it returns and leaves mGameObjectSpawned
        // unchanged.
        if (mMeshObj == null || mMaterialObj == null)
        {
            return;
        }
        mGameObjectSpawned = mMeshObj as GameObject;
        // A mesh object that isn't a GameObject leaves nothing spawned.
        if (mGameObjectSpawned == null)
        {
            return;
        }
        // A renderer on the object itself gets the material; otherwise the first
        // SkinnedMeshRenderer found on it or its children does.
        if (mGameObjectSpawned.renderer != null)
        {
            mGameObjectSpawned.renderer.sharedMaterial = mMaterialObj;//别忘记材料和模型是分开的！
        }
        else
        {
            SkinnedMeshRenderer skinnedMeshRenderer
                = mGameObjectSpawned.GetComponentInChildren<SkinnedMeshRenderer>();
            if (skinnedMeshRenderer != null)
            {
                skinnedMeshRenderer.sharedMaterial = mMaterialObj;
            }
        }
        // Clearing mMeshObj makes a second Generate before another load return early.
        mMeshObj = null;
    }

    public void ResourceComplete(BatchAssetEx batch)
    {
        // An empty batch is logged and reported through the event with nothing generated.
        if (batch.collectDepAssets == null || batch.collectDepAssets.Count < 1)
        {
            Debug.LogError(string.Format("Resource Found Error"));
            if (LoadCompleteEvent != null)
                LoadCompleteEvent();
            return;
        }
        // Indexes follow Load's queue order: with mesh and material both missing the mesh is at 0
        // and the material at 1; with only the material missing it sits at 0, because mAssetIndex
        // is only advanced inside the mesh branch.
        mAssetIndex = 0;
        if (mMeshObj == null)
        {
            // The cache is checked again because it may have been filled after Load queued the
            // asset.
            mMeshObj = CharacterSpawnManager.GetInstance().GetObjMesh(mObjectFileName);
            if (mMeshObj == null)
            {
                AssetCollectDepEx assetCollectDep = batch.collectDepAssets[mAssetIndex];
                AssetEx meshAsset = assetCollectDep.GetAsset();
                if (!String.IsNullOrEmpty(meshAsset.error))
                {
                    Debug.LogError(meshAsset.url);
                    if (LoadCompleteEvent != null)
                        LoadCompleteEvent();
                    return;
                }
                // The value returned by AddObjMesh, not the fresh instance, becomes mMeshObj.
                mMeshObj = CharacterSpawnManager.GetInstance().AddObjMesh(mObjectFileName, meshAsset.Instantiate());
            }
            mAssetIndex++;
        }
        if (mMaterialObj == null)
        {
            mMaterialObj = CharacterSpawnManager.GetInstance().GetObjMaterial(mMaterialFileName);
            // The bounds check stops the material lookup from reading past the loaded assets.
            if (mMaterialObj == null && mAssetIndex < batch.collectDepAssets.Count)
            {
                AssetCollectDepEx assetCollectDep = batch.collectDepAssets[mAssetIndex];
                AssetEx materialAsset = assetCollectDep.GetAsset();
                if (!String.IsNullOrEmpty(materialAsset.error))
                {
                    Debug.LogError(materialAsset.url);
                    if (LoadCompleteEvent != null)
                        LoadCompleteEvent();
                    return;
                }
                mMaterialObj = materialAsset.Instantiate() as Material;
                if (mMaterialObj != null)
                {
                    // The shader is set before caching, so the cached material already carries
                    // CharacterShader.
                    mMaterialObj.shader = UserController.CharacterShader;
                    //将获得的贴图保存。
                    mMaterialObj = CharacterSpawnManager.GetInstance().AddObjMaterial(mMaterialFileName, mMaterialObj);
                }
            }
        }
        Generate();
        if(LoadCompleteEvent != null)
		    LoadCompleteEvent();
    }

    private void _onAssetLoadingComplete(BatchAssetEx batch)
    {
        // Uses only the first dependency asset, instantiated as the spawned object without
        // Generate; nothing fires the event when the batch is null or empty.
        if (batch != null && batch.collectDepAssets.Count > 0)
        {
            AssetCollectDepEx assetCollectDep = batch.collectDepAssets[0];
            if (assetCollectDep == null)
            {
                return;
            }
            mGameObjectSpawned = assetCollectDep.GetAsset().Instantiate() as GameObject;
            if (LoadCompleteEvent != null)
                LoadCompleteEvent();
        }
    }
}
