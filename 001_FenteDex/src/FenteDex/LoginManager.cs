using UnityEngine;
using System;
using System.Text;
using FenteDex;
using Common;
using ZenraLix;
using LitJson;
using GalsaTix;
using System.Security.Cryptography;

namespace FenteDex
{
    //控制命令
#if DUPLICATE_DEFINITION // second copy, left out of the build (README)
    enum CtlCode
    {
        Undefine,
        LoginGame,
        UpdateSrvList
    }
#endif

    //登录服务器管理
    class LoginManager : Singleton<LoginManager>
    {
        // 注册账号
        public const string T3_REGISTER_ACCOUNT = "{0}?cmd=register&account={1}&passwd={2}";

        // 设备类型
        public const string DEVICE_TYPE = "ios";

        // 服务器列表地址
        public const string T3_SERVER_LIST_ADDRESS = "{0}?cv={1}&lv={2}&chid={3}&device={4}";

        // 快速注册地址
        public const string T3_QUICK_REGISTRE_ACCOUNT = "{0}?cmd=generatePassport&account={1}";

        // 登陆地址New
        public const string T3_LOGIN_ADDRESS_NEW = "{0}?cv={1}&lv={2}&user={3}&pwd={4}&shardid={5}&chid={6}&adid={7}&md5key0={8}&md5key1={9}&device={10}";

        // 联运登陆附带验证信息
        public const string T3_JOINT_AUTHEN_PARAM = "&gid={0}&tk={1}&sv={2}";

        //http请求超时时间
        private const int RequestOutTime = 10000;

        // 最大帐号数
        private const int MaxAccountCount = 30;

        // 登陆服务器地址
        private string mLoginHost;

        public SrvListSetting DomainSettings = new SrvListSetting();

        // 是否为快速登陆
        private bool mIsQuickLogin;

        // 是否是切换服务器的WWW
        private bool mIsChangeServer;

        // 用于拼接字符串
        private StringBuilder mStrBuilder = new StringBuilder(512);

        // 服务器渠道ID
        private string mShradId = string.Empty;

        // 用户帐号
        private string mUserAccount = "UnKnownUserAccount";

        // 用户ID
        private string mUserId = "UnKnownUserId";

        // 密码
        private string mPassword = "UnKnownPassword";

        // 拼接后的Url
        private string mCheckUrl = string.Empty;

        // 登陆请求来自哪个界面
        private LoginFrom mLoginFrom;

        //响应字符串反解后的控制类型
        private LoginResponse mLoginResponse;

        /// <summary>
        /// 是否为切换服务器的WWW
        /// </summary>
        public bool IsChangeServer
        {
            get { return mIsChangeServer; }
            set { mIsChangeServer = value; }
        }

        // 登陆请求来自哪个界面
        public LoginFrom LoginFromWindow
        {
            get { return mLoginFrom; }
            set { mLoginFrom = value; }
        }

        //登陆结束委托
        public delegate void VoidDelegate(CtlCode rltCode);
        VoidDelegate OnLoginEnd;

        //构造函数
        public LoginManager()
        {
            Init();
        }

        public void Init()
        {
            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEPromptOKClicked, OnReConnectServer);
            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEPromptCloseClicked, OnDisconnectServer);

            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEConnectedServerFailed, OnConnectedFailed);
            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEFSDisconnect, OnFSDisconnectEvent);

            Singleton<GameClient>.GetInstance().SetFSDisconnectCallback(OnFSDisconnect);
            Singleton<GameClient>.GetInstance().SetConnectedFailedCallback(OnConnectedServerFailed);

        }

        //释放资源
        public void Free()
        {
            RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEPromptOKClicked, OnReConnectServer);
            RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEPromptCloseClicked, OnDisconnectServer);

            RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEConnectedServerFailed, OnConnectedFailed);
            RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEFSDisconnect, OnFSDisconnectEvent);

            Singleton<GameClient>.GetInstance().SetFSDisconnectCallback(null);
            Singleton<GameClient>.GetInstance().SetConnectedFailedCallback(null);
        }

        //断线监测
        public void OnFSDisconnect()
        {
            Debug.LogWarning(" DisConnect to server ");

            Singleton<GameClient>.GetInstance().GetNetManager().SetCheckConnection(false);

            ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (eve != null)
            {
                eve.SetID(GameEventID.GEFSDisconnect);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
            }
        }

        public void OnFSDisconnectEvent(ClientEvent eve)
        {
            //断线时判断是否存在正在显示的LoadingWindow
            GameUIManager.instance.ShowLoadingWindow(LoadingWord.Connecting, false);

            //如果认证登陆窗口还在，就不返回到登陆窗口
            GameUIPanelBase window = GameUIManager.instance.GetWindow("PLo_Login");
            if (null != window)
            {
                return;
            }

            // 如果是断线重连，则进入断线对话框
            if (null != ReturnLoginManagerEx.GetInstance() && ReturnLoginManagerEx.GetInstance().IsReLoginInScence)
            {
                ReturnLoginManagerEx.GetInstance().OnLoadingTimeOut(null);
                return;
            }

            ClientEvent promptNevents = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (promptNevents != null)
            {
                promptNevents.SetID(GameEventID.GEUIPromptMsgShow);
                promptNevents.AddParameter(PromptUIType.FSDisconnect);
                promptNevents.AddParameter(false); //1.透明度为0的遮罩 2.透明度不为0的遮罩
                promptNevents.AddParameter(StringManagerParser.instance().GetCClauseStr("DISCON_FS"));
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(promptNevents);
            }
        }

        public void OnDisconnectServer(ClientEvent eve)
        {
            PromptUIType type = PromptUIType.UnKnown;
            eve.GetParameter(ref type, 0);
            if (type == PromptUIType.FSDisconnect)
            {
                ReturnLoginManagerEx.instance.RequestReturn2Login();
            }
        }

        public void OnReConnectServer(ClientEvent eve)
        {
            PromptUIType type = PromptUIType.UnKnown;
            eve.GetParameter(ref type, 0);
            if (type == PromptUIType.FSDisconnect)
            {
                ReturnLoginManagerEx.instance.EnterGameNotExit(0);
            }
        }

        //连接服务器失败后的回调
        void OnConnectedFailed(ClientEvent eve)
        {
            Debug.LogWarning("Try connect game server failed" + Singleton<ServerInfo>.GetInstance().GetServerIp() + ":" + Singleton<ServerInfo>.GetInstance().GetServerPort());
            Return2LoginState();
        }

        //触发连接游戏服务器失败事件
        void OnConnectedServerFailed()
        {
            ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (eve != null)
            {
                eve.SetID(GameEventID.GEConnectedServerFailed);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
            }
        }

        //设置登陆结束委托
        public void SetLoginEndDelegate(VoidDelegate function)
        {
            OnLoginEnd = function;
        }

        //删除登陆结束委托
        public void RemoveLoginEndDelegate()
        {
            OnLoginEnd = null;
        }

        /// <summary>
        /// 获取Url
        /// </summary>
        public string GetServerUrl()
        {
            string url = mLoginHost;

            return url;
        }

        /// <summary>
        /// 对login进行反解
        /// </summary>
        public bool LoginResponseFromJson(string json)
        {
            try
            {
                mLoginResponse = JsonMapper.ToObject<LoginResponse>(json);
            }
            catch
            {
                mLoginResponse = null;
                return false;
            }

            return true;
        }

        //获取服务器列表
        public void RequestServerList(string httpHost, int version)
        {
            //再解析上次的缓存
            string cacheList = PlayerPrefs.GetString("serverlist");
            if (!string.IsNullOrEmpty(cacheList))
            {
                Singleton<ServiceManager>.GetInstance().DecodeShardsFromJson(cacheList);
            }

            if (string.IsNullOrEmpty(httpHost))
            {
                Debug.LogWarning("ip == null");
                return;
            }

            string chId = string.Empty;
            if (xyjClient.mADIDConfg != null) chId = xyjClient.mADIDConfg.CHID;
            string checkUrl = string.Format(T3_SERVER_LIST_ADDRESS, httpHost, version, Singleton<ServiceManager>.GetInstance().SListVersion, chId, DEVICE_TYPE);
            Debug.Log("serverlis url == " + checkUrl);
            int timeout = xyjClient.Setting.NetConfig != null ? xyjClient.Setting.NetConfig.HttpSvlTimeout : RequestOutTime;
            Singleton<HttpAccessor>.GetInstance().StartRequestGet(checkUrl, OnServerListResponse, timeout, null);
        }

        //获得响应回来的serverlist,解析
        public void OnServerListResponse(string response)
        {            
            if (Debug.isDebugBuild)
            {
                Debug.LogWarning("OnServerListResponse==++++++++++++++++++++++++++++++++=" + response);
            }

            if (string.IsNullOrEmpty(response) || !response.StartsWith("{"))
            {
                response = PlayerPrefs.GetString("serverlist");
                Debug.LogWarning("response :" + response);
            }

            if (string.IsNullOrEmpty(response))
            {
                UpdateTool.instance.LoadServerList(new UpdateTool.WWWDeglate(OnServerListComplete));
                return;
            }

            //进行解析
            bool ret = DecodeShards(response);
            if (!ret)
            {
                //http不通
                UpdateTool.instance.LoadServerList(new UpdateTool.WWWDeglate(OnServerListComplete));
            }
        }

        //serverslist的解析
        private bool DecodeShards(string response)
        {
            Debug.Log("DecodeShards");
            if (!Singleton<ServiceManager>.GetInstance().DecodeShardsFromJson(response))
            {
                Debug.LogWarning(response);
                return false;
            }

            if (Debug.isDebugBuild)
            {
                Debug.Log("DecodeShards << " + response);
            }

            //确定推荐服务器是否需要刷新最后登录时间
            Singleton<ServiceManager>.GetInstance().ChangeRecomSrv();

            int serverId = PlayerPrefs.GetInt("T3.SERVERID");
            if (serverId == 0)
            {
                serverId = Singleton<ServiceManager>.GetInstance().FirstServerID;
            }

            Singleton<ServiceManager>.GetInstance().ActiveServerID = serverId;

            ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (eve != null)
            {
                eve.SetID(GameEventID.GEUIUpdateShardList);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
            }
            Debug.Log("DecodeShards End");
            return true;
        }

        //处理下载serverlist的回调
        protected void OnServerListComplete(WWW asset)
        {
            //WWW只要下载结束就会返回,咱们得判断是否有内容
            try
            {
                if (!string.IsNullOrEmpty(asset.error))
                {
                    string errorString = asset.url + " " + asset.error;
                    Debug.LogError("OnServerListCml " + errorString);
                    SystemMessageBox.ShowCancel("Load ServerList Error", errorString, "Cancel", null);

                    return;
                }

                //这个判断是否加载到数据
                if (!string.IsNullOrEmpty(asset.text))
                {
                    bool success = DecodeShards(asset.text);
                    if (!success)
                    {
                        RSingleton<MessageCodeMgr>.GetInstance().ShowMessage(MsgCode.Err_FetchShardList);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
                SystemMessageBox.ShowCancel("Load ServerList Error", e.ToString(), "Cancel", null);
            }
        }

        //连接游戏服务器
        public void StartLoadGame()
        {
           
        }

        /// <summary>
        /// 加密密码
        /// </summary>
        /// <param name="userAccount"></param>
        /// <param name="userPassword"></param>
        public string EncodePassword(string userAccount, string userPassword)
        {
            userAccount = userAccount.ToLower();
            string text = userAccount + " " + userPassword;
            MD5 md = new MD5CryptoServiceProvider();
            byte[] logstream = md.ComputeHash(Encoding.UTF8.GetBytes(text));
            string password = BitConverter.ToString(logstream);
            password = password.ToLower();
            password = password.Replace("-", string.Empty);

            return password;
        }

        public void LoginGameNew(string userAccount, string userPassword, string loginHost, string sharId)
        {
            if (string.IsNullOrEmpty(userAccount))
            {
                Debug.LogWarning("no UserAccoun");
                return;
            }

            if (string.IsNullOrEmpty(userPassword))
            {
                return;
            }

            if (string.IsNullOrEmpty(loginHost))
            {
                return;
            }

            // 设置正常登陆模式
            mIsQuickLogin = false;

            // 设置登陆地址
            mLoginHost = loginHost;

            // 设置服务器渠道ID
            mShradId = sharId;

            // 用户帐号赋值
            mUserAccount = userAccount;
            string passWord = EncodePassword(userAccount, userPassword);

            //加密原来的密码
            mPassword = passWord;

            // 设备类型
            string deviceswithtype = null;

            // 判断是否上次登陆的帐号
            if (PlayerPrefs.HasKey("TELMELIX.USER.LAST") && PlayerPrefs.GetString("TELMELIX.USER.LAST").Equals(mUserAccount))
            {
                deviceswithtype = DEVICE_TYPE;
            }
            else
            {
                deviceswithtype = WWW.EscapeURL(DeviceInfo.GetSystemInfo());
            }

            //ADID
            string adid = string.Empty;
            if (xyjClient.mADIDConfg != null) adid = xyjClient.mADIDConfg.ADID;

            // 编码后的帐号名
            string userAccountEncode = WWW.EscapeURL(userAccount);

            // 编码后的密码
            string userPassWordEncode = WWW.EscapeURL(passWord);

            //adid 编码
            string adidEncode = WWW.EscapeURL(adid);

            //服务器列表版本号
            int svlv = Singleton<ServiceManager>.GetInstance().SListVersion;
            
            //客户端版本号
            int cv = PlayerPrefs.GetInt(xyjClient.GetClientVersionName());

            //CHID
            string chid = string.Empty;
            if (xyjClient.mADIDConfg != null) chid = xyjClient.mADIDConfg.CHID;

            //md5key从服务号获取
            ulong md5Key0 = RealSingleton<DBXMLManager>.GetInstance().md5key[0];
            ulong md5Key1 = RealSingleton<DBXMLManager>.GetInstance().md5key[1];
            
            //拼接Url
            mStrBuilder.Length = 0;
            mStrBuilder.AppendFormat(xyjClient.LoginCfg.LoginURL, loginHost);
            mCheckUrl = string.Format(T3_LOGIN_ADDRESS_NEW, mStrBuilder.ToString(), cv,
                svlv, userAccountEncode, userPassWordEncode, mShradId, chid, adidEncode, md5Key0, md5Key1, deviceswithtype);

            if (UnityEngine.Debug.isDebugBuild)
            {
                Debug.Log("mCheckUrl===========" + mCheckUrl);
            }
            
            // 收到响应回调
            int timeout = xyjClient.Setting.NetConfig != null ? xyjClient.Setting.NetConfig.HttpLoginTimeout : RequestOutTime;
            Singleton<HttpAccessor>.GetInstance().StartRequestGet(mCheckUrl, OnNewLoginResponse, timeout, null);

            //主客户端才显示
            if (Global.IsMainClient())
            {
               GameUIManager.instance.ShowLoadingWindow(LoadingWord.Connecting, true);
            }
        }

        /// <summary>
        /// 快速登录
        /// </summary>
        public void QuickLoginGameNew()
        {
            string userAccount = PlayerPrefs.GetString("TELMELIX.QUICKUSER");
            string passWordEncode = PlayerPrefs.GetString("TELMELIX.QUICKPWD");
            string passWordDecode = DES.DecryptDES(passWordEncode);
            string loginAdress = PlayerPrefs.GetString("TELMELIX.ADDR");
            string svid = PlayerPrefs.GetInt("TELMELIX.SID").ToString();

            if (string.IsNullOrEmpty(userAccount))
            {
                Debug.LogWarning("no UserAccoun");
                return;
            }

            if (string.IsNullOrEmpty(passWordDecode))
            {
                return;
            }

            if (string.IsNullOrEmpty(loginAdress))
            {
                return;
            }

            if (string.IsNullOrEmpty(svid))
            {
                return;
            }

            // 设置快速登陆模式
            mIsQuickLogin = true;

            // 登陆用户名
            mUserAccount = userAccount;

            // 登陆密码
            mPassword = passWordDecode;

            // 登陆地址
            mLoginHost = loginAdress;

            // 设置服务器渠道ID
            mShradId = svid;

            // 设备类型
            string deviceswithtype = null;

            // 判断是否上次登陆的帐号
            if (PlayerPrefs.HasKey("TELMELIX.USER.LAST") && PlayerPrefs.GetString("TELMELIX.USER.LAST").Equals(mUserAccount))
            {
                deviceswithtype = DEVICE_TYPE;
            }
            else
            {
                deviceswithtype = WWW.EscapeURL(DeviceInfo.GetSystemInfo());
            }

            //ADID
            string adid = string.Empty;
            if (xyjClient.mADIDConfg != null) adid = xyjClient.mADIDConfg.ADID;

            // 编码后的帐号名
            string userAccountEncode = WWW.EscapeURL(mUserAccount);

            // 编码后的密码
            string userPassWordEncode = WWW.EscapeURL(mPassword);

            //adid 编码
            string adidEncode = WWW.EscapeURL(adid);

            //服务器列表版本号
            int svlv = Singleton<ServiceManager>.GetInstance().SListVersion;

            //客户端版本号
            int cv = PlayerPrefs.GetInt(xyjClient.GetClientVersionName());

            //CHID
            string chid = string.Empty;
            if (xyjClient.mADIDConfg != null) chid = xyjClient.mADIDConfg.CHID;

            //md5key从服务号获取
            ulong md5Key0 = RealSingleton<DBXMLManager>.GetInstance().md5key[0];
            ulong md5Key1 = RealSingleton<DBXMLManager>.GetInstance().md5key[1];

            //拼接Url
            mStrBuilder.Length = 0;
            mStrBuilder.AppendFormat(xyjClient.LoginCfg.LoginURL, mLoginHost);
            mCheckUrl = string.Format(T3_LOGIN_ADDRESS_NEW, mStrBuilder.ToString(), cv,
                svlv, userAccountEncode, userPassWordEncode, mShradId, chid, adidEncode, md5Key0, md5Key1, deviceswithtype);

            if (UnityEngine.Debug.isDebugBuild)
            {
                Debug.Log("mCheckUrl===========" + mCheckUrl);
            }

            // 收到响应回调
            int timeout = xyjClient.Setting.NetConfig != null ? xyjClient.Setting.NetConfig.HttpLoginTimeout : RequestOutTime;
            Singleton<HttpAccessor>.GetInstance().StartRequestGet(mCheckUrl, OnNewLoginResponse, timeout, null);


            GameUIManager.instance.ShowLoadingWindow(LoadingWord.Connecting, true);
        }

        /// <summary>
        /// 从登陆框登陆
        /// </summary>
        public void StartLogin()
        {
            string userAccount = PlayerPrefs.GetString("T3.USER");
            string passWordEncode = PlayerPrefs.GetString("T3.PWD");
            string passWordDecode = DES.DecryptDES(passWordEncode);
            string loginAdress = PlayerPrefs.GetString("TELMELIX.ADDR");
            string svid = PlayerPrefs.GetInt("TELMELIX.SID").ToString();

            if (!Singleton<AccountManager>.GetInstance().IsAccountValid(userAccount))
            {
                return;
            }

            if (!Singleton<AccountManager>.GetInstance().IsPasswdValid(passWordDecode))
            {
                return;
            }

            //连接相应的登陆服务器地址
            string loginHost = loginAdress;

            //记录登陆的参数
            Singleton<GameStateManager>.GetInstance().SetUserAccount(userAccount, passWordDecode);

            // 标识登陆窗口
            LoginFromWindow = LoginFrom.LoginWindow;

            // 登陆成功之后，执行回调，正确的切换状态
            OnLoginEnd = new VoidDelegate(LoginEnd);

            // 登陆
            LoginGameNew(userAccount, passWordDecode, loginHost, svid);
        }

        /// <summary>
        /// 机器人登陆
        /// </summary>
        public void AutoLogin()
        {
            if (!Global.IsRobot())
            {
                return;
            }

            string userAccount = PlayerPrefs.GetString("T3.USER") + Global.g_index.ToString();

            string passWordDecode = "123456";

            //连接相应的登陆服务器地址
            string loginHost = PlayerPrefs.GetString("TELMELIX.ADDR");

            string svid = PlayerPrefs.GetInt("TELMELIX.SID").ToString();

            LoginGameNew(userAccount, passWordDecode, loginHost, svid);
        }


        /// <summary>
        /// 登陆结束后
        /// </summary>
        public void LoginEnd(CtlCode code)
        {
            //根据控制代码做出下一步的动作
            switch (code)
            {
                case CtlCode.Undefine:
                    Return2LoginState();
                    break;

                case CtlCode.LoginGame:
                    break;

                case CtlCode.UpdateSrvList:
                    Return2UpdateState();
                    break;

                default:
                    Return2LoginState();
                    break;
            }
        }

        /// <summary>
        /// 快速注册帐户
        /// </summary>
        /// <param name="loginAddress">地址</param>
        public void QuickLogin(string loginAddress)
        {
            if (string.IsNullOrEmpty(loginAddress))
            {
                Debug.LogWarning("QuickLogin loginAddress == null");
                return;
            }

            //拼接Url
            mStrBuilder.Length = 0;
            mStrBuilder.AppendFormat(xyjClient.LoginCfg.QuickRegisterURL, loginAddress);

            string checkUrl = string.Format(T3_QUICK_REGISTRE_ACCOUNT, mStrBuilder.ToString(), string.Empty);

            if (Debug.isDebugBuild)
            {
                Debug.LogWarning("QuickLogin checkUrl================" + checkUrl);
            }


            //发送快速注册请求,并注册回调函数OnQuickLoginResponse
            int timeout = xyjClient.Setting.NetConfig != null ? xyjClient.Setting.NetConfig.HttpLoginTimeout : RequestOutTime;
            Singleton<HttpAccessor>.GetInstance().StartRequestGet(checkUrl, OnQuickLoginResponse, timeout, null);

            //显示加载窗口
            GameUIManager.instance.ShowLoadingWindow(LoadingWord.Connecting, true);
        }

        /// <summary>
        /// 快速注册响应回调
        /// </summary>
        /// <param name="response"></param>
        private void OnQuickLoginResponse(string response)
        {
            GameUIManager.instance.ShowLoadingWindow(LoadingWord.Connecting, false);

            if (Debug.isDebugBuild)
            {
                Debug.LogWarning("OnQuickLoginResponse================" + response);
            }

            if (string.IsNullOrEmpty(response))
            {
                Debug.Log("respose is NULL");
                RSingleton<MessageCodeMgr>.GetInstance().ShowMessage(MsgCode.Err_LoginFailed);

                return;
            }

            CGeneratePassportResult result = null;
            try
            {
                // 反序列参数
                result = JsonMapper.ToObject<CGeneratePassportResult>(response);
            }
            catch (Exception)
            {
            }

            if (result == null || string.IsNullOrEmpty(result.UserName) || string.IsNullOrEmpty(result.Password))
            {
                ResponseErrorReport(response);
                return;
            }

            if (result.IsSuccess == 0)
            {
                return;
            }

            // 服务器地址
            string loginAddress = Singleton<ServiceManager>.GetInstance().ActiveLoginAddr;
            if (string.IsNullOrEmpty(loginAddress))
            {
                Debug.LogWarning("loginAddress == null");
                return;
            }

            // 存储快速登录用户登录信息
            PlayerPrefs.SetString("TELMELIX.QUICKUSER", result.UserName);
            string passwordEncode = DES.EncryptDES(result.Password);
            PlayerPrefs.SetString("TELMELIX.QUICKPWD", passwordEncode);
            PlayerPrefs.SetString("TELMELIX.ADDR", loginAddress);
            PlayerPrefs.SetInt("TELMELIX.SID", Singleton<ServiceManager>.GetInstance().ActiveShardID);

            PlayerPrefs.Save();

            OnLoginEnd = new VoidDelegate(LoginEnd);

            ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (eve != null)
            {
                eve.SetID(GameEventID.GEQUICKREGISTER);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
            }
        }

        /// <summary>
        /// 登录上次用户 如果登录过去走此流程  跳转登录
        /// </summary>
        /// <param name="quickLoginGame"> 是否是直接快速登录 游戏</param>
        public bool LoginLastUser(LoginFrom from, bool quickLoginGame = false)
        {
            //如果当前服务器地址不可用,则将玩家放到登陆状态
            string loginAddress = Singleton<ServiceManager>.GetInstance().ActiveLoginAddr;
            if (string.IsNullOrEmpty(loginAddress))
            {
                Debug.LogWarning("loginAddress == null");
                if (OnLoginEnd != null)
                {
                    OnLoginEnd(CtlCode.Undefine);
                    OnLoginEnd = null;
                }
                return false;
            }

            //检查是否记住了上次用户
            if (!xyjClient.mADIDConfg.LKUser)
            {
                Singleton<LoginManager>.GetInstance().LoginFromWindow = from;
                LoginUseSDK();
                return true;
            }

            //检查用户是否注册了快速用户
            if (quickLoginGame)
            {
                Singleton<LoginManager>.GetInstance().QuickLogin(loginAddress);
                return true;
            }

            Singleton<HttpAccessor>.GetInstance().Reset();

            //取上次的登录信息登录
            string userAccount = PlayerPrefs.GetString("T3.USER");
            string passWordEncode = PlayerPrefs.GetString("T3.PWD");
            string passWordDecode = DES.DecryptDES(passWordEncode);
            string loginAdress = PlayerPrefs.GetString("TELMELIX.ADDR");
            string sid = PlayerPrefs.GetInt("TELMELIX.SID").ToString();

            //忽略不符合条件的错误
            if (!string.IsNullOrEmpty(userAccount) && !string.IsNullOrEmpty(passWordDecode)
                && !string.IsNullOrEmpty(loginAdress) && !string.IsNullOrEmpty(sid))
            {
                Singleton<LoginManager>.GetInstance().LoginFromWindow = from;

                Singleton<LoginManager>.GetInstance().LoginGameNew(userAccount, passWordDecode, loginAdress, sid);      //账号秘钥以及服务器hoststr
            }

            return true;
        }


        private void OnNewLoginResponse(string response)
        {
            //关闭等待界面
            GameUIManager.instance.ShowWindow("PLd_Loading", false, null);
            
            //响应回来，反解
            LoginResponseFromJson(response);
            LoginResponse login = mLoginResponse;

            if (login == null)
            {
                if (OnLoginEnd != null)
                {
                    OnLoginEnd(CtlCode.Undefine);
                    OnLoginEnd = null;
                }

                return;
            }

            //主客户端才会记录名字,只有主客户端上了游戏,错误信息才能被流入
            if (Global.IsMainClient())
            {
                //保存上次登录帐号
                PlayerPrefs.SetString("TELMELIX.USER.LAST", mUserAccount);
                PlayerPrefs.Save();
            }
            
            //判断是否登陆成功
            if (login.ret_code == 1)
            {
                //登陆成功
                CtlCode code = (CtlCode)login.ctl_code;

                switch (code)
                {
                        //控制代码：未定义
                    case CtlCode.Undefine:
                        if (OnLoginEnd != null)
                        {
                            OnLoginEnd(CtlCode.Undefine);
                            OnLoginEnd = null;
                        }
                        break;
                        //控制代码：开始登陆游戏
                    case CtlCode.LoginGame:

                        if (null == login.values)
                        {
                            if (OnLoginEnd != null)
                            {
                                OnLoginEnd(CtlCode.Undefine);
                                OnLoginEnd = null;
                            }
                            return;
                        }

                        //长度验证
                        int count = login.values.Count;
                        if (count < 2)
                        {
                            if (OnLoginEnd != null)
                            {
                                OnLoginEnd(CtlCode.Undefine);
                                OnLoginEnd = null;
                            }
                            return;
                        }

                        //上面判断之后 登陆成功
                        string company = login.values[0];
                        string companyon = login.values[1];
                        string loginInfo;
                        if (count >= 5)
                        {
                            if (!string.IsNullOrEmpty(login.values[4]) && !string.IsNullOrEmpty(login.values[3]))
                                loginInfo = string.Format("{0}#{1}#{2}#{3}", company, companyon, login.values[4], login.values[3]);
                            else
                                loginInfo = string.Format("{0}#{1}", company, companyon);
                        }
                        else
                           loginInfo = string.Format("{0}#{1}", company, companyon); 

                        OnLoginResponse(loginInfo);
                        break;
                        //控制代码：更新服务器列表
                    case CtlCode.UpdateSrvList:
                        if (OnLoginEnd != null)
                        {
                            OnLoginEnd(CtlCode.UpdateSrvList);
                            OnLoginEnd = null;
                        }
                        break;
                    default:
                        if (OnLoginEnd != null)
                        {
                            OnLoginEnd(CtlCode.Undefine);
                            OnLoginEnd = null;
                        }

                        return;
                }
            }
            else
            {
                //登陆失败
                if (OnLoginEnd != null)
                {
                    OnLoginEnd(CtlCode.Undefine);
                    OnLoginEnd = null;
                }

                //显示消息
                RSingleton<MessageCodeMgr>.GetInstance().ShowMessage(Convert.ToString(login.ret_code));
            }
        }

        //登陆服务的回调
        public void LoginOK()
        {
            if (OnLoginEnd != null)
            {
                OnLoginEnd(CtlCode.LoginGame);
                OnLoginEnd = null;
            }
        }

        public void Return2LoginState()
        {
            GameUIManager.instance.ShowLoadingWindow(LoadingWord.Connecting, false);

            // 登陆界面还在时只提示消息
            GameUIPanelBase window = GameUIManager.instance.GetWindow("PLo_Login");
            if (null != window)
            {
                RSingleton<MessageCodeMgr>.GetInstance().ShowMessage(Common.MsgCode.Err_ConnectGameServer);
                return;
            }

            //回到登陆界面
            ReturnLoginManagerEx.instance.RequestReturn2Login();
        }

        public void Return2UpdateState()
        {
            Singleton<GameClient>.GetInstance().mIsNewPlayer = false;
            GameUIManager.instance.ShowLoadingWindow(LoadingWord.Connecting, false);

            if (ReturnLoginManagerEx.GetInstance() != null)
            {
                ReturnLoginManagerEx.GetInstance().RemoveLoadingTimeOutEvent();
            }
            //断开服务器连接
            Singleton<GameClient>.GetInstance().GetNetManager().DisconnectServer(106);
            //切换到更新状态
            Singleton<GameStateManager>.GetInstance().SetActiveState(GameStateType.EGameUpdate);
        }

        //登陆回调主函数
        public void OnLoginResponse(string respose)
        {
            //关闭等待界面
            GameUIManager.instance.ShowWindow("PLd_Loading", false, null);

            // 判断返回值是否为空,如果为空说明没有跳转反馈页
            if (string.IsNullOrEmpty(respose))
            {
                Debug.Log("respose is NULL");
                Return2LoginState();
                RSingleton<MessageCodeMgr>.GetInstance().ShowMessage(Common.MsgCode.Err_LoginFailed);

                return;
            }

            // 判断返回的字符串是否有错误信息，#是验证信息的分隔符
            if (!respose.Contains("#"))
            {
                //这里直接回到主界面
                Return2LoginState();

                ResponseErrorReport(respose);

                return;
            }

            //必须在这提前设置cookie和fs指针
            if (Singleton<ServerInfo>.GetInstance().SetCookieAndFs(respose))
            {
                mUserId = Singleton<ServerInfo>.GetInstance().smLoginCookie.UserID.ToString();

                if (UnityEngine.Debug.isDebugBuild)
                {
                    Debug.Log("Try connect game server" + Singleton<ServerInfo>.GetInstance().GetServerIp() + ":" + Singleton<ServerInfo>.GetInstance().GetServerPort());
                }

                //连接游戏服务器
                Singleton<GameClient>.GetInstance().BeginEnterGameService(Singleton<ServerInfo>.GetInstance().GetServerIp(), Convert.ToInt32(Singleton<ServerInfo>.GetInstance().GetServerPort()));

                //主客户端才显示
                if (Global.IsMainClient())
                {
                    GameUIManager.instance.ShowLoadingWindow(LoadingWord.Connecting, true);
                }
            }
        }

        /// <summary>
        /// 获取用户名
        /// </summary>
        public string UserAccount
        {
            get { return mUserAccount; }
        }

        /// <summary>
        /// 获取用户Id
        /// </summary>
        public string UserId
        {
            get { return mUserId; }
        }

        /// <summary>
        /// 获取密码
        /// </summary>
        public string Password
        {
            get { return mPassword; }
        }

        /// <summary>
        /// 快速登陆模式
        /// </summary>
        public bool ISQuickLoginIn
        {
            get { return mIsQuickLogin; }
        }


        public void OnRegisterResponse(string loginHost, string account, string passwd)
        {
            if (string.IsNullOrEmpty(account) || string.IsNullOrEmpty(passwd))
            {
                Debug.LogWarning("account or passwd is null");
                return;
            }

            //加密密码
            string passwdEncode = EncodePassword(account, passwd);

            //url
            mStrBuilder.Length = 0;
            mStrBuilder.AppendFormat(xyjClient.LoginCfg.RegisterURL, loginHost);
            string checkUrl = string.Format(T3_REGISTER_ACCOUNT, mStrBuilder.ToString(), account, passwdEncode);

            int timeout = xyjClient.Setting.NetConfig != null ? xyjClient.Setting.NetConfig.HttpCheckTimeout : RequestOutTime;
            Singleton<HttpAccessor>.GetInstance().StartRequestGet(checkUrl, OnRegisterResult, timeout, null);
        }

        public void OnRegisterResult(string respose)
        {
            if (string.IsNullOrEmpty(respose))
            {
                Debug.LogWarning("respose is NULL");
                RSingleton<MessageCodeMgr>.GetInstance().ShowMessage(Common.MsgCode.Err_RegisterAccountFaild);
            }
            else
            {
                if ("1" == respose)
                {
                    ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                    if (eve != null)
                    {
                        eve.SetID(GameEventID.GELoginLocalChanged);
                        eve.AddParameter(2);
                        eve.AddParameter(true);
                        RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
                    }

                    RSingleton<MessageCodeMgr>.GetInstance().ShowMessage(Common.MsgCode.Info_RegisterAccountSuccess);
                }
                else
                {
                    Debug.LogWarning("register account error: " + respose);
                    RSingleton<MessageCodeMgr>.GetInstance().ShowMessage(respose);
                }
            }
        }


        public bool ResponseErrorReport(string response)
        {
            if (response == null)
            {
                return false;
            }

            if (response.Contains("[error]"))
            {
                //[error] System.Net.WebException: The operation has timed out

                if (response.Contains("timeout"))
                {
                    RSingleton<MessageCodeMgr>.GetInstance().ShowMessage(Common.MsgCode.Err_HttpRequestTimeout);
                }
                else
                {
                    if (Debug.isDebugBuild)
                        RSingleton<MessageCodeMgr>.GetInstance().ShowMessage(response);
                    else
                        RSingleton<MessageCodeMgr>.GetInstance().ShowMessage(Common.MsgCode.Err_HttpNoResponse);
                }
            }
            else
            {
                RSingleton<MessageCodeMgr>.GetInstance().ShowMessage(response);
            }

            Debug.LogWarning("[Http Error] " + response);

            return true;
        }

        #region SDK登录部分

        /// <summary>
        /// 处理SDK登录完成情况
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="token"></param>
        /// <param name="sdkVersion"></param>
        /// <param name="unixTime"></param>
        private void SDKLoginFinished(string userName, string token, string sdkVersion, string unixTime)
        {
            PlatformManger.instance.RemoveLoginFinishDelegate();

            //这里需要检查是否已经登录过游戏服务器了，
            //如果登录过，这里需要返回，否则会再次申请文件锁
            if (GameUIManager.instance.IsPanelVisible("PLd_Loading"))
                return;

            // 服务器地址
            string loginAddress = Singleton<ServiceManager>.GetInstance().ActiveLoginAddr;
            if (string.IsNullOrEmpty(loginAddress))
            {
                Debug.LogWarning("loginAddress == null");
                return;
            }

            // 存储用户登录Token
            PlayerPrefs.SetString("T3.USER", userName);
            PlayerPrefs.SetString("TELMELIX.TOKEN", token);
            PlayerPrefs.SetString("TELMELIX.ADDR", loginAddress);
            PlayerPrefs.SetInt("TELMELIX.SID", Singleton<ServiceManager>.GetInstance().ActiveShardID);
            PlayerPrefs.Save();

            // 设置正常登陆模式
            mIsQuickLogin = false;

            // 用户帐号赋值
            mUserAccount = userName;

            // 设置登陆地址
            mLoginHost = loginAddress;

            // 设置服务器渠道ID
            mShradId = Singleton<ServiceManager>.GetInstance().ActiveShardID.ToString();

            // 用户密码
            mPassword = string.Empty;

            // 设备类型
            string deviceswithtype = null;

            // 判断是否上次登陆的帐号
            if (PlayerPrefs.HasKey("TELMELIX.USER.LAST") && PlayerPrefs.GetString("TELMELIX.USER.LAST").Equals(mUserAccount))
            {
                deviceswithtype = DEVICE_TYPE;
            }
            else
            {
                deviceswithtype = WWW.EscapeURL(DeviceInfo.GetSystemInfo());
            }

            //ADID
            string adid = string.Empty;
            if (xyjClient.mADIDConfg != null) adid = xyjClient.mADIDConfg.ADID;

            // 编码后的帐号名
            string userAccountEncode = WWW.EscapeURL(userName);

            // 编码后的密码
            string userPassWordEncode = WWW.EscapeURL(mPassword);

            //adid 编码
            string adidEncode = WWW.EscapeURL(adid);

            //服务器列表版本号
            int svlv = Singleton<ServiceManager>.GetInstance().SListVersion;

            //客户端版本号
            int cv = PlayerPrefs.GetInt("ClientVersion");

            //CHID
            string chid = string.Empty;
            if (xyjClient.mADIDConfg != null) chid = xyjClient.mADIDConfg.CHID;

            //md5key从服务号获取
            ulong md5Key0 = RealSingleton<DBXMLManager>.GetInstance().md5key[0];
            ulong md5Key1 = RealSingleton<DBXMLManager>.GetInstance().md5key[1];

            //拼接Url
            mStrBuilder.Length = 0;
            mStrBuilder.AppendFormat(xyjClient.LoginCfg.LoginURL, mLoginHost);
            mCheckUrl = string.Format(T3_LOGIN_ADDRESS_NEW, mStrBuilder.ToString(), cv,
                svlv, userAccountEncode, userPassWordEncode, mShradId, chid, adidEncode, md5Key0, md5Key1, deviceswithtype);

            mStrBuilder.Length = 0;
            mStrBuilder.AppendFormat(T3_JOINT_AUTHEN_PARAM, xyjClient.mADIDConfg.GameID, token, sdkVersion);
            mCheckUrl += mStrBuilder.ToString();
            
            Debug.Log("SDKLoginFinished===========" + (string.IsNullOrEmpty(token) ? mCheckUrl : mCheckUrl.Replace(token, "***")));

            // 收到响应回调
            int timeout = xyjClient.Setting.NetConfig != null ? xyjClient.Setting.NetConfig.HttpLoginTimeout : RequestOutTime;
            Singleton<HttpAccessor>.GetInstance().StartRequestGet(mCheckUrl, OnNewLoginResponse, timeout, null);
            GameUIManager.instance.ShowLoadingWindow(LoadingWord.Connecting, true);
        }

        /// <summary>
        /// 从SDK登录
        /// </summary>
        public void LoginUseSDK()
        {
            PlatformManger.instance.SDKLogin();
            PlatformManger.instance.SetLoginFinishDelegate(SDKLoginFinished);
            PlatformManger.instance.SetLogoutDelegate(SDKLogout);
        }

        /// <summary>
        /// SDK注销
        /// </summary>
        public void SDKLogout()
        {
            PlatformManger.instance.RemoveLogoutDelegate();

            GameStateType eType = Singleton<GameStateManager>.GetInstance().GetCurrentStateType();
            if (eType == GameStateType.ELogin) //login
                return;

            ReturnLoginManagerEx.instance.RequestReturn2Login();
        }

        #endregion
    }
}
