using System;
using System.IO;
using GameServer;
using Xunit;

/// <summary>Bag, items and character (issue 12: J1-J17) through the screen of one client in the world.</summary>
public class ItemsTests : IClassFixture<InWorld>
{
    readonly InWorld w;

    public ItemsTests(InWorld world) { w = world; }

    [Fact]
    public void Explore()
    {
        File.WriteAllText("/tmp/items/screen0.txt", w.Screen); w.Player.Do("wait 1"); w.Player.Do("click MainWindow/PPH_PlayerHead/Anchor/Window/ss1"); w.Player.Do("wait 1"); w.Player.Do("click MainWindow/PCh_Chat/Anchor/Window/group/t_things"); w.Player.Do("wait 1"); w.Player.Do("wait 2"); File.WriteAllText("/tmp/items/screen1.txt", w.Screen); w.Player.Do("click PEQ_Equip/Anchor/Window/lv1/pack/sv/ExUIGrid/it1/b1"); w.Player.Do("wait 1"); File.WriteAllText("/tmp/items/screen2.txt", w.Screen);
        w.Player.Do("tree MainWindow");
        File.WriteAllText("/tmp/items/report0.txt", w.Player.Report());
    }
}
