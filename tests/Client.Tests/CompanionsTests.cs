using System;
using System.Linq;
using FenteDex;
using GameServer;
using Xunit;
using Xunit.Abstractions;

/// <summary>Pets, the pet house, mounts and beast orders (S.G1-S.G9, N6) through the HUD of a client in the world.</summary>
public class CompanionsTests : IClassFixture<InWorld>
{
    readonly InWorld w;
    readonly ITestOutputHelper o;

    public CompanionsTests(InWorld world, ITestOutputHelper output) { w = world; o = output; }

    const string Pet = "PMW_MagicWeapon/Anchor/Window/";

    [Fact]
    public void Explore()
    {
        w.Do("click MainWindow/PMe_menu/Anchor/Window/t_magic");
        w.Until("[window] PMW_MagicWeapon");
        w.Do("wait 1");
        o.WriteLine(w.Screen);
        w.Do("click " + Pet + "xs/b2");
        w.Do("wait 1");
        o.WriteLine(w.Screen);
    }
}
