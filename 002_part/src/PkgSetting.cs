/*
 * Holds fixed names for asset packages, config files, UI panels, atlases, sprites, fonts and
 * rich-text image tags, plus a registry, PathFinder, that maps aliases to relative package paths.
 * The static constructor assigns the static strings that lack initializers, then registers fifteen
 * aliases, each joined from root, separator, folder, separator, name and suffix. Field
 * initializers, PathFinder's included, run before that constructor body, and the constructor
 * relies on this. Other code reads the names directly and resolves registered aliases through
 * GetPath, which returns null for any alias never registered.
 */
using System.Collections.Generic;
using UnityEngine;

public class PkgSetting 
{
	//package
    public const string AssetBundleSimpleSuffix = ".ab";
	/// <summary>
	/// PkgSuffix ends every game-data path registered in the constructor; for example, sheets
	/// becomes Data/game/sheets.assetbundle. AssetBundleSimpleSuffix, PkgSceneSuffix and the other
	/// suffixes are not used there, so changing them leaves PathFinder unchanged.
	/// </summary>
	public const string PkgSuffix 			= ".assetbundle";
    public const string PkgSceneSuffix = ".scene";
	/// <summary>
	/// PkgRootPath and Separator start every registered path in the order root, separator, folder,
	/// separator, name, suffix. Separator is a fixed forward slash rather than the host's path
	/// separator.
	/// </summary>
	public const string PkgRootPath			= "Data";
	public const string PkgConfigSuffix		= ".xml";
	public const string Separator			= "/";
	/// <summary>
	/// Path4Icon already contains a slash, so icon paths come out one folder deeper than UI paths:
	/// Data/GUI/Icon/loading3.asset against Data/GUI/PLo_Login.asset.
	/// </summary>
	public const string Path4Icon			= "GUI/Icon";

	/// <summary>
	/// PkgUISuffix ends every UI and icon alias registered below, while game-data aliases use
	/// PkgSuffix.
	/// </summary>
	public const string PkgUISuffix				= ".asset";
	public const string PkgScenePath			= "Scene";            
	public const string Path4UI					= "GUI";
	/// <summary>
	/// Path4GameCfg is the folder for the sheet, config and language packages registered in the
	/// constructor.
	/// </summary>
	public const string Path4GameCfg			= "game";
	/// <summary>
	/// Of the folder names in this block, only Path4UI, Path4Icon and Path4GameCfg feed
	/// RegisterPath. The others, such as PkgParticle or PkgBlock, are not used anywhere in this
	/// class.
	/// </summary>
	public const string PkgParticle				= "Particle";
	public const string PkgAudio				= "Audio";
	public const string PkgCharacter			= "character";
	public const string PkgObject				= "object";
	public const string PkgBasic				= "basic";
	public const string PkgBlock				= "block";
    public const string PkgHeight = "height";
    public const string PkgEmptyScene			= "LoadEmpty";

	//client
	public const string PkgClientVersion		= "Assets/Arts/version.xml";
	/// <summary>
	/// These client paths start with Assets and never pass through PkgRootPath or RegisterPath, so
	/// none of them can be found through GetPath.
	/// </summary>
	public const string PkgResourceList			= "Assets/Arts/FileList.xml";
	public const string PkgDefaultAudioFile		= "Assets/3rds/NGUIEX/default_Audio.xml";
    public const string PkgResourceFolder1 = "Assets/Arts";
    public const string PkgResourceFolder2 = "Assets/Scenes";
    public const string PkgResourceFolder3 = "Assets/Audio";
    public const string PkgResourceFolder4 = "Assets/Shaders";
	/// <summary>
	/// These five are bare names with no folder or suffix; nothing in this class joins them to the
	/// paths above.
	/// </summary>
	public const string PkgResource_FileList	= "FileList";
	public const string PkgResource_File		= "File";
	public const string PkgResource_FileName	= "FileName";
	public const string PkgResource_FileMD5		= "FileMD5";
	public const string PkgResource_TimeDate	= "TimeDate";

    /// <summary>
    /// Maps an alias to a full relative path. Keys use the default string comparer, so lookups are
    /// case-sensitive. In this class it is filled only through RegisterPath, but it is public and
    /// mutable, so other code can add or remove entries directly.
    /// </summary>
    public static Dictionary<string, string> PathFinder = new Dictionary<string, string>();

    // Quality
    public const string PkgWebPlayer = "DataWeb";
    /// <summary>
    /// PkgDataFolder holds the same value as PkgIphonePlayer. As separate constants, editing one
    /// leaves the other unchanged.
    /// </summary>
    public const string PkgWindowPlayer = "DataPC";
    public const string PkgAndroidPlayer = "DataAndroid";
    public const string PkgIphonePlayer = "DataIOS";
    public const string PkgDataFolder = "DataIOS";

	//package root path
	public const string PkgParticleConfig		= "ParticleConfig";
    public const string PkgAudioConfigPath = "Audio.config";
    public const string PkgWelcomVideoName = "T3.mp4";

    public const string PkgTimeLineClassConfig = "TimeLineJsonPath.config";  // 记录TimeLineJson里头有哪些类型的配置
    public const string PkgTimeLinePackConfig = "TimeLineJson.config";        // 记录所有剧情时间线信息
    public const string PkgTimeLineJson 		= "TimeLineJson";
	
	//game data
    public const string NameSheetData       = "sheets";
	public const string NameSheetItem		= "sitem";
	public const string NameSheetBrick		= "sbrick";
    public const string NameSheetOther      = "other";
    public const string NameSheetSlot = "visualslot";
    /// <summary>
    /// Like NameSheetData, this name doubles as a PathFinder alias, so GetPath(NameGameData) gives
    /// Data/game/config.assetbundle. The sheet names between the two are not registered.
    /// </summary>
    public const string NameGameData        = "config";
	
	// UIpanel
	public const string NameUIWindow 		= "Window";
	public const string NameUIIcon 			= "Icon";
	public const string NameUIBackButton	= "BackButton";
	public const string NameUIPlayer		= "Player";
    public const string NameUIButtonNoIndex = "Button_";
	
	/// <summary>
	/// Of the panel names from here on, only NameUILogin, NameUIToolTip and NameUICreatePlayer are
	/// registered in PathFinder. GetPath with any other panel name returns null.
	/// </summary>
	public const string NameUIMainWindow	= "MainWindow";
    public const string NameUIGem = "PGe_GemSelf";
	public const string NameUIHUDHelpPanel	= "PHP_help";
	public const string NameUIHelpButtonPanel	= "PH2_HelpPanel";
	public const string NameUIMedicinePanel	= "PMC_Medicinal";
	public const string NameUIPanelSkillBar	= "PSB_SkillBar";
	public const string NameUIFinger	= "PSB_SkillBar1";
	public const string NameUIHelpTip	= "PHM_HelpMessage";
	public const string NameUIAutoFight	= "PBt_Battle";
	public const string NameUITargetInfo	= "PTI_TargetInfo";
	/// <summary>
	/// PPH_PlayerHead, PPH_PetHelp and PPH_PetHouse share the part before the underscore, so that
	/// prefix alone doesn't identify a panel; only the whole value does.
	/// </summary>
	public const string NameUIPlayerHead	= "PPH_PlayerHead";
	public const string NameUIMoney 		= "PMo_Money";
	public const string NameUIHUDMenu		= "PMe_menu";
	public const string NameUIHeadName		= "PHN_HeadName";
	public const string NameUIHeadInfo	    = "PHD_HeadInfo";
	public const string NameUIRadar			= "PRa_Radar";
	public const string NameUIQuestTracking = "PQT_QuestTracking";
	public const string NameUITask		    = "PTa_Task";	
	public const string NameUIPetHouseMoney	= "PPM_PetMoney";
	public const string NameUIPetHouseRadar	= "PPR_PetRadar";
	public const string NameUIPetHouseHelpPanel	= "PPH_PetHelp";

    public const string NameUICharacterAttributePanel = "PAT_attribute"; // 人物属性面板
    public const string NameUIOtherCharacterAttributePanel = "PCI_CharacterInformation"; // 其他人物属性面板
    public const string NameUIOtherCharacterSpecialProperty = "PEI_ElementInformation"; // 属性相关--其他人物
    public const string NameUIOtherCharacterGem = "PGe_GemOthers"; // 人物属性镶嵌界面
    public const string NameUICharacterSpecialProperty = "PEm_Element"; // 包含 角色属性，男女糖果，五灵根，自然亲和力，命运器数值变化。
    public const string NameUIEquipAndBagPanel = "PEQ_Equip";   // 装备和背包的面板
    /// <summary>
    /// Holds the same value as NameUIEquipAndBagPanel, so both constants name one panel, and
    /// renaming that panel means editing both.
    /// </summary>
    public const string NameUIDragBag = "PEQ_Equip";               //背包  拖拽背包
    public const string NameUIDragBagSell = "PSl_Sell";           //背包  出售物品
    public const string NameUIDragBagSellSuccess = "PCt_Congratulations"; // 恭喜你成功挣了钱

    public const string NameUISkillList = "PSi_Skill";            // 技能列表
    public const string NameUIQuestInfo = "PQU_Quest";		    // 任务面板 
    public const string NameUISelectItems = "PSl_Select";         // 物品筛选框
    public const string NameUIPanelPolish = "PEP_EquipPolish";    // 装备保养

    // 装备保养界面 (装备强化，装备镶嵌，装备鉴定，装备合成，神装传承，装备分解)
    public const string NameUIPolishVitalize = "PES_EquipStrengthen";    // 装备强化
    public const string NameUIPolishEnchant = "PEB_EquipBaptize";        // 装备镶嵌
    public const string NameUIPolishEvaluate = "PEA_EquipAppraisal";     // 装备鉴定  
    public const string NameUIPolishCombine = "PEC_EquipCompose";        // 装备合成
    public const string NameUIPolishLegacy = "PEI_EquipInherit";         // 装备传承
    public const string NameUIPolishDisintegrate = "PES_EquipSplit";     // 装备分解

    public const string NameUIPanelCompose = "PCo_Compose";                  // 合成面板
    public const string NameUIMagicWeaponPanel = "PMW_MagicWeapon";			// 法宝
    public const string NameUIMagicWeaponUpGradePanel = "PMU_MagicUpgrade";	// 法宝升级
    public const string NameUIMagicWeaponSelectPanel = "PMS_MagicSelect";       // 法宝选择面板
    public const string NameUIMagicWeaponToolTip = "PPT_PetTips";       // 法宝选择面板提示
    public const string NameUImagicWeaponBorrowPanel = "PBP_BorrowPet";       // 租赁法宝面板

    public const string NameUIPetHousePanel = "PPH_PetHouse";              // 妖灵仓库
    public const string NameUISystemSettings = "PAb_About";				   // 系统设置
	public const string NameUIActivityExPanel = "PAT_Activity";                     // 活动表
	public const string NameUIDailyPanel = "PDT_Dailytasks";                     // 每日任务
	public const string NameUIAwardPanel = "PAw_Award";                     // 豪华奖励
	public const string NameUIStroyPanel = "PSt_Story";                     // 小助手背景故事
	public const string NameUIChatPanel2 = "PC2_Chat";
	public const string NameUIHudChat = "PCh_Chat";
	public const string NameUIExpression =  "PEx_Expression";
    public const string NameUIPowerSaveMode = "PLP_LowPower";
    public const string NameUISignUpPanel = "PAM_AwardMessage";
	public const string NameUIAnnouncementExPanel = "PAN_Announcement";                     // 客户端公告
	public const string NameUIGamble = "PXY_XianYun";                     // 先游被动副本相关
	public const string NameUIGambleInfo = "PXN_XianyunNotice";                     // 先游通知
	public const string NameUIGambleSpoils = "PCt_Capture";                     // 先游战利品
    public const string NameUIActivationCode = "PAC_ActivationCode";                     // 激活码界面
    public const string NameUIPrompt = "PPR_Prompt";                      // 提示面板

    // 公共广播消息
    public const string NameUIPanelBulletinboard = "PBB_BulletinBoard";  // 公共广播面板
    public const string NameUIPanelAnnounceNotice = "PGI_GMInformation";      // 公告界面
    public const string NameUIPanelPlayerMsgNotice = "PPM_PlayerMessage";     // 个人提示界面
    public const string NameUIPanelHornMsg = "PHo_Horn";  // 传闻界面
    public const string NameUIPanelHornEnter = "PHE_HornEnter";   // 传闻输入界面

    public const string NameUIPanelDungeonMsg = "PFP_FBPrompt";						// 副本消息面板
    public const string NameUIPanelNpcShout = "PNT_NpcTalk";						// NPC喊话消息面板

    public const string NameUIAffirmPanel = "PAF_Affirm";				// 确认窗口面板
	public const string NameUIMessageBox = "PMB_MessageBox";            // 消息提示框
    public const string NameUIStoryMessage = "PGM_GuideMessage";         // 剧情消息提示框
    public const string NameUIClock     = "PCl_Clock";				// 时间显示窗口
    public const string NameUIStoryGuide = "PSG_StoryGuide";				// 剧情指引窗口

    public const string NameUIPanelBuy = "PBu_Buy";                       // 购买物品窗口
    public const string NameUISuperBuyPanel = "PMB_MallBuy";                       // 商店购买面板
    public const string NameUIHornorShopPanel = "PHS_HorShop";                   // 荣誉商店购买面板
    public const string NameUIPanelNpcShop = "PNS_NPCShop";                     // npc商店
    public const string NameUIConsignment = "PCn_Consignment";                        // 寄售市场
    public const string NameUINBInput = "PIN_InputNum";                      // N行数字输入框
    public const string NameUISuperShop = "PMl_Mall";							// 水晶商店界面

    // 副本相关
    public const string NameUIDungeonSelect = "PDS_DungeonSelect";               // 副本地图选择
    public const string NameUIDungeonDetails = "PDI_DungeonInformation";			 // 副本详细信息面板
    public const string NameUIPanelDungeonStat = "PFT_FubenStatistics";          	 // 副本成就面板
    public const string NameUIPanelDungeonScore = "PCC_Calculate";                   // 副本结算面板
    public const string NameUIDungeonFailed = "PCF_CalculateFail";			          // 副本结算失败面板
    public const string NameUIDeungeonRank = "PCR_CaliculateRecord";                 // 副本结算排行榜面板
    // 竞技场相关
    public const string NameUIPvPOLSingle = "PAl_Athletics";                 // 单人竞技场主面板
    public const string NameUIPvPOLSingleCalc = "PAE_AthleticsEnd";          // 单人竞技场完成结算
    public const string NameUIPvPOLSingleConfirm = "PSM_AthleticsMessage";    // 单人竞技场重置条件确认

    //组队相关
    public const string NameUIGroupCreate = "PCG_CreatGroup";                    // 组队 创建并显示队伍
    public const string NameUIGroupDetail = "PGR_Group";                       // 组队 队伍显示面板
    public const string NameUIGroupList = "PGL_GroupList";	           // 队伍列表

	public const string NameUIGroupChat = "PGR_GroupChat";	           // 队伍聊天

	//login and player select
	public const string NameUILogin				= "PLo_Login";            	// 登陆界面
	public const string NameUISelectServer		= "PZo_Zone";             	// 区服选择界面
	public const string NameUICreatePlayer      = "PCP_CharCreate";         // 创建角色窗体
	public const string NameUISelectChar        = "PCP_CharSelect";          // 选择角色窗体

    // loading和预加载
    public const string NameUILoading = "PLd_Loading";
	/// <summary>
	/// None of the loading panels is registered, although the loading atlases loading3 and m002
	/// are.
	/// </summary>
	public const string NameUILoadScene = "PLS_LoadScene";
	public const string NameUIDownLoad = "PDL_DownLoad";

	public const string NameUIPanelNPC = "PNP_NPC";                           // npc界面
	public const string NameUIPanelRespawn = "PRI_Resurrection";                     // 重生面板
	public const string NameUIPanelDropInfo = "PEM_EquipMessage";                     // 掉落信息面板
	public const string NameUIPanelGuide = "PGu_Guide";                     // 新手指引
	public const string NameUIPanelFocus = "PBo_Box";                     // 聚焦指示
	public const string NameUIPanelMask = "PMa_mask";                     // 屏蔽鼠标
	public const string NameUIPanelEquipSuggestion = "PES_EquipSuggestion";          // 装备建议

    // tooltip panel
    public const string NameUIBagToolTip = "PBT_BagTips";
    /// <summary>
    /// Only NameUIToolTip among the tooltip names is registered, as Data/GUI/PTi_Tips.asset.
    /// </summary>
    public const string NameUIToolTip = "PTi_Tips";
    public const string NameUISelfAdaptionTooltip = "PTo_Tooltips";					// 通用提示框
	public const string NameUILevelupPanel = "PLU_LevelUP";                 // 人物升级面板
	public const string NameUIGoalsDonePanel = "PTC_TargetComplete";                   // 目标完成面板
	public const string NameUIPayRespawnPanel = "PRs_Resuscitate";                   // 支付费用重生界面
	public const string NameUIJoystick = "PRo_Rocker";                  // 手柄窗体
	public const string NameUIGMSUG		= "PCI_CommitInformation";			//GM提交信息窗体
    public const string NameUIChatMenu = "FM_FunctionMenu";		    // 聊天辅助菜单面板
    public const string NameUIPanelProgress = "PPB_ProgressBar";               // 进度条
    public const string NameUIDebugLog = "DebugLog";                    // debuglog面板
    public const string NameUIGuideEx = "PNF_NewFunction";              // 新功能开启提示面板
    public const string NameUIRankPanel = "PCh_charts";                          // 排行榜
    public const string NameUIRegisteredAccount = "PRA_RegisteredAccount";          // 三级账号注册
    public const string NameUIMailbox = "PMa_Mail";                            // 邮箱
    public const string NameUIEnergyObtain = "PGP_GainPower";                     // 如何获得元气
    public const string NameUIVipReward = "PVP_Vip";                           // VIP奖励
    public const string NameUIFriend = "PFR_Frinends";                          // 好友
    public const string NameUIFriendChat = "PFC_Chat";                       // 好友聊天
    public const string NameUIFriendEnergy = "PPL_PowerList";                    // 我的元气
    public const string NameUIChangeBranch = "PBa_branch";                     // 换分支
    public const string NameUIAskGM = "PAG_AskGM";                          // 求助GM
    public const string NameUIAssistantPanel = "PAs_Assistant";                // 小助手
    public const string NameUIInviteRule = "PIR_InviteRule";                        // 邀请规则
    public const string NameUISceneMap = "PSM_SceneMap";                       // 小地图（天地藏宝图）
    public const string NameUIBag = "PPa_Pack";                           // 背包
    public const string NameUIPanelMount = "PMo_Mount";                       // 坐骑面板
    public const string NameUiPanelUniqueSkillBar = "PUS_UniqueSkill";          // 奥义位面板
    public const string NameUIMainMenu = "PMM_MainMenu";                       // 主菜单

    public const string NameUILingXu = "PLX_LingXu_a";                                 // 灵虚老人
    public const string NameUIFlying = "PFl_Fly";                                      // 飞行界面

	public const string NameUIPanelNpcFunc = "PQu3_Quest05";               // Npc 任务功能菜单面板
	public const string NameUIPanelQuestInfo = "PQu2_Quest02";                       // 任务信息面板
	public const string NameUIPanelAcceptedQuest = "PQu1_Quest01";               // 已接任务面板
	public const string NameUIPanelNpcTalk = "PQu7_Quest07";                           // NPC对话面板

	//组队相关
	public const string NameUIPanelTeam					= "PTe_Team";                 // 组队主面板
	public const string NameUITeamMenuPanel 			= "PME_Menu";                 // 组队 菜单面板
	public const string NameUITeamInvitedPanel			= "PAT_AgreeTeam";            // 组队 加入面板
	public const string NameUITeamHeadPanel				= "PTH_TeamHead";             // 组队 队头面板
	public const string NameUIHUDPanel					= "PHD_HUD";                  // 战斗主UI

    public const string NameUIPanelDungeonEndPrompt = "PPFu_PromptFuben";                     // 副本结束提示
    public const string NameUIPanelDungeonReward = "PRW_Reward";                                    // 通关奖励面板
	
	public const string NameUIExpBar	= "PEXP_EXP";                 // 经验条

	public const string NameUISyntheticalPanel = "PSy_Synthese";               // 综合系统面板（图鉴）
	/// <summary>
	/// Holds the same value as NameUIHudChat above, so either constant names the same panel.
	/// </summary>
	public const string NameUIChat = "PCh_Chat";                        // 聊天主面板

	//任务相关
	public const string NameUIPanelQuestTalk = "PQU_Quest";            // 任务交谈面板
	/// <summary>
	/// NameUIPanelQuestTalk shares its value with NameUIQuestInfo, and NameUIPanelQuestTrack shares
	/// its value with NameUIQuestTracking. Each pair must be changed together to stay equal.
	/// </summary>
	public const string NameUIPanelQuestTrack = "PQT_QuestTracking";                // 任务追踪面板

    public const string NameUIPaneEquip = "PPA_PlayerAttribute";         // 人物装备面板

    public const string NameUISkillTree = "PSk_Skill";                     // 技能树界面

    /// <summary>
    /// Same value as NameUIDungeonSelect; the two constants are not linked, so a rename must touch
    /// both.
    /// </summary>
    public const string NameUIPanelDungeonEnter = "PDS_DungeonSelect";          // 副本进入面板
    
    public const string NameUIChargePanel = "PCZ_ChongZhi";                    // 充值界面
    public const string NameUIPanleDungeonRush = "PSe_Sweep"; // 副本扫荡
    public const string NameUIPanelScreenText = "PQI_QuestInformation";                     // 飘屏文字面板
	
	//scene name
	public const string NameGameObjectUserAvatar 	= "UserAvatar";
	
	//pic
	public const string NameUIGray 					= "Gray";
	/// <summary>
	/// NameIconDefaultName and NameAtlasDefaultName share one value. NameAtlasGrayTexture matches
	/// the last segment of PkgAtlasGrayTexturePath further down, but the two are separate strings,
	/// so renaming that texture means editing both.
	/// </summary>
	public const string NameIconDefaultName 		= "moren_circle";
    public const string NameAtlasGrayTexture        = "GrayTexture_32";

	public const string NameAtlasDefaultName 		= "moren_circle";
    /// <summary>
    /// These two atlases are registered under Path4Icon, giving Data/GUI/Icon/loading3.asset and
    /// Data/GUI/Icon/m002.asset.
    /// </summary>
    public const string LoaingAtlasName1 = "loading3";
    public const string LoaingAtlasName2 = "m002";
    public const string QualityAtlasName = "icon_ui";

	public const string LingXuAtlasName				= "lx_1";
	
	/// <summary>
	/// Holds the same value as QualityAtlasName above.
	/// </summary>
	public const string NameAtlasItemSelected		= "icon_ui";
	
	// font name
	public const string NameFont_Battle_36	      		= "Battle_36";
	public const string NameFont_Battle_46				= "Battle_46";
    public const string NameFont_ZW_1 = "ZW_1";  // 中文字库 用于飘屏
    public const string NameFont_ZW_2 = "ZW_2";  // 中文字库 方正国际远大简体

	// item symbol
	public const string NameSpriteNone				= "none";
	public const string NameSpriteTooltipItemQualityWhite			= "";
	public const string NameSpriteTooltipItemQualityGreen			= "Quality_g_01";
	public const string NameSpriteTooltipItemQualityBlue			= "Quality_b_01";
	public const string NameSpriteTooltipItemQualityPurple			= "Quality_p_01";
	public const string NameSpriteTooltipItemQualityOrange			= "Quality_o_01";
	
	public const string NameSpriteRedCover							= "bg_red";
	
	/// <summary>
	/// The LingXu quality sprites run white through orange in the same order as the tooltip quality
	/// sprites above. The white entry reuses the value of NameSpriteNone.
	/// </summary>
	public const string NameSpriteLingXuQualityWhite				= "none";
	public const string NameSpriteLingXuQualityGreen				= "bg_g";
	public const string NameSpriteLingXuQualityBlue					= "bg_b";
	public const string NameSpriteLingXuQualityPurple				= "bg_p";
	public const string NameSpriteLingXuQualityOrange 				= "bg_o";
	public const string NameSpriteLingXuCover 						= "circle_sel_h";
	public const string NameSpriteLingXuMoveIcon 					= "circle_sel_p";
	
	
	public const string NameSpriteShengli							= "shengli";
	public const string NameSpriteShibai							= "shibai";
	public const string NameSpritePingju							= "pingju";
	public const string NameSpriteItemSelected						= "baoguo_xuanzhong";
	public const string NameSpriteWuShengAttackSkill				= "wusheng";
	public const string NameSpriteXianYiAttackSkill					= "xianyi";
	public const string NameSpriteWuLingAttackSkill					= "wuling";
	public const string NameSpritePingGreen 						= "green1";
	public const string NameSpritePingRed 							= "red1";
	public const string NameSpritePingYellow						= "yellow1";
	public const string NameSpritePlayerAvatar 						= "playerAvatar";
	public const string NameSpriteComposeHighLight 					= "bg_neikuang6_p";
	
	public const string NameSpriteInviteYes 						= "lingqu";
	public const string NameSpriteInviteNo	 						= "weilingqu";
	
	public const string NameSpriteDunShoulei						= "shoulie ";
	public const string NameSpriteDunCaiji							= "tanbao";
	public const string NameSpriteDunTaofa							= "taofa";
	
	public const string NameSpritePassPoint 						= "lujing_02";
	public const string NameSpriteNotPassPoint 						= "lujing_01";
	
	public const string NameSpriteDungeonDetailBackgroundPic		= "label_16";
	public const string NameSpriteDungeonRewardBoxNormal 			= "button_box_n";
	public const string NameSpriteDungeonRewardBoxOpen 				= "button_box_p";
	public const string NameSpriteDungeonRewardBoxFrame 			= "box_move";
	
	/// <summary>
	/// These tags spell atlas and sprite names out as literals. LabelImageYouQinDian contains
	/// item_1:xin, which is ItemAtlas joined to FriendPointSprite, and BigLabelImageBlueJewel
	/// contains item_1:blue_1, which uses BlueDiamondSprite. Renaming those constants doesn't
	/// update the tags, which must then be edited by hand.
	/// </summary>
	public const string LabelImageVip								= "<I=1,35,33>#icon_ui_1:vip</I>";
	public const string LabelImageDungeonDefBG						= "<I=20,200,100>#ui_fuben:qingxuandong</I>";
    public const string LabelImageYingLiang                         = "<I=1,30,30>#item_1:tongqian</I>";
    public const string LabelImageRedJewel                          = "<I=1,30,30>#item_1:red</I>";
    public const string LabelImageBlueJewel                         = "<I=1,30,30>#item_1:bule</I>";
    public const string LabelImageZhenQi                            = "<I=1,30,30>#item_1:zhenqi_s</I>";
    public const string LabelImageLingQi                            = "<I=1,30,30>#item_1:zhenqi</I>";
    public const string LabelImageYouQinDian                        = "<I=1,30,30>#item_1:xin</I>";
    public const string LabelImageGemUnCut                          = "<I=1,24,24>#icon_ui:suo_m</I>";
    public const string LabelImageExp                               = "<I=1,30,30>#item_1:EXP_01_s</I>";
    public const string LabelRongyu                     = "<I=1,30,30>#item_1:rongyu</I>";
    
    /// <summary>
    /// ItemAtlas and the two sprite names here are the parts that the tags above repeat inline.
    /// </summary>
    public const string ItemAtlas                                   = "item_1";          
    public const string FriendPointSprite                           = "xin";
    public const string BlueDiamondSprite                           = "blue_1";
    public const string BigLabelImageBlueJewel                      = "<I=1,84,84>#item_1:blue_1</I>";

	/// <summary>
	/// These statics have no initializers and get their values in the static constructor before any
	/// static field is first read. They are not const, so other code can reassign them at run time,
	/// and every later reader then sees the new value.
	/// </summary>
	public static string PkgName;
	public static string PkgSceneInfo;
	public static string PkgBuildSceneTag;
	public static string PkgPreloadObj;
	public static string PkgDynamicObj;
	public static string PkgMainCamera;
	public static string PkgGameObject;
	public static string PkgNoActiveGameObject;
	public static string PkgDontLoad;
	public static string PkgMusic;
	public static string PkgRayObject;
	public static string PkgIgnoreCollider;
	public static string PkgResource;
	public static string PkgPath;
	public static string PkgSize;
    /// <summary>
    /// Unlike the fields above, these are set by initializers. PkgAssetFolder and
    /// PkgMsgAudioAssetFolder end in a slash, so a file name appends directly; for example,
    /// Data/Scene/ plus AllConfig.ab gives Data/Scene/AllConfig.ab.
    /// </summary>
    public static string PkgAssetFolder = "Data/Scene/";
    public static string PkgAllSceneAsset = "AllConfig.ab";
    public static string PkgFileListAsset = "FileListConf.ab";
    public static string PkgUIPanelConfigName = "UIPanelConfig";
    public static string PkgUIIconConfigName = "UIIconConfig";
    public static string PkgAtlasGrayTexturePath = "/GUI/UI Root/Gray/GrayTexture_32";
    public static string PkgMsgAudioAssetFolder ="Data/Sound/Msg/";
    public static string PkgMsgAudioResourceFolder = "Assets/Audio/Sound/Msg/";

    /// <summary>
    /// The lang_ names are static fields, not const, but their initializers run before the static
    /// constructor body, which is why the constructor can already register them. NameSystemLangCN
    /// and NameSystemLang are not registered.
    /// </summary>
    public static string NameLangCN = "lang_zh-CN";
    public static string NameSystemLangCN = "systemLang_zh-CN";
    public static string NameSystemLang = "systemLang";
	
    public static string NameLangEN = "lang_en";
	public static string NameLangWK = "lang_wk";
	public static string NameLangDE = "lang_de";
	public static string NameLangFR = "lang_fr";
	public static string NameLangRU = "lang_ru";
	public static string NameLangES = "lang_es";
    /// <summary>
    /// Plain mutable statics, so a change made at run time is seen by every later reader.
    /// </summary>
    public static float UIMaxZValue = -1200F;
    public static float UIPanelInterval = -30F;
    
    /// <summary>
    /// UIIconScale repeats UIIconSize's x and y with a z of 1. They are independent fields, so
    /// changing the icon size needs both updated. As structs, these vectors are copied when read,
    /// so altering a read copy leaves the field unchanged.
    /// </summary>
    public static Vector3 UIQualityIconScale = new Vector3(86, 86, 1);
    public static Vector2 UIIconSize = new Vector2(50, 50);
    public static Vector3 UIIconScale = new Vector3(50, 50, 1);
	
	/// <summary>
	/// Like the package names above, these GUI tags and file names get their values in the static
	/// constructor rather than from initializers.
	/// </summary>
	public static string PkgGuiPanelTag;
    public static string PkgGuiRootTag;
	public static string PkgGuiPreloadTag;
	public static string PkgGuiIcon;
	public static string PkgUIFolder;
	public static string PkgUIConfig;
    public static string PkgUIIconConfig;
	public static string PkgConfigConfig;
	public static string PkgSheetConfig;
	public static string PkgLangConfig;
    public static string PkgStringCacheConfig;					// 字符串（HUD）文本表配置
    public static string PkgSystemLangConfig;                   // 控制语言输出的配置
	public static string PkgBlockConfig;
	public static string PkgHeightConfig;
    /// <summary>
    /// Set by an initializer, unlike the other config file names, which are assigned in the
    /// constructor.
    /// </summary>
    public static string PkgParticleConfigPath = "Particle.config";

    public const string SymbolDefaultName = "SymbolDefaultName";

	/// <summary>
	/// Runs once, before the first read of a non-const static field or the first call to a static
	/// method; reading a const does not trigger it. If any RegisterPath call here throws, for
	/// example on a repeated alias, the type fails to initialize, and every later use of its
	/// statics throws TypeInitializationException.
	/// </summary>
	static PkgSetting()
	{
		// package name config path
		PkgName			= "Name";
		// None of these assignments reads another field, so their order doesn't matter.
		PkgSceneInfo 	= "SceneInfo";
		PkgBuildSceneTag = "SceneBuild_Tag";
		PkgPreloadObj 	= "_PreloadObj_";
        PkgDynamicObj = "DynamicObj";
		PkgMainCamera	= "MainCamera";
		PkgGameObject  	= "GameObject";
		PkgNoActiveGameObject = "NoActiveGameObject";
		PkgDontLoad		= "DontLoad";
        PkgMusic = "Music";
		PkgRayObject	= "RayObject";
		PkgIgnoreCollider= "Ignore_Collider";
		PkgResource		= "Resource";
		PkgPath			= "Path";
		PkgSize  		= "Size";   
		
		// gui
		PkgGuiPanelTag 	= "Tag_GUIPanel";
        PkgGuiRootTag = "Tag_GUIRoot";
		PkgGuiPreloadTag= "Tag_GUIPreload";
		PkgGuiIcon 		= "Tag_GUIIcon";
		// PkgUIFolder ends in a slash, so Data/GUI/ plus t3UI.config gives Data/GUI/t3UI.config.
		// It is a separate string from the Data/GUI prefix that RegisterPath builds from
		// PkgRootPath and Path4UI. The two give the same folder but are not tied together.
		PkgUIFolder 	= "Data/GUI/";
		PkgUIConfig		= "t3UI.config";
        PkgUIIconConfig = "t3Icon.config";
		PkgConfigConfig = "game.config";
		PkgSheetConfig	= "sheet.config";
		PkgLangConfig	= "lang.config";
        PkgStringCacheConfig = "string.config";               // 字符串（HUD）文本表配置
        PkgSystemLangConfig = "systemLang.config";            // 控制语言输出的配置
        PkgBlockConfig = "block.config";
        PkgHeightConfig = "height.config";
		// Each call fills six placeholders in order. For NameSheetData that is Data, /, game, /,
		// sheets and .assetbundle, giving Data/game/sheets.assetbundle. Every alias here must be
		// new to PathFinder, because Add throws on a key that is already present.
		RegisterPath(NameSheetData, string.Format("{0}{1}{2}{3}{4}{5}",
		                                          PkgRootPath, Separator, Path4GameCfg, Separator, NameSheetData, PkgSuffix));
		RegisterPath(NameGameData, string.Format("{0}{1}{2}{3}{4}{5}",
		                                         PkgRootPath, Separator, Path4GameCfg, Separator, NameGameData, PkgSuffix));
		RegisterPath(NameLangWK, string.Format("{0}{1}{2}{3}{4}{5}",
		                                       PkgRootPath, Separator, Path4GameCfg, Separator, NameLangWK, PkgSuffix));
		RegisterPath(NameLangEN, string.Format("{0}{1}{2}{3}{4}{5}",
		                                       PkgRootPath, Separator, Path4GameCfg, Separator, NameLangEN, PkgSuffix));
		RegisterPath(NameLangDE, string.Format("{0}{1}{2}{3}{4}{5}",
		                                       PkgRootPath, Separator, Path4GameCfg, Separator, NameLangDE, PkgSuffix));
		RegisterPath(NameLangFR, string.Format("{0}{1}{2}{3}{4}{5}",
		                                       PkgRootPath, Separator, Path4GameCfg, Separator, NameLangFR, PkgSuffix));
		RegisterPath(NameLangRU, string.Format("{0}{1}{2}{3}{4}{5}",
		                                       PkgRootPath, Separator, Path4GameCfg, Separator, NameLangRU, PkgSuffix));
		RegisterPath(NameLangES, string.Format("{0}{1}{2}{3}{4}{5}",
		                                       PkgRootPath, Separator, Path4GameCfg, Separator, NameLangES, PkgSuffix));
		RegisterPath(NameLangCN, string.Format("{0}{1}{2}{3}{4}{5}",
		                                       PkgRootPath, Separator, Path4GameCfg, Separator, NameLangCN, PkgSuffix));

		// UI aliases use Path4UI and PkgUISuffix: NameUILogin becomes Data/GUI/PLo_Login.asset and
		// NameUIGray becomes Data/GUI/Gray.asset.
		RegisterPath(NameUILogin, string.Format("{0}{1}{2}{3}{4}{5}",
		                                        PkgRootPath, Separator, Path4UI, Separator, NameUILogin, PkgUISuffix));
		RegisterPath(NameUIToolTip, string.Format("{0}{1}{2}{3}{4}{5}",
		                                          PkgRootPath, Separator, Path4UI, Separator, NameUIToolTip, PkgUISuffix));
		RegisterPath(NameUICreatePlayer, string.Format("{0}{1}{2}{3}{4}{5}",
                                                       PkgRootPath, Separator, Path4UI, Separator, NameUICreatePlayer, PkgUISuffix));
        RegisterPath(NameUIGray, string.Format("{0}{1}{2}{3}{4}{5}",
                                               PkgRootPath, Separator, Path4UI, Separator, NameUIGray, PkgUISuffix));
		// icon
		RegisterPath(LoaingAtlasName1, string.Format("{0}{1}{2}{3}{4}{5}",
		                                            PkgRootPath, Separator, Path4Icon, Separator, LoaingAtlasName1, PkgUISuffix));
		// LoaingAtlasName2 gives Data/GUI/Icon/m002.asset. That makes fifteen registered aliases
		// in all: nine game-data, four UI and two icon.
		RegisterPath(LoaingAtlasName2, string.Format("{0}{1}{2}{3}{4}{5}",
		                                            PkgRootPath, Separator, Path4Icon, Separator, LoaingAtlasName2, PkgUISuffix));
	}

    /// <summary>
    /// Adds one alias. Dictionary.Add throws ArgumentException if the alias is already registered
    /// and ArgumentNullException if it is null, so re-registering an alias first needs it removed
    /// from PathFinder. A null path is accepted, and GetPath then cannot tell it apart from a
    /// missing alias.
    /// </summary>
    public static void RegisterPath(string alias, string path)
    {
        PathFinder.Add(alias, path);
    }

    /// <summary>
    /// Looks an alias up without throwing on a miss, so callers must check the result for null. A
    /// null alias still throws ArgumentNullException.
    /// </summary>
    public static string GetPath(string alias)
    {
        string path;
        // TryGetValue always assigns path, setting it to the string default null when the alias is
        // not registered.
        PathFinder.TryGetValue(alias, out path);
        return path;
    }
}
