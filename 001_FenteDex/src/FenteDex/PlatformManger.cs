/*
 * Bridge to the platform's account and payment SDK. SDKLogin opens the SDK's sign-in (its own screen takes over from
 * the loading window) with the scene object "PlatformMessage" as the SDK's message object: PlatformMessage turns the
 * SDK's callbacks into do* messages, which the receiver here hands on - the login ("name|token|sdk version|unix time")
 * to OnSDKLoginFinish, an ended session to OnSDKLogout - and so to the delegates set here. Buy passes the order on.
 */
using UnityEngine;

namespace FenteDex
{
    public class PlatformManger
    {
        public delegate void LoginFinishDelegate(string userName, string token, string sdkVersion, string unixTime);
        public delegate void LogoutDelegate();

        private static PlatformManger mInstance = null;

        private LoginFinishDelegate mLoginFinish = null;
        private LogoutDelegate mLogout = null;

        public static PlatformManger instance
        {
            get
            {
                if (mInstance == null)
                    mInstance = new PlatformManger();
                return mInstance;
            }
        }

        public const string MessageObjectName = "PlatformMessage";

        public void SDKLogin()
        {
            GameUIManager.instance.ShowLoadingWindow(Common.LoadingWord.Connecting, false);
            if (GameObject.Find(MessageObjectName) == null)
            {
                GameObject go = new GameObject(MessageObjectName);
                go.AddComponent<PlatformMessage>();
                go.AddComponent<MessageReceiver>();
                Object.DontDestroyOnLoad(go);
            }
            PlatformState state = new PlatformState();
            state.SetMessageObjName(MessageObjectName);
            state.SDKLogin();
        }

        /// <summary>
        /// Takes the do* messages PlatformMessage broadcasts on its object.
        /// </summary>
        private class MessageReceiver : MonoBehaviour
        {
            void doLoginNotification(string param)
            {
                string[] parts = (param ?? string.Empty).Split('|');
                if (parts.Length < 4 || parts[0].Length == 0)
                {
                    Debug.LogWarning("PlatformManger: login answer without a user: " + param);
                    return;
                }
                instance.OnSDKLoginFinish(parts[0], parts[1], parts[2], parts[3]);
            }

            void doSessionInvalidNotification(string param)
            {
                instance.OnSDKLogout();
            }
        }

        public void Buy(string productId, string productName, string orderId, string extra)
        {
            new PlatformState().SDKBuy(productId, string.Empty, orderId, productId, extra, productName, string.Empty, string.Empty);
        }

        public void SetLoginFinishDelegate(LoginFinishDelegate handler)
        {
            mLoginFinish = handler;
        }

        public void RemoveLoginFinishDelegate()
        {
            mLoginFinish = null;
        }

        public void SetLogoutDelegate(LogoutDelegate handler)
        {
            mLogout = handler;
        }

        public void RemoveLogoutDelegate()
        {
            mLogout = null;
        }

        // SDK callbacks
        public void OnSDKLoginFinish(string userName, string token, string sdkVersion, string unixTime)
        {
            if (mLoginFinish != null)
                mLoginFinish(userName, token, sdkVersion, unixTime);
        }

        public void OnSDKLogout()
        {
            if (mLogout != null)
                mLogout();
        }
    }
}
