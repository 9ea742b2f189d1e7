/*
 * Builds request URLs for two support services from the logged-in player's account, role, game and
 * server data. WantT3GM gathers its values itself, signs them with a Unix-seconds timestamp and
 * opens the URL in the in-game web view, unless that view is already showing. InitInfo must run
 * before CreateQueryUrl and CreateListUrl, which reuse its player ID and MD5 hashes along with the
 * question type and text set through the setters. All builders share one StringBuilder, clearing
 * it on each call and returning a new string from it.
 */
using System.Security.Cryptography;
using UnityEngine;
using System;
using System.Text;
using FenteDex;

public class T3GMManager : FenteDex.Singleton<T3GMManager>
{
    /// <summary>
    /// t3GM
    /// </summary>
    private string playId;
    private int gameServerId;
    private int type;
    /// <summary>
    /// xyjGM
    /// </summary>
    private int questionTypeId;
    /// <summary>
    /// gameRole, gameId, playerAccount and gameServer are shared by both flows. gameServer holds a
    /// server name after WantT3GM but a gateway ID after InitInfo, whichever ran last.
    /// </summary>
    private string questionType;
    private int typeOptionId;
    private string typeOption;
    private long playerId;
    private string playerAccount;
    private string gameRole;
    private string gameId;
    private string gameServer;
    private string questionText;
    private string accountMD5String;
    private string playerIdMD5String;
    private string MD5String;
    private string Md5Key = "GM_SIGN_KEY_PLACEHOLDER";
    private StringBuilder m_strBuilder = new StringBuilder(1024);
    
    private static string T3GMUrl = @"{0}?playerId={1}&playerAccount={2}&gameRole={3}&gameServer={4}&gameServerId={5}&gameId={6}&time={7}&sign={8}&type={9}";
    private static string GMQueryUrl = @"{0}/insertQuestionFromClient.php?questionTypeId={1}&questionType={2}&typeOptionId={3}&typeOption={4}&playerId={5}&playerAccount={6}&gameRole={7}&gameId={8}&gameServer={9}&questionText={10}&MD5String={11}";
    private static string GMListUrl = @"{0}/listQueryGameQuestions.php?playerId={1}&gameRole={2}&gameId={3}&gameServer={4}&MD5String={5}";
    
    /// <summary>
    /// 获取Unix时间戳
    /// </summary>
    private string GetUnixTimeStamp()
    {
        // Subtracts the Unix epoch expressed in .NET ticks and divides by 10,000,000 ticks per
        // second; the integer division drops any partial second.
        string spanTime = ((DateTime.Now.ToUniversalTime().Ticks - 621355968000000000) / 10000000).ToString();
        return spanTime;
    }
    
    /// <summary>
    /// 计算验签
    /// </summary>
    private string ComputeSign(string account, string time)
    {
        // The signature is ClientCommon.MakeMD5 over account, key and timestamp joined in that
        // order, so the receiver must join them the same way with the time string sent in the URL.
        string key = account + Md5Key + time;
        return ClientCommon.MakeMD5(key);
    }

    /// <summary>
    /// 组成字符串向GM传递数据
    /// </summary>
    /// <returns>The request URL.</returns>
    public string CreatRequestUrl()
    {
        // The one time value goes into both the time parameter and the signature, so the two
        // always agree. Text values are URL-escaped, while the gateway ID and type go in as
        // numbers. A fallback base is used when Setting.GMUrl is empty.
        string time = GetUnixTimeStamp();
        m_strBuilder.Length = 0;
        m_strBuilder.AppendFormat(T3GMUrl,
            string.IsNullOrEmpty(xyjClient.Setting.GMUrl) ? "http://192.168.41.89/mobile/service/receive.php" : xyjClient.Setting.GMUrl,
            WWW.EscapeURL(playId), 
            WWW.EscapeURL(playerAccount),
            WWW.EscapeURL(gameRole), 
            WWW.EscapeURL(gameServer), 
            gameServerId, 
            WWW.EscapeURL(gameId), 
            time,
            ComputeSign(playerAccount,time),
            type);
        return m_strBuilder.ToString();
    }

    /// <summary>
    /// 开启GMWeb浏览器
    /// </summary>
    private void SendHttpRequire()
    {
        string url = FenteDex.Singleton<T3GMManager>.GetInstance().CreatRequestUrl();
        FenteDex.Singleton<WebViewManager>.GetInstance().LoadURL(url);
    }

    public void WantT3GM()
    {
        if (mIsGMViewVisable())
        {
            return;
        }

        string serverName = string.Empty;
        int index = FenteDex.Singleton<FenteDex.ServiceManager>.GetInstance().ActiveServerID;
        playId = FenteDex.Singleton<FenteDex.LoginManager>.GetInstance().UserId;
        playerAccount = FenteDex.Singleton<FenteDex.LoginManager>.GetInstance().UserAccount;
        gameRole = FenteDex.UserEntity.UserName;
        gameServerId = FenteDex.Singleton<FenteDex.ServiceManager>.GetInstance().ActiveGatewayID;
        serverName = FenteDex.Singleton<FenteDex.ServiceManager>.GetInstance().GetServerNameByID(index);
        // An empty or null server name is replaced by BadServerName before it reaches the URL.
        gameServer = string.IsNullOrEmpty(serverName) ? "BadServerName" : serverName;
        gameId = xyjClient.mADIDConfg.GameID;
        type = 0;//刷新GM需求
        SendHttpRequire();

    }

    public bool mIsGMViewVisable()
    {
        return FenteDex.Singleton<WebViewManager>.GetInstance().IsViewShowing();
    }

    /// <summary>
    /// 养成GM
    /// </summary>

    public void InitInfo()
    {
        questionTypeId = 1;     //默认为1（错误反馈）
        typeOptionId = 2;       //默认为2（界面显示）
        typeOption = "typeOption";  //默认为typeOption
        // Convert.ToInt64 throws if UserId is not a decimal integer string, and the fields after
        // it are then left unset.
        playerId = System.Convert.ToInt64(FenteDex.Singleton<FenteDex.LoginManager>.GetInstance().UserId);
        playerAccount = FenteDex.Singleton<FenteDex.LoginManager>.GetInstance().UserAccount;
        gameRole = FenteDex.UserEntity.UserName;
        gameId = xyjClient.mADIDConfg.GameID;
        gameServer = FenteDex.Singleton<FenteDex.ServiceManager>.GetInstance().ActiveGatewayID.ToString();

        // Both hashes are computed once here; CreateQueryUrl sends the account hash and
        // CreateListUrl the player-ID hash.
        accountMD5String = ComputeMD5(playerAccount);
        playerIdMD5String = ComputeMD5(playerId.ToString());
    }

    public string ComputeMD5(string str)
    {
        MD5 md5 = new MD5CryptoServiceProvider(); 
        // Returns the 16-byte MD5 of the UTF-8 bytes as 32 lowercase hex digits, two per byte via
        // the x2 format.
        byte[] result = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(str));
        System.Text.StringBuilder sb = new System.Text.StringBuilder(256);
        for (int i = 0; i < result.Length; i++)
        {
            sb.Append(result[i].ToString("x2"));
        }

        return sb.ToString();
    }    

    public string CreateQueryUrl()
    {
        // questionType and questionText come from setQuestionType and setQuestionText and must be
        // set before this call. playerId is a long and goes in unescaped.
        MD5String = accountMD5String;
        m_strBuilder.Length = 0;
        m_strBuilder.AppendFormat(GMQueryUrl,
            string.IsNullOrEmpty(xyjClient.Setting.GMUrl) ? "http://192.168.41.82/mobile/service" : xyjClient.Setting.GMUrl,
            questionTypeId,
            WWW.EscapeURL(questionType),
            typeOptionId,
            WWW.EscapeURL(typeOption),
            playerId,
            WWW.EscapeURL(playerAccount),
            WWW.EscapeURL(gameRole),
            WWW.EscapeURL(gameId),
            WWW.EscapeURL(gameServer),
            WWW.EscapeURL(questionText),
            WWW.EscapeURL(MD5String));

        return m_strBuilder.ToString();
    }

    public string CreateListUrl()
    {
        // Switches MD5String to the player-ID hash, so the field keeps whichever hash the last
        // builder used.
        MD5String = playerIdMD5String;
        m_strBuilder.Length = 0;
        m_strBuilder.AppendFormat(GMListUrl,
            string.IsNullOrEmpty(xyjClient.Setting.GMUrl) ? "http://192.168.41.82/mobile/service" : xyjClient.Setting.GMUrl,
            playerId,
            WWW.EscapeURL(gameRole),
            WWW.EscapeURL(gameId),
            WWW.EscapeURL(gameServer),
            WWW.EscapeURL(MD5String));
        return m_strBuilder.ToString();
    
    }

    public void setQuestionType(string str)
    { 
        questionType = str;
    }

    public void setQuestionText(string str)
    {
        questionText = str;
    }
}
