/*
 * Shows gem data for other characters and sends the player's gem crafting and socket requests. The
 * one incoming handler lets GameClient parse the stream and then opens the PGe_GemOthers window.
 * Each sender resets the shared MsgClient.mOutMsg, writes a name header, then sheet ids, slot
 * bytes or a 64-bit character id, and pushes it. A sender returns without sending when the header
 * fails.
 */
using Common;
using ZenraLix;
using FenteDex;

namespace T3MsgHandle
{
    public class MsgGem : MsgSuperFather
    {
        public MsgGem()
        {
        }

        public override void RegisterMessageImpulsions()
        { 
            AddMessageHandler("GEM:SENDGEM", ImpulseSENDGEM);

        }
        /// <summary>
        /// 查看其他角色的宝石信息
        /// <summary>
        public void ImpulseSENDGEM(ref BitMemStream impulse)
        {
            // A null stream returns before any parsing or window opening.
            if (impulse == null)
                return;
            // Parsing runs before the window opens, so the window is shown only after GameClient
            // has consumed the message.
            GameClient.GetInstance().SerialOtherCharGem(ref impulse);
            GameUIManager.instance.ShowWindow("PGe_GemOthers",true,null);
        }
        /// <summary>
        /// 请求宝石合成
        /// <summary>
        public static void SendGemCompose(uint sheetID,byte count)
        {
            MsgClient.mOutMsg.Reset();

            BitMemStream _stream = MsgClient.mOutMsg;
            if (!GenericXmlMsgHeaderManager.Instance.PushNameToStream("GEM:COMPOSE", ref _stream))
                return;
            // Order: gem sheet id, then the count as one byte.
            _stream.Serial(ref sheetID);
            _stream.Serial(ref count);
            PushToServer(_stream, false);
        }
        /// <summary>
        /// 请求宝石转化
        /// <summary>
        public static void SendGemTransform(uint sheetID,uint targetID,byte count)
        {
            MsgClient.mOutMsg.Reset();

            BitMemStream _stream = MsgClient.mOutMsg;
            if (!GenericXmlMsgHeaderManager.Instance.PushNameToStream("GEM:TRANSFORM", ref _stream))
                return;
            // Source sheet id, target id, then a one-byte count.
            _stream.Serial(ref sheetID);
            _stream.Serial(ref targetID);
            _stream.Serial(ref count);
            PushToServer(_stream, false);
        }
        /// <summary>
        /// 请求宝石解锁
        /// <summary>
        public static void SendGemUnlock(byte type,byte index)
        {
            MsgClient.mOutMsg.Reset();

            BitMemStream _stream = MsgClient.mOutMsg;
            if (!GenericXmlMsgHeaderManager.Instance.PushNameToStream("GEM:UNLOCK", ref _stream))
                return;
            // The type and index bytes name the slot; SendGemEnchase and SendGemRemove start with
            // the same two bytes.
            _stream.Serial(ref type);
            _stream.Serial(ref index);
            PushToServer(_stream, false);
        }
        /// <summary>
        /// 请求镶嵌宝石
        /// <summary>
        public static void SendGemEnchase(byte type, byte index,uint sheetID)
        {
            MsgClient.mOutMsg.Reset();

            BitMemStream _stream = MsgClient.mOutMsg;
            if (!GenericXmlMsgHeaderManager.Instance.PushNameToStream("GEM:ENCHASE", ref _stream))
                return;
            // Slot type and index come first, then the sheet id of the gem to set.
            _stream.Serial(ref type);
            _stream.Serial(ref index);
            _stream.Serial(ref sheetID);
            PushToServer(_stream, false);
        }
        /// <summary>
        /// 请求摘除宝石
        /// <summary>
        public static void SendGemRemove(byte type, byte index)
        {
            MsgClient.mOutMsg.Reset();

            BitMemStream _stream = MsgClient.mOutMsg;
            if (!GenericXmlMsgHeaderManager.Instance.PushNameToStream("GEM:REMOVE", ref _stream))
                return;
            _stream.Serial(ref type);
            _stream.Serial(ref index);
            PushToServer(_stream, false);
        }
        /// <summary>
        /// 请求宝石数据
        /// <summary>
        public static void SendOBOtherGem(ulong charId)
        {
            MsgClient.mOutMsg.Reset();

            BitMemStream _stream = MsgClient.mOutMsg;
            if (!GenericXmlMsgHeaderManager.Instance.PushNameToStream("GEM:OBOTHER", ref _stream))
                return;
            // The character id is written as a full 64-bit value with SerialUInt64.
            _stream.SerialUInt64(ref charId);
            PushToServer(_stream, false);
        }
    }
}
