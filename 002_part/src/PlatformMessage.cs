/*
 * Receives string callbacks that native code delivers by method name and rebroadcasts each one,
 * under a do-prefixed name, to this GameObject and all its children, so game scripts can react to
 * SDK init, login, payment, session and leave events. Each handler logs the raw parameter first,
 * and DontRequireReceiver means no listener is needed.
 */
using UnityEngine;

public class PlatformMessage : MonoBehaviour
{
	void Start()
	{}
	
	void Update()
	{}
	
	#region define OnEvent
	//Platform OnEvent
	void onSdkInitFinish(string param)
	{
		Debug.Log("receive message log: " + param);
		// The init callback is forwarded as doVersionUpdateFinish, so listeners for SDK start-up
		// must use that name.
		BroadcastMessage("doVersionUpdateFinish", param, SendMessageOptions.DontRequireReceiver);
	}
	
	//Platform OnEvent
	void searchPayResultInfoDidFinish(string param)
	{
		Debug.Log("receive message log: " + param);
		BroadcastMessage("doSearchPayResultInfoDidFinish", param, SendMessageOptions.DontRequireReceiver);
	}
	
	//Platform OnEvent
	void kNdCPSessionInvalidNotification(string param)
	{
		Debug.Log("receive message log: " + param);
		BroadcastMessage("doSessionInvalidNotification", param, SendMessageOptions.DontRequireReceiver);
	}
	
	//Platform OnEvent
	void onLeavePlatform(string param)
	{
		Debug.Log("receive message log: " + param);
		BroadcastMessage("doLeavePlatformNotification", param, SendMessageOptions.DontRequireReceiver);
	}
	
	//Platform OnEvent
	void onPayFinish(string param)
	{
		Debug.Log("receive message log: " + param);
		BroadcastMessage("doBuyResultNotification", param, SendMessageOptions.DontRequireReceiver);
	}

	//Platform OnEvent
	void onLoginFinish(string param)
	{
		Debug.Log("receive message log: " + param);
		BroadcastMessage("doLoginNotification", param, SendMessageOptions.DontRequireReceiver);
	}

	//Platform OnEvent
	void kNdCPAsynPaySMSSentNotification(string param)
	{
		Debug.Log("receive message log: " + param);
		BroadcastMessage("doAsynPaySMSSentNotification", param, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// These two callbacks are accepted but neither logged nor forwarded.
	/// </summary>
	void onInitFinish(string msg)
	{}

	void onCannelForceUpdate(string msg)
	{}
	#endregion
}
