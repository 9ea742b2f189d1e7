using System;
using GameServer;
using Xunit;

/// <summary>Gems (J26-J30) through the screen of one client in the world: the HUD chat panel's player button
/// opens the attribute window, whose gem button opens the gem panel; each test closes what it opened.</summary>
public class GemsTests : IClassFixture<InWorld>, IDisposable
{
    const string Group = "MainWindow/PCh_Chat/Anchor/Window/group/";
    const string Panel = "PGe_GemSelf/Anchor/Window/";

    readonly InWorld w;

    public GemsTests(InWorld world) { w = world; }

    public void Dispose()
    {
        if (w.Screen.Contains("[window] PAF_Affirm")) w.Player.Do("click PAF_Affirm/Anchor/Window/b1");
        if (w.Screen.Contains("[window] PSl_Select")) w.Player.Do("click PSl_Select/Anchor/Window/pack/b_quxiao");
        if (w.Screen.Contains("[window] PTi_Tips")) w.Player.Do("click PTi_Tips/Anchor/Window/Object/lv1/b1");
        if (w.Screen.Contains("[window] PGe_GemSelf")) w.Player.Do("click " + Panel + "lv0/b1");
        if (w.Screen.Contains("[window] PAT_attribute")) w.Player.Do("click PAT_attribute/Anchor/Window/lv0/bquit");
        w.Player.Do("wait 0.3");
    }

    Character Me { get { return w.Character; } }

    static uint Id(string name) { return GameService.ItemRowByName(name).Id; }

    int BagCount(string name) { return GameService.CountItem(Me, Id(name)); }

    /// <summary>Slot index (0-3) of a gear place (Common.TGemSlotType) on the panel.</summary>
    static string Slot(int place, int index) { return Panel + "sv/ExUIGrid/it_" + place + "/TweenObj/it" + (index + 2) + "/"; }

    void OpenGems()
    {
        // The tests share one character: each starts with 100 silver on the server (set there, as GiveItem fills the bag).
        if (Me.Money[0] < 100) Me.Money[0] = 100;
        if (!w.Screen.Contains(Group + "t_player")) w.Do("click MainWindow/PPH_PlayerHead/Anchor/Window/ss1");
        w.Until(Group + "t_player");
        w.Do("click " + Group + "t_player");
        w.Until("[window] PAT_attribute");
        w.Do("click PAT_attribute/Anchor/Window/b1");
        w.Until("[window] PGe_GemSelf");
        w.Do("wait 1");
    }

    /// <summary>The gem rows of a choice window (PSl_Select) are sorted by the bag: the row showing name.</summary>
    string Row(string name)
    {
        const string Grid = "PSl_Select/Anchor/Window/pack/sv/ExUIGrid/";
        w.Until("/l1 \"" + name + "\"");
        foreach (string line in w.Screen.Split('\n'))
        {
            int at = line.IndexOf(Grid);
            if (at >= 0 && line.EndsWith("/l1 \"" + name + "\"")) return line.Substring(at, line.LastIndexOf("/l1 \"") - at) + "/";
        }
        throw new Exception(name + " not in the choice window");
    }

    void Choose(string name)
    {
        w.Until("[window] PSl_Select");
        w.Do("click " + Row(name) + "Background");
        w.Do("click PSl_Select/Anchor/Window/pack/b_sell");
    }

    void Confirm(string warning)
    {
        w.Until("[window] PAF_Affirm");
        w.Until(warning);
        w.Do("wait 0.5");
        w.Do("click PAF_Affirm/Anchor/Window/b2");
        w.Do("wait 1");
    }

    /// <summary>Opens slot index of a gear place through the screen unless it is open.</summary>
    void EnsureOpen(int place, int index)
    {
        for (int i = 0; i <= index; i++)
        {
            if (Me.GemSlots != null && Me.GemSlots[place * 4 + i].Enable) continue;
            if (BagCount("iron_ore") < 6) GameService.GiveItem(w.AccountName, Id("iron_ore"), 6);
            w.Do("click " + Slot(place, i) + "b1");
            if (i > 0) Confirm("Open this gem slot with");
            w.Until("label " + Slot(place, i) + "ss5/Label \"Open\"");
        }
    }

    /// <summary>J26: the attribute window's gem button opens the gem panel: the twelve gear places with four locked
    /// slots each and the gem totals at 0.</summary>
    [Fact]
    public void J26_GemPanelFromTheAttributeWindow()
    {
        OpenGems();
        w.Shows("label " + Panel + "sv/ExUIGrid/it_0/TweenObj/it1/l1 \"Weapon\"");
        w.Shows("label " + Panel + "sv/ExUIGrid/it_11/TweenObj/it1/l1 \"Boots\"");
        w.Shows("label " + Slot(11, 3) + "ss4/Label \"Locked\"");
        w.Shows("label " + Panel + "lv1/shuxing/$l10 \"HP\"");
        w.Do("click " + Panel + "lv0/b1");
        w.Do("wait 0.5");
        Assert.DoesNotContain("[window] PGe_GemSelf", w.Screen);
    }

    /// <summary>J27: the helmet's first slot opens for 10 silver (no material: no question), the second, after the
    /// question "2 x Iron Ore", for 20 silver and two ore.</summary>
    [Fact]
    public void J27_UnlockTwoSlots()
    {
        if (BagCount("iron_ore") < 2) GameService.GiveItem(w.AccountName, Id("iron_ore"), 2);
        OpenGems();
        Assert.False(Me.GemSlots != null && Me.GemSlots[3 * 4].Enable);
        long money = Me.Money[0];
        int ore = BagCount("iron_ore");
        w.Do("click " + Slot(3, 0) + "b1");
        w.Until("label " + Slot(3, 0) + "ss5/Label \"Open\"");
        Assert.True(Me.GemSlots[3 * 4].Enable);
        Assert.Equal(money - 10, Me.Money[0]);
        w.Do("click " + Slot(3, 1) + "b1");
        Confirm("Open this gem slot with 2 x");
        w.Until("label " + Slot(3, 1) + "ss5/Label \"Open\"");
        Assert.True(Me.GemSlots[3 * 4 + 1].Enable);
        Assert.Equal(money - 30, Me.Money[0]);
        Assert.Equal(ore - 2, BagCount("iron_ore"));
    }

    /// <summary>J28: a Jade Lv1 bought in the mall and chosen for the helmet's open slot goes in for 5 silver; the panel shows its level and
    /// the HP total 50.</summary>
    [Fact]
    public void J28_InlayAGem()
    {
        ShopsTests.BuyInMall(w, "Jade Lv1", 1);
        OpenGems();
        EnsureOpen(1, 0);
        Assert.Equal(0u, Me.GemSlots[1 * 4].Sheet);
        long money = Me.Money[0];
        int jade = BagCount("jade_1");
        w.Do("click " + Slot(1, 0) + "b1");
        Choose("Jade Lv1");
        Confirm("Inlay");
        w.Until("label " + Slot(1, 0) + "lqh \"Lv.1\"");
        w.Until("label " + Panel + "lv1/shuxing/l10 \"50\"");
        Assert.Equal(Id("jade_1"), Me.GemSlots[1 * 4].Sheet);
        Assert.Equal(jade - 1, BagCount("jade_1"));
        Assert.Equal(money - 5, Me.Money[0]);
    }

    /// <summary>J29: the filled slot's tooltip button "Remove" and its question take the gem back to the bag for 2 silver.</summary>
    [Fact]
    public void J29_RemoveAGem()
    {
        ShopsTests.BuyInMall(w, "Jade Lv1", 1);
        OpenGems();
        EnsureOpen(6, 0);
        if (Me.GemSlots[6 * 4].Sheet == 0)
        {
            w.Do("click " + Slot(6, 0) + "b1");
            Choose("Jade Lv1");
            Confirm("Inlay");
            w.Until("label " + Slot(6, 0) + "lqh \"Lv.1\"");
        }
        long money = Me.Money[0];
        int jade = BagCount("jade_1");
        w.Do("click " + Slot(6, 0) + "b1");
        w.Until("[window] PTi_Tips");
        w.Do("click Remove");
        Confirm("Remove");
        w.Until("label " + Slot(6, 0) + "ss5/Label \"Open\"");
        Assert.Equal(0u, Me.GemSlots[6 * 4].Sheet);
        Assert.Equal(jade + 1, BagCount("jade_1"));
        Assert.Equal(money - 2, Me.Money[0]);
    }

    /// <summary>J30: three Ruby Lv1 (bought in the mall) chosen in the compose cell ("3/3") make one Ruby Lv2 for 20 silver and 1 LingQi,
    /// asking nothing (the price sheet's compose row).</summary>
    [Fact]
    public void J30_ComposeGems()
    {
        int have = BagCount("ruby_1");
        if (have < 3) ShopsTests.BuyInMall(w, "Ruby Lv1", 3 - have);
        OpenGems();
        long money = Me.Money[0];
        int rubies = BagCount("ruby_1"), higher = BagCount("ruby_2");
        w.Do("click " + Panel + "lv1/shuxing/it1/b1");
        Choose("Ruby Lv1");
        w.Until("label " + Panel + "lv1/shuxing/it1/l1 \"" + rubies + "/3\"");
        w.Do("click " + Panel + "lv1/b1");
        w.Do("wait 0.5");
        Assert.DoesNotContain("[window] PAF_Affirm", w.Screen);
        w.Until("label " + Panel + "lv1/shuxing/it1/l1 \"" + (rubies - 3) + "/3\"");
        Assert.Equal(rubies - 3, BagCount("ruby_1"));
        Assert.Equal(higher + 1, BagCount("ruby_2"));
        Assert.Equal(money - 20, Me.Money[0]);
    }

    /// <summary>The refusals: a slot after a locked one (the client's GEM_FRONTLOCK), a ruby for the helmet (the
    /// server's GEM_TYPE_WRONG) and too little silver to open a slot (MONEY_NOT_ENOUGH).</summary>
    [Fact]
    public void Refusals_FrontLockWrongKindAndTooLittleMoney()
    {
        if (BagCount("ruby_1") < 1) ShopsTests.BuyInMall(w, "Ruby Lv1", 1);
        OpenGems();
        w.Do("click " + Slot(10, 2) + "b1");
        w.Until("Open the slots before this one first.");
        EnsureOpen(1, 1);
        int place = Me.GemSlots[1 * 4].Sheet == 0 ? 0 : 1;
        if (Me.GemSlots[1 * 4 + place].Sheet == 0)
        {
            int rubies = BagCount("ruby_1");
            w.Do("click " + Slot(1, place) + "b1");
            Choose("Ruby Lv1");
            Confirm("Inlay");
            w.Until("This gear takes no gem of that kind.");
            Assert.Equal(0u, Me.GemSlots[1 * 4 + place].Sheet);
            Assert.Equal(rubies, BagCount("ruby_1"));
        }
        long money = Me.Money[0];
        Me.Money[0] = 5;
        try
        {
            w.Do("click " + Slot(9, 0) + "b1");
            w.Until("Not enough silver.");
            Assert.False(Me.GemSlots[9 * 4].Enable);
            Assert.Equal(5, Me.Money[0]);
        }
        finally { Me.Money[0] = money; }
    }
}
