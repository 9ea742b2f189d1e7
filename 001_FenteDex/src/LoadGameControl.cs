/*
 * Loads what the client needs before login as a chain of asynchronous steps, each completion
 * starting the next: the all-config bundle (skipped when already loaded), a batch of config,
 * language and sheet bundles, sheet parsing, the hidden login window, then the login scene.
 * Parsing has no callback: GetConfigParseProgress detects it by polling SheetManager's flags,
 * reached each frame from Update through the progress property. Update also broadcasts the
 * weighted progress as an event. OnComplete raises the config-ready flags GameStateManager waits
 * on, restores the download thread count and drops the held asset references.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System.Collections;
using FenteDex;
using Common;
using GalsaTix;

public class LoadGameControl : MonoBehaviour
{
    protected SceneEx mLoginScene;
    
    //配置资源的AssetBundle，allconfig.assetbundle
    protected AssetEx mAllConfigAsset;
    //UI资源Ex对象
    protected AssetCollectDepEx mUIAssetDep;
    //读取所有配置的Batch
    protected static BatchAssetEx mConfigBatch;
    /// <summary>
    /// Overwritten by InitFlag with the current thread count and restored in OnComplete.
    /// </summary>
    private int mAssetMaxCount = 1;             //loading时强制为1，不影响进入游戏后的设置
    //游戏开始旗标
    bool mGameLoading;
    /// <summary>
    /// Each stage flag turns true when its stage finishes; from then on the matching progress
    /// getter returns 1 without looking at the asset.
    /// </summary>
    bool mLoadGameComplete;
    bool mAllConfigLoaded;
    bool mUILoaded;
    bool mSceneLoaded;
    bool mConfigLoaded;
    bool mConfigParsed;
    string mUrlBrick;
    string mUrlSingleBrick;
    string mUrlItem;
    string mUrlOther;
    string mUrlSlot;
    string mUrlLang;
    string mUrlConfig;

    private StringBuilder mStrBuilder = new StringBuilder();

    /// <summary>
    /// Empties and returns the one shared builder, so two callers holding it at the same time see
    /// each other's text.
    /// </summary>
    public StringBuilder emptyStrBuilder
    {
        get
        {
            mStrBuilder.Remove(0, mStrBuilder.Length);
            mStrBuilder.Length = 0;
            return mStrBuilder;
        }
    }
    
    public delegate void VOIDDeglate();

    public VOIDDeglate OnLoadComplete;

    /// <summary>
    /// To keep is alive
    /// </summary>
    static LoadGameControl mInstance = null;
    public static LoadGameControl GetInstance()
    {
        // Attaches the component to the scene object named "Main" on first use. If that object is
        // absent it returns null without caching anything, so a later call tries again.
        if (mInstance == null)
        {
            GameObject go = GameObject.Find("Main");
            if (go != null)
            {
                mInstance = go.AddComponent<LoadGameControl>();
            }
            else
                return null;
        }
        return mInstance;
    }

    //////////////////////////////////////////////////////////////////////////
    /// 游戏载入进度
    //////////////////////////////////////////////////////////////////////////
    public float progress
    {
        get
        {
            float progAllConfig = GetAllConfigProgress();
            float loadConfigProgress = GetConfigLoadProgress();
            float parseConfigProgress = GetConfigParseProgress();
            float uiProgress = GetUIProgress();
            float sceneProgress = GetLoginSceneProgress();
            // The weights sum to 1.0. For example, all-config 1, batch 1, parsing half done at
            // 0.5, UI 0 and scene 0 gives 0.1 + 0.1 + 0.15 = 0.35.
            return progAllConfig * 0.1f + 
                loadConfigProgress * 0.1f + parseConfigProgress * 0.3f + 
                uiProgress * 0.1f + sceneProgress * 0.4f;
        }
    }

    void Update()
    {
        // Runs only between StartLoadGame and OnComplete.
        if (!mGameLoading || mLoadGameComplete)
            return;
        // Reading progress is also what moves parsing on to LoadUI, so it is evaluated every frame
        // whether or not anything listens to the event.
        float progress = this.progress;

        //////////////////////////////////////////////////////////////////////////
        /// 数据进度
        //////////////////////////////////////////////////////////////////////////
        ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (eve != null)
        {
            eve.SetID(GameEventID.GEUpdateProgressChange);
            eve.AddParameter(progress);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
        }
    }

    protected void OnComplete()
    {
        // GameStateManager.UpdateGameState needs these two flags, together with LoginEnd or
        // LoadScene, to enter character select or the main game.
        Singleton<GameStateManager>.GetInstance().SLGame.ConfigReadyCharSelect = true;
        Singleton<GameStateManager>.GetInstance().SLGame.ConfigReadyEnterMainGame = true;
        mLoadGameComplete = true;
        mGameLoading = false;

        //副本SHEET初始化,用于副本离开倒数时图标显示
        DungeonManager.GetInstance().InitAllListBySheet();
        VipManager.GetInstance().InitSheet();
        CAttackListManager.GetInstance().Load();
        if (OnLoadComplete != null)
        {
            OnLoadComplete();
        }

        // Restores the thread count that InitFlag saved before StartLoadGame forced 10.
        AssetManager.SetDLThreadNum(mAssetMaxCount);
        //卸载登录场景
        if(mLoginScene != null)
        {
            mLoginScene.Release();
            mLoginScene = null;
        }
        //释放全局引用
        if (mAllConfigAsset != null)
        {
            // Setting refCount to 0 drops the single reference each of these assets took when its
            // load started.
            mAllConfigAsset.refCount = 0;
        }
        if (mUIAssetDep != null)
        {
            mUIAssetDep.refCount = 0;
        }
        if (mConfigBatch != null)
        {
            mConfigBatch.refCount = 0;
        }
    }

    public void InitFlag()
    {
        // Must run before SetDLThreadNum(10) in StartLoadGame; otherwise the saved value would be
        // the forced 10.
        mAssetMaxCount = AssetManager.instance.GetDLThreadNum();  //customized for GameLoad
        mGameLoading = true;
        mLoadGameComplete = false;
        mAllConfigLoaded = false;
        mUILoaded = false;
        mSceneLoaded = false;
        mConfigLoaded = false;
        mConfigParsed = false;
        mUrlBrick = string.Empty;
        mUrlSingleBrick = string.Empty;
        mUrlItem = string.Empty;
        mUrlOther = string.Empty;
        mUrlSlot = string.Empty;
        mUrlLang = string.Empty;
        mUrlConfig = string.Empty;
    }

    public void StartLoadGame()
    {
        // A second call while loading is already under way is ignored.
        if (mGameLoading)
            return;

        GameUIManager.instance.ShowWindow("PLS_LoadScene", true);
        ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (eve != null)
        {
            eve.SetID(GameEventID.GEUpdateTopTextChange);
            eve.AddParameter(StringManagerParser.instance().GetCClauseStr("SYSTEM_GAMESTART"));
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
        }

        InitFlag();

        AssetManager.SetDLThreadNum(10);//强制静态资源优先
        StreamingLoader.Instance().useLocalPath = true;
        {
            // If config was loaded earlier, the bundle download is skipped and its stage counts as
            // done.
            if (ResourceConfigManager.instance.mConfigLoaded)
            {
                mAllConfigLoaded = true;
                LoadGameNecessary();
            }
            else
            {
                LoadAllConfigBegin();
            }
        }
    }

    protected void LoadAllConfigBegin()
    {
        emptyStrBuilder.AppendFormat("{0}",PkgSetting.PkgAllSceneAsset);
        // The extra reference keeps the bundle alive until OnComplete, and LoadAllConfigEnd runs
        // when it arrives.
        mAllConfigAsset = AssetManager.instance.GetAsset(PkgSetting.PkgAllSceneAsset, LoadAllConfigEnd, AssetPRI.DownloadPRI_Plain);
        mAllConfigAsset.refCount++;
    }

    protected void LoadAllConfigEnd(AssetEx asset)
    {
        bool bSuccess = ResourceConfigManager.instance.LoadAllConfig(asset);
        // On failure an error box is shown and the chain stops, so no later stage starts.
        if (!bSuccess)
        {
            Debug.LogError("LoadAllConfig Failed: " + asset.url + " " + asset.size);
            string strText = StringManagerParser.instance().GetCClauseStr("SYSTEM_ERROR");
            string strMessage = StringManagerParser.instance().GetCClauseStr("ERROR_LOADCONFIGFAILED");
            string strOkButton = StringManagerParser.instance().GetCClauseStr("SYSTEM_OK");
            SystemMessageBox.ShowCancel(strText, strMessage, strOkButton, null);
            return;
        }
        Singleton<CharacterVersionManager>.GetInstance().Load();

        //加载所需真正SHEET资源
        mAllConfigLoaded = true;
        LoadGameNecessary();
    }

    protected void LoadGameNecessary()
    {
        mUrlLang = ScriptsLoader.getGameURL(PkgSetting.NameLangCN, PkgSetting.NameLangCN);
        string hashCacheUrl = ScriptsLoader.getGameURL("StringCache", "StringCache");

        mUrlConfig = ScriptsLoader.getGameURL("config", "config");
        mUrlBrick = ScriptsLoader.getGameURL("sheets", "NecBricks");
        mUrlSingleBrick = ScriptsLoader.getGameURL("sheets", "SinBricks");
        mUrlItem = ScriptsLoader.getGameURL("sheets", "sitem");
        mUrlOther = ScriptsLoader.getGameURL("sheets", "other");
        mUrlSlot = ScriptsLoader.getGameURL("sheets", "visualslot");
        // ConfigComplete fires once every asset in the batch is done, while each asset's own
        // handler parses it as it arrives.
        mConfigBatch = AssetManager.instance.CreateBatchAsset(ConfigComplete);
        mConfigBatch.refCount++;

        AssetCollectDepEx assetDep = null;
        //必须保证线程顺序加载
        assetDep = AssetManager.instance.AddAsset2Batch(mConfigBatch, mUrlConfig, null, AssetPRI.DownloadPRI_Plain);
        assetDep.mLoadedCompleteHandler += GameConfigComplete;

        assetDep = AssetManager.instance.AddAsset2Batch(mConfigBatch, mUrlLang, null, AssetPRI.DownloadPRI_Plain);
        assetDep.mLoadedCompleteHandler += LangSheetComplete;

        //不加这个assetbundle的ref，依赖的shaders会被销毁导致unity 5.5报“You should use AssetBundle.isStreamedSceneAssetBundle.”
        assetDep = AssetManager.instance.AddAsset2Batch(mConfigBatch, hashCacheUrl, null, AssetPRI.DownloadPRI_Plain);
        assetDep.refCount++;

        assetDep = AssetManager.instance.AddAsset2Batch(mConfigBatch, mUrlBrick, null, AssetPRI.DownloadPRI_Plain);
        assetDep.mLoadedCompleteHandler += SheetBrickComplete;

        assetDep = AssetManager.instance.AddAsset2Batch(mConfigBatch, mUrlItem, null, AssetPRI.DownloadPRI_Plain);
        assetDep.mLoadedCompleteHandler += SheetItemComplete;
        
        assetDep = AssetManager.instance.AddAsset2Batch(mConfigBatch, mUrlOther, null, AssetPRI.DownloadPRI_Plain);
        assetDep.mLoadedCompleteHandler += SheetOtherComplete;

        assetDep = AssetManager.instance.AddAsset2Batch(mConfigBatch, mUrlSlot, null, AssetPRI.DownloadPRI_Plain);
        assetDep.mLoadedCompleteHandler += SheetSlotComplete;

        assetDep = AssetManager.instance.AddAsset2Batch(mConfigBatch, mUrlSingleBrick, null, AssetPRI.DownloadPRI_Plain);
        assetDep.mLoadedCompleteHandler += SheetSingleBrickComplete;

        // Called after the last asset has been added to the batch.
        mConfigBatch.FoundComplete();
    }

    protected void LoadUI()
    {
        // An existing login window counts as loaded. Otherwise the window is created hidden and
        // LoadUIComplete continues the chain.
        if (GameUIManager.instance.GetWindow("PLo_Login") != null)
        {
            mUILoaded = true;
            LoadLoginScene();
        }
        else
        {
            mUIAssetDep = GameUIManager.instance.ShowWindow("PLo_Login", false, LoadUIComplete);
            if (mUIAssetDep != null)
                mUIAssetDep.refCount++;
        }
    }

    protected void LoadUIComplete(AssetCollectDepEx assetDep)
    {
        mUILoaded = true;
        LoadLoginScene();
    }

    protected void LoadLoginScene()
    {
        // With no login-scene setting, or with the scene disabled, the stage is marked done and
        // loading finishes at once.
        if(xyjClient.mLoginSceneSetting == null ||
            xyjClient.mLoginSceneSetting.LoginScene == null ||
            xyjClient.mLoginSceneSetting.LoginScene.SceneEnable == false)
        {
            mSceneLoaded = true;
            OnLoginSceneEnd();
        }
        else
        {
            // The returned scene is kept so its progress can be read and so OnComplete can release
            // it.
            mLoginScene = SceneManager.Instance.LoadLoginScene(xyjClient.mLoginSceneSetting.LoginScene.SceneName, OnLoginSceneEnd);
        }
    }

    protected void OnLoginSceneEnd()
    {
        mSceneLoaded = true;
        GameUIManager.instance.PreDownloadWindow1();
        OnComplete();
    }

    #region 配置文件加载和解析动作

    protected void ConfigComplete(BatchAssetEx batch)
    {
        // Setting this unlocks GetConfigParseProgress, which reports 0 until the batch is loaded.
        // A failed cache load is only logged.
        mConfigLoaded = true;

        if (!StringManagerClient.instance().loadCache())
        {
            Debug.LogError("load cache err!");
        }
    }

    protected void LangSheetComplete(AssetCollectDepEx assetDep)
    {
        ScriptsLoader.LoadLangSheetFile(mUrlLang);
    }

    void GameConfigComplete(AssetCollectDepEx assetDep)
    {
        // The coroutine spreads the config parsing over several frames.
        StartCoroutine(DoLoadConfigFile());
    }

    IEnumerator DoLoadConfigFile()
    {
        // Each yield return 1 waits one frame, so these loads run one per frame in this fixed
        // order, ending with the share SDK setup and the device check.
        ScriptsLoader.LoadClientConfig(mUrlConfig);
        yield return 1;
        ScriptsLoader.LoadDbAndNetInfo(mUrlConfig);
        yield return 1;
        ScriptsLoader.LoadUISymbol(mUrlConfig);
        yield return 1;
        ScriptsLoader.LoadMapId(mUrlConfig);
        yield return 1;
        ScriptsLoader.LoadGMCommands(mUrlConfig);
        yield return 1;
        ScriptsLoader.LoadHeadInfoConfig(mUrlConfig);
        yield return 1;
        ScriptsLoader.LoadStyleConfig(mUrlConfig);
        yield return 1;
        RSingleton<MessageCodeMgr>.GetInstance().Load();
        yield return 1;
        ScriptsLoader.LoadNpcFuncConfig(mUrlConfig);
        yield return 1;
        ScriptsLoader.LoadInviteConfig(mUrlConfig);
        yield return 1;
        ShareManager.GetInstance().InitSDK();

        xyjClient.RunDeviceCheck();
    }

    void SheetBrickComplete(AssetCollectDepEx assetDep)
    {
        ScriptsLoader.LoadSheet(mUrlBrick, "sbrick");
    }

    void SheetSingleBrickComplete(AssetCollectDepEx assetDep)
    {
        // Stored on ScriptsLoader, which is where DoLoadSingleBrick reads the URL from.
        ScriptsLoader.SingleBrickURL = mUrlSingleBrick;

        StartCoroutine(DoLoadSingleBrick());
    }

    IEnumerator DoLoadSingleBrick()
    {
        // Three packages from the single-brick bundle load into the "sbrick" sheet group, one per
        // frame. Sheets from mUrlBrick use the same group name.
        byte[] bricks1 = ScriptsLoader.LoadPkgConfig(ScriptsLoader.SingleBrickURL, "SinBricks", "RjsBricks", false);
        SheetManager.GetInstance().LoadSheets(bricks1, "sbrick");

        yield return 1;

        byte[] bricks2 = ScriptsLoader.LoadPkgConfig(ScriptsLoader.SingleBrickURL, "SinBricks", "XysBricks", false);
        SheetManager.GetInstance().LoadSheets(bricks2, "sbrick");

        yield return 1;

        byte[] bricks3 = ScriptsLoader.LoadPkgConfig(ScriptsLoader.SingleBrickURL, "SinBricks", "YfsBricks", false);
        SheetManager.GetInstance().LoadSheets(bricks3, "sbrick");
    }

    void SheetItemComplete(AssetCollectDepEx assetDep)
    {
        ScriptsLoader.LoadSheet(mUrlItem, "sitem");
    }

    void SheetOtherComplete(AssetCollectDepEx assetDep)
    {
        ScriptsLoader.LoadSheet(mUrlOther, "other");
    }

    void SheetSlotComplete(AssetCollectDepEx assetDep)
    {
        ScriptsLoader.LoadVisualSlot(mUrlSlot);
    }
    #endregion

    #region 进度条读取

    /// <summary>
    /// 可以获取加载进度
    /// </summary>
    public float GetAllConfigProgress()
    {
        if (mAllConfigLoaded)
            return 1.0f;
        if (mAllConfigAsset == null)
            return 0.0f;
        return mAllConfigAsset.progress;
    }

    public float GetConfigLoadProgress()
    {
        if (mConfigLoaded)
            return 1f;
        if (mConfigBatch == null)
            return 0f;

        int assetCount = mConfigBatch.assetCount;
        int completeCount = mConfigBatch.completeCount;

        // An empty batch reports 0 instead of dividing by zero. For example, 3 of 7 assets done
        // gives about 0.43.
        if (assetCount == 0)
            return 0f;
        return completeCount / (float)assetCount;
    }
    public float GetConfigParseProgress()
    {
        // Parsing counts as not started until the whole batch has downloaded.
        if (!mConfigLoaded)
            return 0f;
        if (mConfigParsed)
            return 1f;

        Dictionary<string, bool> initializeFlagMap = SheetManager.GetInstance().GetInitializeFlag();
        // An empty flag map means no sheet has registered yet, so the result is 0.
        if (initializeFlagMap.Count == 0)
            return 0f;
        int initializedCount = 0;
        foreach (bool initializedOK in initializeFlagMap.Values)
        {
            if (initializedOK)
                initializedCount++;
        }

        // The first time every flag is true, mConfigParsed is set and LoadUI starts. The check
        // above then returns 1 on later calls, so LoadUI runs only once. For example, 6 of 8
        // sheets ready gives 0.75.
        if (initializedCount == initializeFlagMap.Count)
        {
            mConfigParsed = true;
            LoadUI();
            return 1f;
        }
        return (float)initializedCount / initializeFlagMap.Count;
    }

    public float GetUIProgress()
    {
        if (mUILoaded)
            return 1f;
        // Reports 0 until the window load has started.
        if (mUIAssetDep == null)
            return 0f;
        return mUIAssetDep.progress;
    }

    public float GetLoginSceneProgress()
    {
        if (mSceneLoaded)
            return 1f;
        if (mLoginScene == null)
            return 0f;
        return mLoginScene.progress;
    }

    #endregion
}
