/*
 * Handles the client side of the IMMORTAL_UNION group protocol, in both directions. Incoming
 * server messages are decoded from a BitMemStream into the shared GroupManager singleton. Outgoing
 * requests are built in the shared MsgClient.mOutMsg buffer and sent with PushToServer.
 * RegisterMessageImpulsions binds each reply name to a static decoder. The decoders replace
 * GroupManager lists, set its leader and membership flags, show or hide panels through
 * GameUIManager, and push ClientEvents so listeners refresh. Some decoders send a follow-up
 * request, such as GetIuMembers after a join or create, or GetIuList after losing the group, so
 * one reply can start another round trip.
 */
using System;
using UnityEngine;
using Common;
using ZenraLix;
using FenteDex;
using GalsaTix;

namespace T3MsgHandle
{
    class MsgGroup : MsgSuperFather
    {
        public MsgGroup()
        {
        }

        /// <summary>
        /// Each reply name maps to exactly one static decoder; a decoder must read fields in the
        /// same order the server wrote them.
        /// </summary>
        public override void RegisterMessageImpulsions()
        {
            AddMessageHandler("IMMORTAL_UNION:SEND_IU_MEMBERS", ImpulseGetIuMembers);
            AddMessageHandler("IMMORTAL_UNION:SEND_IU_INFO", ImpulseGetIuInfo);
            AddMessageHandler("IMMORTAL_UNION:SEND_IU_LIST", ImpulseGetIuList);
            AddMessageHandler("IMMORTAL_UNION:SEND_IU_STATUS", ImpulseGetIuStatus);
            AddMessageHandler("IMMORTAL_UNION:SEND_IU_ACT_STATUS", ImpulseGetIuActStatus);
            AddMessageHandler("IMMORTAL_UNION:SEND_APPLIED_PLAYERS", ImpulseGetIuApplyPlayers);
        }

        /// <summary>
        /// Wire layout is a UInt32 count followed by that many ApproveMemberInfo records. The list
        /// is cleared first, so it is replaced rather than appended. For example, a count of 3
        /// leaves exactly three entries, and a count of 0 empties it.
        /// </summary>
        public static void ImpulseGetIuApplyPlayers(ref BitMemStream impluse)
        {
            UInt32 playerAmount = 0;
            impluse.Serial(ref playerAmount);
            Singleton<GroupManager>.GetInstance().mApproveMemberList.Clear();
            // The int index is compared with the UInt32 count by promoting both to long, so the
            // comparison holds for any count.
            for (int i = 0; i < playerAmount; i++)
            {
                ApproveMemberInfo oneApproveMember = new ApproveMemberInfo();
                oneApproveMember.SerialInfo(ref impluse);
                Singleton<GroupManager>.GetInstance().mApproveMemberList.Add(oneApproveMember);
            }

            // Two separate events are pushed, one to redraw the applicant list and one for the
            // approval count. Each is skipped if CreateEvent returns null.
            ClientEvent refreshMemberList = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (refreshMemberList != null)
            {
                refreshMemberList.SetID(GameEventID.GEFlushApplyList);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(refreshMemberList);
            }

            ClientEvent approveCountChange = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (approveCountChange != null)
            {
                approveCountChange.SetID(GameEventID.GEAPPROVECOUNTCHANGED);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(approveCountChange);
            }
        }

        /// <summary>
        /// The message type and text are stored on MsgPanelManager before the bulletin window is
        /// shown. The text comes from the static string table, looked up by key.
        /// </summary>
        private static void ShowBulletin(string stringKey)
        {
            Singleton<MsgPanelManager>.GetInstance().msgType = TMsgType.MsgString;
            Singleton<MsgPanelManager>.GetInstance().msgText = StringManagerParser.instance().GetStaticStringVal(stringKey);
            GameUIManager.instance.ShowWindow("PBB_BulletinBoard", true);
        }

        /// <summary>
        /// Wire layout is a UInt32 opCode, then a UInt64 groupId, then a UInt64 joinPlayId. All
        /// three are read for every opCode, even when a case uses neither id. One event is created
        /// up front, and only the cases that use it fill in an ID and push it.
        /// </summary>
        public static void ImpulseGetIuActStatus(ref BitMemStream impluse)
        {
            UInt32 opCode = 0;
            UInt64 groupId = 0;
            UInt64 joinPlayId = 0;

            impluse.Serial(ref opCode);
            impluse.SerialUInt64(ref groupId);
            impluse.SerialUInt64(ref joinPlayId);

            ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            switch (opCode)
            {
                case 0:  //JIS_APPOVED
                    // The approved applicant is dropped from the local pending list. The follow-up
                    // count event lets listeners recompute the approval badge.
                    Singleton<GroupManager>.GetInstance().removeApproveMember(joinPlayId);
                    if (eve != null)
                    {
                        eve.SetID(GameEventID.GEApproveStatusChanged);
                        eve.AddParameter(joinPlayId.ToString());
                        RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
                    }

                    ClientEvent approveCountChange = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                    if (approveCountChange != null)
                    {
                        approveCountChange.SetID(GameEventID.GEAPPROVECOUNTCHANGED);
                        RealSingleton<ClientEventManager>.GetInstance().PushEvent(approveCountChange);
                    }
                    break;
                case 2:  //JIS_DISBANDED
                    // Clears the member list and group info but leaves mHaveGroupOrNot and
                    // mIsLeader unchanged.
                    Singleton<GroupManager>.GetInstance().mAllMemberList.Clear();
                    Singleton<GroupManager>.GetInstance().mGroupInfo = null;
                    GameUIManager.instance.ShowWindow("PGR_Group", false);
                    break;
                case 4:  //JIS_LEAVED
                    // Release runs before the apply counter is reset to 0, so the counter is zero
                    // whatever Release does to it.
                    Singleton<GroupManager>.GetInstance().Release();
                    GameUIManager.instance.ShowWindow("PGR_Group", false);
                    Singleton<GroupManager>.GetInstance().mHadApplyTotalCount = 0;
                    break;
                case 6:  //JIS_APPLIED
                    if (eve != null)
                    {
                        eve.SetID(GameEventID.GEApplyForGroupStateChange);
                        eve.AddParameter(groupId.ToString());
                        RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
                    }
                    // Counts one more outstanding application; case 17 takes one back off.
                    ++Singleton<GroupManager>.GetInstance().mHadApplyTotalCount;
                    break;
                // Performs the same steps as case 0: removes the applicant, pushes the status
                // event carrying joinPlayId, then pushes the count event.
                case 10:  //JIA_APPOVED
                    Singleton<GroupManager>.GetInstance().removeApproveMember(joinPlayId);
                    if (eve != null)
                    {
                        eve.SetID(GameEventID.GEApproveStatusChanged);
                        eve.AddParameter(joinPlayId.ToString());
                        RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
                    }
                    ClientEvent approveCountChange2 = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                    if (approveCountChange2 != null)
                    {
                        approveCountChange2.SetID(GameEventID.GEAPPROVECOUNTCHANGED);
                        RealSingleton<ClientEventManager>.GetInstance().PushEvent(approveCountChange2);
                    }
                    break;          
                case 12:// JIA_FIEROUTED
                    if (eve != null)
                    {
                        eve.SetID(GameEventID.GEFireOutSuccess);
                        RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
                    }
                    break;
                case 15:// JIA_DEMISED
                    // The leader flag is dropped and pending applicants are cleared, since
                    // handling applications is tied to leadership in this client.
                    Singleton<GroupManager>.GetInstance().mIsLeader = false;
                    Singleton<GroupManager>.GetInstance().mApproveMemberList.Clear();
                    if (eve != null)
                    {
                        eve.SetID(GameEventID.GEHandToOther);
                        RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
                    }
                    break;
                case 17: //JIA_APPLYREMOVED
                    if (eve != null)
                    {
                        eve.SetID(GameEventID.GECancelForJoinSuccess);
                        eve.AddParameter(groupId.ToString());
                        RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
                    }
                    // Undoes the increment from case 6 for a withdrawn application.
                    --Singleton<GroupManager>.GetInstance().mHadApplyTotalCount;
                    break;
                case 19:// JIA_CREATENOPCODEEXISTED 战盟等级不足，不可建战盟
                    ShowBulletin("create_group_level_not_enouth");
                    break;
                case 20:// JIA_CREATEFUNDLACKLING 创建战盟无钱
                    ShowBulletin("create_group_money_not_enough");
                    break;
                case 21:// JIA_CREATECHARINVALID 包含特殊字符
                    ShowBulletin("illegal_group_name");
                    break;
                case 22: //JIA_CREATESUCCEED
                    // The local flags are set before GetIuMembers is sent, so ImpulseGetIuMembers
                    // sees a leader when the member list arrives.
                    Singleton<GroupManager>.GetInstance().mHaveGroupOrNot = true;
                    Singleton<GroupManager>.GetInstance().mIsLeader = true;
                    GameUIManager.instance.ShowWindow("PGR_Group", true);
                    GetIuMembers();
                    break;
                case 23://JIA_CREATENAMEINVALID
                    ShowBulletin("wrong_char");
                    break;
                case 24: //JIA_CREATENAMEEXISTED
                    ShowBulletin("group_exist");
                    break;
                // No client-side reaction for this code.
                case 25:// JIA_CREATENAMESAMEASMASTER
                    break;
                case 26: //JIA_APPLYACTIVEEXISTED
                    ShowBulletin("had_join_group");
                    break;
                case 27: //JIA_APPLYCORPSREFUSED
                    ShowBulletin("be_refused");
                    break;
                case 28:// JIA_FIROUTREFUSED
                    // The group panel is hidden only if open. The chat panel is closed only when
                    // it is open on the guild channel, so other chat channels stay visible.
                    ShowBulletin("be_kicked");
                    if (GameUIManager.instance.IsPanelVisible("PGR_Group") == true)
                    {
                        GameUIManager.instance.ShowWindow("PGR_Group", false);
                    }

                    if (GameUIManager.instance.IsPanelVisible("PC2_Chat") == true
                        && Singleton<ChatManager>.GetInstance().GetUIChatChannel() == TChatChannel.guild)
                    {
                        GameUIManager.instance.ShowWindow("PC2_Chat", false);
                    }
                    break;
                case 29://JIA_APPLYCORPSCAPPED
                    ShowBulletin("group_is_full");
                    break;
                // Shows the bulletin for the group_name_too_short key.
                case 30:
                    ShowBulletin("group_name_too_short");
                    break;
                case 31:// JIA_DISBANDED
                    // No client-side reaction for this code.
                    break;
                case 32:// JIA_CREATEYBLACK
                    ShowBulletin("create_group_ubyb_not_enough");
                    break;
                // Unlisted opCodes are ignored; the three fields have already been consumed, so
                // the stream position stays correct.
                default:
                    break;
            }
        }

        /// <summary>
        /// Wire layout is a UInt32 opCode followed by a UInt64 groupId. None of the handled cases
        /// use groupId, but it is still read to keep the stream aligned.
        /// </summary>
        public static void ImpulseGetIuStatus(ref BitMemStream impluse)
        {
            UInt32 opCode = 0;
            UInt64 groupId = 0;

            impluse.Serial(ref opCode);
            impluse.SerialUInt64(ref groupId);

            switch (opCode)
            {
                case 8: //IS_JOINED
                    // Joined as an ordinary member: the create panel is swapped for the group
                    // panel, and the member list is requested to fill it.
                    Singleton<GroupManager>.GetInstance().mIsLeader = false;
                    Singleton<GroupManager>.GetInstance().mHaveGroupOrNot = true;
					GameUIManager.instance.ShowWindow("PCG_CreatGroup", false);
					GameUIManager.instance.ShowWindow("PGR_Group", true);
                    GetIuMembers();
                    break;
                case 9://IS_UNCORPS
                    // Without a group, the member list is cleared and the public group list is
                    // requested instead. ImpulseGetIuList opens the list window when it arrives.
                    Singleton<GroupManager>.GetInstance().mHaveGroupOrNot = false;
                    Singleton<GroupManager>.GetInstance().mAllMemberList.Clear();
                    GetIuList();
                    break;
                case 14:
                    // Handled like case 8, except the player is marked as leader.
                    Singleton<GroupManager>.GetInstance().mHaveGroupOrNot = true;
                    Singleton<GroupManager>.GetInstance().mIsLeader = true;
					GameUIManager.instance.ShowWindow("PCG_CreatGroup", false);
					GameUIManager.instance.ShowWindow("PGR_Group", true);
                    GetIuMembers();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Wire layout is a UInt32 count followed by that many GroupInfo records. Any exception
        /// while decoding is caught and discarded. In that case the list keeps whatever was added
        /// before the failure, and the list window is not shown.
        /// </summary>
        public static void ImpulseGetIuList(ref BitMemStream impluse)
        {
            try
            {
                UInt32 groupInfoAmount = 0;
                impluse.Serial(ref groupInfoAmount);
                // mHadApplyTotalCount is reset to 0 and incremented once per received group, so it
                // ends equal to the group count. For example, 5 groups give 5.
                Singleton<GroupManager>.GetInstance().mHadApplyTotalCount = 0;
                Singleton<GroupManager>.GetInstance().mGroupList.Clear();
                for (int i = 0; i < groupInfoAmount; ++i)
                {
                    GroupInfo nGroupInfo = new GroupInfo();
                    nGroupInfo.SerialInfo(ref impluse);
                    Singleton<GroupManager>.GetInstance().mGroupList.Add(nGroupInfo);
                    ++Singleton<GroupManager>.GetInstance().mHadApplyTotalCount;
                }
                // The window is shown only after the whole list has been decoded.
                GameUIManager.instance.ShowWindow("PGL_GroupList", true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A single GroupInfo record replaces mGroupInfo whole, then a refresh event is pushed.
        /// </summary>
        public static void ImpulseGetIuInfo(ref BitMemStream impluse)
        {
            GroupInfo nGroupInfo = new GroupInfo();
            nGroupInfo.SerialInfo(ref impluse);
            Singleton<GroupManager>.GetInstance().mGroupInfo = nGroupInfo;
            ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (eve != null)
            {
                eve.SetID(GameEventID.GEFlushGroupInfo);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
            }
        }

        /// <summary>
        /// Wire layout is a UInt32 count followed by that many MemberInfo records, which replace
        /// mAllMemberList. After the list is rebuilt, GroupManager is queried for membership and
        /// leadership, so those checks see the new members. Exceptions during decoding or the
        /// checks are caught and discarded.
        /// </summary>
        public static void ImpulseGetIuMembers(ref BitMemStream impluse)
        {
            try
            {
                UInt32 amount = 0;
                impluse.Serial(ref amount);
                Singleton<GroupManager>.GetInstance().mAllMemberList.Clear();
                for (int i = 0; i < amount; ++i)
                {
                    MemberInfo nMemInfo = new MemberInfo();
                    nMemInfo.SerialInfo(ref impluse);
                    Singleton<GroupManager>.GetInstance().mAllMemberList.Add(nMemInfo);
                }
                if (!Singleton<GroupManager>.GetInstance().hasGroup())
                {
                    if (GameUIManager.instance.IsPanelVisible("PGL_GroupList"))
                    {
                        GameUIManager.instance.ShowWindow("PGL_GroupList", false);
                    }
                    ShowBulletin("you_enter_group");
                }
                else
                {
                    // Detects a leadership transfer to this player. If the local flag says member
                    // but the new list says leader, the flag is set and GEBeHandedSuccess fires
                    // once. Later lists then see mIsLeader true and skip this.
                    if (!Singleton<GroupManager>.GetInstance().mIsLeader
                    && Singleton<GroupManager>.GetInstance().isGroupLeader())
                    {
                        Singleton<GroupManager>.GetInstance().mIsLeader = true;
                        ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                        eve.SetID(GameEventID.GEBeHandedSuccess);
                        RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
                    }
                    // Pushed on every member-list update for a player who has a group, whether or
                    // not leadership changed.
                    ClientEvent memberStatueChange = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
                    memberStatueChange.SetID(GameEventID.GEMemberStatuChange);
                    RealSingleton<ClientEventManager>.GetInstance().PushEvent(memberStatueChange);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Every request follows one pattern. The shared MsgClient.mOutMsg is reset, because each
        /// request reuses the same buffer. The message name is written as a header, and only if
        /// PushNameToStream succeeds is any payload written and the stream sent. If the name is not
        /// recognised, nothing is sent.
        /// </summary>
        public static void GetIuList()
        {
            MsgClient.mOutMsg.Reset();
            ZenraLix.BitMemStream rOut = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("IMMORTAL_UNION:GET_IU_LIST", ref rOut))
            {
                PushToServer(rOut);
            }
        }

        /// <summary>
        /// Payload order is the group name, then the currency choice as a UInt32; the server
        /// replies through opCodes 19–24, 30 and 32 of ImpulseGetIuActStatus.
        /// </summary>
        public static void CreateGroup(ref string groupName, GroupCreateMoneyType moneyType)
        {
            MsgClient.mOutMsg.Reset();
            ZenraLix.BitMemStream rOut = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("IMMORTAL_UNION:CREATE", ref rOut))
            {
                // The enum is cast to a UInt32 so it takes a fixed width on the wire.
                UInt32 moneySel = (UInt32) moneyType;
                rOut.Serial(ref groupName);
                rOut.Serial(ref moneySel);
                PushToServer(rOut);
            }
        }

        public static void DisBandGroup()
        {
            MsgClient.mOutMsg.Reset();
            ZenraLix.BitMemStream rOut = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("IMMORTAL_UNION:DISBAND", ref rOut))
            {
                PushToServer(rOut);
            }
        }

        public static void GetIuMembers()
        {
            MsgClient.mOutMsg.Reset();
            ZenraLix.BitMemStream rOut = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("IMMORTAL_UNION:GET_IU_MEMBERS", ref rOut))
            {
                PushToServer(rOut);
            }
        }

        public static void GetApplyList()
        {
            MsgClient.mOutMsg.Reset();
            ZenraLix.BitMemStream rOut = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("IMMORTAL_UNION:GET_APPLIED_LIST", ref rOut))
            {
                PushToServer(rOut);
            }
        }

        /// <summary>
        /// Payload is the target groupId as a UInt64. A successful reply arrives as opCode 6, which
        /// increments the local apply count.
        /// </summary>
        public static void ApplyForJoin(UInt64 groupId)
        {
            MsgClient.mOutMsg.Reset();
            ZenraLix.BitMemStream rOut = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("IMMORTAL_UNION:APPLY_FOR_JOIN_IN", ref rOut))
            {
                rOut.SerialUInt64(ref groupId);
                PushToServer(rOut);
            }                  
        }

        /// <summary>
        /// Payload is the groupId of the application to withdraw. The matching reply is opCode 17.
        /// </summary>
        public static void CancenForJoin(UInt64 groupId)
        {
            MsgClient.mOutMsg.Reset();
            ZenraLix.BitMemStream rOut = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("IMMORTAL_UNION:CANCLE_JOIN_IN", ref rOut))
            {
                rOut.SerialUInt64(ref groupId);
                PushToServer(rOut);
            }
        }

        /// <summary>
        /// Payload is the UInt64 id of the member to remove.
        /// </summary>
        public static void FireOutMember(UInt64 memberId)
        {
            MsgClient.mOutMsg.Reset();
            ZenraLix.BitMemStream rOut = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("IMMORTAL_UNION:FIRE_OUT", ref rOut))
            {
                rOut.SerialUInt64(ref memberId);
                PushToServer(rOut);
            }
        }

        public static void MemberLeave()
        {
            MsgClient.mOutMsg.Reset();
            ZenraLix.BitMemStream rOut = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("IMMORTAL_UNION:LEAVE", ref rOut))
            {
                PushToServer(rOut);
            }
        }

        /// <summary>
        /// Payload is the applicant's UInt64 id. The reply, opCode 0 or 10, removes that id from
        /// the pending list.
        /// </summary>
        public static void AgreeMemberJoin(UInt64 playId)
        {
            MsgClient.mOutMsg.Reset();
            ZenraLix.BitMemStream rOut = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("IMMORTAL_UNION:AGREE_JOIN_IN", ref rOut))
            {
                rOut.SerialUInt64(ref playId);
                PushToServer(rOut);
            }
        }

        /// <summary>
        /// Payload is the applicant's UInt64 id, sent under the REFUSE message name.
        /// </summary>
        public static void RefuseMemberJoin(UInt64 playId)
        {
            MsgClient.mOutMsg.Reset();
            ZenraLix.BitMemStream rOut = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("IMMORTAL_UNION:REFUSE", ref rOut))
            {
                rOut.SerialUInt64(ref playId);
                PushToServer(rOut);
            }
        }

        /// <summary>
        /// The reply is decoded by ImpulseGetIuStatus.
        /// </summary>
        public static void GetIuStatus()
        {
            MsgClient.mOutMsg.Reset();
            ZenraLix.BitMemStream rOut = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("IMMORTAL_UNION:GET_IU_STATUS", ref rOut))
            {
                PushToServer(rOut);
            }
        }

        /// <summary>
        /// The reply is decoded by ImpulseGetIuInfo.
        /// </summary>
        public static void GetIuInfo()
        {
            MsgClient.mOutMsg.Reset();
            ZenraLix.BitMemStream rOut = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("IMMORTAL_UNION:GET_IU_INFO", ref rOut))
            {
                PushToServer(rOut);
            }
        }       

        /// <summary>
        /// Payload is the UInt64 id of the new leader, sent under the DEMISS message name. The
        /// matching reply is opCode 15, which clears the local leader flag.
        /// </summary>
        public static void HandToOther(UInt64 playId)
        {
            MsgClient.mOutMsg.Reset();
            ZenraLix.BitMemStream rOut = MsgClient.mOutMsg;
            if (Singleton<GenericXmlMsgHeaderManager>.Instance.PushNameToStream("IMMORTAL_UNION:DEMISS", ref rOut))
            {
                rOut.SerialUInt64(ref playId);
                PushToServer(rOut);
            }
        }
    }
}
