// Quests, NPCs and story (jobs Q1-Q9, N1-N5): one client in the world for the class.
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using GameServer;
using Xunit;

public sealed class QuestsTests : IClassFixture<InWorld>
{
    const string Task = "PTa_Task/Anchor/Window/";
    const string Quest = "PQU_Quest/Anchor/Window/lv1/q_content/";
    const string Npc = "PNP_NPC/Anchor/Window/";
    const string Talk = "PQu7_Quest07/";
    const string Info = "PQu2_Quest02/Anchor/Window/";
    const string Tracker = "PQT_QuestTracking/Anchor/Window/b1 ";
    readonly InWorld w;

    public QuestsTests(InWorld world)
    {
        w = world;
    }

    [Fact]
    public void Q1_QuestLogListsAcceptedAndOpenQuests()
    {

        OpenLog();
        w.Until("The Elder's Summons");
        w.Do("wait 1");
        w.Shows("Boar Hunt");
        w.Do("click " + Task + "t_not");
        w.Until("A Letter for the Elder");
        w.Do("click " + Task + "pack/b_quxiao");
        Assert.DoesNotContain("[window] PTa_Task", w.Screen);
        Assert.Equal(new uint[] { 4001, 4004, 0, 0, 0, 0, 0, 0 }, w.Character.QuestSlots);
    }

    /// <summary>Opens the quest log from the HUD: the player's head shows the chat panel's buttons, then t_quest.</summary>
    void OpenLog(InWorld on = null)
    {
        InWorld w = on ?? this.w;
        if (!w.Screen.Contains("group/t_quest")) w.Do("click MainWindow/PPH_PlayerHead/Anchor/Window/ss1");
        w.Until("group/t_quest");
        w.Do("click MainWindow/PCh_Chat/Anchor/Window/group/t_quest");
        w.Until("[window] PTa_Task");
    }

    /// <summary>Opens the details of the quest with this title from the quest log.</summary>
    void OpenDetails(string title)
    {
        OpenLog();
        w.Until(title);
        string row = RowOf(title);
        w.Do("wait 0.5");
        w.Do("click " + row + "/it1/b1");
        w.Until("[window] PQU_Quest");
        w.Do("wait 0.5");
    }

    /// <summary>The path of the log's row with this title ("item(Clone)#k": the k-th row of its list).</summary>
    string RowOf(string title, InWorld on = null)
    {
        InWorld w = on ?? this.w;
        int k = 0;
        foreach (string line in w.Screen.Split('\n'))
        {
            if (!line.Contains("item(Clone)/l1 \"")) continue;
            if (line.Contains("/l1 \"" + title + "\"")) return line.Trim().Split(' ')[1].Replace("item(Clone)/l1", "item(Clone)#" + k);
            k++;
        }
        throw new Xunit.Sdk.XunitException(title + " not in the log\n" + w.Screen);
    }

    [Fact]
    public void Q2_DetailsShowTitleTextAndButton()
    {
        OpenDetails("The Elder's Summons");
        w.Until(Quest + "l3 \"Elder Moss wants news from the ferry.\"");
        w.Shows(Quest + "l1 \"The Elder's Summons\"");
        int done;
        if (w.Character.QuestProgress.TryGetValue(4001, out done) && done > 0)
        {
            // Its goal is reached (the tracking test talked to Tull): the button hands it in.
            w.Shows(Quest + "b_track \"Hand in\"");
        }
        else
        {
            // A main quest cannot be abandoned: its button is there but disabled.
            w.Shows(Quest + "b_track \"Abandon\"");
            w.Do("click " + Quest + "b_track");
            w.Do("wait 0.5");
            w.Shows("[window] PQU_Quest");
            Assert.Contains(4001u, w.Character.QuestSlots);
        }
        w.Do("click PQU_Quest/Anchor/Window/lv0/bquit");
        w.Do("wait 0.5");
        Assert.DoesNotContain("[window] PQU_Quest", w.Screen);
        if (w.Screen.Contains("[window] PTa_Task")) w.Do("click " + Task + "pack/b_quxiao");
    }

    [Fact]
    public void Q4_AbandonABranchQuest()
    {
        OpenDetails("Boar Hunt");
        w.Shows(Quest + "b_track \"Abandon\"");
        w.Do("click " + Quest + "b_track");
        w.Do("wait 1");
        Assert.DoesNotContain("[window] PQU_Quest", w.Screen);
        Assert.DoesNotContain("[window] PTa_Task", w.Screen);
        Assert.DoesNotContain(4004u, w.Character.QuestSlots);
        // The quest is open to accept again: the log lists it under "Not accepted" with the way to its giver.
        OpenLog();
        w.Do("click " + Task + "t_not");
        w.Until("Go to Elder Moss");
        w.Shows("Boar Hunt");
        w.Do("click " + Task + "pack/b_quxiao");
    }

    [Fact]
    public void Q3_TrackAQuestFromTheLogAndTheTracker()
    {
        // The HUD tracker shows the accepted main quest's goal with its link.
        w.Until("PQT_QuestTracking/Anchor/Window/b1 \"\\n<S=TextYellow><E=28,1,1044000,-20000,0,2,102>Talk to Ferryman Tull</E></S>\"");
        OpenLog();
        w.Until("Talk to Ferryman Tull");
        w.Do("wait 0.5");
        w.Do("click " + RowOf("The Elder's Summons") + "/b2");
        w.Do("wait 0.5");
        // The goal link starts the way to the quest's NPC: the log closes.
        Assert.False(w.Screen.Contains("[window] PTa_Task"), w.Player.Report());
        // The tracker's link walks to the goal's NPC and talks to him: the talk goal counts on the server.
        w.Do("click MainWindow/PQT_QuestTracking/Anchor/Window/b1");
        for (int i = 0; i < 30 && !w.Character.QuestProgress.ContainsKey(4001); i++) w.Do("wait 0.5");
        Assert.Equal(1, w.Character.QuestProgress[4001]);
        w.Do("wait 1");
        if (w.Screen.Contains("[window] PQU_Quest")) w.Do("click PQU_Quest/Anchor/Window/lv0/bquit");
        // Tull's talk (platform 0) read to its end; its quest window closed.
        w.Until("[window] PQu7_Quest07");
        ReadThrough(w);
        w.Do("click " + Info + "b1");
    }

    /// <summary>A second client on the same server whose data copy sets client_config's Platform (0 is the PC layout).</summary>
    InWorld OtherPlatform(string account, string name)
    {
        return new InWorld(account, name, host: w.Host, editData: root =>
        {
            string config = System.IO.Path.Combine(root, "Raw", "DataIOS", "config.ab", "config", "client_config.xml");
            System.IO.File.WriteAllText(config, System.IO.File.ReadAllText(config).Replace("<Platform>0</Platform>", "<Platform>1</Platform>"));
        });
    }

    [Fact]
    public void N1_Q5_Q7_TalkToAnNpcHandInAndAcceptAQuestWithItsStory()
    {
        using (InWorld p = OtherPlatform("quester2", "Corin"))
        {
            // The tracker's goal link walks to Ferryman Tull and talks to him: the talk goal is reached there and the
            // NPC window offers to hand the quest in.
            p.Until("Talk to Ferryman Tull");
            p.Do("click MainWindow/PQT_QuestTracking/Anchor/Window/b1");
            p.Until("[window] PNP_NPC", 15f);
            p.Until(Npc + "qi/rl1 \"The elder sent you? Good. Here is your reward.\"");
            p.Shows(Npc + "l1 \"Ferryman Tull\"");
            p.Shows(Npc + "qi/b_accept \"Hand in\"");
            p.Do("wait 0.5");
            p.Do("click " + Npc + "qi/b_accept");
            p.Do("wait 1");
            Assert.DoesNotContain("[window] PNP_NPC", p.Screen);
            Assert.Contains(4001u, p.Character.QuestsDone);
            Assert.DoesNotContain(4001u, p.Character.QuestSlots);
            Assert.Equal(60u, p.Character.Exp);

            // Talking to Tull again (a step aside, then a tap on him): he offers the quests he gives, and one is accepted.
            p.Do("joystick right 0.4");
            p.Do("touch Ferryman Tull");
            p.Until(Npc + "qi/b_accept \"Accept\"", 15f);
            p.Shows("Would you carry this letter to Elder Moss?");
            p.Do("wait 0.5");
            p.Do("click " + Npc + "qi/b_accept");
            p.Do("wait 1");
            Assert.Contains(4003u, p.Character.QuestSlots);

            // Q7: the quest's story (AIS_EGS_CLIENT TASKDIALOG) plays line by line instead of the HUD; its end tells
            // the server (BOTCHAT:STORY_END).
            p.Until("PSt_Story/Anchor/Window/text \"This letter came across the river last night.\"");
            Assert.DoesNotContain("[window] MainWindow", p.Screen);
            p.Do("wait 0.5");
            p.Do("click PSt_Story/Anchor/Window/next");
            p.Until("PSt_Story/Anchor/Window/text \"Elder Moss must read it before dusk.\"");
            p.Do("click PSt_Story/Anchor/Window/next");
            // S.A7: the story's end tells the server, whose closing subtitle (MIDSTORY) fades in and out in PGM_GuideMessage.
            p.Until("PGM_GuideMessage/Anchor_down/Window/rl1/rich_text \"The river keeps its secrets a little longer.\"", 5f);
            p.Until("[window] MainWindow");
            p.Do("wait 0.5");
            Assert.DoesNotContain("[window] PSt_Story", p.Screen);
            Assert.Contains("4003", p.Character.StoriesSeen);
            Assert.DoesNotContain("[window] PNP_NPC", p.Screen);
        }
    }

    [Fact]
    public void N1_TapAnNpcInTheWorldOpensItsTalk()
    {
        // Arden steps aside: his body (the placeholder model's box) would stand between Dara and Tull.
        w.Do("joystick down 4");
        using (InWorld p = OtherPlatform("quester3", "Dara"))
        {
            // A tap on the NPC walks there and asks for its talk (MISSION:START_CHOOSE): the NPC window opens.
            p.Do("touch Ferryman Tull");
            p.Until("[window] PNP_NPC", 15f);
            p.Shows(Npc + "l1 \"Ferryman Tull\"");
        }
    }

    const string Menu = "PQu3_Quest05/Anchor/Window/";

    /// <summary>Talks to the NPC by a world tap (platform 0): no quest talk fits, so its function window opens.</summary>
    static void TalkTo(InWorld p, string npc)
    {
        // Boar Hunt open again (abandoned by Q4) makes Elder Moss's quest talk come first: it is accepted there.
        if (npc == "Elder Moss" && Array.IndexOf(p.Character.QuestSlots, 4004u) < 0) Answer(p, npc, "Hunt two boars for the village.", "Accept");
        p.Do("touch " + npc);
        p.Until("[window] PQu3_Quest05", 15f);
        p.Until(Menu + "l1 \"" + npc + "\"");
        p.Do("wait 0.5");
    }

    [Fact]
    public void N2_TheNpcMenuOpensTheShop()
    {
        // Elder Moss's menu (TARGET:CONTEXT_MENU: welcome, programmes shop | mailbox | pet house) in NpcFunctionPanel.
        TalkTo(w, "Elder Moss");
        w.Shows(Menu + "rl1 \"Welcome to the village, traveller.\"");
        w.Shows("list_func/item(Clone) \"Goodbye\"");
        // The shop entry closes the menu, asks the server for the shop and opens the shop window.
        w.Do("click Shop");
        w.Until("PNS_NPCShop/Anchor/Window/$l1 \"General store\"");
        w.Until("rl1 \"Small Heal Potion\"");
        Assert.DoesNotContain("[window] PQu3_Quest05", w.Screen);
        w.Do("click PNS_NPCShop/Anchor/Window/b6");
        w.Do("wait 0.5");
        Assert.Equal((ushort)1, w.Character.MapId);
    }

    [Fact]
    public void N4_TheNpcMenuOpensAgainOpensTheMailboxAndRefusesTheLockedPetHouse()
    {
        // A menu closed with its X opens again at the next talk (the window is removed, not only hidden).
        TalkTo(w, "Elder Moss");
        w.Do("click " + Menu + "b1");
        w.Do("wait 0.5");
        Assert.DoesNotContain("[window] PQu3_Quest05", w.Screen);
        TalkTo(w, "Elder Moss");
        // Mailbox (npc_function.xml MailBox, level 1: event 90 GEShowWindow PMa_Mail): the mail window with the
        // welcome mail the server keeps.
        w.Do("click Mailbox");
        w.Until("[window] PMa_Mail");
        w.Until("mission/item(Clone)/r_title \"Welcome\"");
        Assert.DoesNotContain("[window] PQu3_Quest05", w.Screen);
        w.Do("click PMa_Mail/Anchor/Window/lv0/b1");
        w.Do("wait 0.5");
        // Pet house (level 10) at level 1: "Function_IsOpen", and the character stays in the village.
        TalkTo(w, "Elder Moss");
        w.Do("click Pet house");
        w.Until("This service opens at a higher level.");
        Assert.Equal((ushort)1, w.Character.MapId);
    }

    [Fact]
    public void Q8_PlatformZeroQuestWindowOffersToHandIn()
    {
        using (InWorld p = new InWorld("quester4", "Edda", host: w.Host))
        {
            // The tracker's link walks to Tull: the talk goal is done (the goal-done banner, QUESTMSG), and on platform 0
            // the quest talk opens the quest window on the quest that NotifyTalk names, from the accepted list: Hand in.
            p.Until("Talk to Ferryman Tull");
            p.Do("click MainWindow/PQT_QuestTracking/Anchor/Window/b1");
            p.Until("[window] PTC_TargetComplete", 15f);
            p.Until("[window] PQU_Quest", 15f);
            p.Until(Quest + "l1 \"The Elder's Summons\"");
            p.Shows(Quest + "b_track \"Hand in\"");
            p.Do("click PQU_Quest/Anchor/Window/lv0/bquit");
            Assert.Equal(1, p.Character.QuestProgress[4001]);
            p.Until("[window] MainWindow", 20f);
        }
    }

    /// <summary>Clicks the talk window's Next (PQu7_Quest07, platform 0) through the NPC's lines and answers to the quest
    /// window (PQu2_Quest02) that its end opens.</summary>
    static void ReadThrough(InWorld p)
    {
        for (int i = 0; i < 6 && p.Screen.Contains("[window] PQu7_Quest07"); i++)
        {
            p.Do("click " + Talk + "b1");
            p.Do("wait 0.3");
        }
        p.Until("[window] PQu2_Quest02");
    }

    /// <summary>Platform 0: a world tap on the NPC (after a step aside: the player's body would stand between the camera
    /// and the NPC he stands at) opens his quest talk at this line; read through, the quest window's button (accept or
    /// hand in) is clicked.</summary>
    internal static void Answer(InWorld p, string npc, string line, string button)
    {
        p.Do("joystick right 0.4");
        p.Do("touch " + npc);
        p.Until(Talk + "rl3 \"" + line + "\"", 15f);
        ReadThrough(p);
        p.Until(Info + "b_accept \"" + button + "\"");
        p.Do("click " + Info + "b_accept");
        p.Do("wait 1");
        Assert.DoesNotContain("[window] PQu2_Quest02", p.Screen);
        if (p.Screen.Contains("[window] PQU_Quest")) p.Do("click PQU_Quest/Anchor/Window/lv0/bquit");
    }

    /// <summary>Q5 and Q6 (platform 0): a world tap on Tull opens his hand-in talk in PQu7_Quest07; b1 goes through his
    /// line, the answer and the next line, and the talk's end shows the quest in PQu2_Quest02, whose button hands it in:
    /// the experience and the two Wooden Swords, and the HUD tracker drops it. His next talk offers Boars at the Ferry, accepted the
    /// same way: the tracker shows its goal.</summary>
    [Fact]
    public void Q5_Q6_TapTheNpcReadHisTalkHandInAndAccept()
    {
        using (InWorld p = new InWorld("quester7", "Hale", host: w.Host))
        {
            Character c = p.Character;
            int swords = GameService.CountItem(c, 5001);
            p.Do("touch Ferryman Tull");
            p.Until(Talk + "rl3 \"The elder sent you? Good. Here is your reward.\"", 15f);
            p.Do("click " + Talk + "b1");
            p.Until(Talk + "rl3 \"Any news for the elder?\"");
            p.Do("click " + Talk + "b1");
            p.Until(Talk + "rl3 \"Tell him the ferry road is quiet, for now.\"");
            p.Do("click " + Talk + "b1");
            p.Until(Info + "l1 \"The Elder's Summons\"");
            p.Shows(Info + "l3 \"Elder Moss wants news from the ferry.\"");
            Assert.DoesNotContain("[window] PQu7_Quest07", p.Screen);
            p.Shows(Info + "b_accept \"Hand in\"");
            p.Do("wait 0.5");
            p.Do("click " + Info + "b_accept");
            for (int i = 0; i < 20 && !c.QuestsDone.Contains(4001u); i++) p.Do("wait 0.3");
            Assert.DoesNotContain(4001u, c.QuestSlots);
            Assert.Equal(60u, c.Exp);
            Assert.Equal(swords + 2, GameService.CountItem(c, 5001));
            Assert.DoesNotContain("[window] PQu2_Quest02", p.Screen);
            // The tracker drops the handed-in quest: no goal names Tull; Boars at the Ferry accepted, it shows its goal.
            p.Until(Tracker + "\"\"");
            p.Do("click PQU_Quest/Anchor/Window/lv0/bquit");
            Answer(p, "Ferryman Tull", "Boars block the road. Kill three.", "Accept");
            Assert.Contains(4002u, c.QuestSlots);
            p.Until(Tracker + "\"\\n<S=TextYellow><E=28,1,1054000,-30000,0,0,0>Kill wild boars</E></S>\"");
        }
    }

    /// <summary>Q5 with a full bag: the hand-in is refused (ITEM_BAG_FULL on screen), the quest stays.</summary>
    [Fact]
    public void Q5_AHandInWithAFullBagIsRefused()
    {
        using (InWorld p = new InWorld("quester8", "Ivo", host: w.Host))
        {
            Character c = p.Character;
            Assert.True(GameService.GiveItem(p.AccountName, 5001, c.BagIndex.Count(slot => slot >= Character.BagSlots)));
            Answer(p, "Ferryman Tull", "The elder sent you? Good. Here is your reward.", "Hand in");
            p.Until("Your bag is full.");
            Assert.Contains(4001u, c.QuestSlots);
            Assert.Equal(0u, c.Exp);
        }
    }

    /// <summary>Clicks through the story that accepting the letter tells, back to the HUD.</summary>
    internal static void ReadStory(InWorld p)
    {
        p.Until("[window] PSt_Story");
        for (int i = 0; i < 4 && p.Screen.Contains("[window] PSt_Story"); i++)
        {
            p.Do("wait 0.5");
            p.Do("click PSt_Story/Anchor/Window/next");
        }
        p.Until("[window] MainWindow");
    }

    /// <summary>Walks with the joystick to a place (client metres) on the map.</summary>
    internal static void WalkTo(InWorld p, double x, double z)
    {
        for (int i = 0; i < 4; i++)
        {
            Match at = Regex.Match(p.Screen, @"\[entity\] 0 user ""[^""]*"" at ([-\d.]+),[-\d.]+,([-\d.]+)");
            double dx = x - double.Parse(at.Groups[1].Value, CultureInfo.InvariantCulture);
            double dz = z - double.Parse(at.Groups[2].Value, CultureInfo.InvariantCulture);
            double far = Math.Sqrt(dx * dx + dz * dz);
            if (far < 1) return;
            p.Do(string.Format(CultureInfo.InvariantCulture, "joystick {0:0} {1:0.00}", Math.Atan2(dx, dz) * 180 / Math.PI, far / 6));
            p.Do("wait 0.3");
        }
    }

    /// <summary>N3 (platform 0): Tull's quest talks come before his menu: the first quest handed in, Boars at the Ferry
    /// accepted, the village's one boar killed three times (it comes back at its place a while after each death) and the
    /// quest handed in, the letter accepted; then his menu offers Travel.</summary>
    [Fact]
    public void N3_TravelThroughTheFerryman()
    {
        using (InWorld p = new InWorld("quester5", "Fenn", host: w.Host))
        {
            Character c = p.Character;
            Answer(p, "Ferryman Tull", "The elder sent you? Good. Here is your reward.", "Hand in");
            Answer(p, "Ferryman Tull", "Boars block the road. Kill three.", "Accept");
            WalkTo(p, 28.5, 28.5);
            int kills;
            for (int i = 0; i < 60 && (!c.QuestProgress.TryGetValue(4002, out kills) || kills < 3); i++)
            {
                // The boar strikes back: after a fall, "Respawn at the point" stands him at the reset place; the next tap walks back.
                if (p.Screen.Contains("Respawn at the point")) p.Do("click Respawn at the point");
                p.Player.Do("touch Wild Boar");
                p.Do("wait 1.2");
            }
            Assert.True(c.QuestProgress.TryGetValue(4002, out kills) && kills == 3, "kills " + kills + "\n" + p.Player.Report());
            WalkTo(p, 19.5, 19);
            Answer(p, "Ferryman Tull", "The road is safe again.", "Hand in");
            Assert.Contains(4002u, c.QuestsDone);
            p.Until(Tracker + "\"\"");   // its goal, Kill wild boars, leaves the tracker
            Answer(p, "Ferryman Tull", "Would you carry this letter to Elder Moss?", "Accept");
            ReadStory(p);
            p.Do("joystick right 0.4");
            TalkTo(p, "Ferryman Tull");
            p.Shows(Menu + "rl1 \"The ferry runs all day.\"");
            // Travel lists the destinations (TELEPORT_TEXT0: the item row whose description names the place).
            p.Do("click Travel");
            p.Until("list_func/item(Clone) \"Riverside\"");
            p.Do("wait 0.5");
            // A destination sends BOTCHAT:SERVICE 13 0: the server moves the character to Riverside (TP:DEST).
            p.Do("click Riverside");
            for (int i = 0; i < 40 && c.MapId != 2; i++) p.Do("wait 0.5");
            Assert.Equal((ushort)2, c.MapId);
            p.Until("PRa_Radar/Anchor_Bottom/Window/o/l1 \"Riverside\"", 30f);
        }
    }

    [Fact]
    public void N5_AnAcceptedQuestMakesTheBoarShoutToTheMap()
    {
        using (InWorld p = OtherPlatform("quester6", "Gale"))
        {
            // The Elder's Summons handed in and the letter accepted at Tull (NPC window, platform 1): he offers Boars at the Ferry,
            // whose acceptance makes the boar shout to everyone on the map (AIS_EGS_CLIENT BOSS_SAY_ALL_MAP: creature row, string
            // key) in PNT_NpcTalk.
            Character c = p.Character;
            foreach (string line in new[] { "The elder sent you? Good. Here is your reward.", "Would you carry this letter to Elder Moss?", "Boars block the road. Kill three." })
            {
                if (line.StartsWith("Boars")) ReadStory(p);
                p.Do("joystick right 0.4");
                p.Do("touch Ferryman Tull");
                p.Until(Npc + "qi/rl1 \"" + line + "\"", 15f);
                p.Do("wait 0.5");
                p.Do("click " + Npc + "qi/b_accept");
            }
            p.Until("PNT_NpcTalk/Anchor/Window/lv1/r_talk \"The boars of the ferry road squeal: who dares hunt us?\"", 10f);
            Assert.Contains(4002u, c.QuestSlots);
            // The shout hides after its 5 s (mDisplayDeltaTime on the client clock).
            p.Do("wait 6");
            Assert.DoesNotContain("[window] PNT_NpcTalk", p.Screen);
        }
    }
}
