/*
 * Keeps the client friend lists in step with the server and sends the player's friend requests.
 * Each incoming handler reads a list type, a 64-bit character id or a FriendInfo that parses
 * itself from the stream. It then updates FriendManager, pushes a client event or opens the
 * function menu window. All outgoing requests reset the shared MsgClient.mOutMsg, write a name
 * header and at most one id, and return without sending when the header fails.
 */
using System;
using System.Collections.Generic;
using Common;
using ZenraLix;
using FenteDex;

namespace T3MsgHandle
{
    public class MsgFriend : MsgSuperFather
    {
        public MsgFriend()
        {
        }
        public override void RegisterMessageImpulsions()
        {
            // Several of these names, such as FRIEND:GET_ENERGY, FRIEND:GIVE_ENERGY,
            // FRIEND:SHOW_MENU and FRIEND:ADD_LAST_CHAT, are also written by the request senders
            // below.
            AddMessageHandler("FRIEND:ADD", ImpulseAddFriend);
            AddMessageHandler("FRIEND:DELETE_ANS", ImpulseDeleteFriend);
            AddMessageHandler("FRIEND:FIND_ANS", ImpulseFindFriend);
            AddMessageHandler("FRIEND:OFFLINE", ImpulseFriendOffline);
            AddMessageHandler("FRIEND:ONLINE", ImpulseFriendOnline);
            AddMessageHandler("FRIEND:RECOMMEND", ImpulseRecomandFriend);
            AddMessageHandler("FRIEND:GET_ENERGY", ImpulseFriendGiveEnergyTimesChange);
            AddMessageHandler("FRIEND:GIVE_ENERGY", ImpulseGiveEnergyToFriendTimesChange);
            AddMessageHandler("FRIEND:SHOW_MENU", ImpulseShowMenu);
            AddMessageHandler("FRIEND:ADD_LAST_CHAT", ImpulseAddLastChat);
        }
        #region api desc
        /// <summary>
        /// 添加好友 附带好友信息
        /// <summary>
        public static void ImpulseAddFriend(ref BitMemStream impulse)
        {
            uint nType = 0;
            FriendInfo friend = new FriendInfo();
            // The type is read before the FriendInfo body. FRIEND_APPRLY goes to the approval list
            // and FRIEND_FRIEDN goes to the friend list; any other type is parsed and then
            // dropped.
            impulse.Serial(ref nType);
            friend.SerialInfo(ref impulse);
            if (nType == (uint)FRIEND_TYPE.FRIEND_APPRLY)
                //好友申请列表
                FriendManager.GetInstance().AddToApproveList(friend);
            else if (nType == (uint)FRIEND_TYPE.FRIEND_FRIEDN)
                FriendManager.GetInstance().AddToFriendList(friend);
        }
        /// <summary>
        /// 删除好友
        /// <summary>
        public static void ImpulseDeleteFriend(ref BitMemStream impulse)
        {
            uint nType = 0;
            ulong fullID = 0;
            // Uses the same type test as ImpulseAddFriend, but the payload is only the 64-bit id
            // to remove, and an unknown type removes nothing.
            impulse.Serial(ref nType);
            impulse.SerialUInt64(ref fullID);
            if (nType == (uint)FRIEND_TYPE.FRIEND_APPRLY)
                //好友申请列表
                FriendManager.GetInstance().DeleteFromApproveList(fullID);
            else if (nType == (uint)FRIEND_TYPE.FRIEND_FRIEDN)
                FriendManager.GetInstance().DeleteFromFriendList(fullID);
        }
        /// <summary>
        /// 查找好友的回复
        /// <summary>
        public static void ImpulseFindFriend(ref BitMemStream impulse)
        {
            FriendInfo friend = new FriendInfo();
            friend.SerialInfo(ref impulse);
            // The parsed FriendInfo is the single parameter of a GEFindFriendAns event; if
            // CreateEvent returns null, the answer is dropped.
            ClientEvent ce = FenteDex.RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (ce != null)
            {
                ce.SetID(Common.GameEventID.GEFindFriendAns);
                ce.AddParameter(friend);
                FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().PushEvent(ce);
            }
        }
        public static void ImpulseFriendOffline(ref BitMemStream impulse)
        {
            ulong fullID = 0;
            // Offline and online notices carry only the 64-bit id, which is passed unchanged to
            // FriendManager.
            impulse.SerialUInt64(ref fullID);
            FriendManager.GetInstance().FriendOffline(fullID);
        }
        public static void ImpulseFriendOnline(ref BitMemStream impulse)
        {
            ulong fullID = 0;
            impulse.SerialUInt64(ref fullID);
            FriendManager.GetInstance().FriendOnline(fullID);
        }
        public static void ImpulseRecomandFriend(ref BitMemStream impulse)
        {
            ulong fullID = 0;
            string charName = string.Empty;
            int sourceType = 0;
            // Order: 64-bit id, name as a plain string, then an int source type.
            impulse.SerialUInt64(ref fullID);
            impulse.Serial(ref charName);
            impulse.Serial(ref sourceType);
            FriendManager.GetInstance().RecommandFriend(fullID, charName, sourceType);
        }
        public static void ImpulseFriendGiveEnergyTimesChange(ref BitMemStream impulse)
        {
            ulong fullID = 0;
            int times = 0;
            // A 64-bit id followed by an int count goes to ChangeFriendGiveEnergyTimes; the next
            // handler reads the same layout for ChangeGiveEnergyToFriendTimes.
            impulse.SerialUInt64(ref fullID);
            impulse.Serial(ref times);
            FriendManager.GetInstance().ChangeFriendGiveEnergyTimes(fullID, times);
        }
        public static void ImpulseGiveEnergyToFriendTimesChange(ref BitMemStream impulse)
        {
            ulong fullID = 0;
            int times = 0;
            impulse.SerialUInt64(ref fullID);
            impulse.Serial(ref times);
            FriendManager.GetInstance().ChangeGiveEnergyToFriendTimes(fullID, times);
        }
        public static void ImpulseShowMenu(ref BitMemStream impulse)
        {
            ulong fullID = 0;
            string name = string.Empty;
            impulse.SerialUInt64(ref fullID);
            // The name is read as a Unicode string, unlike charName in the recommend message.
            impulse.SerialUnicodeString(ref name);
            // The menu window receives its arguments by position: index 0 is the id as decimal
            // text and index 1 is the name.
            List<string> args = new List<string>();
            args.Add(fullID.ToString());
            args.Add(name);
            GameUIManager.instance.ShowWindow("FM_FunctionMenu", true, args);
        }

        /// <summary>
        /// 服务器同步上次聊天对象给UI
        /// </summary>
        public static void ImpulseAddLastChat(ref BitMemStream impulse)
        {
            FriendInfo friend = new FriendInfo();
            // The whole FriendInfo body is parsed from the stream before it is appended to the
            // last chat list.
            friend.SerialInfo(ref impulse);
            FriendManager.GetInstance().AddToLastChatList(friend);
        }
        #endregion

        #region Action desc
        /// <summary>
        /// 申请添加好友
        /// <summary>
        public static void ApplyForFriend(ulong fullId)
        {
            //流重置
            MsgClient.mOutMsg.Reset();

            // Every request sender follows this shape: reset the shared stream, write the header,
            // write one id, push. A header failure returns quietly.
            BitMemStream _stream = MsgClient.mOutMsg;
            if (!GenericXmlMsgHeaderManager.Instance.PushNameToStream("FRIEND:APPLY", ref _stream))
                return;
            _stream.SerialUInt64(ref fullId);
            PushToServer(_stream, false);
        }

        /// <summary>
        /// 处理好友申请 同意
        /// <summary>
        public static void ApproveAddFriend(ulong fullId)
        {
            //流重置
            MsgClient.mOutMsg.Reset();

            BitMemStream _stream = MsgClient.mOutMsg;
            if (!GenericXmlMsgHeaderManager.Instance.PushNameToStream("FRIEND:APPROVE", ref _stream))
                return;
            _stream.SerialUInt64(ref fullId);
            PushToServer(_stream, false);
        }
        /// <summary>
        /// 处理好友申请 拒绝
        /// <summary>
        public static void RefuseAddFriend(ulong fullId)
        {
            //流重置
            MsgClient.mOutMsg.Reset();

            BitMemStream _stream = MsgClient.mOutMsg;
            if (!GenericXmlMsgHeaderManager.Instance.PushNameToStream("FRIEND:REFUSE", ref _stream))
                return;
            _stream.SerialUInt64(ref fullId);
            PushToServer(_stream, false);
        }
        /// <summary>
        /// 删除某个好友
        /// <summary>
        public static void DeleteFriend(ulong fullId)
        {
            //流重置
            MsgClient.mOutMsg.Reset();

            BitMemStream _stream = MsgClient.mOutMsg;
            if (!GenericXmlMsgHeaderManager.Instance.PushNameToStream("FRIEND:DELETE", ref _stream))
                return;
            _stream.SerialUInt64(ref fullId);
            PushToServer(_stream, false);
        }
        /// <summary>
        /// 查找某个好友的基本信息
        /// <summary>
        public static void FindFriend(ulong fullId)
        {
            //流重置
            MsgClient.mOutMsg.Reset();

            BitMemStream _stream = MsgClient.mOutMsg;
            if (!GenericXmlMsgHeaderManager.Instance.PushNameToStream("FRIEND:FIND", ref _stream))
                return;
            _stream.SerialUInt64(ref fullId);
            PushToServer(_stream, false);
        }
        /// <summary>
        /// 从好友获取能量
        /// <summary>
        public static void GetEnergyFromFriend(ulong fullId)
        {
            MsgClient.mOutMsg.Reset();

            BitMemStream _stream = MsgClient.mOutMsg;
            if (!GenericXmlMsgHeaderManager.Instance.PushNameToStream("FRIEND:GET_ENERGY", ref _stream))
                return;
            _stream.SerialUInt64(ref fullId);
            PushToServer(_stream, false);
        }
        /// <summary>
        /// 给好友发送能量
        /// <summary>
        public static void GiveEnergyToFriend(ulong fullId)
        {
            MsgClient.mOutMsg.Reset();

            BitMemStream _stream = MsgClient.mOutMsg;
            if (!GenericXmlMsgHeaderManager.Instance.PushNameToStream("FRIEND:GIVE_ENERGY", ref _stream))
                return;
            _stream.SerialUInt64(ref fullId);
            PushToServer(_stream, false);
        }

        public static void ShowMenu(uint dataSetId)
        {
            MsgClient.mOutMsg.Reset();

            BitMemStream _stream = MsgClient.mOutMsg;
            if (!GenericXmlMsgHeaderManager.Instance.PushNameToStream("FRIEND:SHOW_MENU", ref _stream))
                return;
            // This request writes a 32-bit data set id, while the FRIEND:SHOW_MENU message read
            // above carries a 64-bit id and a name.
            _stream.Serial(ref dataSetId);
            PushToServer(_stream, false);
        }

        /// <summary>
        /// 请求服务器同步上次聊天对象
        /// </summary>
        public static void RequestAddLastChat(ulong shortId)
        {
            MsgClient.mOutMsg.Reset();

            BitMemStream _stream = MsgClient.mOutMsg;
            if (!GenericXmlMsgHeaderManager.Instance.PushNameToStream("FRIEND:ADD_LAST_CHAT", ref _stream))
                return;
            // shortId is written with SerialUInt64, so it takes the full 64 bits in the stream.
            _stream.SerialUInt64(ref shortId);
            PushToServer(_stream, false);
        }
        #endregion

    }
}
