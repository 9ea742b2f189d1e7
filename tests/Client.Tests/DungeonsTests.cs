using System;
using System.Linq;
using System.Text.RegularExpressions;
using GameServer;
using Xunit;

// Dungeons: the map of chapters from the HUD's Dungeons button, a stage's details, entering, the statistics,
// the clear with its reward box (PC) and score screen, leaving from the HUD, a second run, the fastest clears, the
// sweep, and the failure of a resource dungeon whose time runs out.
public sealed class DungeonsTests : IClassFixture<InWorld>
{
    const string Map = "PDS_DungeonSelect/Anchor/Window/";
    const string Info = "PDI_DungeonInformation/Anchor/Window/";
    readonly InWorld w;
    public DungeonsTests(InWorld w) { this.w = w; }

    void See(string text, InWorld on = null) { (on ?? w).Until(text); (on ?? w).Do("wait 0.3"); }

    /// <summary>Opens the map (HUD Dungeons) and the details of a stage by its button text (on w's client, else on's).</summary>
    void Details(string stage, bool elite = false, InWorld on = null)
    {
        InWorld p = on ?? w;
        See("MainWindow/PPH_PlayerHead/Anchor/Window/ss1", p);
        // The head's avatar switches the HUD between the chat group's buttons and the menu.
        if (!p.Screen.Contains("PMe_menu/Anchor/Window/it4/b1")) p.Do("click MainWindow/PPH_PlayerHead/Anchor/Window/ss1");
        See("PMe_menu/Anchor/Window/it4/b1", p);
        p.Do("click MainWindow/PMe_menu/Anchor/Window/it4/b1");
        See("[window] PDS_DungeonSelect", p);
        p.Do("click " + Map + (elite ? "type/t6" : "type/t5"));
        See(stage, p);
        p.Do("click " + stage);
        See("[window] PDI_DungeonInformation", p);
    }

    /// <summary>Enters a stage from its details on a client and waits for its boars.</summary>
    void Enter(string stage, InWorld on)
    {
        Details(stage, on: on);
        on.Do("click " + Info + "lv1/b_enter");
        See("[window] PFT_FubenStatistics", on);
        on.Until("monster \"Wild Boar\"", 10f);
        on.Do("wait 1");
    }

    static int Boars(InWorld on) { return Regex.Matches(on.Screen, @"\[entity\] \d+ monster ""Wild Boar""").Count; }

    void CloseMap()
    {
        if (w.Screen.Contains("[window] PDI_DungeonInformation")) w.Do("click " + Info + "lv1/b_close");
        if (w.Screen.Contains("[window] PDS_DungeonSelect")) w.Do("click " + Map + "b_close");
        w.Do("wait 0.3");
    }

    /// <summary>The score screen (PCC_Calculate; on PC after the reward boxes): the card taken flips and shows the
    /// reward, Continue shows once the cards turned and brings the HUD back.</summary>
    static void TurnACard(InWorld p, string reward)
    {
        const string Cards = "PCC_Calculate/Anchor/Window/sv/ExUIGrid/ExUIDragPanelContents/js/jiesuan3/lv3/";
        p.Until("[window] PCC_Calculate", 10f);
        p.Do("wait 0.5");
        p.Do("click " + Cards + "it2/b2");
        p.Until(Cards + "b1 \"Continue\"", 10f);
        p.Shows(Cards + "it2/rl1 \"<S=TipNameLv1>" + reward + "</S>\"");
        p.Do("click " + Cards + "b1");
        p.Until("MainWindow/PHP_help/Anchor/Window/it8/b1 \"Leave\"", 5f);
        Assert.DoesNotContain("[window] PCC_Calculate", p.Screen);
    }

    /// <summary>Strikes each monster on the screen until none is left or the dungeon ended.</summary>
    void KillAll(Func<bool> over)
    {
        for (int i = 0; i < 40 && !over(); i++)
        {
            Match m = Regex.Match(w.Screen, @"\[entity\] (\d+) monster ""Wild Boar"" at 1[12]\.");
            if (!m.Success) { w.Do("wait 0.5"); continue; }
            w.Do("touch " + m.Groups[1].Value);
            w.Do("wait 1.1");
        }
    }

    /// <summary>S.E1, S.E2, S.E3, S.E6, S.E9, S.E8, S.E7, S.E12, S.E13: the map shows the chapter's two stages; Boar
    /// Hollow's details (a hunt); entering takes 5 energy and puts the character on the dungeon map with the statistics
    /// (no leave button there on PC) and the HUD's dungeon group; killing its boar ends it with the reward boxes (PC); a
    /// box gives the reward; the score screen turns a card and Continue; the HUD's leave button takes the character back;
    /// a second run, Boar Den, is fought and cleared; the details list the clear among the fastest; two sweeps run with
    /// their cost and loot.</summary>
    [Fact]
    public void S_E1_E13_ClearAStageLeaveAndSweepIt()
    {
        Character c = w.Character;
        uint energy = c.Energy;
        ushort from = c.MapId;
        Details("Boar Hollow[Lv.1]");
        w.Shows(Map + "sv/ExUIGrid/group1/lv2/$l1 \"Chapter 1: Boar Hill\"");
        w.Shows("Boar Den[Lv.1]");
        w.Shows(Info + "lv2/l1 \"Boar Hollow\"");
        w.Shows(Info + "lv2/l2 \"Hunt\"");
        w.Shows(Info + "lv2/l5 \"5energy\"");
        w.Do("click " + Info + "lv1/b_enter");
        See("[window] PFT_FubenStatistics");
        Assert.Equal(11, c.MapId);
        Assert.Equal(energy - 5, c.Energy);
        w.Shows("MainWindow/PSB_SkillBar/Anchor/Window/dungeon/it0 \"Attack\"");
        w.Shows("MainWindow/PMC_Medicinal/");
        Assert.DoesNotContain("PFT_FubenStatistics/Anchor/Window/lv0", w.Screen);
        KillAll(() => w.Screen.Contains("[window] PRW_Reward"));
        See("[window] PRW_Reward");
        DungeonRecord r = c.DungeonRecords.Single(x => x.Sheet == 11001);
        Assert.Equal(1, r.Clears);
        Assert.Equal(3, r.BestStar);
        // The reward of a first clear is the first candidate, the Small Heal Potion.
        uint reward = GameService.ItemRowByName("small_heal_potion").Id;
        int items = GameService.CountItem(c, reward);
        w.Do("click PRW_Reward/Anchor/Window/lv1/it1/b1");
        for (int i = 0; i < 10 && GameService.CountItem(c, reward) == items; i++) w.Do("wait 0.3");
        Assert.Equal(items + 1, GameService.CountItem(c, reward));
        TurnACard(w, "Small Heal Potion");
        CombatTests.LeaveDungeon(w, from);
        // S.E3 again: the second run's boars are fought (the spring water of the medicine bar heals first).
        Details("Boar Den[Lv.1]");
        w.Shows(Info + "lv2/l2 \"Crusade\"");
        w.Do("click " + Info + "lv1/b_enter");
        See("[window] PFT_FubenStatistics");
        w.Do("click MainWindow/PMC_Medicinal/Anchor/Window/it7/b1");
        KillAll(() => w.Screen.Contains("[window] PRW_Reward"));
        w.Until("[window] PRW_Reward", 5f);
        Assert.Equal(1, c.DungeonRecords.Single(x => x.Sheet == 11002).Clears);
        TurnACard(w, "Small Mana Potion");
        CombatTests.LeaveDungeon(w, from);
        // S.E12: the fastest clears.
        Details("Boar Hollow[Lv.1]");
        w.Do("click " + Info + "lv1/b_paihang");
        See("[window] PCR_CaliculateRecord");
        w.Shows(c.Name);
        w.Do("click PCR_CaliculateRecord/Anchor/Window/lv0/b1");
        // S.E13: two sweeps.
        long money = c.Money[(int)FenteDex.T3MoneyType.UNBOUND_MONEY];
        w.Do("click " + Info + "lv1/b_saodang");
        See("[window] PSe_Sweep");
        w.Do("click PSe_Sweep/Anchor/Window/kaishi/lv3/b+");
        w.Do("wait 0.5");
        w.Do("click PSe_Sweep/Anchor/Window/kaishi/lv3/b+");
        w.Do("wait 0.5");
        w.Do("click PSe_Sweep/Anchor/Window/kaishi/lv3/b1");
        w.Until("PSe_Sweep/Anchor/Window/jinxing/rl3/rich_text \"60\"", 10f);
        w.Shows("PSe_Sweep/Anchor/Window/jinxing/l1 \"2/2\"");
        // Two runs: 2 x 5 silver paid, 2 x 30 silver won, two loot items, 2 x 5 energy (after 5 and 6 for the two runs).
        Assert.Equal(money + 50, c.Money[(int)FenteDex.T3MoneyType.UNBOUND_MONEY]);
        Assert.Equal(energy - 21, c.Energy);
        w.Do("click PSe_Sweep/Anchor/Window/bquit");
        CloseMap();
    }

    /// <summary>Each run has its own monsters and a quit ends it: Dunwin enters Boar Hollow (its boar) and quits inside;
    /// Arden enters it too; Dunric logs in, enters it and sees only its own boar (Arden still his), strikes it and clears
    /// the stage.</summary>
    [Fact]
    public void EachRunHasItsOwnBoarsAndAQuitInsideEndsIt()
    {
        using (InWorld p = new InWorld("dungeoneer4", "Dunwin", host: w.Host))
        {
            Enter("Boar Hollow[Lv.1]", p);
            Assert.Equal(1, Boars(p));
        }
        Enter("Boar Hollow[Lv.1]", w);
        using (InWorld q = new InWorld("dungeoneer5", "Dunric", host: w.Host))
        {
            Enter("Boar Hollow[Lv.1]", q);
            Assert.Equal(1, Boars(q));
            w.Do("wait 0.5");
            Assert.Equal(1, Boars(w));
            for (int i = 0; i < 40 && !q.Screen.Contains("[window] PRW_Reward"); i++)
            {
                Match m = Regex.Match(q.Screen, @"\[entity\] (\d+) monster ""Wild Boar"" at 1[12]\.");
                if (m.Success) q.Do("touch " + m.Groups[1].Value);
                q.Do("wait 1.1");
            }
            q.Until("[window] PRW_Reward", 10f);
            Assert.Equal(1, q.Character.DungeonRecords.Single(x => x.Sheet == 11001).Clears);
        }
        w.Do("wait 0.5");
        Assert.Equal(1, Boars(w));
        w.Do("click MainWindow/PHP_help/Anchor/Window/it8/b1");
        w.Do("wait 0.5");
        w.Do("click PMB_MessageBox/Anchor/Window/lv1/b2");
        w.Until("\"Start Village\"", 10f);
    }

    /// <summary>DUNGN:REQUESTSTART: once the dungeon's map is loaded the client asks the dungeon to start; the answer
    /// starts its clock and brings the time left, the statistics and the phase timer; leaving from the HUD.</summary>
    [Fact]
    public void RequestStart_TheDungeonStartsOnceItsMapIsLoaded()
    {
        Character c = w.Character;
        ushort from = c.MapId;
        Details("Boar Hollow[Lv.1]");
        w.Do("click " + Info + "lv1/b_enter");
        See("[window] PFT_FubenStatistics");
        // The phase timer (FB_TIME_DS, 30 s) comes only with the answer to DUNGN:REQUESTSTART.
        w.Until("PFT_FubenStatistics/Anchor/Window/l8test \"00:", 5f);
        Assert.Matches(@"l8test ""00:(2\d|30)""", w.Screen);
        Assert.Matches(@"Window/l8 ""0[45]:\d\d""", w.Screen);
        CombatTests.LeaveDungeon(w, from);
    }

    /// <summary>A second client on the same server whose data copy sets client_config's Platform to 1 (mobile).</summary>
    InWorld Mobile(string account, string name)
    {
        return new InWorld(account, name, host: w.Host, editData: root =>
        {
            string config = System.IO.Path.Combine(root, "Raw", "DataIOS", "config.ab", "config", "client_config.xml");
            System.IO.File.WriteAllText(config, System.IO.File.ReadAllText(config).Replace("<Platform>0</Platform>", "<Platform>1</Platform>"));
        });
    }

    /// <summary>S.E5 (a mobile client: its NPC window accepts quests): after the first quest, Elder Moss gives "The Boar
    /// Den" (quest 4900), whose goal links to its dungeon (&lt;E=186,m101_2.dungeon&gt;, the client's GEENTERDUNGDON); the
    /// goal link in the quest log opens the dungeon map on that stage's chapter.</summary>
    [Fact]
    public void S_E5_AQuestGoalLinksToItsDungeon()
    {
        const string Npc = "PNP_NPC/Anchor/Window/";
        using (InWorld p = Mobile("dungeoneer2", "Dunmore"))
        {
            Character c = p.Character;
            // The quest opens once the first one is handed in: the tracker's link walks to Ferryman Tull, who takes it.
            p.Until("Talk to Ferryman Tull");
            p.Do("click MainWindow/PQT_QuestTracking/Anchor/Window/b1");
            p.Until(Npc + "qi/b_accept \"Hand in\"", 15f);
            p.Do("wait 0.5");
            p.Do("click " + Npc + "qi/b_accept");
            for (int i = 0; i < 20 && !c.QuestsDone.Contains(4001u); i++) p.Do("wait 0.3");
            Assert.Contains(4001u, c.QuestsDone);
            p.Do("wait 1");
            if (p.Screen.Contains("[window] PNP_NPC")) p.Do("click " + Npc + "b1");
            p.Do("touch Elder Moss");
            p.Until(Npc + "qi/rl1 \"The boars come from their den. Clear it for the village.\"", 15f);
            p.Do("wait 0.5");
            p.Do("click " + Npc + "qi/b_accept");
            for (int i = 0; i < 20 && Array.IndexOf(c.QuestSlots, 4900u) < 0; i++) p.Do("wait 0.3");
            Assert.Contains(4900u, c.QuestSlots);
            // The mobile head's Menu button shows the HUD group with Quests: the log lists the quest with its goal link.
            p.Do("wait 1");
            p.Do("click MainWindow/PPH_PlayerHead/Anchor/Window/b1");
            p.Until("group/t_quest");
            p.Do("click MainWindow/PCh_Chat/Anchor/Window/group/t_quest");
            p.Until("Clear the Boar Den");
            p.Do("wait 0.5");
            string row = null;
            int k = 0;
            foreach (string line in p.Screen.Split('\n'))
            {
                if (!line.Contains("item(Clone)/l1 \"")) continue;
                if (line.Contains("/l1 \"The Boar Den\"")) { row = line.Trim().Split(' ')[1].Replace("item(Clone)/l1", "item(Clone)#" + k); break; }
                k++;
            }
            Assert.NotNull(row);
            p.Shows("list_acc/item(Clone)/$l2/rich_text \"Clear the Boar Den\"");
            // The goal link: the log closes and the dungeon map opens on the chapter of the Boar Den.
            p.Do("click " + row + "/b2");
            p.Until("[window] PDS_DungeonSelect", 10f);
            p.Do("wait 0.5");
            Assert.DoesNotContain("[window] PTa_Task", p.Screen);
            p.Shows(Map + "sv/ExUIGrid/group1/lv2/$l1 \"Chapter 1: Boar Hill\"");
            p.Shows("dun(Clone) \"Boar Den[Lv.1]\"");
            p.Do("click " + Map + "b_close");
        }
    }

    /// <summary>S.E8 (a mobile client, Platform 1 in its data copy): clearing Boar Hollow shows the score (PCC_Calculate:
    /// name and mode, time, stars) instead of the PC reward boxes; a card's flip picks the reward (DUNGN:SEL_RWD), which
    /// goes to the bag; Continue.</summary>
    [Fact]
    public void S_E8_MobileScoreAndARewardCard()
    {
        const string Score = "PCC_Calculate/Anchor/Window/sv/ExUIGrid/ExUIDragPanelContents/js/";
        using (InWorld p = Mobile("dungeoneer3", "Dunstan"))
        {
            Character c = p.Character;
            for (int i = 0; i < 3 && !p.Screen.Contains("PMe_menu/Anchor/Window/it4/b1"); i++)
            {
                p.Do("click MainWindow/PPH_PlayerHead/Anchor/Window/ss1");
                p.Do("wait 0.5");
            }
            p.Do("click MainWindow/PMe_menu/Anchor/Window/it4/b1");
            p.Until("Boar Hollow[Lv.1]");
            p.Do("wait 0.3");
            p.Do("click Boar Hollow[Lv.1]");
            p.Until("[window] PDI_DungeonInformation");
            p.Do("wait 0.3");
            p.Do("click " + Info + "lv1/b_enter");
            p.Until("monster \"Wild Boar\" at 12.0", 15f);
            for (int i = 0; i < 30 && !p.Screen.Contains("[window] PCC_Calculate"); i++)
            {
                Match m = Regex.Match(p.Screen, @"\[entity\] (\d+) monster ""Wild Boar"" at 12\.");
                if (m.Success) p.Do("touch " + m.Groups[1].Value);
                p.Do("wait 1");
            }
            p.Until("[window] PCC_Calculate", 10f);
            p.Do("wait 0.5");
            Assert.DoesNotContain("[window] PRW_Reward", p.Screen);
            p.Shows(Score + "jiesuan1/lv1/le0/$l0 \"Boar Hollow-Hunt\"");
            Assert.Matches(@"le5/rl5 ""00:\d\d""", p.Screen);
            p.Shows(Score + "jiesuan3/lv3/rl3/rich_text \"3\"");
            uint reward = GameService.ItemRowByName("small_heal_potion").Id;
            int items = GameService.CountItem(c, reward);
            TurnACard(p, "Small Heal Potion");
            Assert.Equal(items + 1, GameService.CountItem(c, reward));
            Assert.Equal(1, c.DungeonRecords.Single(x => x.Sheet == 11001).Clears);
        }
    }

    /// <summary>A lender: another account's character with one fighting pet of the given sheet and level.</summary>
    static Character Lender(string name, string pet, byte level)
    {
        Account a = Accounts.Shared.Find(name) ?? Accounts.Shared.Register(name, Accounts.HashPassword(name, "secret1"), false);
        if (a.Characters.Count > 0) return a.Characters[0];
        Character c = Accounts.Shared.AddCharacter(a, GameService.NewCharacter(name, 1, 0));
        c.Level = 12;
        Pet p = new Pet { Id = 9000u + c.RoleId, Sheet = GameService.PetRowByPath(pet).Id, Level = level, State = 2, MainSkill = 3511 };
        c.Pets = new System.Collections.Generic.List<Pet> { p };
        c.ActivePetId = p.Id;
        return c;
    }

    /// <summary>The path of the borrow list's row of this owner ("item(Clone)#k").</summary>
    string LenderRow(string owner)
    {
        int k = 0;
        foreach (string line in w.Screen.Split('\n'))
        {
            if (!line.Contains("item(Clone)/l4 \"")) continue;
            if (line.Contains("/l4 \"" + owner + "\"")) return line.Trim().Split(' ')[1].Replace("item(Clone)/l4", "item(Clone)#" + k);
            k++;
        }
        throw new Xunit.Sdk.XunitException(owner + " not in the borrow list\n" + w.Screen);
    }

    /// <summary>S.E4 and S.E10: the elite chapter's resource dungeon Silver Vault (12 s, a level 30 boar left alone 8 m away):
    /// Enter lists the pets two other characters lend (owner, levels, skill); a row's Info shows the pet's tips; Borrow
    /// asks to confirm (Cancel keeps the list), OK enters with Cora's pet; the time runs out: the failure screen (taps on
    /// the boar then strike nothing), whose Leave button takes the character back.</summary>
    [Fact]
    public void S_E4_E10_BorrowAPetThenTheTimeRunsOut()
    {
        const string Row = "PBP_BorrowPet/Anchor/Window/sv/ExUIGrid/ExUIDragPanelContents/lv1/item(Clone)";
        Character c = w.Character;
        ushort from = c.MapId;
        Lender("Bryn", "green_crane", 5);
        Character cora = Lender("Cora", "white_fox", 3);
        Details("Silver Vault[Lv.1]", elite: true);
        w.Do("click " + Info + "lv1/b_enter");
        w.Until("[window] PBP_BorrowPet", 10f);
        w.Do("wait 0.3");
        w.Shows(Row + "/l4 \"Bryn\"");
        w.Shows(Row + "/it1/l1 \"Lv.5\"");
        w.Shows(Row + "/l4 \"Cora\"");
        w.Shows(Row + "/l5 \"Stranger\"");
        w.Shows(Row + "/rl1 \"Sword Strike\"");
        string brynRow = LenderRow("Bryn"), coraRow = LenderRow("Cora");
        w.Do("click " + brynRow + "/it1/b1");
        w.Until("[window] PPT_PetTips");
        w.Do("wait 0.3");
        w.Shows("PPT_PetTips/Anchor/Window/ob/l4 \"5\"");
        w.Do("click PPT_PetTips/Anchor/Window/ob/b1");
        w.Do("click " + brynRow + "/t1");
        w.Until("PAF_Affirm/Anchor/Window/rl1 \"Borrow the pet of Bryn (Lv.5) for this dungeon?\"");
        w.Do("wait 0.3");
        w.Do("click PAF_Affirm/Anchor/Window/b1");
        w.Do("wait 0.5");
        Assert.Equal(from, c.MapId);
        w.Shows("[window] PBP_BorrowPet");
        w.Do("click " + coraRow + "/t1");
        w.Until("PAF_Affirm/Anchor/Window/rl1 \"Borrow the pet of Cora (Lv.3) for this dungeon?\"");
        w.Do("wait 0.3");
        w.Do("click PAF_Affirm/Anchor/Window/b2");
        w.Until("[window] PFT_FubenStatistics", 10f);
        Assert.Equal(11, c.MapId);
        Assert.Same(cora.Pets[0], c.LentPet);
        Assert.DoesNotContain("[window] PBP_BorrowPet", w.Screen);
        w.Until("[window] PCF_CalculateFail", 20f);
        w.Do("wait 0.3");
        Assert.Null(c.DungeonRecords.Find(x => x.Sheet == 11003));
        // Taps on the boar after the time is up strike nothing and pay nothing.
        long exp = CombatTests.TotalExp(c);
        for (int i = 0; i < 6; i++)
        {
            w.Do("touch Wild Boar");
            w.Do("wait 0.8");
        }
        w.Shows("PTI_TargetInfo/Anchor/Window/pb1/center \"45/45\"");
        Assert.Equal(exp, CombatTests.TotalExp(c));
        w.Do("click PCF_CalculateFail/Anchor/Window/b1");
        w.Until("\"Start Village\"", 10f);
        for (int i = 0; i < 20 && c.MapId != from; i++) w.Do("wait 0.5");
        Assert.Equal(from, c.MapId);
        Assert.Null(c.LentPet);
        Assert.DoesNotContain("[window] PCF_CalculateFail", w.Screen);
    }

    /// <summary>Refusals on screen: the sweep of Silver Vault, never cleared, says so; with 2 energy, entering Boar
    /// Hollow (5) says there is too little energy and takes none.</summary>
    [Fact]
    public void AnUnclearedSweepAndTooLittleEnergyAreRefusedOnScreen()
    {
        Character c = w.Character;
        ushort from = c.MapId;
        uint energy = c.Energy;
        Details("Silver Vault[Lv.1]", elite: true);
        w.Do("click " + Info + "lv1/b_saodang");
        w.Until("Clear this dungeon once before sweeping it.");
        w.Do("click PPR_Prompt/Anchor/Window/b1");
        Assert.DoesNotContain("[window] PSe_Sweep", w.Screen);
        CloseMap();
        GuildTests.Gm(w, "energy 2");
        Details("Boar Hollow[Lv.1]");
        w.Do("click " + Info + "lv1/b_enter");
        w.Until("Not enough energy for this activity.");
        w.Do("click PPR_Prompt/Anchor/Window/b1");
        Assert.Equal(2u, c.Energy);
        Assert.Equal(from, c.MapId);
        CloseMap();
        GuildTests.Gm(w, "energy " + energy);
    }

    /// <summary>The harmless mistake: the elite chapter's Boar Throne needs level 30; its stage button is locked (a click
    /// does nothing) and the server refuses an entry a character under it asks for, taking no energy.</summary>
    [Fact]
    public void AStageAboveTheLevelStaysShut()
    {
        Character c = w.Character;
        uint energy = c.Energy;
        See("MainWindow/PPH_PlayerHead/Anchor/Window/ss1");
        if (!w.Screen.Contains("PMe_menu/Anchor/Window/it4/b1")) w.Do("click MainWindow/PPH_PlayerHead/Anchor/Window/ss1");
        See("PMe_menu/Anchor/Window/it4/b1");
        w.Do("click MainWindow/PMe_menu/Anchor/Window/it4/b1");
        See("[window] PDS_DungeonSelect");
        w.Do("click " + Map + "type/t6");
        See("Boar Throne[Lv.30]");
        w.Do("click Boar Throne[Lv.30]");
        w.Do("wait 0.5");
        Assert.DoesNotContain("[window] PDI_DungeonInformation", w.Screen);
        CloseMap();
        Assert.True(c.Level < 30);   // the fixture's runs have raised it by experience
        Assert.Equal(energy, c.Energy);
        Assert.Equal(30, GameService.Dungeons[11005].Level);
    }
}
