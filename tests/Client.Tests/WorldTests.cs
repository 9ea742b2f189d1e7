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
            // The NPCs and the monster of the map, placed from their rows, are on both screens.
            foreach (string npc in new string[] { "npc \"Elder Moss\"", "npc \"Ferryman Tull\"", "monster \"Wild Boar\"" })
            {
                Assert.Contains(npc, w.Screen);
                Assert.Contains(npc, other.Screen);
            }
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

    [Fact]
    public void W6_UnstickFromTheHelpPanelTakesThePlayerToTheResetPlaceButNotInCombat()
    {
        w.Do("joystick up 1");
        w.Do("click Help");
        w.Until("PH2_HelpPanel/Anchor/Window/b_help/b1 \"Unstick\"");
        w.Do("click PH2_HelpPanel/Anchor/Window/b_help/b1");
        w.Until("[window] PAF_Affirm");
        w.Do("wait 0.5");
        w.Do("click OK");
        w.Until("[entity] 0 user \"\" at 12.0,");
        float[] at = EntityAt(w.Screen, "0 user");
        Assert.Equal(12f, at[1], 0);
        float x, y, z;
        GameService.ToClient(w.Character.X, w.Character.Y, w.Character.Z, w.Character.MapId, out x, out y, out z);
        Assert.Equal(12f, x, 0);
        Assert.Equal(12f, z, 0);
        if (w.Screen.Contains("[window] PH2_HelpPanel")) w.Do("click PH2_HelpPanel/Anchor/Window/lv0/bquit");

        // In combat the client refuses: nothing goes to the server, the player stays.
        Assert.True(GameService.SetMode(w.AccountName, 3));
        w.Do("joystick left 1");
        w.Do("wait 0.5");
        float[] moved = EntityAt(w.Screen, "0 user");
        w.Do("click Help");
        w.Until("PH2_HelpPanel/Anchor/Window/b_help/b1 \"Unstick\"");
        w.Do("click PH2_HelpPanel/Anchor/Window/b_help/b1");
        w.Until("[window] PAF_Affirm");
        w.Do("wait 0.5");
        w.Do("click OK");
        // The refusal is the message GMRESPAWM_COMBAT_DENY on the system message board (PBB_BulletinBoard, whose view
        // the shops branch adds); the player stays where it was, and so does the server's character.
        w.Do("wait 1");
        float[] still = EntityAt(w.Screen, "0 user");
        Assert.Equal(moved[0], still[0], 1);
        GameService.ToClient(w.Character.X, w.Character.Y, w.Character.Z, w.Character.MapId, out x, out y, out z);
        Assert.Equal(moved[0], x, 0);
        if (w.Screen.Contains("[window] PH2_HelpPanel")) w.Do("click PH2_HelpPanel/Anchor/Window/lv0/bquit");
        Assert.True(GameService.SetMode(w.AccountName, 1));
        w.Do("wait 0.5");
    }

    [Fact]
    public void W8_TapAnItemOnTheGroundWalksThereAndPicksItIntoTheBag()
    {
        int before = GameService.CountItem(w.Character, 5103);
        w.Until("item \"Spring Water\"");
        w.Do("touch \"Spring Water\"");
        w.Until("[entity] 0 user \"\" at 13.0,0.1,9.0", 10f);
        w.Do("wait 1");
        Assert.DoesNotContain("\"Spring Water\"", w.Screen);
        Assert.Equal(before + 1, GameService.CountItem(w.Character, 5103));
        Assert.Null(GameService.EntitiesOn(1).Find(e => e.ItemSheet == 5103 && e.Kind == WorldEntityKind.Item));
    }

    [Fact]
    public void M2_ATapOnBareGroundDoesNotMoveThePlayer()
    {
        float[] before = EntityAt(w.Screen, "0 user");
        w.Do("touch 5 700");
        w.Do("wait 1");
        float[] after = EntityAt(w.Screen, "0 user");
        Assert.Equal(before[0], after[0], 1);
        Assert.Equal(before[1], after[1], 1);
    }

    [Fact]
    public void W3_TheMinimapShowsTheMapNameAndFollowsThePlayer()
    {
        w.Shows("PRa_Radar/Anchor_Bottom/Window/o/l1 \"Start Village\"");
        w.Do("joystick down 1");
        w.Do("wait 1.5");
        float[] at = EntityAt(w.Screen, "0 user");
        w.Shows("PRa_Radar/Anchor_Bottom/Window/o/l2 \"" + (int)at[0] + ", " + (int)at[1] + "\"");
    }
}
