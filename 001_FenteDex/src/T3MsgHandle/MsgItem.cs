/*
 * Item requests: tidy an inventory, pick up a dropped item, use a bag item, move an item between
 * slots, and ask for another character's item (answered by ITEM_INFO:SET, which MsgDatabase
 * handles).
 */
using System;
using Common;
using FenteDex;
using ZenraLix;

namespace T3MsgHandle
{
    public class MsgItem : MsgSuperFather
    {
        public MsgItem()
            : base()
        {
        }

        public override void RegisterMessageImpulsions()
        {
        }

        #region 请求对应关系

        // 整理背包: ushort inventory
        public static void SendTidyItem(TInventory inventory)
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("ITEM:TIDY", ref outStream))
            {
                ushort inv = (ushort)inventory;
                outStream.Serial(ref inv);
                PushToServer(outStream, false);
            }
        }

        // 拾取物品: uint dataset id of the dropped item
        public static void SendPickItem(uint datasetId)
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("ITEM:PICK", ref outStream))
            {
                outStream.Serial(ref datasetId);
                PushToServer(outStream, false);
            }
        }

        // 使用背包物品: ushort bag slot
        public static void SendUseItemInBag(ushort slot)
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("ITEM:USE_ITEM", ref outStream))
            {
                outStream.Serial(ref slot);
                PushToServer(outStream, false);
            }
        }

        // 移动物品: source inventory and slot, destination inventory and slot
        public static void SendSwapItem(ushort srcInventory, ushort srcSlot, ushort dstInventory, ushort dstSlot)
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("ITEM:SWAP", ref outStream))
            {
                outStream.Serial(ref srcInventory);
                outStream.Serial(ref srcSlot);
                outStream.Serial(ref dstInventory);
                outStream.Serial(ref dstSlot);
                PushToServer(outStream, false);
            }
        }

        // 查询物品信息: info type, owner character, item id (uint.MaxValue: by slot), slot
        public static void SendItemInfoGet(int infoType, uint charId, uint itemId, uint slot)
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("ITEM_INFO:GET", ref outStream))
            {
                outStream.Serial(ref infoType);
                outStream.Serial(ref charId);
                outStream.Serial(ref itemId);
                outStream.Serial(ref slot);
                PushToServer(outStream, false);
            }
        }

        #endregion
    }
}
