/*
 * Team member heads window (PTH_TeamHead): one head h0..h2 for each mate besides the player, in team order (name rl1,
 * level l1, HP l2 and bar pb1, MP l3 and bar pb2, leader mark s1), refreshed by the team's member, leader and HP/MP
 * events. The leader taps a head (b1) for that mate's team menu.
 */
using UnityEngine;
using Common;
using FenteDex;

/// <summary>
/// Implements IStringWaitCallback so that TeamPanel.NameText can register this panel for mates
/// whose names have not arrived yet; onStringAvailable then redraws every head.
/// </summary>
public class TeamHeadPanel : GameUIPanelBase, GalsaTix.IStringWaitCallback
{
    private GameObject[] mHeads = new GameObject[3];
    /// <summary>
    /// Maps each head slot to its index in TeamMates. Refresh writes it and OnHeadClick reads it,
    /// so a click uses the mapping from the most recent refresh.
    /// </summary>
    private int[] mHeadMate = new int[3];

    void Awake()
    {
        InitGameUIPanelBase();
        GameObject window = FindWindow();
        for (int i = 0; i < mHeads.Length; ++i)
        {
            // A per-iteration copy: a C# for loop has one shared i, so without this every click
            // lambda would see 3 once the loop ends.
            int head = i;
            mHeads[i] = ObjectCommon.GetChild(window, "h" + i);
            ExUIButton button = ObjectCommon.GetChildComponent<ExUIButton>(mHeads[i], "b1");
            if (button != null) button.OnButtonClick = () => OnHeadClick(head);
        }
        // All three events trigger the same full redraw. OnRemove detaches exactly these three
        // handlers.
        ClientEventManager events = RealSingleton<ClientEventManager>.GetInstance();
        events.AddProcessFunction(GameEventID.GEUITeamMatesVisualOk, OnTeamChanged);
        events.AddProcessFunction(GameEventID.GEUITeamLeaderChanged, OnTeamChanged);
        events.AddProcessFunction(GameEventID.GEUITeamMemHPMPChanged, OnTeamChanged);
    }

    private void OnTeamChanged(ClientEvent eve)
    {
        Refresh();
    }

    private void Refresh()
    {
        TeamManager team = TeamManager.GetInstance();
        int head = 0;
        // Fills heads in team order, skipping empty slots (NameId 0) and the player's own slot,
        // and stops after three heads. For example, with the player at 0, an empty slot at 1 and
        // mates at 2 and 3, h0 shows mate 2, h1 shows mate 3 and h2 is hidden.
        for (int i = 0; i < team.TeamMates.Count && head < mHeads.Length; ++i)
        {
            TeamElement mate = team.TeamMates[i];
            // A skipped slot does not advance head, so the shown heads stay packed from h0 with no
            // gaps.
            if (mate.NameId == 0 || i == team.GetMIndex()) continue;
            GameObject obj = mHeads[head];
            mHeadMate[head] = i;
            ObjectCommon.SetObjActive(obj, true);
            ExUIRichLabel name = ObjectCommon.GetChildComponent<ExUIRichLabel>(obj, "rl1");
            if (name != null) name.text = TeamPanel.NameText(mate.NameId, this);
            SetLabel(obj, "l1", "Lv" + mate.Level);
            SetLabel(obj, "l2", "HP " + mate.curHp + "/" + mate.maxHp);
            SetLabel(obj, "l3", "MP " + mate.curMp + "/" + mate.maxMp);
            SetBar(obj, "pb1", mate.curHp, mate.maxHp);
            SetBar(obj, "pb2", mate.curMp, mate.maxMp);
            ObjectCommon.SetObjActive(ObjectCommon.GetChild(obj, "s1"), i == team.GetLeaderIndex());
            head++;
        }
        // Hides the unused heads. With no other mates, all three heads are hidden.
        for (; head < mHeads.Length; ++head)
        {
            ObjectCommon.SetObjActive(mHeads[head], false);
        }
    }

    public void onStringAvailable(uint stringId, ref string str)
    {
        // Redraws only while the panel is active, because OnShow redraws anyway when it opens.
        if (gameObject.activeInHierarchy) Refresh();
    }

    public void onDynStringAvailable(uint stringId, ref string str)
    {
    }

    private static void SetLabel(GameObject obj, string name, string text)
    {
        UILabel label = ObjectCommon.GetChildComponent<UILabel>(obj, name);
        if (label != null) label.text = text;
    }

    private static void SetBar(GameObject obj, string name, int cur, int max)
    {
        ExUIProgressBar bar = ObjectCommon.GetChildComponent<ExUIProgressBar>(obj, name);
        // Fill ratio, e.g. 150 of 600 HP gives 0.25. A max of 0 or below shows an empty bar
        // instead of dividing by it.
        if (bar != null) bar.sliderValue = max > 0 ? (float)cur / max : 0f;
    }

    private void OnHeadClick(int head)
    {
        // Only the team leader gets a mate's menu; a click from anyone else does nothing.
        if (!TeamManager.GetInstance().IsLeader()) return;
        TeamPanel.ShowTeamMenu(TeamManager.GetInstance().TeamMates[mHeadMate[head]].DataSetIndex);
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
        ClientEventManager events = RealSingleton<ClientEventManager>.GetInstance();
        events.RemoveProcessFunction(GameEventID.GEUITeamMatesVisualOk, OnTeamChanged);
        events.RemoveProcessFunction(GameEventID.GEUITeamLeaderChanged, OnTeamChanged);
        events.RemoveProcessFunction(GameEventID.GEUITeamMemHPMPChanged, OnTeamChanged);
    }
}
