using System;
using System.Text.RegularExpressions;
using GameServer;
using Xunit;

/// <summary>Polishing workshop (J18-J30) through the screen of one client in the world: the HUD chat panel's
/// process button opens the workshop; each test closes what it opened.</summary>
public class PolishTests : IClassFixture<InWorld>, IDisposable
{
    const string Group = "MainWindow/PCh_Chat/Anchor/Window/group/";
    const string Hub = "PEP_EquipPolish/Anchor/Window/";
    const string Split = "PES_EquipSplit/Anchor/Window/fj/";
    const string Vit = "PES_EquipStrengthen/Anchor/Window/zl/zl/in/";

    readonly InWorld w;

    public PolishTests(InWorld world) { w = world; }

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

    /// <summary>A roll's button: the price sheet's row asks nothing.</summary>
    void Roll(string button)
    {
        w.Do("click " + button);
        w.Do("wait 0.6");
        Assert.DoesNotContain("[window] PAF_Affirm", w.Screen);
    }

    /// <summary>Vitalize: the price sheet's row asks nothing.</summary>
    void Vitalize()
    {
        w.Do("click " + Vit + "b_zhuling");
        w.Do("wait 1");
        Assert.DoesNotContain("[window] PAF_Affirm", w.Screen);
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
        w.Do("click " + Hub + "process/t_equippolish");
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

    const string Sel = "PSl_Select/Anchor/Window/pack/";
    const string Xl = "PEB_EquipBaptize/Anchor/Window/xl/";

    /// <summary>Picks the row of the choice window that shows the item name and confirms it.</summary>
    void Choose(string name)
    {
        w.Until(Sel + "sv/ExUIGrid/it000/l1");
        Match m = Regex.Match(w.Screen, "label " + Regex.Escape(Sel) + @"sv/ExUIGrid/(it\d+)/l1 """ + Regex.Escape(name) + "\"");
        Assert.True(m.Success, name + " not in the choice window\n" + w.Screen);
        w.Do("click " + Sel + "sv/ExUIGrid/" + m.Groups[1].Value + "/Background");
        w.Do("click " + Sel + "b_sell");
        w.Do("wait 1");
    }

    /// <summary>J19: the choice window confirmed at once on its first show (its rows are made one a frame) shows all the
    /// other equipment when it opens again, the worn sword among it.</summary>
    [Fact]
    public void J19_TheReopenedChoiceWindowShowsEveryItem()
    {
        OpenWorkshop();
        w.Do("click " + Hub + "process/t_equippolish");
        w.Until("[window] PES_EquipStrengthen");
        w.Do("click " + Vit + "it1/b1");
        w.Until("[window] PSl_Select");
        w.Do("click " + Sel + "sv/ExUIGrid/it000/Background");
        w.Do("click " + Sel + "b_sell");
        w.Do("wait 1");
        w.Do("click " + Vit + "it1/b1");
        w.Until("[window] PSl_Select");
        w.Do("wait 1");
        Match count = Regex.Match(w.Screen, "label " + Regex.Escape(Sel) + @"\$l1 ""0/(\d+)""");
        Assert.True(count.Success, w.Screen);
        int n = int.Parse(count.Groups[1].Value);
        Assert.True(n >= 3, w.Screen);
        Assert.Equal(n, Regex.Matches(w.Screen, "label " + Regex.Escape(Sel) + @"sv/ExUIGrid/it\d+/l1 ").Count);
        w.Shows("/l1 \"Wooden Sword\"");
        w.Do("click " + Sel + "b_quxiao");
        w.Do("wait 0.5");
    }

    /// <summary>J21: the worn wooden sword enchanted (class 0 row: 20 silver, 5 ZhenQi, 1 iron ore a roll); the rolled
    /// properties wait beside the item's own until Replace; then a roll with 10 silver left is refused
    /// ("Not enough silver.") and changes nothing.</summary>
    [Fact]
    public void J21_EnchantAndReplace()
    {
        Character c = w.Character;
        uint ore = GameService.ItemRowByName("iron_ore").Id;
        int blade = c.Items.FindIndex(it => it != null && it.Sheet == GameService.ItemRowByName("wooden_sword").Id);
        c.AddProps.Remove(blade);
        long silver = c.Money[0];
        c.Money[0] = 30;
        if (GameService.CountItem(c, ore) < 2) Assert.True(GameService.GiveItem(w.AccountName, ore, 2));
        uint zhenQi = c.ZhenQi;
        int ores = GameService.CountItem(c, ore);
        OpenWorkshop();
        w.Do("click " + Hub + "process/t_xilian");
        w.Until("[window] PEB_EquipBaptize");
        w.Do("click " + Xl + "xl/in/it1/b1");
        Choose("Wooden Sword");
        w.Until("label " + Xl + "l1 \"20\"");
        w.Shows("label " + Xl + "l3/rich_text \"5\"");
        w.Shows("Wooden Sword</S>");
        Roll(Xl + "xl/in/b_xilian");
        w.Until("label " + Xl + "xl/in/shuxing/l21 \"~");
        Assert.DoesNotContain(Xl + "xl/in/shuxing/l11 ", w.Screen);
        Assert.False(c.AddProps.ContainsKey(blade));
        Assert.Equal(10, c.Money[0]);
        Assert.Equal(zhenQi - 5, c.ZhenQi);
        Assert.Equal(ores - 1, GameService.CountItem(c, ore));
        string rolled = Regex.Match(w.Screen, "shuxing/l21 \"~([^(]*) \\(").Groups[1].Value;
        w.Do("click " + Xl + "xl/in/b_tihuan");
        w.Until("label " + Xl + "xl/in/shuxing/l11 \"" + rolled + "\"");
        Assert.Equal(2, c.AddProps[blade].Count);
        Assert.DoesNotContain(Xl + "xl/in/shuxing/l21 \"~", w.Screen);
        // The mistake: 10 silver for a 20 silver roll.
        w.Do("wait 0.6");
        Roll(Xl + "xl/in/b_xilian");
        w.Until("Not enough silver.");
        Assert.Equal(10, c.Money[0]);
        Assert.Equal(zhenQi - 5, c.ZhenQi);
        Assert.Equal(ores - 1, GameService.CountItem(c, ore));
        w.Shows("label " + Xl + "xl/in/shuxing/l11 \"" + rolled + "\"");
        w.Do("click " + Hub + "b1");
        w.Do("wait 0.5");
        Assert.DoesNotContain("[window] PEB_EquipBaptize", w.Screen);
        c.Money[0] = silver;
    }

    /// <summary>J22: the cloth robe evaluated (class 0 row: 15 silver, 5 ZhenQi, 1 spirit herb a roll); the rolled static
    /// properties wait until Replace (a roll before the robe is placed is refused on screen); then a roll without a spirit herb left (the herb stacks emptied) is refused and changes
    /// nothing.</summary>
    [Fact]
    public void J22_EvaluateAndReplace()
    {
        const string Jd = "PEA_EquipAppraisal/Anchor/Window/jd/";
        Character c = w.Character;
        uint herb = GameService.ItemRowByName("spirit_herb").Id;
        int robe = c.Items.FindIndex(it => it != null && it.Sheet == GameService.ItemRowByName("cloth_robe").Id);
        c.StaticProps.Remove(robe);
        if (GameService.CountItem(c, herb) < 1) Assert.True(GameService.GiveItem(w.AccountName, herb, 1));
        long silver = c.Money[0];
        c.Money[0] = Math.Max(silver, 100);
        long money = c.Money[0];
        uint zhenQi = c.ZhenQi;
        int herbs = GameService.CountItem(c, herb);
        OpenWorkshop();
        w.Do("click " + Hub + "process/t_jianding");
        w.Until("[window] PEA_EquipAppraisal");
        // The first mistake: a roll with the work slot empty (no cost yet, so the gate asks "go on anyway?").
        w.Do("wait 0.5");
        w.Do("click " + Jd + "jd/in/b_jianding");
        w.Until("[window] PAF_Affirm");
        w.Do("click PAF_Affirm/Anchor/Window/b2");
        w.Until("Put an item in the work slot first.");
        Assert.Equal(money, c.Money[0]);
        w.Do("click " + Jd + "jd/in/it1/b1");
        Choose("Cloth Robe");
        w.Until("label " + Jd + "l6 \"15\"");
        w.Shows("Cloth Robe</S>");
        Roll(Jd + "jd/in/b_jianding");
        w.Until("label " + Jd + "jd/in/shuxing/l21 \"");
        Assert.False(c.StaticProps.ContainsKey(robe));
        Assert.Equal(money - 15, c.Money[0]);
        Assert.Equal(zhenQi - 5, c.ZhenQi);
        Assert.Equal(herbs - 1, GameService.CountItem(c, herb));
        string rolled = Regex.Match(w.Screen, "shuxing/l21 \"([^\"]*)\"").Groups[1].Value;
        w.Do("click " + Jd + "jd/in/b_tihuan");
        w.Until("label " + Jd + "jd/in/shuxing/l11 \"" + rolled + "\"");
        Assert.Equal(2, c.StaticProps[robe].Count);
        // The mistake: no spirit herb left.
        var kept = new System.Collections.Generic.Dictionary<ItemStack, int>();
        foreach (ItemStack it in c.Items) if (it != null && it.Sheet == herb && it.Quantity > 0) { kept[it] = it.Quantity; it.Quantity = 0; }
        w.Do("wait 0.6");
        Roll(Jd + "jd/in/b_jianding");
        w.Do("wait 1");
        Assert.Equal(money - 15, c.Money[0]);
        Assert.Equal(zhenQi - 5, c.ZhenQi);
        Assert.DoesNotContain(Jd + "jd/in/shuxing/l21 \"", w.Screen.Replace("l21 \"\"", ""));
        w.Shows("label " + Jd + "jd/in/shuxing/l11 \"" + rolled + "\"");
        w.Do("click " + Hub + "b1");
        w.Do("wait 0.5");
        Assert.DoesNotContain("[window] PEA_EquipAppraisal", w.Screen);
        foreach (var kv in kept) kv.Key.Quantity = kv.Value;
        c.Money[0] = silver;
    }

    /// <summary>J23: two pieces of green equipment given to the bag, placed by the window's "Green" button and
    /// disintegrated: they leave the bag for 10 silver each, 30 ZhenQi and 2 iron ore each come in (class 1 rows).</summary>
    [Fact]
    public void J23_DisintegrateTwoGreenItems()
    {
        Character c = w.Character;
        uint sword = GameService.ItemRowByName("bronze_sword").Id, cap = GameService.ItemRowByName("leather_cap").Id;
        uint ore = GameService.ItemRowByName("iron_ore").Id;
        Assert.True(GameService.GiveItem(w.AccountName, sword, 1));
        Assert.True(GameService.GiveItem(w.AccountName, cap, 1));
        w.Do("wait 1");
        if (w.Screen.Contains("button PES_EquipSuggestion/Anchor/Window/b1 ")) w.Do("click PES_EquipSuggestion/Anchor/Window/b1");
        long money = c.Money[0];
        uint zhenQi = c.ZhenQi;
        int ores = GameService.CountItem(c, ore);
        // The green pieces in the bag (the two given and any the bag held before), all placed by "Green" (up to 4).
        int n = GameService.CountItem(c, sword) + GameService.CountItem(c, cap);
        Assert.InRange(n, 2, 4);
        OpenWorkshop();
        w.Do("click " + Hub + "process/t_xiangqian");
        w.Until("[window] PES_EquipSplit");
        w.Do("wait 0.5");
        w.Do("click " + Split + "b_lv");
        w.Until("label " + Split + "zb/equip1/rl1");
        w.Shows("\"Bronze Sword\"");
        w.Shows("\"Leather Cap\"");
        w.Do("click " + Split + "b_fenjie");
        w.Until("Disintegrate these items? They cannot be brought back.");
        w.Do("wait 0.3");
        w.Do("click PAF_Affirm/Anchor/Window/b2");
        w.Do("wait 1");
        Assert.DoesNotContain("label " + Split + "zb/equip0/rl1 \"", w.Screen.Replace("rl1 \"\"", ""));
        Assert.Equal(0, GameService.CountItem(c, sword));
        Assert.Equal(0, GameService.CountItem(c, cap));
        Assert.Equal(money - 10 * n, c.Money[0]);
        Assert.Equal(zhenQi + 30 * n, c.ZhenQi);
        Assert.Equal(ores + 2 * n, GameService.CountItem(c, ore));
        w.Do("click " + Hub + "b1");
        w.Do("wait 0.5");
        Assert.DoesNotContain("[window] PES_EquipSplit", w.Screen);
    }

    /// <summary>J25 (opened by the GM command shwin: nothing on the screen opens it): the robe's vitalize level 2 moves
    /// to the wooden sword, both picked through the choice window "Legacy", for 2 x 15 silver; the robe is back at 0, and a
    /// second transfer from it is refused on screen.</summary>
    [Fact]
    public void J25_TransferTheVitalizeLevel()
    {
        const string Chat = "PC2_Chat/Anchor/Window/", Jc = "PEI_EquipInherit/Anchor/Window/jc/";
        const string Sel = "PSl_Select/Anchor/Window/pack/";
        Character c = w.Character;
        int robe = c.Items.FindIndex(it => it != null && it.Sheet == GameService.ItemRowByName("cloth_robe").Id);
        int blade = c.Items.FindIndex(it => it != null && it.Sheet == GameService.ItemRowByName("wooden_sword").Id);
        int robeBefore, bladeBefore;
        c.VitalizeLevels.TryGetValue(robe, out robeBefore);
        c.VitalizeLevels.TryGetValue(blade, out bladeBefore);
        c.VitalizeLevels[robe] = 2;
        c.VitalizeLevels.Remove(blade);
        long money = c.Money[0];
        w.Do("click MainWindow/PCh_Chat/Anchor/Window/b2");
        w.Until("[window] PC2_Chat");
        w.Do("click " + Chat + "tabs/t7");
        w.Do("type " + Chat + "input/ss1 shwin PEI_EquipInherit on");
        w.Do("click " + Chat + "b1");
        w.Until("[window] PEI_EquipInherit");
        if (w.Screen.Contains("[window] PC2_Chat")) w.Do("click " + Chat + "b2");
        w.Do("click " + Jc + "zb/it0/b1");
        w.Until(Sel + "sv/ExUIGrid/it000/l1 \"Cloth Robe");
        w.Do("click " + Sel + "sv/ExUIGrid/it000/Background");
        w.Do("click " + Sel + "b_sell");
        w.Until("label " + Jc + "zb/equip0/rl1/rich_text \"Cloth Robe +2\"");
        w.Shows("label " + Jc + "rl1/rich_text \"30\"");
        w.Do("click " + Jc + "zb/it1/b1");
        w.Until(Sel + "sv/ExUIGrid/it001/l1 \"Wooden Sword\"");
        w.Do("click " + Sel + "sv/ExUIGrid/it001/Background");
        w.Do("click " + Sel + "b_sell");
        w.Until("label " + Jc + "zb/equip1/rl1/rich_text \"Wooden Sword");
        w.Do("click " + Jc + "b_jicheng");
        w.Do("wait 1");
        if (w.Screen.Contains("[window] PAF_Affirm")) w.Do("click PAF_Affirm/Anchor/Window/b2");
        w.Do("wait 1");
        w.Until("label " + Jc + "zb/equip1/rl1/rich_text \"Wooden Sword +2\"");
        w.Shows("label " + Jc + "zb/equip0/rl1/rich_text \"Cloth Robe\"");
        Assert.False(c.VitalizeLevels.ContainsKey(robe));
        Assert.Equal(2, c.VitalizeLevels[blade]);
        Assert.Equal(money - 30, c.Money[0]);
        // The mistake: the robe, now +0, has no level to pass on.
        w.Do("wait 0.6");
        w.Do("click " + Jc + "b_jicheng");
        w.Do("wait 0.5");
        if (w.Screen.Contains("[window] PAF_Affirm")) w.Do("click PAF_Affirm/Anchor/Window/b2");
        w.Until("The old item has no vitalize level to pass on.");
        Assert.Equal(money - 30, c.Money[0]);
        w.Do("click PEI_EquipInherit/Anchor/Window/lv0/b1");
        w.Do("wait 0.5");
        Assert.DoesNotContain("[window] PEI_EquipInherit", w.Screen);
        // The other tests' state back: levels and the silver.
        c.VitalizeLevels.Remove(robe);
        c.VitalizeLevels.Remove(blade);
        if (robeBefore > 0) c.VitalizeLevels[robe] = robeBefore;
        if (bladeBefore > 0) c.VitalizeLevels[blade] = bladeBefore;
        c.Money[0] += 30;
    }

    /// <summary>J24: two designers bought in the mall; the second one chosen in the designer cell's choice window shows its
    /// chain mail, its materials (2 iron ore, 2 spirit herb) and 60 silver; compose takes them and the designer and puts
    /// a chain mail in the bag. The mistake: the bronze sword designer without enough iron ore is refused.</summary>
    [Fact]
    public void J24_ComposeFromADesigner()
    {
        const string Hc = "PEC_EquipCompose/Anchor/Window/hc/";
        const string Cl = Hc + "lv1/hecheng/cailiao/";
        Character c = w.Character;
        uint ore = GameService.ItemRowByName("iron_ore").Id, herb = GameService.ItemRowByName("spirit_herb").Id;
        uint swordDesign = GameService.ItemRowByName("bronze_sword_design").Id, mailDesign = GameService.ItemRowByName("chain_mail_design").Id;
        uint mail = GameService.ItemRowByName("chain_mail").Id;
        ShopsTests.BuyInMall(w, "Bronze Sword Design", 1);
        ShopsTests.BuyInMall(w, "Chain Mail Design", 1);
        if (GameService.CountItem(c, ore) < 2) Assert.True(GameService.GiveItem(w.AccountName, ore, 2));
        if (GameService.CountItem(c, herb) < 2) Assert.True(GameService.GiveItem(w.AccountName, herb, 2));
        long silver = c.Money[0];
        c.Money[0] = Math.Max(silver, 100);
        long money = c.Money[0];
        int ores = GameService.CountItem(c, ore), herbs = GameService.CountItem(c, herb), mails = GameService.CountItem(c, mail);
        OpenWorkshop();
        w.Do("click " + Hub + "process/t_compose");
        w.Until("[window] PEC_EquipCompose");
        w.Do("click " + Hc + "it0/b1");
        w.Until(Sel + "sv/ExUIGrid/it001/l1");
        Choose("Chain Mail Design");
        w.Until("label " + Cl + "l9 \"Chain Mail");
        w.Shows("label " + Hc + "it0/l3 \"Chain Mail Design\"");
        w.Shows("label " + Cl + "l1 \"Iron Ore\"");
        w.Shows("label " + Cl + "l2 \"" + ores + "/2\"");
        w.Shows("label " + Cl + "l3 \"Spirit Herb\"");
        w.Shows("60<I=1,30,30>");
        w.Do("click " + Hc + "lv2/b_Compose");
        w.Do("wait 1");
        Assert.Equal(mails + 1, GameService.CountItem(c, mail));
        Assert.Equal(0, GameService.CountItem(c, mailDesign));
        Assert.Equal(ores - 2, GameService.CountItem(c, ore));
        Assert.Equal(herbs - 2, GameService.CountItem(c, herb));
        Assert.Equal(money - 60, c.Money[0]);
        // The mistake: the sword designer (now the only one, selected) needs 3 iron ore; one is left.
        var kept = new System.Collections.Generic.Dictionary<ItemStack, int>();
        foreach (ItemStack it in c.Items) if (it != null && it.Sheet == ore && it.Quantity > 0) { kept[it] = it.Quantity; it.Quantity = 0; }
        Assert.True(GameService.GiveItem(w.AccountName, ore, 1));
        w.Until("label " + Hc + "it0/l3 \"Bronze Sword Design\"");
        w.Shows("label " + Cl + "l1 \"Iron Ore\"");
        w.Do("click " + Hc + "lv2/b_Compose");
        w.Do("wait 1");
        Assert.Equal(1, GameService.CountItem(c, swordDesign));
        Assert.Equal(1, GameService.CountItem(c, ore));
        Assert.Equal(money - 60, c.Money[0]);
        foreach (var kv in kept) kv.Key.Quantity += kv.Value;
        c.Money[0] = silver;
    }
}
