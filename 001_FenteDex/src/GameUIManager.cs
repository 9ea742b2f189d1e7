//输手游UI总管
//主要负责UI的增删（包括资源管理）及显示状体控制
#define DEBUG_LOG
using System.Collections.Generic;
using UnityEngine;
using Common;
using FenteDex;
using System.Text;
using System;

public class GameUIManager : MonoBehaviour
{
    static GameUIManager mInst = null;

    /// <summary>
    /// Found by the name "UI Root" during Init; InstantiateWindow parents every downloaded window
    /// under it.
    /// </summary>
    public GameObject uiRoot;
    public UIRoot uiRootComponent;
    /// <summary>
    /// The child named Camera under uiRoot; InstantiateWindow gives its Camera component to each
    /// UIAnchor of a new window.
    /// </summary>
    public GameObject uiCamera;
    /// <summary>
    /// Camera taken from mUICamera; GetCurrentTouch projects touches through it.
    /// </summary>
    private Camera mCurrentCamera;
    private UICamera mUICamera;
    private List<string> mESCWindowNameList;
    private List<string> mHasESCWindow;
    private List<string> mExcludeWindowList;
    public string asserUrl = string.Empty;
    /// <summary>
    /// Instantiated windows keyed by window name. A name gets here through InstantiateWindow,
    /// SetExistWindow or AddUIWindow, and only RemoveWindow takes it out.
    /// </summary>
    protected Dictionary<string, GameUIPanelBase> mUIStaticWindows = new Dictionary<string, GameUIPanelBase>();
    /// <summary>
    /// Window names that OnAutoUninstallWindow destroys completely once hidden; other hidden
    /// windows only release their resources.
    /// </summary>
    protected List<string> mAutoRemoveWindows = new List<string>();
    /// <summary>
    /// Window names the unload timer never destroys or releases, even while hidden.
    /// </summary>
    protected List<string> mForbidAutoRemoveWindows = new List<string>();
    /// <summary>
    /// Window names whose download first asks UIResourceManager to unload UI resources and collect
    /// garbage, see DownloadWindow.
    /// </summary>
    protected List<string> mTriggerUnLoadResWindows = new List<string>();
    /// <summary>
    /// Maps a window's GameObject name to the panel class name passed to AddComponent. A prefab
    /// whose name is missing here gets no panel script and is not cached.
    /// </summary>
    protected Dictionary<string, string> mUIPanelScripts = new Dictionary<string, string>();
    /// <summary>
    /// Names with a download in flight. DownloadWindow adds a name and InstantiateWindow removes
    /// it, so a second request during loading starts no new download.
    /// </summary>
    private List<string> mUILoading = new List<string>();
    /// <summary>
    /// Names requested visible, in request order, including windows still downloading.
    /// IsPanelVisible reads this list, not the GameObject's active state, and InstantiateWindow
    /// uses it to decide whether a new window stays shown.
    /// </summary>
    private List<string> mShowActionWindow = new List<string>();
    /// <summary>
    /// Extra arguments per window, stored by ShowWindow or AddShowArgs for the panel to read with
    /// GetShowArgs.
    /// </summary>
    private Dictionary<string, List<string>> mUiShowArgs = new Dictionary<string, List<string>>();
    /// <summary>
    /// Seconds between OnAutoUninstallWindow runs once SetUnloadUIInfo starts the timer.
    /// </summary>
    private float mUIAutoRepeatrate = 10f;
    /// <summary>
    /// The member of mExcludeWindowList that was shown last; empty until the first one opens.
    /// </summary>
    private string mCurrentExcludeWindow = string.Empty;
    /// <summary>
    /// Names that RemoveWindow and the unload timer skip; filled by SetExistWindow.
    /// </summary>
    private List<string> mExistedWindow = new List<string>();

    /// <summary>
    /// When true, Init looks up the UI root and fills all the name tables; CreateInstance sets it
    /// before adding the component.
    /// </summary>
    public static bool iStreaming = true;

    public static GameUIManager instance
    {
        get
        {
            return mInst;
        }
    }

    /// <summary>
    /// Builds the manager at most once, reusing a scene object named GUI if there is one.
    /// AddComponent runs Awake at once, so iStreaming is set first for Init to fill the tables, and
    /// InitUICamera looks for /GUI/UI Root/Camera at that moment. DontDestroyOnLoad keeps the
    /// object and its cached windows across scene loads.
    /// </summary>
    public static void CreateInstance()
    {
        if (mInst == null)
        {
            iStreaming = true;

            // 创建全局对象.
            GameObject go = GameObject.Find("GUI");
            if (go == null) go = new GameObject("GUI");
            go.transform.localPosition = new Vector3(0, -1000, 0);
            mInst = go.AddComponent<GameUIManager>();
            UnityEngine.Object.DontDestroyOnLoad(go);
        }
    }

    // MonoBehaviour Functions
    void OnDestroy()
    {
        // Empties every table when the manager's GameObject is destroyed.
        Clear();
    }

    /// <summary>
    /// 全部清掉
    /// </summary>
    public void Clear()
    {
        // Only the tables are emptied; cached panel GameObjects are not destroyed here.
        mUIStaticWindows.Clear();
        mAutoRemoveWindows.Clear();
        mForbidAutoRemoveWindows.Clear();
        mTriggerUnLoadResWindows.Clear();
        mUIPanelScripts.Clear();
        mUILoading.Clear();
        mShowActionWindow.Clear();
        mUiShowArgs.Clear();
        
        // These three lists are created by SetHasESCWindows and SetExcludeWindows during Init, so
        // Clear expects Init to have run with iStreaming true.
        mESCWindowNameList.Clear();
        mHasESCWindow.Clear();

        mExcludeWindowList.Clear();
    }

    /// <summary>
    /// 清楚所有窗口状态，BUG133546
    /// </summary>
    public void ClearUIState()
    {
        if (mUIStaticWindows == null)
        {
            return;
        }
        // Calls OnClear on each cached panel and skips null entries; the cache and the visible
        // list stay as they are.
        foreach (GameUIPanelBase window in mUIStaticWindows.Values)
        {
            if (window != null)
            {
                window.OnClear();
            }
        }
    }

    public void AddShowArgs(string uiName, List<string> args)
    {
        // Replaces any arguments stored earlier for the same window.
        mUiShowArgs[uiName] = args;
    }

    public List<string> GetShowArgs(string uiName)
    {
        // A window with no stored arguments yields null.
        bool containUi = mUiShowArgs.ContainsKey(uiName);

        if (containUi == false)
        {
            return null;
        }

        return mUiShowArgs[uiName];
    }

    public void RemoveShowArgs(string uiName)
    {
        bool containUi = mUiShowArgs.ContainsKey(uiName);
        if (containUi == false)
        {
            return;
        }
        mUiShowArgs.Remove(uiName);
    }
    // 获取窗口对应脚本.
    public string GetPanelScripts(string uiPanelName)
    {
        string panelScript = string.Empty;
        // TryGetValue sets panelScript to null when the name is unknown, so the method returns
        // null, not the empty string it started with.
        mUIPanelScripts.TryGetValue(uiPanelName, out panelScript);
        return panelScript;
    }
    // 添加窗口.
    public void AddUIWindow(string name, GameUIPanelBase panel)
    {
        // Empty names, null panels and names already cached are ignored, so the first registration
        // of a name wins.
        if (string.IsNullOrEmpty(name) || panel == null
            || mUIStaticWindows.ContainsKey(name) == true)
        {
            return;
        }
        mUIStaticWindows[name] = panel;
    }

    // 设置界面卸载接口.
    public void SetUnloadUIInfo(float uiAutoRepeatrate = 0, float uiOverTime = 0)
    {
        // Non-positive values keep the current interval, 10 seconds unless set before.
        if (uiAutoRepeatrate > 0)
        {
            mUIAutoRepeatrate = uiAutoRepeatrate;
        }
        if (uiOverTime > 0)
        {
        }
        // The first run comes one second after this call, then one every mUIAutoRepeatrate
        // seconds.
        InvokeRepeating("OnAutoUninstallWindow", 1.0f, mUIAutoRepeatrate);
    }

    // Awake.
    void Awake()
    {
        // InitUICamera runs before Init; both run inside the AddComponent call in CreateInstance.
        InitUICamera();
        Init();
    }

    // Start.
    void Start()
    {
        // Show, action, open and target-complete events are hooked here, later than the ESC,
        // teleport and chat-menu handlers registered in Awake.
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEShowWindow, OnShowWindow);
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUIAction, OnImpulsePanleAction);
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUIOPEN, OnUIOpen);
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUIOpenTargetComplete, OnUITargetCompleteOpen);
    }

    // 自动卸载窗口.
    void OnAutoUninstallWindow()
    {
        // Names are gathered first and acted on afterwards, because RemoveWindow removes entries
        // from mUIStaticWindows, which cannot change while it is being enumerated.
        List<string> uninstallWinName = new List<string>();
        List<string> unloadResKeys = new List<string>();
        foreach (KeyValuePair<string, GameUIPanelBase> uiWindow in mUIStaticWindows)
        {
            // Skipped in turn: required windows, forbidden names, null panels and windows whose
            // GameObject is active, so only hidden windows are handled.
            if (mExistedWindow.Contains(uiWindow.Key)) continue;
            
            if (mForbidAutoRemoveWindows.Contains(uiWindow.Key))
            {
                continue;
            }
            if (uiWindow.Value == null)
            {
                continue;
            }
            if (uiWindow.Value.gameObject.activeSelf == true)
            {
                continue;
            }
            // This check uses the panel component's name, which is its GameObject name, while the
            // other checks use the dictionary key. Hidden windows outside this list that still
            // hold resources (mResExist) only release them.
            if (mAutoRemoveWindows.Contains(uiWindow.Value.name) == true)
            {
                uninstallWinName.Add(uiWindow.Key);
            }
            else if (uiWindow.Value.mResExist)
            {
                unloadResKeys.Add(uiWindow.Key);
            }
        }

        // 卸载引用资源.
        for (int i = uninstallWinName.Count; i > 0; i--)
        {
            string name = uninstallWinName[i - 1];
            // false keeps UIResourceManager.mNeedUnloadResouce unchanged for timer removals.
            RemoveWindow(name, false);
        }

        for (int i = unloadResKeys.Count; i > 0; --i)
        {
            string name = unloadResKeys[i - 1];
            // The panel stays cached; when ShowWindow later finds mResExist false it requests the
            // window's download again.
            mUIStaticWindows[name].OnResRelease();
        }

        if (uninstallWinName.Count > 0 || unloadResKeys.Count > 0)
        {
            uninstallWinName.Clear();
            unloadResKeys.Clear();
        }
    }

    public void OnMouseUI()
    {
    }

    // 初始化函数.
    public void Init()
    {
        // Registered in Awake, so these three handlers work before Start runs.
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEESCEntity, OnESCCloseWindow);
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GETeleportTrigger, OnTeleportTrigger);
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUIShowMenuPanel, OnShowChatMenu);
        // Routes NGUIExTools dynamic string lookups to the client string manager.
        NGUIExTools.getDynString = GalsaTix.StringManagerClient.instance().getDynString;

        if (iStreaming == true)
        {
            // 获得UI根节点和摄像机.
            uiRoot = GameObject.Find("UI Root");
            // Without a UI Root object, uiRootComponent stays unset.
            if (uiRoot != null)
            {
                uiRootComponent = uiRoot.GetComponent<UIRoot>();
            }
            // Looks up the child named Camera under the UI root.
            uiCamera = ObjectCommon.GetChild(uiRoot, "Camera");

            // 设置窗口对应脚本.
            SetUIScripts();
            // 设置自动卸载窗口集合.
            SetAutoRemoveWindows();
            // 设置禁止卸载窗口集合.
            SetForbidAutoRemoveWindows();
            // Order matters for SetExistWindow, which reads mUIPanelScripts and so must come after
            // SetUIScripts. SetExcludeWindows and SetHasESCWindows create the lists that Clear,
            // HideExclusiveWindow and the ESC handlers use.
            SetTriggerUnLoadResWindows();
            //设置排异窗口
            SetExcludeWindows();
            //设置有ESC关闭处理窗口
            SetHasESCWindows();
            //设置必须要存在的窗口
            SetExistWindow();
        }
    }

    //设置必须存在的窗口
    void SetExistWindow()
    {
        // The loading-scene window is the only required one; listing it also keeps RemoveWindow
        // and the timer away from it.
        this.mExistedWindow.Add("PLS_LoadScene");

        Transform trans = this.transform;
        if (trans == null) return;
        for (int i = 0; i < mExistedWindow.Count; i++)
        {
            string windowName = mExistedWindow[i];
            // The required window is looked for as an existing child of the GUI object rather than
            // downloaded. When found, the mapped class is added and cached; unlike
            // InstantiateWindow, InitGameUIPanelBase is not called here.
            GameObject oj = ObjectCommon.GetChild(this.gameObject, windowName);
            if (oj != null)
            {
                // The indexer throws KeyNotFoundException for a name missing from mUIPanelScripts,
                // so every required window needs an entry there.
                string className = mUIPanelScripts[oj.name];
                GameUIPanelBase panel = oj.AddComponent(className) as GameUIPanelBase;
                mUIStaticWindows[oj.name] = panel;
            }
        }
    }
    // 设置面板脚本映射关系.
    int SetUIScripts()
    {
        // 智慧主界面
        mUIPanelScripts["PDL_DownLoad"] = "UIDownLoadPanel";
        // Each key is a prefab's GameObject name and each value the class name given to
        // AddComponent. Several keys share one class, as UIMoneyPanel, UIHelpPanel, UICompose and
        // UIOverAllRadar do, and a key set twice keeps its last value.
        mUIPanelScripts["MainWindow"] = "UIMainWindowPanel";
        mUIPanelScripts["PDT_Dailytasks"] = "UIDailyPanel";
        mUIPanelScripts["PAw_Award"] = "AwardPanel";
        mUIPanelScripts["PCh_charts"] = "UIRankingPanel";
        mUIPanelScripts["PMC_Medicinal"] = "UIMedicinePanel";
        mUIPanelScripts["PHP_help"] = "UIHelpPanel";
        mUIPanelScripts["PH2_HelpPanel"] = "UIHelpButtonPanel";
        mUIPanelScripts["PMo_Money"] = "UIMoneyPanel";
        mUIPanelScripts["PMe_menu"] = "UIHUDMenuPanel";
        mUIPanelScripts["PCI_CommitInformation"] = "GMSugPanel";
        mUIPanelScripts["PBt_Battle"] = "AutoBattlePanel";

        // 加载场景
        mUIPanelScripts["PLd_Loading"] = "UILoading";

        // 场景相关
        mUIPanelScripts["PSM_SceneMap"] = "UISceneMapPanel";

        // 目标怪物信息
        mUIPanelScripts["PTI_TargetInfo"] = "UIRenderTargetInfo";

        // 创建角色
        mUIPanelScripts["PCP_CharCreate"] = "UIAndroidCreatePlayer";

        // 登录
        mUIPanelScripts["PLo_Login"] = "UILogin";
        mUIPanelScripts["PZo_Zone"] = "UISelectServer";

        // 选角
        mUIPanelScripts["PCP_CharSelect"] = "UIAndroidSelectPlayer";

        // 主菜单
        mUIPanelScripts["PMM_MainMenu"] = "UIMainMenu";

        // 点击头像
        mUIPanelScripts["PPH_PlayerHead"] = "UIPlayerHead";

        // 日志输出
        mUIPanelScripts["DebugLog"] = "ShowLogInterface";

        // 任务栏
        mUIPanelScripts["PQu2_Quest02"] = "QuestInfoPanel";

        // NPC头像
        mUIPanelScripts["PHN_HeadName"] = "UIHeadBarPanel";

        // SetExistWindow reads this entry directly, so it must stay in the table.
        mUIPanelScripts["PLS_LoadScene"] = "UILoadSceneEx"; // loading 过场面板
        mUIPanelScripts["PSB_SkillBar"] = "UISkillBar";

        // 大招技能
        mUIPanelScripts["PUS_UniqueSkill"] = "UniqueSkillPanel";

        // NPC功能选择	
        mUIPanelScripts["PQu3_Quest05"] = "NpcFunctionPanel";

        // NPC对话
        mUIPanelScripts["PQu7_Quest07"] = "NpcTalkPanel";

        // NPC喊话
        mUIPanelScripts["PNT_NpcTalk"] = "NpcShoutPanel";

        // 公告面板
        mUIPanelScripts["PBB_BulletinBoard"] = "MsgPanel";

        // GM公告
        mUIPanelScripts["PGI_GMInformation"] = "AnnounceNoticePanelEx";

        // 玩家喊话	
        mUIPanelScripts["PPM_PlayerMessage"] = "PlayerMsgNoticePanel";

        // 喇叭广播
        mUIPanelScripts["PHo_Horn"] = "HornMsgPanel";

        // 喇叭进入广播
        mUIPanelScripts["PHE_HornEnter"] = "HornMsgEnterPanel";

        // 副本提示	
        mUIPanelScripts["PFP_FBPrompt"] = "DungeonMsgPanel";

        // 通用提示窗口
        mUIPanelScripts["PPR_Prompt"] = "UIPrompt";

        // 设置
        mUIPanelScripts["PAb_About"] = "UIAndroidSystemSetting";

        // 可镶嵌界面
        mUIPanelScripts["PEP_EquipPolish"] = "UIPolishPcEx";
        // 可强化界面
        mUIPanelScripts["PES_EquipStrengthen"] = "VitalizeInvPc";
        // 可附魔界面
        mUIPanelScripts["PEB_EquipBaptize"] = "EnchantInvPC";
        // 可鉴定界面
        mUIPanelScripts["PEA_EquipAppraisal"] = "EvaluateInvPc";
        // 可分解界面
        mUIPanelScripts["PES_EquipSplit"] = "DisintegrateInv";
        // 可铸造界面
        mUIPanelScripts["PEC_EquipCompose"] = "UICompose";
        // 可升星界面
        mUIPanelScripts["PEI_EquipInherit"] = "LegacyInvPc";

        // 购买
        mUIPanelScripts["PBu_Buy"] = "UIBuyPanel";

        // 商城购买	
        mUIPanelScripts["PMB_MallBuy"] = "SuperBuyPanel";

        // 任务记录面板
        mUIPanelScripts["PQI_QuestInformation"] = "ScreenTextPanel";

        // 弹出框
        mUIPanelScripts["PAF_Affirm"] = "AffirmPanel";
        mUIPanelScripts["PMB_MessageBox"] = "MessageBox";

        // 活动
        mUIPanelScripts["PAT_Activity"] = "ActivityExPanel";

        // 引导系统
        mUIPanelScripts["PGu_Guide"] = "GuidePanel";
        mUIPanelScripts["PBo_Box"] = "FocusPanel";
        mUIPanelScripts["PMa_mask"] = "MaskPanel";

        // 队伍
        mUIPanelScripts["PTe_Team"] = "TeamPanel";
        mUIPanelScripts["PME_Menu"] = "TeamMenuPanel";
        mUIPanelScripts["PAT_AgreeTeam"] = "TeamResponsePanel";
        mUIPanelScripts["PTH_TeamHead"] = "TeamHeadPanel";

        // 骑乘坐骑
        mUIPanelScripts["PFl_Fly"] = "UIFlyingPanel";

        // 坐骑
        mUIPanelScripts["PMo_Mount"] = "MountPanel";

        // 魔宠
        mUIPanelScripts["PMW_MagicWeapon"] = "MagicWeaponPanel";
        mUIPanelScripts["PMU_MagicUpgrade"] = "MagicWeaponUpGradePanel";
        mUIPanelScripts["PMS_MagicSelect"] = "MagicWeaponSelectPanel";
        mUIPanelScripts["PPT_PetTips"] = "MagicWeaponToolTip";
        mUIPanelScripts["PBP_BorrowPet"] = "MagicWeaponBorrowPanel";

        // HUD
        mUIPanelScripts["PHD_HUD"] = "HUDPanel";

        // 智能提示
        mUIPanelScripts["PES_EquipSuggestion"] = "UIEquipSuggestionPanel";

        // 复活
        mUIPanelScripts["PRI_Resurrection"] = "UIRespawn";

        // 升级
        mUIPanelScripts["PLU_LevelUP"] = "UILevelUpPanel";

        // 目标达成
        mUIPanelScripts["PTC_TargetComplete"] = "UIGoalsDonePanel";

        //收费复活成功面板
        mUIPanelScripts["PRs_Resuscitate"] = "UIPayRespawnSuccessPanel";

        //角色HUD的经验条
        mUIPanelScripts["PEXP_EXP"] = "UIExpBarPanel";

        //摇杆
        mUIPanelScripts["PRo_Rocker"] = "UIJoyStickPanel";

        mUIPanelScripts["PPH_PetHouse"] = "PetHousePanel";

        //角色的头顶信息栏
        mUIPanelScripts["PHD_HeadInfo"] = "UIHeadInfoPanelEx";

        // 铸造
        mUIPanelScripts["PCo_Compose"] = "UICompose";

        //装备信息
        mUIPanelScripts["PEM_EquipMessage"] = "UIDropInfoPanel";

        // 剧情
        mUIPanelScripts["PSt_Story"] = "StoryPanel";

        //表情面板
        mUIPanelScripts["PEx_Expression"] = "UIExpressionPanel";

        // 低电量模式
        mUIPanelScripts["PLP_LowPower"] = "PowerSaveMode";

        // 剧情对话
        mUIPanelScripts["PGM_GuideMessage"] = "StoryMessagePanel";

        // 时间提示
        mUIPanelScripts["PCl_Clock"] = "UIClock";

        //全屏剧情
        mUIPanelScripts["PSG_StoryGuide"] = "UIStoryGuidePanel";

        // 玩法提示
        mUIPanelScripts["PNF_NewFunction"] = "GuideExPanel";

        // 签到
        mUIPanelScripts["PAM_AwardMessage"] = "SignUpPanel";

        // 任务界面
        mUIPanelScripts["PQU_Quest"] = "UIQuestInfoPanel";

        // 告示系统
        mUIPanelScripts["PAN_Announcement"] = "AnnouncementExPanel";

        //组队相关
        //创建队伍
        mUIPanelScripts["PCG_CreatGroup"] = "GroupCreatePanel";
        //队伍列表
        mUIPanelScripts["PGL_GroupList"] = "GroupListPanel";

        //队伍详情
        mUIPanelScripts["PGR_Group"] = "GroupDetailPanel";

        // [嘉年华] 仙韵广播
        mUIPanelScripts["PXY_XianYun"] = "UIDungenGamble";

        // [嘉年华] 仙韵公告
        mUIPanelScripts["PXN_XianyunNotice"] = "UIGambleInfo";

        // [嘉年华] 关底仙韵翻牌界面
        mUIPanelScripts["PCt_Capture"] = "UIGambleSpoils";

        mUIPanelScripts["PPM_PetMoney"] = "UIMoneyPanel";

        // 灵宠帮助
        mUIPanelScripts["PPH_PetHelp"] = "UIHelpPanel";

        // 激活码	
        mUIPanelScripts["PAC_ActivationCode"] = "UIActivationCodePanel";

        // 邀请规则
        mUIPanelScripts["PIR_InviteRule"] = "UIInviteRulePanel";

        // 智能购买
        mUIPanelScripts["PMl_Mall"] = "SuperTradePanel";

        // 声望商店
        mUIPanelScripts["PHS_HorShop"] = "HornorShopPanel";

        // NPC商店	
        mUIPanelScripts["PNS_NPCShop"] = "UINPCShop";

        // 物品TIP
        mUIPanelScripts["PTi_Tips"] = "UIBagTooltipPanel";
        mUIPanelScripts["PBT_BagTips"] = "UIBagAdaptiveTooltipPanel";
        mUIPanelScripts["PTo_Tooltips"] = "GameUITooltip";

        // 雷达
        mUIPanelScripts["PRa_Radar"] = "UIOverAllRadar";

        // 技能
        mUIPanelScripts["PSi_Skill"] = "UISkillList";

        // 联盟商会	
        mUIPanelScripts["PCn_Consignment"] = "ConsignMentPanel";

        // 数量输入界面.
        mUIPanelScripts["PIN_InputNum"] = "ConsignNBInputPanel";

        // 属性
        mUIPanelScripts["PAT_attribute"] = "UICharacterAttributePanel";

        // 浏览他人信息界面
        mUIPanelScripts["PCI_CharacterInformation"] = "UIOtherCharacterAttributePanel";
        mUIPanelScripts["PEI_ElementInformation"] = "UIOtherCharacterSpecialPropertyPanel";
        mUIPanelScripts["PGe_GemOthers"] = "UIOtherCharacterGemPanel";

        // 属性
        mUIPanelScripts["PEm_Element"] = "UICharacterSpecialPropertyPanel";

        // 装备,背包
        mUIPanelScripts["PEQ_Equip"] = "UIEquipAndBagPanel";

        // 任务
        mUIPanelScripts["PTa_Task"] = "UITaskPanel";

        // 副本结算统计
        mUIPanelScripts["PCC_Calculate"] = "UIDungeonScorePanel";

        // 聊天
        mUIPanelScripts["PCh_Chat"] = "UIHudChatPanel";
        mUIPanelScripts["PC2_Chat"] = "UIChatPanel";

        // 仙尊任务追踪界面
        mUIPanelScripts["PQT_QuestTracking"] = "UIZhuxianTracking";

        // NPC 界面
        mUIPanelScripts["PNP_NPC"] = "UINPCPanel";

        // 基础技能条
        mUIPanelScripts["PSB_SkillBar1"] = "FingerPanel"; 

        // 雷达
        mUIPanelScripts["PPR_PetRadar"] = "UIOverAllRadar";

        // 充值
        mUIPanelScripts["PCZ_ChongZhi"] = "UIChargePanel";

        // 副本统计	
        mUIPanelScripts["PFT_FubenStatistics"] = "DungeonStatPanel";

        // 副本结算界面
        mUIPanelScripts["PPFu_PromptFuben"] = "DungeonEndPromptPanel";

        // 副本奖励
        mUIPanelScripts["PRW_Reward"] = "DungeonRewardPanel";

        // 选择副本
        mUIPanelScripts["PDS_DungeonSelect"] = "DungeonPageSelectPanel";

        // 副本详情
        mUIPanelScripts["PDI_DungeonInformation"] = "DungeonDetailsPanel";

        // 副本结算面板-失败
        mUIPanelScripts["PCF_CalculateFail"] = "DungeonFailedPanel";

        // 扫荡面板
        mUIPanelScripts["PSe_Sweep"] = "UIDungeonRush";

        mUIPanelScripts["PAl_Athletics"] = "UIPvPAskForMatch";
        mUIPanelScripts["PSM_AthleticsMessage"] = "UIPvPWait4Confirm";
        mUIPanelScripts["PAE_AthleticsEnd"] = "UIPvPOLSingleCalc";

        // 背包
        mUIPanelScripts["PEQ_Equip"] = "UIDragBagPanel";
        // The second PEQ_Equip assignment just above replaces the earlier UIEquipAndBagPanel
        // entry, so that window gets UIDragBagPanel.
        mUIPanelScripts["PSl_Sell"] = "UIDragBagSellPanel";
        mUIPanelScripts["PCt_Congratulations"] = "UIDragBagSellSuccessPanel";

        // 注册
        mUIPanelScripts["PRA_RegisteredAccount"] = "UIRegisteredAccount";

        // 邮箱
        mUIPanelScripts["PMa_Mail"] = "UIMailbox";

        mUIPanelScripts["PFR_Frinends"] = "UIFriendPanel";

        // 聊天	
        mUIPanelScripts["PFC_Chat"] = "UIFriendChat";

        // 好友能量
        mUIPanelScripts["PPL_PowerList"] = "UIFriendEnergyPanel";

        // 功能菜单
        mUIPanelScripts["FM_FunctionMenu"] = "UIChatMenu";

        // 道具选择
        mUIPanelScripts["PSl_Select"] = "UIItemSelect";

        // 好友能量
        mUIPanelScripts["PGP_GainPower"] = "UIEnergyObtainPanel";

        mUIPanelScripts["PVP_Vip"] = "UIVipRewardPanel";

        mUIPanelScripts["PGe_GemSelf"] = "UIGemPanel";

        mUIPanelScripts["PCR_CaliculateRecord"] = "DungeonRankPanel";

        // 跨服试炼
        mUIPanelScripts["PBa_branch"] = "UIChangeBranch";

        mUIPanelScripts["PAG_AskGM"] = "UIGMPanel";

        // 助手界面
        mUIPanelScripts["PAs_Assistant"] = "AssistantPanel";

        // Init does not read the returned value.
        return 0;
    }

    // 设置自动卸载窗口集合.
    int SetAutoRemoveWindows()
    {
        // OnAutoUninstallWindow matches these names against the panel's GameObject name; a listed
        // window is destroyed on the first timer run after it becomes hidden.
        mAutoRemoveWindows.Add("PCP_CharCreate");
        mAutoRemoveWindows.Add("PCP_CharSelect");
        mAutoRemoveWindows.Add("PLo_Login");
        mAutoRemoveWindows.Add("PDL_DownLoad");

        mAutoRemoveWindows.Add("PEP_EquipPolish");
        mAutoRemoveWindows.Add("PEC_EquipCompose");
        mAutoRemoveWindows.Add("PES_EquipStrengthen");
        mAutoRemoveWindows.Add("PEB_EquipBaptize");
        mAutoRemoveWindows.Add("PEA_EquipAppraisal");
        mAutoRemoveWindows.Add("PEI_EquipInherit");
        mAutoRemoveWindows.Add("PES_EquipSplit");

        mAutoRemoveWindows.Add("PSl_Select");
        mAutoRemoveWindows.Add("PGe_GemSelf");
        mAutoRemoveWindows.Add("PAT_attribute");
        mAutoRemoveWindows.Add("PEQ_Equip");
        mAutoRemoveWindows.Add("PSi_Skill");
        mAutoRemoveWindows.Add("PEA_EquipAppraisal");

        mAutoRemoveWindows.Add("PAM_AwardMessage");
        mAutoRemoveWindows.Add("PAT_Activity");
        mAutoRemoveWindows.Add("PDT_Dailytasks");
        mAutoRemoveWindows.Add("PAl_Athletics");
        mAutoRemoveWindows.Add("PAE_AthleticsEnd");
        mAutoRemoveWindows.Add("PSM_AthleticsMessage");
        mAutoRemoveWindows.Add("PAN_Announcement");

        mAutoRemoveWindows.Add("PNF_NewFunction");
        mAutoRemoveWindows.Add("PBo_Box");
        mAutoRemoveWindows.Add("PGu_Guide");

        mAutoRemoveWindows.Add("PDS_DungeonSelect");
        mAutoRemoveWindows.Add("PDI_DungeonInformation");
        mAutoRemoveWindows.Add("PFT_FubenStatistics");
        mAutoRemoveWindows.Add("PCC_Calculate");
        mAutoRemoveWindows.Add("PCF_CalculateFail");


        mAutoRemoveWindows.Add("PNS_NPCShop");
        mAutoRemoveWindows.Add("PBu_Buy");

        mAutoRemoveWindows.Add("PNP_NPC");

        mAutoRemoveWindows.Add("PMa_Mail");

        mAutoRemoveWindows.Add("PBP_BorrowPet");
        mAutoRemoveWindows.Add("PMW_MagicWeapon");
        mAutoRemoveWindows.Add("PMS_MagicSelect");
        mAutoRemoveWindows.Add("PPT_PetTips");

        mAutoRemoveWindows.Add("PSB_SkillBar1");

        return 0;
    }

    // 设置禁止卸载窗口集合.
    int SetForbidAutoRemoveWindows()
    {
        // Checked before the auto remove list, so these windows are neither destroyed nor released
        // by the timer.
        mForbidAutoRemoveWindows.Add("PLS_LoadScene");
        mForbidAutoRemoveWindows.Add("PLd_Loading");
        mForbidAutoRemoveWindows.Add("PTi_Tips");
        mForbidAutoRemoveWindows.Add("PBT_BagTips");
        mForbidAutoRemoveWindows.Add("PTo_Tooltips");
        mForbidAutoRemoveWindows.Add("MainWindow");
        mForbidAutoRemoveWindows.Add("PRa_Radar");
        mForbidAutoRemoveWindows.Add("PHD_HeadInfo");
        mForbidAutoRemoveWindows.Add("PHN_HeadName");
        return 0;
    }
    /// <summary>
    /// 设置卸载Texture时也会触发卸载的窗口
    /// </summary>
    void SetTriggerUnLoadResWindows()
    {
        // Opening one of these through DownloadWindow first runs TryUnloadUIResouceAndGC; showing
        // a cached one through the panel overload of ShowWindow does not.
        mTriggerUnLoadResWindows.Add("PPa_Pack");
        mTriggerUnLoadResWindows.Add("PAT_attribute");
        mTriggerUnLoadResWindows.Add("PC2_Chat");
        mTriggerUnLoadResWindows.Add("PCh_charts");
        mTriggerUnLoadResWindows.Add("PMW_MagicWeapon");
        mTriggerUnLoadResWindows.Add("PSi_Skill");
        mTriggerUnLoadResWindows.Add("PTa_Task");
    }


    /// <summary>
    /// 设置有Esc关闭处理的窗口名
    /// </summary>
    int SetHasESCWindows()
    {
        // Both lists start empty; SortActionUIWindowZ puts a name into mESCWindowNameList only
        // when it is in mHasESCWindow.
        mESCWindowNameList = new List<string>();
        mHasESCWindow = new List<string>();
        return 0;
    }


    int SetExcludeWindows()
    {
        // HideExclusiveWindow lets at most one of these windows be shown at a time: opening one
        // hides the one opened before it. Lookups use Contains, so a name listed twice behaves as
        // listed once.
        mExcludeWindowList = new List<string>();
        mExcludeWindowList.Add("PAT_Activity");
        mExcludeWindowList.Add("PAl_Athletics");
        mExcludeWindowList.Add("PDS_DungeonSelect");		
        mExcludeWindowList.Add("PAw_Award");
        mExcludeWindowList.Add("PDT_Dailytasks");
        mExcludeWindowList.Add("PNS_NPCShop");

        mExcludeWindowList.Add("PC2_Chat");
        mExcludeWindowList.Add("PCh_charts");
        mExcludeWindowList.Add("PAT_Activity");

        mExcludeWindowList.Add("PAT_attribute");
        mExcludeWindowList.Add("PCI_CharacterInformation");
        mExcludeWindowList.Add("PEQ_Equip");
        mExcludeWindowList.Add("PSi_Skill");

        mExcludeWindowList.Add("PEP_EquipPolish");
        mExcludeWindowList.Add("PCo_Compose");
          mExcludeWindowList.Add("PMW_MagicWeapon");

        mExcludeWindowList.Add("PAb_About");
        mExcludeWindowList.Add("PFR_Frinends");

        mExcludeWindowList.Add("PNP_NPC");

        mExcludeWindowList.Add("PEQ_Equip");

        mExcludeWindowList.Add("PH2_HelpPanel");

        mExcludeWindowList.Add("PMl_Mall");
        mExcludeWindowList.Add("PHS_HorShop");

        mExcludeWindowList.Add("PSe_Sweep");

        mExcludeWindowList.Add("PCn_Consignment");
        mExcludeWindowList.Add("PTa_Task");
        mExcludeWindowList.Add("PQU_Quest");

        mExcludeWindowList.Add("PGP_GainPower");
        mExcludeWindowList.Add("PVP_Vip");

        mExcludeWindowList.Add("PCG_CreatGroup");
        mExcludeWindowList.Add("PGR_Group");
        mExcludeWindowList.Add("PGL_GroupList");

        return 0;
    }

    // 初始化逻辑主摄像机和UI摄像机.
    void InitUICamera()
    {
        // Both stay null if the camera path is missing, and GetCurrentTouch then returns null.
        mCurrentCamera = null;
        mUICamera = null;

        // 获得uiCamera
        GameObject uiCameraObj = GameObject.Find("/GUI/UI Root/Camera");
        if (null != uiCameraObj)
        {
            mUICamera = uiCameraObj.GetComponent<UICamera>();
        }

        // 重新设置当前摄像机.
        if (mUICamera != null)
        {
            mCurrentCamera = mUICamera.cachedCamera;
        }
    }

    public bool IsPanelVisible(string panelName)
    {
        // Tests membership in mShowActionWindow, so a window still downloading counts as visible.
        for (int i = 0; i < mShowActionWindow.Count; ++i)
        {
            if (mShowActionWindow[i] == panelName)
                return true;
        }
        return false;
    }


    //  切换分辨率的时候重置UI摄像机 
    public void ResetUICamera()
    {
        if (uiCamera == null)
        {
            return; 
        }
        // Removes any AudioListener and AudioSource from the UI camera object; the camera itself
        // stays.
        AudioListener al = uiCamera.GetComponent<AudioListener>();
        if (al != null)
        {
            Destroy(al);
        }
        AudioSource aus = uiCamera.GetComponent<AudioSource>();
        if (aus != null)
        {
            Destroy(aus);
        }
    }

    //获取UI窗口类.
    public GameUIPanelBase GetWindow(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        if (mUIStaticWindows.ContainsKey(name))
        {
            return mUIStaticWindows[name];
        }
        return null;
    }
    public T GetWindow<T>(string name) where T : class
    {
        GameUIPanelBase window = GetWindow(name);
        // Null when the window is not cached or its panel is not a T.
        return window == null ? default(T) : window as T;
    }

    public GameObject GetUINodeByName(string windowName, string nodeFullName)
    {
        // Finds the node by its path under the window's root object.
        GameUIPanelBase window = instance.GetWindow(windowName);
        if (window != null)
        {
            GameObject goNode = ObjectCommon.GetChild(window.gameObject, nodeFullName);
            if (goNode != null) return goNode;
        }
        return null;
    }

    public GameObject GetCurrentTouch()
    {
        if (mCurrentCamera == null || mUICamera == null)
        {
            return null;
        }
        RaycastHit hitInfo = new RaycastHit();
        Vector3 touchPos = UICamera.lastTouchPosition;

        // The last touch position is turned into viewport space; a point outside 0 to 1 on either
        // axis lies outside this camera, so no raycast is made.
        Vector3 screenPos = mCurrentCamera.ScreenToViewportPoint(touchPos);
        if (screenPos.x < 0 || screenPos.x > 1 || screenPos.y < 0 ||
            screenPos.y > 1)
        {
            return null;
        }
        Ray ray = mCurrentCamera.ScreenPointToRay(touchPos);
        // Only layers that the camera renders and UICamera accepts as event receivers can be hit.
        int mask2 = mCurrentCamera.cullingMask & (int)mUICamera.eventReceiverMask;
        // A positive rangeDistance limits the ray; otherwise the whole clip range is used, e.g.
        // near 0.3 and far 1000 give 999.7.
        float dis = mUICamera.rangeDistance > 0f ? mUICamera.rangeDistance :
            (mCurrentCamera.farClipPlane - mCurrentCamera.nearClipPlane);

        if (Physics.Raycast(ray, out hitInfo, dis, mask2))
        {
            return hitInfo.collider.gameObject;
        }
        return null;
    }
    public void HideDefocusGameObject(GameObject hideObj)
    {
        if (hideObj == null)
        {
            return;
        }
        // Acts only while a finger is down; the object is hidden unless the touched collider is
        // the object itself or one of its descendants, since IsChildOf is also true for the same
        // transform.
        if (Input.touchCount > 0)
        {
            GameObject uiTouchObj = GetCurrentTouch();
            if (uiTouchObj == null)
            {
                hideObj.SetActive(false);
            }
            else
            {
                if (!uiTouchObj.transform.IsChildOf(hideObj.transform))
                {
                    hideObj.SetActive(false);
                }
            }
        }
    }
    public void HideAllActivePanel()
    {
        // Copied to an array because ShowWindow with false removes names from mShowActionWindow
        // during the loop.
        string[] shows = mShowActionWindow.ToArray();
        for (int i = 0; i < shows.Length; ++i)
        {
            // These seven windows are left as they are.
            if ("PBB_BulletinBoard" == shows[i]|| 
                "PGI_GMInformation" == shows[i] || 
                "PES_EquipSuggestion" == shows[i] || 
                "PLP_LowPower" == shows[i] || 
                "PCF_CalculateFail" == shows[i] || 
                "PCC_Calculate" == shows[i] || 
                "PLS_LoadScene" == shows[i])
            {
                continue;
            }

            if (IsPanelVisible(shows[i]))
            {
                ShowWindow(shows[i], false);
            }
        }
    }
    public void HideDefocusPanel(string name)
    {
        GameUIPanelBase panel = GetWindow(name);
        if (panel == null)
        {
            return;
        }
        // Same rule as HideDefocusGameObject, but the panel is hidden through ShowWindow, which
        // also takes it off the visible list.
        if (Input.touchCount > 0)
        {
            GameObject uiTouchObj = GetCurrentTouch();
            if (uiTouchObj == null)
            {
                ShowWindow(name, false);
            }
            else
            {
                if (!uiTouchObj.transform.IsChildOf(panel.gameObject.transform))
                {
                    ShowWindow(name, false);
                }
            }
        }
    }

    /// <summary>
    /// Adds a window's download dependency to the loading screen's loadingAsset, but only while a
    /// scene object exists that is not yet marked loaded and only when both arguments are present.
    /// </summary>
    protected void Add2UILoadScene(UILoadSceneEx uiLoadScene, string name, AssetCollectDepEx assetDep)
    {
        //如果已经进场景，UILoadSceneEx上的AssetCollectDepEx就没用了有可能已经被销毁
        if (uiLoadScene == null || assetDep == null || SceneManager.Instance.mScene == null || SceneManager.Instance.mSceneLoaded)
            return;

        // A cached window needs no download, so nothing is added for it.
        if (GetWindow(name) != null)
            return;

        uiLoadScene.loadingAsset.AddAsset(assetDep);
    }

    //显示主界面
    public void ShowMainWindow(bool bShow)
    {
        UILoadSceneEx uiLoadScene = Singleton<GameStateManager>.GetInstance().GetLoadingSceneEx();
        // The HUD set depends on whether UIResourceManager has a MainWindow panel: with it,
        // MainWindow plus head info, head name and radar; without it, nine separate HUD windows.
        if (UIResourceManager.instance.ExistPanel("MainWindow"))
        {
            // ShowWindow runs first as the argument, so its dependency is added only if GetWindow
            // still finds no cached window afterwards.
            Add2UILoadScene(uiLoadScene, "MainWindow", ShowWindow("MainWindow", bShow));
            Add2UILoadScene(uiLoadScene, "PHD_HeadInfo", ShowWindow("PHD_HeadInfo", bShow));
            Add2UILoadScene(uiLoadScene, "PHN_HeadName", ShowWindow("PHN_HeadName", bShow));
            Add2UILoadScene(uiLoadScene, "PRa_Radar", ShowWindow("PRa_Radar", bShow));
        }
        else
        {
            Add2UILoadScene(uiLoadScene, "PRa_Radar", ShowWindow("PRa_Radar", bShow));
            Add2UILoadScene(uiLoadScene, "PPH_PlayerHead", ShowWindow("PPH_PlayerHead", bShow));
            Add2UILoadScene(uiLoadScene, "PSB_SkillBar", ShowWindow("PSB_SkillBar", bShow));
            Add2UILoadScene(uiLoadScene, "PEXP_EXP", ShowWindow("PEXP_EXP", bShow));
            Add2UILoadScene(uiLoadScene, "PHN_HeadName", ShowWindow("PHN_HeadName", bShow));
            Add2UILoadScene(uiLoadScene, "PHD_HeadInfo", ShowWindow("PHD_HeadInfo", bShow));

            Add2UILoadScene(uiLoadScene, "PRo_Rocker", ShowWindow("PRo_Rocker", bShow));
            Add2UILoadScene(uiLoadScene, "PCh_Chat", ShowWindow("PCh_Chat", bShow));
            Add2UILoadScene(uiLoadScene, "PQT_QuestTracking", ShowWindow("PQT_QuestTracking", bShow));
        }
    }

    /// <summary>
    /// 切换场景的时候关闭计算失败面板
    /// </summary>
    public void HideLeaveWindow()
    {
        if (IsPanelVisible("PCF_CalculateFail") == true)
        {
            ShowWindow("PCF_CalculateFail", false);
        }

    }

    /// <summary>
    /// 下载等待窗口
    /// </summary>
    public void PreDownloadWindow1()
    {
        // Loads the prompt and loading windows one per frame through a coroutine.
        StartCoroutine(DoPreDownloadWindow1());
    }

    public System.Collections.IEnumerator DoPreDownloadWindow1()
    {
        // Yielding a plain value waits one frame, so each window load starts on its own frame.
        yield return 1;
        //提示窗
        if (GetWindow("PPR_Prompt") == null)
        {
            // With false, an uncached window is downloaded without being listed as visible, so
            // InstantiateWindow hides it on arrival and it stays cached for later.
            ShowWindow("PPR_Prompt", false);
        }
        yield return 1;
        //加载窗
        if (GetWindow("PLd_Loading") == null)
        {
            ShowWindow("PLd_Loading", false);
        }
    }

    /// <summary>
    /// 游戏资源加载面板
    /// </summary>
    public void PreDownloadWindow2()
    {
        StartCoroutine(DoPreDownloadWindow2());
    }

    public System.Collections.IEnumerator DoPreDownloadWindow2()
    {
        yield return 1;
        //物品tooltip
        if (GetWindow("PTi_Tips") == null)
        {
            // These tooltips are requested visible, so they arrive shown; HidePreDownLoadWindow
            // hides them later.
            ShowWindow("PTi_Tips", true);
        }
        yield return 1;
        //包裹tooltip
        if (GetWindow("PBT_BagTips") == null)
        {
            ShowWindow("PBT_BagTips", true);
        }
        yield return 1;
        //邮件和拍卖行tooltip
        if (GetWindow("PTo_Tooltips") == null)
        {
            ShowWindow("PTo_Tooltips", true);
        }
        yield return 1;
        //装备信息界面
        if (GetWindow("PEM_EquipMessage") == null)
        {
            ShowWindow("PEM_EquipMessage", true);
        }

        yield return 1;
        //公告面板
        if (GetWindow("PBB_BulletinBoard") == null)
        {
            // The bulletin board is requested hidden, so it arrives inactive.
            ShowWindow("PBB_BulletinBoard", false);
        }
    }



    /// <summary>
    /// 预加载
    /// </summary>
    public void PreDownloadWindow3()
    {
        //预加载字体
        UIResourceManager.instance.GetResource<UIFont>("Battle_36", null);
        // Fonts are requested with a null callback; the returned values are not used here.
        UIResourceManager.instance.GetResource<UIFont>("Battle_46", null);
        UIResourceManager.instance.GetResource<UIFont>("ZW_1", null);
        UIResourceManager.instance.GetResource<UIFont>("ZW_2", null);

        //预下载UIIcon
        UIIconBase.InitDefaultIcon();
    }

    /// <summary>
    /// Hides the four windows DoPreDownloadWindow2 loaded as visible; the bulletin board was loaded
    /// hidden.
    /// </summary>
    public void HidePreDownLoadWindow()
    {
        //物品tooltip
        ShowWindow("PTi_Tips", false);
        //包裹tooltip
        ShowWindow("PBT_BagTips", false);
        //邮件和拍卖行tooltip
        ShowWindow("PTo_Tooltips", false);
        //装备信息界面
        ShowWindow("PEM_EquipMessage", false);
    }

    public void RemoveAllWindow()
    {
        // Keys are copied first because RemoveWindow changes mUIStaticWindows.
        List<string> uninstallWinName = new List<string>();
        foreach (KeyValuePair<string, GameUIPanelBase> uiWindow in mUIStaticWindows)
        {
            uninstallWinName.Add(uiWindow.Key);
        }

        // 卸载引用资源.
        for (int i = 0; i < uninstallWinName.Count; i++)
        {
            // With true, each window actually removed adds 15 to
            // UIResourceManager.mNeedUnloadResouce; PLS_LoadScene is skipped by RemoveWindow.
            RemoveWindow(uninstallWinName[i], true);
        }

        uninstallWinName.Clear();
    }
    // 卸载窗口.
    public void RemoveWindow(string name, bool unLoadResource = true)
    {
        // Required windows are never removed.
        if (mExistedWindow.Contains(name))
        {
            return;
        }
        GameUIPanelBase win = GetWindow(name);
        if (win == null)
        {
            return;
        }
        if (mShowActionWindow.Contains(name))
        {
            mShowActionWindow.Remove(name);
        }
        GameObject gWindow = win.gameObject;

        // Order: release downloaded resources, call OnClose if the window is active, let the panel
        // clean up in OnRemove, drop it from the cache, then destroy the component and its
        // GameObject.
        if (win.downloadWindow)
        {
            win.OnResRelease();
        }
        if (win.gameObject.activeSelf)
        {
            win.OnClose();
        }
        win.OnRemove();
        mUIStaticWindows.Remove(name);
        UnityEngine.Object.Destroy(win);
        UnityEngine.Object.Destroy(gWindow);
        // 通知UIResouceManager执行卸载界面资源.
        if (unLoadResource)
        {
            // Adds 15 to the counter UIResourceManager reads for unloading.
            UIResourceManager.mNeedUnloadResouce += 15;
        }
    }
    // 显示窗口.
    [System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
    public AssetCollectDepEx ShowWindow(string name, bool active = true, List<string> args = null)
    {
        // The previous exclusive window is hidden before this one shows, and any args replace
        // stored ones before the panel is shown or loaded, so the panel can read them through
        // GetShowArgs.
        HideExclusiveWindow(name, active);
        if (args != null)
        {
            AddShowArgs(name, args);
        }
        // A local of the delegate type makes the next call bind to the delegate overload rather
        // than to this one.
        AssetCollectDepEx.AssetCollectDepComplete fun = null;
        return ShowWindow(name, active, fun);
    }

    public void CloseWindow(string name)
    {
        // If the window is not cached, only its name leaves the visible list, so a download still
        // in flight arrives hidden.
        GameUIPanelBase panel = GetWindow(name);
        if (panel != null && panel.gameObject != null)
        {
            ShowWindow(panel, false, null);
        }
        else
        {
            if (mShowActionWindow.Contains(name))
            {
                mShowActionWindow.Remove(name);
            }
        }
    }

    public AssetCollectDepEx ShowWindow(string name, bool active, AssetCollectDepEx.AssetCollectDepComplete fun)
    {
        // Cached windows are shown or hidden directly; others go to DownloadWindow, which also
        // takes hide requests for windows not loaded yet.
        GameUIPanelBase panel = GetWindow(name);
        if (panel != null && panel.gameObject != null)
        {
            return ShowWindow(panel, active, fun);
        }
        else
        {
            return DownloadWindow(name, active, fun);
        }
    }

    // 显示窗口.
    private AssetCollectDepEx ShowWindow(GameUIPanelBase panel, bool active, AssetCollectDepEx.AssetCollectDepComplete fun = null)
    {
        AssetCollectDepEx res = null;
        try
        {
            if (panel == null || panel.gameObject == null)
            {
                return null;
            }
            if (active)
            {
                // The visible list is keyed by the GameObject name, which is the cache key for
                // windows made by InstantiateWindow.
                if (!mShowActionWindow.Contains(panel.gameObject.name))
                {
                    mShowActionWindow.Add(panel.gameObject.name);
                }
            }
            else
            {
                if (mShowActionWindow.Contains(panel.gameObject.name))
                {
                    mShowActionWindow.Remove(panel.gameObject.name);
                }
            }
            // 显示.
            if (active)
            {
                // With resources present the window is activated, tweened in, moved to the end of
                // the ordering, and the callback receives null at once. Without them the download
                // is requested again with true as third argument and its dependency is returned.
                if (panel.mResExist)
                {
                    if (!panel.gameObject.activeInHierarchy)
                    {
                        panel.gameObject.SetActive(true);
                    }
                    panel.OnTweenWindowShowEffect();
                    SortActionUIWindowZ(panel.gameObject);
                    if (fun != null)
                    {
                        fun(null);
                    }
                }
                else
                {
                    res = UIResourceManager.instance.DownLoadWindow(panel.name, fun, true);
                }
            }
            else // 隐藏.
            {
                // Hiding only plays the close tween and returns null; the name has already left
                // mShowActionWindow above.
                panel.OnTweenWindowCloseEffect();
                return null;
            }
        }
        catch (Exception e)
        {
            // Exceptions are logged, and the method returns what res held, null if the failure
            // came before the download call.
            Debug.LogError("GameUIManager Exception: " + e.ToString());
        }
        return res;
    }

    // 处理UI事件函数.
    void OnShowWindow(ClientEvent eve)
    {
        string windowName = string.Empty;
        // Parameter 0 is the window name.
        eve.GetParameter<string>(ref windowName, 0);
        GameUIPanelBase panel = GetWindow(windowName);
        if (panel != null && panel.gameObject != null)
        {
            // A cached window is toggled: an active GameObject is hidden, an inactive one shown.
            bool active = !panel.gameObject.activeSelf;
            HideExclusiveWindow(windowName, active);
            ShowWindow(panel, active, null);
        }
        else
        {
            // For an uncached window the visible list decides: a listed name, e.g. one still
            // downloading, is taken off so the window arrives hidden; an unlisted one is opened
            // and downloaded.
            if (mShowActionWindow.Contains(windowName))
            {
                DownloadWindow(windowName, false, null);
            }
            else
            {
                HideExclusiveWindow(windowName, true);
                DownloadWindow(windowName, true, null);
            }
        }
    }
    // 互斥窗口的隐藏处理
    void HideExclusiveWindow(string name, bool active)
    {
        // Only showing a listed exclusive window that is not already current changes anything.
        // Example: with PAT_attribute current and visible, showing PEQ_Equip hides PAT_attribute
        // and makes PEQ_Equip current. Hide calls and unlisted windows leave mCurrentExcludeWindow
        // as it is.
        if (active && mCurrentExcludeWindow != name &&
            mExcludeWindowList.Contains(name))
        {
            // 激活互斥窗口
            if (!string.IsNullOrEmpty(mCurrentExcludeWindow) &&
                IsPanelVisible(mCurrentExcludeWindow))
            {
                ShowWindow(mCurrentExcludeWindow, false);
            }
            mCurrentExcludeWindow = name;
        }
    }

    void OnImpulsePanleAction(ClientEvent eve)
    {
        string uiName = string.Empty;
        eve.GetParameter<string>(ref uiName, 0);

        // Passes the window name from parameter 0 to ImpulsePanelManager.
        FenteDex.Singleton<ImpulsePanelManager>.GetInstance().ImpulsePanelAction(uiName);
    }

    void OnUIOpen(ClientEvent eve)
    {
        string panelName = string.Empty;
        // Parameter 0 is the window name and the rest become show args; e.g. parameters PQU_Quest,
        // 3, 7 open PQU_Quest with args [3, 7].
        int paramCount = eve.GetParametersCout();
        if (paramCount >= 1)
        {
            eve.GetParameter(ref panelName, 0);
        }

        if (paramCount >= 2)
        {
            List<string> param = new List<string>();
            for (int i = 1; i < paramCount; ++i)
            {
                string temp = string.Empty;
                eve.GetParameter(ref temp, i);
                param.Add(temp);
            }
            ShowWindow(panelName, true, param);
        }
        else
        {
            // With a name only, the window opens without args; an empty name does nothing.
            if (panelName != string.Empty)
            {
                ShowWindow(panelName, true);
            }
        }
    }

    void OnUITargetCompleteOpen(ClientEvent eve)
    {
        if (eve.GetParametersCout() >= 2)
        {
            // int.MaxValue marks a missing value; only parameter 1 is read, as a
            // TMissionEventType.
            int type = int.MaxValue;
            eve.GetParameter(ref type, 1);
            if (type != int.MaxValue)
            {
                FenteDex.Singleton<FenteDex.UIGoalsDoneManager>.GetInstance().ShowGoalsDonePanel((TMissionEventType)type);
            }
        }
    }

    // ================================ 私有函数 ================================
    // 获得控件资源加载路径

    private string GetAssetPath(string name)
    {
        // Builds Data/GUI/<name>.asset; e.g. MainWindow gives Data/GUI/MainWindow.asset.
        return (("Data".ToString() + "/".ToString()) + "GUI".ToString() + "/".ToString()) + name.ToString() + ".asset".ToString();
    }

    private AssetCollectDepEx DownloadWindow(string name, bool active, AssetCollectDepEx.AssetCollectDepComplete fun)
    {
        // 设置主界面中的活动界面列表.
        if (mShowActionWindow.Contains(name))
        {
            // The visible list is updated before the loading check, so a show or hide request for
            // a window still loading decides how InstantiateWindow leaves it when it arrives.
            if (!active) mShowActionWindow.Remove(name);
        }
        else
        {
            if (active) mShowActionWindow.Add(name);
        }

        // While a download for this name is in progress the method returns null and starts nothing
        // new.
        if (mUILoading.Contains(name))
        {
            return null;
        }
        mUILoading.Add(name);
        if (mTriggerUnLoadResWindows.Contains(name))
        {
            UIResourceManager.instance.TryUnloadUIResouceAndGC();
        }
        // false as third argument, unlike the repeat download in the panel overload of ShowWindow.
        return UIResourceManager.instance.DownLoadWindow(name, fun, false);
    }

    void InstantiateUICommon(string name)
    {
        // Starts a download with no callback, leaving the visible and loading lists unchanged.
        UIResourceManager.instance.DownLoadWindow(name, null, false);
    }

    /// <summary>
    /// 打开已经缓存的界面
    /// </summary>
    /// <param name="name"></param>
    public void RefurbishWindow(string name)
    {
        // Shows a cached window directly and marks its resources present, without touching
        // mShowActionWindow or the exclusive window.
        GameUIPanelBase window = GetWindow(name);
        if (window == null)
        {
            return;
        }
        window.gameObject.SetActive(true);
        window.OnTweenWindowShowEffect();
        window.mResExist = true;
        SortActionUIWindowZ(window.gameObject);
    }
    /// <summary>
    /// 根据名字查找缓存的界面，缓存的如果没找到则调用init载入
    /// </summary>
    /// <param name="name"></param>
    public void InstantiateWindow(AssetEx asset, string windowName)
    {
        // Finishes a download: an already cached name only logs a warning and leaves the existing
        // window in place.
        GameUIPanelBase window = GetWindow(windowName);
        if (window != null)
        {
            Debug.LogWarning(windowName + " exist !!!");
            return;
        }
        // A null asset or one carrying an error ends the load; the name leaves mUILoading so the
        // window can be requested again.
        if (asset == null)
        {
            mUILoading.Remove(windowName);
            return;
        }
        else if (!string.IsNullOrEmpty(asset.error))
        {
            mUILoading.Remove(windowName);
            return;
        }

        GameObject go = null;
        // In debug builds, any error logged during Instantiate goes to HandleLog, which shows a
        // system message box; the callback is removed right after.
        if (Debug.isDebugBuild)
        {
            Application.RegisterLogCallback(HandleLog);
            go = (GameObject)asset.Instantiate();
            Application.RegisterLogCallback(null);
        }
        else
        {
            go = (GameObject)asset.Instantiate();
        }

        if (go == null)
        {
            mUILoading.Remove(windowName);
            return;
        }
        go.SetActive(true);

        Transform tr = go.transform;
        // Setting parent keeps the world transform and recomputes local values, so the prefab's
        // local position, scale and rotation are saved and put back after parenting.
        Vector3 pos = tr.localPosition;
        Vector3 scale = tr.localScale;
        Quaternion rot = tr.localRotation;

        tr.parent = uiRoot.transform;
        tr.localPosition = pos;
        tr.localScale = scale;
        tr.localRotation = rot;

        window = null;
        // Script lookup, caching and anchor setup all use go.name, so the instantiated object's
        // name must match a key in mUIPanelScripts.
        if (mUIPanelScripts.ContainsKey(go.name))
        {
            string className = mUIPanelScripts[go.name];
            window = go.AddComponent(className) as GameUIPanelBase;
            mUIStaticWindows[go.name] = window;
            SortActionUIWindowZ(window.gameObject);
            // The window is sorted before InitGameUIPanelBase runs.
            window.InitGameUIPanelBase();

            UIAnchor[] anchors = go.GetComponentsInChildren<UIAnchor>();
            foreach (UIAnchor anchor in anchors)
            {
                // Each UIAnchor under the window is moved to x 2000 and bound to the UI camera.
                anchor.transform.localPosition = new Vector3(2000f, 0, 0);
                anchor.uiCamera = uiCamera.GetComponent<Camera>();
            }
        }

        // Windows not on the visible list are deactivated and closed unless tagged with
        // PkgSetting.PkgGuiPreloadTag; listed ones play the show tween. This is how show and hide
        // requests made during loading take effect.
        if (!mShowActionWindow.Contains(go.name))
        {
            if (go.tag != PkgSetting.PkgGuiPreloadTag)
            {
                go.SetActive(false);
                if (window != null)
                {
                    window.OnClose();
                }
            }
        }
        else
        {
            if (window != null)
            {
                window.OnTweenWindowShowEffect();
            }
        }

        if (mUILoading.Contains(go.name))
        {
            mUILoading.Remove(go.name);
        }

        // Localizes the new window when a UILocalization instance exists; objects without an
        // OnLocalizeEX receiver are passed over.
        if (UILocalization.instance != null)
            go.SendMessage("OnLocalizeEX", UILocalization.instance, SendMessageOptions.DontRequireReceiver);
    }

    // 在窗口上加特效
    public void AttachStaticFxOnWindow(string fxName, string name, bool active)
    {
        GameUIPanelBase window = GetWindow(name);
        if (window != null && window.gameObject != null)
        {
            // The effect is placed at the window's position moved by -0.5 on y and -1 on z, then
            // parented so it follows the window.
            ParticleInstance paticel = Singleton<FxManager>.GetInstance().InstantFx(
                fxName,
                (window.gameObject.transform.position) - new Vector3(0, 0.5f, 1), 15f);
            paticel.Parent(window.gameObject.transform);
            paticel.Play();
        }
    }

    // 在窗口上加特效
    // @parm fxname： 特效名称
    // @parm objPath： 节点路径
    public void AttachStaticFxOnWindow(string fxName, string objPath)
    {
        GameUIPanelBase window = null;
        StringBuilder sbfullName = new StringBuilder(objPath);
        StringBuilder windowNodeName = new StringBuilder();
        bool bExistLocalPath = false;

        // Splits objPath at the first slash: the text before it names the window, everything after
        // it, later slashes included, is the node path. E.g. PSi_Skill/Anchor/Btn gives window
        // PSi_Skill and node Anchor/Btn; a leading slash gives an empty window name, for which
        // GetWindow returns null.
        for (int i = 0; i < objPath.Length; ++i)
        {
            if (sbfullName[i] == '/' && !bExistLocalPath)
            {
                bExistLocalPath = true;
                window = GetWindow(windowNodeName.ToString());
                windowNodeName.Length = 0;

            }
            else
            {
                windowNodeName.Append(sbfullName[i]);
            }
        }
        // 不存在相对路径
        if (!bExistLocalPath)
            window = GetWindow(objPath);

        // With no slash the whole path names the window and is also looked up as the node.
        if (window != null && window.gameObject != null)
        {
            GameObject goNode = ObjectCommon.GetChild(window.gameObject, windowNodeName.ToString());
            // 如果不存在或隐藏，特效默认放到 根节点上
            if (goNode == null || goNode.activeSelf == false)
            {
                // 如果根节点存在，使用根节点
                GameObject goRoot = ObjectCommon.GetChild(window.gameObject, "Window");
                // A missing or inactive node is replaced by the window's Window child; if that is
                // missing too, no effect is made.
                if (goRoot != null)
                {
                    goNode = goRoot;
                }
                else
                {
                    return;/// 都没有，直接返回
                }
            }

            // 获取节点位置
            Vector3 pos = goNode.transform.position;

            ParticleInstance paticel = Singleton<FxManager>.GetInstance().InstantFx(
                               fxName, pos, 15f);
            paticel.Parent(goNode.transform);
            paticel.Play();
        }
    }


    //处理传送门Trigger事件
    void OnTeleportTrigger(ClientEvent eve)
    {
        if (eve == null)
        {
            return;
        }

        bool isEnter = true;

        // With only one parameter the type stays Unkown, which falls to default and does nothing.
        SimpleNpcType type = SimpleNpcType.Unkown;
        eve.GetParameter(ref isEnter, 0);
        if (eve.GetParametersCout() > 1)
        {
            eve.GetParameter(ref type, 1);
        }

        // Entering a dungeon entry point opens the map unless dungeon select is already listed
        // visible; leaving one hides that window. A LeaveDgTp trigger clears the story flag and
        // leaves the dungeon on both enter and exit, and plain teleports do nothing here.
        if (isEnter)
        {
            switch (type)
            {
                case SimpleNpcType.Teleport:
                    break;
                case SimpleNpcType.EnterDgTp:
                    if (!instance.IsPanelVisible("PDS_DungeonSelect"))
                    {
                        Singleton<DungeonManager>.GetInstance().ShowMapWindow();
                    }
                    break;
                case SimpleNpcType.LeaveDgTp:
                    Singleton<StoryManager>.GetInstance().mIsPlayingStory = false;
                    Singleton<DungeonManager>.GetInstance().LeaveDungeon();
                    break;
                default:
                    break;
            }
        }
        else
        {
            switch (type)
            {
                case SimpleNpcType.Teleport:
                    break;
                case SimpleNpcType.EnterDgTp:
                    if (instance.IsPanelVisible("PDS_DungeonSelect"))
                        instance.ShowWindow("PDS_DungeonSelect", false);
                    break;
                case SimpleNpcType.LeaveDgTp:
                    Singleton<StoryManager>.GetInstance().mIsPlayingStory = false;
                    Singleton<DungeonManager>.GetInstance().LeaveDungeon();
                    break;
                default:
                    break;
            }
        }
    }



    /// <summary>
    /// 显示当聊天Menu
    /// </summary>
    /// <param name="ce"></param>
    void OnShowChatMenu(ClientEvent ce)
    {
        // Needs a role id and a name, which are passed on as the menu's show args.
        if (ce.GetParametersCout() >= 2)
        {
            string roleID = string.Empty;
            string name = string.Empty;

            ce.GetParameter(ref roleID, 0);
            ce.GetParameter(ref name, 1);

            List<string> param = new List<string>();
            param.Add(roleID);
            param.Add(name);

            UInt64 id = 0;
            // The menu opens only when the id parses as an unsigned 64-bit number and does not
            // belong to the player; otherwise nothing is shown.
            if (UInt64.TryParse(roleID, out id) && !Singleton<FenteDex.FriendManager>.GetInstance().IsMySelf(id))
            {
                instance.ShowWindow("FM_FunctionMenu", true, param);
            }
        }
        else
        {
            Debug.LogWarning("Parameters Cout error");
        }
    }

    /// <summary>
    /// 筛选出窗口的名字
    /// </summary>
    /// <param name="name"></param>
    void SiftESCWindowName(string name)
    {
        // Only names in mHasESCWindow are tracked; a name tracked already moves to the end,
        // becoming the next one ESC closes.
        if (mHasESCWindow.Contains(name))
        {
            if (mESCWindowNameList.Contains(name))
            {
                mESCWindowNameList.Remove(name);
                mESCWindowNameList.Add(name);
            }
            else
            {
                mESCWindowNameList.Add(name);
            }
        }
    }

    /// <summary>
    /// 面板排序
    /// </summary>
    /// <param name="go"></param>
    void SortActionUIWindowZ(GameObject go)
    {
        // All three conditions must hold; the name then moves to the end of both the visible list
        // and the ESC list.
        if (mShowActionWindow.Contains(go.name) && mUIStaticWindows.ContainsKey(go.name) && mHasESCWindow.Contains(go.name))
        {
            mShowActionWindow.Remove(go.name);
            mShowActionWindow.Add(go.name);

            SiftESCWindowName(go.name);
        }
    }

    public void SelectUIWindow()
    {
        // On a left mouse press, the UIPanel above the hovered object is moved to the end of the
        // ordering.
        if (Input.GetMouseButtonDown(0))
        {
            UIPanel panel = NGUITools.FindInParents<UIPanel>(UICamera.hoveredObject);
            if (panel != null)
            {
                SortActionUIWindowZ(panel.gameObject);
            }
        }
    }

    /// <summary>
    /// 取得ESC处理的窗口，如果没有就返回空
    /// </summary>
    /// <returns></returns>
    public string GetESCWindowName()
    {
        int nCnt = mESCWindowNameList.Count;
        if (nCnt > 0)
        {
            // The last entry is the ESC window shown or selected most recently.
            return mESCWindowNameList[nCnt - 1];
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// 关闭处理ESC的窗口
    /// </summary>
    /// <param name="eve"></param>
    void OnESCCloseWindow(ClientEvent eve)
    {
        // ESC closes the last tracked window and drops it from the list, so repeated presses close
        // windows newest first.
        int nCnt = mESCWindowNameList.Count;
        if (nCnt > 0)
        {
            ShowWindow(mESCWindowNameList[nCnt - 1], false);
            mESCWindowNameList.RemoveAt(nCnt - 1);
        }
    }

    /// <summary>
    /// 自动隐藏窗口，直接发事件隐藏窗口
    /// </summary>
    /// <param name="decideWin"></param>
    /// <param name="hideWin"></param>
    public void AutoHideWindow(string decideWin, string hideWin)
    {
        // Sends GEShowWindow, whose handler OnShowWindow toggles the window: hideWin is hidden
        // when active and shown or loaded when not. The event is sent only while decideWin is not
        // listed visible.
        if (!IsPanelVisible(decideWin))
        {
            ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (eve != null)
            {
                eve.SetID(GameEventID.GEShowWindow);
                eve.AddParameter(hideWin);
                RealSingleton<ClientEventManager>.Instance.PushEvent(eve);
            }
        }
    }

    public static void SetUILayer(string name, UILayerLevel lvl)
    {
        GameObject root = instance.uiRoot;
        if (root == null)
            return;
        // FindChild looks only at direct children of the UI root, by name.
        Transform t = root.transform.FindChild(name);
        if (t != null)
        {
            GameUIManager.SetUILayer(t.gameObject, lvl);
        }
    }
    public static void SetUILayer(GameObject go, UILayerLevel lvl)
    {
        GameObject win = ObjectCommon.GetChild(go, "Anchor/Window");
        if (win != null)
        {
            Vector3 lp = win.transform.localPosition;
            // The z becomes the negated enum value; e.g. a level value of 5 gives z -5. Only the
            // Anchor/Window child moves.
            lp.z = 0 - (int)lvl;
            win.transform.localPosition = lp;
        }
    }
    /// <param name="windowObj"></param>
    /// <param name="lvl"></param>
    public static void SetWindowLayer(GameObject windowObj, UILayerLevel lvl)
    {

        if (windowObj != null)
        {
            Vector3 lp = windowObj.transform.localPosition;
            // Same z rule, applied to the given object itself.
            lp.z = 0 - (int)lvl;
            windowObj.transform.localPosition = lp;
        }
    }

    public static void ActiveUIWindow(string name, bool active)
    {
        GameObject root = instance.uiRoot;
        if (root == null)
            return;
        Transform t = root.transform.FindChild(name);
        if (t == null)
            return;
        // Only the inner Anchor/Window is activated or deactivated; the window's root object and
        // the visible list are left unchanged.
        GameObject win = ObjectCommon.GetChild(t.gameObject, "Anchor/Window");
        if (win != null)
        {
            win.SetActive(active);
        }
    }


    public void ShowUI( bool active)
    {
       // Looks up the camera by a path relative to this GUI object.
       GameObject go = ObjectCommon.GetChild(this.gameObject, "UI Root/Camera");
       if (go != null)
       {
           Camera cam=go.GetComponent<Camera>();
           if (cam != null)
           {
               if (active == false )
               {
                   // A mask of 0 renders nothing, hiding all UI without deactivating any window.
                   cam.cullingMask = 0;
               }
               else
               {
                   int uiLayer = LayerMask.NameToLayer("UI");
                   // NameToLayer returns -1 for an unknown layer name, and the camera then renders
                   // every layer; otherwise only the UI layer, e.g. layer 5 gives mask 32.
                   cam.cullingMask = uiLayer >= 0 ? 1 << uiLayer : -1;
               }
           }
       }
    }

    public void ShowLoadingWindow(LoadingWord lw, bool show = true)
    {
        // Set before ShowWindow so the loading panel can read it when shown.
        UILoading.S_LoadingWord = lw;
        ShowWindow("PLd_Loading", show);
    }


    private void HandleLog(string logString, string stackTrace, LogType type)
    {
        // Only error logs raise the message box, and only in debug builds, with localized title
        // and exit text; other log types are ignored.
        if (type == LogType.Error)
        {
            if (Debug.isDebugBuild)
            {
                string title = GalsaTix.StringManagerParser.instance().GetCClauseStr("SYSTEM_ERROR");
                string msg = GalsaTix.StringManagerParser.instance().GetCClauseStr("SYSTEM_EXIT");
                SystemMessageBox.ShowCancel(title, logString, msg, null);
            }
        }
    }
}
