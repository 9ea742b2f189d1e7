/*
 * Handles dungeon messages from the server and builds the dungeon requests sent to it. Incoming
 * handlers read fields in a fixed order and hand them to DungeonManager, DungeonRushManager,
 * DungeonRankManager or GameClient, then raise UI events through ClientEventManager. Behaviour
 * splits on Global.IsMainClient: the main client shows windows, while any other client acts on its
 * own by requesting a start, selecting the reward or leaving the dungeon. Every sender reuses the
 * shared MsgClient.mOutMsg buffer by resetting it and writing the message name. It sends only if
 * that name is defined and otherwise just logs the name.
 */
using UnityEngine;
using System;
using ZenraLix;
using FenteDex;
using Common;

namespace T3MsgHandle
{
    class MsgDungeon : MsgSuperFather
    {
        public MsgDungeon()
        {
        }
        public override void RegisterMessageImpulsions()
        {
            AddMessageHandler("DUNGN:LIST_INFO", ImpulseDungeonRecordInfo);
            AddMessageHandler("DUNGN:STAT", ImpulseDungeonStat);
            AddMessageHandler("DUNGN:SCORE", ImpulseDungeonScore);
            AddMessageHandler("DUNGN:PVP_SCORE", ImpulsePvPScore);
            AddMessageHandler("DUNGN:ERROR", ImpulseDungeonError);
            AddMessageHandler("DUNGN:REWARD", ImpulseDungeonReward);
            AddMessageHandler("DUNGN:RUN", ImpulseDungeonRunning);
            AddMessageHandler("DUNGN:DUNGEON_RUSH_INFO", ImpulseDungeonRush);
            AddMessageHandler("DUNGN:DUN_RANK_INFO", ImpulsedungeonRank);
            AddMessageHandler("DUNGN:GETSPOILS", ImpulseGetSpoils); 
        }

        public static void ImpulseDungeonRunning(ref BitMemStream impulse)
        {
            UInt32 SheetID = 0;
            UInt32 RemainTime = 0;
            bool isPlaying = true;
            bool IsPvP = false;
            UInt32 getter = 0;

            // Fields are read in this order: sheet id, playing flag, remaining time, PvP flag and
            // dungeon type value.
            impulse.Serial(ref SheetID);
            impulse.Serial(ref isPlaying);
            impulse.Serial(ref RemainTime);
            impulse.Serial(ref IsPvP);
            impulse.Serial(ref getter);

            TDungeonType dunType = TDungeonType.Unknown;
            // Only values 0 to 5 are cast to TDungeonType; any other value, such as 9, leaves the
            // type as Unknown.
            if (getter < 6u)
            {
                dunType = (TDungeonType)getter;
            }
            // The remaining time is set on the current statistics object before ResetStatistics is
            // called with the new sheet id.
            DungeonManager.Instance.GetStatistics().SetTimeRemaining( RemainTime );
            DungeonManager.Instance.SetPlaying(isPlaying);
            DungeonManager.Instance.ResetStatistics(SheetID);
            DungeonManager.Instance.SetPvP(IsPvP);
            DungeonManager.Instance.SetDunType(dunType);

            // On the main client, two UI events announce the stat and run changes. CreateEvent can
            // return null, and in that case that event is simply not pushed.
            if (Global.IsMainClient())
            {
                ClientEvent e = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                if (e != null)
                {
                    e.SetID(Common.GameEventID.GEUIDungeonStatChanged);
                    RealSingleton<ClientEventManager>.GetInstance().PushEvent(e);
                }

                e = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                if (e != null)
                {
                    e.SetID(Common.GameEventID.GEUIDungeonRunChanged);
                    RealSingleton<ClientEventManager>.GetInstance().PushEvent(e);
                }
            }
            else
            {
                // A non-main client requests the start by itself, and only while the dungeon is
                // reported as playing.
                if (isPlaying)
                {
                    MsgClient.RequestFbStart();
                }
            }

            // Matching is cancelled on both client kinds, after the run state has been applied.
            TeamPvEManager.Instance.CancleAllMatching();
        }

        public static void ImpulseDungeonRecordInfo(ref BitMemStream impulse)
        {
            DungeonManager.Instance.SerialAllDungeonRecords(ref impulse);

            // firstOpenMap is cleared by the first record list, so the selection window can open
            // at most once, and it stays closed if a dungeon is already being played.
            if (DungeonManager.Instance.firstOpenMap)
            {
                DungeonManager.Instance.firstOpenMap = false;
                if (!DungeonManager.Instance.DungeonPlaying())
                {
                    GameUIManager.instance.ShowWindow(ClientWndName.PDS_DungeonSelect);
                }
            }
        }

        public static void ImpulseDungeonStat(ref BitMemStream impulse)
        {
            DungeonStatistics stat = DungeonManager.Instance.GetStatistics();
            // Statistics are decoded into the existing object, and then listeners are told it
            // changed.
            stat.SerialStatInfo(ref impulse);

            ClientEvent e = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (e != null)
            {
                e.SetID(Common.GameEventID.GEUIDungeonStatChanged);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(e);
            }
        }

        public static void ImpulseDungeonError(ref BitMemStream impulse)
        {
            GameUIManager.instance.ShowWindow(ClientWndName.PCF_CalculateFail);
        }

        public static void ImpulsePvPScore(ref BitMemStream impulse)
        {
            DungeonManager.Instance.SerialPvPStatics(ref impulse);
            ClientEvent LE = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (LE != null)
            {
                // The timelock holds the athletics-end window back until Setting.PvPCalcDelay
                // seconds after the current game time.
                LE.SetTimelock(UnityEngine.Time.time + xyjClient.Setting.PvPCalcDelay);
                LE.SetID(Common.GameEventID.GEShowWindow);
                LE.AddParameter(ClientWndName.PAE_AthleticsEnd);
                RealSingleton<ClientEventManager>.Instance.PushEvent(LE);
            }
        }

        public static void ImpulseDungeonScore(ref BitMemStream impulse)
        {
            bool IsValid = false;
            bool IsCompleted = false;

            // The dungeon is marked finished before any score data is read, whether or not the
            // result turns out valid.
            DungeonManager.Instance.SetDungeonFinished(true);

            DungeonStatistics stat = DungeonManager.Instance.GetStatistics();
            // Read order: final score, reward info, statistics and a valid flag. A completed flag
            // follows only if the result is valid, and the dungeon records follow only if it is
            // completed.
            stat.SerialFinalScore(ref impulse);
            DungeonManager.Instance.SerialRewardInfo(ref impulse);

            DungeonManager.Instance.GetStatistics().SerialStatInfo(ref impulse);
            impulse.Serial(ref IsValid);
            if (IsValid)
            {
                impulse.Serial(ref IsCompleted);
                if (IsCompleted)
                {
                    DungeonManager.Instance.SerialDungeonRecords(ref impulse);
                }
            }
            // With a valid result, the main client shows the calculation window after a 3.5 second
            // timelock. Other clients send the reward selection themselves and then leave.
            if (IsValid)
            {
                if (Global.IsMainClient())
                {
                    ClientEvent le = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                    if (le != null)
                    {
                        le.SetTimelock(UnityEngine.Time.time + 3.5f);
                        le.SetID(Common.GameEventID.GEShowWindow);
                        le.AddParameter(ClientWndName.PCC_Calculate);
                        RealSingleton<ClientEventManager>.Instance.PushEvent(le);
                    }
                }
                else
                {
                    SendSelectReward();
                    DungeonManager.Instance.LeaveDungeon();
                }
            }
            else
            {
                // With an invalid result, the main client shows the failure window and other
                // clients simply leave.
                if (Global.IsMainClient())
                {
                    GameUIManager.instance.ShowWindow(ClientWndName.PCF_CalculateFail);
                }
                else
                {
                    DungeonManager.Instance.LeaveDungeon();
                }
            }
        }

        public static void ImpulseDungeonReward(ref BitMemStream impulse)
        {
            // The payload is not read; this message only opens the reward window.
            ClientEvent le = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (le != null)
            {
                le.SetID(Common.GameEventID.GEShowWindow);
                le.AddParameter(ClientWndName.PRW_Reward);
                RealSingleton<ClientEventManager>.Instance.PushEvent(le);
            }
        }

        public static void ImpulseDungeonRush(ref BitMemStream impulse)
        {
            if (impulse == null) return;
            byte infoType = 0;
            // The first byte selects the rush info type, and the rest of the stream is decoded by
            // the rush manager.
            impulse.Serial(ref infoType);
            TDungeonRushInfoType dungeonRushType = (TDungeonRushInfoType)infoType;
            DungeonRushManager.Instance.OnImpulseDungeonRushInfo(dungeonRushType, ref impulse);
        }
        public static void ImpulseGetSpoils(ref BitMemStream impulse)
        {
            if (impulse == null) return;
            // The whole spoils payload is decoded by GameClient.SerialGamble.
            GameClient.Instance.SerialGamble(ref impulse);
        }

        public static void ImpulsedungeonRank(ref BitMemStream impulse)
        {
            DungeonRankManager.Instance.OnImpulseDunRankInfo(ref impulse);
        }

        public static void SendGetDungeonList()
        {
            BitMemStream bmsOut = MsgClient.mOutMsg;
            bmsOut.Reset();
            string impulseId = "DUNGN:GET_LIST";
            if (GenericXmlMsgHeaderManager.Instance.PushNameToStream(impulseId, ref bmsOut))
            {
                // After the name, the list request carries a single 32-bit zero.
                UInt32 getter = 0;
                bmsOut.Serial(ref getter);
                PushToServer(bmsOut);
            }
            else
            {
                // When the name is not defined, nothing is sent and the buffer is left with
                // whatever was written so far.
                DebugLog.Log("Msg definition:" + impulseId + " does not exist.");
            }
        }

        public static void SendEnterDungeon(UInt32 sheet, byte difficulty = 0, ulong magicWeaponId = 0)
        {
            BitMemStream bmsOut = MsgClient.mOutMsg;
            bmsOut.Reset();
            string impulseId = "DUNGN:ENTER";
            if (GenericXmlMsgHeaderManager.Instance.PushNameToStream(impulseId, ref bmsOut))
            {
                // Written as sheet id, one-byte difficulty and then the 64-bit weapon id.
                // Difficulty and weapon id default to 0 when the caller omits them.
                bmsOut.Serial(ref sheet);
                bmsOut.Serial(ref difficulty);
                bmsOut.SerialUInt64(ref magicWeaponId);
                PushToServer(bmsOut);
            }
            else
            {
                DebugLog.Log("Msg definition:" + impulseId + " does not exist.");
            }
        }

        public static void SendLeaveDungeon()
        {
            BitMemStream bmsOut = MsgClient.mOutMsg;
            bmsOut.Reset();
            string impulseId = "DUNGN:LEAVE";
            if (GenericXmlMsgHeaderManager.Instance.PushNameToStream(impulseId, ref bmsOut))
            {
                // The leave request has no body beyond the message name, and neither do restart
                // and reward selection.
                PushToServer(bmsOut);
            }
            else
            {
                DebugLog.Log("Msg definition:" + impulseId + " does not exist.");
            }
        }

        public static void SendRestartDungeon()
        {
            BitMemStream bmsOut = MsgClient.mOutMsg;
            bmsOut.Reset();
            string impulseId = "DUNGN:RESTART";
            if (GenericXmlMsgHeaderManager.Instance.PushNameToStream(impulseId, ref bmsOut))
            {
                PushToServer(bmsOut);
            }
            else
            {
                DebugLog.Log("Msg definition:" + impulseId + " does not exist.");
            }
        }

        public static void SendSelectReward()
        {
            BitMemStream bmsOut = MsgClient.mOutMsg;
            bmsOut.Reset();
            string impulseId = "DUNGN:SEL_RWD";
            if (GenericXmlMsgHeaderManager.Instance.PushNameToStream(impulseId, ref bmsOut))
            {
                PushToServer(bmsOut);
            }
            else
            {
                DebugLog.Log("Msg definition:" + impulseId + " does not exist.");
            }
        }

        public static void SendDungeonRushRequireTask(uint sheetId)
        {
            BitMemStream bmsOut = MsgClient.mOutMsg;
            bmsOut.Reset();
            string impulseId = "DUNGN:DUNGEON_RUSH";
            if (GenericXmlMsgHeaderManager.Instance.PushNameToStream(impulseId, ref bmsOut))
            {
                // Every rush request shares DUNGN:DUNGEON_RUSH and the same layout: a subtype byte
                // followed by two ints. Here those ints are the sheet id and a zero filler.
                int invaildInt = 0;
                byte infoType = (byte)TDungeonRushInfoMsgType.RUSH_REQUIRE_INFO;
                bmsOut.Serial(ref infoType);
                bmsOut.Serial(ref sheetId);
                bmsOut.Serial(ref invaildInt);
                PushToServer(bmsOut);
            }
            else
            {
                DebugLog.Log("Msg definition:" + impulseId + " does not exist.");
            }
        }

        public static void SendDungeonRushAddTask(uint sheetId, int times)
        {
            BitMemStream bmsOut = MsgClient.mOutMsg;
            bmsOut.Reset();
            string impulseId = "DUNGN:DUNGEON_RUSH";
            if (GenericXmlMsgHeaderManager.Instance.PushNameToStream(impulseId, ref bmsOut))
            {
                // Add and remove differ only in the subtype byte; both send the sheet id and the
                // number of times.
                byte infoType = (byte)TDungeonRushInfoMsgType.RUSH_ADD_TASK;
                bmsOut.Serial(ref infoType);
                bmsOut.Serial(ref sheetId);
                bmsOut.Serial(ref times);
                PushToServer(bmsOut);
            }
            else
            {
                DebugLog.Log("Msg definition:" + impulseId + " does not exist.");
            }
        }

        public static void SendDungeonRushRemoveTask(uint sheetId, int times)
        {
            BitMemStream bmsOut = MsgClient.mOutMsg;
            bmsOut.Reset();
            string impulseId = "DUNGN:DUNGEON_RUSH";
            if (GenericXmlMsgHeaderManager.Instance.PushNameToStream(impulseId, ref bmsOut))
            {
                byte infoType = (byte)TDungeonRushInfoMsgType.RUSH_REMOVE_TASK;
                bmsOut.Serial(ref infoType);
                bmsOut.Serial(ref sheetId);
                bmsOut.Serial(ref times);
                PushToServer(bmsOut);
            }
            else
            {
                DebugLog.Log("Msg definition:" + impulseId + " does not exist.");
            }
        }

        public static void SendDungeonRushStart()
        {
            BitMemStream bmsOut = MsgClient.mOutMsg;
            bmsOut.Reset();
            string impulseId = "DUNGN:DUNGEON_RUSH";
            if (GenericXmlMsgHeaderManager.Instance.PushNameToStream(impulseId, ref bmsOut))
            {
                byte infoType = (byte)TDungeonRushInfoMsgType.RUSH_START;
                // Start, force stop and clear take no arguments, so both int fields are sent as
                // zero to keep the shared layout.
                int invaildInt = 0;
                bmsOut.Serial(ref infoType);
                bmsOut.Serial(ref invaildInt);
                bmsOut.Serial(ref invaildInt);
                PushToServer(bmsOut);
            }
            else
            {
                DebugLog.Log("Msg definition:" + impulseId + " does not exist.");
            }
        }

        public static void SendDungeonRushForceStop()
        {
            BitMemStream bmsOut = MsgClient.mOutMsg;
            bmsOut.Reset();
            string impulseId = "DUNGN:DUNGEON_RUSH";
            if (GenericXmlMsgHeaderManager.Instance.PushNameToStream(impulseId, ref bmsOut))
            {
                byte infoType = (byte)TDungeonRushInfoMsgType.RUSH_FORCE_STOP;
                int invaildInt = 0;
                bmsOut.Serial(ref infoType);
                bmsOut.Serial(ref invaildInt);
                bmsOut.Serial(ref invaildInt);
                PushToServer(bmsOut);
            }
            else
            {
                DebugLog.Log("Msg definition:" + impulseId + " does not exist.");
            }
        }

        public static void SendDungeonRushClearTask()
        {
            BitMemStream bmsOut = MsgClient.mOutMsg;
            bmsOut.Reset();
            string impulseId = "DUNGN:DUNGEON_RUSH";
            if (GenericXmlMsgHeaderManager.Instance.PushNameToStream(impulseId, ref bmsOut))
            {
                byte infoType = (byte)TDungeonRushInfoMsgType.RUSH_CLEAR_TASKS;
                int invaildInt = 0;
                bmsOut.Serial(ref infoType);
                bmsOut.Serial(ref invaildInt);
                bmsOut.Serial(ref invaildInt);
                PushToServer(bmsOut);
            }
            else
            {
                DebugLog.Log("Msg definition:" + impulseId + " does not exist.");
            }
        }

        public static void SendDungeonLottery(int costType)
        {
            BitMemStream bmsOut = MsgClient.mOutMsg;
            bmsOut.Reset();
            string impulseId = "DUNGN:DUN_GAMBLE";
            if (GenericXmlMsgHeaderManager.Instance.PushNameToStream(impulseId, ref bmsOut))
            {
                // The type byte is always sent as 0, followed by the caller's cost type.
                byte dunType = 0;
                bmsOut.Serial(ref dunType);
                bmsOut.Serial(ref costType);
                PushToServer(bmsOut);
            }
            else
            {
                DebugLog.Log("Msg definition:" + impulseId + " does not exist.");
            }
        }

        public static void SendDungeonRank(uint sheetId)
        {
            BitMemStream bmsOut = MsgClient.mOutMsg;
            bmsOut.Reset();
            string impulseId = "DUNGN:DUN_RANK";
            if (GenericXmlMsgHeaderManager.Instance.PushNameToStream(impulseId, ref bmsOut))
            {
                // Only the sheet id follows the name; the answer comes back through
                // DUNGN:DUN_RANK_INFO.
                bmsOut.Serial(ref sheetId);
                PushToServer(bmsOut);
            }
            else
            {
                DebugLog.Log("Msg definition:" + impulseId + " does not exist.");
            }
        }
    }
}
