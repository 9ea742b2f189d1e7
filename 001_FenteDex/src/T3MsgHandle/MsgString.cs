/*
 * Decodes string-related server messages and sends string lookups. RegisterMessageImpulsions maps
 * five message names to handlers. Each handler reads its fields from the BitMemStream in the exact
 * order the server wrote them, then hands the result to a manager singleton for message codes,
 * localized strings, chat, notices or HUD events. GetStringC2S works the other way, writing a
 * STRING_MANAGER:STRING_RQ into the shared outgoing buffer. The only instance state is
 * mLastHudShowTime, which spaces out the HUD events raised by flagged messages.
 */
namespace T3MsgHandle
{
    using Common;
    using System;
    using FenteDex;
    using ZenraLix;

    public class MsgString : MsgSuperFather
    {
        // Fields
        private float mLastHudShowTime;

        // Methods
        public MsgString()
        {
        }

        public void ImpulseMsgKey(ref BitMemStream impulse)
        {
            string str = string.Empty;
            impulse.Serial(ref str);
            RSingleton<MessageCodeMgr>.GetInstance().ShowMessage(str);
        }

        public void ImpulseRecvString(ref BitMemStream impulse)
        {
            bool flag = false;
            string str2;
            string str = string.Empty;
            // Wire order is text, then a bool flag. Only when the flag is set do a color string
            // and a 64-bit id follow, so reading them out of this order would misread every later
            // field.
            impulse.Serial(ref str);
            impulse.Serial(ref flag);
            if (flag)
            {
                Singleton<ExpressionManager>.GetInstance().PhraseExpressions(ref str);
                string color = string.Empty;
                ulong id = 0L;
                impulse.Serial(ref color);
                impulse.SerialUInt64(ref id);
                Singleton<HornMsgManager>.GetInstance().PushNotice(false, str, color, id);
                // The id and the color string fill the <E=29,...> tag. This first copy is stamped
                // with the local time and goes to the universe chat channel, while the parsed text
                // is passed separately as the last argument.
                str2 = new System.Text.StringBuilder().AppendFormat("<S=ChnVIP>{0}<E=29,{1},{2}>{3}</E></S> {4}", new object[] { GalsaTix.StringManagerParser.instance().GetStaticStringVal("chat_logo_vip"), id, color, color, DateTime.Now.ToString("HH:mm:ss") }).ToString();
                Singleton<ChatManager>.GetInstance().SendNewChatToWindow(TChatChannel.universe, id, str2, str);
                str2 = new System.Text.StringBuilder().AppendFormat("<S=ChnVIP>{0}<E=29,{1},{2}>{3}</E>: {4}</S>", new object[] { GalsaTix.StringManagerParser.instance().GetStaticStringVal("chat_logo_vip"), id, color, color, str }).ToString();
                // Spaces HUD events by at least DeltaChatInfoTime. For example, with delta 2 and
                // last 10, a message at time 11 gives 11-10=1, which is not greater than 2, so its
                // lock becomes 12; a message at time 15 gives 15. Bursts therefore stack into 12,
                // 14, 16 and so on.
                this.mLastHudShowTime = (UnityEngine.Time.time - this.mLastHudShowTime) > xyjClient.Setting.DeltaChatInfoTime ? UnityEngine.Time.time : (this.mLastHudShowTime + xyjClient.Setting.DeltaChatInfoTime);
                ClientEvent evt = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                if (evt != null)
                {
                    evt.SetID(GameEventID.GEShowChannelChanged);
                    evt.AddParameter(str2);
                    evt.SetTimelock(this.mLastHudShowTime);
                    RealSingleton<ClientEventManager>.GetInstance().PushEvent(evt);
                }
            }
            else
            {
                // Unflagged text carries no further fields and becomes only an announcement
                // notice.
                Singleton<AnnounceNoticeManagerEx>.GetInstance().PushNotice(str);
            }
        }

        public void impulseLoadCache(ref BitMemStream impulse)
        {
        }

        public void impulsePhraseSend(ref BitMemStream impulse)
        {
            // The string manager reads the whole payload from the stream itself.
            GalsaTix.StringManagerClient.instance().receiveDynString(impulse);
        }

        public void impulseStringResp(ref BitMemStream impulse)
        {
            uint stringID = 0;
            string uc = string.Empty;
            impulse.Serial(ref stringID);
            impulse.Serial(ref uc);
            GalsaTix.StringManagerClient.instance().receiveString(stringID, uc);
        }

        private void ImpulseDynString(ref BitMemStream impulse)
        {
            uint dynStrId = 0;
            impulse.Serial(ref dynStrId);
            // The constant 8 is passed to ReceivedChat unchanged, together with the id.
            Singleton<ChatManager>.GetInstance().ReceivedChat(8, dynStrId);
        }

        public static void GetStringC2S(uint stringID)
        {
            // Every sender shares MsgClient.mOutMsg, so Reset must come first or bytes from the
            // previous message would go out again.
            MsgClient.mOutMsg.Reset();
            BitMemStream stream = MsgClient.mOutMsg;
            // If the header manager does not know the name, nothing is written or sent, and only a
            // log line records it.
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("STRING_MANAGER:STRING_RQ", ref stream))
            {
                stream.Serial(ref stringID);
                MsgSuperFather.PushToServer(stream, false);
            }
            else
            {
                DebugLog.Log("<CStringManagerClient::getString> unknown message name 'STRING_MANAGER:STRING_RQ'");
            }
        }

        public override void RegisterMessageImpulsions()
        {
            AddMessageHandler("STRING_MANAGER:STRING_RESP", new MsgHeaderDelegate(this.impulseStringResp));
            AddMessageHandler("STRING_MANAGER:PHRASE_SEND", new MsgHeaderDelegate(this.impulsePhraseSend));
            AddMessageHandler("STRING:DYN_STRING", new MsgHeaderDelegate(this.ImpulseDynString));
            AddMessageHandler("STRING:UCSTRING", new MsgHeaderDelegate(this.ImpulseRecvString));
            AddMessageHandler("STRING:MSG_KEY", new MsgHeaderDelegate(this.ImpulseMsgKey));
        }
    }
}
