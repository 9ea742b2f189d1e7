using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using GameServer;
using Xunit;

/// <summary>Combat and skills (K1-K6, S1-S4) through the screen of one client in the world.</summary>
public sealed class CombatTests : IClassFixture<InWorld>
{
    const string Head = "MainWindow/PPH_PlayerHead/Anchor/Window/";
    const string Skills = "PSi_Skill/Anchor/Window/";

    readonly InWorld w;

    public CombatTests(InWorld world) { w = world; }

    void OpenSkills()
    {
        if (!w.Screen.Contains("button MainWindow/PCh_Chat/Anchor/Window/group/t_skill ")) w.Do("click " + Head + "ss1");
        w.Until("button MainWindow/PCh_Chat/Anchor/Window/group/t_skill ");
        w.Do("click MainWindow/PCh_Chat/Anchor/Window/group/t_skill");
        w.Until("[window] PSi_Skill");
        w.Do("wait 0.5");
    }

    void CloseSkills()
    {
        w.Do("click " + Skills + "lv0/bquit");
        w.Do("wait 0.5");
        Assert.DoesNotContain("[window] PSi_Skill", w.Screen);
        if (w.Screen.Contains("MainWindow/PCh_Chat/Anchor/Window/group/t_skill")) w.Do("click " + Head + "ss1");
    }

    uint PhraseOf(int skillId)
    {
        return w.Character.Phrases.FirstOrDefault(p => GameService.Skills.ContainsKey(p) && GameService.Skills[p].SkillId == skillId);
    }

    /// <summary>S1: the skill list's Upgrade raises Flame Slash to level 2 for 50 ZhenQi; level 3 needs 150, more than
    /// is left, and the server keeps level 2.</summary>
    [Fact]
    public void S1_UpgradeSkill()
    {
        OpenSkills();
        w.Do("click Flame Slash");
        w.Do("wait 0.3");
        w.Shows(Skills + "lv2/lv2/rl2 \"50<");
        uint zhenQi = w.Character.ZhenQi;
        Assert.True(zhenQi >= 50);
        w.Do("click " + Skills + "lv2/lv2/b1");
        w.Until("Flame Slash</S> / 2Lv");
        Assert.Equal(GameService.SkillOf(3002, 2).PhraseId, PhraseOf(3002));
        Assert.Equal(zhenQi - 50, w.Character.ZhenQi);
        // Level 3 asks 150 ZhenQi: the requirement shows, the button does nothing.
        w.Do("click Flame Slash");
        w.Do("wait 0.3");
        w.Shows(Skills + "lv2/lv2/rl2 \"150<");
        w.Do("click " + Skills + "lv2/lv2/b1");
        w.Do("wait 0.5");
        Assert.Equal(GameService.SkillOf(3002, 2).PhraseId, PhraseOf(3002));
        Assert.Equal(zhenQi - 50, w.Character.ZhenQi);
        CloseSkills();
    }

    /// <summary>S2: Flame Slash put on the fourth bar slot and Thunder Wave on the third are written to the shortcut
    /// branch when the list closes; in the next session Flame Slash is upgraded, then put on the second: its old button
    /// is cleared; the basic attack cannot be placed. (Its own character: S1 spends the fixture's ZhenQi.)</summary>
    [Fact]
    public void S2_ArrangeSkillBar()
    {
        using (InWorld w = new InWorld("arranger1", "Bryce", host: this.w.Host))
        {
            new CombatTests(w).ArrangeSkillBar();
        }
    }

    /// <summary>Selects a skill of the list and clicks the bar button it{button} (shortcut slot button - 3).</summary>
    void PutOnBar(string skill, int button)
    {
        w.Do("click " + skill);
        w.Do("click " + Skills + "lv1/zd/it" + button + "/b1");
    }

    void ArrangeSkillBar()
    {
        OpenSkills();
        PutOnBar("Flame Slash", 7);
        PutOnBar("Thunder Wave", 6);
        CloseSkills();
        w.Do("wait 0.5");
        Character c = w.Character;
        Assert.Equal(PhraseOf(3002), c.ShortcutSheets[4]);
        Assert.Equal(0u, c.ShortcutSheets[2]);
        OpenSkills();
        w.Do("click Flame Slash");
        w.Do("wait 0.3");
        w.Do("click " + Skills + "lv2/lv2/b1");
        w.Until("Flame Slash</S> / 2Lv");
        PutOnBar("Flame Slash", 5);
        PutOnBar("Sword Strike", 8);
        CloseSkills();
        w.Do("wait 0.5");
        Assert.Equal(GameService.SkillOf(3002, 2).PhraseId, c.ShortcutSheets[2]);
        Assert.Equal(0u, c.ShortcutSheets[4]);
        Assert.Equal(PhraseOf(3003), c.ShortcutSheets[3]);
        Assert.Equal(Array.IndexOf(c.Phrases, PhraseOf(3003)), c.ShortcutParams[3]);
        Assert.Equal(0u, c.ShortcutSheets[5]);
    }

    /// <summary>A monster of the world's boar row placed dx metres east of the player (test setup: the map's own boar
    /// stands far away); its slot on the client.</summary>
    WorldEntity Boar(float dx, float dz, int level, out string slot)
    {
        Character c = w.Character;
        float x, y, z;
        GameService.ToClient(c.X, c.Y, c.Z, c.MapId, out x, out y, out z);
        int sx, sy, sz;
        GameService.ToServer(x + dx, 0f, z + dz, c.MapId, out sx, out sy, out sz);
        // Its mode is sent with it: the client applies the mode stored for the slot, which a dead monster before it left.
        Dictionary<byte, long> props = new Dictionary<byte, long> { { ZenraLix.PropertyTypes.PROPERTY_MODE, (long)MBEHAV.EMode.NORMAL } };
        WorldEntity boar = GameService.Spawn(c.MapId, 2003, sx, sy, sz, props, WorldEntityKind.Monster);
        GameService.SetMonsterLevel(boar, level);
        string at = (x + dx).ToString("0.0", CultureInfo.InvariantCulture) + ",0.0," + (z + dz).ToString("0.0", CultureInfo.InvariantCulture);
        w.Until("monster \"Wild Boar\" at " + at);
        slot = Regex.Match(w.Screen, @"\[entity\] (\d+) monster ""Wild Boar"" at " + Regex.Escape(at)).Groups[1].Value;
        return boar;
    }

    int ShownHp()
    {
        return int.Parse(Regex.Match(w.Screen, Head + @"pb2/center ""(\d+)/").Groups[1].Value);
    }

    /// <summary>The village's boar where the world data places it (30, 30); one stands there again if a fight of another
    /// test killed it.</summary>
    static WorldEntity WorldBoar()
    {
        WorldEntity boar = GameService.EntitiesOn(1).FirstOrDefault(e => e.Kind == WorldEntityKind.Monster && e.SheetId == 2003 && GameService.MonsterOf(e).Hp > 0);
        if (boar != null) return boar;
        int x, y, z;
        GameService.ToServer(30f, 0f, 30f, 1, out x, out y, out z);
        return GameService.Spawn(1, 2003, x, y, z, null, WorldEntityKind.Monster);
    }

    /// <summary>K1 and K2: a tap on the village's boar, far out of the auto skill's reach (3 m), selects it, walks the
    /// player to it and strikes it once with the auto skill (Sword Strike, 15 damage); it strikes back (the head's HP bar
    /// drops); a tap a strike until it dies, leaves the map and gives its experience and its drop. The player then stands
    /// still, also when the boar comes back.</summary>
    [Fact]
    public void K1_K2_TapAMonsterToAttackIt()
    {
        WorldEntity boar = WorldBoar();
        boar.ItemSheet = 5101;
        w.Until("monster \"Wild Boar\" at 30.0,0.0,30.0");
        string slot = Regex.Match(w.Screen, @"\[entity\] (\d+) monster ""Wild Boar"" at 30\.0,0\.0,30\.0").Groups[1].Value;
        int hp = ShownHp();
        long exp = TotalExp(w.Character);
        int potions = w.Character.Items.Where(i => i != null && i.Sheet == 5101).Sum(i => i.Quantity);
        w.Do("touch " + slot);
        for (int i = 0; i < 20 && GameService.MonsterOf(boar).Hp == GameService.MonsterOf(boar).MaxHp; i++) w.Do("wait 0.5");
        float x, y, z;
        GameService.ToClient(w.Character.X, w.Character.Y, w.Character.Z, 1, out x, out y, out z);
        Assert.True(Math.Abs(x - 30f) < 3f && Math.Abs(z - 30f) < 3f, "the player stands at " + x + "," + z);
        Assert.True(GameService.MonsterOf(boar).Hp < GameService.MonsterOf(boar).MaxHp, "not struck");
        w.Do("wait 1");
        Assert.True(ShownHp() < hp, "no strike back on the head's HP bar");
        for (int i = 0; i < 30 && TotalExp(w.Character) == exp; i++)
        {
            w.Do("touch " + slot);
            w.Do("wait 0.8");
        }
        Assert.Equal(exp + 10, TotalExp(w.Character));
        w.Do("wait 3.5");
        Assert.Null(GameService.FindEntity(boar.Id));
        Assert.DoesNotContain("monster \"Wild Boar\" at 30.0", w.Screen);
        Assert.Equal(potions + 1, w.Character.Items.Where(i => i != null && i.Sheet == 5101).Sum(i => i.Quantity));
        // No fight goes on by itself: the player stands where the last strike left it when the boar comes back.
        string at = Regex.Match(w.Screen, @"\[entity\] 0 user .*").Value;
        w.Until("monster \"Wild Boar\" at 30.0,0.0,30.0");
        w.Do("wait 2");
        w.Shows(at);
        Assert.Equal(GameService.MonsterOf(WorldBoar()).MaxHp, GameService.MonsterOf(WorldBoar()).Hp);
    }

    /// <summary>The experience a character gained in all (its levels' needs and its experience).</summary>
    internal static long TotalExp(Character c)
    {
        long total = c.Exp;
        for (uint l = 1; l < c.Level; l++) total += GameService.ExpNeed(l);
        return total;
    }

    /// <summary>Experience raises the level: the village boar killed twice (a tap a strike, 10 each) for Elder Moss's Boar
    /// Hunt, handed in to him (50) and Tull's first quest handed in (60) make 130, past level 1's need (100, the xp_table
    /// sheet's player row): level 2 on the head and in the attribute window, with the rest 30 of level 2's need 300; the
    /// head's HP bar reads level 2's maximum, and level 10's after ug 10.</summary>
    [Fact]
    public void LevelUpByPlay()
    {
        this.w.Do("joystick down 2");   // Arden steps away from the boar, whose taps his body would catch
        using (InWorld w = new InWorld("leveler1", "Ames", host: this.w.Host))
        {
            Character c = w.Character;
            for (int i = 0; i < 40 && c.Exp < 20; i++)
            {
                w.Player.Do("touch Wild Boar");   // a tap fails while it is away
                w.Do("wait 0.8");
            }
            foreach (string npc in new[] { "Elder Moss", "Ferryman Tull" })
            {
                Match at = Regex.Match(w.Screen, "npc \"" + npc + @""" at ([-\d.]+),[-\d.]+,([-\d.]+)");
                QuestsTests.WalkTo(w, double.Parse(at.Groups[1].Value, CultureInfo.InvariantCulture) + 2, double.Parse(at.Groups[2].Value, CultureInfo.InvariantCulture) + 2);
                w.Do("touch " + npc);
                w.Until("[window] PQu7_Quest07", 15f);
                for (int i = 0; i < 6 && w.Screen.Contains("[window] PQu7_Quest07"); i++)
                {
                    w.Do("click PQu7_Quest07/b1");
                    w.Do("wait 0.3");
                }
                w.Until("PQu2_Quest02/Anchor/Window/b_accept \"Hand in\"");
                w.Do("click PQu2_Quest02/Anchor/Window/b_accept");
                w.Do("wait 1");
                if (w.Screen.Contains("[window] PQU_Quest")) w.Do("click PQU_Quest/Anchor/Window/lv0/bquit");
            }
            w.Until(Head + "l1 \"2\"");
            Assert.Equal(2u, c.Level);
            Assert.Equal(30u, c.Exp);
            w.Until(Head + "pb2/center \"" + c.Hp + "/" + c.MaxHp + "\"");
            w.Do("click " + Head + "ss1");
            w.Do("click MainWindow/PCh_Chat/Anchor/Window/group/t_player");
            w.Until("[window] PAT_attribute");
            w.Shows("\"30/300\"");
            w.Do("click PAT_attribute/Anchor/Window/lv0/bquit");
            GuildTests.Gm(w, "ug 10");
            w.Until(Head + "pb2/center \"" + c.Hp + "/" + c.MaxHp + "\"");
        }
    }

    /// <summary>Enters Silver Vault from the HUD's Dungeons (menu), Elite: its level-30 boar (45 HP) stands 8 m away at 18,10;
    /// its slot on the client.</summary>
    static string EnterSilverVault(InWorld w)
    {
        w.Until(Head + "ss1");
        if (!w.Screen.Contains("PMe_menu/Anchor/Window/it4/b1")) w.Do("click " + Head + "ss1");
        w.Until("PMe_menu/Anchor/Window/it4/b1");
        w.Do("click MainWindow/PMe_menu/Anchor/Window/it4/b1");
        w.Until("[window] PDS_DungeonSelect");
        w.Do("click PDS_DungeonSelect/Anchor/Window/type/t6");
        w.Until("Silver Vault[Lv.1]");
        w.Do("wait 0.3");
        w.Do("click Silver Vault[Lv.1]");
        w.Until("[window] PDI_DungeonInformation");
        w.Do("click PDI_DungeonInformation/Anchor/Window/lv1/b_enter");
        w.Do("wait 1");
        if (w.Screen.Contains("[window] PBP_BorrowPet"))
        {
            // An elite stage enters with a pet another character lends, when one does.
            w.Do("click PBP_BorrowPet/Anchor/Window/sv/ExUIGrid/ExUIDragPanelContents/lv1/item(Clone)/t1");
            w.Until("[window] PAF_Affirm");
            w.Do("wait 0.3");
            w.Do("click PAF_Affirm/Anchor/Window/b2");
        }
        w.Until(@"monster ""Wild Boar"" at 18.0,0.0,10.0", 10f);
        w.Do("wait 1");
        return Regex.Match(w.Screen, @"\[entity\] (\d+) monster ""Wild Boar"" at 18\.0").Groups[1].Value;
    }

    /// <summary>Taps the monster in slot, a strike a tap, until the screen shows text.</summary>
    static void TapUntil(InWorld w, string slot, string text)
    {
        for (int i = 0; i < 10 && !w.Screen.Contains(text); i++)
        {
            w.Do("touch " + slot);
            w.Do("wait 0.8");
        }
        w.Until(text, 8f);
    }

    /// <summary>K6 in Silver Vault, whose boar kills a level-1 character in two strikes: a tap on it walks there and the
    /// fight ends in death; the respawn window offers the point, the paid respawn (10 silver) and giving up. "Respawn here"
    /// with 5 silver says there is not enough; with 15 it costs 10, asks nothing and stands the character up where it fell;
    /// taps fight on and clear the vault, which opens Boar King. Dead again in a second run, "Respawn at the point"
    /// stands it at the dungeon map's reset place (10, 10) with full HP.</summary>
    [Fact]
    public void K6_DieInSilverVaultAndRespawn()
    {
        using (InWorld w = new InWorld("diver1", "Dara", host: this.w.Host))
        {
            Character c = w.Character;
            const int Silver = (int)FenteDex.T3MoneyType.UNBOUND_MONEY;
            c.Money[Silver] = 5;
            string boar = EnterSilverVault(w);
            TapUntil(w, boar, "[window] PRI_Resurrection");
            w.Do("wait 0.5");
            Assert.True(c.Dead);
            w.Shows(Head + "pb2/center \"0/");
            w.Shows("PRI_Resurrection/Window/lv1/respawn1/it1/l3 \"10\"");
            w.Do("click Respawn here");
            w.Until("Not enough silver.", 3f);
            Assert.True(c.Dead);
            c.Money[Silver] = 15;
            w.Do("wait 0.5");
            w.Do("click Respawn here");
            w.Do("wait 0.5");
            Assert.False(c.Dead);
            Assert.Equal(5, c.Money[Silver]);
            Assert.DoesNotContain("[window] PAF_Affirm", w.Screen);
            Assert.DoesNotContain("[window] PRI_Resurrection", w.Screen);
            TapUntil(w, boar, "[window] PRW_Reward");
            Assert.Equal(1, c.DungeonRecords.Single(x => x.Sheet == 11003).Clears);
            w.Do("click PRW_Reward/Anchor/Window/lv2/b1");
            w.Do("wait 0.3");
            w.Do("click MainWindow/PHP_help/Anchor/Window/it8/b1");
            w.Until("[window] PMB_MessageBox");
            w.Do("wait 0.5");
            w.Do("click PMB_MessageBox/Anchor/Window/lv1/b2");
            w.Until("\"Start Village\"", 10f);
            w.Do("wait 2");
            // Boar King opens (its stage button shows its details); a second run of the vault ends in death again.
            if (!w.Screen.Contains("PMe_menu/Anchor/Window/it4/b1")) w.Do("click " + Head + "ss1");
            w.Until("PMe_menu/Anchor/Window/it4/b1");
            w.Do("click MainWindow/PMe_menu/Anchor/Window/it4/b1");
            w.Until("Boar King[Lv.1]");
            w.Do("wait 0.3");
            w.Do("click Boar King[Lv.1]");
            w.Until("PDI_DungeonInformation/Anchor/Window/lv2/l1 \"Boar King\"");
            w.Do("click PDI_DungeonInformation/Anchor/Window/lv1/b_close");
            w.Do("click PDS_DungeonSelect/Anchor/Window/b_close");
            w.Do("wait 0.3");
            TapUntil(w, EnterSilverVault(w), "[window] PRI_Resurrection");
            w.Do("wait 0.5");
            w.Do("click Respawn at the point");
            w.Until("[entity] 0 user \"Dara\" at 10.0,0.1,10.0", 2f);
            w.Do("wait 2");
            w.Shows("[entity] 0 user \"Dara\" at 10.0,0.1,10.0");
            Assert.False(c.Dead);
            Assert.Equal(11, c.MapId);
            w.Shows(Head + "pb2/center \"" + c.MaxHp + "/");
            Assert.DoesNotContain("[window] PRI_Resurrection", w.Screen);
        }
    }

    /// <summary>K4 (the bag's Use; the skill bar's and the medicine bar's potion slots show only in a dungeon): after a
    /// monster's strike a Small Heal Potion restores 100 HP and is used up.</summary>
    [Fact]
    public void K4_DrinkAPotion()
    {
        string slot;
        WorldEntity boar = Boar(2f, 2f, 1, out slot);
        w.Do("touch " + slot);
        w.Do("wait 1.2");
        int hurt = w.Character.Hp;
        Assert.True(hurt < w.Character.MaxHp);
        GameService.Despawn(boar);
        uint potion = GameService.ItemRowByName("small_heal_potion").Id;
        if (GameService.CountItem(w.Character, potion) == 0) GameService.GiveItem(w.AccountName, potion, 1);
        int potions = GameService.CountItem(w.Character, potion);
        if (!w.Screen.Contains("button MainWindow/PCh_Chat/Anchor/Window/group/t_things ")) w.Do("click " + Head + "ss1");
        w.Until("button MainWindow/PCh_Chat/Anchor/Window/group/t_things ");
        w.Do("click MainWindow/PCh_Chat/Anchor/Window/group/t_things");
        w.Until("[window] PEQ_Equip");
        w.Do("wait 0.5");
        Match m = Regex.Match(w.Screen, @"button (PEQ_Equip/\S+/ExUIGrid/it\d+/b1) ""Small Heal Potion""");
        Assert.True(m.Success, "no potion in the bag\n" + w.Screen);
        w.Do("click " + m.Groups[1].Value);
        w.Until("[window] PTi_Tips");
        w.Do("click PTi_Tips/Anchor/Window/Object/lv1/b2");
        w.Do("wait 0.5");
        if (w.Screen.Contains("[window] PIN_InputNum"))
        {
            w.Do("click PIN_InputNum/Anchor/Window/lv1/b1");
            w.Do("wait 0.5");
        }
        Assert.Equal(Math.Min(w.Character.MaxHp, hurt + 100), w.Character.Hp);
        Assert.Equal(potions - 1, GameService.CountItem(w.Character, potion));
        w.Shows(Head + "pb2/center \"" + w.Character.Hp + "/");
        if (w.Screen.Contains("button PTi_Tips/Anchor/Window/Object/lv1/b1 ")) w.Do("click PTi_Tips/Anchor/Window/Object/lv1/b1");
        w.Do("click PEQ_Equip/Anchor/Window/lv0/bquit");
        w.Do("wait 0.3");
        if (w.Screen.Contains("MainWindow/PCh_Chat/Anchor/Window/group/t_skill")) w.Do("click " + Head + "ss1");
    }

    /// <summary>S4: nothing on the screen opens the sect skills (hot keys only); the GM command shwin does. Its four
    /// slots are the skill bar's shortcuts 9-12.</summary>
    [Fact]
    public void S4_SectSkillsThroughTheGmCommand()
    {
        const string Chat = "PC2_Chat/Anchor/Window/";
        w.Do("click MainWindow/PCh_Chat/Anchor/Window/b2");
        w.Until("[window] PC2_Chat");
        w.Do("click " + Chat + "tabs/t7");
        w.Do("type " + Chat + "input/ss1 shwin PUS_UniqueSkill on");
        w.Do("click " + Chat + "b1");
        w.Until("[window] PUS_UniqueSkill");
        w.Shows("button PUS_UniqueSkill/it9 \"Sect 1\"");
        w.Shows("button PUS_UniqueSkill/it12 \"Sect 4\"");
        if (!w.Screen.Contains("[window] PC2_Chat")) w.Do("click MainWindow/PCh_Chat/Anchor/Window/b2");
        w.Until("[window] PC2_Chat");
        w.Do("type " + Chat + "input/ss1 shwin PUS_UniqueSkill off");
        w.Do("click " + Chat + "b1");
        w.Do("wait 0.5");
        Assert.DoesNotContain("[window] PUS_UniqueSkill", w.Screen);
        if (w.Screen.Contains("[window] PC2_Chat")) w.Do("click " + Chat + "b2");
    }

    const string Bar = "MainWindow/PSB_SkillBar/Anchor/Window/dungeon/";
    const string Medicine = "MainWindow/PMC_Medicinal/Anchor/Window/";

    /// <summary>Enters Boar Hollow from the HUD's Dungeons (menu) as a player does; the dungeon's boar stands at 12,11:
    /// its server entity and its slot on the client. The dungeon jobs run on a client of their own (back from a dungeon,
    /// the village's camera is left where the map placed it, and the world taps of the other tests would miss).</summary>
    static WorldEntity EnterDungeon(InWorld w, out string slot)
    {
        const string Map = "PDS_DungeonSelect/Anchor/Window/";
        w.Until(Head + "ss1");
        if (!w.Screen.Contains("PMe_menu/Anchor/Window/it4/b1")) w.Do("click " + Head + "ss1");
        w.Until("PMe_menu/Anchor/Window/it4/b1");
        w.Do("click MainWindow/PMe_menu/Anchor/Window/it4/b1");
        w.Until("[window] PDS_DungeonSelect");
        w.Do("click " + Map + "type/t5");
        w.Until("Boar Hollow[Lv.1]");
        w.Do("click Boar Hollow[Lv.1]");
        w.Until("[window] PDI_DungeonInformation");
        w.Do("click PDI_DungeonInformation/Anchor/Window/lv1/b_enter");
        w.Until("[window] PFT_FubenStatistics");
        Assert.Equal(11, w.Character.MapId);
        w.Until(@"monster ""Wild Boar"" at 12.0,0.0,11.0");
        w.Do("wait 0.5");
        slot = Regex.Match(w.Screen, @"\[entity\] (\d+) monster ""Wild Boar"" at 12\.0,0\.0,11\.0").Groups[1].Value;
        return GameService.EntitiesOn(11).Where(e => e.Kind == WorldEntityKind.Monster).OrderBy(e => e.Id).Last();
    }

    /// <summary>Leaves the dungeon by the HUD's Leave and its confirmation (K7), back on the map the test started on.</summary>
    internal static void LeaveDungeon(InWorld w, ushort from)
    {
        w.Do("click MainWindow/PHP_help/Anchor/Window/it8/b1");
        w.Until("[window] PMB_MessageBox");
        w.Do("wait 0.5");
        w.Do("click PMB_MessageBox/Anchor/Window/lv1/b2");
        w.Until("\"Start Village\"", 10f);
        for (int i = 0; i < 20 && w.Character.MapId != from; i++) w.Do("wait 0.5");
        Assert.Equal(from, w.Character.MapId);
        w.Do("wait 1");
    }

    /// <summary>K3: in a running dungeon the skill bar's XP button (it-1) casts the XP skill of its tap (the XP list's
    /// second, Earth Rend: 66 damage) on the boar selected by a tap (Sword Strike, 15).</summary>
    [Fact]
    public void K3_CastTheXpSkillInADungeon()
    {
        using (InWorld w = new InWorld("caster1", "Ilsa", host: this.w.Host))
        {
            ushort from = w.Character.MapId;
            string slot;
            WorldEntity boar = EnterDungeon(w, out slot);
            w.Shows("button " + Bar + "it-1 \"XP\"");
            w.Do("touch " + slot);
            w.Do("wait 1.2");
            Assert.Equal(85, GameService.MonsterOf(boar).Hp);
            w.Do("click " + Bar + "it-1/b1");
            w.Do("wait 1");
            Assert.Equal("XP", GameService.SkillOf(3005, 1).Type);
            int hp = 85 - (66 + 3 * ((int)w.Character.Level - 1));
            Assert.Equal(hp, GameService.MonsterOf(boar).Hp);
            // Cooling down (30 s), a second tap does nothing.
            w.Do("click " + Bar + "it-1/b1");
            w.Do("wait 1");
            Assert.Equal(hp, GameService.MonsterOf(boar).Hp);
            LeaveDungeon(w, from);
        }
    }

    /// <summary>J14: the medicine bar of a running dungeon shows its HP+MP cell with the bag's Spring Water; after the
    /// boar's strike a tap drinks one: HP restored (200), the count one less; at full HP a tap says so and uses none.</summary>
    [Fact]
    public void J14_DrinkFromTheMedicineBar()
    {
        using (InWorld w = new InWorld("drinker1", "Oswin", host: this.w.Host))
        {
            ushort from = w.Character.MapId;
            uint water = GameService.ItemRowByName("spring_water").Id;
            if (GameService.CountItem(w.Character, water) < 2) GameService.GiveItem(w.AccountName, water, 2);
            int count = GameService.CountItem(w.Character, water);
            string slot;
            EnterDungeon(w, out slot);
            w.Until("button " + Medicine + "it7 \"HP+MP / " + count + "\"");
            w.Do("touch " + slot);
            w.Do("wait 1.2");
            int hurt = w.Character.Hp;
            Assert.True(hurt < w.Character.MaxHp);
            w.Do("click " + Medicine + "it7/b1");
            w.Until("button " + Medicine + "it7 \"HP+MP / " + (count - 1) + "\"");
            Assert.Equal(count - 1, GameService.CountItem(w.Character, water));
            Assert.Equal(w.Character.MaxHp, w.Character.Hp);
            w.Shows(Head + "pb2/center \"" + w.Character.Hp + "/");
            // Full: the next tap (after the bar's two seconds between drinks) drinks nothing.
            w.Do("wait 2.1");
            w.Do("click " + Medicine + "it7/b1");
            w.Do("wait 0.5");
            w.Shows("HP and MP are full.");
            Assert.Equal(count - 1, GameService.CountItem(w.Character, water));
            LeaveDungeon(w, from);
        }
    }

    /// <summary>K5 (nothing opens the auto battle switch PBt_Battle): the quest log's kill goal link (action 0) walks to the
    /// boars and fights on its own, a strike each half second, until the boar dies. The walk itself sends the server no
    /// position, so the player first walks near the boars with the joystick (which does).</summary>
    [Fact]
    public void K5_FightAutomaticallyFromTheQuestLog()
    {
        using (InWorld w = new InWorld("hunter1", "Rook", host: this.w.Host))
        {
            WorldEntity boar = WorldBoar();
            float bx, by, bz;
            GameService.ToClient(boar.X, boar.Y, boar.Z, 1, out bx, out by, out bz);
            for (int i = 0; i < 4; i++)
            {
                Match at = Regex.Match(w.Screen, @"\[entity\] 0 user ""Rook"" at ([-\d.]+),[-\d.]+,([-\d.]+)");
                double dx = bx - double.Parse(at.Groups[1].Value, CultureInfo.InvariantCulture);
                double dz = bz - 2.5 - double.Parse(at.Groups[2].Value, CultureInfo.InvariantCulture);
                double far = Math.Sqrt(dx * dx + dz * dz);
                if (far < 1.5) break;
                double degrees = Math.Atan2(dx, dz) * 180 / Math.PI;
                w.Do("joystick " + degrees.ToString("0", CultureInfo.InvariantCulture) + " " + (far / 6).ToString("0.00", CultureInfo.InvariantCulture));
                w.Do("wait 0.5");
            }
            uint exp = w.Character.Exp;
            if (!w.Screen.Contains("group/t_quest")) w.Do("click " + Head + "ss1");
            w.Until("group/t_quest");
            w.Do("click MainWindow/PCh_Chat/Anchor/Window/group/t_quest");
            w.Until("Hunt wild boars");
            w.Do("wait 0.5");
            Match link = Regex.Match(w.Screen, @"button (PTa_Task/\S+/item\(Clone\))/\$l2/rich_text ""Hunt wild boars""");
            int row = Regex.Matches(w.Screen.Substring(0, link.Index), @"item\(Clone\)/l1 ").Count - 1;
            w.Do("click PTa_Task/Anchor/Window/pack/sv1/ExUIGrid/ExUIDragPanelContents/list_acc/item(Clone)#" + row + "/b2");
            for (int i = 0; i < 30 && w.Character.Exp == exp; i++) w.Do("wait 0.5");
            Assert.Equal(exp + 10, w.Character.Exp);
            Assert.Equal(1, w.Character.QuestProgress[4004]);
        }
    }
}
