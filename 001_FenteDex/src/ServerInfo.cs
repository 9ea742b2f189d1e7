/*
 * A singleton that holds the login cookie, the server host and port parsed from one login string,
 * and an Apache address with a timeout. SetCookieAndFs shows a message and returns false on any
 * malformed part, and the getters return whatever was last stored.
 */
using System;
using ZenraLix;
using FenteDex;
using Common;

public class ServerInfo : Singleton<ServerInfo>
{
    //服务器地址&服务器端口
    private string smServerIp = string.Empty;
    private string smServerPort = string.Empty;

    //Apache地址&超时时间
    public string mApacheIP = string.Empty;
	/// <summary>
	/// The timeout stays 30 until SetApacheIpAndTimeout replaces it.
	/// </summary>
	private int mTimeout = 30;

    public LoginCookie smLoginCookie;

    public ServerInfo()
    {

    }
    //得到Cookie和FS地址
    public bool SetCookieAndFs(string fsInfo)
    {
        // For example, "abc#srv:9000" gives cookie "abc", host "srv" and port "9000"; anything
        // after a second '#' is ignored.
        string[] split = fsInfo.Split('#');
        int sp_count = split.Length;
        // With no '#', the whole input string is shown as the message.
        if (sp_count < 2)
        {
            RSingleton<MessageCodeMgr>.GetInstance().ShowMessage(fsInfo);
            return false;
        }
        if (string.IsNullOrEmpty(split[0]) || string.IsNullOrEmpty(split[1]))
        {
            RSingleton<MessageCodeMgr>.GetInstance().ShowMessage(MsgCode.Err_FsAddrNullOrCookieNull);
            return false;
        }
        string cookieInfo = split[0];
        string FSAddressMapping = split[1];
        if (FSAddressMapping == null || FSAddressMapping == "")
        {
            RSingleton<MessageCodeMgr>.GetInstance().ShowMessage(MsgCode.Err_FSAddressMapping);
            return false;
        }
        // The cookie is stored before the address is checked, so a bad address still leaves this
        // new cookie in place.
        smLoginCookie = new LoginCookie(cookieInfo);

        string[] address = FSAddressMapping.Split(':');

        // The address needs exactly one ':'; one with more colons is rejected.
        if (address.Length != 2)
        {
            UnityEngine.Debug.LogError("Get FS info error,sum is " + address.Length);
            RSingleton<MessageCodeMgr>.GetInstance().ShowMessage(MsgCode.Err_FSAddressMapping);
            return false;
        }

        if (string.IsNullOrEmpty(address[0]) || string.IsNullOrEmpty(address[1]))
        {
            UnityEngine.Debug.LogError("serverIp is null or serverPort is null");
            RSingleton<MessageCodeMgr>.GetInstance().ShowMessage(MsgCode.Err_FSAddressMapping);
            return false;
        }

        smServerIp = address[0];
        smServerPort = address[1];

        // Message setup runs only after both address parts are stored.
        Singleton<GameClient>.GetInstance().InitMsg(ScriptsLoader.mMsgString);

        return true;
    }
    public string GetServerIp()
    {
        return smServerIp;
    }
    public string GetServerPort()
    {
        return smServerPort;
    }

    public void SetApacheIpAndTimeout(string apacheIp, int timeout)
    {
        // On an empty address, the address and the timeout both keep their earlier values.
        if (string.IsNullOrEmpty(apacheIp))
        {
            UnityEngine.Debug.LogWarning("apacheIp is NULL");
            return;
        }
        mApacheIP = apacheIp;
		mTimeout = timeout;
    }
    public string GetApacheIp()
    {
        return mApacheIP;
    }

    public int GetTimeout()
    {
        return mTimeout;
    }
}
