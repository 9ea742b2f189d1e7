/*
 * Mission requests: accept, hand in or abandon a quest, hand in growth, VIP, login, daily and achievement missions, join an
 * activity, the NPC talk choice, the start of the mission choice, and the lottery state.
 */
using System;
using Common;
using FenteDex;
using ZenraLix;

namespace T3MsgHandle
{
    /// <summary>
    /// This class handles no incoming messages; it only builds mission requests.
    /// </summary>
    public class MsgMission : MsgSuperFather
    {
        public MsgMission()
            : base()
        {
        }

        /// <summary>
        /// Left empty because no server message is routed to this class.
        /// </summary>
        public override void RegisterMessageImpulsions()
        {
        }

        #region 请求对应关系

        /// <summary>
        /// Shared body for every request whose payload is one uint after the message name. Nine
        /// public senders use it, and only the message name tells the server which kind of id it
        /// receives.
        /// </summary>
        private static void SendMissionId(string msgName, uint missionId)
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream(msgName, ref outStream))
            {
                // The payload is the uint alone, written straight after the header.
                outStream.Serial(ref missionId);
                PushToServer(outStream, false);
            }
        }

        /// <summary>
        /// Sends a message that carries the header only, with no payload.
        /// </summary>
        private static void SendEmpty(string msgName)
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream(msgName, ref outStream))
            {
                PushToServer(outStream, false);
            }
        }

        // 接任务
        public static void SendAcceptMission(uint missionId)
        {
            SendMissionId("MISSION:ACCEPT", missionId);
        }

        // 交任务
        public static void SendCommitMission(uint missionId)
        {
            SendMissionId("MISSION:COMMIT", missionId);
        }

        // 放弃任务
        public static void SendAbandonMission(uint missionId)
        {
            SendMissionId("MISSION:ABANDON", missionId);
        }

        // 成长任务领奖
        public static void SendCommitGrowUpMission(uint missionId)
        {
            SendMissionId("MISSION:COMMIT_GROWUP", missionId);
        }

        // VIP任务领奖
        public static void SendCommitVipMission(uint missionId)
        {
            SendMissionId("MISSION:COMMIT_VIP", missionId);
        }

        // 登录奖励领奖
        public static void SendCommitLoginMission(uint missionId)
        {
            SendMissionId("MISSION:COMMIT_LOGIN", missionId);
        }

        // 每日任务领奖
        public static void SendCommitDaily(uint missionId)
        {
            SendMissionId("MISSION:COMMIT_DAILY", missionId);
        }

        // 成就领奖
        public static void SendCommitAchievement(uint missionId)
        {
            SendMissionId("MISSION:COMMIT_ACHIEVEMENT", missionId);
        }

        // 参加活动: activity sheet id
        public static void SendJoinActivity(uint activitySheetId)
        {
            // The activity sheet id travels in the same single-uint slot as a mission id.
            SendMissionId("MISSION:JOIN_ACTIVITY", activitySheetId);
        }

        // NPC对话选项: the talk slot chosen
        public static void SendTalkTo(byte talkSlot)
        {
            // The talk slot is sent as one byte, so this request cannot go through SendMissionId,
            // whose payload is a uint.
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("MISSION:TALK_TO", ref outStream))
            {
                outStream.Serial(ref talkSlot);
                PushToServer(outStream, false);
            }
        }

        public static void SendStartChooseMission()
        {
            // Carries no payload; the request name alone starts the mission choice.
            SendEmpty("MISSION:START_CHOOSE");
        }

        public static void SendRequireLotteryState()
        {
            // Carries no payload; the request name alone asks for the lottery state.
            SendEmpty("MISSION:REQUIRE_LOTTERY_STATE");
        }

        #endregion
    }
}
