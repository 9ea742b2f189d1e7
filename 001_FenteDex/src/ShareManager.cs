/*
 * Prepares sharing through a static `Analytics` wrapper. `InitSDK` sets up logging, the app key, a
 * `setWXAppId` call carrying a download link, and orientation support. `ShareText` passes a title,
 * a text ending in the download link, an image and the target platform. Title, description and
 * link all come from `xyjClient.mPlatFormCfg.mShareCfg`, and each getter returns an empty string
 * when that config or its share section is null. The description is a format string whose `{0}`
 * slot gets the player's invite code from `InviteManager`.
 */
using UnityEngine;
using FenteDex;
using System.Text;
using Common;

/*分享平台管理*/
class ShareManager : Singleton<ShareManager>
{
    /// <summary>
    /// Fallback link used by `GetDownLoadUrl` only when the share section exists but its `Url` is
    /// null or empty. It is not used when the config itself is missing.
    /// </summary>
    const string mUrl = "http://dl.example/dl.php?uid=lk";
    /*获取实例*/
    public ShareManager()
	{
	}
	/*析构*/
	~ShareManager()
	{
    
	}

    /*初始化*/
    public void Init()
    {
        
    }

    /*清空*/
    public void Clear()
    {
        
    }

    /*初始化sdk*/
    public void InitSDK()
    {
        /*打开日志*/
        if (Debug.isDebugBuild)
        {
            // Debug builds turn SDK logging on; release builds explicitly turn it off.
            Analytics.openLog(true);
        }
        else
        {
            Analytics.openLog(false);
        }
        /*设置AppKey*/
        Analytics.setAppKey(ShareAppConfig.mUMAppKey);
        // The cid parameter is joined with "&" and no separator check. When the share config is
        // missing, `GetDownLoadUrl` returns empty and `downUrl` is just "&cid=wx".
        string downUrl = string.Format("{0}&cid=wx", GetDownLoadUrl());
        Analytics.setWXAppId(ShareAppConfig.mWXAppId, downUrl);
        Analytics.setSupportedInterfaceOrientations(true);
    }

    /*分享文本*/
    public void ShareText(string shareImg)
    {
        /*请求会断开连接，因此先设置一个长点的ping值*/
        var netMgr = Singleton<GameClient>.GetInstance().GetNetManager();
        // As the note above says, the share request drops the connection, so the net manager's
        // ping allowance is raised before the SDK is called.
        netMgr.SetAdditionalPing(300000);

        byte[] mybyte = Encoding.UTF8.GetBytes(GetShareTitle());
        // Description and link are joined with no separator. For example, description "Join " and
        // link "X?a=1" give "Join X?a=1&cid=wx".
        string shareTxt = string.Format("{0}{1}&cid=wx", GetShareText(), GetDownLoadUrl());
        byte[] mybytef = Encoding.UTF8.GetBytes(shareTxt);
        // The UTF-8 encode and decode gives back the same text. `shareImg` and
        // `ShareAppConfig.mSharePlatform` are passed on unchanged.
        Analytics.setShareText(Encoding.UTF8.GetString(mybyte), Encoding.UTF8.GetString(mybytef), shareImg, ShareAppConfig.mSharePlatform);
    }
    /*获取分享的文本*/
    string GetShareText()
    {
        if (xyjClient.mPlatFormCfg == null || xyjClient.mPlatFormCfg.mShareCfg == null)
            return string.Empty;
        // `string.Format` throws if `Desc` is null or uses placeholders beyond `{0}`.
        string desc = string.Format(xyjClient.mPlatFormCfg.mShareCfg.Desc, Singleton<InviteManager>.GetInstance().InviteCode);
        return desc;
    }
    string GetShareTitle()
    {
        if (xyjClient.mPlatFormCfg == null || xyjClient.mPlatFormCfg.mShareCfg == null)
            return string.Empty;
        return xyjClient.mPlatFormCfg.mShareCfg.Title;
    }
    /*获取描述*/
    public string GetDesc()
    {
        if (xyjClient.mPlatFormCfg == null || xyjClient.mPlatFormCfg.mShareCfg == null)
            return string.Empty;
        string desc = string.Format(xyjClient.mPlatFormCfg.mShareCfg.Desc, Singleton<InviteManager>.GetInstance().InviteCode);
        // Title and formatted description are joined by one newline. For example, title "A" and
        // description "B" give "A\nB".
        string titleText = string.Format("{0}\n{1}", xyjClient.mPlatFormCfg.mShareCfg.Title, desc);
        return titleText;
    }
    /*获取下载链接*/
    public string GetDownLoadUrl()
    {
        if (xyjClient.mPlatFormCfg == null || xyjClient.mPlatFormCfg.mShareCfg == null)
            return string.Empty;
        if (string.IsNullOrEmpty(xyjClient.mPlatFormCfg.mShareCfg.Url))
            return mUrl;
        return xyjClient.mPlatFormCfg.mShareCfg.Url;
    }
}
