using System;
using System.Globalization;
using System.Text.RegularExpressions;
using GameServer;
using Xunit;

/// <summary>The second and third clients (Bram, Cora) on the shared client's server, started by the first test that needs them.</summary>
public sealed class TeamPlayers : IDisposable
{
    InWorld mB, mC;

    /// <summary>Bram and Cora step aside from the start place (the joystick), where Arden stands: a tap finds each.</summary>
    public InWorld B(InWorld w)
    {
        if (mB == null) Aside(mB = new InWorld("teamb", "Bram", host: w.Host), "right");
        return mB;
    }

    public InWorld C(InWorld w)
    {
        if (mC == null) Aside(mC = new InWorld("teamc", "Cora", host: w.Host), "left");
        return mC;
    }

    static void Aside(InWorld p, string direction)
    {
        p.Do("joystick " + direction + " 0.5");
        p.Do("wait 1");
    }

    public bool Started(int i)
    {
        return i == 1 ? mB != null : mC != null;
    }

    public void Dispose()
    {
        if (mB != null) mB.Dispose();
        if (mC != null) mC.Dispose();
    }
}

// Teams (S.C1-S.C3, S.C8; the team chat): the shared client (Arden) leads; Bram and Cora are
// clients on the same server. Nothing on the screen opens the team window: the GM command shwin does.
public sealed class TeamsTests : IClassFixture<InWorld>, IClassFixture<TeamPlayers>
{
    const string Chat = "PC2_Chat/Anchor/Window/";
    const string Team = "PTe_Team/Anchor/Window/";
    const string Menu = "PME_Menu/Anchor/Window/";
    const string Agree = "PAT_AgreeTeam/Anchor/Window/";
    const string Heads = "PTH_TeamHead/Anchor/Window/";

    readonly InWorld w;
    readonly TeamPlayers mPlayers;

    public TeamsTests(InWorld w, TeamPlayers players)
    {
        this.w = w;
        mPlayers = players;
    }

    InWorld B { get { return mPlayers.B(w); } }

    System.Collections.Generic.List<InWorld> Running()
    {
        System.Collections.Generic.List<InWorld> list = new System.Collections.Generic.List<InWorld> { w };
        if (mPlayers.Started(1)) list.Add(B);
        if (mPlayers.Started(2)) list.Add(C);
        return list;
    }
    InWorld C { get { return mPlayers.C(w); } }

    static void Gm(InWorld p, string line)
    {
        if (!p.Screen.Contains("[window] PC2_Chat")) p.Do("click MainWindow/PCh_Chat/Anchor/Window/b2");
        p.Until("[window] PC2_Chat");
        p.Do("click " + Chat + "tabs/t7");
        p.Do("type " + Chat + "input/ss1 " + line);
        p.Do("click " + Chat + "b1");
        p.Do("wait 0.5");
        if (p.Screen.Contains("[window] PC2_Chat")) p.Do("click " + Chat + "b2");
    }

    static void OpenTeam(InWorld p)
    {
        if (!p.Screen.Contains("[window] PTe_Team")) Gm(p, "shwin PTe_Team on");
        p.Until("[window] PTe_Team");
        p.Do("wait 0.2");
    }

    static void CloseTeam(InWorld p)
    {
        if (p.Screen.Contains("[window] PTe_Team")) p.Do("click " + Team + "b_quit");
        p.Do("wait 0.2");
    }

    /// <summary>Runs the clients' frames until done (at most 5 s).</summary>
    void Wait(Func<bool> done, string what)
    {
        for (int i = 0; i < 25 && !done(); i++) foreach (InWorld p in Running()) p.Do("wait 0.1");
        Assert.True(done(), what);
    }

    /// <summary>x, z of the screen's entity line of who (user "Name" or player "Name"), or null.</summary>
    static float[] At(string screen, string who)
    {
        Match m = Regex.Match(screen, Regex.Escape(who) + @" at ([-\d.]+),[-\d.]+,([-\d.]+)");
        return m.Success ? new[] { float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) } : null;
    }

    /// <summary>Waits until p's screen shows the named player where his own screen puts him (his walk there seen).</summary>
    static void SeesWhereHeStands(InWorld p, InWorld other, string name)
    {
        float[] own = At(other.Screen, "user \"" + name + "\"");
        Func<bool> seen = () =>
        {
            float[] at = At(p.Screen, "player \"" + name + "\"");
            return at != null && Math.Abs(at[0] - own[0]) < 0.2f && Math.Abs(at[1] - own[1]) < 0.2f;
        };
        for (int i = 0; i < 50 && !seen(); i++) p.Do("wait 0.2");
        Assert.True(seen(), name + " not seen where he stands\n" + p.Screen);
    }

    /// <summary>The leader (w, its team window open) selects other and invites them with the team menu.</summary>
    void Invite(InWorld other, string name)
    {
        SeesWhereHeStands(w, other, name);
        w.Do("touch " + name);
        w.Do("wait 0.3");
        w.Do("click " + Team + "b_invite");
        w.Until("[window] PME_Menu");
        w.Do("wait 0.2");
        w.Do("click " + Menu + "b3");
        w.Do("wait 0.3");
        other.Until("[window] PAT_AgreeTeam");
        other.Until(Agree + "rl1 \"Arden\"");
        other.Do("wait 0.2");
    }

    void Build()
    {
        OpenTeam(w);
        w.Do("click " + Team + "b_build");
        Wait(() => GameService.TeamOf(w.Character) != null, "no team built");
        w.Until(Team + "b_leave");
    }

    void Dismiss()
    {
        if (GameService.TeamOf(w.Character) != null)
        {
            OpenTeam(w);
            if (!w.Screen.Contains(Team + "b_dismiss")) w.Do("click " + Team + "b_leave");
            else w.Do("click " + Team + "b_dismiss");
        }
        Wait(() => GameService.TeamOf(w.Character) == null && GameService.TeamOf(B.Character) == null, "team still there");
        foreach (InWorld p in new[] { w, B }) CloseTeam(p);
    }

    /// <summary>S.C1: Bram declines Arden's first invitation and joins on the second; his mates' heads show Arden.</summary>
    [Fact]
    public void C1_AnswerATeamInvitation()
    {
        InWorld b = B;
        Build();
        Invite(b, "Bram");
        b.Do("click " + Agree + "b2");
        b.Do("wait 0.5");
        Assert.DoesNotContain("[window] PAT_AgreeTeam", b.Screen);
        Assert.Null(GameService.TeamOf(b.Character));
        Invite(b, "Bram");
        b.Do("click " + Agree + "b1");
        Wait(() => GameService.TeamOf(b.Character) != null, "Bram did not join");
        Assert.Same(GameService.TeamOf(w.Character), GameService.TeamOf(b.Character));
        b.Until("[window] PTH_TeamHead");
        b.Until(Heads + "h0/l2 \"HP 200/200\"");
        w.Until(Team + "m1/b1 \"Member menu\"");
        w.Until(Team + "m1/rl1 \"Bram\"");
        b.Until(Heads + "h0/rl1 \"Arden\"");
        Dismiss();
        b.Do("wait 0.5");
        Assert.DoesNotContain("[window] PTH_TeamHead", b.Screen);
    }

    /// <summary>Whether the last tree of p's player output shows the named child active.</summary>
    static bool Active(InWorld p, string path, string name)
    {
        p.Do("tree " + path);
        string report = p.Player.Report();
        string player = report.Substring(report.IndexOf("\nplayer:\n"));
        int active = player.LastIndexOf(" " + name + "  ["), inactive = player.LastIndexOf("*" + name + "  [");
        return active > inactive;
    }

    void Join(InWorld other, string name)
    {
        Invite(other, name);
        other.Do("click " + Agree + "b1");
        Wait(() => GameService.TeamOf(other.Character) != null, name + " did not join");
    }

    /// <summary>S.C2 with three: Arden invites Bram and Cora; Arden makes Bram leader; Bram kicks Cora; Arden leaves;
    /// Bram dismisses the team.</summary>
    [Fact]
    public void C2_ManageATeamOfThree()
    {
        InWorld b = B, c = C;
        Build();
        Join(b, "Bram");
        Join(c, "Cora");
        Assert.Equal(3, GameService.TeamOf(w.Character).Members.Count);
        w.Until(Team + "m2/b1");

        w.Do("click " + Team + "m1/b1");
        w.Until("[window] PME_Menu");
        w.Do("wait 0.2");
        w.Do("click " + Menu + "b1");
        Wait(() => GameService.TeamOf(w.Character).Leader == b.Character, "Bram not leader");
        for (int i = 0; i < 20 && w.Screen.Contains(Team + "b_dismiss"); i++) w.Do("wait 0.1");
        Assert.DoesNotContain(Team + "b_dismiss", w.Screen);

        OpenTeam(b);
        b.Until(Team + "m2/b1");
        b.Do("click " + Team + "m2/b1");
        b.Until("[window] PME_Menu");
        b.Do("wait 0.2");
        b.Do("click " + Menu + "b2");
        Wait(() => GameService.TeamOf(c.Character) == null, "Cora not kicked");
        c.Do("wait 0.5");
        Assert.DoesNotContain("[window] PTH_TeamHead", c.Screen);

        w.Do("click " + Team + "b_leave");
        Wait(() => GameService.TeamOf(w.Character) == null, "Arden did not leave");
        Assert.Single(GameService.TeamOf(b.Character).Members);
        b.Until(Team + "b_dismiss");
        b.Do("click " + Team + "b_dismiss");
        Wait(() => GameService.TeamOf(b.Character) == null, "team not dismissed");
        CloseTeam(w);
        CloseTeam(b);
    }

    /// <summary>S.C3: the leader's badge on the player head (the leader's only, gone with the team); the mate's dot on
    /// the world map (shwin PSM_SceneMap).</summary>
    [Fact]
    public void C3_TeammatesOnTheMapAndTheLeaderBadge()
    {
        InWorld b = B;
        Assert.False(Active(w, "MainWindow/PPH_PlayerHead/Anchor/Window", "s2"));
        Build();
        Join(b, "Bram");
        Assert.True(Active(w, "MainWindow/PPH_PlayerHead/Anchor/Window", "s2"));
        Assert.False(Active(b, "MainWindow/PPH_PlayerHead/Anchor/Window", "s2"));
        CloseTeam(w);
        Gm(w, "shwin PSM_SceneMap on");
        w.Until("[window] PSM_SceneMap");
        w.Do("wait 2.5");
        Assert.True(Active(w, "PSM_SceneMap", "tm1"));
        Gm(w, "shwin PSM_SceneMap off");
        Dismiss();
        Assert.False(Active(w, "MainWindow/PPH_PlayerHead/Anchor/Window", "s2"));
    }

    /// <summary>The chat window on a channel's tab (tabs/t&lt;channel&gt;) and, when given, a line sent there.</summary>
    internal static void Say(InWorld p, int channel, string line = null)
    {
        if (!p.Screen.Contains("[window] PC2_Chat")) p.Do("click MainWindow/PCh_Chat/Anchor/Window/b2");
        p.Until("[window] PC2_Chat");
        p.Do("click " + Chat + "tabs/t" + channel);
        if (line == null) return;
        p.Do("type " + Chat + "input/ss1 " + line);
        p.Do("click " + Chat + "b1");
        p.Do("wait 0.5");
    }

    /// <summary>The team channel: Arden's line on the team tab reaches his mate Bram and not Cora.</summary>
    [Fact]
    public void TeamChatReachesTheMateAndNoOutsider()
    {
        InWorld b = B, c = C;
        Build();
        Join(b, "Bram");
        CloseTeam(w);
        Say(w, 2, "Meet at the well");
        w.Until("Meet at the well");
        Say(b, 2);
        b.Until("Meet at the well");
        Say(c, 2);
        c.Do("wait 1");
        Assert.DoesNotContain("Meet at the well", c.Screen);
        foreach (InWorld p in new[] { w, b, c }) if (p.Screen.Contains("[window] PC2_Chat")) p.Do("click " + Chat + "b2");
        Dismiss();
    }

    const string Activity = "PAT_Activity/Anchor/Window/";
    const string PveRow = Activity + "pve/sv/ExUIGrid/ExUIDragPanelContents/activity/item(Clone)";
    const string Affirm = "PAF_Affirm/Anchor/Window/";

    /// <summary>The activity hub (the HUD menu's activity button) on its team PvE page.</summary>
    static void OpenTeamPvE(InWorld p)
    {
        p.Until("MainWindow/PMe_menu/Anchor/Window/it5/b1");
        p.Do("click MainWindow/PMe_menu/Anchor/Window/it5/b1");
        p.Until("[window] PAT_Activity");
        p.Do("click " + Activity + "lv1/t_pve");
        p.Until(PveRow + "/l1 \"Boar Hunt\"");
        p.Do("wait 0.3");
    }

    static void CloseActivity(InWorld p)
    {
        if (p.Screen.Contains("[window] PAT_Activity")) p.Do("click " + Activity + "lv1/b_quit");
        p.Do("wait 0.5");
    }

    /// <summary>The Boar Hunt row's join (or cancel) button, then OK on the confirmation.</summary>
    static void JoinOrCancel(InWorld p, string question)
    {
        p.Do("click " + PveRow + "#0/b2");
        p.Until(question);
        p.Do("wait 0.2");
        p.Do("click " + Affirm + "b2");
        p.Do("wait 0.5");
    }

    /// <summary>S.C8: the team PvE page lists Boar Hunt (level 1, joined n/3 today) and Den Raid (level 20, its join off
    /// for a level 1 player); Arden joins Boar Hunt's matching (the row's button and the HUD say so), then cancels.</summary>
    [Fact]
    public void C8_JoinAndCancelTeamPvEMatching()
    {
        OpenTeamPvE(w);
        int times;
        w.Character.PveTimes.TryGetValue(13001, out times);
        w.Shows(PveRow + "/l4 \"Joined " + times + "/3\"");
        w.Shows(PveRow + "/l2 \"Open 18:00-22:30\"");
        w.Shows(PveRow + "/l1 \"Den Raid\"");
        JoinOrCancel(w, "Join the matching of this team activity?");
        Wait(() => GameService.PveWaiting(13001).Contains(w.Character), "Arden not waiting");
        w.Until(PveRow + "/b2 \"Cancel matching\"");
        w.Until("Matching...");
        JoinOrCancel(w, "Cancel the matching?");
        Wait(() => GameService.PveWaiting(13001).Count == 0, "Arden still waiting");
        w.Until(PveRow + "/b2 \"Join\"");
        // Den Raid opens at level 20: its button is off, and the server refuses the join as well
        w.Do("click " + PveRow + "#1/b2");
        w.Do("wait 0.5");
        Assert.DoesNotContain("[window] PAF_Affirm", w.Screen);
        CloseActivity(w);
    }

    /// <summary>S.C8 match: Cora waits alone; Bram joins and fills the two places: both enter Boar Hunt's dungeon
    /// (Boar Hollow on map 11) and their times today go up.</summary>
    [Fact]
    public void C8_TwoPlayersMatchedIntoTheDungeon()
    {
        InWorld b = B, c = C;
        ushort from = c.Character.MapId;
        foreach (InWorld p in new[] { c, b }) OpenTeamPvE(p);
        JoinOrCancel(c, "Join the matching of this team activity?");
        Wait(() => GameService.PveWaiting(13001).Contains(c.Character), "Cora not waiting");
        Assert.Equal(from, c.Character.MapId);
        JoinOrCancel(b, "Join the matching of this team activity?");
        Wait(() => c.Character.MapId == 11 && b.Character.MapId == 11, "not moved to the dungeon");
        Assert.Empty(GameService.PveWaiting(13001));
        Assert.Equal(1, c.Character.PveTimes[13001]);
        Assert.Equal(1, b.Character.PveTimes[13001]);
        foreach (InWorld p in new[] { c, b })
        {
            p.Until("[window] PFT_FubenStatistics", 10f);
            CloseActivity(p);
            p.Do("wait 0.5");
            // leave from the HUD: the help panel's leave button, then OK
            p.Do("click MainWindow/PHP_help/Anchor/Window/it8/b1");
            p.Until("[window] PMB_MessageBox");
            p.Do("wait 0.5");
            p.Do("click PMB_MessageBox/Anchor/Window/lv1/b2");
        }
        Wait(() => c.Character.MapId == from && b.Character.MapId == from, "not back from the dungeon");
        foreach (InWorld p in new[] { c, b }) p.Until("\"Start Village\"", 15f);
        // back on the village map: Arden sees them again once their clients loaded it
        Wait(() => w.Screen.Contains(" player \"Bram\"") && w.Screen.Contains(" player \"Cora\""), "Arden does not see them back");
    }

    /// <summary>Rules: only a leader invites (a member's invitation is refused), and an invitee already in a team is
    /// refused.</summary>
    [Fact]
    public void InvitationsOnlyFromALeaderToAPlayerWithoutATeam()
    {
        InWorld b = B;
        GameService.TeamInvite(w.Character, b.Character);
        b.Do("wait 0.5");
        Assert.DoesNotContain("[window] PAT_AgreeTeam", b.Screen);
        Build();
        Join(b, "Bram");
        GameService.TeamInvite(b.Character, w.Character);
        w.Do("wait 0.5");
        Assert.DoesNotContain("[window] PAT_AgreeTeam", w.Screen);
        Dismiss();
    }
}
