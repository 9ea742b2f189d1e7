/*
 * Gifts: ask for the list of gift activities and claim one. PRESENT:LIST answers with the list,
 * which PresentManager reads.
 */
using System;
using Common;
using FenteDex;
using ZenraLix;

namespace T3MsgHandle
{
    /// <summary>
    /// Routes the present list to PresentManager and builds the two present requests.
    /// </summary>
    public class MsgPresent : MsgSuperFather
    {
        public MsgPresent()
            : base()
        {
        }

        public override void RegisterMessageImpulsions()
        {
            // Only PRESENT:LIST is handled here; the answer to PRESENT:GET is not routed through
            // this class.
            AddMessageHandler("PRESENT:LIST", ImpulsePresentList);
        }

        private void ImpulsePresentList(ref BitMemStream impulse)
        {
            // The stream goes to PresentManager unread, so the whole payload is parsed there.
            Singleton<PresentManager>.GetInstance().ImpulsePersentList(ref impulse);
        }

        #region 请求对应关系

        public static void SendGetPresentList()
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            // The list request carries no payload.
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("PRESENT:REQUIRE_LIST", ref outStream))
            {
                PushToServer(outStream, false);
            }
        }

        // 领取礼包: activity id
        public static void SendGetPresent(uint activeId)
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("PRESENT:GET", ref outStream))
            {
                // The activity id is sent as one uint.
                outStream.Serial(ref activeId);
                PushToServer(outStream, false);
            }
        }

        #endregion
    }
}
