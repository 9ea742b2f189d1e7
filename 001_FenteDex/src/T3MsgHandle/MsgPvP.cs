/*
 * Online 1v1 PvP: apply for and cancel matching, confirm or decline a found match. The server
 * answers with PVP:STATE, a byte code that PvPManager turns into its matching states.
 */
using System;
using Common;
using FenteDex;
using ZenraLix;

namespace T3MsgHandle
{
    /// <summary>
    /// Turns each PVP:STATE code into a PvPManager call and builds the four matching requests.
    /// </summary>
    public class MsgPvP : MsgSuperFather
    {
        // PVP:STATE codes
        public const byte PVP_ASK_OK = 0;               // 报名成功
        public const byte PVP_MATCH_OK = 1;             // 匹配成功,等待确认
        public const byte PVP_OTHER_CANCELED = 2;       // 对方取消
        public const byte PVP_OTHER_LATE_IN = 3;        // 对方迟到
        public const byte PVP_LATE_IN = 4;              // 我迟到
        public const byte PVP_REMATCHING = 5;           // 重新匹配

        public MsgPvP()
            : base()
        {
        }

        public override void RegisterMessageImpulsions()
        {
            // PVP:STATE is the only incoming message this class handles.
            AddMessageHandler("PVP:STATE", ImpulsePvPState);
        }

        private void ImpulsePvPState(ref BitMemStream impulse)
        {
            // The state is one byte. It stays 0 only if Serial leaves it unchanged, which would
            // then read as PVP_ASK_OK.
            byte state = 0;
            impulse.Serial(ref state);

            PvPManager pvp = Singleton<PvPManager>.GetInstance();
            // Each known code calls exactly one PvPManager method. Any value outside 0–5 falls to
            // default and is ignored without notice.
            switch (state)
            {
                case PVP_ASK_OK:
                    pvp.OnAskOk();
                    break;
                case PVP_MATCH_OK:
                    pvp.OnMatchOk();
                    break;
                case PVP_OTHER_CANCELED:
                    pvp.OnOtherMatchCanceled();
                    break;
                case PVP_OTHER_LATE_IN:
                    pvp.OnOtherLateIn();
                    break;
                case PVP_LATE_IN:
                    pvp.OnLateIn();
                    break;
                case PVP_REMATCHING:
                    pvp.OnReMatching();
                    break;
                default:
                    break;
            }
        }

        #region 请求对应关系

        /// <summary>
        /// Each message class keeps its own private helper for header-only requests, since the
        /// helper is private and cannot be shared.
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

        public static void AskForMatchPvP()
        {
            // Asks to join matching; the outcome comes back as a PVP:STATE code.
            SendEmpty("PVP:ASK_MATCH");
        }

        public static void CancleMatchPvP()
        {
            // Withdraws from matching; no payload is sent.
            SendEmpty("PVP:CANCEL_MATCH");
        }

        public static void OkInPvP()
        {
            // Confirms a match that was found.
            SendEmpty("PVP:OK_IN");
        }

        public static void CancleInPvP()
        {
            // Declines a match that was found.
            SendEmpty("PVP:CANCEL_IN");
        }

        #endregion
    }
}
