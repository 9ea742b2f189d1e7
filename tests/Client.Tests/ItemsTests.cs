using System;
using System.Text.RegularExpressions;
using GameServer;
using Xunit;

/// <summary>Bag, items and character (issue 12, J1-J17) through the screen of one client in the world. Each test opens
/// what it needs from the HUD (player head, then the chat panel's buttons) and closes it again.</summary>
public class ItemsTests : IClassFixture<InWorld>
{
    const string Group = "MainWindow/PCh_Chat/Anchor/Window/group/";
    const string Bag = "PEQ_Equip/Anchor/Window/lv1/";
    const string Tips = "PTi_Tips/Anchor/Window/";

    readonly InWorld w;

    public ItemsTests(InWorld world) { w = world; }

    // ---- helpers ----

    Character Me { get { return w.Character; } }

    static uint Id(string name) { return GameService.ItemRowByName(name).Id; }

    int BagCount(string name) { return GameService.CountItem(Me, Id(name)); }

    void OpenFromHud(string button, string window)
    {
        if (!w.Screen.Contains(Group + button)) w.Do("click MainWindow/PPH_PlayerHead/Anchor/Window/ss1");
        w.Until(Group + button);
        w.Do("click " + Group + button);
        w.Until("[window] " + window);
        w.Do("wait 0.5");
    }

    void OpenBag() { OpenFromHud("t_things", "PEQ_Equip"); }

    void CloseBag()
    {
        w.Do("click PEQ_Equip/Anchor/Window/lv0/bquit");
        w.Do("wait 0.3");
        Assert.DoesNotContain("[window] PEQ_Equip", w.Screen);
    }

    /// <summary>The path of the bag cell that shows an item name.</summary>
    string Cell(string uiName)
    {
        Match m = Regex.Match(w.Screen, @"label (PEQ_Equip/\S+/ExUIGrid/it\d+)/l1 """ + Regex.Escape(uiName) + @"(?: \(bound\))?""");
        Assert.True(m.Success, uiName + " not in the bag\n" + w.Screen);
        return m.Groups[1].Value;
    }

    void ShowTip(string uiName)
    {
        w.Do("click " + Cell(uiName) + "/b1");
        w.Until("[window] PTi_Tips");
    }

    void CloseTip()
    {
        if (w.Screen.Contains("[window] PTi_Tips"))
        {
            string layout = w.Screen.Contains(Tips + "Equip/lv1/b1") ? "Equip" : "Object";
            w.Do("click " + Tips + layout + "/lv1/b1");
            w.Do("wait 0.3");
        }
        Assert.DoesNotContain("[window] PTi_Tips", w.Screen);
    }

    [Fact]
    public void Explore()
    {
        OpenBag();
        System.IO.File.WriteAllText("/tmp/items/e1.txt", w.Screen);
        ShowTip("Small Heal Potion");
        w.Do("click " + Tips + "Object/lv1/b2");
        w.Do("wait 1");
        System.IO.File.WriteAllText("/tmp/items/e2.txt", w.Screen);
        CloseTip();
        ShowTip("Iron Ore");
        w.Do("click " + Tips + "Object/lv1/b2");
        w.Do("wait 1");
        System.IO.File.WriteAllText("/tmp/items/e3.txt", w.Screen);
        w.Do("click PIN_InputNum/Anchor/Window/lv1/b2");
        CloseTip();
        ShowTip("Chain Mail");
        w.Player.Do("tree PTi_Tips");
        System.IO.File.WriteAllText("/tmp/items/e4.txt", w.Screen + w.Player.Report());
        w.Do("click " + Tips + "Equip/lv1/b2");
        w.Do("wait 1");
        System.IO.File.WriteAllText("/tmp/items/e5.txt", w.Screen);
        CloseTip();
        CloseBag();
        System.IO.File.WriteAllText("/tmp/items/report.txt", w.Player.Report());
    }
}
