/*
 * Loads and releases the client's static tables and per-session gameplay subsystems through one
 * lazily created shared instance. Init runs the configuration, localization, database, sheet and
 * dungeon loaders, then calls InitSysData to start systems such as quests, teams, menus, trade and
 * missions. Free tears this down in three passes: ClearStaticData, then ClearSysData for session
 * state, entities, inventories and pools, then ClearConfigData, which closes all windows, empties
 * the loaded tables and lowers the ScriptsLoader readiness flags. ConnectedInScence is a lighter
 * path that removes every entity except the user's own and stops dungeon rushing, releasing no
 * data or UI.
 */
using UnityEngine;
using FenteDex;
using Common;
using GalsaTix;
using ZenraLix;

public class T3MemoryManager
{
    /// <summary>
    /// Stays null until CreateInstance first runs, so GetInstance returns null before that.
    /// </summary>
    static T3MemoryManager smT3MemoryManager = null;

    public T3MemoryManager()
    {
    }

    /// <summary>
    /// Repeated calls return the same object rather than replacing it, so every caller shares one
    /// instance.
    /// </summary>
    public static T3MemoryManager CreateInstance()
    {
        if (smT3MemoryManager != null)
        {
            return smT3MemoryManager;
        }

        smT3MemoryManager = new T3MemoryManager();
        return smT3MemoryManager;
    }

    /// <summary>
    /// Never creates the instance; code that may run before CreateInstance gets null here.
    /// </summary>
    public static T3MemoryManager GetInstance()
    {
        return smT3MemoryManager;
    }

    /// <summary>
    /// Runs the static-data loaders in a fixed order and only then InitSysData, so the gameplay
    /// subsystems start after the tables, localization and database are set up.
    /// </summary>
    public void Init()
    {
        //<--------------------  Static Data Loading Begin  -------------------->

        ResourceConfigManager.instance.Init();
        UIResourceManager.instance.Init();

        // CharacterVersionManager is only created here, not initialized; ClearConfigData later
        // calls its Clear.
        Singleton<CharacterVersionManager>.CreateInstance();
        StringManagerParser.instance().Init();    
        UILocalization.instance.Init();
        Singleton < StoryManager>.GetInstance().Init();
        Singleton < StoryGuideManager>.GetInstance().Init();
        Singleton < GuideExManager>.GetInstance().Init();
        Singleton < ExpressionManager>.GetInstance().Init();
        Singleton < GuideManager>.GetInstance().Init();
        Singleton < NpcFuncManager>.GetInstance().Init();
        Singleton < AssistantManager>.GetInstance().Init();

        // ClearSysData clears only one branch of DBRoot, while ClearConfigData clears both of
        // these completely.
        RealSingleton<DBXMLManager>.GetInstance().Init();
        RSingleton<DBRoot>.GetInstance().Init();

        SceneManager.GetInstance().Init();

        HeadBarInfoDataManager.instance.Init();
        RSingleton<MessageCodeMgr>.GetInstance().Init();

        SheetManager.GetInstance().Init();

        // monster 
        Singleton < VisualSlotManager>.GetInstance().Init();

        RealSingleton<PhraseSheetManager>.GetInstance().Init();

        // dungeon info
        Singleton < DungeonManager>.GetInstance().Init();

        Singleton<CAttackListManager>.GetInstance().Init();

        Singleton<PetHouseManager>.GetInstance().Init();

        //<--------------------  Static Data Loading End  -------------------->

        InitSysData();
    }

    /// <summary>
    /// Most systems started here have a matching Clear or Reset in ClearSysData.
    /// </summary>
    public void InitSysData()
    {
        Singleton<GuideFx>.GetInstance().Init();
        // effect asyn load
        PoolManager.Instance.Init();
        Singleton<CustomManager>.GetInstance().OnInit();

        QuestManager.Instance().Init();
        TeamManager.GetInstance().Init();
        
        Singleton < ShortcutManager>.GetInstance().Init();

        Singleton < MountManager>.GetInstance().Init();

        FenteDex.MenuManager.GetInstance().Init();

        Singleton < TradeManager>.GetInstance().Init();

        Singleton < UIController>.GetInstance().Init();

        Singleton < UIUseFlag>.GetInstance().Init();

        Singleton < PhraseManager>.GetInstance().Init();

        Singleton < MagicWeaponManager>.GetInstance().Init();

        Singleton < AchievementManager>.GetInstance().Init();

        Singleton < LoginMissionManager>.GetInstance().Init();
        
        GrowUpMissionManager.GetInstance().Init();

        VipMissionManager.GetInstance().Init();

        RechargeMissionManager.GetInstance().Init();

        Singleton < ActivityManager>.GetInstance().Init();

        Singleton<TeamPvEManager>.GetInstance().Init();

        Singleton<DailyManager>.GetInstance().Init();

        Singleton<GemSlotManager>.GetInstance().Init();

        Singleton<VipManager>.GetInstance().Init();

        Singleton<InviteManager>.GetInstance().Init();

        Singleton<ShareManager>.GetInstance().Init();
    }

    /// <summary>
    /// ClearSysData runs before ClearConfigData, so its calls into GameUIManager and DBRoot happen
    /// while windows and database tables are still loaded.
    /// </summary>
    public void Free()
    {
        ClearStaticData();
        ClearSysData();
        ClearConfigData(true);
    }

    /// <summary>
    /// Frees only LoginManager; the tables loaded in Init are emptied by ClearConfigData instead.
    /// </summary>
    public void ClearStaticData()
    {
        Singleton < LoginManager>.GetInstance().Free();
    }

    /// <summary>
    /// Managers reached through an instance property are checked for null and skipped when absent;
    /// the Singleton, RealSingleton and RSingleton calls are made unconditionally.
    /// </summary>
    public void ClearConfigData(bool bExit = false)
    {
        if (GameUIManager.instance != null)
        {
            GameUIManager.instance.RemoveAllWindow();
        }

        if (ResourceConfigManager.instance != null)
        {
            ResourceConfigManager.instance.Clear();
        }

        if (UIResourceManager.instance != null)
        {
            UIResourceManager.instance.Clear();
        }

        if (UILocalization.instance != null)
        {
            UILocalization.instance.Clear();
        }

        if (SceneManager.GetInstance() != null)
        {
            SceneManager.GetInstance().Clear();
        }

        Singleton<CharacterVersionManager>.GetInstance().Clear();
        StringManagerParser.instance().Clear();
        Singleton < StoryManager>.GetInstance().Clear();
        Singleton < StoryGuideManager>.GetInstance().Clear();
        Singleton < GuideExManager>.GetInstance().Clear();
        Singleton < ExpressionManager>.GetInstance().Clear();
        Singleton < GuideManager>.GetInstance().Clear();

        HeadBarInfoDataManager.instance.Clear();
		ExUIRichStyle.Clear();
        RSingleton<MessageCodeMgr>.GetInstance().Clear();

        Singleton < DungeonManager>.GetInstance().Clear();

        Singleton<CAttackListManager>.GetInstance().Clear();

        if (SheetManager.GetInstance() != null)
        {
            SheetManager.GetInstance().Clear();
        }

        Singleton < VisualSlotManager>.GetInstance().Clear();

        RealSingleton<DBXMLManager>.GetInstance().Clear();
        RSingleton<DBRoot>.GetInstance().Clear();
		 
        // Marks message and database script loading as not done, matching the data just cleared.
        ScriptsLoader.mInitMsgDone = false;
        ScriptsLoader.mInitDBDone = false;

        // Runs last, once every manager above has been cleared.
        Singleton<GameStateManager>.GetInstance().Reset();
    }

    /// <summary>
    /// Drops per-session state (UI state, pending events, entities, inventories, quests, social and
    /// mission data, pooled objects) while keeping the configuration tables that ClearConfigData
    /// handles.
    /// </summary>
    public void ClearSysData()
    {
        GameUIManager.instance.ClearUIState();

        // prevent the event. that should include to the global state
        RealSingleton<ClientEventManager>.GetInstance().ClearProcessEvent();

        // Clears only branch 0 of DBRoot; the full DBRoot.Clear happens in ClearConfigData.
        RSingleton<DBRoot>.GetInstance().ClearBranch(0, false);
        // The user's database is cleared before all entities are removed.
        Singleton < EntityManager>.GetInstance().ClearUserDB();
        Singleton < EntityManager>.GetInstance().RemoveAllEntity();
        Singleton<Riches>.GetInstance().Clear();

        // Playing is switched off before the dungeon manager is reset.
        Singleton < DungeonManager>.GetInstance().SetPlaying(false);

        Singleton < DungeonManager>.GetInstance().ResetDungeonManager();

        Singleton < PhraseManager>.GetInstance().Clear();

        Singleton < FriendManager>.GetInstance().Clear();

        Singleton < FriendChatManager>.GetInstance().ReturnLoginClear();

        QuestManager.Instance().Clear();

        InventoriesManager.instance.ClearAllInventory();

        Singleton < VItemManager>.GetInstance().Clear();
        Singleton < UIUseFlag>.GetInstance().Clear();

        Singleton < ShortcutManager>.GetInstance().Clear();

        RealSingleton<PhraseSheetManager>.GetInstance().Clear();

        Singleton < MountManager>.GetInstance().Clear();

        FenteDex.MenuManager.GetInstance().Clear();

        Singleton < TradeManager>.GetInstance().Clear();

        Singleton<UIController>.GetInstance().Clear();

        UIResourceManager.instance.ReturnLoginClearAtlas();

        Singleton<EquipSuggestionManager>.GetInstance().Clear();

        Singleton<MagicWeaponManager>.GetInstance().Clear();
        Singleton<AchievementManager>.GetInstance().Clear();
        Singleton<LoginMissionManager>.GetInstance().Clear();
        GrowUpMissionManager.GetInstance().Clear();
        VipMissionManager.GetInstance().Clear();
        RechargeMissionManager.GetInstance().Clear();
        Singleton<ActivityManager>.GetInstance().Clear();
        Singleton<TeamPvEManager>.GetInstance().Clear();
        Singleton<DailyManager>.GetInstance().Clear();
        Singleton<GemSlotManager>.GetInstance().Clear();
        Singleton<PetHouseManager>.GetInstance().Clear();

        // remove all monsters
        Singleton<CharacterSpawnManager>.GetInstance().ClearAll(0);
        Singleton<SpawnDataManager>.GetInstance().Clear(0);

        // PoolManager is the only system in this method checked for null before clearing.
        if (PoolManager.Instance != null)
        {
            PoolManager.Instance.ClearAllCache(true);
        }
        Singleton<GameResourcePreLoader>.GetInstance().Reset();
        Singleton<DungeonRushManager>.GetInstance().Reset();

        Singleton<ChatManager>.GetInstance().Reset();

        UIPolishPcEx.ResetStaticInfo();
        Singleton<InviteManager>.GetInstance().Clear();
        Singleton<ShareManager>.GetInstance().Clear();

        Singleton<PvPManager>.GetInstance().Clear();
    }

    /// <summary>
    /// Keeps the user's own entity but removes all others and stops rushing, without touching data
    /// or UI.
    /// </summary>
    public void ConnectedInScence()
    {
        Singleton < EntityManager>.GetInstance().RemoveAllEntityNotUser();
        Singleton < DungeonRushManager>.GetInstance().RushStop();
    }
}
