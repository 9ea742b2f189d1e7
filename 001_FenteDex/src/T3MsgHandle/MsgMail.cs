/*
 * Mail: ask for the mail list, take a mail's attachments, delete a mail. MAIL:LIST answers with the
 * whole list and MAIL:CHANGED with one change; MailManager reads both.
 */
using System;
using Common;
using FenteDex;
using ZenraLix;

namespace T3MsgHandle
{
    /// <summary>
    /// Routes the two incoming mail messages to MailManager and builds the three outgoing mail
    /// requests.
    /// </summary>
    public class MsgMail : MsgSuperFather
    {
        public MsgMail()
            : base()
        {
        }

        public override void RegisterMessageImpulsions()
        {
            // Each handler gets the stream by ref and hands it to MailManager unread, so
            // MailManager reads the whole payload.
            AddMessageHandler("MAIL:LIST", ImpulseMailList);
            AddMessageHandler("MAIL:CHANGED", ImpulseMailChanged);
        }

        private void ImpulseMailList(ref BitMemStream impulse)
        {
            Singleton<MailManager>.GetInstance().OnGotMailList(ref impulse);
        }

        private void ImpulseMailChanged(ref BitMemStream impulse)
        {
            Singleton<MailManager>.GetInstance().OnMailChanged(ref impulse);
        }

        #region 请求对应关系

        public static void SendRequireMailList()
        {
            // Every sender shares the static buffer MsgClient.mOutMsg. It is reset first so
            // earlier content is not resent, and each message must be built and pushed before
            // another one starts.
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            // If PushNameToStream returns false, nothing is sent and no error is raised.
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("MAIL:REQUIRE_LIST", ref outStream))
            {
                PushToServer(outStream, false);
            }
        }

        // 领取附件
        public static void SendGetAccessories(ulong mailId)
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("MAIL:GET_ACCESSORIES", ref outStream))
            {
                // The mail id is written as 64 bits with SerialUInt64, unlike the 32-bit ids used
                // by other requests.
                outStream.SerialUInt64(ref mailId);
                PushToServer(outStream, false);
            }
        }

        public static void SendDeleteMail(ulong mailId)
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("MAIL:DELETE", ref outStream))
            {
                outStream.SerialUInt64(ref mailId);
                PushToServer(outStream, false);
            }
        }

        #endregion
    }
}
