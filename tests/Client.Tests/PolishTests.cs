using System;
using System.Text.RegularExpressions;
using GameServer;
using Xunit;
using Xunit.Abstractions;

/// <summary>Polishing workshop (issue 13, J18-J30) through the screen of one client in the world: the HUD chat panel's
/// process button opens the workshop; each test closes what it opened.</summary>
public class PolishTests : IClassFixture<InWorld>, IDisposable
{
    const string Group = "MainWindow/PCh_Chat/Anchor/Window/group/";
    const string Hub = "PEP_EquipPolish/Anchor/Window/";
    const string Vit = "PES_EquipStrengthen/Anchor/Window/zl/zl/in/";

    readonly InWorld w;
    readonly ITestOutputHelper o;

    public PolishTests(InWorld world, ITestOutputHelper output) { w = world; o = output; }

    public void Dispose()
    {
        if (w.Screen.Contains("button " + Hub + "b1 ")) w.Player.Do("click " + Hub + "b1");
        w.Player.Do("wait 0.3");
    }

    void OpenWorkshop()
    {
        if (!w.Screen.Contains(Group + "t_process")) w.Do("click MainWindow/PPH_PlayerHead/Anchor/Window/ss1");
        w.Until(Group + "t_process");
        w.Do("click " + Group + "t_process");
        w.Until("[window] PEP_EquipPolish");
        w.Do("wait 0.5");
    }

    /// <summary>Vitalize with the consumption gate's own confirmation (no price row: "go on anyway?").</summary>
    void Vitalize()
    {
        w.Do("click " + Vit + "b_zhuling");
        w.Until("[window] PAF_Affirm");
        w.Do("wait 0.5");
        w.Do("click PAF_Affirm/Anchor/Window/b2");
        w.Do("wait 1");
    }

    /// <summary>J18 (workshop from the HUD on its vitalize page), J19 (an item into the work slot through the choice
    /// window), J20 (vitalize: level 1 for 50 silver and 10 ZhenQi; the next level's 80 silver is more than is left).</summary>
    [Fact]
    public void J18_J19_J20_VitalizeUntilTheMoneyRunsOut()
    {
        Character c = w.Character;
        long money = c.Money[0];
        uint zhenQi = c.ZhenQi;
        OpenWorkshop();
        w.Shows("button " + Hub + "process/t_equippolish \"Vitalize\"");
        w.Until("[window] PES_EquipStrengthen");
        w.Do("click " + Vit + "it1/b1");
        w.Until("[window] PSl_Select");
        w.Shows("label PSl_Select/Anchor/Window/pack/sv/ExUIGrid/it000/l1 \"Cloth Robe\"");
        w.Do("click PSl_Select/Anchor/Window/pack/sv/ExUIGrid/it000/Background");
        w.Do("click PSl_Select/Anchor/Window/pack/b_sell");
        w.Until("label " + Vit + "rl6/rich_text \"50\"");
        w.Shows("label " + Vit + "l3/rich_text \"10\"");
        w.Shows("label " + Vit + "l7 \"100%\"");
        Vitalize();
        w.Until("label " + Vit + "rl6/rich_text \"80\"");
        w.Shows("label " + Vit + "l3/rich_text \"20\"");
        int robe = c.Equip.Find(s => s < Character.BagSlots && c.Items[s].Sheet == GameService.ItemRowByName("cloth_robe").Id);
        Assert.Equal(1, c.VitalizeLevels[robe]);
        Assert.Equal(money - 50, c.Money[0]);
        Assert.Equal(zhenQi - 10, c.ZhenQi);
        // The mistake: 80 silver for level 2, 50 left.
        Vitalize();
        w.Until("Not enough silver.");
        Assert.Equal(1, c.VitalizeLevels[robe]);
        Assert.Equal(money - 50, c.Money[0]);
        w.Do("click " + Hub + "b1");
        w.Do("wait 0.5");
        Assert.DoesNotContain("[window] PEP_EquipPolish", w.Screen);
        Assert.DoesNotContain("[window] PES_EquipStrengthen", w.Screen);
    }
}
