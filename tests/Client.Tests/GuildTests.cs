using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GameServer;
using Xunit;

/// <summary>Three clients on one server for the guild and PvP jobs: Alda (shared), Bryn and Cora (started when needed).</summary>
public sealed class GuildWorld : IDisposable
{
    public readonly InWorld A;
    InWorld mB, mC;

    public GuildWorld() { A = new InWorld("guild1", "Alda"); }

    public InWorld B { get { return mB ?? (mB = new InWorld("guild2", "Bryn", host: A.Host)); } }
    public InWorld C { get { return mC ?? (mC = new InWorld("guild3", "Cora", host: A.Host)); } }

    public void Dispose()
    {
        if (mC != null) mC.Dispose();
        if (mB != null) mB.Dispose();
        A.Dispose();
    }
}

// Guild, 1v1 PvP and leaderboards (S.C4-S.C7, S.D1-S.D5) and the guild chat channel.
public sealed class GuildTests : IClassFixture<GuildWorld>
{
    const string Hud = "MainWindow/PCh_Chat/Anchor/Window/group/";
    const string List = "PGL_GroupList/Anchor/Window/";
    const string Create = "PCG_CreatGroup/Anchor/Window/";
    const string Detail = "PGR_Group/Anchor/Window/";
    const string Arena = "PAl_Athletics/Anchor/Window/";
    const string Erase = "\b\b\b\b\b\b\b\b\b\b\b\b\b\b\b\b";
    readonly GuildWorld g;

    public GuildTests(GuildWorld g) { this.g = g; }

    static void See(InWorld p, string text)
    {
        p.Until(text);
        p.Do("wait 0.2");
    }

    static void Gone(InWorld p, string text)
    {
        for (int i = 0; i < 25 && p.Screen.Contains(text); i++) p.Do("wait 0.2");
        Assert.DoesNotContain(text, p.Screen);
    }

    /// <summary>No guilds on the server, and every client's guild window closed.</summary>
    void NoGuilds()
    {
        lock (GameService.Guilds)
        {
            foreach (GameService.GuildState x in GameService.Guilds) foreach (Character c in x.Members) c.Guild = null;
            GameService.Guilds.Clear();
        }
    }

    static GameService.GuildState MakeGuild(string name, Character leader, params Character[] members)
    {
        GameService.GuildState guild = new GameService.GuildState { Id = (ulong)(GameService.Guilds.Count + 100), Name = name, Leader = leader };
        guild.Members.Add(leader);
        guild.Members.AddRange(members);
        foreach (Character c in guild.Members) c.Guild = guild;
        GameService.Guilds.Add(guild);
        return guild;
    }

    /// <summary>The HUD feature buttons, shown by a click on the player's head (hidden again by the next one).</summary>
    static void ShowGroup(InWorld p, bool show = true)
    {
        if (p.Screen.Contains(Hud + "t_friend") == show) return;
        p.Do("click MainWindow/PPH_PlayerHead/Anchor/Window/ss1");
        if (show) See(p, Hud + "t_friend"); else Gone(p, Hud + "t_friend");
        p.Do("wait 0.5");
    }

    static void OpenGuild(InWorld p, string window)
    {
        ShowGroup(p);
        p.Do("click " + Hud + "t_xianmeng");
        See(p, "[window] " + window);
    }

    [Fact]
    public void C4_C5_OpenMyGuild_CreateAGuild_NameTooShortFirst()
    {
        NoGuilds();
        InWorld a = g.A;
        long money = a.Character.Money[0];
        OpenGuild(a, "PGL_GroupList");
        a.Do("click " + List + "b_create");
        See(a, "[window] PCG_CreatGroup");
        See(a, Create + "l2 \"Bound silver\"");        // the money it is paid with, by the currency's name
        a.Do("click " + Create + "b_ubyb");
        See(a, Create + "l2 \"Bound yuanbao\"");
        a.Do("click " + Create + "b_gold");
        a.Do("type " + Create + "Nameinput " + Erase + "D");
        a.Do("click " + Create + "b_create");
        See(a, "The guild name is too short.");
        Assert.Empty(GameService.Guilds);
        a.Do("type " + Create + "Nameinput " + Erase + "Dawn");
        a.Do("click " + Create + "b_create");
        See(a, "[window] PGR_Group");
        See(a, "Leader");
        File.WriteAllText("/tmp/guild-c5.txt", a.Screen);
        Assert.Contains("Alda", a.Screen);
        GameService.GuildState dawn = Assert.Single(GameService.Guilds);
        Assert.Equal("Dawn", dawn.Name);
        Assert.Same(a.Character, dawn.Leader);
        Assert.Equal(money - GameService.GuildCostGold, a.Character.Money[0]);
        a.Do("click " + Detail + "bquit");
        Gone(a, "[window] PGR_Group");
        // opened again: the server knows the leader's guild
        OpenGuild(a, "PGR_Group");
        a.Do("click " + Detail + "bquit");
        Gone(a, "[window] PGR_Group");
        ShowGroup(a, false);
        NoGuilds();
    }
    /// <summary>A GM line on the chat window's System tab (ug LEVEL sets the level).</summary>
    internal static void Gm(InWorld p, string line)
    {
        const string Chat = "PC2_Chat/Anchor/Window/";
        if (!p.Screen.Contains("[window] PC2_Chat")) p.Do("click MainWindow/PCh_Chat/Anchor/Window/b2");
        p.Until("[window] PC2_Chat");
        p.Do("click " + Chat + "tabs/t7");
        p.Do("type " + Chat + "input/ss1 " + line);
        p.Do("click " + Chat + "b1");
        p.Do("wait 0.5");
        p.Do("click " + Chat + "b2");
        Gone(p, "[window] PC2_Chat");
        if (p.Screen.Contains("[window] PES_EquipSuggestion")) p.Do("click PES_EquipSuggestion/Anchor/Window/b1");
    }

    static void JoinMatching(InWorld p)
    {
        p.Do("click MainWindow/PMe_menu/Anchor/Window/it3/b1");
        See(p, "[window] PAl_Athletics");
        See(p, Arena + "shenmo/it0/b_baoming \"Join matching\"");
        p.Do("click " + Arena + "shenmo/it0/b_baoming");
        See(p, "You joined PvP matching.");
    }

    /// <summary>The player's own place on the screen: x, z of its entity line.</summary>
    static float[] Place(InWorld p)
    {
        Match m = Regex.Match(p.Screen, @"\[entity\] \d+ user ""[^""]*"" at ([-\d.]+),[-\d.]+,([-\d.]+)");
        Assert.True(m.Success, p.Screen);
        return new[] { float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) };
    }

    /// <summary>Both see the match (the HUD's matching tip goes) and answer it on the arena button's window: b1 confirms,
    /// b3 declines.</summary>
    static void Answer(InWorld a, InWorld b, string button)
    {
        foreach (InWorld p in new[] { a, b })
        {
            Gone(p, "Matching...");                 // matched: the HUD's arena button now asks to confirm
            p.Do("click MainWindow/PMe_menu/Anchor/Window/it3/b1");
            See(p, "[window] PSM_AthleticsMessage");
        }
        a.Do("click PSM_AthleticsMessage/Anchor/Window/b1");
        b.Do("click PSM_AthleticsMessage/Anchor/Window/" + button);
        b.Do("wait 0.5");
    }

    const string End = "PAE_AthleticsEnd/Anchor/Window/";
    const string Hp = "MainWindow/PPH_PlayerHead/Anchor/Window/pb2/center \"";

    /// <summary>Both load the PvP map: each sees the other, the combat bar and his own place on the radar, and no
    /// longer the confirmation's wait notice.</summary>
    static void Arrive(InWorld a, InWorld b)
    {
        for (int i = 0; i < 40 && !(a.Screen.Contains("player \"Bryn\"") && b.Screen.Contains("player \"Alda\"")); i++)
        {
            a.Do("wait 0.1");
            b.Do("wait 0.1");
        }
        foreach (InWorld p in new[] { a, b })
        {
            See(p, "MainWindow/PSB_SkillBar/Anchor/Window/dungeon/it0 \"Attack\"");
            See(p, "PRa_Radar/Anchor_Bottom/Window/o/l2 \"" + (int)Place(p)[0] + ", " + (int)Place(p)[1] + "\"");
            Assert.DoesNotContain("Waiting for the opponent to confirm.", p.Screen);
        }
    }

    /// <summary>p taps his opponent and strikes with the skill bar's Attack until the opponent's HP is below hp: his
    /// HP shows on both screens.</summary>
    static void Strike(InWorld p, InWorld foe, string name, int hp)
    {
        // in reach on p's screen too (else the tap walks there)
        for (int i = 0; i < 25 && Math.Abs(Place(p)[0] - float.Parse(Regex.Match(p.Screen, name + @""" at ([-\d.]+)").Groups[1].Value, CultureInfo.InvariantCulture)) > 2.5f; i++) p.Do("wait 0.2");
        p.Do("touch " + Regex.Match(p.Screen, @"\[entity\] (\d+) player """ + name + @"""").Groups[1].Value);
        See(p, "PTI_TargetInfo/Anchor/Window/l1 \"" + name + "\"");
        See(p, "PTI_TargetInfo/Anchor/Window/pb1/center \"" + foe.Character.Hp + "/");
        for (int i = 0; i < 30 && foe.Character.Hp >= hp; i++)
        {
            p.Do("click MainWindow/PSB_SkillBar/Anchor/Window/dungeon/it0/b1");
            p.Do("wait 0.5");
        }
        Character c = foe.Character;
        See(p, "PTI_TargetInfo/Anchor/Window/pb1/center \"" + c.Hp + "/" + c.MaxHp + "\"");
        See(foe, Hp + c.Hp + "/" + c.MaxHp + "\"");
    }

    [Fact]
    public void D1_D2_D3_MatchDeclineMatchAgainFightAndGoHome()
    {
        InWorld a = g.A, b = g.B;
        GameService.PvpFightSeconds = 60;   // the first fight ends by a fall
        Gm(a, "ug 10");
        Gm(b, "ug 12");
        b.Do("joystick right 0.5");
        b.Do("wait 1");
        float[][] places = { Place(a), Place(b) };
        int[] from = { a.Character.X, a.Character.Y, b.Character.X, b.Character.Y };
        int[] score = { a.Character.PvpScore, b.Character.PvpScore };
        JoinMatching(a);
        Gone(a, "[window] PAl_Athletics");
        See(a, "Matching...");
        Assert.Contains(a.Character, GameService.PvpWaiting);
        JoinMatching(b);
        Answer(a, b, "b3");                        // Bryn declines: both are matched again, without joining anew
        See(a, "The opponent declined the match.");
        Answer(a, b, "b1");
        Arrive(a, b);
        // Alda walks up to Bryn (6 m apart, the Attack's reach is 3 m), strikes him, Bryn strikes back, Alda strikes on
        // until Bryn falls: she wins at once, though her battle score (level x 100) is the lower
        a.Do("joystick " + (Place(a)[0] < 10f ? "right" : "left") + " 0.6");
        Strike(a, b, "Bryn", b.Character.Hp);
        Strike(b, a, "Alda", a.Character.Hp);
        Strike(a, b, "Bryn", 1);
        Assert.True(b.Character.Dead);
        a.Until("[window] PAE_AthleticsEnd", 20f);
        See(b, "[window] PAE_AthleticsEnd");
        See(a, End + "lv2/l7 \"10\"");   // the winner's PvP score change
        a.Shows(End + "lv2/l9 \"20\"");     // the winner's honour
        a.Shows(End + "lv2/l3 \"1000\"");   // battle scores
        a.Shows(End + "lv2/l4 \"1200\"");
        a.Shows(End + "lv2/l1 \"Alda\"");       // the winner's and the loser's names
        a.Shows(End + "lv2/l2 \"Bryn\"");
        See(b, End + "lv2/l1 \"Alda\"");
        b.Shows(End + "lv2/l2 \"Bryn\"");
        Assert.Equal(GameService.PvpMap, a.Character.MapId);
        Assert.Equal(score[0] + GameService.PvpWinScore, a.Character.PvpScore);
        Assert.Equal(Math.Max(0, score[1] - GameService.PvpLoseScore), b.Character.PvpScore);
        // OK on the result: each goes back to the map and place he came from, Bryn standing with full HP
        GoHome(a, b);
        for (int k = 0; k < 2; k++)
        {
            InWorld p = k == 0 ? a : b;
            Assert.Equal(1, p.Character.MapId);
            Assert.Equal(new[] { from[2 * k], from[2 * k + 1] }, new[] { p.Character.X, p.Character.Y });
            Assert.InRange(Place(p)[0], places[k][0] - 0.15f, places[k][0] + 0.15f);
            Assert.InRange(Place(p)[1], places[k][1] - 0.15f, places[k][1] + 0.15f);
        }
        Assert.False(b.Character.Dead);
        See(b, Hp + b.Character.MaxHp + "/" + b.Character.MaxHp + "\"");
        // a second match left to the clock: the higher battle score wins
        GameService.PvpFightSeconds = 8;   // room for both clients to load the PvP map before the result, on a busy machine
        JoinMatching(a);
        JoinMatching(b);
        Answer(a, b, "b1");
        Arrive(a, b);
        a.Until("[window] PAE_AthleticsEnd", 20f);
        See(a, End + "lv2/l1 \"Bryn\"");
        a.Shows(End + "lv2/l3 \"1200\"");
        See(b, End + "lv2/l1 \"Bryn\"");
        GoHome(a, b);
    }

    static void GoHome(InWorld a, InWorld b)
    {
        a.Do("click " + End + "lv1/b_enter");
        b.Do("click " + End + "lv1/b_enter");
        foreach (InWorld p in new[] { a, b })
        {
            p.Until("Start Village", 15f);
            p.Do("wait 1");
        }
        Assert.DoesNotContain("[window] PAE_AthleticsEnd", a.Screen + b.Screen);
    }
    const string Rows = "sv/ExUIGrid/ExUIDragPanelContents/list/item(Clone)";
    const string Members = Detail + "members/" + Rows;
    const string Applicants = Detail + "apply/" + Rows;

    /// <summary>Clicks a child of a list row until cond holds: a refilled list keeps its freed rows (inactive, same name)
    /// before the shown ones, and a click on a hidden row does nothing.</summary>
    static void ClickRow(InWorld p, string rows, string child, Func<bool> cond)
    {
        for (int k = 0; k < 8 && !cond(); k++)
        {
            p.Player.Do("click " + rows + "#" + k + "/" + child);
            for (int i = 0; i < 5 && !cond(); i++) p.Do("wait 0.2");
        }
        Assert.True(cond(), "clicking " + rows + "/" + child + " did nothing\n" + p.Screen);
    }

    static Character Offline(string account, string name)
    {
        Account acc = Accounts.Shared.Find(account) ?? Accounts.Shared.Register(account, Accounts.HashPassword(account, "secret1"), false);
        Character c = acc.Characters.Count > 0 ? acc.Characters[0] : GameService.NewCharacter(name, 1, 1);
        if (acc.Characters.Count == 0) Accounts.Shared.AddCharacter(acc, c);
        return c;
    }

    static void Close(InWorld p, string button, string window)
    {
        p.Do("click " + button);
        Gone(p, "[window] " + window);
        ShowGroup(p, false);
    }

    [Fact]
    public void C6_ApplyToAGuild_AndCancel()
    {
        NoGuilds();
        InWorld b = g.B;
        GameService.GuildState dawn = MakeGuild("Dawn", g.A.Character);
        MakeGuild("Ember", Offline("guild9", "Eira"));
        OpenGuild(b, "PGL_GroupList");
        See(b, List + Rows + "/l1 \"Ember\"");
        b.Shows(List + Rows + "/l1 \"Dawn\"");
        b.Do("click " + List + Rows + "#0/b_apply");
        See(b, List + Rows + "/b_apply \"Cancel application\"");
        Assert.Contains(b.Character, dawn.Applicants);
        b.Do("click " + List + Rows + "#0/b_apply");
        Gone(b, "Cancel application");
        Assert.Empty(dawn.Applicants);
        Close(b, List + "bquit", "PGL_GroupList");
        NoGuilds();
    }

    [Fact]
    public void C7_Leader_Kicks_Approves_HandsOver_MemberLeaves_LeaderDisbands()
    {
        NoGuilds();
        InWorld a = g.A, b = g.B;
        GameService.GuildState dawn = MakeGuild("Dawn", a.Character, g.C.Character);
        dawn.Applicants.Add(b.Character);
        OpenGuild(a, "PGR_Group");
        See(a, Applicants + "/l1 \"Bryn\"");
        See(a, Members + "/l9 \"Cora\"");
        ClickRow(a, Members, "fuxuankuang", () => a.Screen.Contains("fuxuankuang [x]"));     // Cora's row: only other members have a tick
        a.Do("click " + Detail + "leader/b_kick");
        for (int i = 0; i < 10 && dawn.Members.Contains(g.C.Character); i++) a.Do("wait 0.2");
        Assert.DoesNotContain(g.C.Character, dawn.Members);
        Assert.Null(g.C.Character.Guild);
        Gone(a, Members + "/l9 \"Cora\"");
        ClickRow(a, Applicants, "b_agree", () => dawn.Members.Contains(b.Character));
        See(b, "You joined the guild.");
        See(a, Members + "/l9 \"Bryn\"");
        Assert.Same(b.Character.Guild, dawn);
        See(b, "[window] PGR_Group");                 // joined: the guild opens
        See(b, Detail + "member/b_leave");
        // hand over: the leader ticks Bryn's row; Bryn gets the leader's buttons, Alda the member's
        ClickRow(a, Members, "fuxuankuang", () => a.Screen.Contains("fuxuankuang [x]"));
        a.Do("click " + Detail + "leader/b_hand");
        for (int i = 0; i < 10 && dawn.Leader != b.Character; i++) a.Do("wait 0.2");
        Assert.Same(b.Character, dawn.Leader);
        See(a, Detail + "member/b_leave");
        See(b, Detail + "leader/b_disband");
        a.Do("click " + Detail + "member/b_leave");
        Gone(a, "[window] PGR_Group");
        ShowGroup(a, false);
        Assert.Equal(new[] { b.Character }, dawn.Members);
        Assert.Null(a.Character.Guild);
        b.Do("click " + Detail + "leader/b_disband");
        Gone(b, "[window] PGR_Group");
        ShowGroup(b, false);
        Assert.Empty(GameService.Guilds);
        Assert.Null(b.Character.Guild);
    }

    [Fact]
    public void C6_C7_FullGuild_ThenRefused()
    {
        NoGuilds();
        InWorld a = g.A, b = g.B, c = g.C;
        GameService.GuildState dawn = MakeGuild("Dawn", a.Character, b.Character);
        OpenGuild(c, "PGL_GroupList");
        See(c, List + Rows + "/l3 \"2/2\"");
        c.Do("click " + List + Rows + "/b_apply");
        See(c, "The guild is full.");
        Assert.Empty(dawn.Applicants);
        dawn.Members.Remove(b.Character);
        b.Character.Guild = null;
        c.Do("click " + List + Rows + "/b_apply");
        for (int i = 0; i < 10 && dawn.Applicants.Count == 0; i++) c.Do("wait 0.2");
        OpenGuild(a, "PGR_Group");
        See(a, Applicants + "/l1 \"Cora\"");
        ClickRow(a, Applicants, "b_refuse", () => dawn.Applicants.Count == 0);
        See(c, "Your application was refused.");
        Close(c, List + "bquit", "PGL_GroupList");
        Close(a, Detail + "bquit", "PGR_Group");
        NoGuilds();
    }

    /// <summary>The guild channel: Alda's line on the guild tab reaches Bryn, of her guild, and not Cora.</summary>
    [Fact]
    public void GuildChatReachesTheMemberAndNoOutsider()
    {
        NoGuilds();
        InWorld a = g.A, b = g.B, c = g.C;
        MakeGuild("Dawn", a.Character, b.Character);
        TeamsTests.Say(a, 6, "Guild hall at dusk");
        See(a, "Guild hall at dusk");
        TeamsTests.Say(b, 6);
        See(b, "Guild hall at dusk");
        TeamsTests.Say(c, 6);
        c.Do("wait 1");
        Assert.DoesNotContain("Guild hall at dusk", c.Screen);
        foreach (InWorld p in new[] { a, b, c })
        {
            p.Do("click PC2_Chat/Anchor/Window/b2");
            Gone(p, "[window] PC2_Chat");
        }
        NoGuilds();
    }

    [Fact]
    public void C4_OtherGameId_GuildServiceNotOpen()
    {
        using (InWorld d = new InWorld("guild4", "Dara", host: g.A.Host, editData: root =>
        {
            string file = Path.Combine(root, "Resources", "ADIDConfig.xml");
            File.WriteAllText(file, File.ReadAllText(file).Replace("<GameID>530</GameID>", "<GameID>531</GameID>"));
        }))
        {
            ShowGroup(d);
            d.Do("click " + Hud + "t_xianmeng");
            See(d, "This service is not open.");
            Assert.DoesNotContain("[window] PGL_GroupList", d.Screen);
        }
    }

    [Fact]
    public void D1_BelowLevel9_NotOpen_AndCancelMatching()
    {
        InWorld a = g.C;
        if (a.Character.Level < 9)
        {
            a.Do("click MainWindow/PMe_menu/Anchor/Window/it3/b1");
            See(a, "Online PvP opens at level 9.");
            Assert.DoesNotContain("[window] PAl_Athletics", a.Screen);
            a.Do("click PPR_Prompt/Anchor/Window/b1");
            Gone(a, "[window] PPR_Prompt");
            Gm(a, "ug 12");
        }
        JoinMatching(a);
        Gone(a, "[window] PAl_Athletics");
        Assert.Contains(a.Character, GameService.PvpWaiting);
        a.Do("click MainWindow/PMe_menu/Anchor/Window/it3/b1");
        See(a, Arena + "shenmo/it0/b_baoming \"Cancel matching\"");
        a.Do("click " + Arena + "shenmo/it0/b_baoming");
        See(a, Arena + "shenmo/it0/b_baoming \"Join matching\"");
        for (int i = 0; i < 10 && GameService.PvpWaiting.Contains(a.Character); i++) a.Do("wait 0.2");
        Assert.DoesNotContain(a.Character, GameService.PvpWaiting);
        a.Do("click " + Arena + "b1");
        Gone(a, "[window] PAl_Athletics");
    }

    [Fact]
    public void D4_ArenaOpensTheHonourShop()
    {
        InWorld a = g.C;
        if (a.Character.Level < 9) Gm(a, "ug 12");
        a.Do("click MainWindow/PMe_menu/Anchor/Window/it3/b1");
        See(a, "[window] PAl_Athletics");
        a.Do("click " + Arena + "shenmo/b_shop");
        See(a, "[window] PHS_HorShop");
        Assert.DoesNotContain("[window] PAl_Athletics", a.Screen);
        a.Do("click PHS_HorShop/Anchor/Window/b6");
        Gone(a, "[window] PHS_HorShop");
    }

    [Fact]
    public void D5_Leaderboards_FromTheCharactersHeld()
    {
        InWorld a = g.C, b = g.B;
        a.Character.PvpScore = 0;
        b.Character.PvpScore = 30;
        // An offline Demon (ogre, race 3) beside the Warriors.
        Accounts.Shared.AddCharacter(Accounts.Shared.Register("demon1", Accounts.HashPassword("demon1", "secret1"), false), GameService.NewCharacter("Dagna", 1, 3));
        a.Do("click MainWindow/PMe_menu/Anchor/Window/it7/b1");
        See(a, "[window] PCh_charts");
        const string Lv = "PCh_charts/Anchor/Window/lv1/";
        // The level tab first: each row's class from the character's sheet id.
        See(a, Lv + "sv_dengji/ExUIGrid/ExUIDragPanelContents/list_acc/item(Clone)/rl_occupation/rich_text \"Demon\"");
        a.Shows("rl_occupation/rich_text \"Warrior\"");
        Assert.DoesNotContain("\"Immortal\"", a.Screen);
        a.Do("click PCh_charts/Anchor/Window/lv0/t3");
        See(a, Lv + "sv_jingji/ExUIGrid/ExUIDragPanelContents/list_acc/item(Clone)/rl_name");
        a.Shows("Bryn");
        Assert.Same(b.Character, GameService.Ranking(2)[0]);
        a.Do("click PCh_charts/Anchor/Window/lv0/bquit");
        Gone(a, "[window] PCh_charts");
    }
}
