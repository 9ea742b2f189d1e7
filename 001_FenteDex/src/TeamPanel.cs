/*
 * Team window (PTe_Team): the team that TeamManager holds. Member rows m0..m3 (name rl1, level l1, leader mark s1, the
 * member's menu b1 for the leader: make leader / kick), applicant rows a0..a3 (name rl1, level l1, accept b1, refuse b2,
 * the leader's), and the team's actions: build b_build (no team), leave b_leave (a member), dismiss b_dismiss and invite
 * the selected player b_invite (the leader; the team menu PME_Menu offers the invitation), close b_quit.
 */
using UnityEngine;
using Common;
using FenteDex;
using T3MsgHandle;

/// <summary>
/// Implements IStringWaitCallback so NameText can register this panel for names not yet received;
/// onStringAvailable redraws every row.
/// </summary>
public class TeamPanel : GameUIPanelBase, GalsaTix.IStringWaitCallback
{
    private GameObject[] mMemberRows = new GameObject[4];
    private GameObject[] mApplyRows = new GameObject[4];
    private GameObject mBuild;
    private GameObject mLeave;
    private GameObject mDismiss;
    private GameObject mInvite;

    void Awake()
    {
        InitGameUIPanelBase();
        GameObject window = FindWindow();
        for (int i = 0; i < mMemberRows.Length; ++i)
        {
            // A per-iteration copy of i, so each row's buttons capture their own row number rather
            // than the loop's final value.
            int index = i;
            mMemberRows[i] = ObjectCommon.GetChild(window, "m" + i);
            ExUIButton menu = ObjectCommon.GetChildComponent<ExUIButton>(mMemberRows[i], "b1");
            if (menu != null) menu.OnButtonClick = () => OnMemberMenuClick(index);
            mApplyRows[i] = ObjectCommon.GetChild(window, "a" + i);
            ExUIButton accept = ObjectCommon.GetChildComponent<ExUIButton>(mApplyRows[i], "b1");
            // Looks up the applicant when clicked, not here, so the buttons act on whoever
            // currently holds that row's slot.
            if (accept != null) accept.OnButtonClick = () => MsgTeam.ApplyAccept(TeamManager.GetInstance().TeamApplyers[index].DataSetIndex);
            ExUIButton refuse = ObjectCommon.GetChildComponent<ExUIButton>(mApplyRows[i], "b2");
            if (refuse != null) refuse.OnButtonClick = () => MsgTeam.ApplyDecline(TeamManager.GetInstance().TeamApplyers[index].DataSetIndex);
        }
        // One local is reused for every button and reset to null before each call, so each field
        // is taken only from its own button's lookup.
        ExUIButton button = null;
        SetExUIButtonEvent(ref button, "b_build", MsgTeam.Build);
        mBuild = button != null ? button.gameObject : null;
        button = null;
        SetExUIButtonEvent(ref button, "b_leave", MsgTeam.Leave);
        mLeave = button != null ? button.gameObject : null;
        button = null;
        SetExUIButtonEvent(ref button, "b_dismiss", MsgTeam.Dismiss);
        mDismiss = button != null ? button.gameObject : null;
        button = null;
        SetExUIButtonEvent(ref button, "b_invite", OnInviteClick);
        mInvite = button != null ? button.gameObject : null;
        button = null;
        // b_quit gets no field because Refresh never shows or hides it.
        SetExUIButtonEvent(ref button, "b_quit", () => GameUIManager.instance.CloseWindow("PTe_Team"));

        ClientEventManager events = RealSingleton<ClientEventManager>.GetInstance();
        events.AddProcessFunction(GameEventID.GEUITeamMatesVisualOk, OnTeamChanged);
        events.AddProcessFunction(GameEventID.GEUITeamLeaderChanged, OnTeamChanged);
        // Identity changes (joining, leaving, becoming leader) matter here because they switch
        // which rows and buttons are visible.
        events.AddProcessFunction(GameEventID.GEUITeamIdentityChanged, OnTeamChanged);
    }

    private void OnTeamChanged(ClientEvent eve)
    {
        Refresh();
    }

    private void Refresh()
    {
        TeamManager team = TeamManager.GetInstance();
        bool inTeam = team.InTeam();
        // Leadership counts only while in a team, so every leader-only control below is hidden
        // outside a team.
        bool leader = inTeam && team.IsLeader();
        // Member row i shows TeamMates[i] directly; empty slots keep their position and are hidden
        // instead of being packed.
        for (int i = 0; i < mMemberRows.Length && i < team.TeamMates.Count; ++i)
        {
            TeamElement mate = team.TeamMates[i];
            bool shown = inTeam && mate.NameId != 0;
            ObjectCommon.SetObjActive(mMemberRows[i], shown);
            if (!shown) continue;
            FillRow(mMemberRows[i], mate);
            ObjectCommon.SetObjActive(ObjectCommon.GetChild(mMemberRows[i], "s1"), i == team.GetLeaderIndex());
            // The member menu appears only for the leader, and never on the leader's own row.
            ObjectCommon.SetObjActive(ObjectCommon.GetChild(mMemberRows[i], "b1"), leader && i != team.GetMIndex());
        }
        for (int i = 0; i < mApplyRows.Length && i < team.TeamApplyers.Count; ++i)
        {
            TeamElement applyer = team.TeamApplyers[i];
            // Applicants are listed only to the leader, who is the one who can accept or refuse
            // them.
            bool shown = leader && applyer.NameId != 0;
            ObjectCommon.SetObjActive(mApplyRows[i], shown);
            if (shown) FillRow(mApplyRows[i], applyer);
        }
        // Outside a team, only build is offered. A plain member sees leave. The leader sees leave,
        // dismiss and invite.
        ObjectCommon.SetObjActive(mBuild, !inTeam);
        ObjectCommon.SetObjActive(mLeave, inTeam);
        ObjectCommon.SetObjActive(mDismiss, leader);
        ObjectCommon.SetObjActive(mInvite, leader);
    }

    private void FillRow(GameObject row, TeamElement element)
    {
        ExUIRichLabel name = ObjectCommon.GetChildComponent<ExUIRichLabel>(row, "rl1");
        if (name != null) name.text = NameText(element.NameId, this);
        UILabel level = ObjectCommon.GetChildComponent<UILabel>(row, "l1");
        if (level != null) level.text = "Lv" + element.Level;
    }

    /// <summary>The text of a player's name string id; while it is asked of the server, empty, and waiter is called
    /// back when it comes.</summary>
    public static string NameText(int nameId, GalsaTix.IStringWaitCallback waiter)
    {
        string name = string.Empty;
        // Returns the name straight away when getString already has it.
        if (GalsaTix.StringManagerClient.instance().getString((uint)nameId, ref name)) return name;
        // Otherwise the waiter is registered. When the string comes, its onStringAvailable redraws
        // and this method is called again, this time finding the text.
        GalsaTix.StringManagerClient.instance().waitString((uint)nameId, ref waiter);
        return string.Empty;
    }

    public void onStringAvailable(uint stringId, ref string str)
    {
        if (gameObject.activeInHierarchy) Refresh();
    }

    public void onDynStringAvailable(uint stringId, ref string str)
    {
    }

    private void OnMemberMenuClick(int index)
    {
        // index is both the row number and the TeamMates index, because rows map one to one onto
        // slots.
        ShowTeamMenu(TeamManager.GetInstance().TeamMates[index].DataSetIndex);
    }

    // The player selected in the world gets the team menu, whose invitation asks them to join.
    private void OnInviteClick()
    {
        UserEntity user = Singleton<EntityManager>.GetInstance().GetUserEntity();
        if (user == null) return;
        EntityCL target = Singleton<EntityManager>.GetInstance().GetEntity(user.Selection);
        // Does nothing when nothing is selected, or when the player has selected themselves.
        if (target == null || target == user) return;
        ShowTeamMenu(target.GetDatasetId());
    }

    /// <summary>
    /// Shared with TeamHeadPanel. It passes the chosen dataset index, as decimal text, in a
    /// GEUIShowTeamMenu event.
    /// </summary>
    public static void ShowTeamMenu(uint dataSetIndex)
    {
        ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (eve != null)
        {
            eve.SetID(GameEventID.GEUIShowTeamMenu);
            eve.AddParameter(dataSetIndex.ToString());
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
        }
    }

    public override void OnShow()
    {
        Refresh();
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
        // Detaches the same three handlers that Awake attached.
        ClientEventManager events = RealSingleton<ClientEventManager>.GetInstance();
        events.RemoveProcessFunction(GameEventID.GEUITeamMatesVisualOk, OnTeamChanged);
        events.RemoveProcessFunction(GameEventID.GEUITeamLeaderChanged, OnTeamChanged);
        events.RemoveProcessFunction(GameEventID.GEUITeamIdentityChanged, OnTeamChanged);
    }
}
