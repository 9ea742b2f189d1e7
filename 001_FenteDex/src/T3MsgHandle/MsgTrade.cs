/*
 * Routes shop and consignment-market messages between the server and the trade managers. Incoming
 * handlers registered in RegisterMessageImpulsions either parse a small payload themselves, as for
 * the shop name, or pass the stream by reference to ConsignManager or SuperTradeManager, which
 * read the rest. Outgoing Send methods all follow one pattern: reset the shared MsgClient.mOutMsg,
 * write the message name, then serialize the arguments in a fixed order that the server reads
 * back. Shop types arrive as a byte cast to ShopType, but leave either as a byte (SendTradeBuy) or
 * as a 32-bit int taken from TShopType.
 */
using FenteDex;
using Common;
using ZenraLix;

namespace T3MsgHandle
{
    public class MsgTrade : MsgSuperFather
    {
        public override void RegisterMessageImpulsions()
        {
           // Each name maps to exactly one static handler, so registration needs no instance
           // state. A name must match the header manager's spelling exactly.
           AddMessageHandler("BOTCHAT:SHOP_NAME", new ZenraLix.MsgHeaderDelegate(impulseSetShopName));
           AddMessageHandler("BOTCHAT:ANSWER_CONSIGN", new ZenraLix.MsgHeaderDelegate(impulseAnswerConsign));
           AddMessageHandler("BOTCHAT:Add_MY_CONSIGN", new ZenraLix.MsgHeaderDelegate(impulseAddMyConsign));
           AddMessageHandler("BOTCHAT:ANSWER_MY_CONSIGN", new ZenraLix.MsgHeaderDelegate(impulseAnswerMyConsign));
           AddMessageHandler("BOTCHAT:UPDATE_MY_CONSIGN", new ZenraLix.MsgHeaderDelegate(impulseUpdateMyConsign));
           AddMessageHandler("BOTCHAT:REMOVE_MY_CONSIGN", new ZenraLix.MsgHeaderDelegate(impulseRemoveMyConsign));
           AddMessageHandler("BOTCHAT:SHOP_INFO", new ZenraLix.MsgHeaderDelegate(impulseReciveShopInfo));
           AddMessageHandler("BOTCHAT:REMOVE_CONSIGN", new ZenraLix.MsgHeaderDelegate(impulseRemoveConsign));
        }

        public static void impulseSetShopName(ref BitMemStream impulse)
        {
            string ShopName = string.Empty;
            // The initial 3 is overwritten by Serial. The byte precedes the string on the wire, so
            // these two reads cannot be swapped.
            byte shopType=3;
            impulse.Serial(ref shopType);
            impulse.Serial(ref ShopName);
            // A C# enum cast does not check range, so any byte value becomes a ShopType.
            Singleton<TradeManager>.GetInstance().OnRecieveShopName((ShopType)shopType,ShopName);
        }

        public static void impulseAnswerConsign(ref BitMemStream impulse)
        {
            // The stream is passed by ref, so ConsignManager reads the remaining fields from the
            // current position. The handlers below forward in the same way.
            Singleton<ConsignManager>.GetInstance().OnRecieveConsingGoods(ref impulse);  
        }

        public static void impulseAddMyConsign(ref BitMemStream impulse)
        {
            Singleton<ConsignManager>.GetInstance().AddMyConsign(ref impulse);
        }

        public static void impulseAnswerMyConsign(ref BitMemStream impulse)
        {
            Singleton<ConsignManager>.GetInstance().OnRecievedMyConsign(ref impulse);
        }

        public static void impulseUpdateMyConsign(ref BitMemStream impulse)
        {
            Singleton<ConsignManager>.GetInstance().OnUpdateMyConsign(ref impulse);
        }

        public static void impulseRemoveMyConsign(ref BitMemStream impulse)
        {
            Singleton<ConsignManager>.GetInstance().OnRemoveMyConsign(ref impulse);
        }

        public static void impulseRemoveConsign(ref ZenraLix.BitMemStream impulse)
        {
            Singleton<ConsignManager>.GetInstance().OnRemoveConsign(ref impulse);
        }
        public static void impulseReciveShopInfo(ref ZenraLix.BitMemStream impulse)
        {
            // Shop details go to SuperTradeManager rather than ConsignManager.
            Singleton<SuperTradeManager>.GetInstance().ReceiveShopInfo(ref impulse);
        }


        public static void SendStartBotTrade()
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            // The name is kept in a local only for this push. If the name is unknown, a log line
            // is written instead of sending.
            string msgName = "BOTCHAT:START_TRADE_ITEM";
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream(msgName, ref outStream))
            {
                MsgSuperFather.PushToServer(outStream, false);
            }
            else
            {
                ClientCommon.Log("botchat:start_trade_item is not exists");
            }
        }

        public static void SendTradeBuy(ulong goodsId, uint quantity ,byte shopType)
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("BOTCHAT:BUY", ref outStream))
            {
                // Body is a 64-bit goods id, a 32-bit quantity and a one-byte shop type, in that
                // order.
                outStream.SerialUInt64(ref goodsId);
                outStream.Serial(ref quantity);
                outStream.Serial(ref shopType);
                MsgSuperFather.PushToServer(outStream, false);
            }
            else
            {
                // One of only two senders here that log when the name is unknown; the rest return
                // silently.
                ClientCommon.Log("botchat:buy is not a msg");
            }
        }



        public static void BuildOfficialShop()
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("BOTCHAT:OFFICIALSHOP", ref outStream))
            {
                MsgSuperFather.PushToServer(outStream, false);
            } 
        }

        public static void SendBuyUse(uint sheetId)
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("BOTCHAT:BUYUSE",ref outStream))
            {
                outStream.Serial(ref sheetId);
                // Unlike every other sender here, this one passes true as PushToServer's second
                // argument.
                MsgSuperFather.PushToServer(outStream, true);
            }
        }

        public static void SendRequestConsignList(string keyWord, uint beginPos, uint number)
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("BOTCHAT:REQUIR_CONSIGNEX", ref outStream))
            {
                // Body is the keyword string, then beginPos and number as uint32, in that order.
                outStream.Serial(ref keyWord);
                outStream.Serial(ref beginPos);
                outStream.Serial(ref number);
                MsgSuperFather.PushToServer(outStream, false);
            }
        }

        /// <param name="slot">包裹位置</param>
        /// <param name="quantity">数量</param>
        /// <param name="price">价格</param>
        public static void SendAddConsign(uint slot, uint quantity, int price)//添加寄卖信息
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("BOTCHAT:ADD_CONSIGN",ref outStream))
            {
                // slot and quantity are written as uint32, but price as a signed int32, so the
                // server must read the types in that order.
                outStream.Serial(ref slot);
                outStream.Serial(ref quantity);
                outStream.Serial(ref price);
                MsgSuperFather.PushToServer(outStream, false);
            }
        }

        public static void SendBuyConsign(ulong slot)
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("BOTCHAT:BUY_CONSIGN", ref outStream))
            {
                // The consignment identifier is written as 64 bits through SerialUInt64, not
                // Serial.
                outStream.SerialUInt64(ref slot);
                MsgSuperFather.PushToServer(outStream, false);
            }
        }

        public static void SendToolTipConsign(ulong id)
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("BOTCHAT:TOOLTIP_CONSIGN", ref outStream))
            {
                // Same 64-bit id layout as SendBuyConsign, SendCancelMyConsign and
                // SendHarvestMyConsign; only the message name differs.
                outStream.SerialUInt64(ref id);
                MsgSuperFather.PushToServer(outStream, false);
            }
        }

        public static void SendCancelMyConsign(ulong id)
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("BOTCHAT:CANCEL_CONSIGN", ref outStream))
            {
                outStream.SerialUInt64(ref id);
                MsgSuperFather.PushToServer(outStream, false);
            }
        }

        public static void SendHarvestMyConsign(ulong id)
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("BOTCHAT:INSTAND", ref outStream))
            {
                outStream.SerialUInt64(ref id);
                MsgSuperFather.PushToServer(outStream, false);
            }
        }

        public static void SendRequireShop(TShopType shopType)
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("BOTCHAT:REQUIRE_SHOP",ref outStream))
            {
                 // Serial takes a ref argument and an enum cast cannot be passed by ref, so the
                 // TShopType value is copied into an int local and goes out as int32.
                 int templateId=(int)shopType;

                 outStream.Serial(ref templateId);

                 MsgSuperFather.PushToServer(outStream, false);
            }
        }

        public static void SendSuperBuy(TShopType shopType,int goodsId, uint quantity)
        {
            MsgClient.mOutMsg.Reset();
            BitMemStream outStream = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("BOTCHAT:SUPER_BUY",ref outStream))
            {
                // Wire order is the shop type as int32, goods id as int32, then quantity as
                // uint32. The goods id here is 32-bit, whereas SendTradeBuy sends a 64-bit one.
                int temp = (int)shopType;
                outStream.Serial(ref temp);
                outStream.Serial(ref goodsId);
                outStream.Serial(ref quantity);

                MsgSuperFather.PushToServer(outStream, false);
            }
        }


    }
}
