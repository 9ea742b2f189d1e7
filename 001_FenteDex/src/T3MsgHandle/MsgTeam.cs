/*
 * Handles one incoming team message and builds outgoing team requests. TEAM:INVITATION carries a
 * 32-bit id that opens the PAT_AgreeTeam window and is stored in TeamResponsePanel.NameId. Each
 * sender resets the shared MsgClient.mOutMsg buffer and writes the message name through
 * GenericXmlMsgHeaderManager. Requests that target a member then append a 32-bit data-set index
 * before pushing to the server. All senders share that single buffer, so they must run one at a
 * time. When the name is unknown they return without sending anything and without logging.
 */
using System;
using Common;
using FenteDex;
using ZenraLix;
using UnityEngine;

namespace T3MsgHandle
{
    public class MsgTeam : MsgSuperFather
    {
        #region 接收服务器消息（对应response）

        /// <summary>
        /// Static, so it can be wrapped in a MsgHeaderDelegate without an instance. The payload is
        /// a single uint32.
        /// </summary>
        public static void ImpulseInvited(ref BitMemStream impulse)
        {
            UInt32 nameId = 0;
            impulse.Serial(ref nameId);

            GameUIManager.instance.ShowWindow("PAT_AgreeTeam", true);
            // Stored after the window is shown and in a static field, so a second invitation
            // overwrites the id from the first.
            TeamResponsePanel.NameId = nameId;
        }

        #endregion            
        #region 发送消息（对应request）

        public static void Build()
        {
            // Name-only request: the body is the header alone, with no payload.
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("TEAM:BUILD", ref outStream))
            {
                MsgSuperFather.PushToServer(outStream, false);
            }
        }

        public static void Dismiss()
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("TEAM:DISMISS", ref outStream))
            {
                MsgSuperFather.PushToServer(outStream, false);
            }
        }

        /// <summary>
        /// Body layout is the header followed by the uint32 index. The same layout is used by
        /// JoinProposal, Apply, ApplyAccept, ApplyDecline and KickMember.
        /// </summary>
        public static void SetLeader(UInt32 dataSetIndex)
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("TEAM:SET_LEADER", ref outStream))
            {
                // The index must be written after the name, because the header occupies the start
                // of the reset buffer.
                outStream.Serial(ref dataSetIndex);
                MsgSuperFather.PushToServer(outStream, false);
            }
        }

        public static void Leave()
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("TEAM:LEAVE", ref outStream))
            {
                MsgSuperFather.PushToServer(outStream, false);
            }
        }

        public static void Join()
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("TEAM:JOIN", ref outStream))
            {
                MsgSuperFather.PushToServer(outStream, false);
            }
        }

        /// <summary>
        /// Sends the target's index, whereas Join sends no payload at all.
        /// </summary>
        public static void JoinProposal(UInt32 dataSetIndex)
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("TEAM:JOIN_PROPOSAL", ref outStream))
            {
                outStream.Serial(ref dataSetIndex);
                MsgSuperFather.PushToServer(outStream, false);
            }
        }


        /// <summary>
        /// Carries no index, unlike JoinProposal, so only the header is sent.
        /// </summary>
        public static void JoinPropersalDecline()
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("TEAM:JOIN_PROPOSAL_DECLINE", ref outStream))
            {
                MsgSuperFather.PushToServer(outStream, false);
            }
        }

        /// <summary>
        /// Header then uint32 index, as for the other targeted requests.
        /// </summary>
        public static void Apply(UInt32 dataSetIndex)
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("TEAM:APPLY", ref outStream))
            {
                outStream.Serial(ref dataSetIndex);
                MsgSuperFather.PushToServer(outStream, false);
            }
        }

        public static void ApplyAccept(UInt32 dataSetIndex)
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("TEAM:APPLY_ACCEPT", ref outStream))
            {
                outStream.Serial(ref dataSetIndex);
                MsgSuperFather.PushToServer(outStream, false);
            }
        }

        public static void ApplyDecline(UInt32 dataSetIndex)
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("TEAM:APPLY_DECLINE", ref outStream))
            {
                outStream.Serial(ref dataSetIndex);
                MsgSuperFather.PushToServer(outStream, false);
            }
        }

        /// <summary>
        /// The index names the member to remove; the layout is identical to ApplyAccept and differs
        /// only in message name.
        /// </summary>
        public static void KickMember(UInt32 dataSetIndex)
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("TEAM:KICK", ref outStream))
            {
                outStream.Serial(ref dataSetIndex);
                MsgSuperFather.PushToServer(outStream, false);
            }
        }

        // 加入到好友列表
        public static void AddFriend(byte index)
        {

        }

        // 拒接邀请
        public static void RefuseAll()
        {

        }

        // 队员跟随 
        public static void Follow()
        {

        }

        // 加入到不接收组队的名单
        public static void AddToIgnoreList()
        {

        }

        #endregion

        #region stand function

        public override void RegisterMessageImpulsions()
        {
            // The only incoming team message registered. Every other method in this class sends
            // rather than receives.
            AddMessageHandler("TEAM:INVITATION", new ZenraLix.MsgHeaderDelegate(ImpulseInvited));
        }
        #endregion

    }
}
