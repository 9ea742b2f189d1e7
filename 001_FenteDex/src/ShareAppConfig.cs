/// <summary>
/// Static app keys, app id and share platform list for social sharing.
/// </summary>
class ShareAppConfig
{
	public static string mUMAppKey="YOUR_UMENG_APP_KEY";
	public static string mWXAppId="YOUR_WECHAT_APP_ID";
	public static string mWXAppKey="YOUR_WECHAT_APP_KEY";
	public static string mSharePlatform = "UMShareToWechatSession, UMShareToWechatTimeline";
}
