/*
 * My guild window (PGR_Group): the guild's info (IMMORTAL_UNION:SEND_IU_INFO), its members as PeopleListItem rows and,
 * for the leader, the applicants with approve / refuse and the actions on the ticked members (kick, hand over) and
 * disband; a member leaves.
 */
using System.Collections.Generic;
using UnityEngine;
using FenteDex;
using Common;
using T3MsgHandle;

public class GroupDetailPanel : GameUIPanelBase
{
    /// <summary>
    /// One applicant row. Its buttons only send approve or refuse with the applicant's id; the list
    /// changes when GEFlushApplyList or GEApproveStatusChanged arrives and FillApplicants runs
    /// again.
    /// </summary>
    private class ApplicantItem : EXUIListItemTest
    {
        public ApproveMemberInfo mInfo;
        private UILabel mName, mLevel;

        public override void Init(GameObject obj)
        {
            base.Init(obj);
            mName = ObjectCommon.GetChildComponent<UILabel>(obj, "l1");
            mLevel = ObjectCommon.GetChildComponent<UILabel>(obj, "l2");
            ExUIButton agree = ObjectCommon.GetChildComponent<ExUIButton>(obj, "b_agree");
            // Clicks that come before SetInfo, while mInfo is still null, send nothing.
            if (agree != null) agree.OnButtonClick = () => { if (mInfo != null) MsgGroup.AgreeMemberJoin(mInfo.mId); };
            ExUIButton refuse = ObjectCommon.GetChildComponent<ExUIButton>(obj, "b_refuse");
            if (refuse != null) refuse.OnButtonClick = () => { if (mInfo != null) MsgGroup.RefuseMemberJoin(mInfo.mId); };
        }

        public void SetInfo(ApproveMemberInfo info)
        {
            mInfo = info;
            if (mName != null) mName.text = info.name;
            if (mLevel != null) mLevel.text = info.level.ToString();
        }
    }

    private ExUIListViewTest mMembers = null;
    private ExUIListViewTest mApplicants = null;
    private UILabel mName, mLeader, mCount;
    /// <summary>
    /// Leader-only and member-only button groups; FillMembers shows exactly one of them.
    /// </summary>
    private GameObject mLeaderButtons, mMemberButtons;

    void Awake()
    {
        InitGameUIPanelBase();
        GameObject window = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);
        mMembers = ObjectCommon.GetChildComponent<ExUIListViewTest>(window, "members/sv/ExUIGrid/ExUIDragPanelContents/list");
        mApplicants = ObjectCommon.GetChildComponent<ExUIListViewTest>(window, "apply/sv/ExUIGrid/ExUIDragPanelContents/list");
        mName = ObjectCommon.GetChildComponent<UILabel>(window, "info/l1");
        mLeader = ObjectCommon.GetChildComponent<UILabel>(window, "info/l2");
        mCount = ObjectCommon.GetChildComponent<UILabel>(window, "info/l3");
        mLeaderButtons = ObjectCommon.GetChild(window, "leader", true);
        mMemberButtons = ObjectCommon.GetChild(window, "member", true);
        SetButton(window, "leader/b_kick", OnKickClicked);
        SetButton(window, "leader/b_hand", OnHandClicked);
        SetButton(window, "leader/b_disband", () => MsgGroup.DisBandGroup());
        SetButton(window, "member/b_leave", () => MsgGroup.MemberLeave());
        SetButton(window, "bquit", () => GameUIManager.instance.ShowWindow("PGR_Group", false));

        // The three member events refill the members and then the applicants. The two apply-list
        // events refill only the applicants, and GEFlushGroupInfo sets only the info labels.
        // OnRemove removes these same six pairs, so a handler added here needs a matching removal
        // there.
        ClientEventManager events = RealSingleton<ClientEventManager>.GetInstance();
        events.AddProcessFunction(GameEventID.GEMemberStatuChange, OnMembersChanged);
        events.AddProcessFunction(GameEventID.GEFlushApplyList, OnApplicantsChanged);
        events.AddProcessFunction(GameEventID.GEApproveStatusChanged, OnApplicantsChanged);
        events.AddProcessFunction(GameEventID.GEFlushGroupInfo, OnInfoChanged);
        events.AddProcessFunction(GameEventID.GEHandToOther, OnMembersChanged);
        events.AddProcessFunction(GameEventID.GEBeHandedSuccess, OnMembersChanged);
    }

    private static void SetButton(GameObject window, string path, TmUiEvent handler)
    {
        // A button missing from the prefab is skipped without error.
        ExUIButton button = ObjectCommon.GetChildComponent<ExUIButton>(window, path);
        if (button != null) button.OnButtonClick = handler;
    }

    /// <summary>The members whose row the leader ticked.</summary>
    private List<MemberInfo> Checked()
    {
        // Walks slots 0..GetCount-1 and keeps the rows that are ticked and have member info. The
        // list is empty when the list view is missing.
        List<MemberInfo> list = new List<MemberInfo>();
        if (mMembers == null) return list;
        for (int i = 0; i < mMembers.GetCount(); i++)
        {
            PeopleListItem item = mMembers.GetElmBySlot(i) as PeopleListItem;
            if (item != null && item.uiCheckBox != null && item.uiCheckBox.isChecked && item.mMemberInfo != null) list.Add(item.mMemberInfo);
        }
        return list;
    }

    private void OnKickClicked()
    {
        // Sends one kick per ticked member; with none ticked, nothing is sent.
        foreach (MemberInfo info in Checked()) MsgGroup.FireOutMember(info.mId);
    }

    private void OnHandClicked()
    {
        List<MemberInfo> list = Checked();
        // A hand-over is sent only when exactly one member is ticked. With none, or two or more,
        // nothing is sent.
        if (list.Count == 1) MsgGroup.HandToOther(list[0].mId);
    }

    private void OnMembersChanged(ClientEvent eve)
    {
        FillMembers();
    }

    private void OnApplicantsChanged(ClientEvent eve)
    {
        FillApplicants();
    }

    private void OnInfoChanged(ClientEvent eve)
    {
        GroupInfo info = Singleton<GroupManager>.GetInstance().mGroupInfo;
        // Without guild info the labels keep their old text. The count reads like "12/50":
        // members, then the maximum.
        if (info == null) return;
        if (mName != null) mName.text = info.name;
        if (mLeader != null) mLeader.text = info.leaderName;
        if (mCount != null) mCount.text = info.memberCount + "/" + info.maxMemberCount;
    }

    private void FillMembers()
    {
        GroupManager manager = Singleton<GroupManager>.GetInstance();
        // Which button group shows is worked out again on every fill, so after a hand-over event
        // it follows the new mIsLeader.
        if (mLeaderButtons != null) mLeaderButtons.SetActive(manager.mIsLeader);
        if (mMemberButtons != null) mMemberButtons.SetActive(!manager.mIsLeader);
        if (mMembers != null)
        {
            // The rows are rebuilt from scratch, so every refill clears the leader's ticks.
            mMembers.Clear();
            foreach (MemberInfo info in manager.mAllMemberList)
            {
                PeopleListItem item = mMembers.AddElmToList<PeopleListItem>();
                item.setMemberByInfo(info);
            }
        }
        // Refilling the applicants here keeps their visibility in step when leadership changes.
        FillApplicants();
    }

    private void FillApplicants()
    {
        GroupManager manager = Singleton<GroupManager>.GetInstance();
        if (mApplicants == null) return;
        mApplicants.Clear();
        // A member who is not the leader gets an empty, hidden applicant list.
        mApplicants.gameObject.SetActive(manager.mIsLeader);
        if (!manager.mIsLeader) return;
        foreach (ApproveMemberInfo info in manager.mApproveMemberList)
        {
            ApplicantItem item = mApplicants.AddElmToList<ApplicantItem>();
            item.SetInfo(info);
        }
    }

    public override void OnShow()
    {
        // The members are shown at once from GroupManager's cached lists. The info labels fill
        // only when GEFlushGroupInfo arrives after the request.
        FillMembers();
        MsgGroup.GetIuInfo();
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
        // Removes the same six handlers that Awake added.
        ClientEventManager events = RealSingleton<ClientEventManager>.GetInstance();
        events.RemoveProcessFunction(GameEventID.GEMemberStatuChange, OnMembersChanged);
        events.RemoveProcessFunction(GameEventID.GEFlushApplyList, OnApplicantsChanged);
        events.RemoveProcessFunction(GameEventID.GEApproveStatusChanged, OnApplicantsChanged);
        events.RemoveProcessFunction(GameEventID.GEFlushGroupInfo, OnInfoChanged);
        events.RemoveProcessFunction(GameEventID.GEHandToOther, OnMembersChanged);
        events.RemoveProcessFunction(GameEventID.GEBeHandedSuccess, OnMembersChanged);
        mMembers = null;
        mApplicants = null;
    }
}
