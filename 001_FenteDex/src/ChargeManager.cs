/*
 * Starts a payment flow for the player. Go2Charge checks the platform charge config and shows a
 * not-open message if paying is switched off. It then does one of three things: opens the charge
 * window, loads a web payment page built from StyChargeUrl, or calls the platform purchase with
 * the default value. BuyCharge passes a chosen amount straight to the platform purchase and logs
 * it.
 */
using FenteDex;
using Common;
using GalsaTix;
using UnityEngine;
public class ChargeManager : Singleton<ChargeManager>
{
    /// <summary>
    /// Placeholders are filled in order: the payment base address, the game id, the active gateway
    /// id and the URL-escaped user account.
    /// </summary>
    private string StyChargeUrl = "{0}/charging.do?method=chargingTotal&gameid={1}&gatewayId={2}&pName={3}";
    #region MenberFunction

    public ChargeManager() { }
    ~ChargeManager() { }

    public void Init() 
    {
    }

    public void Clear()
    {
    }

    public void Go2Charge()
    {
        // Without a platform or charge config there is no payment path, so the call returns
        // without showing any message.
        if (xyjClient.mPlatFormCfg == null)
        {
            return;
        }

        if (xyjClient.mPlatFormCfg.mChargeCfg == null)
        {
            return;
        }

        if (!xyjClient.mPlatFormCfg.mChargeCfg.OpenPay)
        {
            RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("SERVICE_NOT_OPEN");
            return;
        }

        if (null == xyjClient.mPlatFormCfg || null == xyjClient.mPlatFormCfg.mChargeCfg)
        {
            return;
        }

        if (xyjClient.mPlatFormCfg.mChargeCfg.UseUI)
        {
           ShowChargeUI();
        }
        else
        {
                // Users with this flag pay through a web view; everyone else goes through the
                // platform purchase with the configured default value.
                if (xyjClient.mADIDConfg.LKUser)
                {
                    // An empty PayUrl setting falls back to a fixed base address.
                    string url = string.Format(StyChargeUrl,
                                    string.IsNullOrEmpty(xyjClient.Setting.PayUrl) ? "http://mpay.payment.example" : xyjClient.Setting.PayUrl,
                                    xyjClient.mADIDConfg.GameID,
                                    ServiceManager.GetInstance().ActiveGatewayID,
                                    WWW.EscapeURL(LoginManager.GetInstance().UserAccount));
                    WebViewManager.GetInstance().LoadURL(url);
                }
                else
                {
                    PlatformManger.instance.Buy(xyjClient.mPlatFormCfg.mChargeCfg.DefaultVal, string.Empty, string.Empty, string.Empty);
                }
        }
    }

    public void ShowChargeUI()
    {
        GameUIManager.instance.ShowWindow("PCZ_ChongZhi", true);
    }

    public void CloseChargeUI()
    {
        GameUIManager.instance.ShowWindow("PCZ_ChongZhi", false);
    }

    public void BuyCharge(string blueDiamond)
    {
        PlatformManger.instance.Buy(blueDiamond, string.Empty, string.Empty, string.Empty);

        ClientCommon.Log("charge : " + blueDiamond);
    }
    #endregion
}
