/*
 * Bridge to the platform's account and payment SDK. The login and logout results come back through
 * the delegates set here (the SDK calls OnSDKLoginFinish / OnSDKLogout). This build carries no
 * platform SDK, so SDKLogin and Buy only log the request.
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

        public void SDKLogin()
        {
            Debug.LogWarning("PlatformManger.SDKLogin: no platform SDK");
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
