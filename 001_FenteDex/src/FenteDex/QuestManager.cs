/*
 * Keeps the client's copies of four server quest lists (accepted, temporary choice slots,
 * not-yet-accepted and campaigns) as QuestInfo arrays built from matching DBRoot branches, and
 * handles quest client events. Init registers the handlers and calls Clear, which nulls the arrays
 * and wipes the server branches; Load must run before any lookup, building every slot and
 * attaching DB observers. For an NPC conversation, OnShowTalk scans the temporary slots to pick a
 * dialogue, and NotifyTalk pushes GEUINpcTalkOpen, which RegistTalkIndex also handles to record
 * the pick. The ById helpers map a quest ID or slot index to a QuestInfo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZenraLix;
using Common;

namespace FenteDex
{
    public partial class QuestManager
    {
        /// <summary>
        /// Quest ID meaning no quest; Clear resets mCurShowQuestId to this value.
        /// </summary>
        public const uint InvalidQuestId = 0;
        public static int MaxTraceNum = 15;//最多跟踪15个任务
        /// <summary>
        /// Equal to the campaign branch size, so the Campaigns array, Load and the GetQuest bounds
        /// all use the same count.
        /// </summary>
        public static int MaxCampaignsNum = DBNodeCount.CAMPAIGNS__COUNT;		//最大战役任务数
        /// <summary>
        /// Set by OnShowQuestInfo together with mState just before the PQU_Quest window opens.
        /// </summary>
        public uint mCurShowQuestId;
        // current quest                                                 
        public EQuestListState mState = EQuestListState.Invalid;
        /// <summary>
        /// Set true by Clear and ClearQuestDB after quest data is dropped; nothing here sets it
        /// back to false.
        /// </summary>
        public bool mReloadQuestPanel = true;
        /// <summary>
        /// Guards Load so the arrays are built and observers attached only once, until Clear resets
        /// it.
        /// </summary>
        bool mIsLoad;
        /// <summary>
        /// Slot in TempQuests named by the last GEUpdateQuestInfo or GEUINpcTalkOpen event; -1
        /// means none.
        /// </summary>
        int mTempSlot = -1;
        int mQuestId = -1;

        int mCurrentQuestListState = -1;	//音乐小精灵使用
        int mCurrentTalkIndex = -1;   //音乐小精灵使用
        /// <summary>
        /// Sheet names tested by missionActived; cleared by Clear and exposed through
        /// collectionSheets for callers to fill.
        /// </summary>
        List<string> mCollectionSheets = new List<string>();

        /// <summary>
        /// Observer for the whole CHOOSE_MISSIONS branch; missionObs and unacceptedQuestObs are
        /// attached per slot in WatchMissionDB.
        /// </summary>
        QuestListDBObserver missionListObs = new QuestListDBObserver();
        QuestUnacceptedObserver unacceptedQuestObs = new QuestUnacceptedObserver();
        QuestDbObserver missionObs = new QuestDbObserver();

        /// <summary>
        /// These first arrays do not last: Init calls Clear, which sets all four to null, and Load
        /// allocates fresh ones.
        /// </summary>
        public QuestInfo[] TempQuests = new QuestInfo[DBNodeCount.CHOOSE_MISSIONS__COUNT];
        public QuestInfo[] AcceptedQuests = new QuestInfo[DBNodeCount.MISSIONS__COUNT];
        public QuestInfo[] UnacceptedQuests = new QuestInfo[DBNodeCount.UNACCEPTED_MISSIONS__COUNT];
        public QuestInfo[] Campaigns = new QuestInfo[MaxCampaignsNum];

        public int TempSlot
        {
            get { return mTempSlot; }
        }
        public int QuestId
        {
            get { return mQuestId; }
            set { mQuestId = value; }
        }

        public int CurrentQuestListState
        {
            get { return mCurrentQuestListState; }
            set { mCurrentQuestListState = value; }
        }
        public int CurrentTalkIndex
        {
            get { return mCurrentTalkIndex; }
            set { mCurrentTalkIndex = value; }
        }
        public List<string> collectionSheets
        {
            get { return mCollectionSheets; }
        }

        static QuestManager mInstance = null;
        /// <summary>
        /// Lazy singleton: the first call creates the instance and later calls return it;
        /// OnShowTalk and GetShowQuest read the lists through it.
        /// </summary>
        public static QuestManager Instance()
        {
            if (mInstance == null)
            {
                mInstance = new QuestManager();
            }
            return mInstance;
        }
        //本地临时存取变量

        int mLocalQuestList = -1;
        /// <summary>
        /// Last list code received by SelectLocalQuest; 2 and 3 select the unaccepted and campaign
        /// lists, any other value the accepted list.
        /// </summary>
        public int LocalQuestList
        {
            get { return mLocalQuestList; }
        }
        int mLocalSlot = -1;
        public int LocalSlot
        {
            get { return mLocalSlot; }
        }

        /// <summary>
        /// Returns true when sheetName is in the collection list; a non-empty list also logs its
        /// first entry on every call.
        /// </summary>
        public bool missionActived(string sheetName)
        {

            if (mCollectionSheets.Count != 0)
            {
                Debug.Log(mCollectionSheets[0]);
            }
            if (mCollectionSheets.Contains(sheetName))
            {
                return true;
            }
            return false;
        }



        /// <summary>
        /// Handles GEUIAcceptedQuestInfo: parameter 0 is the list code and parameter 1 the slot.
        /// Example: list 3, slot 4 stores both and sets the current list state to Campaigns; list 0
        /// or 1 leaves AcceptedQuests.
        /// </summary>
        public void SelectLocalQuest(ClientEvent eve)
        {
            eve.GetParameter<int>(ref mLocalQuestList, 0);//当前任务类型
            eve.GetParameter<int>(ref mLocalSlot, 1);//当前任务类型中的slot

            // Accepted is the default; only codes 2 and 3 override it below.
            mCurrentQuestListState = (int)EQuestListState.AcceptedQuests;  // 0 当前任务，1 可接任务


            if (mLocalQuestList == 2)
                mCurrentQuestListState = (int)EQuestListState.UnacceptedQuests;
            if (mLocalQuestList == 3)
                mCurrentQuestListState = (int)EQuestListState.Campaigns;
        }
        /// <summary>
        /// Handles GEUpdateQuestInfo: reads only parameter 1 as the temporary slot and switches the
        /// current list state to TempQuests.
        /// </summary>
        public void SelectTempQuest(ClientEvent eve)
        {
            eve.GetParameter<int>(ref mTempSlot, 1);  // index传上来0，1，2三个孔位	 交谈面板与任务面板打开

            mCurrentQuestListState = (int)EQuestListState.TempQuests;  // 可接任务
        }

        /// <summary>
        /// Handles GEUIShowQuestInfo: parameter 0 is the quest ID and parameter 1 the list state;
        /// both are stored in public fields before PQU_Quest opens.
        /// </summary>
        void OnShowQuestInfo(ClientEvent eve)
        {
            uint questid = 0;
            EQuestListState state = EQuestListState.Invalid;
            eve.GetParameter<uint>(ref questid, 0);
            eve.GetParameter<EQuestListState>(ref state, 1);

            mCurShowQuestId = questid;
            mState = state;

            GameUIManager.instance.ShowWindow("PQU_Quest", true, null);
        }

        /// <summary>
        /// Handles GEUINpcFillQuest. When xyjClient.Setting.Platform is 0 it scans the temporary
        /// slots in order and picks one dialogue by priority: a completable quest whose talk 2 has
        /// dialogue, then an accepted quest with a talk for the selected NPC, then a
        /// not-yet-available quest whose talk 0 has dialogue. Any other platform only opens the
        /// PNP_NPC window.
        /// </summary>
        public void OnShowTalk(ClientEvent eve)
        {
            if (xyjClient.Setting.Platform == 0)
            {
                //自动打开交谈面板，自动切换到可将的任务

                bool bTalkTrail = true;          //是否将任务放在固定栏
                int nMinIndex = -1;			// 6中任务的孔位 0,1,2,3,4,6	
                int nCurTalkIndex = -1; // 6中任务的对话的值
                // First slot holding an accepted quest with a talk for the selected NPC; unlike
                // the completable pick, the scan goes on after it is set.
                int nNpcCanTalkIndex = -1;
                // Slot of the first quest whose opening talk 0 has dialogue; the scan goes on
                // after it is set.
                int nCanAcceptIndex = -1;
                for (int nTempSlot = 0; nTempSlot < DBNodeCount.CHOOSE_MISSIONS__COUNT; ++nTempSlot)
                {
                    QuestInfo qi = Instance().TempQuests[nTempSlot];
                    if (qi == null || qi.GetIDValue32() == 0)
                        continue;

                    // Quests in the avaliable state never yield a dialogue here.
                    if (qi.GetStateValue32() == (int)Common.EMissionState.avaliable)
                    {
                        continue;
                    }
                    if (qi.GetStateValue32() == (int)Common.EMissionState.completable)
                    {
                        // Talks are read from the accepted-list copy found by ID; if there is none
                        // the whole method returns without opening any window.
                        QuestInfo tempquest = Instance().GetQuestInfoById((int)EQuestListState.AcceptedQuests, qi.GetIDValue32());
                        if (tempquest == null)
                        {
                            return;
                        }
                        // Talk index 2 is used for a completable quest; finding dialogue there
                        // ends the scan, since this case outranks the others.
                        bool bHasDialog = tempquest.mBranchTalks[2].GetLeafHasDialogBool();

                        if (bHasDialog)
                        {
                            nCurTalkIndex = 2;
                            bTalkTrail = false;
                            nMinIndex = nTempSlot;
                            // 优先级最高
                            break;
                        }
                    }
                    else if (qi.GetStateValue32() == (int)Common.EMissionState.accepted)
                    {

                        QuestInfo tempquest = Instance().GetQuestInfoById((int)EQuestListState.AcceptedQuests, qi.GetIDValue32());
                        if (tempquest == null)
                        {
                            return;
                        }
                        // Entity 0 is read as the player, whose Selection gives the entity ID of
                        // the targeted character.
                        UserEntity userEntity = Singleton<EntityManager>.GetInstance().GetEntity(0) as UserEntity;

                        CharacterEntity charEntity = Singleton<EntityManager>.GetInstance().GetEntity(userEntity.Selection) as CharacterEntity;
                        if (charEntity == null)
                        {
                            return;
                        }
                        uint NPCID = charEntity.GetNpcAlias();

                        // When the selected NPC is this quest's receiver, the slot adds no
                        // candidate.
                        if (tempquest.GetReceiverValue32() != NPCID)  // 不是交付任务的npc
                        {
                            // 执行任务对话，先找到提供任务完成的对话
                            for (int i = 3; i < DBNodeCount.MISSIONS__TALK_COUNT; ++i)
                            {
                                // Talk slots from index 3 upward are searched for one tied to this
                                // NPC's alias, and the first match ends the inner search. Example:
                                // talks 3 to 5 with a match on 4 set nCurTalkIndex to 4.
                                if (tempquest.mBranchTalks[i].GetLeafTalkNpcAliasValue32() == (int)charEntity.GetNpcAlias())
                                {
                                    if (nNpcCanTalkIndex == -1)
                                    {
                                        bTalkTrail = false;
                                        nNpcCanTalkIndex = nTempSlot;
                                        nCurTalkIndex = i;
                                    }
                                    break;
                                }
                            }

                        }
                    }
                    else if (qi.GetStateValue32() == (int)Common.EMissionState.unavaliable)
                    {
                        // A quest not yet available is offered when its talk 0 has dialogue;
                        // bTalkTrail stays true, so NotifyTalk sends flag 1.
                        bool bHasDialog = qi.mBranchTalks[0].GetLeafHasDialogBool();
                        if (bHasDialog && nNpcCanTalkIndex == -1 && nCanAcceptIndex == -1)
                        {
                            nCurTalkIndex = 0;
                            bTalkTrail = true;
                            nCanAcceptIndex = nTempSlot;
                        }
                        else
                        {
                            continue;
                        }


                    }
                }


                // Picks are applied in priority order, and each branch returns, so at most one
                // talk opens.
                if (nMinIndex != -1)
                {
                    NotifyTalk(bTalkTrail, Instance().TempQuests[nMinIndex].GetIDValue32(), nCurTalkIndex, nMinIndex);
                    return;
                }

                if (nNpcCanTalkIndex != -1)
                {
                    NotifyTalk(bTalkTrail, Instance().TempQuests[nNpcCanTalkIndex].GetIDValue32(), nCurTalkIndex, nNpcCanTalkIndex);
                    return;
                }
                if (nCanAcceptIndex != -1)
                {
                    NotifyTalk(bTalkTrail, Instance().TempQuests[nCanAcceptIndex].GetIDValue32(), nCurTalkIndex, nCanAcceptIndex);
                    return;
                }

                // No quest dialogue fits: open PQu3_Quest05 if it is not already open and ask for
                // the NPC menu to be filled.
                if (GameUIManager.instance.GetWindow("PQu3_Quest05") == null)
                    GameUIManager.instance.ShowWindow("PQu3_Quest05", true, null);

                ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                if (clientEvent != null)
                {
                    clientEvent.SetID(GameEventID.GEUINpcFillMenu);					// 填充NPC菜单
                    RealSingleton<ClientEventManager>.GetInstance().PushEvent(clientEvent);
                }
            }
            else
            {
                GameUIManager.instance.ShowWindow("PNP_NPC", true, null);
            }
        }

        /// <summary>
        /// Returns the TempQuests entry to show for the selected NPC, or null. A completable slot
        /// wins at once without any dialogue check; next comes the first accepted slot with a talk
        /// for this NPC; last an acceptable slot with dialogue at talk 0.
        /// </summary>
        public QuestInfo GetShowQuest()
        {

            int nCompleteIndex = -1;
            int nOtherIndex = -1;
            int nCanAccept = -1;
            bool bAcserted = false;
            for (int nTempSlot = 0; nTempSlot < DBNodeCount.CHOOSE_MISSIONS__COUNT; ++nTempSlot)
            {
                QuestInfo qi = Instance().TempQuests[nTempSlot];
                if (qi == null || qi.GetIDValue32() == 0)
                    continue;

                if (qi.GetStateValue32() == (int)Common.EMissionState.avaliable)
                {
                    continue;
                }
                if (qi.GetStateValue32() == (int)Common.EMissionState.completable)
                {
                    nCompleteIndex = nTempSlot;
                    break;
                }
                else if (qi.GetStateValue32() == (int)Common.EMissionState.accepted)
                {

                    QuestInfo tempquest = Instance().GetQuestInfoById((int)EQuestListState.AcceptedQuests, qi.GetIDValue32());
                    if (tempquest == null)
                    {
                        // A missing accepted copy, or no selected character, makes the whole
                        // search return null even if an earlier slot already matched.
                        return null;
                    }
                    UserEntity userEntity = Singleton<EntityManager>.GetInstance().GetEntity(0) as UserEntity;

                    CharacterEntity charEntity = Singleton<EntityManager>.GetInstance().GetEntity(userEntity.Selection) as CharacterEntity;
                    if (charEntity == null)
                    {
                        return null;
                    }
                    uint NPCID = charEntity.GetNpcAlias();

                    if (tempquest.GetReceiverValue32() != NPCID)  // 不是交付任务的npc
                    {
                        // 执行任务对话，先找到提供任务完成的对话
                        for (int i = 3; i < DBNodeCount.MISSIONS__TALK_COUNT; ++i)
                        {
                            if (tempquest.mBranchTalks[i].GetLeafTalkNpcAliasValue32() == (int)charEntity.GetNpcAlias())
                            {
                                if (nOtherIndex == -1)
                                {
                                    nOtherIndex = nTempSlot;
                                }
                            }
                        }
                    }
                }
                else if (qi.GetStateValue32() == (int)Common.EMissionState.unavaliable)
                {
                    bool bHasDialog = qi.mBranchTalks[0].GetLeafHasDialogBool();
                    // Among not-yet-available quests with dialogue, each later one replaces the
                    // pick until a Script-category quest is taken, which locks it. Example:
                    // dialogue at slots 1 (other), 3 (Script) and 5 (other) gives slot 3; with no
                    // Script quest, slot 5 would win.
                    if (bHasDialog && bAcserted == false)
                    {
                        if (qi.GetCategory() == EMissionCategory.Script)
                            bAcserted = true;
                        nCanAccept = nTempSlot;
                    }
                }
            }


            if (nCompleteIndex != -1)
            {
                return TempQuests[nCompleteIndex];
            }

            if (nOtherIndex != -1)
            {
                return TempQuests[nOtherIndex];
            }
            if (nCanAccept != -1)
            {
                return TempQuests[nCanAccept];
            }
            return null;
        }

        /// <summary>
        /// Names the quest for PQU_Quest (mCurShowQuestId; mState: the accepted list for a quest talked about as accepted or
        /// completable, else the temporary list), opens the quest window, then pushes GEUINpcTalkOpen with the trail flag
        /// as 0 or 1, the quest ID, the talk index and the slot; RegistTalkIndex, registered for the same event, reads
        /// parameters 1 to 3 back and opens the talk window PQu7_Quest07.
        /// </summary>
        void NotifyTalk(bool bTalkInTemp, int questId, int nCurrentTalkIndex, int tempSlot)
        {
            mCurShowQuestId = (uint)questId;
            mState = bTalkInTemp ? EQuestListState.TempQuests : EQuestListState.AcceptedQuests;
            GameUIManager.instance.ShowWindow("PQU_Quest", true, null);

            ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (clientEvent != null)
            {
                clientEvent.SetID(GameEventID.GEUINpcTalkOpen);
                if (bTalkInTemp == false)
                {
                    clientEvent.AddParameter(0);
                }
                else
                {
                    clientEvent.AddParameter(1);
                }
                clientEvent.AddParameter(questId);
                clientEvent.AddParameter(nCurrentTalkIndex);
                clientEvent.AddParameter(tempSlot);	// 记录随机任务孔位，用于玩家交任务时自己进行检测
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(clientEvent);
            }
        }


        /// <summary>
        /// Handles GEUINpcTalkOpen, so it also runs for talks pushed by NotifyTalk; parameter 0,
        /// the trail flag, is not read. The talk window opens when no talk is open (CurrentTalkIndex -1, as its OnClose
        /// leaves it): its OnShow fills the talk once, though a tap's two quest updates push the event twice.
        /// </summary>
        public void RegistTalkIndex(ClientEvent eve)
        {
            bool open = mCurrentTalkIndex == -1;
            mCurrentQuestListState = (int)EQuestListState.TempQuests;  // 可接任务
            eve.GetParameter<int>(ref mQuestId, 1);
            eve.GetParameter<int>(ref mCurrentTalkIndex, 2);
            eve.GetParameter<int>(ref mTempSlot, 3);	// 记录随机任务孔位，用于玩家交任务时自己进行检测
            if (open) GameUIManager.instance.ShowWindow("PQu7_Quest07", true, null);
        }

        /// <summary>
        /// Registers every handler, then calls Clear; the quest arrays are null afterwards until
        /// Load runs.
        /// </summary>
        public void Init()
        {
            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEAcceptedQuestUpdate, UpdateQuestList);
            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUnacceptedQuestUpdate, UpdateUnacQuestList);
            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GECampaignQuestUpdate, UpdateCampaignQuestList);
            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUpdateQuestInfo, SelectTempQuest);
            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUIAcceptedQuestInfo, SelectLocalQuest);
            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUINpcTalkOpen, RegistTalkIndex);
            // 收到这条消息的时候，说明是 NPC菜单中转站点击交谈菜单中的任务菜单
            // 这条信息是要求进行一次检测来决定打开第几次交谈，对话
            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUINpcFillQuest, OnShowTalk);
            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUIShowQuestInfo, OnShowQuestInfo);
            Clear();
        }

        /// <summary>
        /// Runs once per Clear: allocates fresh arrays, builds each from its server branch, then
        /// attaches observers. mIsLoad is set even when a branch or child is missing, in which case
        /// that array keeps null slots.
        /// </summary>
        public void Load()
        {
            if (mIsLoad)
                return;

            TempQuests =  new QuestInfo[DBNodeCount.CHOOSE_MISSIONS__COUNT];
            AcceptedQuests =  new QuestInfo[DBNodeCount.MISSIONS__COUNT];
            UnacceptedQuests =  new QuestInfo[DBNodeCount.UNACCEPTED_MISSIONS__COUNT];
            Campaigns = new QuestInfo[MaxCampaignsNum];
            
            InitMissionDb(ref AcceptedQuests, DBNodeCount.MISSIONS__COUNT, "MISSIONS");
            InitMissionDb(ref TempQuests, DBNodeCount.CHOOSE_MISSIONS__COUNT, "CHOOSE_MISSIONS");
            InitMissionDb(ref UnacceptedQuests, DBNodeCount.UNACCEPTED_MISSIONS__COUNT, "UNACCEPTED_MISSIONS");
            InitMissionDb(ref Campaigns, DBNodeCount.CAMPAIGNS__COUNT, "CAMPAIGNS");
            WatchMissionDB();
            mIsLoad = true;
        }
        /// <summary>
        /// Resets every cached value and nulls the four arrays, so lookups such as GetQuestInfoById
        /// need a Load first; it then clears the server quest branches.
        /// </summary>
        public void Clear()
        {
            mReloadQuestPanel = true;
            mTempSlot = -1;
            mQuestId = -1;
            mCurrentQuestListState = -1;	//音乐小精灵使用
            mCurrentTalkIndex = -1;
            mCollectionSheets.Clear();
            mLocalQuestList = -1;
            mLocalSlot = -1;

            mCurShowQuestId = 0;
            mState = EQuestListState.Invalid;
            TempQuests = null;
            AcceptedQuests = null;
            UnacceptedQuests = null;
            Campaigns = null;
            mIsLoad = false;

            ClearQuestDB();
        }

        /// <summary>
        /// Clears MISSIONS, UNACCEPTED_MISSIONS, CHOOSE_MISSIONS and CAMPAIGNS in that order; a
        /// missing branch stops the method, leaving the branches after it as they are and
        /// mReloadQuestPanel unset here.
        /// </summary>
        public void ClearQuestDB()
        {

            int nQuestBranch = DBRoot.GetInstance().GetServerDBBranch("MISSIONS");
            if (!DBRoot.CheckBranchNode(nQuestBranch))
                return;
            DBRoot.GetInstance().ClearBranch(nQuestBranch, true);

            int nUnacQuestBranch = DBRoot.GetInstance().GetServerDBBranch("UNACCEPTED_MISSIONS");
            if (!DBRoot.CheckBranchNode(nUnacQuestBranch))
                return;
            DBRoot.GetInstance().ClearBranch(nUnacQuestBranch, true);

            int nTempQuestBranch = DBRoot.GetInstance().GetServerDBBranch("CHOOSE_MISSIONS");
            if (!DBRoot.CheckBranchNode(nTempQuestBranch))
                return;
            DBRoot.GetInstance().ClearBranch(nTempQuestBranch, true);

            int camQuestBranch = DBRoot.GetInstance().GetServerDBBranch("CAMPAIGNS");
            if (!DBRoot.CheckBranchNode(camQuestBranch))
                return;
            DBRoot.GetInstance().ClearBranch(camQuestBranch, true);
            mReloadQuestPanel = true;
        }

        /// <summary>
        /// Creates a QuestInfo for slot i and builds it from the child branch named by i, such as
        /// "0". Returns false if the list or name is null, the branch is missing or a child is
        /// missing; on a missing child that new slot stays unbuilt and later slots stay null. Load
        /// ignores the result.
        /// </summary>
        bool InitMissionDb(ref QuestInfo[] questList, int listCount, string branchName)
        {
            if (questList == null || branchName == null)
                return false;
            DBRoot root = DBRoot.GetInstance();
            int nChildBranch = root.GetServerDBBranch(branchName);
            if (!DBRoot.CheckBranchNode(nChildBranch))
                return false;
            for (int i = 0; i < listCount; ++i)
            {
                questList[i] = new QuestInfo();
                int nQuestBranch = root.GetBranch(nChildBranch, i.ToString());
                if (!DBRoot.CheckBranchNode(nQuestBranch))
                    return false;
                questList[i].Build(nQuestBranch);
            }
            return true;
        }


        /// <summary>
        /// Attaches missionListObs to the CHOOSE_MISSIONS branch as a whole, missionObs to each
        /// existing MISSIONS slot and unacceptedQuestObs to each UNACCEPTED_MISSIONS slot; campaign
        /// slots get no observer. A missing CHOOSE_MISSIONS branch stops it after the first step.
        /// </summary>
        void WatchMissionDB()
        {
            DBRoot root = DBRoot.GetInstance();
            int nBranch = root.GetServerDBBranch("CHOOSE_MISSIONS");
            if (DBRoot.CheckBranchNode(nBranch))
                DBRoot.GetInstance().AddBranchObserver(nBranch, missionListObs);

            int nMissionBranch = root.GetServerDBBranch("MISSIONS");

            if (!DBRoot.CheckBranchNode(nBranch))
                return;
            for (int i = 0; i < DBNodeCount.MISSIONS__COUNT; ++i)
            {
                int nNodeChild = DBRoot.GetInstance().GetBranch(nMissionBranch, i.ToString());
                if (!DBRoot.CheckBranchNode(nNodeChild))
                    continue;
                DBRoot.GetInstance().AddBranchObserver(nNodeChild, missionObs);

            }


            int nUnacceptedBranch = root.GetServerDBBranch("UNACCEPTED_MISSIONS");


            if (!DBRoot.CheckBranchNode(nUnacceptedBranch))
                return;
            for (int i = 0; i < DBNodeCount.UNACCEPTED_MISSIONS__COUNT; ++i)
            {
                int nNodeChild = DBRoot.GetInstance().GetBranch(nUnacceptedBranch, i.ToString());
                DBRoot.GetInstance().AddBranchObserver(nNodeChild, unacceptedQuestObs);

            }
        }

        #region for DBobserver

        /// <summary>
        /// Handles GEAcceptedQuestUpdate: a non-zero leaf from parameter 0 is forwarded as
        /// GEUIUpdateTraceGoal; a zero leaf is ignored.
        /// </summary>
        void UpdateQuestList(ClientEvent eve)
        {
            int nLeaf = 0;
            eve.GetParameter<int>(ref nLeaf, 0);
            if (nLeaf == 0)
            {
                return;
            }
            ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (clientEvent != null)
            {
                clientEvent.SetID(GameEventID.GEUIUpdateTraceGoal);
                // List code 0, the accepted list, as in the SelectLocalQuest default.
                clientEvent.AddParameter(0);
                clientEvent.AddParameter(nLeaf);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(clientEvent);
            }
        }

        void UpdateUnacQuestList(ClientEvent eve)
        {
            int nLeaf = 0;
            eve.GetParameter<int>(ref nLeaf, 0);
            if (nLeaf == 0)
            {
                return;
            }
            ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (clientEvent != null)
            {
                clientEvent.SetID(GameEventID.GEUIUpdateTraceGoal);
                // List code 2, the code SelectLocalQuest maps to the unaccepted list.
                clientEvent.AddParameter(2);
                clientEvent.AddParameter(nLeaf);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(clientEvent);
            }
        }

        void OnQuestTracking(ClientEvent eve)
        {
        }

        void UpdateCampaignQuestList(ClientEvent eve)
        {
        }
        #endregion				     // for observer


        #region  ByID

        /// <summary>
        /// 通过任务ID获取QuestInfo
        /// id 入参出参
        /// </summary>
        /// <param name="type">EQuestListState 类型</param>
        /// <param name="Id">出参表示在任务列表对应类型中的索引（不是客户端ID）为-1就表示未找到对应任务， 入参表示任务频道（任务ID）</param>
        /// <returns>返回对应状态类型中的任务列表</returns>
        public QuestInfo QuestInfoById(int type,ref int Id)
        {
            // Id goes in as a quest ID and comes out as its slot index, or -1 when no slot
            // matches. Example: accepted slots with IDs 0, 105 and 212 and Id 212 return slot 2
            // and set Id to 2. Every slot of the chosen array must be non-null.
            EQuestListState state = (EQuestListState)type;
            switch (state)
            {
                case EQuestListState.AcceptedQuests:
                    for (int i = 0; i < AcceptedQuests.Length; ++i)
                    {
                        if (AcceptedQuests[i].GetIDValue32() == Id)
                        {
                            Id = i;
                            return AcceptedQuests[i];
                        }
                    }
                    break;
                case EQuestListState.TempQuests:
                    for (int i = 0; i < TempQuests.Length; ++i)
                    {
                        if (TempQuests[i].GetIDValue32() == Id)
                        {
                            Id = i;
                            return TempQuests[i];
                        }
                    }
                    break;
                case EQuestListState.UnacceptedQuests:
                    for (int i = 0; i < UnacceptedQuests.Length; ++i)
                    {
                        if (UnacceptedQuests[i].GetIDValue32() == Id)
                        {
                            Id = i;
                            return UnacceptedQuests[i];
                        }
                    }
                    break;
                case EQuestListState.Campaigns:
                    for (int i = 0; i < Campaigns.Length; ++i)
                    {
                        if (Campaigns[i].GetIDValue32() == Id)
                        {
                            Id = i;
                            return Campaigns[i];
                        }
                    }
                    break;
                default:
                    break;
            }
            Id = -1;
            return null;
        }

        /// <summary>
        /// 通过任务ID获取QuestInfo
        /// </summary>
        /// <param name="type">EQuestListState 类型</param>
        /// <param name="Id">任务ID</param>
        /// <returns>返回对应状态类型中的任务列表</returns>
        public QuestInfo GetQuestInfoById(int type,int Id)
        {
            // Same search as QuestInfoById without reporting the index; the first slot whose ID
            // matches wins, and an unknown type gives null.
            EQuestListState state = (EQuestListState)type;
            switch (state)
            {
                case EQuestListState.AcceptedQuests:
                    for (int i = 0; i < AcceptedQuests.Length; ++i)
                    {
                        if (AcceptedQuests[i].GetIDValue32() == Id)
                        {
                            return AcceptedQuests[i];
                        }
                    }
                    break;
                case EQuestListState.TempQuests:
                    for (int i = 0; i < TempQuests.Length; ++i)
                    {
                        if (TempQuests[i].GetIDValue32() == Id)
                        {
                            return TempQuests[i];
                        }
                    }
                    break;
                case EQuestListState.UnacceptedQuests:
                    for (int i = 0; i < UnacceptedQuests.Length; ++i)
                    {
                        if (UnacceptedQuests[i].GetIDValue32() == Id)
                        {
                            return UnacceptedQuests[i];
                        }
                    }
                    break;
                case EQuestListState.Campaigns:
                    for (int i = 0; i < Campaigns.Length; ++i)
                    {
                        if (Campaigns[i].GetIDValue32() == Id)
                        {
                            return Campaigns[i];
                        }
                    }
                    break;
                default:
                    break;
            }
            return null;
        }



        /// <summary>
        /// 通过任务列表的状态类型去获取任务列表
        /// </summary>
        /// <param name="type"> EQuestListState 类型</param>
        /// <returns>返回对应状态类型中的任务列表</returns>
        public QuestInfo[] GetQuestArrayByType(int type)
        {
            // Returns the live array, not a copy; null for an unknown type or between Clear and
            // Load.
            EQuestListState state = (EQuestListState)type;
            switch (state)
            {
                case EQuestListState.AcceptedQuests:
                    return AcceptedQuests;
                case EQuestListState.TempQuests:
                    return TempQuests;
                case EQuestListState.UnacceptedQuests:
                    return UnacceptedQuests;
                case EQuestListState.Campaigns:
                    return Campaigns;
                default:
                    break;
            }
            return null;
        }
        /// <summary>
        /// 通过任务状态类型和任务列表索引去获取指定任务
        /// </summary>
        /// <param name="type">EQuestListState中的任务状态类型</param>
        /// <param name="questIndex">任务列表索引（不是任务ID）</param>
        /// <returns>指定任务的QuestInfo</returns>
        public QuestInfo GetQuest(int type,int questIndex)
        {
            // questIndex is a slot position, checked against each list's own size, so an
            // out-of-range value gives null instead of throwing.
            EQuestListState state = (EQuestListState)type;
            switch (state)
            {
                case EQuestListState.AcceptedQuests:
                    if (questIndex < 0 || questIndex >= DBNodeCount.MISSIONS__COUNT)
                        return null;
                    return AcceptedQuests[questIndex];
                case EQuestListState.TempQuests:
                    if (questIndex < 0 || questIndex >= DBNodeCount.CHOOSE_MISSIONS__COUNT)
                        return null;
                    return TempQuests[questIndex];
                case EQuestListState.UnacceptedQuests:
                    if (questIndex < 0 || questIndex >= DBNodeCount.UNACCEPTED_MISSIONS__COUNT)
                        return null;
                    return UnacceptedQuests[questIndex];
                case EQuestListState.Campaigns:
                    if (questIndex < 0 || questIndex >= MaxCampaignsNum)
                        return null;
                    return Campaigns[questIndex];
                default:
                    break;
            }
            return null;
        }
        /// <summary>
        /// 通过任务状态类型和任务类型来获取第一个任务
        /// </summary>
        /// <param name="type">EQuestListState中的任务状态类型</param>
        /// <param name="category">任务类型（主、支线...）</param>
        /// <returns>返回QuestInfo任务或者null</returns>
        public QuestInfo GetFirstMissionByCategory(int type, EMissionCategory category)
        {
            // Walks slots in index order and returns the first whose category matches; an unknown
            // list type returns null on the first pass.
            EQuestListState state = (EQuestListState)type;
            for(uint i = 0;i<DBNodeCount.MISSIONS__COUNT;++i)
            {
                switch (state)
                {
                    case EQuestListState.AcceptedQuests:
                        if (AcceptedQuests[i].GetCategory() == category)
                        {
                            return AcceptedQuests[i];
                        }
                        break;
                    case EQuestListState.TempQuests:
                        if (i >= TempQuests.Length)
                            return null;
                        if (TempQuests[i].GetCategory() == category)
                        {
                            return TempQuests[i];
                        }
                        break;
                    case EQuestListState.UnacceptedQuests:
                        if (i >= UnacceptedQuests.Length)
                            return null;
                        if (UnacceptedQuests[i].GetCategory() == category)
                        {
                            return UnacceptedQuests[i];
                        }
                        break;
                    case EQuestListState.Campaigns:
                        if (i >= Campaigns.Length)
                            return null;
                        if (Campaigns[i].GetCategory() == category)
                        {
                            return Campaigns[i];
                        }
                        break;
                    default:
                        return null;
                }
            }

            return null;
        }

        #endregion

    }
}
