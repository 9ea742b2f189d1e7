/*
 * Client state of the player's immortal union, filled by MsgGroup: the member list, the union
 * info, the list of unions to apply to, the players waiting for approval, and whether the player
 * is in a union and leads it.
 */
using System;
using System.Collections.Generic;

namespace FenteDex
{
    public class GroupManager : Singleton<GroupManager>
    {
        public bool mIsLeader = false;
        public bool mHaveGroupOrNot = false;
        public int mHadApplyTotalCount = 0;
        public GroupInfo mGroupInfo = null;
        public List<MemberInfo> mAllMemberList = new List<MemberInfo>();
        public List<GroupInfo> mGroupList = new List<GroupInfo>();
        public List<ApproveMemberInfo> mApproveMemberList = new List<ApproveMemberInfo>();

        public bool hasGroup()
        {
            return mHaveGroupOrNot;
        }

        /// <summary>
        /// True when the user's own entry in the member list has the leader title (0).
        /// </summary>
        public bool isGroupLeader()
        {
            for (int i = 0; i < mAllMemberList.Count; i++)
            {
                MemberInfo info = mAllMemberList[i];
                if (info != null && info.name.Equals(UserEntity.UserName))
                {
                    return info.iuTitle == 0;
                }
            }
            return false;
        }

        public void removeApproveMember(ulong memberId)
        {
            for (int i = mApproveMemberList.Count - 1; i >= 0; i--)
            {
                if (mApproveMemberList[i].mId == memberId)
                {
                    mApproveMemberList.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Forgets the union after leaving it.
        /// </summary>
        public void Release()
        {
            mIsLeader = false;
            mHaveGroupOrNot = false;
            mGroupInfo = null;
            mAllMemberList.Clear();
            mApproveMemberList.Clear();
        }
    }
}
