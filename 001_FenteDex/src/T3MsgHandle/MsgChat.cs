/*
 * Chat protocol: decodes incoming tells and chat messages, passes chat to ChatManager, and encodes
 * outgoing channel, private and tell messages on the shared MsgClient.mOutMsg buffer. Incoming
 * chat comes in two formats: STRING:CHAT carries the text itself, while STRING:CHAT2 carries a
 * rich text id that ChatManager resolves. Outgoing text is written with SerialUnicodeString, and
 * only channel chat checks its size first.
 */
using System;
using System.Text;
using ZenraLix;
using FenteDex;
using Common;

namespace T3MsgHandle
{
    public class MsgChat : MsgSuperFather
    {
		/// <summary>
		/// Upper bound counted in UTF-8 bytes, not characters, and checked only by SendChannelChat.
		/// </summary>
		private const int MAX_BYTE = 512;
		
        public override void RegisterMessageImpulsions()
        {
            AddMessageHandler("STRING:RECEIVED", ImpulseTellReceived);
            AddMessageHandler("STRING:CHAT", ImpulseChatReceived);
            AddMessageHandler("STRING:CHAT2", ImpulseChat2Received);
        }

        public static void ImpulseTellReceived(ref BitMemStream impulse)
        {
            string receiver = string.Empty;
            string contents = string.Empty;
            impulse.Serial(ref receiver);
            impulse.Serial(ref contents);

            contents = receiver + " tells you " + contents;
        }

        /// <summary>
        /// Reads sender id, sender sheet id, channel and name color, then the text. A leading
        /// newline, backspace or tab marks a group notice: the marker is stripped, the static
        /// string for leaving, being kicked or joining is appended, and the text goes to the guild
        /// channel without sender data.
        /// </summary>
        public static void ImpulseChatReceived(ref BitMemStream impulse)
        {
            UInt64 nSenderId = 0;
            UInt32 nSenderSheetId = 0;
            byte channel = 0;
            byte nameColor = 0;
            impulse.SerialUInt64(ref nSenderId);
            impulse.Serial(ref nSenderSheetId);
            impulse.Serial(ref channel);
            impulse.Serial(ref nameColor);
            string contents = string.Empty;
			
            impulse.SerialUnicodeString(ref contents);

            if (contents.StartsWith("\n") == true)
            {
                contents = contents.Substring(1);
                contents = contents + GalsaTix.StringManagerParser.instance().GetStaticStringVal("someone_levave_group");
                ChatManager.Instance.ReceivedChat((byte)TChatChannel.guild, contents);
            }
            else if (contents.StartsWith("\b") == true)
            {
                contents = contents.Substring(1);
                contents = contents + GalsaTix.StringManagerParser.instance().GetStaticStringVal("someone_be_kicked");
                ChatManager.Instance.ReceivedChat((byte)TChatChannel.guild, contents);
            }
            else if (contents.StartsWith("\t") == true)  //提示玩家加入群
            {
                contents = contents.Substring(1);
                contents = contents + GalsaTix.StringManagerParser.instance().GetStaticStringVal("someone_join_group");
                ChatManager.Instance.ReceivedChat((byte)TChatChannel.guild, contents);
            }
            else
            {
                ChatManager.Instance.ReceivedChat(nSenderId, nSenderSheetId, channel, contents, nameColor);
            }
        }

        /// <summary>
        /// Same header as STRING:CHAT, but a rich text id takes the place of the text and there is
        /// no name color.
        /// </summary>
        public static void ImpulseChat2Received(ref BitMemStream impulse)
        {
            UInt64 nSenderId        = 0;
            UInt32 nSenderSheetId   = 0;
            byte byChannelId        = 0;
            UInt32 nRichTextId      = 0;
            impulse.SerialUInt64(ref nSenderId);
            impulse.Serial(ref nSenderSheetId);
            impulse.Serial(ref byChannelId);
            impulse.Serial(ref nRichTextId);
            ChatManager.Instance.ReceivedChat(nSenderId, nSenderSheetId, byChannelId, nRichTextId);
        }

		/// <summary>
		/// Counts UTF-8 bytes: 512 ASCII characters pass, but 200 three-byte CJK characters make
		/// 600 bytes, so the CHAT_WORDS_LIMIT message is shown and nothing is sent.
		/// </summary>
		public static void SendChannelChat(byte channel, ref string content)
		{
			byte[] BYTES = System.Text.Encoding.UTF8.GetBytes(content);
			if (BYTES.Length > MAX_BYTE)
			{
				FenteDex.RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("CHAT_WORDS_LIMIT");
				return;
			}
			
			MsgClient.mOutMsg.Reset();
            BitMemStream outMsg = MsgClient.mOutMsg;
            string full_msg_name = "STRING:CHAT_WITH_CHANNEL";
            // If the message name is undefined, the chat is dropped without any log.
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream(full_msg_name, ref outMsg))
            {
                outMsg.Serial(ref channel);
                outMsg.SerialUnicodeString(ref content);
                MsgSuperFather.PushToServer(outMsg);
            }
		}

        public static void SendPrivateChat(UInt64 fullId, ref string content)
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outMsg = MsgClient.mOutMsg;
            string full_msg_name = "STRING:FRIEND_PRIVATE_CHAT";
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream(full_msg_name, ref outMsg))
            {
                outMsg.SerialUInt64(ref fullId);
                outMsg.SerialUnicodeString(ref content);
                MsgSuperFather.PushToServer(outMsg);
            }
        }
		
		/// <summary>
		/// The receiver name is written with plain Serial, while the text uses SerialUnicodeString.
		/// </summary>
		public static void tell(ref string receiver, ref string contents)
		{
            MsgClient.mOutMsg.Reset();
            BitMemStream outMsg = MsgClient.mOutMsg;
            string full_msg_name = "STRING:TELL";
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream(full_msg_name, ref outMsg))
            {
                outMsg.Serial(ref receiver);
                outMsg.SerialUnicodeString(ref contents);
                MsgSuperFather.PushToServer(outMsg);
            }
		}

    }
}
