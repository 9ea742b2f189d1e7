using System;
using System.Linq;
using GameServer;
using Xunit;

/// <summary>Combat and skills (issue 10: K1-K6, S1-S4) through the screen of one client in the world.</summary>
public sealed class CombatTests : IClassFixture<InWorld>
{
    const string Head = "MainWindow/PPH_PlayerHead/Anchor/Window/";
    const string Skills = "PSi_Skill/Anchor/Window/";

    readonly InWorld w;

    public CombatTests(InWorld world) { w = world; }

    void OpenSkills()
    {
        w.Do("click " + Head + "ss1");
        w.Do("wait 0.5");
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

    /// <summary>S2: Thunder Wave put on the second bar slot of the skill list is written to the shortcut branch when
    /// the list closes; the basic attack cannot be placed.</summary>
    [Fact]
    public void S2_ArrangeSkillBar()
    {
        OpenSkills();
        w.Do("click Thunder Wave");
        w.Do("click " + Skills + "lv1/zd/it6/b1");
        w.Do("click Sword Strike");
        w.Do("click " + Skills + "lv1/zd/it7/b1");
        CloseSkills();
        w.Do("wait 0.5");
        Character c = w.Character;
        Assert.Equal(PhraseOf(3003), c.ShortcutSheets[3]);
        Assert.Equal(Array.IndexOf(c.Phrases, PhraseOf(3003)), c.ShortcutParams[3]);
        Assert.Equal(0u, c.ShortcutSheets[4]);
        Assert.Equal(PhraseOf(3002), c.ShortcutSheets[2]);
    }

    [Fact]
    public void Probe()
    {
        Character c = w.Character;
        float x, y, z;
        GameService.ToClient(c.X, c.Y, c.Z, c.MapId, out x, out y, out z);
        int sx, sy, sz;
        GameService.ToServer(x + 2f, 0f, z, c.MapId, out sx, out sy, out sz);
        WorldEntity boar = GameService.Spawn(c.MapId, 2003, sx, sy, sz, null, WorldEntityKind.Monster);
        w.Do("wait 1");
        string s0 = w.Screen;
        System.IO.StringWriter sw = new System.IO.StringWriter(); var old = Console.Out; Console.SetOut(sw);
        string slot = System.Text.RegularExpressions.Regex.Match(s0, @"\[entity\] (\d+) monster ""Wild Boar"" at 12").Groups[1].Value;
        w.Do("touch " + slot);
        w.Do("wait 1");
        string s1 = w.Screen;
        w.Do("touch " + slot);
        w.Do("wait 2");
        Console.SetOut(old);
        System.IO.File.WriteAllText("/tmp/combat_probe.txt", sw + "player " + x + "," + z + " hp " + c.Hp + " monster " + GameService.MonsterOf(boar).Hp + "\n" + s0 + "\n----\n" + s1 + "\n----\n" + w.Player.Report());
        GameService.Despawn(boar);
    }
}
