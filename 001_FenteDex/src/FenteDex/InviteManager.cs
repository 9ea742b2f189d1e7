/*
 * Runs the invite-friend activity on the client: it loads the reward list from XML bytes, sends
 * signed HTTP GET requests to an invite server, and reads the JSON replies. Load should run before
 * any request, because it replaces the default timeout and base URL with values from the client
 * settings. Every request rebuilds its URL in one shared StringBuilder. Requests to generate a
 * code and to query invite info both reply through OnInviteCodeRes, which stores the code, expiry
 * and counts and then raises GEInviteCodeChange so the UI can refresh.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FenteDex;
using LitJson;
using UnityEngine;
using Common;
using Assets.Scripts.Logic.Utility;

// 邀请好友活动管理
public class InviteManager : Singleton<InviteManager> {

    // (登录账号, 邀请码类型, 游戏id, 大网关id, 安全码)
    private const string GenCodeUrl = "{0}/generateInviteCode.php?userName={1}&type={2}&gameId={3}&gatewayId={4}&sign={5}";
    // (登录账号, 填写邀请码, 游戏id, 大网关id, 安全码)
    private const string InviteGiftUrl = "{0}/invite.php?userName={1}&inviteCode={2}&gameId={3}&gatewayId={4}&sign={5}";
    // (登录账号, 游戏id, 大网关id, 安全码)
    private const string InviteQueryUrl = "{0}/queryInviteCode.php?userName={1}&gameId={2}&gatewayId={3}&sign={4}";

    /// <summary>
    /// Sent as the type query parameter, and also placed second in the signature string built by
    /// RequestGenCode.
    /// </summary>
    private const int mCodeType = 1;
    /// <summary>
    /// OnInviteCodeRes shows no message to the user when the response code equals this value.
    /// </summary>
    private const int mNoValidCode = 307;

    private int mCurInviteNum = 0;
    private int mTotalInviteNum = 0;
    public List<invite_reward> mGiftLIst = new List<invite_reward>();
    private string mInviteCode = string.Empty;
    private string mExpireTime = string.Empty;
    /// <summary>
    /// Shared by all three request methods, each of which empties it by setting Length to 0 before
    /// formatting its URL.
    /// </summary>
    private StringBuilder mStrBuilder = new StringBuilder(1024);
    /// <summary>
    /// Passed as the timeout to every StartRequestGet call; Load replaces it with
    /// NetConfig.HttpCheckTimeout when NetConfig exists.
    /// </summary>
    private int mRequestOutTime = 10 * 1000;
    /// <summary>
    /// Used as {0} in every URL template; Load replaces it when Setting.InviteUrl is non-empty.
    /// </summary>
    private string mInviteUrl = "http://invite.example/mobile/invite";
    /// <summary>
    /// Cleared after the first successful code response and set back to true by Clear.
    /// </summary>
    private bool mIsFirstEnterGame = true;

    #region public methods
    public string InviteCode
    {
        get
        {
            return mInviteCode;
        }
        set
        {
            mInviteCode = value;
        }
    }

    public string ExpireTime
    {
        get
        {
            return mExpireTime;
        }
        set
        {
            mExpireTime = value;
        }
    }

    public int CurInviteNum
    {
        get
        {
            return mCurInviteNum;
        }
        set
        {
            mCurInviteNum = value;
        }
    }

    public int TotalInviteNum
    {
        get
        {
            return mTotalInviteNum;
        }
    }
    #endregion

    public InviteManager() {

    }

    ~InviteManager() {
    }
    
    public void Init() {
        
    }

    /// <summary>
    /// Resets only the per-account invite state; the gift list, base URL and timeout stay as they
    /// are.
    /// </summary>
    public void Clear() {
        mInviteCode = string.Empty;
        mExpireTime = string.Empty;
        mCurInviteNum = 0;
        mTotalInviteNum = 0;
        mIsFirstEnterGame = true;
    }
    
    /// <summary>
    /// Settings are applied before the null check, so they take effect even when no reward data is
    /// given. If parsing fails, a warning is logged and the previous gift list is kept.
    /// </summary>
    public void Load(byte[] inviteReward) {
        if (xyjClient.Setting.NetConfig != null)
        {
            mRequestOutTime = xyjClient.Setting.NetConfig.HttpCheckTimeout;
        }
        if (!string.IsNullOrEmpty(xyjClient.Setting.InviteUrl))
        {
            mInviteUrl = xyjClient.Setting.InviteUrl;
        }

        if (inviteReward == null)
        {
            return;
        }

        string content = Encoding.UTF8.GetString(inviteReward);
        try
        {
            mGiftLIst = GenericXmlSerializer.ReadFromXmlString<List<invite_reward>>(content);
        }
        catch (Exception e)
        {
            Debug.LogWarning(e.Message);
        }
    }

    public List<invite_reward> GetGiftList()
    {
        return mGiftLIst;
    }

    // 向服务器请求生成邀请码
    public bool RequestGenCode() {
        mStrBuilder.Length = 0;
        string userAccount = LoginManager.GetInstance().UserAccount;
        // The signature joins the raw, unescaped values with no separators, in query-parameter
        // order, and appends the secret key. For example, account "abc", type 1, game "g", gateway
        // 5 and key "K" give "abc1g5K", which is then hashed with MD5. Only the URL parameters are
        // escaped.
        string genKey = string.Format("{0}{1}{2}{3}{4}", userAccount, mCodeType,
                xyjClient.mADIDConfg.GameID, ServiceManager.GetInstance().ActiveGatewayID, xyjClient.Setting.InviteMD5Key);
        string genSignCode = ClientCommon.MakeMD5(genKey);
        mStrBuilder.AppendFormat(GenCodeUrl, mInviteUrl, WWW.EscapeURL(userAccount), mCodeType,
            WWW.EscapeURL(xyjClient.mADIDConfg.GameID), WWW.EscapeURL(ServiceManager.GetInstance().ActiveGatewayID.ToString()), genSignCode);
        // Returning true only means the request was handed off; the server's answer arrives later
        // in OnInviteCodeRes.
        HttpAccessor.GetInstance().StartRequestGet(mStrBuilder.ToString(), OnInviteCodeRes, mRequestOutTime, null);
        return true;
    }
    
    // 向服务器请求好友邀请信息
    public bool RequestInviteInfo()
    {
        mStrBuilder.Length = 0;
        string userAccount = LoginManager.GetInstance().UserAccount;
        // Same signature scheme as RequestGenCode, but without the code type.
        string genKey = string.Format("{0}{1}{2}{3}", userAccount,
                xyjClient.mADIDConfg.GameID, ServiceManager.GetInstance().ActiveGatewayID, xyjClient.Setting.InviteMD5Key);
        string genSignCode = ClientCommon.MakeMD5(genKey);
        mStrBuilder.AppendFormat(InviteQueryUrl, mInviteUrl, WWW.EscapeURL(userAccount), 
            WWW.EscapeURL(xyjClient.mADIDConfg.GameID), WWW.EscapeURL(ServiceManager.GetInstance().ActiveGatewayID.ToString()), genSignCode);
        // Uses the same callback as RequestGenCode, so either reply overwrites the same code,
        // expiry and count fields.
        HttpAccessor.GetInstance().StartRequestGet(mStrBuilder.ToString(), OnInviteCodeRes, mRequestOutTime, null);
        return true;
    }

    // 向服务器请求完填邀请码
    public bool RequestInvitedGift(string giftCode)
    {
        // A code of the wrong length is rejected locally with message "202", and no request is
        // sent.
        if (giftCode.Length != xyjClient.Setting.InviteCodeLen)
        {
            MessageCodeMgr.GetInstance().ShowMessage("202");
            return false;
        }
        mStrBuilder.Length = 0;
        string userAccount = LoginManager.GetInstance().UserAccount;
        string genKey = string.Format("{0}{1}{2}{3}{4}", userAccount, giftCode,
                xyjClient.mADIDConfg.GameID, ServiceManager.GetInstance().ActiveGatewayID, xyjClient.Setting.InviteMD5Key);
        string genSignCode = ClientCommon.MakeMD5(genKey);
        mStrBuilder.AppendFormat(InviteGiftUrl, mInviteUrl, WWW.EscapeURL(userAccount), WWW.EscapeURL(giftCode),
            WWW.EscapeURL(xyjClient.mADIDConfg.GameID), WWW.EscapeURL(ServiceManager.GetInstance().ActiveGatewayID.ToString()), genSignCode);
        HttpAccessor.GetInstance().StartRequestGet(mStrBuilder.ToString(), OnInviteGiftRes, mRequestOutTime, null);
        return true;
    }

    /// <summary>
    /// An empty reply, unparseable JSON or a null result is dropped without telling the user. Code
    /// 0 shows INVITE_GIFT_SUCCESS; any other code is shown using its number as the message key.
    /// </summary>
    private void OnInviteGiftRes(string response)
    {
        if (string.IsNullOrEmpty(response))
        {
            return;
        }
        InviteGiftResult rspData = null;
        try
        {
            rspData = JsonMapper.ToObject<InviteGiftResult>(response);
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
            return;
        }
        if (rspData == null)
        {
            return;
        }
        if (rspData.code == 0)
        {
            MessageCodeMgr.GetInstance().ShowMessage("INVITE_GIFT_SUCCESS");
        }
        else
        {
            MessageCodeMgr.GetInstance().ShowMessage(rspData.code.ToString());
        }
    }

    /// <summary>
    /// An empty reply or unparseable JSON is ignored. On code 0, the code and expiry are stored
    /// first, then the counts are parsed, and only after that is the change event raised.
    /// </summary>
    private void OnInviteCodeRes(string response)
    {
        if (string.IsNullOrEmpty(response))
        {
            return;
        }
        CodeInfoResult rspData = null;
        try
        {
            rspData = JsonMapper.ToObject<CodeInfoResult>(response);
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
            return;
        }
        if (rspData == null)
        {
            return;
        }
        if (rspData.code == 0)
        {
            mInviteCode = rspData.inviteCode;
            mExpireTime = rspData.expireTime;
            try
            {
                // A parse failure returns before the event is raised, and the code and expiry have
                // already been updated. For example, "3" and "" set mCurInviteNum to 3, leave
                // mTotalInviteNum unchanged, and push no event.
                mCurInviteNum = int.Parse(rspData.inviteCodeNumber);
                mTotalInviteNum = int.Parse(rspData.inviteTotalNumber);
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                return;
            }

            // 通知界面更新邀请码和可领取礼包数
            ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            // If CreateEvent returns null, no notification is pushed and the UI is not refreshed.
            if (clientEvent != null)
            {
                clientEvent.SetID(GameEventID.GEInviteCodeChange);
                RealSingleton<ClientEventManager>.Instance.PushEvent(clientEvent);
            }

            if (mIsFirstEnterGame)
            {
                mIsFirstEnterGame = false;
            }
        }
        else if (rspData.code != mNoValidCode)
        {
            // 显示错误码
            MessageCodeMgr.GetInstance().ShowMessage(rspData.code.ToString());
        }
    }

}



// 好友邀请礼包
public class invite_reward {
    public int number;
    public string item;
    public string desc = string.Empty;
    public int count = 1;

}
// 客户端接收验证码数据结构
public class CodeInfoResult {
    /// <summary>
    /// The handlers treat 0 as success; any other value is shown to the user as a message key.
    /// </summary>
    public int code;
    public string errorMsg = string.Empty;
    public string inviteCode = string.Empty;
    public string expireTime = string.Empty;
    /// <summary>
    /// The server sends the counts as strings, and OnInviteCodeRes converts them with int.Parse.
    /// </summary>
    public string inviteCodeNumber = string.Empty;
    public string inviteTotalNumber = string.Empty;
}

// 客户端接收礼包数据结构
public class InviteGiftResult
{
    /// <summary>
    /// 0 makes OnInviteGiftRes show the success message; any other value is used as the message
    /// key.
    /// </summary>
    public int code;
    public string errorMsg = string.Empty;
}

namespace FenteDex
{
    // 兑换验证码返回结构
    public class CGeneratePassportResult
    {
        public string UserName;
        public string Password;
        public int ResultCode;
        public int IsSuccess;
        public string Pad;
    }

    // 登录通讯服返回结构
    public class LoginResponse
    {
        public int ret_code;
        public int ctl_code;
        public List<string> values;
        public List<string> events;
    }
}
