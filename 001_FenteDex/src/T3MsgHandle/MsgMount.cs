/*
 * Builds and sends the outgoing request that changes the active mount, reusing the shared client
 * output stream. It registers no handlers for incoming messages.
 */
using UnityEngine;
using ZenraLix;
using FenteDex;
namespace T3MsgHandle
{
    public class MsgMount : MsgSuperFather
    {
        #region Virtual FUNCTION

        public MsgMount()
            : base()
        {
        }

        public override void RegisterMessageImpulsions()
        {
        }

        #endregion

        #region 请求对应关系

        public static void SendChageActive(int index)
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;

            // The index is written and sent only when the header name is written to the stream.
            if ( Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream(NetMessageDefine.ANIMALS_MOUNT_ACTIVE ,  ref outStream) )
            {
                outStream.Serial(ref index);
                PushToServer(outStream, false);                    
            }
        }

        #endregion
    }
}
