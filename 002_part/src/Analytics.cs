/*
 * Sends analytics events to a native iOS library through statically linked entry points, and
 * exposes raw share-setup calls. Nothing happens until Record is set true. Init then picks an app
 * key, starts the session and applies the crash-report and log flags. Every event and setting
 * wrapper repeats the same gate, so its native call is made only on an iPhone player. The share
 * externs are public and are called directly, outside that gate.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public sealed class Analytics
{        
   #region define extern func
	// analysis
	[DllImport("__Internal", EntryPoint="startWithAppkey_sis")]
    private static extern void startWithAppkey_sis(string key, int reportPolicy, string channel);
	[DllImport("__Internal", EntryPoint="setAppVersion")]
	private static extern void setAppVersion(string ver);
	[DllImport("__Internal", EntryPoint="setLogEnable")]
	private static extern void setLogEnable(bool log);
	[DllImport("__Internal", EntryPoint="setCrashReport")]
	private static extern void setCrashReport(bool report);


	// event
	[DllImport("__Internal", EntryPoint="onEvent")]
	private static extern void onEvent(string eventId);
	[DllImport("__Internal", EntryPoint="onEvent_ss")]
	private static extern void onEvent_ss(string eventId, string label);
	[DllImport("__Internal", EntryPoint="onEvent_si")]
	private static extern void onEvent_si(string eventId, int acc);
	[DllImport("__Internal", EntryPoint="onEvent_ssi")]
	private static extern void onEvent_ssi(string eventId, string label, int acc);

	[DllImport("__Internal", EntryPoint="onEvent_d_si")]
	private static extern void onEvent_d_si(string eventId, int duration);
	[DllImport("__Internal", EntryPoint="onEvent_d_ssi")]
	private static extern void onEvent_d_ssi(string eventId, string label, int duration);

	[DllImport("__Internal", EntryPoint="beginEvent")]
	private static extern void beginEvent(string eventId);
	[DllImport("__Internal", EntryPoint="endEvent")]
	private static extern void endEvent(string eventId);

	[DllImport("__Internal", EntryPoint="beginEvent_ss")]
	private static extern void beginEvent_ss(string eventId, string lable);

	[DllImport("__Internal", EntryPoint="endEvent_ss")]
	private static extern void endEvent_ss(string eventId, string label);

	[DllImport("__Internal", EntryPoint="isJailbroken")]
	private static extern bool isJailbroken();

	[DllImport("__Internal", EntryPoint="checkUpdate")]
	private static extern void checkUpdate();

	// share
	[DllImport("__Internal", EntryPoint = "openLog")]
	public static extern void openLog(bool log);

	/// <summary>
	/// Unlike the wrapped analytics calls, these share entry points have no Record or platform
	/// check, so callers must keep them to builds where the __Internal symbols are linked.
	/// </summary>
	[DllImport("__Internal", EntryPoint = "setSupportedInterfaceOrientations")]
	public static extern void setSupportedInterfaceOrientations(bool all);
	[DllImport("__Internal", EntryPoint = "setAppKey")]
	public static extern void setAppKey(string key);

	[DllImport("__Internal", EntryPoint = "setWXAppId")]
	public static extern void setWXAppId(string appid, string url);
	[DllImport("__Internal", EntryPoint = "wxMessageType")]
	public static extern void wxMessageType(string url);

	[DllImport("__Internal", EntryPoint = "setQQAppId")]
	public static extern void setQQAppId(string appid, string url);
	[DllImport("__Internal", EntryPoint = "setSupportQzoneSSO")]
	public static extern void setSupportQzoneSSO(bool open);
	[DllImport("__Internal", EntryPoint = "setSupportSinzSSO")]
	public static extern void setSupportSinzSSO(bool open);
	[DllImport("__Internal", EntryPoint = "setSupportTencentSSO")]
	public static extern void setSupportTencentSSO(bool open);
	[DllImport("__Internal", EntryPoint = "setFollowWeiboUids")]
	public static extern void setFollowWeiboUids(string sinaUid, string tencUid);

	[DllImport("__Internal", EntryPoint = "setShareText")]
	// shareToSnsNames = "Weibo,Wechat,WechatMoments,Qzone,Renren";
	public static extern void setShareText(string shareTitle, string shareText, string shareImg, string shareToSnsNames);
	#endregion

   /// <summary>
   /// Members carry explicit values with gaps, so an int cast of a member yields exactly that
   /// number rather than its position.
   /// </summary>
   public enum AnaliticsReportPolicy
   {
      REALTIME = 0, 		
      BATCH = 1, 		
      SENDDAILY = 4, 	
      SENDWIFIONLY = 5, 	
      SEND_INTERVAL = 6, 
      SEND_ON_EXIT = 7, 	
   }
   
   // config 
   private static bool DebugLog = true;
   private static bool CrashReport = true;
   
   /// <summary>
   /// Master switch, false by default. While it stays false, Init and every wrapper return at once,
   /// so it must be set before Init for anything to reach native code.
   /// </summary>
   public static bool Record = false;
   public static void Init () {
	  if (!Record)
         return;

      if (Application.platform != RuntimePlatform.IPhonePlayer &&
		  Application.platform != RuntimePlatform.Android){
         return;
      }

		Debug.Log ("### ios analytics begin...");

		Channel = "AppStore";

		// The app key is chosen by whether the device name contains the text iphone in any letter
		// case; any name without it takes the second key.
		if(SystemInfo.deviceName.ToLowerInvariant().Contains("iphone"))
		{
			AppKey = "YOUR_IPHONE_APP_KEY";
		}else{
			AppKey = "YOUR_IPAD_APP_KEY";
		}
		// The session starts first with AppKey, ReportPolicy and Channel. ReportPolicy is never
		// assigned in this class, so it goes out as 0, the REALTIME value. The crash and log
		// settings follow through the guarded wrappers, which call native code only on iPhone.
		if (Application.platform == RuntimePlatform.IPhonePlayer)
			startWithAppkey_sis(AppKey, ReportPolicy, Channel);
		SetCrashReport(CrashReport);
		SetLogEnabled(DebugLog);

   }
   
	/// <summary>
	/// AppKey and Channel are set only by Init and stay null until it runs with Record true.
	/// </summary>
	private static string AppKey;
	private static string Channel;
	private static int ReportPolicy;
   
	public static void Dispose()
	{
	}
   
   public static void OnResume() {
      if (!Record)
         return;

      if (Application.platform != RuntimePlatform.IPhonePlayer &&
		  Application.platform != RuntimePlatform.Android)
         return;
   }
   
   public static void OnPause() {
      if (!Record)
         return;
      
      if (Application.platform != RuntimePlatform.IPhonePlayer &&
		  Application.platform != RuntimePlatform.Android)
         return;
   }
   
   /// <summary>
   /// Each wrapper below follows the same gate: Record must be true, then non-mobile platforms
   /// return, then Android returns, so the native call happens only on IPhonePlayer.
   /// </summary>
   public static void OnEvent(string tag) {
      if (!Record)
         return;
      
      if (Application.platform != RuntimePlatform.IPhonePlayer &&
		  Application.platform != RuntimePlatform.Android)
         return;
	  if(Application.platform == RuntimePlatform.Android) return;

	  if (Application.platform == RuntimePlatform.IPhonePlayer)
         onEvent(tag);
   }
   
   /// <summary>
   /// With a label the call goes to the onEvent_ss entry point; the caller's argument count chooses
   /// which overload runs.
   /// </summary>
   public static void OnEvent(string tag, string label) {
      if (!Record)
         return;
      
      if (Application.platform != RuntimePlatform.IPhonePlayer &&
		  Application.platform != RuntimePlatform.Android)
         return;
      
      if(Application.platform == RuntimePlatform.Android) return;
      if (Application.platform == RuntimePlatform.IPhonePlayer)
         onEvent_ss(tag, label);
   }
   
   /// <summary>
   /// Adds an int acc, sent through onEvent_ssi; for example OnEvent("buy", "gem", 3) reaches
   /// onEvent_ssi("buy", "gem", 3) on iPhone and nothing elsewhere.
   /// </summary>
   public static void OnEvent(string tag, string label, int acc) {
      if (!Record)
         return;
      
      if (Application.platform != RuntimePlatform.IPhonePlayer &&
		  Application.platform != RuntimePlatform.Android)
         return;
      
      if(Application.platform == RuntimePlatform.Android) return;
      if (Application.platform == RuntimePlatform.IPhonePlayer)
         onEvent_ssi(tag, label, acc);
   }
   
   public static void SetContinueSessionMillis(long milliseconds) {
      if (!Record)
         return;
      
      
      if (Application.platform != RuntimePlatform.IPhonePlayer &&
		  Application.platform != RuntimePlatform.Android)
         return;
      
      if(Application.platform == RuntimePlatform.Android) return;
      
   }
   
   /// <summary>
   /// Init calls this with CrashReport, but it can also be called later; it forwards the flag to
   /// setCrashReport only on iPhone.
   /// </summary>
   public static void SetCrashReport(bool crashReport) {
      if (!Record)
         return;
      
      
      if (Application.platform != RuntimePlatform.IPhonePlayer &&
		  Application.platform != RuntimePlatform.Android)
         return;
      
      if(Application.platform == RuntimePlatform.Android) return;
      if (Application.platform == RuntimePlatform.IPhonePlayer)
         setCrashReport(crashReport);
   }
   
   public static void SetReportPolicy (int policy) {

      if (!Record)
         return;
      
      
      if (Application.platform != RuntimePlatform.IPhonePlayer &&
		  Application.platform != RuntimePlatform.Android)
         return;
      
      if(Application.platform == RuntimePlatform.Android) return;
      
   }
   
   /// <summary>
   /// Same gate as the others; Init calls it with DebugLog after the session starts.
   /// </summary>
   public static void SetLogEnabled  (bool enabled) {
      if (!Record)
         return;
      
      if (Application.platform != RuntimePlatform.IPhonePlayer &&
		  Application.platform != RuntimePlatform.Android)
         return;
      
      if(Application.platform == RuntimePlatform.Android) return;
      if (Application.platform == RuntimePlatform.IPhonePlayer)
         setLogEnable(enabled);
   }
   
   public static void SetEnableLocation(bool reportLocation) {
      if (!Record)
         return;
      
      if (Application.platform != RuntimePlatform.IPhonePlayer &&
		  Application.platform != RuntimePlatform.Android)
         return;
   }
   	
	public static void _AnalyticsTrack(string key, string channel, int debugLog, int crashReport) {

	}
}
