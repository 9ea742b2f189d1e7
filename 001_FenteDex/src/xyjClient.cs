/*
 * Holds the client's shared settings and runs the game systems each frame, alongside enums for
 * views, rankings, movement directions, red icons and counts. Static fields hold the active
 * settings objects; each Load method parses XML text into one of them, and most keep the previous
 * object when parsing yields null. OnInit prepares the host object, then OnUpdate and OnLateUpdate
 * run the systems once per client slot, pointing Global.g_index at each slot and back to the main
 * one afterwards. The device limit is checked once and cached, and version record names are built
 * lazily from mADIDConfg.ADID.
 */
using UnityEngine;
using Common;
using System;
using FenteDex;
using Assets.Scripts.Logic.Utility;

public enum PolishViewType
{
    Vitalize,
    Enchant,
    Evalute,
    Disintegrate,
    Combine,
    Legacy,
    Gem,
    UnKnown,
}

/// <summary>
/// LBD_MaxNum follows the four rank kinds, so its value 4 counts them; LBD_All sits past it at 5.
/// </summary>
internal enum TRankType
{
    LBD_Level = 0,
    LBD_CombatPower,
    LBD_PvpScore,
    LBD_TreasureLQ,
    LBD_MaxNum,
    LBD_All,
}

public enum ExUIRichMoveDir
{
    ExUIRichMove_Down,
    ExUIRichMove_Up,
    ExUIRichMoveLeft,
    ExUIRichMoveRight
}

/// <summary>
/// ActivityViewCount is last, so its value 4 equals the number of views above it.
/// </summary>
public enum ActivityViewType
{
    Activity,  
    Treasure,   
    TeamPve,   
    Challenge, 

    ActivityViewCount,
}

public enum RedIconType
{
    THINGS,
    SKILL,
    QUEST,
    FRIEND,
    GROUP,
    UNKOWN,
}

public enum CountType
{
    First,
    Second,
    Third,
    Fourth,
    Fifth,
    Unknow,
}

public class xyjClient
{
    // Values of GameSetting.Platform
    public static class GamePlatform
    {
        public const int Mobile = 0;
        public const int PC = 1;
        public const int Win = 2;
    }

    public GameObject gameObject;        

    /// <summary>
    /// OnInit resets this to false; UpdateState checks it to decide whether to clear config data
    /// before updating.
    /// </summary>
    public static bool mGameEnable = false;
    public static LoginConfig LoginCfg = new LoginConfig();
    public static GameSetting Setting = new GameSetting();
    public static StaticConfigSetting mStaticConfigSetting = new StaticConfigSetting();
	public static ResVersion mResVersion = new ResVersion();
    public static LoginSceneSetting mLoginSceneSetting = new LoginSceneSetting();
    public static ADIDConfg mADIDConfg = new ADIDConfg();
    public static PlatFormCfg mPlatFormCfg = new PlatFormCfg();   //平台相关配置
    public static int MaxDownloadCount = 2;
    public static GMCommands Commands = new GMCommands();
    /// <summary>
    /// Cached result of DeviceInfo.checkDeviceLimit, where 0 means not yet checked, so a check that
    /// returns 0 is repeated on every call.
    /// </summary>
    private static int mDeviceCheck = 0;
    public static string mLkGameID = "255";
    public static bool mUpdateEnd = false;       
    

    /// <summary>
    /// Each construction replaces the instance GetInstance returns, so the latest object wins, and
    /// GetInstance gives null before any is built.
    /// </summary>
    public xyjClient()
    {
        smGameManager = this;
    }
    private static xyjClient smGameManager;
    public static xyjClient GetInstance()
    {
        return smGameManager;
    }

    private PowerSaveMode mPowerSaveMode;

	protected static string mClientVersionName = string.Empty;
	protected static string mResVersionName = string.Empty;

    public PowerSaveMode PowerSaveSystem
    {
        get { return mPowerSaveMode; }
        set { mPowerSaveMode = value; }
    }

    public void OnInit()
    {
        mGameEnable = false;
        ShowLogInEditor.OnStart();
        // gameObject must be assigned before OnInit so the host object survives scene loads.
        UnityEngine.Object.DontDestroyOnLoad(gameObject);
        RealSingleton<ScreenEffectManager>.GetInstance().OnInit();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    public void OnUpdate(float deltaTime)
    {
        for (int i = 0; i < Global.g_clientCount; i++)
        {
            // With g_clientCount of 2, every system below runs twice per frame, once with g_index
            // 0 and once with 1.
            Global.g_index = i;

            Singleton<GameStateManager>.GetInstance().OnUpdate(deltaTime);
            Singleton<PathManager>.GetInstance().Update();
            Singleton<AritificialIntelligent>.GetInstance().Update();
            Singleton<SpawnDataManager>.GetInstance().UpdateSpawnData(Singleton<GameClient>.GetInstance().MapID);
            Singleton<PowerSaveModeManager>.GetInstance().OnUpdate();
        }
        // Restores the main slot so code running after the loop sees the main client's index.
        Global.g_index = Global.g_mainIndex;
    }

    public void OnFixedUpdate(float deltaTime)
    {

        
    }

    public void OnLateUpdate(float deltaTime)
    {
        for (int i = 0; i < Global.g_clientCount; i++)
        {
            Global.g_index = i;
            Singleton<GameStateManager>.GetInstance().OnLateUpdate(deltaTime);
        }
        Global.g_index = Global.g_mainIndex;
    }
  

    public void ExitGame()
    {       
        Singleton<GameStateManager>.GetInstance().ExitGame(false);
    }   

    public static void LoadClientConfig(string xmlText)
    {
        GameSetting setting = GenericXmlSerializer.ReadFromXmlString<GameSetting>(xmlText);
        if (setting != null)
        {
            Setting = setting;
        }

        // Unload timing falls back to 0 and 0 both when parsing fails and when UnLoadUI is
        // missing.
        if (setting != null && setting.UnLoadUI != null)
        {
            GameUIManager.instance.SetUnloadUIInfo(setting.UnLoadUI.AutoRepeatrate, setting.UnLoadUI.OverTime);
        }
        else
            GameUIManager.instance.SetUnloadUIInfo(0.0f, 0.0f);
    }
    public static void LoadLoginConfig(string xmlText)
    {
        LoginConfig setting = GenericXmlSerializer.ReadFromXmlString<LoginConfig>(xmlText);
        if (setting != null)
        {
            LoginCfg = setting;
        }
    }

    public static void LoadStaticConfig(string xmlText)
    {
        StaticConfigSetting setting = GenericXmlSerializer.ReadFromXmlString<StaticConfigSetting>(xmlText);
        if (setting != null)
        {
            mStaticConfigSetting = setting;
        }
    }
    
    public static void LoadResVersionConfig(string xmlText)
    {
        ResVersion setting = GenericXmlSerializer.ReadFromXmlString<ResVersion>(xmlText);
        if (setting != null)
        {
            mResVersion = setting;
        }
		// Development builds log the whole XML text.
		if(Debug.isDebugBuild)
		{
			Debug.Log("load xml file: " + xmlText);
		}
    }

    public static void LoadLoginSceneConfig(string xmlText)
    {
        LoginSceneSetting setting = GenericXmlSerializer.ReadFromXmlString<LoginSceneSetting>(xmlText);
        if (setting != null)
        {
            mLoginSceneSetting = setting;
        }
    }

	public static void LoadSrvListUrlConfig(string xmlText)
	{
		SrvListSetting setting = GenericXmlSerializer.ReadFromXmlString<SrvListSetting>(xmlText);
		if(setting != null)
		{
			// Server list settings go to LoginManager rather than a field of this class.
			Singleton<LoginManager>.GetInstance().DomainSettings = setting;
		}
		if (Debug.isDebugBuild)
		{
			Debug.Log("load xml file: " + xmlText);
		}
	}

    public static void LoadADID(string xmlText)
    {
        ADIDConfg setting = GenericXmlSerializer.ReadFromXmlString<ADIDConfg>(xmlText);
        if (setting != null)
        {
            mADIDConfg = setting;
        }
        if (Debug.isDebugBuild)
        {
            Debug.Log("load xml file: " + xmlText);
        }
    }

    public static void LoadPlatFormCfg(string xmlText)
    {
        // Assigned without the null check the other loaders use, so a null parse result replaces
        // the previous config.
        mPlatFormCfg = GenericXmlSerializer.ReadFromXmlString<PlatFormCfg>(xmlText);        
        if (Debug.isDebugBuild)
        {
            Debug.Log("load xml file: " + xmlText);
        }
    }

    public static void LoadGMCommands(string xmlText)
    {
        // Same direct assignment as LoadPlatFormCfg: a null parse result replaces Commands.
        Commands = GenericXmlSerializer.ReadFromXmlString<GMCommands>(xmlText);        
    }

    public static void RunDeviceCheck()
    {
        int result = GetDeviceLimit();
        // Any non-zero limit shows an error box with the tip text and memory size in megabytes,
        // such as the tip followed by [2048].
        if (result != 0)
        {
            string sTip = GalsaTix.StringManagerParser.instance().GetCClauseStr("DEVICE_OS_ISSUE");
            string sMem = SystemInfo.systemMemorySize.ToString();
            SystemMessageBox.ShowCancel("Error", string.Format("{0}[{1}]", sTip, sMem), "OK", "Main:OnCancleGameStart");
        }
    }

    public static int GetDeviceLimit()
    {
        if (mDeviceCheck == 0)
            mDeviceCheck = DeviceInfo.checkDeviceLimit();

        return mDeviceCheck;
    }
	public static string GetClientVersionName()
	{
		// Built once and cached, e.g. ADID 7 gives ClientVersion_7; a later change to mADIDConfg
		// is not reflected.
		if(string.IsNullOrEmpty(mClientVersionName))
		{
			mClientVersionName = string.Format("ClientVersion_{0}", mADIDConfg.ADID);
		}
		
		return  mClientVersionName;
	}
	
	public static string GetResVersionName()
	{
		// Same caching as the client name, giving ResVersion_7 for ADID 7.
		if(string.IsNullOrEmpty(mResVersionName))
		{
			mResVersionName = string.Format("ResVersion_{0}", mADIDConfg.ADID);
		}
		
		return mResVersionName;
	}
}
