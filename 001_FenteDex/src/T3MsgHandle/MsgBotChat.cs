/*
 * Bot chat protocol: registers four BOTCHAT handlers, of which only the sell answer does any work,
 * and offers senders for start, teleport, service, story end and repair UI requests. Each sender
 * resets the shared MsgClient.mOutMsg buffer, pushes the message name, appends its payload and
 * sends. When the name is not defined, the message is not sent.
 */
using System;
using ZenraLix;
using FenteDex;
using Common;

namespace T3MsgHandle
{
	public class MsgBotChat:MsgSuperFather
	{
		public override void RegisterMessageImpulsions() 
		{
			AddMessageHandler("BOTCHAT:DYNCHAT_OPEN", ImpulseDynChatOpen);
			AddMessageHandler("BOTCHAT:DYNCHAT_CLOSE", ImpulseDynChatClose);
			AddMessageHandler("BOTCHAT:FORCE_END", ImpulseBotChatForceEnd);
			AddMessageHandler("BOTCHAT:SELL_ANS", ImpulseBotChatSellAns);
		}

        public static void ImpulseDynChatOpen(ref BitMemStream impulse)
        {
        }
		
		public static void ImpulseDynChatClose(ref BitMemStream impulse)
		{
		}
		
		public static void ImpulseBotChatForceEnd(ref BitMemStream impulse)
		{
			
		}
		
		/// <summary>
		/// Reads a target and then a money type. Only the type is used: it is stored on the drag
		/// bag manager before the sell prompt is shown with empty text.
		/// </summary>
		public static void ImpulseBotChatSellAns(ref BitMemStream impulse)
		{
			UInt32 tTarget = 0;
            UInt32 tType = 0;
			impulse.Serial(ref tTarget);
            impulse.Serial(ref tType);
            Singleton<UIDragBagManager>.GetInstance().moneyType = (Common.TItemType)tType;
			Singleton<UIDragBagSellSuccessPanelManager>.GetInstance().ShowDragBagSellPrompt(string.Empty, false);
		}
		
		/// <summary>
		/// The name passed in gets the prefix BOTCHAT: before lookup, and the payload is always the
		/// 16-bit value 1.
		/// </summary>
		internal static void SendBotChatStart(string msgName)
		{

            MsgClient.mOutMsg.Reset();
            BitMemStream outMsg = MsgClient.mOutMsg;
            string full_msg_name = "BOTCHAT:" + msgName;
			if (!Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream(full_msg_name, ref outMsg))
			{
				DebugLog.Log("Msg"+ full_msg_name + " does not exist.");
			}
			else
			{
				UInt16 byBotId = 1;
                outMsg.Serial(ref byBotId);
                MsgSuperFather.PushToServer(outMsg);
			}
		}
		
		/// <summary>
		/// The payload is the single slot byte.
		/// </summary>
		public static void SendBotChatTp(byte slot)
		{
            MsgClient.mOutMsg.Reset();
            BitMemStream outMsg = MsgClient.mOutMsg;
			if (!Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("BOTCHAT:START_TELEPORT", ref outMsg))
			{
				DebugLog.Log("Msg START_TELEPORT does not exist.");
			}
			else
			{
				outMsg.Serial(ref slot);
                MsgSuperFather.PushToServer(outMsg);
			}
			
		}
		
		/// <summary>
		/// The payload is the service type byte followed by the slot byte.
		/// </summary>
		public static void SendBotChatService(byte serviceType, byte slot)
		{
            MsgClient.mOutMsg.Reset();
            BitMemStream outMsg = MsgClient.mOutMsg;
			if (!Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("BOTCHAT:SERVICE", ref outMsg))
			{
				DebugLog.Log("Msg START_TELEPORT does not exist.");
			}
			else
			{
				outMsg.Serial(ref serviceType);
				outMsg.Serial(ref slot);
                MsgSuperFather.PushToServer(outMsg);
			}
			
		}

        public static void sendStoryEnd()
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream _outMsg = MsgClient.mOutMsg;
            if (!Singleton<GenericXmlMsgHeaderManager>.GetInstance().PushNameToStream("BOTCHAT:STORY_END", ref _outMsg))
            {
                DebugLog.Log("Msg BOTCHAT:STORY_END does not exist.");
                return;
            }
            MsgSuperFather.PushToServer(_outMsg);
        }

        /// <summary>
        /// An undefined message name returns without logging, unlike most of the other senders.
        /// </summary>
        public static void sendRepairUI()
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream _outMsg = MsgClient.mOutMsg;
            if (!Singleton<GenericXmlMsgHeaderManager>.GetInstance().PushNameToStream("BOTCHAT:REPAIRUI", ref _outMsg))
            {
                return;
            }
            MsgSuperFather.PushToServer(_outMsg);
        }
	}
}
