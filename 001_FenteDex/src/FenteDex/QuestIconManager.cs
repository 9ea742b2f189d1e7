/*
 * Tracks which quest icon each NPC should show and wraps quest database branches in typed readers.
 * QuestIconManager keeps one CNPCMissionGiverDesc per NPC alias. Server updates go through
 * onReceiveMissionAvailabilityForThisChar, which stores state and position, sets the icon on the
 * entity if it is loaded, and posts GEUIRadarChangeEntityIcon. NPCs that spawn later get their
 * stored state in OnEntityAdded. Goals, Answer, Dialog and Talks each resolve leaf handles once in
 * Build and read live values through DBRoot on every getter call. Talks builds Dialogs, and each
 * Dialog builds its Answers.
 */
using System;
using System.Collections.Generic;
using Common;
using ZenraLix;

using T3MsgHandle;
using UnityEngine;
namespace FenteDex
{
    /// <summary>
    /// Per-NPC record of the last mission-giver state and icon position. _HasChanged tells whether
    /// the latest update altered the state.
    /// </summary>
    public class CNPCMissionGiverDesc
    {
        public TNPCMissionGiverState _MissionGiverState;
        private bool _HasChanged;

        public Vector2 _IconPos;

        public CNPCMissionGiverDesc()
        {
            // Stays AwaitingFirstData until the first update reaches
            // UpdateMissionAvailabilityForThisChar.
            _MissionGiverState = TNPCMissionGiverState.AwaitingFirstData;
            _HasChanged = false;
        }

        public TNPCMissionGiverState GetState()
        {
            return _MissionGiverState;
        }

        public bool HasChanged()
        {
            return _HasChanged;
        }

        public void SetChanged(bool changed)
        {
            _HasChanged = changed;
        }

        /// <summary>
        /// Compares before overwriting, so it returns true only when the state differs from the
        /// stored one. The position is replaced every time. Example: AwaitingFirstData then
        /// ListHasAvailableMission returns true, and a second identical update returns false.
        /// </summary>
        public bool UpdateMissionAvailabilityForThisChar(TNPCMissionGiverState state, Vector2 pos)
        {
            _HasChanged = state != _MissionGiverState;
            _MissionGiverState = state;
            _IconPos = pos;
            return _HasChanged;
        }
    };
    public class QuestIconManager
    {
        /// <summary>
        /// Keyed by NPC alias. OnEntityAdded looks entries up with the entity's GetNpcAlias.
        /// </summary>
        public Dictionary<uint, CNPCMissionGiverDesc> MissionGiverDescList = new Dictionary<uint, CNPCMissionGiverDesc>();

        public QuestIconManager()
        {
            // Each constructed instance registers its own handler. GetInstance creates the shared
            // one, so spawn events are handled only after it has been called.
            ClientEventManager.Instance.AddProcessFunction(GameEventID.GEUIAddEntity, new ClientEventManager.VoidDelegate(OnEntityAdded));
        }

        /// <summary>
        /// Parameter 0 is the entity slot and parameter 1 the sheet ID. Only NPC sheets whose
        /// entity is a CharacterEntity are handled. An alias with no stored state leaves the icon
        /// untouched.
        /// </summary>
        void OnEntityAdded(ClientEvent eve)
        {
            byte slot = 0;
            uint sheetID = 0;
            eve.GetParameter<byte>(ref slot, 0);
            eve.GetParameter<uint>(ref sheetID, 1);
            T3Sheets.EntitySheet sheet = SheetManager.GetInstance().GetSheetByID(sheetID);

            if (sheet == null)
            {
                UnityEngine.Debug.Log("can't find sheet id " + sheetID);
                return;
            }

            CharacterEntity charEntity = Singleton<EntityManager>.GetInstance().GetEntity(slot) as CharacterEntity;
            if (charEntity != null && sheet.mSheetType == T3Sheets.EntitySheet.SheetType.Npc)
            {
                bool isState = QuestIconManager.GetInstance().MissionGiverDescList.ContainsKey(charEntity.GetNpcAlias());
                if (isState)
                {
                    charEntity.SetQuestStateIcon((uint)QuestIconManager.GetInstance().MissionGiverDescList[charEntity.GetNpcAlias()].GetState());
                }
            }
        }

        public static uint EntityToAlias(EntityCL entity)
        {
            return entity.GetNpcAlias();
        }

        public static QuestIconManager Instance = null;
        public static QuestIconManager GetInstance()
        {
            if (Instance == null)
            {
                Instance = new QuestIconManager();
            }
            return Instance;
        }

        /// <summary>
        /// Alias and raw state of the most recent update. GetAlias and GetState return them whether
        /// or not that NPC is loaded.
        /// </summary>
        uint aliasNpc = 0;
        uint stateNpc = 0;
        /// <summary>
        /// Drops every stored state. aliasNpc and stateNpc keep their last values.
        /// </summary>
        public void clear()
        {
            MissionGiverDescList.Clear();
        }

        /// <summary>
        /// Server coordinates are converted with zero height, and the client X and Z become the
        /// stored Vector2. A new alias gets a fresh record, while an existing one is updated in
        /// place. The icon and radar event apply only when an entity with this alias is loaded. The
        /// result is always true.
        /// </summary>
        public bool onReceiveMissionAvailabilityForThisChar(uint alias, TNPCMissionGiverState state, int x, int y)
        {
            float pos_x = 0;
            float pos_y = 0;
            float pos_z = 0;
            GameClient.ServerPosToClientPos(x, y, 0, ref pos_x, ref pos_y, ref pos_z);
            Vector2 pos = new Vector2(pos_x, pos_z);
            bool containsKey = MissionGiverDescList.ContainsKey(alias);

            aliasNpc = alias;
            stateNpc = (uint)state;

            if (!containsKey)
            {
                CNPCMissionGiverDesc desc = new CNPCMissionGiverDesc();
                desc.UpdateMissionAvailabilityForThisChar(state, pos);
                MissionGiverDescList.Add(alias, desc);
            }
            else
            {
                CNPCMissionGiverDesc desc = MissionGiverDescList[alias];
                if (desc != null)
                {
                    desc.UpdateMissionAvailabilityForThisChar(state, pos);
                }
            }

            CharacterEntity charEntity = Singleton<EntityManager>.GetInstance().GetEntityByAlias(alias) as CharacterEntity;

            if (charEntity != null)
            {
                charEntity.SetQuestStateIcon((uint)state);

                // change director radar icon
                ClientEvent newevent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                // Skipped when CreateEvent returns null; the entity icon has already been set by
                // then.
                if (newevent != null)
                {
                    newevent.SetID(GameEventID.GEUIRadarChangeEntityIcon);
                    newevent.AddParameter(charEntity.GetSlot());
                    ClientEventManager.Instance.PushEvent(newevent);
                }
            }
            
            return true;
        }

        /// <summary>
        /// Wraps an icon name in a markup tag. States other than the three tested give an empty
        /// string.
        /// </summary>
        public string GetQuestIconImg(Common.EQuestState state)
        {
            string str = string.Empty;

            if (state == Common.EQuestState.PreReqWaitting)
            {
                str = "<I=0,16,14,0>Quest_Icon_canpick</I>";
            }
            else if (state == Common.EQuestState.PreReqDoneNotCommit)
            {
                str = "<I=0,16,14,0>Quest_Icon_cancommit</I>";
            }
            else if (state == Common.EQuestState.PreReqFailRunning)
            {
                str = "<I=0,16,14,0>Quest_Icon_ing</I>";
            }

            return str;
        }

        /// <summary>
        /// Uses the same icon names as GetQuestIconImg but without the tag, keyed by mission-giver
        /// state. Taken missions get the in-progress icon, available ones the pick icon, and
        /// finished ones the commit icon. Other states give an empty string.
        /// </summary>
        public string GetQuestSymbol(TNPCMissionGiverState state)
        {
            string str = string.Empty;

            if (state == TNPCMissionGiverState.ListHasAlreadyTakenMissions)
            {
                str = "Quest_Icon_ing";
            }
            else if (state == TNPCMissionGiverState.ListHasAvailableMission)
            {
                str = "Quest_Icon_canpick";
            }
            else if (state == TNPCMissionGiverState.ListHasAlreadyDoneMissions)
            {
                str = "Quest_Icon_cancommit";
            }

            return str;
        }

        public uint GetAlias()
        {
            return aliasNpc;
        }
        public uint GetState()
        {
            return stateNpc;
        }
    };
    // branch quest
    public class Goals
    {
        // leaf
        int mLeafText;
        int mLeafNpc;

        public Goals() { }
        /// <summary>
        /// Leaf handles are looked up by name once. An invalid branch returns false and leaves the
        /// handles at 0. Getters read the value on each call, so they follow later database
        /// changes.
        /// </summary>
        public bool Build(int branch)
        {
            if (!ZenraLix.DBRoot.CheckBranchNode(branch))
            {
                return false;
            }
            mLeafText = RSingleton<DBRoot>.GetInstance().GetLeaf(branch, ":TEXT");
            mLeafNpc = RSingleton<DBRoot>.GetInstance().GetLeaf(branch, ":NPC_ALIAS");
            return true;
        }

        public int GetLeafTextValue32()
        {
            return RSingleton<DBRoot>.GetInstance().GetValue32(mLeafText);
        }

        public int GetLeafNpcValue32()
        {
            return RSingleton<DBRoot>.GetInstance().GetValue32(mLeafNpc);
        }
    }

    public class Answer
    {
        // leaf
        int mLeafNextIndex;
        int mLeafFuncCode;
        int mLeafAnswerText;

        public Answer() { }
        /// <summary>
        /// Checks the branch and caches three leaf handles the same way Goals.Build does.
        /// </summary>
        public bool Build(int branch)
        {
            if (!ZenraLix.DBRoot.CheckBranchNode(branch))
            {
                return false;
            }
            mLeafNextIndex = RSingleton<DBRoot>.GetInstance().GetLeaf(branch, ":NEXT_INDEX");
            mLeafFuncCode = RSingleton<DBRoot>.GetInstance().GetLeaf(branch, ":FUNC_CODE");
            mLeafAnswerText = RSingleton<DBRoot>.GetInstance().GetLeaf(branch, ":ANSWER_TEXT");
            return true;
        }

        public int GetLeafNextIndexValue32()
        {
            return RSingleton<DBRoot>.GetInstance().GetValue32(mLeafNextIndex);
        }

        public int GetLeafFuncCodeValue32()
        {
            return RSingleton<DBRoot>.GetInstance().GetValue32(mLeafFuncCode);
        }

        public int GetLeafAnswerTextValue32()
        {
            return RSingleton<DBRoot>.GetInstance().GetValue32(mLeafAnswerText);
        }
    }

    /// <summary>
    /// Reads one dialog step: four leaves plus up to MISSIONS__TALK_DIALOG_ANSWERS_COUNT answer
    /// children.
    /// </summary>
    public class Dialog
    {
        // leaf
        int mLeafIndex;
        int mLeafPreIndex;
        int mLeafNpcTalkText;
        int mLeafWindowType;

        // branch
        public Answer[] mBranchAnswer = new Answer[ZenraLix.DBNodeCount.MISSIONS__TALK_DIALOG_ANSWERS_COUNT];

        public Dialog() { }
        public bool Build(int branch)
        {
            if (!ZenraLix.DBRoot.CheckBranchNode(branch))
            {
                return false;
            }

            ZenraLix.DBRoot dataBase = RSingleton<DBRoot>.GetInstance();
            mLeafIndex = dataBase.GetLeaf(branch, ":INDEX");
            mLeafPreIndex = dataBase.GetLeaf(branch, ":PREINDEX");
            mLeafNpcTalkText = dataBase.GetLeaf(branch, ":NPC_TALK_TEXT");
            mLeafWindowType = dataBase.GetLeaf(branch, ":WINDOW_TYPE");

            System.Text.StringBuilder desc = new System.Text.StringBuilder(32);
            // Children are named ANSWERS0, ANSWERS1 and so on. An invalid child leaves its array
            // slot null, so the array can have gaps.
            for (int i = 0; i < ZenraLix.DBNodeCount.MISSIONS__TALK_DIALOG_ANSWERS_COUNT; i++)
            {
                // Reset for each pass; without it, i = 1 would build ANSWERS0ANSWERS1.
                desc.Length = 0;
                desc.AppendFormat("{0}{1}", "ANSWERS", i.ToString());

                int t_child = dataBase.GetBranch(branch, desc.ToString());
                if (!ZenraLix.DBRoot.CheckBranchNode(t_child))
                {
                    continue;
                }

                mBranchAnswer[i] = new Answer();
                mBranchAnswer[i].Build(t_child);
            }

            return true;
        }

        public int GetLeafIndexValue32()
        {
            return RSingleton<DBRoot>.GetInstance().GetValue32(mLeafIndex);
        }

        public int GetLeafPreIndexValue32()
        {
            return RSingleton<DBRoot>.GetInstance().GetValue32(mLeafPreIndex);
        }

        public int GetLeafNpcTalkTextValue32()
        {
            return RSingleton<DBRoot>.GetInstance().GetValue32(mLeafNpcTalkText);
        }

        public int getLeafWindowTypeValue32()
        {
            return RSingleton<DBRoot>.GetInstance().GetValue32(mLeafWindowType);
        }
    }

    /// <summary>
    /// Top of the talk tree: two leaves plus up to MISSIONS__TALK_DIALOG_COUNT children named
    /// DIALOG0, DIALOG1 and so on. Each child is built down to its answers, and absent children
    /// stay null.
    /// </summary>
    public class Talks
    {
        // leaf
        int mLeafHasDialog;
        int mLeafTalkNpcAlias;
        // branch
        public Dialog[] mDialogs = new Dialog[ZenraLix.DBNodeCount.MISSIONS__TALK_DIALOG_COUNT];

        public Talks() { }
        public bool Build(int branch)
        {
            if (!ZenraLix.DBRoot.CheckBranchNode(branch))
            {
                return false;
            }
            ZenraLix.DBRoot dataBase = RSingleton<DBRoot>.GetInstance();
            mLeafHasDialog = dataBase.GetLeaf(branch, ":HAS_DIALOG");
            mLeafTalkNpcAlias = dataBase.GetLeaf(branch, ":TALK_NPC_ALIAS");

            System.Text.StringBuilder desc = new System.Text.StringBuilder(32);
            for (int i = 0; i < ZenraLix.DBNodeCount.MISSIONS__TALK_DIALOG_COUNT; i++)
            {
                desc.Length = 0;
                desc.AppendFormat("{0}{1}", "DIALOG", i.ToString());

                int t_child = dataBase.GetBranch(branch, desc.ToString());
                if (!ZenraLix.DBRoot.CheckBranchNode(t_child))
                {
                    continue;
                }
                mDialogs[i] = new Dialog();
                mDialogs[i].Build(t_child);
            }
            return true;
        }

        //get bool
        public bool GetLeafHasDialogBool()
        {
            return RSingleton<DBRoot>.GetInstance().GetValueBool(mLeafHasDialog);
        }

        public int GetLeafTalkNpcAliasValue32()
        {
            return RSingleton<DBRoot>.GetInstance().GetValue32(mLeafTalkNpcAlias);
        }
    }

    /// <summary>
    /// Holds leaf handles, not values. A handle of 0 counts as unset, and both getters then return
    /// 0 without reading the database.
    /// </summary>
    public class QuestItem
    {
        public int mSheetId;
        public int mQuantity;

        public QuestItem() { }
        public UInt32 getSheetId()
        {
            if (mSheetId != 0)
            {
                // The signed 32-bit value is cast to UInt32, so -1 would come back as 4294967295.
                return (UInt32)RSingleton<DBRoot>.GetInstance().GetValue32(mSheetId);
            }
            return 0;
        }
        public UInt32 getQuantity()
        {
            if (mQuantity != 0)
            {
                return (UInt32)RSingleton<DBRoot>.GetInstance().GetValue32(mQuantity);
            }
            return 0;
        }
    }
}
