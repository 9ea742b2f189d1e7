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
}
