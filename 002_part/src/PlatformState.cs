/*
 * Wraps a native account and payment kit in instance methods that pass their arguments unchanged
 * to statically linked iOS entry points. The class keeps no state of its own, so any instance
 * behaves the same.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class PlatformState
{
    #region define extern func
	[DllImport("__Internal", EntryPoint="setMessageObjName")]
	private static extern void setMessageObjName(string objName);
	
	[DllImport("__Internal", EntryPoint="lksdkInit")]
	private static extern void lksdkInit(string appid, string appkey, string serverid, string cpid, string gameid);
	
	[DllImport("__Internal", EntryPoint="lksdkLogin")]
	private static extern void lksdkLogin();
	
	[DllImport("__Internal", EntryPoint="lksdkUserCenter")]
	private static extern void lksdkUserCenter();
	
	[DllImport("__Internal", EntryPoint="lksdkPayment")]
	private static extern void lksdkPayment(string productid, string serverid, string orderId, string amount, 
		      string customInfo, string payDescription, string unuse2, string unuse3);
	
	[DllImport("__Internal", EntryPoint="lksdkLogout")]
	private static extern void lksdkLogout();
	#endregion
	
    public PlatformState()
    {
    }
    
    #region define lksdk interface
	// LKSdk Interface
	public void SetMessageObjName(string objName)
	{
		// Only the name string crosses to native code; nothing here checks that such a GameObject
		// exists.
		setMessageObjName(objName);
	}
	
	public void SDKInit(string appid, string appkey, string serverid, string cpid, string gameid)
	{
		lksdkInit(appid, appkey, serverid, cpid, gameid);
	}
	
	public void SDKLogin()
	{
		lksdkLogin();
	}
	
	public void SDKLogout()
	{
		lksdkLogout();
	}
	
	public void SDKUserCenter()
	{
		lksdkUserCenter();
	}

	public void SDKCheckUpdate()
	{}
	
	public void SDKUserFeedBack()
	{}
	
	public void SDKEnterBBS()
	{}
	
    /// <summary>
    /// Arguments map by position, so roleId and zoneId arrive in the native parameters named unuse2
    /// and unuse3. The amount and the ids travel as strings, so any number formatting must happen
    /// before this call.
    /// </summary>
    public void SDKBuy(string productid, string serverid, string orderId, string amount, 
		      string customInfo, string payDescription, string roleId, string zoneId)
	{
		lksdkPayment(productid, serverid, orderId, amount, customInfo, payDescription, roleId, zoneId);
	}
	#endregion
}
