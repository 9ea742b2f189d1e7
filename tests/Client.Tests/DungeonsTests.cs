using System;
using System.IO;
using GameServer;
using Xunit;

public sealed class DungeonsTests : IClassFixture<InWorld>
{
    readonly InWorld w;
    public DungeonsTests(InWorld w) { this.w = w; }

    void Dump(string name) { w.Player.Do("tree PDS_DungeonSelect/Anchor/Window/sv"); File.WriteAllText("/tmp/dun/" + name + ".txt", w.Player.Report()); }

    [Fact]
    public void Explore()
    {
        try
        {
            w.Do("click MainWindow/PMe_menu/Anchor/Window/it4/b1");
            w.Do("wait 2");
            Dump("1map");
            w.Do("click Boar Hollow[Lv.1]");
            w.Do("wait 1");
            Dump("2detail");
            w.Do("click PDI_DungeonInformation/Anchor/Window/lv1/b_enter");
            w.Do("wait 4");
            Dump("3inside");
        }
        finally { Dump("z"); }
    }
}
