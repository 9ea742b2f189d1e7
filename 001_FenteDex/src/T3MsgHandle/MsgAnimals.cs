/*
 * Sends orders to a player's beasts; each order is one message carrying the beast index and the
 * order as a byte.
 */
using FenteDex;
using Common;
using ZenraLix;

namespace T3MsgHandle
{
    public class MsgAnimals : MsgSuperFather
    {
        public override void RegisterMessageImpulsions()
        {
        }

        public static void SendBeastOrder(BeastOrder beastOrder, byte beastIndex)
        {
            // Indices 0 through MAX_INVENTORY_ANIMAL pass, five values in all; larger ones are
            // dropped without sending or logging.
            if (beastIndex > MAX_INVENTORY_ANIMAL)
            {
                return;
            }

            // Every enum value fits in a byte; the highest is 10.
            byte beastOrderValue = (byte)beastOrder;

            MsgClient.mOutMsg.Reset();
            BitMemStream outMsg = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("ANIMALS:BEAST", ref outMsg))
            {
                outMsg.Serial(ref beastIndex);
                outMsg.Serial(ref beastOrderValue);
                MsgSuperFather.PushToServer(outMsg);
            }
            else
            {
               DebugLog.Log("Msg ANIMALS:BEAST does not exist.");
            }
        }

        public const int MAX_PACK_ANIMAL = 3;
        public const int MAX_MEKTOUB_MOUNT = 1;
        public const int MAX_OTHER_PET = 0;
        public const int MAX_INVENTORY_ANIMAL = 4; 

        public enum BeastOrder
        {
            FOLLOW = 0,
            STOP = 1,
            FREE = 2,
            CALL = 3,
            ENTER_STABLE = 4,
            LEAVE_STABLE = 5,
            GRAZE = 6,
            ATTACK = 7,
            MOUNT = 8,
            UNMOUNT = 9,
            /// <summary>
            /// BEAST_ORDERS_SIZE and UNKNOWN_BEAST_ORDER share the value 10, one past the last real
            /// order.
            /// </summary>
            BEAST_ORDERS_SIZE = 10,
            UNKNOWN_BEAST_ORDER = 10
        };
    }
}
