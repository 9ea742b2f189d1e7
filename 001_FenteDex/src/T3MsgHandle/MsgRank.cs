/*
 * Binds the two rank messages from the server to RankManager and sends the request for fresh
 * lists. Each handler only forwards the stream, so all parsing happens in RankManager.
 */
using FenteDex;
using T3MsgHandle;

using ZenraLix;

namespace T3MsgHandle
{
    class MsgRank : MsgSuperFather
    {
        public MsgRank()
        {
        }

        public override void RegisterMessageImpulsions()
        {
            this.AddMessageHandler("RANK:RANKCHANGED", ImpulseRankChanged);
            this.AddMessageHandler("RANK:CHARRANK", ImpulseCharRank);
        }

        private void ImpulseRankChanged(ref BitMemStream impulse)
        {
            Singleton<RankManager>.GetInstance().RecievedNewRankList(ref impulse);
        }
        private void ImpulseCharRank(ref BitMemStream impulse)
        {
            Singleton<RankManager>.GetInstance().ReceivedPeerRankList(ref impulse);
        }

        public static void RequireRankList()
        {
            // The shared outgoing stream is reset first so that nothing from an earlier message
            // goes out with this one. The request is sent only if the header name was written.
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("RANK:REQUIRE", ref outStream))
            {
                MsgSuperFather.PushToServer(outStream, false);
            }
        }
    }
}
