// MsgEquipSuggestion.cs
// 装备作成消息
using UnityEngine;
using ZenraLix;

namespace T3MsgHandle
{
	class MsgEquipSuggestion : MsgSuperFather
    {
        // 构造函数
        public MsgEquipSuggestion()
        {
        }

        public override void RegisterMessageImpulsions()
        {
             
            // 注册装备消息
            AddMessageHandler("EQUIP_SUGGEST:ADD_EQUIP", impulseAddEquip);
        }

        // 装备消息实现
        void impulseAddEquip(ref BitMemStream stream)
        {
            // The bag slot count is only the starting value; the count read from the stream
            // replaces it and is passed to EquipSuggestionManager to show the suggestion window.
            uint songEquipNum = (uint)DBNodeCount.INVENTORY_BAG_INDEX__COUNT;
            stream.Serial(ref songEquipNum);

            // 显示窗口
            FenteDex.Singleton<FenteDex.EquipSuggestionManager>.GetInstance().ShowEquipSuggestion(songEquipNum);

        }

        
        public static void SendClearEquip()
        {
            //流重置
            MsgClient.mOutMsg.Reset();

            BitMemStream _stream = MsgClient.mOutMsg;
            if (!GenericXmlMsgHeaderManager.Instance.PushNameToStream("EQUIP_SUGGEST:CLEAR_EQUIP", ref _stream))
            {
                // A failed header only logs a warning and sends nothing; the clear request carries
                // no fields.
                Debug.LogWarning("SendMessageError：EQUIP_SUGGEST:CLEAR_EQUIP");
                return;
            }

            PushToServer(_stream, false);
        }
       
    }
}
