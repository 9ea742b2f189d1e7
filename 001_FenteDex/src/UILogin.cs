/*
 * Runs the login panel, with four dialog groups under Anchor_Login/Window: server choice, quick
 * login, account login and registration. Awake finds the groups, clears their fields and hooks
 * button clicks to handlers. Start subscribes seven client events, and OnRemove removes the same
 * seven. OnShow starts OnShow2, which picks the first dialog, refreshes server names and restores
 * saved credentials a frame later. Every dialog switch goes through ShowDlg and SetGroupActive,
 * which track mActiveDlg and mLastDlg and slide groups with TweenPosition. Server changes go
 * through ChangeServer, which either relabels the server buttons or offers an update when the
 * server's version differs from the client's.
 */
using UnityEngine;
using System.Collections;
using FenteDex;
using Common;
using GalsaTix;

public class UILogin: GameUIPanelBase
{
    const float mUpdateTipsTime = 10.0f;

    private UnityEngine.GameObject mWindow;
    public string[] mInfos = new string[] { "Login.", "Login..", "Login..." };
    public float mInfoInterval = 0.5f;
    protected string mTopString = string.Empty;
    private UILabel mClientVersionLabel;
    private UILabel mResVersionLabel;
    protected int mTotalCount;
    protected int mDownLoadedCount;
    protected float mTotalSize;

    // 服务器相关界面
    private UnityEngine.GameObject mServerGroup;     // 服务器界面节点
    private ExUIButton mServer1;          // 区服1
    private ExUIButton mServer2;          // 区服2
    private ExUIButton mCurServer;        // 本次进入的服务器

    // 快速选择更换服务器
    private UnityEngine.GameObject mQkLoginGroup;    // 快速进入登陆界面 select
    private ExUIButton mQkLoginServer;    // 快速进入更改服务器按钮

    // 更改服务器
    private UnityEngine.GameObject mLoginGroup;       // 登陆节点
    private UIInput mAccountInput;        // 账户输入
    private UIInput mPasswdInput;         // 密码输入
    private ExUIButton mLoginServer;      // 登陆更改服务器按钮

    // 注册相关
    private UnityEngine.GameObject mLogonGroup;       // 注册节点
    private UIInput mLogonAccount;        // 账户输入
    private UIInput mLogonPasswd1;        // 密码输入
    private UIInput mLogonPasswd2;        // 再次输入密码
    private ExUIButton mLogonServer;      // 登陆更改服务器按钮
    /// <summary>
    /// Awake overwrites this once for each group it finds, so it keeps the position of the last
    /// group found, normally the registration group. ShowDlg negates its x to choose the side a
    /// group slides to.
    /// </summary>
    private UnityEngine.Vector3 mLocalPos = UnityEngine.Vector3.zero;         // 保存物体在编辑器创建时提供的位置坐标
    private string mAccount;              // 账户
    private string mPasswd;               // 密码
    private string mConfirmPasswd;        // 确认密码

    // 其他一些操作
    private UnityEngine.GameObject mActiveDlg;     // 当前激活对话框
    /// <summary>
    /// Hidden by OnMoveFinished after a slide ends, and hidden again at the start of the next
    /// switch in case that event has not fired yet.
    /// </summary>
    private UnityEngine.GameObject mLastDlg;       // 上一次激活对话框
    
    private FenteDex.SceneEx mScene;       // 场景对象
    /// <summary>
    /// Holds the server ID chosen while the update message box is open; OnReturnUpdateOK makes it
    /// the active server only if the player confirms.
    /// </summary>
    protected int mTargetId = 0;
    protected UnityEngine.AudioSource mBackAudio;
    
    private ExUICheckbox mSavePW;
    /// <summary>
    /// The registration group's b2 button. OnShowLoginClick compares its sender to this to know
    /// when to clear the login fields.
    /// </summary>
    private UnityEngine.GameObject backGo;
    
    /// <summary>
    /// Runs before Start and OnShow. Every child button it finds gets a new UIEventListener whose
    /// onClick goes to a handler. Missing children are skipped, so the fields that hold them may
    /// stay null; later code checks most of them for null.
    /// </summary>
    void Awake()
    {
        UnityEngine.GameObject childObj = null;
        UIEventListener btnListener = null;

        // Background audio is turned off here and only turned back on in OnShow2, when the panel
        // is shown.
        mBackAudio = this.gameObject.GetComponent<UnityEngine.AudioSource>();
        if (mBackAudio != null)
        {
            mBackAudio.enabled = false;
            mBackAudio.playOnAwake = false;
        }
        mWindow = ObjectCommon.GetChild(this.gameObject, "Anchor_Login/Window", true);

        //初始化Server界面按钮
        mServerGroup = ObjectCommon.GetChild(mWindow, "fwq", true);
        // The server group counts as the current dialog from the start, so the first ShowDlg call
        // either keeps it or hides it.
        mActiveDlg = mServerGroup;
        // 设置当前登陆服务器 回调: OnOKClick
        childObj = ObjectCommon.GetChild(mServerGroup, "b1", true);
        if (childObj != null)
        {
            mCurServer = childObj.GetComponent<ExUIButton>();
            if (mCurServer != null)
            {
                mCurServer.text = string.Empty;
            }
            btnListener = childObj.AddComponent<UIEventListener>();
            btnListener.onClick = OnOKClick;
        }
        childObj = ObjectCommon.GetChild(mServerGroup, "b2", true);
        if (childObj != null)
        {
            mServer1 = childObj.GetComponent<ExUIButton>();
            if (mServer1 != null)
            {
                mServer1.text = string.Empty;
            }
            btnListener = childObj.AddComponent<UIEventListener>();
            btnListener.onClick = OnServer1Click;
            // Both extra server buttons stay hidden until UpdateShardList finds a name for that
            // server ID.
            childObj.SetActive(false);
        }
        childObj = ObjectCommon.GetChild(mServerGroup, "b3", true);
        if (childObj != null)
        {
            mServer2 = childObj.GetComponent<ExUIButton>();
            if (mServer2 != null)
            {
                mServer2.text = string.Empty;
            }
            btnListener = childObj.AddComponent<UIEventListener>();
            btnListener.onClick = OnServer2Click;
            childObj.SetActive(false);
        }
        
        // 选择服务器按钮
        childObj = ObjectCommon.GetChild(mServerGroup, "b4", true);
        if (null != childObj)
        {
            btnListener = childObj.AddComponent<UIEventListener>();
            btnListener.onClick = ShowServerListDlg;
        }

        childObj = ObjectCommon.GetChild(mServerGroup, "b5", true);
        if (null != childObj)
        {
            btnListener = childObj.AddComponent<UIEventListener>();
            btnListener.onClick = OnOKClick;
        }

        // 初始化快速登陆按钮
        mQkLoginGroup = ObjectCommon.GetChild(mWindow, "choose", true);
        ObjectCommon.SetObjActive(mQkLoginGroup, false);        
        if (mQkLoginGroup != null)
        {
            // Position stored now but replaced by the login and registration groups below if they
            // exist.
            mLocalPos = mQkLoginGroup.transform.localPosition;        
        }        
        UnityEngine.GameObject QkBtn = ObjectCommon.GetChild(mQkLoginGroup, "b1", true);
        if (null != QkBtn)
        {
            mQkLoginServer = QkBtn.GetComponent<ExUIButton>();
            btnListener = QkBtn.AddComponent<UIEventListener>();
            btnListener.onClick = OnChangeServerClick;
        }        
        QkBtn = ObjectCommon.GetChild(mQkLoginGroup, "b2", true);
        if (null != QkBtn)
        {
            btnListener = QkBtn.AddComponent<UIEventListener>();
            btnListener.onClick = OnQuickEnterClick;
        }        
        QkBtn = ObjectCommon.GetChild(mQkLoginGroup, "b3", true);
        if (null != QkBtn)
        {
            btnListener = QkBtn.AddComponent<UIEventListener>();
            btnListener.onClick = OnShowLoginClick;
        }

        //初始化登陆 AccountInput PasswdInput
        mLoginGroup = ObjectCommon.GetChild(mWindow, "denglu", true);        
        if (mLoginGroup != null)
        {
            mLocalPos = mLoginGroup.transform.localPosition;
        }
        ObjectCommon.SetObjActive(mLoginGroup, false);

        UnityEngine.GameObject LoginAccountInput = ObjectCommon.GetChild(mLoginGroup, "AccountInput/ss2", true);
        if (null != LoginAccountInput)
        {
            mAccountInput = LoginAccountInput.GetComponent<UIInput>();
            if (mAccountInput != null)
            {
                if (mAccountInput.label != null)
                {
                    mAccountInput.label.text = string.Empty;
                }
                mAccountInput.text = string.Empty;
            }
        }
        mSavePW = ObjectCommon.GetChildComponent<ExUICheckbox>(mLoginGroup, "rb1");
        // PlayerPrefs returns an empty string for a missing key, so only the stored text "False"
        // unchecks the box. For example, a missing key or "True" leaves it checked.
        string str = PlayerPrefs.GetString("T3.SavaPW");
        if (str == false.ToString())
        {            
            mSavePW.isChecked = false;
        }
        else
        {
            mSavePW.isChecked = true;
        }
        UnityEngine.GameObject LoginPasswdInput = ObjectCommon.GetChild(mLoginGroup, "PasswdInput/ss2", true);
        if (null != LoginPasswdInput)
        {
            mPasswdInput = LoginPasswdInput.GetComponent<UIInput>();
            if (mPasswdInput != null)
            {
                if (mPasswdInput.label != null)
                {
                    mPasswdInput.label.text = string.Empty;
                }
                mPasswdInput.text = string.Empty;
            }
        }
        childObj = ObjectCommon.GetChild(mLoginGroup, "b3", true);
        if (null != childObj)
        {
            btnListener = childObj.AddComponent<UIEventListener>();
            btnListener.onClick = OnEnterClick;
        }
        childObj = ObjectCommon.GetChild(mLoginGroup, "b2", true);
        if (null != childObj)
        {
            btnListener = childObj.AddComponent<UIEventListener>();
            btnListener.onClick = OnQuickEnterClick;
        }
        childObj = ObjectCommon.GetChild(mLoginGroup, "b1", true);
        if (null != childObj)
        {
            mLoginServer = childObj.GetComponent<ExUIButton>();
            btnListener = childObj.AddComponent<UIEventListener>();
            btnListener.onClick = OnChangeServerClick;
            // The text of the rl1 label is kept as a suffix that ChangeServer adds after the
            // server name on the three change-server buttons.
            ExUIRichLabel richL1 = ObjectCommon.GetChildComponent<ExUIRichLabel>(childObj, "rl1");
            if (null != richL1)
            {
                CLICK_SELECT_SERVER = richL1.text;
            }
        }      
          
        //初始化注册 AccountInput PasswdInput PasswdInput1
        mLogonGroup = ObjectCommon.GetChild(mWindow, "zhuce", true);      
        if (mLogonGroup != null)
        {
            mLocalPos = mLogonGroup.transform.localPosition;
        }
        ObjectCommon.SetObjActive(mLogonGroup, false);

        UnityEngine.GameObject LogonAccountInput = ObjectCommon.GetChild(mLogonGroup, "AccountInput/ss2", true);
        if (null != LogonAccountInput)
        {
            mLogonAccount = LogonAccountInput.GetComponent<UIInput>();
        }

        UnityEngine.GameObject LogonPasswdInput = ObjectCommon.GetChild(mLogonGroup, "PasswdInput/ss2", true);
        if (null != LogonPasswdInput)
        {
            mLogonPasswd1 = LogonPasswdInput.GetComponent<UIInput>();
        }

        UnityEngine.GameObject LogonPasswdInput1 = ObjectCommon.GetChild(mLogonGroup, "PasswdInput1/ss2", true);
        if (null != LogonPasswdInput1)
        {
            mLogonPasswd2 = LogonPasswdInput1.GetComponent<UIInput>();
        }

        childObj = ObjectCommon.GetChild(mLogonGroup, "b1", true);
        if (null != childObj)
        {
            btnListener = childObj.AddComponent<UIEventListener>();
            btnListener.onClick = OnRegisterClick;
        }

        childObj = ObjectCommon.GetChild(mLogonGroup, "b2", true);
        if (null != childObj)
        {
            backGo = childObj;
            btnListener = childObj.AddComponent<UIEventListener>();
            btnListener.onClick = OnShowLoginClick;
        }

        childObj = ObjectCommon.GetChild(mLogonGroup, "b3", true);
        if (null != childObj)
        {
            mLogonServer = childObj.GetComponent<ExUIButton>();
            btnListener = childObj.AddComponent<UIEventListener>();
            btnListener.onClick = OnChangeServerClick;
        }

        // 初始化版本信息
        mClientVersionLabel = ObjectCommon.GetChildComponent<UILabel>(this.gameObject, "Anchor_Top/Window/l1");
        mResVersionLabel = ObjectCommon.GetChildComponent<UILabel>(this.gameObject, "Anchor_Top/Window/l2");
    }

    /// <summary>
    /// Each event registered here has a matching RemoveProcessFunction in OnRemove with the same
    /// handler. Adding a subscription here needs its removal there as well.
    /// </summary>
    public void Start()
    {
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEUIUpdateShardList, UpdateShardList);
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEChangeSelectedServer, OnChangeServer);
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GELoginLocalChanged, OnDlgChanged);
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GELogonSuccess, OnLogonSuccess);
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GELoginScenceEnd, OnLoginScenceEnd);
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GELoginChangeEnd, OnMoveFinished);
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEQUICKREGISTER, OnQuickRegister);
    }

    public override void OnRemove()
    {
        mWindow = null;
        mClientVersionLabel = null;
        mResVersionLabel = null;
        mServerGroup = null;
        mServer1 = null;
        mServer2 = null;
        mCurServer = null;
        mQkLoginGroup = null;
        mQkLoginServer = null;
        mLoginGroup = null;
        mAccountInput = null;
        mPasswdInput = null;
        mLoginServer = null;
        mLogonGroup = null;
        mLogonAccount = null;
        mLogonPasswd1 = null;
        mLogonPasswd2 = null;
        mLogonServer = null;
        mActiveDlg = null;
        mLastDlg = null;

        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GEUIUpdateShardList, UpdateShardList);
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GEChangeSelectedServer, OnChangeServer);
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GELoginLocalChanged, OnDlgChanged);
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GELogonSuccess, OnLogonSuccess);
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GELoginScenceEnd, OnLoginScenceEnd);
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GELoginChangeEnd, OnMoveFinished);
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GEQUICKREGISTER, OnQuickRegister);
    }

    /// <summary>
    /// Receives the GELoginChangeEnd event that SetGroupActive pushes with a 0.25 s timelock, the
    /// length of the slide, so the outgoing dialog is hidden only after it has moved away.
    /// </summary>
    void OnMoveFinished(ClientEvent eve)
    {
        if (null != mLastDlg)
        {
            mLastDlg.SetActive(false);
        }
    }

    /// <summary>
    /// Runs only when a login scene is enabled in settings, and hides the panel's own Camera and
    /// ss9 children. OnSceneShow also calls it with a null event, which is harmless because eve is
    /// never read.
    /// </summary>
    void OnLoginScenceEnd(ClientEvent eve)
    {
        if ((xyjClient.mLoginSceneSetting != null && xyjClient.mLoginSceneSetting.LoginScene != null)
           && xyjClient.mLoginSceneSetting.LoginScene.SceneEnable)
        {
            UnityEngine.GameObject go = ObjectCommon.GetChild(gameObject, "Anchor_Login/Window", true);
            UnityEngine.GameObject tempGo = ObjectCommon.GetChild(go, "Camera", true);
            if (null != tempGo)
            {
                tempGo.SetActive(false);
            }

            tempGo = ObjectCommon.GetChild(go, "ss9", true);
            if (null != tempGo)
            {
                tempGo.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Switches to the account login dialog and fills it from the saved T3.USER and the decrypted
    /// T3.PWD, but only when both are non-empty. Unlike OnShow2, it ignores the save-password
    /// checkbox.
    /// </summary>
    void OnLogonSuccess(ClientEvent eve)
    {        
        ShowDlg(Common.TLoginDlgType.LoginDlg);
        string user = UnityEngine.PlayerPrefs.GetString("T3.USER");
        string encryptPW = UnityEngine.PlayerPrefs.GetString("T3.PWD");
        string pwd = DES.DecryptDES(encryptPW);
        if(!string.IsNullOrEmpty(user) && !string.IsNullOrEmpty(pwd))
        {
            mAccountInput.text = user;
            if (mPasswdInput.label != null)
            {
                // Sets the label's password flag to match the input's before the password text is
                // set.
                mPasswdInput.label.password = mPasswdInput.isPassword;
            }
            mPasswdInput.text = pwd;
        }
    }

    /// <summary>
    /// Applies the stored system settings, then hands dialog setup to the OnShow2 coroutine. The
    /// login scene is loaded only if scene loading is enabled and a scene name is set.
    /// </summary>
    public override void OnShow()
    {
        //set android seeting
        Singleton<UIAndroidSystemSettingManager>.GetInstance().setAudioSetting();
        Singleton<UIAndroidSystemSettingManager>.GetInstance().setMucicSetting();
        Singleton<UIAndroidSystemSettingManager>.GetInstance().setHideFxSetting();
        Singleton<UIAndroidSystemSettingManager>.GetInstance().setDisplaySetting();
        Singleton<UIAndroidSystemSettingManager>.GetInstance().setHidePetSetting();
        StartCoroutine(OnShow2());

        if ((xyjClient.mLoginSceneSetting != null && xyjClient.mLoginSceneSetting.LoginScene != null)
            && xyjClient.mLoginSceneSetting.LoginScene.SceneEnable && 
				!string.IsNullOrEmpty(xyjClient.mLoginSceneSetting.LoginScene.SceneName))
		{
			StartCoroutine(DoLoadLoginScene());
		}
    }

    #region private function
    /// <summary>
    /// Waits one frame before loading. It stops quietly when ResourceConfigManager has no config
    /// for the scene name. The third argument to LoadLoginScene is true only when
    /// GameClient.mIsLogin is false. The scene returned is kept in mScene for OnSceneShow.
    /// </summary>
    public System.Collections.IEnumerator DoLoadLoginScene()
    {
        yield return 1;

        TextFileHolder tempTHolder = ResourceConfigManager.instance.GetConfig(xyjClient.mLoginSceneSetting.LoginScene.SceneName);
        if(null == tempTHolder)
        {
            yield break;
        }
        if (Singleton<GameClient>.GetInstance().mIsLogin)
        {
            mScene = FenteDex.SceneManager.Instance.LoadLoginScene(xyjClient.mLoginSceneSetting.LoginScene.SceneName, OnSceneShow, false);
        }
        else
        {
            mScene = FenteDex.SceneManager.Instance.LoadLoginScene(xyjClient.mLoginSceneSetting.LoginScene.SceneName, OnSceneShow, true);
        }
    }
    /// <summary>
    /// Load callback. If the loaded scene is the manager's current scene, it closes the scene
    /// loading; otherwise it releases the scene. Then it places the main camera at the position and
    /// Euler rotation from the login scene settings and hides the panel's own camera objects.
    /// </summary>
    private void OnSceneShow()
    {
        if (null != mScene)
        {
            if (mScene == SceneManager.Instance.mScene)
            {
                SceneManager.Instance.CloseSceneLoad();
            }
            else
            {
                mScene.Release();
            }
            mScene = null;
        }
        UnityEngine.Camera.main.transform.position = new UnityEngine.Vector3(xyjClient.mLoginSceneSetting.LoginScene.CamPosX, xyjClient.mLoginSceneSetting.LoginScene.CamPosY, xyjClient.mLoginSceneSetting.LoginScene.CamPosZ);
        UnityEngine.Camera.main.transform.rotation = UnityEngine.Quaternion.Euler(xyjClient.mLoginSceneSetting.LoginScene.CamRotX, xyjClient.mLoginSceneSetting.LoginScene.CamRotY, xyjClient.mLoginSceneSetting.LoginScene.CamRotZ);
        OnLoginScenceEnd(null);
    }
    // 不能在 OnShow 写东西，涉及场景消息触发UI显示问题
    public IEnumerator OnShow2()
    {
        if (mBackAudio != null)
        {
            mBackAudio.playOnAwake = true;
            mBackAudio.enabled = true;
        }

        // GetInt returns 0 for a missing key, so a first run shows the server dialog. Any saved ID
        // above 0, for example 3, shows quick login instead. Both switches are immediate, with no
        // slide.
        int serverID = PlayerPrefs.GetInt("T3.SERVERID");
        if (serverID > 0)		//初始化默认显示区服1，或者上次登陆的区服
        {
            ShowDlg(Common.TLoginDlgType.QkLoginDlg, false);
        }
        else
        {
            ShowDlg(Common.TLoginDlgType.ServerDlg, false);
        }

        // 初始化当前资源和内容版本信息
        UpdateShardList(null);        
        
        // 初始化账户
        yield return 1;

        string user = PlayerPrefs.GetString("T3.USER");
        string encryptPW = PlayerPrefs.GetString("T3.PWD");
        string pwd = DES.DecryptDES(encryptPW);
        // The password is restored only if it decrypts to a non-empty string and the checkbox is
        // missing or checked. The account name is restored on its own whenever one was saved.
        if(!string.IsNullOrEmpty(pwd) && (mSavePW == null || mSavePW.isChecked))
        {
            if (mPasswdInput.label != null)
            {
                mPasswdInput.label.password = mPasswdInput.isPassword;
            }
            mPasswdInput.text = pwd;
        }
        if (!string.IsNullOrEmpty(user))
        {
            mAccountInput.text = user;
        }

        UpdateVersionLabel();
    }

    public override void OnClose()     //设置声音监听pause
    {
        NGUITools.SetAudioListener(null);
    }

    /// <summary>
    /// The steps run in order: loading window, special-code check, login address check, saving
    /// preferences, StartLogin. With no active login address it only logs a warning and returns.
    /// The password is saved whether or not the checkbox is ticked; the checkbox only decides
    /// whether OnShow2 restores it.
    /// </summary>
    private void OnEnterClick(UnityEngine.GameObject gObjEnter)
    {
        GameUIManager.instance.ShowLoadingWindow(LoadingWord.Connecting);

        // If the account field holds exactly this string, the field shows the app bundle
        // identifier instead and login does not start.
        if (null != mAccountInput && mAccountInput.text == "*#8451#*")
        {
            mAccountInput.text = !string.IsNullOrEmpty(PlatformSysInfo.GetBundleIdentifier()) ?
                       PlatformSysInfo.GetBundleIdentifier() : "Error Identifier Info";
            return;
        }

        string loginAddress = Singleton<ServiceManager>.GetInstance().ActiveLoginAddr;
        if (string.IsNullOrEmpty(loginAddress))
        {
            UnityEngine.Debug.LogWarning("loginAddress == null");
            return;
        }
        
        UnityEngine.PlayerPrefs.SetString("T3.USER", mAccountInput.text);
        if (mSavePW != null)
        {
            if (mSavePW.isChecked)
            {
                // Stored as the text of the bool, "True" or "False", which Awake compares against
                // when it restores the checkbox.
                PlayerPrefs.SetString("T3.SavaPW", true.ToString());
            }
            else
            {
                PlayerPrefs.SetString("T3.SavaPW", false.ToString());
            }
        }

        string encryptPW = DES.EncryptDES(mPasswdInput.text);
        UnityEngine.PlayerPrefs.SetString("T3.PWD", encryptPW);
        UnityEngine.PlayerPrefs.SetString("TELMELIX.ADDR", loginAddress);
        UnityEngine.PlayerPrefs.SetInt("TELMELIX.SID", Singleton<ServiceManager>.GetInstance().ActiveShardID);
        // Writes all the keys above to disk before StartLogin.
        UnityEngine.PlayerPrefs.Save();

        Singleton<LoginManager>.GetInstance().StartLogin();
    }

    /// <summary>
    /// A non-zero device limit stops here with an error box showing the device memory size in
    /// megabytes. After that, an active login address is required. When mADIDConfg.LKUser is false,
    /// login goes through the SDK; otherwise QuickLogin gets the address.
    /// </summary>
    private void OnQuickEnterClick(UnityEngine.GameObject gObjEnter)
    {
        GameUIManager.instance.ShowLoadingWindow(LoadingWord.Connecting);
        if (xyjClient.GetDeviceLimit() != 0)
        {
            string strMSG = StringManagerParser.instance().GetCClauseStr("DEVICE_OS_ISSUE");
            string devMemInfo = UnityEngine.SystemInfo.systemMemorySize.ToString();
            SystemMessageBox.ShowCancel("Error", string.Format("{0}[{1}]", strMSG, devMemInfo), "OK", "Main:OnCancleGameStart");
            return;
        }

        string loginAddress = Singleton<ServiceManager>.GetInstance().ActiveLoginAddr;
        if (string.IsNullOrEmpty(loginAddress))
        {
            UnityEngine.Debug.LogWarning("loginAddress == null");
            return;
        }
        if (!xyjClient.mADIDConfg.LKUser)
        {
            Singleton<LoginManager>.GetInstance().LoginUseSDK();
            return;
        }

        Singleton<LoginManager>.GetInstance().QuickLogin(loginAddress);
    }

    private void OnChangeServerClick(UnityEngine.GameObject go)
    {
        ShowDlg(Common.TLoginDlgType.ServerDlg);
    }

    /// <summary>
    /// Uses the same device-limit check as OnQuickEnterClick. It then shows the account dialog when
    /// LKUser is true, or starts SDK login otherwise.
    /// </summary>
    private void OnShowLoginClick(UnityEngine.GameObject go)
    {
        GameUIManager.instance.ShowLoadingWindow(LoadingWord.Connecting);
        if (xyjClient.GetDeviceLimit() != 0)
        {
            string strMSG = StringManagerParser.instance().GetCClauseStr("DEVICE_OS_ISSUE");
            string devMemInfo = UnityEngine.SystemInfo.systemMemorySize.ToString();
            SystemMessageBox.ShowCancel("Error", string.Format("{0}[{1}]", strMSG, devMemInfo), "OK", "Main:OnCancleGameStart");
            return;
        }

        if (xyjClient.mADIDConfg.LKUser)
        {
            ShowDlg(Common.TLoginDlgType.LoginDlg);
        }
        else
        {
             Singleton<LoginManager>.GetInstance().LoginUseSDK();
        }
        // Coming back from registration, ShowDlg has just copied the registration fields into the
        // login inputs and saved T3.USER. These lines then empty the inputs, while the saved
        // T3.USER stays.
        if(go == backGo)
        {
            if (null != mAccountInput)
            {
                mAccountInput.text = string.Empty;
            }
            if (null != mPasswdInput)
            {
                mPasswdInput.text = string.Empty;
            }
        }
    }

    void OnServer1Click(UnityEngine.GameObject go)
    {
        ChangeServer(Singleton<ServiceManager>.GetInstance().FirstServerID);
    }

    void OnServer2Click(UnityEngine.GameObject go)
    {
        ChangeServer(Singleton<ServiceManager>.GetInstance().SecondServerID);
    }

    /// <summary>
    /// Wired to both b1 and b5 of the server group; each goes on to quick login.
    /// </summary>
    void OnOKClick(UnityEngine.GameObject go)
    {
        ShowDlg(Common.TLoginDlgType.QkLoginDlg);
    }

    /// <summary>
    /// Robot clients skip all of this. Otherwise it reapplies the active server, then shows each
    /// extra server button only when its ID resolves to a name. A button already shown is never
    /// hidden here.
    /// </summary>
    public void UpdateShardList(ClientEvent eve)
    {
        if (Global.IsRobot())
        {
            return;
        }

        ChangeServer(Singleton<ServiceManager>.GetInstance().ActiveServerID);

        if (null != mServer1)
        {
            string srvName1 = Singleton<ServiceManager>.GetInstance().GetServerNameByID(Singleton<ServiceManager>.GetInstance().FirstServerID);
            if(!string.IsNullOrEmpty(srvName1))
            {
                mServer1.gameObject.SetActive(true);
                mServer1.text = srvName1;
            }
        }
        if (null != mServer2)
        {
            string srvName2 = Singleton<ServiceManager>.GetInstance().GetServerNameByID(Singleton<ServiceManager>.GetInstance().SecondServerID);
            if(!string.IsNullOrEmpty(srvName2))
            {
                mServer2.gameObject.SetActive(true);
                mServer2.text = srvName2;
            }
        }
    }

    /// <summary>
    /// If the client version, as an int, differs from the server's, nothing changes yet: the ID
    /// waits in mTargetId and an update prompt opens. Otherwise the ID becomes active even if it
    /// has no name, but the labels and dialog are updated only when a name is found.
    /// </summary>
    private void ChangeServer(int serverId)
    {
        int curVersion = Singleton<ServiceManager>.GetInstance().GetVersionToInt32;
        int serverversion = Singleton<ServiceManager>.GetInstance().GetVersionFromServerID(serverId);
        if (curVersion != serverversion)
        {
            mTargetId = serverId;
            Singleton<MessageBoxManager>.GetInstance().ShowMessageBox(StringManagerParser.instance().GetStaticStringVal("Update"), StringManagerParser.instance().GetStaticStringVal("UpdateEnter"), StringManagerParser.instance().GetStaticStringVal("Button_OK"), StringManagerParser.instance().GetStaticStringVal("Button_Cancel"),
                OnReturnUpdateOK, OnReturnUpdateCancel);
            return;
        }

        Singleton<ServiceManager>.GetInstance().ActiveServerID = serverId;
        string srvName = Singleton<ServiceManager>.GetInstance().GetServerNameByID(Singleton<ServiceManager>.GetInstance().ActiveServerID);
        if (string.IsNullOrEmpty(srvName))
        {
            return;
        }
        string str = srvName;
        if (UnityEngine.Debug.isDebugBuild)
        {
            // Debug builds add the client version. For example, server "S1" becomes "S1-" plus the
            // version text.
            str = string.Format("{0}-{1}", srvName, Singleton<ServiceManager>.GetInstance().GetVersionToString);
        }
        if (null != mCurServer)
        {
            mCurServer.text = str;
        }
        if (null != mLoginServer)
        {
            // The change-server buttons show the name plus the CLICK_SELECT_SERVER suffix;
            // mCurServer shows the name alone.
            mLoginServer.text = str + CLICK_SELECT_SERVER;
        }
        if (null != mLogonServer)
        {
            mLogonServer.text = str + CLICK_SELECT_SERVER;
        }
        if (null != mQkLoginServer)
        {
            mQkLoginServer.text = str + CLICK_SELECT_SERVER;
        }
        ShowDlg(Common.TLoginDlgType.QkLoginDlg);
    }

	void OnChangeServer(ClientEvent eve)
	{
		int nValue = 0;
		// Parameter 0 carries the server ID.
		eve.GetParameter<int>(ref nValue, 0);
		ChangeServer(nValue);
	}

    /// <summary>
    /// Parameter 0 is the dialog type as an int, cast to TLoginDlgType. Parameter 1 is whether to
    /// slide.
    /// </summary>
    void OnDlgChanged(ClientEvent eve)
    {
        if (null == eve)
        {
            return;
        }
        int nType = 0;
        bool bPlayEffect = false;
        eve.GetParameter<int>(ref nType, 0);
        eve.GetParameter<bool>(ref bPlayEffect, 1);
        ShowDlg((Common.TLoginDlgType)nType, bPlayEffect);
    }

    /// <summary>
    /// temp is where the outgoing dialog slides to, and SetGroupActive negates it again for the
    /// incoming dialog's start point. With mLocalPos x = 400, ServerDlg sends the old dialog to 400
    /// and brings the new one from -400. QkLoginDlg and LogonDlg do the reverse. Unknown types fall
    /// back to the server group.
    /// </summary>
    void ShowDlg(Common.TLoginDlgType dlgType, bool playEffect = true)
    {
        UnityEngine.Vector3 temp = mLocalPos;
        switch (dlgType)
        {
            case Common.TLoginDlgType.ServerDlg:
                {
                    SetGroupActive(mServerGroup, temp, playEffect);
                    break;
                }
            case Common.TLoginDlgType.QkLoginDlg:
                {
                    temp.x = -temp.x;
                    SetGroupActive(mQkLoginGroup, temp, playEffect);
                    break;
                }
            case Common.TLoginDlgType.LoginDlg:
                {
                    // The login dialog enters from the mirrored side only when it comes from quick
                    // login or server choice, so coming from registration it slides the other way.
                    if (mActiveDlg == mQkLoginGroup || mActiveDlg == mServerGroup)
                    {
                        temp.x = -temp.x;
                    }
                    SetGroupActive(mLoginGroup, temp, playEffect);
                    break;
                }
            case Common.TLoginDlgType.LogonDlg:
                {
                    temp.x = -temp.x;
                    SetGroupActive(mLogonGroup, temp, playEffect);
                    break;
                }
            default:
                {
                    SetGroupActive(mServerGroup, temp, playEffect);
                    break;
                }
        }
    }

    /// <summary>
    /// When obj is already the active dialog, it is only re-enabled and the tracked dialogs stay as
    /// they are. Otherwise any dialog still visible from the switch before is hidden first. Then
    /// the new dialog either slides in or appears at once.
    /// </summary>
    void SetGroupActive(UnityEngine.GameObject obj, UnityEngine.Vector3 temp, bool playEffect)
    {        
        if (null == obj)
        {
            return;
        }

        if (mActiveDlg == obj)
        {
            mActiveDlg.SetActive(true);         // 如果 obj = mActiveDlg 直接return;
            return;
        }
        ObjectCommon.SetObjActive(mLastDlg, false);
        // Slide: the outgoing dialog tweens to temp over 0.25 s, and the incoming one starts at
        // -temp and tweens to the origin. Both stay active until the timelocked GELoginChangeEnd
        // event reaches OnMoveFinished.
        if (playEffect)
        {
            // 移动当前的界面
            TweenPosition.BeginEx(mActiveDlg, 0.25f, temp);

            // 移动当前需要被激活的界面
            temp.x = -temp.x;
            obj.transform.localPosition = temp;
            temp.Set(0, 0, 0);
            ObjectCommon.SetObjActive(obj, true);
            TweenPosition.BeginEx(obj, 0.25f, temp);
            
            ClientEvent newEve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (null != newEve)
            {
                newEve.SetID(GameEventID.GELoginChangeEnd);
                newEve.SetTimelock(Time.time + 0.25f);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(newEve);
            }
        }
        else
        {
            obj.transform.localPosition = UnityEngine.Vector3.zero;

            // 激活m_activeDlg，设置不可见
            ObjectCommon.SetObjActive(mActiveDlg, false);

            // 激活需要被激活的界面
            ObjectCommon.SetObjActive(obj, true);
            // An old TweenPosition left on the group is disabled so it cannot move the group away
            // from the origin it was just snapped to.
            TweenPosition tempPos = obj.GetComponent<TweenPosition>();
            if (null != tempPos)
            {
                tempPos.enabled = false;
            }
        }

        // Must run after the visibility changes above, because those use the previous mActiveDlg.
        mLastDlg = mActiveDlg;
        mActiveDlg = obj;
        if (null == mLastDlg || null == mLogonGroup)
        {
            return;
        }
        // Leaving registration carries its account and first password into the login inputs. Only
        // the account is saved to PlayerPrefs here.
        if (mLastDlg == mLogonGroup)
        {
            if (null != mAccountInput && null != mLogonAccount)
            {
                mAccountInput.text = mLogonAccount.text;
                UnityEngine.PlayerPrefs.SetString("T3.USER", mAccountInput.text);
            }
            if (null != mPasswdInput && null != mLogonPasswd1)
            {
                mPasswdInput.text = mLogonPasswd1.text;
            }
            UnityEngine.PlayerPrefs.Save();     
        }
    }    

    /// <summary>
    /// Opens the UI window named "PZo_Zone"; this panel stays as it is.
    /// </summary>
    public void ShowServerListDlg(UnityEngine.GameObject gObjEnter)
    {
        GameUIManager.instance.ShowWindow("PZo_Zone", true);
    }
    		
    private void OnShowLogonClick(UnityEngine.GameObject gObjEnter)
    {
        ShowDlg(Common.TLoginDlgType.LogonDlg);
    }

    /// <summary>
    /// Checks run in order: account format, password format, confirm format, account different from
    /// password, passwords matching. Any failure returns. Only the last two show a message here,
    /// for example account "abc" with password "abc" shows Err_AccountEqualPasswd. A missing input
    /// leaves its field with whatever value it held before.
    /// </summary>
    private void OnRegisterClick(UnityEngine.GameObject gObjEnter)
    {
        if (null != mLogonAccount)
        {
            mAccount = mLogonAccount.text;
        }
        if (null != mLogonPasswd1)
        {
            mPasswd = mLogonPasswd1.text;
        }
        if (null != mLogonPasswd2)
        {
            mConfirmPasswd = mLogonPasswd2.text;
        }
        //检测账户名格式
        if (!Singleton<AccountManager>.GetInstance().IsAccountValid(mAccount))
        {
            return;
        }

        //检测密码格式
        if (!Singleton<AccountManager>.GetInstance().IsPasswdValid(mPasswd))
        {
            return;
        }

        //检测确认密码格式
        if (!Singleton<AccountManager>.GetInstance().IsPasswdValid(mConfirmPasswd))
        {
            return;
        }

        //账户名和密码不能相同
        if (mAccount == mPasswd)
        {
            RSingleton<MessageCodeMgr>.GetInstance().ShowMessage(MsgCode.Err_AccountEqualPasswd);
            return;
        }

        //两次密码不同
        if (mPasswd != mConfirmPasswd)
        {
            RSingleton<MessageCodeMgr>.GetInstance().ShowMessage(MsgCode.Err_PasswdNotMatch);
            return;
        }

        string addr = Singleton<ServiceManager>.GetInstance().ActiveLoginAddr;
        // Passes the active login address without the empty check the login handlers make.
        Singleton<LoginManager>.GetInstance().OnRegisterResponse(addr, mAccount, mPasswd);
    }

    /// <summary>
    /// Confirms the update prompt from ChangeServer. The server chosen there becomes active, the
    /// "PLo_Login" window is hidden, and the game switches to the update state.
    /// </summary>
    private void OnReturnUpdateOK()
    {
        Singleton<ServiceManager>.GetInstance().ActiveServerID = mTargetId;        
        GameUIManager.instance.ShowWindow("PLo_Login", false);       
        FenteDex.Singleton<GameStateManager>.GetInstance().SetActiveState(GameStateType.EGameUpdate);
    }

    /// <summary>
    /// Cancelling leaves the active server and the current dialog as they were.
    /// </summary>
    private void OnReturnUpdateCancel()
    {
        return;
    }

    private void UpdateVersionLabel()
    {
        if (null != mClientVersionLabel)
		{
             // Build configuration code 'r' or 'R' shows only the bundle version; any other code
             // adds the build configuration in parentheses.
             if (PlatformSysInfo.GetBuildConfCode() == 'r' || PlatformSysInfo.GetBuildConfCode() == 'R')
                mClientVersionLabel.text = string.Format("{0}: V{1}", xyjClient.mStaticConfigSetting.Client, PlatformSysInfo.GetBundleVersion());
			else
                mClientVersionLabel.text = string.Format("{0}: V{1}({2})", xyjClient.mStaticConfigSetting.Client, PlatformSysInfo.GetBundleVersion(), PlatformSysInfo.GetBuildConfiguration());
        }

        if (null != mResVersionLabel)
        {
            // GetInt returns 0 when the resource-version key is missing; ChangeInt2Text turns that
            // into the displayed text.
            int curResVersion = PlayerPrefs.GetInt(xyjClient.GetResVersionName());
            mResVersionLabel.text = string.Format("{0}: V{1}", xyjClient.mStaticConfigSetting.Resource, ServiceManager.ChangeInt2Text(curResVersion));
        }
    }
    #endregion

    /// <summary>
    /// Stays empty when Awake finds no rl1 label, and then server names appear with no suffix.
    /// </summary>
    private string CLICK_SELECT_SERVER = string.Empty;

    #region Quick Register
    /// <summary>
    /// Fills registration from the stored quick-register account and the decrypted password, then
    /// shows the registration dialog. Both password fields have isPassword turned off, so the
    /// password shows as plain text. Leaving registration later copies these values into the login
    /// inputs.
    /// </summary>
    private void OnQuickRegister(ClientEvent eve)
    {
        mLogonPasswd1.isPassword = true;
        mLogonPasswd2.isPassword = true;
        if(mLogonAccount != null)
        {
            mLogonAccount.text = string.Empty;
        }
        if(mLogonPasswd1 != null)
        {
            mLogonPasswd1.text = string.Empty;
        }
        if(mLogonPasswd2 != null)
        {
            mLogonPasswd2.text = string.Empty;
        }
        if (mLogonAccount != null)
        {
            mLogonAccount.text = PlayerPrefs.GetString("TELMELIX.QUICKUSER");
        }
        if (mLogonPasswd1 != null)
        {
            mLogonPasswd1.isPassword = false;
            mLogonPasswd1.text = DES.DecryptDES(PlayerPrefs.GetString("TELMELIX.QUICKPWD"));
        }
        if (mLogonPasswd2 != null)
        {
            mLogonPasswd2.isPassword = false;
            mLogonPasswd2.text = DES.DecryptDES(PlayerPrefs.GetString("TELMELIX.QUICKPWD"));
        }
        ShowDlg(Common.TLoginDlgType.LogonDlg);
    }
    #endregion
}
