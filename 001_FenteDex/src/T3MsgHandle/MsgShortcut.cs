/*
 * Builds and sends a shortcut update request on the shared client output stream. It registers no
 * handlers for incoming messages.
 */
using UnityEngine;
using ZenraLix;
using FenteDex;
namespace T3MsgHandle
{
    public class MsgShortcut : MsgSuperFather
    {
        #region Virtual FUNCTION

        public MsgShortcut()
            : base()
        {
            
        }

        public override void RegisterMessageImpulsions()
        {
        }

        #endregion

        #region 请求对应关系

        public static void SendUpdateShortcut( byte slot1, byte slot2, byte opt , uint sheetId , ushort param )
        {
            // The output stream is shared, so it is reset before each new message is written.
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;

			if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream (NetMessageDefine.MSG_OPT_SHORTCUT, ref outStream)) {
				// Fields go out as opt, slot1, slot2, sheetId, param, which is not the parameter
				// order.
				outStream.Serial (ref opt);
				outStream.Serial (ref slot1);
				outStream.Serial (ref slot2);
				outStream.Serial (ref sheetId);
				outStream.Serial (ref param);

				PushToServer (outStream, false);
			}
        }
        #endregion
    }
}
