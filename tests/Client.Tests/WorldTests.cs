using System;
using System.Globalization;
using System.Text.RegularExpressions;
using GameServer;
using Xunit;

/// <summary>World and movement jobs (W2-W10, M1-M3) on one client in the world; W10 with a second client on the same
/// server.</summary>
public sealed class WorldTests : IClassFixture<InWorld>
{
    readonly InWorld w;

    public WorldTests(InWorld world)
    {
        w = world;
    }

    /// <summary>The position `show` gives for the entity line that matches pattern (slot and kind), as x, z.</summary>
    static float[] EntityAt(string screen, string pattern)
    {
        Match m = Regex.Match(screen, @"\[entity\] " + pattern + @" ""[^""]*"" at (-?[\d.]+),(-?[\d.]+),(-?[\d.]+)");
        Assert.True(m.Success, "no entity " + pattern + " on screen\n" + screen);
        return new float[] { float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), float.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture) };
    }

    [Fact]
    public void M1_JoystickMovesThePlayerAndTheServerKeepsThePosition()
    {
        float[] before = EntityAt(w.Screen, "0 user");
        int serverX = w.Character.X;
        w.Do("joystick right 1.5");
        w.Do("wait 1");
        float[] after = EntityAt(w.Screen, "0 user");
        Assert.True(after[0] > before[0] + 3f, "the player did not move right: " + before[0] + " -> " + after[0]);
        Assert.Equal(before[1], after[1], 1);
        float x, y, z;
        GameService.ToClient(w.Character.X, w.Character.Y, w.Character.Z, w.Character.MapId, out x, out y, out z);
        Assert.True(w.Character.X > serverX, "the server kept no new position");
        Assert.Equal(after[0], x, 0);
    }

    [Fact]
    public void W10_TwoClientsOnOneServerSeeEachOtherMove()
    {
        using (InWorld other = new InWorld("player2", "Bram", host: w.Host))
        {
            w.Do("wait 0.5");
            w.Until("player \"", 5f);
            other.Until("player \"", 5f);
            float[] seen = EntityAt(w.Screen, @"\d+ player");
            float[] own = EntityAt(other.Screen, "0 user");
            Assert.Equal(own[0], seen[0], 0);
            other.Do("joystick up 1.5");
            other.Do("wait 1");
            float[] moved = EntityAt(other.Screen, "0 user");
            w.Do("wait 2");
            float[] seenMoved = EntityAt(w.Screen, @"\d+ player");
            float x, y, z;
            GameService.ToClient(other.Character.X, other.Character.Y, other.Character.Z, other.Character.MapId, out x, out y, out z);
            Assert.True(Math.Abs(moved[1] - own[1]) > 3f, "the second player did not move");
            Assert.True(Math.Abs(z - moved[1]) < 1f, "the server kept " + z + ", the second client is at " + moved[1]);
            Assert.True(Math.Abs(seenMoved[1] - moved[1]) < 1f, "the first client sees the second player at " + seenMoved[1] + ", not " + moved[1]);
        }
        // The other client left: its character is gone from the first client's screen.
        w.Do("wait 0.5");
        Assert.DoesNotContain(" player \"", w.Screen);
    }
}
