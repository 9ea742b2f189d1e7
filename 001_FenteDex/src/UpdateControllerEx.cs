/*
 * Runs the client's startup update flow as a single persistent object. BeginUpdate plays the intro
 * movie and loads the system language table, then DetectData compares the stored bundle version
 * with the running one: on a mismatch it first has InstallDataControl copy packaged data,
 * otherwise it goes straight to StartRequestDomain, which asks LoginManager for the server list.
 * When the shard-list event arrives, OnRequestDomain handles app upgrade prompts and StartUpdate
 * chooses between checking the local FileList.t3lk and downloading FileList.ab from the server to
 * diff and fetch changed files through UpdateTool. Every path, success or failure, ends in
 * LoadGameControl.StartLoadGame, and OnLoadComplete opens the login window and destroys the update
 * objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;
using FenteDex;

public class UpdateControllerEx : MonoBehaviour
{
    private static UpdateControllerEx mInst = null;
    /// <summary>
    /// Lazily creates a hidden "UpdateCon" object kept across scene loads. That name matches the
    /// first part of the callback strings passed to SystemMessageBox below, so the two must be
    /// changed together.
    /// </summary>
    public static UpdateControllerEx instance
    {
        get
        {
            if (mInst == null)
            {
                GameObject obj = new GameObject("UpdateCon");
                DontDestroyOnLoad(obj);
                mInst = obj.AddComponent<UpdateControllerEx>();
            }
            return mInst;

        }
    }
    /// <summary>
    /// Set in BeginUpdate to persistentDataPath + "/DataIOS" and read by InstallDataControl as its
    /// copy target, so it stays empty until BeginUpdate has run.
    /// </summary>
    public string mLocalDataFolder = string.Empty;
    /// <summary>
    /// Filled from FileList.t3lk by CheckResource or ParseDownLoadAndRemoveData; it serves as the
    /// "old" side of the diff.
    /// </summary>
    public DataListInfo mLocalDataListInfo;
    private DataListInfo mServerDataListInfo;

    /// <summary>
    /// Filled by DataListInfo.GetDiff alongside UpdateTool's download list.
    /// </summary>
    private List<DataInfo> mRemoveData = new List<DataInfo>();

    /// <summary>
    /// Set once the intro movie has been started; it also decides whether BeginUpdate waits before
    /// starting.
    /// </summary>
    private bool mMovePlaying = false;

    #region mono functions

    void Awake()
    {
        // Server-list replies come back as this event rather than as a return value, which is how
        // the flow resumes after StartRequestDomain; OnDestroy removes the handler again.
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEUIUpdateShardList, OnRequestDomain);        
    }

    void OnDestroy()
    {
        mInst = null;

        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GEUIUpdateShardList, OnRequestDomain);

        mLocalDataListInfo = null;
        mServerDataListInfo = null;
        mRemoveData.Clear();
    }

    /// <summary>
    /// Pumps the HTTP accessor with frame time; requests made through it advance only while this
    /// object is alive.
    /// </summary>
    void Update()
    {
        Singleton<FenteDex.HttpAccessor>.GetInstance().OnUpdate(Time.deltaTime);
    }

    #endregion

    #region Detect begin
    /// <summary>
    /// Entry point of the update flow. It must be called before anything reads mLocalDataFolder.
    /// </summary>
    public void BeginUpdate()
    {
        mLocalDataFolder = Application.persistentDataPath + "/DataIOS";

        xyjClient.mGameEnable = true;

        Debug.Log("BeginUpdate");
        // The first call waits 0.2 s through Invoke before starting; once the movie has played,
        // later calls start at once.
        if (mMovePlaying)
        {
            BeginUpdateNow();
        }
        else
        {
            Invoke("BeginUpdateNow", 0.2f);
        }
    }

    void BeginUpdateNow()
    {
        // Plays the movie only the first time, so calling this again never replays it.
        if (!mMovePlaying)
        {
            Handheld.PlayFullScreenMovie("T3.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);
            Singleton<AudioManager>.GetInstance().SwitchAudio(true);
        }
        mMovePlaying = true;

        
        // Without the language table the later message and progress strings cannot be looked up,
        // so the flow skips straight to loading the game.
        if(!LoadSystemLang())
        {
            UpdateFailed();
            return;
        }

        DetectData();
    }

    /// <summary>
    /// Returns false both when the resource is missing and when it is not a TextAsset; only bytes
    /// from a real TextAsset reach the phrase loader.
    /// </summary>
    protected bool LoadSystemLang()
    {
        Debug.Log("LoadSystemLang");
        // load system lang
        UnityEngine.Object loadObj = Resources.Load(PkgSetting.NameSystemLang);

        if (loadObj == null)
        {
            Debug.LogError(PkgSetting.NameSystemLang + " Not Found!!!");
            return false;
        }

        TextAsset ta = loadObj as TextAsset;

        if (ta == null)
        {
            Debug.LogError(PkgSetting.NameSystemLang + " Not Found!!!");
            return false;
        }
        ScriptsLoader.LoadSystemLangPhraseFile(ta.bytes);
        return true;
    }

    protected void DetectData()
    {
        Debug.Log("DetectData");
        // GetInt returns 0 when the key was never written, so a first launch also takes the
        // install branch. InstallDataControl.CopyEnd stores the current bundle version after
        // copying, so the next launch skips it.
        int bundleVersion = PlayerPrefs.GetInt(xyjClient.GetClientVersionName());
        if (bundleVersion != PlatformSysInfo.GetBundleVersionToInt())
        {
            // Clears the cached server list so that a new app build does not reuse one saved by an
            // older build.
            PlayerPrefs.SetString("serverlist", string.Empty);
            // 客户端安装
            InstallDataControl.instance.OnInstallComplete = StartRequestDomain;
            // The install copy runs as coroutines; StartRequestDomain is called only once the copy
            // has finished, through the callback set on the line above.
            InstallDataControl.instance.CopyBegin();
        }
        else
        {
            // change back gump first
            ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (eve != null)
            {
                eve.SetID(Common.GameEventID.GELoadSceneChangeBackTexture);
                // Same back-texture event that InstallDataControl sends with false; here true is
                // passed because no install screen is shown.
                eve.AddParameter(true);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
            }

            StartRequestDomain();
        }
    }

    public void StartRequestDomain()
    {
        Debug.Log("StartRequestDomain");
        GameUIManager.instance.ShowWindow("PLS_LoadScene", true, null);
        ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (eve != null)
        {
            eve.SetID(Common.GameEventID.GEUpdateTopTextChange);
            eve.AddParameter(GalsaTix.StringManagerParser.instance().GetCClauseStr("UPDATE_DETECTING"));
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
        }

        Debug.Log("StartRequestDomain");
        // The server list is requested only when the domain settings have a URL; otherwise the
        // method logs a warning and nothing else happens.
        if (FenteDex.Singleton<LoginManager>.GetInstance().DomainSettings == null || string.IsNullOrEmpty(FenteDex.Singleton<LoginManager>.GetInstance().DomainSettings.SrvListUrl))
        {
            Debug.LogWarning(" 此处应该配置一个写在代码里的 url!!!!!!!!!!!!!!! ");
        }
        else
        {
            FenteDex.Singleton<LoginManager>.GetInstance().RequestServerList(FenteDex.Singleton<LoginManager>.GetInstance().DomainSettings.SrvListUrl, xyjClient.mResVersion.AppVersionInt);
        }
    }

    void OnRequestDomain(ClientEvent eve)
    {
        Debug.Log("OnRequestDomain");
        // request success
        StreamingLoader.Instance().SetAssetbundlePath();

        // A forced upgrade offers a single button that goes to ForceUpdateClient, so the resource
        // update never starts on this path.
        if (FenteDex.Singleton<ServiceManager>.GetInstance().AppForceUpgrade == ServiceManager.EControlCode.CC_AppForceUpgrade)
        {
            //强制更新
            string strTitle = GalsaTix.StringManagerParser.instance().GetCClauseStr("SYSTEM_UPDATE_TITLE");
            string strOK = GalsaTix.StringManagerParser.instance().GetCClauseStr("SYSTEM_UPDATE_OK");
            string strText = GalsaTix.StringManagerParser.instance().GetCClauseStr("SYSTEM_CLIENTVERSIONSOLOW");
            SystemMessageBox.ShowCancel(strTitle, strText, strOK, "UpdateCon:ForceUpdateClient:");
            if (Debug.isDebugBuild)
            {
                Debug.Log(" 提示版本号过低，请更新应用程序, 强制更新; ");
            }
        }
        else if (FenteDex.Singleton<ServiceManager>.GetInstance().AppForceUpgrade == ServiceManager.EControlCode.CC_AppCanUpgrade)
        {
            //推荐更新
            string strTitle = GalsaTix.StringManagerParser.instance().GetCClauseStr("SYSTEM_UPDATE_TITLE");
            string strOK = GalsaTix.StringManagerParser.instance().GetCClauseStr("SYSTEM_UPDATE_OK");
            string strCancel = GalsaTix.StringManagerParser.instance().GetCClauseStr("SYSTEM_UPDATE_CANCEL");
            string strText = GalsaTix.StringManagerParser.instance().GetCClauseStr("SYSTEM_CLIENTVERSIONSOLOW");
            // The two callback strings follow the two button labels in order: StartUpdate goes
            // with the cancel text and ForceUpdateClient with the OK text, so the user can also
            // skip the upgrade and carry on.
            SystemMessageBox.ShowCancelAndOther(strTitle, strText, strCancel, strOK, "UpdateCon:StartUpdate:", "UpdateCon:ForceUpdateClient:");
            if (Debug.isDebugBuild)
            {
                Debug.Log(" 提示版本号过低，请更新应用程序, 推荐更新; ");
            }
        }
        else
        {
            StartUpdate();
        }
    }

    /// <summary>
    /// The param argument is ignored, which lets the message box callback and OnRequestDomain share
    /// this method.
    /// </summary>
    public void StartUpdate(string param = "")
    {
        Debug.Log("StartUpdate");

        if (FenteDex.Singleton<ServiceManager>.GetInstance().ActiveServerID <= 0)
        {
            Debug.Log("################################## active server is invalid!");

            UpdateFailed();
            return;
        }

        int resVer = PlayerPrefs.GetInt(xyjClient.GetResVersionName());
        // With MustUpdate set, any difference from the server version triggers a download, even
        // when the local number is higher. For example, with local 105 and server 104, MustUpdate
        // downloads the file list, while without it the code falls through to CheckResource.
        if (xyjClient.mStaticConfigSetting.MustUpdate && resVer != FenteDex.Singleton<ServiceManager>.GetInstance().GetVersionToInt32)
        {
            StartCoroutine(LoadFileListFromServer());
        }
        else if (resVer < FenteDex.Singleton<ServiceManager>.GetInstance().GetVersionToInt32)
        {
            StartCoroutine(LoadFileListFromServer());
        }
        else
        {
            CheckResource();
        }
    }
    #endregion

    #region local check res
    /// <summary>
    /// When the server version is not newer, this checks that the files in the local list are all
    /// present. A missing list, a list that cannot be parsed or missing resources each fall back to
    /// downloading the server list.
    /// </summary>
    public void CheckResource()
    {
        Debug.Log("CheckResource");
        string path = mLocalDataFolder + "/FileList.t3lk";
        if (!File.Exists(path))
        {
            Debug.Log(string.Format("CheckResource==={0} not find", path));
            StartCoroutine(LoadFileListFromServer());
            return;
        }
        Debug.Log(path);

        FileStream fs = new FileStream(path, FileMode.Open);
        StreamReader reader = new StreamReader(fs);

        try
        {
            // The reader and stream are closed on both the failure path and the success path
            // before the method moves on.
            mLocalDataListInfo = JsonMapper.ToObject<DataListInfo>(reader.ReadToEnd());
        }
        catch (System.Exception e)
        {
            string tmp = reader.ReadToEnd();
            if (tmp == null)
            {
                Debug.Log("reader.ReadToEnd() = null");
            }
            else
            {
                Debug.Log("reader.ReadToEnd().Len = " + tmp.Length);
            }
            Debug.Log(reader.ReadToEnd());
            Debug.Log(e.ToString());
            reader.Close();
            fs.Close();
            StartCoroutine(LoadFileListFromServer());
            return;
        }
        
        reader.Close();
        fs.Close();

        if (!DataListInfo.CheckAllRes(mLocalDataListInfo))
        {
            StartCoroutine(LoadFileListFromServer());
        }
        else
        {
            // Passes false because the stored resource version is already current and does not
            // need rewriting.
            UpdateComplete(false);
        }
    }
    #endregion

    #region download data file

    IEnumerator LoadFileListFromServer()
    {
        Debug.Log("LoadFileListFromServer");
        // The file list is an asset bundle on the server, not the plain JSON file kept locally.
        string fileListPath = string.Format("{0}FileList.ab", StreamingLoader.Instance().GetBasePath(StreamingLoader.PathType.Type_Server));

        WWW fileListWWW = new WWW(fileListPath);
        yield return fileListWWW;
        if (!string.IsNullOrEmpty(fileListWWW.error))
        {
            Debug.Log(fileListWWW.url.ToString() + " has error " + fileListWWW.error);
            // Debug builds show an error box whose cancel callback is UpdateFailed, so the flow
            // goes on only after the user dismisses it; other builds go on at once.
            if (Debug.isDebugBuild)
            {
                //显示错误
                string strTitle = GalsaTix.StringManagerParser.instance().GetCClauseStr("SYSTEM_NETWORKERROR");
                string strMsg = GalsaTix.StringManagerParser.instance().GetCClauseStr("UPDATE_FILELISTNOTFOUND");
                if (Debug.isDebugBuild)
                {
                    strMsg = string.Format("{0}\n{1} {2}", strMsg, fileListWWW.url, fileListWWW.error);
                }
                string strOK = GalsaTix.StringManagerParser.instance().GetCClauseStr("SYSTEM_OK");
                string cancelDele = string.Format("UpdateCon:UpdateFailed:");
                SystemMessageBox.ShowCancel(strTitle, strMsg, strOK, cancelDele);
            }
            else
            {
                UpdateFailed();
            }
            fileListWWW.Dispose();
            yield break;
        }

        // Each failure below disposes the request, unloading the bundle if it was read, before
        // calling UpdateFailed, so the game still loads with the local data.
        if (fileListWWW.assetBundle == null)
        {
            fileListWWW.Dispose();
            UpdateFailed();
            yield break;
        }

    	Object obj = fileListWWW.assetBundle.Load("FileList");

        TextFileHolder config = obj as TextFileHolder;

        if (config == null)
        {
            fileListWWW.assetBundle.Unload(true);
            fileListWWW.Dispose();
            UpdateFailed();
            yield break;
        }

        mServerDataListInfo = null;
        try
        {
            // A parse failure is only logged; mServerDataListInfo stays null and the flow then
            // goes to UpdateComplete(false) without downloading.
            mServerDataListInfo = JsonMapper.ToObject<DataListInfo>(config.bin);
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("mServerDataListInfo ===== null" + e.ToString());
        }

        // Unload(true) also frees the loaded TextFileHolder, so config must not be used after this
        // line.
        fileListWWW.assetBundle.Unload(true);
        fileListWWW.Dispose();

        if (mServerDataListInfo != null)
        {
            ParseDownLoadAndRemoveData();
        }
        else
        {
            UpdateComplete(false);
        }
    }

    /// <summary>
    /// Reads the local list again, because StartUpdate may reach this point without CheckResource
    /// having run. A missing or unreadable file gives an empty DataListInfo so that GetDiff always
    /// has a local side.
    /// </summary>
    protected void ParseDownLoadAndRemoveData()
    {
        Debug.Log("ParseDownLoadAndRemoveData");
        string path = mLocalDataFolder + "/FileList.t3lk";
        if (!File.Exists(path))
        {
            Debug.Log("Local FileList.ab null" + path);

            if (mLocalDataListInfo == null)
            {
                mLocalDataListInfo = new DataListInfo();
            }
        }
        else
        {
            Debug.Log(path);

            FileStream fs = new FileStream(path, FileMode.Open);
            StreamReader reader = new StreamReader(fs);

            try
            {
                mLocalDataListInfo = JsonMapper.ToObject<DataListInfo>(reader.ReadToEnd());
                reader.Close();
                fs.Close();
            }
            catch (System.Exception e)
            {
                string tmp = reader.ReadToEnd();
                if (tmp == null)
                {
                    Debug.Log("reader.ReadToEnd() = null");
                }
                else
                {
                    Debug.Log("reader.ReadToEnd().Len = " + tmp.Length);
                }
                Debug.Log(reader.ReadToEnd());
                Debug.Log(e.ToString());
                reader.Close();
                fs.Close();

                mLocalDataListInfo = new DataListInfo();
            }
        }
        // Fills UpdateTool's shared download list and mRemoveData from the difference between the
        // local and server lists.
        DataListInfo.GetDiff(ref UpdateTool.instance.mDownData, ref mRemoveData, mLocalDataListInfo, mServerDataListInfo);

        Debug.Log("Begin Download Diff Resouce,  count " + UpdateTool.instance.mDownData.Count);

        // Sizes are summed into a uint and then treated as bytes: the limit is DonwLoadCudeOn *
        // 1024 and the message divides by 1024 * 1024. For example, DonwLoadCudeOn = 2048 gives a
        // limit of 2,097,152, and a total of 3,145,728 shows as "3.00".
        uint downLoadSize = 0;
        for (int num = 0; num < UpdateTool.instance.mDownData.Count; ++num)
        {
            downLoadSize += UpdateTool.instance.mDownData[num].mSize;
        }

        // Asks for confirmation only on mobile data and above the limit; on Wi-Fi, or below the
        // limit, the download starts directly.
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork && downLoadSize > xyjClient.mStaticConfigSetting.DonwLoadCudeOn * 1024)
        {
            float downLoadSizeAsMb = downLoadSize * 1.0f / (1024 * 1024);

            string title = GalsaTix.StringManagerParser.instance().GetCClauseStr("SYSTEM_WARRING");
            string strMsg = GalsaTix.StringManagerParser.instance().GetCClauseStr("SYSTEM_REACHABLEVIACARRIERDATANETWORK");
            strMsg = string.Format(strMsg, downLoadSizeAsMb.ToString("0.00"));

            string okMsg = GalsaTix.StringManagerParser.instance().GetCClauseStr("SYSTEM_CONTINUE");
            string cancelMsg = GalsaTix.StringManagerParser.instance().GetCClauseStr("SYSTEM_EXIT");

            // The size travels as text inside the callback string, which is why ContinueDownLoad
            // takes a string and the direct call below uses ToString. The exit choice has no
            // callback.
            string okDele = string.Format("UpdateCon:ContinueDownLoad:{0}", downLoadSize);
            SystemMessageBox.ShowCancelAndOther(title, strMsg, cancelMsg, okMsg, null, okDele);
        }
        else
        {
            ContinueDownLoad(downLoadSize.ToString());
        }
    }

    void ContinueDownLoad(string param)
    {
        Debug.Log("Continue_DownLoad param = " + param);
        // Convert.ToUInt32 throws on text that is not a number; both callers pass a formatted
        // uint.
        uint downLoadSize = System.Convert.ToUInt32(param);
        Debug.Log("Continue_DownLoad downLoadSize = " + downLoadSize);

        int downLoadNum = UpdateTool.instance.mDownData.Count;
        // When the diff is empty, the flow goes straight to UpdateComplete(false) and does not
        // save a new version.
        if (downLoadNum > 0)
        {
            ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (eve != null)
            {
                eve.SetID(Common.GameEventID.GEUpdateTopTextChange);
                eve.AddParameter(GalsaTix.StringManagerParser.instance().GetCClauseStr("UPDATE_UPDATEING"));
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
            }

            eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (eve != null)
            {
                eve.SetID(Common.GameEventID.GEUpdateTotalCountChange);
                eve.AddParameter(downLoadNum);
                eve.AddParameter(downLoadSize);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
            }

            // Downloads are staged under a temp folder inside the local data folder. When they
            // finish, UpdateTool calls UpdateComplete, which can then store the server version.
            UpdateTool.instance.cachePath = mLocalDataFolder + "/temp/";
            UpdateTool.instance.OnDoUpdateSelfComplete = UpdateComplete;

            Debug.Log("HardWareQuality.GetQualityLevel() = " + HardWareQuality.GetQualityLevel());
            // Quality levels above 1 get 4 parallel downloads and the rest get 8.
            if (HardWareQuality.GetQualityLevel() > 1)
            {
                UpdateTool.instance.mMaxDownLoadingCount = 4;
            }
            else
            {
                UpdateTool.instance.mMaxDownLoadingCount = 8;
            }
            UpdateTool.instance.DoUpdateSelf();
        }
        else
        {
            UpdateComplete(false);
        }
    }
    #endregion

    #region update ui

    /// <summary>
    /// The param argument is unused; the method only opens the app upgrade address supplied by
    /// ServiceManager.
    /// </summary>
    void ForceUpdateClient(string param)
    {
        Debug.Log("ForceUpdateClient");
        // 强制升级
        Singleton<WebViewManager>.GetInstance().OpenInternalApplication(FenteDex.Singleton<ServiceManager>.GetInstance().AppUpgradeAddr);
    }

    /// <summary>
    /// The resource version is saved only when saveResVer is true, so the next StartUpdate compares
    /// against it. The game load starts either way.
    /// </summary>
    protected void UpdateComplete(bool saveResVer = true)
    {
        Debug.Log("UpdateComplete");

        if (saveResVer)
        {
            // save res
            PlayerPrefs.SetInt(xyjClient.GetResVersionName(), FenteDex.Singleton<ServiceManager>.GetInstance().GetVersionToInt32);
            PlayerPrefs.Save();
        }
        
        LoadGameControl.GetInstance().OnLoadComplete = OnLoadComplete;
        LoadGameControl.GetInstance().StartLoadGame();
    }

    /// <summary>
    /// Takes the same path as UpdateComplete but never saves a version, so the game loads with
    /// whatever data is already local.
    /// </summary>
    protected void UpdateFailed(string param = "")
    {
        Debug.Log("UpdateFailed");
        LoadGameControl.GetInstance().OnLoadComplete = OnLoadComplete;
        LoadGameControl.GetInstance().StartLoadGame();
    }

    /// <summary>
    /// Called by LoadGameControl once loading ends. It swaps the loading screen for the login
    /// window and sets the login state.
    /// </summary>
    protected void OnLoadComplete()
    {
        Debug.Log("OnLoadComplete");
        // change back gump first
        ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (eve != null)
        {
            eve.SetID(Common.GameEventID.GELoadSceneChangeBackTexture);
            eve.AddParameter(false);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
        }

        GameUIManager.instance.ShowWindow("PLS_LoadScene",false,null);
        GameUIManager.instance.ShowWindow("PLo_Login",true,null);
        FenteDex.Singleton<GameStateManager>.GetInstance().SetActiveState(GameStateType.ELogin);
        xyjClient.mUpdateEnd = true;
        // InstallDataControl.instance creates a new object if none exists, so this line destroys
        // the install object whether or not an install ran. Destroying this object runs OnDestroy,
        // which clears mInst and removes the event handler, so a later instance call builds a
        // fresh controller.
        Destroy(LoadGameControl.GetInstance());
        Destroy(InstallDataControl.instance.gameObject);
        Destroy(UpdateTool.instance.gameObject);
        Destroy(gameObject);
    }
    #endregion
}
