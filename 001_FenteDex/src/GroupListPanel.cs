/*
 * Guild list window (PGL_GroupList): the guilds of GroupManager.mGroupList (name, leader, members), each with an
 * apply / cancel button (IMMORTAL_UNION:APPLY_FOR_JOIN_IN / CANCLE_JOIN_IN), and the way to create a guild.
 */
using System.Collections.Generic;
using UnityEngine;
using FenteDex;
using Common;
using T3MsgHandle;

/// <summary>
/// The applied marks live in a static set, so they outlast the window's removal and are shared by
/// every instance of the panel.
/// </summary>
public class GroupListPanel : GameUIPanelBase
{
    private class GroupListItem : EXUIListItemTest
    {
        public GroupInfo mInfo;
        private UILabel mName, mLeader, mCount;
        private ExUIButton mApply;

        public override void Init(GameObject obj)
        {
            base.Init(obj);
            mName = ObjectCommon.GetChildComponent<UILabel>(obj, "l1");
            mLeader = ObjectCommon.GetChildComponent<UILabel>(obj, "l2");
            mCount = ObjectCommon.GetChildComponent<UILabel>(obj, "l3");
            mApply = ObjectCommon.GetChildComponent<ExUIButton>(obj, "b_apply");
            if (mApply != null) mApply.OnButtonClick = OnApplyClicked;
        }

        public void SetInfo(GroupInfo info, bool applied)
        {
            mInfo = info;
            if (mName != null) mName.text = info.name;
            if (mLeader != null) mLeader.text = info.leaderName;
            if (mCount != null) mCount.text = info.memberCount + "/" + info.maxMemberCount;
            // The button text comes from the static string "group_cancel_apply" for a guild
            // already applied to, and "group_apply" otherwise.
            if (mApply != null) mApply.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal(applied ? "group_cancel_apply" : "group_apply");
        }

        private void OnApplyClicked()
        {
            if (mInfo == null) return;
            // The choice follows sApplied, not the button text. The set changes only when the
            // server's event arrives, so a second click before that sends the same request again.
            if (sApplied.Contains(mInfo.mId)) MsgGroup.CancenForJoin(mInfo.mId);
            else MsgGroup.ApplyForJoin(mInfo.mId);
        }
    }

    /// <summary>The guilds the player applied to (GEApplyForGroupStateChange / GECancelForJoinSuccess).</summary>
    private static readonly HashSet<ulong> sApplied = new HashSet<ulong>();
    private ExUIListViewTest mList = null;

    void Awake()
    {
        InitGameUIPanelBase();
        GameObject window = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);
        mList = ObjectCommon.GetChildComponent<ExUIListViewTest>(window, "sv/ExUIGrid/ExUIDragPanelContents/list");
        ExUIButton create = ObjectCommon.GetChildComponent<ExUIButton>(window, "b_create");
        if (create != null) create.OnButtonClick = () => GameUIManager.instance.ShowWindow("PCG_CreatGroup", true);
        ExUIButton close = ObjectCommon.GetChildComponent<ExUIButton>(window, "bquit");
        if (close != null) close.OnButtonClick = () => GameUIManager.instance.ShowWindow("PGL_GroupList", false);
        // Both handlers are removed in OnRemove.
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEApplyForGroupStateChange, OnApplyChanged);
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GECancelForJoinSuccess, OnCancelChanged);
    }

    private void OnApplyChanged(ClientEvent eve)
    {
        string id = string.Empty;
        // Parameter 0 carries the guild id as a string. ulong.Parse throws a FormatException if it
        // is empty or not a number.
        eve.GetParameter(ref id, 0);
        // Adding an id already in the set changes nothing.
        sApplied.Add(ulong.Parse(id));
        Fill();
    }

    private void OnCancelChanged(ClientEvent eve)
    {
        string id = string.Empty;
        eve.GetParameter(ref id, 0);
        // Removing an id that is not in the set does nothing.
        sApplied.Remove(ulong.Parse(id));
        Fill();
    }

    private void Fill()
    {
        if (mList == null) return;
        // Rebuilds every row from GroupManager.mGroupList, marking each row by whether its id is
        // in sApplied.
        mList.Clear();
        foreach (GroupInfo info in Singleton<GroupManager>.GetInstance().mGroupList)
        {
            GroupListItem item = mList.AddElmToList<GroupListItem>();
            item.SetInfo(info, sApplied.Contains(info.mId));
        }
    }

    public override void OnShow()
    {
        // Shows the guild list already held by GroupManager; no request is sent from here.
        Fill();
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEApplyForGroupStateChange, OnApplyChanged);
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GECancelForJoinSuccess, OnCancelChanged);
        mList = null;
    }
}
