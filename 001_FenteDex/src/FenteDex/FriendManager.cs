/*
 * Keeps the client's friend, pending-approval and recent-chat lists, plus the per-friend state
 * that FriendInfo.SerialInfo reads. Entries are matched by short ID, which is the bits of a 64-bit
 * full ID above the low 24. Adds skip duplicates, and updates, deletes and lookups act on the
 * first match only. Each change to a list or to a friend's online or energy state is followed by
 * an event pushed through ClientEventManager, carrying the list type and the entry or full ID, so
 * views follow events rather than the lists. A recommended friend is held in fields until the next
 * scene load ends, then a message or an apply confirmation is shown.
 */
using Common;
using FenteDex;
using UnityEngine;
using System.Collections.Generic;
using T3MsgHandle;
using GalsaTix;

namespace FenteDex
{
    /// <summary>
    /// One friend or applicant taken from a friend message; its fields keep their defaults
    /// (offline, NoSex, zero energy counts) until SerialInfo fills them.
    /// </summary>
    public class FriendInfo
    {
        public bool isOnline = false;
        public string name = null;
        public uint roleID;
        public byte level;
        public ERole role;
        public int pvpScore;
        public int battleScore;
        public ESex sex = ESex.NoSex;
        public ulong fullID;
        /// <summary>
        /// The two energy counts are also overwritten by FriendManager's
        /// ChangeGiveEnergyToFriendTimes and ChangeFriendGiveEnergyTimes.
        /// </summary>
        public int giveEnergyToFriendTimes;
        public int friendGiveEnergyTimes;
        
        /// <summary>
        /// The order of the Serial calls is the layout on the stream: online flag, level, sex byte,
        /// battle score, pvp score, role number, role ID, name, full ID, then an optional energy
        /// block. Moving any call shifts every field after it.
        /// </summary>
        public void SerialInfo(ref ZenraLix.BitMemStream msg)
        {
            uint roleIDValue = 0;
            // Role and sex go through local temporaries of their wire widths, a uint and a byte,
            // and are cast to the enums only after the full ID, with no range check on the number.
            byte sexValue = (byte)ESex.Female;

            msg.Serial(ref isOnline);
            msg.Serial(ref level);
            msg.Serial(ref sexValue);
            msg.Serial(ref battleScore);
            msg.Serial(ref pvpScore);
            msg.Serial(ref roleIDValue);
            msg.Serial(ref roleID);
            msg.SerialUnicodeString(ref name);
            msg.SerialUInt64(ref fullID);

            role = (ERole)roleIDValue;
            sex = (ESex)sexValue;

            // The energy block is present only when this flag is true; when it is false the two
            // counts stay as they were, which is zero on a new FriendInfo.
            bool hasEnergyInfo = false;
            msg.Serial(ref hasEnergyInfo);
            if (hasEnergyInfo)
            {
                msg.Serial(ref giveEnergyToFriendTimes);
                msg.Serial(ref friendGiveEnergyTimes);
            }
        }
    }

    /// <summary>
    /// Reached through Singleton&lt;FriendManager&gt;. The three lists are public fields, so
    /// changing them outside these methods raises no events.
    /// </summary>
    public class FriendManager : Singleton<FriendManager>
    {
        /// <summary>
        /// Recommendation state written by RecommandFriend and read when the next scene load ends;
        /// Clear resets it.
        /// </summary>
        private ulong mRecommandId;
        private string mRecommandName = string.Empty;
        private int mFriendPoint;
	
        public List<FriendInfo> ApproveList = new List<FriendInfo>();       //好友验证列表
        public List<FriendInfo> mFriendList = new List<FriendInfo>();       //好友列表
        public List<FriendInfo> mLastChatList = new List<FriendInfo>();     //最近聊天列表

        public FriendManager()
        {
        }

        public int GetFriendNum()
        {
            return mFriendList.Count;
        }
        /// <summary>
        /// 获取排序后的好友列表
        /// 1.先在线，后离线
        /// 2.根据pvpScro从高到低排序
        /// 3.空值忽略
        /// </summary>
        public List<FriendInfo> GetSortFriendList()
        {
            // Builds a new list by insertion. Online friends form a block at the front and offline
            // friends a block behind it, each in descending pvpScore; null entries are dropped.
            List<FriendInfo> sortList = new List<FriendInfo>();
            for (int i = 0, count = mFriendList.Count; i < count; i++ )
            {
                FriendInfo friend = mFriendList[i];
                if (null == friend)
                {
                    continue;
                }

                int sortCount = sortList.Count;
                if (0 == sortCount)
                {
                    sortList.Add(friend);
                }
                else if (friend.isOnline)
                {
                    bool isFind = false;
                    // Online entries are scanned from the back. The first one scoring at least as
                    // high is the lowest such score, so inserting after it keeps the block
                    // descending and puts a new tie after existing equals. Example: online [50,
                    // 30] and a new 40: j=1 tests 40<=30, false; j=0 tests 40<=50, true; insert at
                    // 1 gives [50, 40, 30].
                    for (int j = sortCount - 1; j >= 0; j-- )
                    {
                        FriendInfo curFriend = sortList[j];
                        if (null == curFriend || !curFriend.isOnline)
                        {
                            continue;
                        }
                        if (friend.pvpScore <= curFriend.pvpScore)
                        {
                            sortList.Insert(j + 1, friend);
                            isFind = true;
                            break;
                        }
                    }
                    if (!isFind)
                    {
                        // No online entry scores as high, or there are none yet, so the friend
                        // goes to the very front, still ahead of any offline block.
                        sortList.Insert(0, friend);
                    }
                }
                else
                {
                    bool isFind = false;
                    // Offline entries are scanned from the front and the friend goes before the
                    // first one it equals or beats, so among equal offline scores the newest lands
                    // first.
                    for (int j = 0; j < sortCount; j++)
                    {
                        FriendInfo curFriend = sortList[j];
                        if (null == curFriend || curFriend.isOnline)
                        {
                            continue;
                        }
                        if (friend.pvpScore >= curFriend.pvpScore)
                        {
                            sortList.Insert(j, friend);
                            isFind = true;
                            break;
                        }
                    }
                    if (!isFind)
                    {
                        // Lower than every offline entry, or no offline entry yet, so it goes at
                        // the very end, behind the online block.
                        sortList.Add(friend);
                    }
                }
            }
            // mFriendList is replaced rather than reordered in place; a caller still holding the
            // old list keeps the old order and any nulls.
            mFriendList = sortList;
            return mFriendList;
        }
        /// <summary>
        /// 增加到验证列表
        /// </summary>
        public void AddToApproveList(FriendInfo info)
        {
            if (null == info )
            {
                return;
            }
            // Someone already on the friend list is never added as an applicant.
            if (IsFriend(info.fullID))
            {
                return;
            }
          
            // Duplicates are found by short ID, so a repeat application whose full ID differs only
            // outside those bits is ignored and no event fires.
            for (int i = 0, count = ApproveList.Count; i < count; i++ )
            {
                FriendInfo tempInfo = ApproveList[i];
                if (null != tempInfo && IsShortIdEqual(tempInfo.fullID,info.fullID))
                {
                    return;
                }
            }
            ApproveList.Add(info);
            //发事件，添加到审核列表
            ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (null != eve)
            {
                eve.SetID(GameEventID.GEFriendAdd);
                eve.AddParameter(FriendListType.Approve);
                eve.AddParameter(info);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
            }
        }
        /// <summary>
        /// 增加到好友列表
        /// </summary>
        public void AddToFriendList(FriendInfo info)
        {
            if (null == info)
            {
                return;
            }
            // Only the friend list is checked; a matching applicant stays in ApproveList until
            // DeleteFromApproveList removes it.
            if (IsFriend(info.fullID))
            {
                return;
            }
          
            mFriendList.Add(info);
            //发事件，添加到好友列表
            ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (null != eve)
            {
                eve.SetID(GameEventID.GEFriendAdd);
                eve.AddParameter(FriendListType.Friend);
                eve.AddParameter(info);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
            }
        }

        /// <summary>
        /// 从验证列表中删除
        /// </summary>
        public void DeleteFromApproveList(ulong fullId)
        {
            FriendInfo info = null;
            for (int i = 0, count = ApproveList.Count; i < count; i++ )
            {
                info = ApproveList[i];
                if (null != info && IsShortIdEqual(info.fullID,fullId))
                {
                    // Only the first entry with a matching short ID is removed. The break after
                    // Remove also stops the loop before the cached count runs past the shortened
                    // list. The event carries the full ID passed in, not the stored one, and
                    // nothing fires when no entry matches.
                    ApproveList.Remove(info);
                    //发事件，避免重复操作
                    ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                    if (null != eve)
                    {
                        eve.SetID(GameEventID.GEFriendDelete);
                        eve.AddParameter(FriendListType.Approve);
                        eve.AddParameter(fullId);
                        RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// 从好友列表中删除好友
        /// </summary>
        public void DeleteFromFriendList(ulong fullId)
        {
            FriendInfo info = null;
            for (int i = 0, count = mFriendList.Count; i < count; i++ )
            {
                info = mFriendList[i];
                if (null != info && IsShortIdEqual(info.fullID, fullId))
                {
                    // Same first-match removal and event as DeleteFromApproveList, tagged
                    // FriendListType.Friend.
                    mFriendList.Remove(info);
                    //发事件，避免重复操作
                    ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                    if (null != eve)
                    {
                        eve.SetID(GameEventID.GEFriendDelete);
                        eve.AddParameter(FriendListType.Friend);
                        eve.AddParameter(fullId);
                        RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
                    }
                    break;
                }
            }
        }

        public void AddToLastChatList(FriendInfo info)
        {
            // mLastChatList is a public field that can be reassigned, so it is checked for null
            // before use.
            if (null == info || null == mLastChatList)
            {
                return;
            }
            // Entries are unique by short ID and new ones are appended, so the list keeps
            // first-chat order; GELastChatAdd fires only when something is added.
            for (int i = 0, count = mLastChatList.Count; i < count; i++ )
            {
                FriendInfo tempInfo = mLastChatList[i];
                if (null != tempInfo && IsShortIdEqual(info.fullID, tempInfo.fullID))
                {
                    return;
                }
            }
            mLastChatList.Add(info);
            ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (null != eve)
            {
                eve.SetID(GameEventID.GELastChatAdd);
                eve.AddParameter(info);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
            }
        }

        /// <summary>
        /// 改变次数
        /// </summary>
        public void ChangeFriendGiveEnergyTimes(ulong fullId, int times)
        {
            // Only entries on mFriendList are updated; an ID not on it changes nothing and raises
            // no event.
            FriendInfo info = null;
            for (int i = 0, count = mFriendList.Count; i < count; i++)
            {
                info = mFriendList[i];
                if (null != info && IsShortIdEqual(info.fullID, fullId))
                {
                    info.friendGiveEnergyTimes = times;

                    ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                    if (null != eve)
                    {
                        // Both energy-count methods raise this same event with only the full ID,
                        // so a listener must read both counts back from the friend entry.
                        eve.SetID(GameEventID.GEFriendEnergyStateChange);
                        eve.AddParameter(fullId);
                        RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// 改变次数
        /// </summary>
        public void ChangeGiveEnergyToFriendTimes(ulong fullId, int times)
        {
            FriendInfo info = null;
            for (int i = 0, count = mFriendList.Count; i < count; i++)
            {
                info = mFriendList[i];
                if (null != info && IsShortIdEqual(info.fullID, fullId))
                {
                    info.giveEnergyToFriendTimes = times;

                    ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                    if (null != eve)
                    {
                        eve.SetID(GameEventID.GEFriendEnergyStateChange);
                        eve.AddParameter(fullId);
                        RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// 好友下线
        /// </summary>
        public void FriendOffline(ulong fullId)
        {
            FriendInfo info = null;
            for (int i = 0, count = mFriendList.Count; i < count; i++ )
            {
                info = mFriendList[i];
                if (null != info && IsShortIdEqual(info.fullID,fullId))
                {
                    // The event carries the new online flag and then the full ID. The list order
                    // is not changed here, so online and offline blocks only regroup when
                    // GetSortFriendList runs again.
                    info.isOnline = false;
                    ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                    if (null != eve)
                    {
                        eve.SetID(GameEventID.GEFriendOnlineStateChange);
                        eve.AddParameter(info.isOnline);
                        eve.AddParameter(fullId);
                        RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// 好友上线
        /// </summary>
        public void FriendOnline(ulong fullId)
        {
            FriendInfo info = null;
            for (int i = 0, count = mFriendList.Count; i < count; i++ )
            {
                info = mFriendList[i];
                if (null != info && IsShortIdEqual(info.fullID,fullId))
                {
                    info.isOnline = true;
                    ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                    if (null != eve)
                    {
                        eve.SetID(GameEventID.GEFriendOnlineStateChange);
                        eve.AddParameter(info.isOnline);
                        eve.AddParameter(fullId);
                        RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// 判断是否为好友
        /// </summary>
        public bool IsFriend(ulong fullId)
        {
            FriendInfo info = null;
            for (int i = 0, count = mFriendList.Count; i < count; i++ )
            {
                info = mFriendList[i];
                // Matches by short ID, so any full ID whose bits 24 to 55 agree counts as the same
                // friend.
                if (null != info && IsShortIdEqual(info.fullID,fullId))
                {
                    return true;
                }
            }
            return false;
        }

        public static uint FullIdToShortId(ulong fullId)
        {
            // Drops the low 24 bits, and the uint cast keeps the next 32. Example:
            // 0x123456789ABCDEF0 >> 24 is 0x123456789A, and the cast keeps 0x3456789A, so the top
            // 8 bits are ignored too.
            return (uint)(fullId >> 24);
        }
        public static bool IsShortIdEqual(ulong fullId1,ulong fullId2)
        {
            // Same reduction as FullIdToShortId on both sides; two IDs differing only in their low
            // 24 or top 8 bits compare equal.
            return (uint)(fullId1 >> 24) == (uint)(fullId2 >> 24);
        }

        public bool IsMySelf(ulong fullId)
        {
            // Compares the short ID with the selected character's RoleID; with no character
            // selected the result is false.
            uint shortId = (uint)(fullId >> 24);
            CharSummary curChar = Singleton<GameClient>.GetInstance().GetSelectChar();
            if (null == curChar)
            {
                return false;
            }
            if (shortId == curChar.RoleID)
            {
                return true;
            }
            return false;
        }
        public bool IsOnLine(ulong fullId)
        {
            FriendInfo info = null;
            for (int i = 0, count = mFriendList.Count; i < count; i++ )
            {
                info = mFriendList[i];
                if (null != info && IsShortIdEqual(info.fullID,fullId))
                {
                    return info.isOnline;
                }
            }
            // False both for an offline friend and for an ID that is not on the friend list.
            return false;
        }
        /// <summary>
        /// 清空
        /// </summary>
        public void Clear()
        {
            ApproveList.Clear();
            mFriendList.Clear();
            mLastChatList.Clear();
            mRecommandId = 0;
            mRecommandName = string.Empty;
            mFriendPoint = 0;
        }

        public void RecommandFriend(ulong friendId, string friendName, int friendPoint)
        {
            // Registers ProcessFriendPoint for the next GELoadSceneEnd and stores the
            // recommendation. A second call before that event overwrites the values, and the
            // handler reads whatever is stored when the load ends.
            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GELoadSceneEnd, ProcessFriendPoint);
            mRecommandId = friendId;
            mRecommandName = friendName;
            mFriendPoint = friendPoint;
        }

        private void OnRealApply()
        {
            // Sends the stored ID as it stands when the player confirms, which is after
            // ProcessFriendPoint has run.
            MsgFriend.ApplyForFriend(mRecommandId);
        }
        private void ProcessFriendPoint(ClientEvent eve)
        {
            // The handler removes itself first, so it runs once for each RecommandFriend
            // registration.
            RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GELoadSceneEnd, ProcessFriendPoint);
            // If the player is already a friend, a one-button message shows the recommended name
            // and point count. Otherwise the PAF_Affirm window shows the same values, and
            // OnRealApply sends the application only if the player confirms.
            if (IsFriend(mRecommandId))
            {
                string symbolOK = StringManagerParser.instance().GetStaticStringVal("Button_OK");
                string mmessage = string.Format(StringManagerParser.instance().GetStaticStringVal("warning_get_freind_point"), mRecommandName,mFriendPoint);
                MessageBoxManager.GetInstance().ShowMessageBox(string.Empty, mmessage, symbolOK, string.Empty, null, null);
            }
            else
            {
                AffrimManager.GetInstance().WarningWords = string.Format(StringManagerParser.instance().GetStaticStringVal("warning_apply_friend"), mRecommandName, mFriendPoint);
                AffrimManager.GetInstance().OnAffirmed = OnRealApply;
                GameUIManager.instance.ShowWindow("PAF_Affirm", true);
            }
        }
        
    }
}
