/*
 * String keys for localized messages: login and network errors and warnings, account registration
 * checks and password change checks. Each value is the same text as its field name, except
 * Err_FSAddressMapping, whose value is "Err_FSAddressMappingNull", so the phrase data must use the
 * value and not the field name. When a key is passed to MessageCodeMgr.ShowMessage, it is looked
 * up in the current language's phrases; a key with no entry shows a "Msg Code Not Find" line
 * through the SCRSYS channel instead. The Err_, Wrn_ and Inf_ or Info_ prefixes carry no behavior
 * in code; where a message appears comes from its phrase text. The fields are public static but
 * not readonly, so any assignment at run time changes the key that every later lookup uses.
 */
namespace Common
{
    /////////////////////////////////////////////
    // 公共的请在这里添加常量信息
    /////////////////////////////////////////////
    public class MsgCode
    {
        //资源读取错误
        public static string Err_InvalidAssetPath = "Err_InvalidAssetPath";
        //错误帐号
        public static string Err_InvalidAccount = "Err_InvalidAccount";
        //密码为空
        public static string Err_NullPassword = "Err_NullPassword";
        //网络异常
        public static string Err_NetworkClosed = "Err_NetworkClosed";


        //用gprs运行可能慢，建议连接好wifi后运行游戏
        public static string Wrn_RunWithGprs = "Wrn_RunWithGprs";
        //网络不稳定，请稍后尝试登录
        public static string Wrn_SlowNetwork = "Wrn_SlowNetwork";
        //服务器忙，进入等待
        public static string Inf_ServiceBusy = "Inf_ServiceBusy";
        //连接请求过于频繁，请稍后再尝试
        public static string Wrn_RequestFrequently = "Wrn_RequestFrequently";
        //"服务器维护中，请耐心等待维护完毕继续游戏"
        public static string Info_ServiceInMaintaining = "Info_ServiceInMaintaining";
        



        //连接游戏服务器失败
        public static string Err_ConnectGameServer = "Err_ConnectGameServer";
        //登入游戏失败
        public static string Err_LoginFailed = "Err_LoginFailed";

	    //http请求超时
	    public static string Err_HttpRequestTimeout = "Err_HttpRequestTimeout";
	    //http请求无响应
	    public static string Err_HttpNoResponse = "Err_HttpNoResponse";
        //读取配置表失败
        public static string Err_DomainConfig = "Err_DomainConfig";

        //获取服务器列表失败
        public static string Err_FetchShardList = "Err_FetchShardList";

        //FS服务器址异常
        public static string Err_InvalidFsAddress = "Err_InvalidFsAddress";
        //登入服地址号为空或COOKIE为空,请退出重登登入服
        public static string Err_FsAddrNullOrCookieNull = "Err_FsAddrNullOrCookieNull";
        //地址数据映射失败
        public static string Err_FSAddressMapping = "Err_FSAddressMappingNull";

        //-------------------------
	    //注册错误
        //-------------------------
	    //账号为空
	    public static string Err_AccountEmpty = "Err_AccountEmpty";
	    //账号过长
	    public static string Err_AccountTooLong = "Err_AccountTooLong";
	    //账号过短
	    public static string Err_AccountTooShort = "Err_AccountTooShort";
	    //账号不符合格式要求
	    public static string Err_AccountInvalid = "Err_AccountInvalid";
	    //账号第一位不能为数字
	    public static string Err_AccountFirst = "Err_AccountFirst";
	    //密码过长
	    public static string Err_PasswordTooLong = "Err_PasswordTooLong";
	    //密码过短
	    public static string Err_PasswordTooShort = "Err_PasswordTooShort";
	    //密码格式错误
	    public static string Err_PasswordInvalid = "Err_PasswordInvalid";
	    //"账号创建失败"
	    public static string Err_RegisterAccountFaild = "Err_RegisterAccountFaild";
	    //账号创建成功
	    public static string Info_RegisterAccountSuccess = "Info_RegisterAccountSuccess";
        //两次密码输入不一致
        public static string Err_PasswdNotMatch = "Err_PasswdNotMatch";
	
        //-------------------------
	    //修改密码错误
        //-------------------------
        //账号不存在
        public static string Err_OldAccountNotExist = "Err_OldAccountNotExist";
        //帐密一致
        public static string Err_AccountEqualPasswd = "Err_AccountEqualPasswd";

        /// <summary>
        /// Matched exactly as written, so the phrase data must carry this key with the same
        /// spelling and case.
        /// </summary>
        public static string Info_ProtocalUpdraded = "Info_ProtocalUpdraded";
    };
}
