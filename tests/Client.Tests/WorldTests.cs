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
            // The other player's name over its head (PHN_HeadName / PHD_HeadInfo), from the name's string id.
            w.Until("player \"Bram\"", 5f);
            w.Until("/r1 \"Bram\"", 5f);
            Assert.Matches(@"label PHD_HeadInfo/Anchor/Window/HeadBar_\d+/r1 ""Bram""", w.Screen);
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
        w.Until("[entity] 0 user \"" + w.Character.Name + "\" at 12.0,");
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
        w.Until("[entity] 0 user \"" + w.Character.Name + "\" at 13.0,0.0,9.0", 10f);
        w.Do("wait 1");
        Assert.DoesNotContain("item \"Spring Water\"", w.Screen);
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

    /// <summary>W2, W7: nothing opens the world map but the GM command shwin. Its map (400 x 400 at the screen's middle
    /// for the village's 64 x 64 m) names the NPCs the server lists (TP:RESETNAME); a tap walks to the place under the
    /// finger, a double tap flies there (TP:FLY_PLAYER -> TP:DEST), but not onto ground lower than 5 m ("So low"); W4: a
    /// click on an NPC's name walks to the NPC and talks to him.</summary>
    [Fact]
    public void W2_W7_TheWorldMapWalksToATappedPlaceAndFliesOntoHighGroundOnly()
    {
        const string Chat = "PC2_Chat/Anchor/Window/";
        const string Map = "PSM_SceneMap/";
        w.Do("click MainWindow/PCh_Chat/Anchor/Window/b2");
        w.Until("[window] PC2_Chat");
        w.Do("click " + Chat + "tabs/t7");
        w.Do("type " + Chat + "input/ss1 shwin PSM_SceneMap on");
        w.Do("click " + Chat + "b1");
        w.Until("[window] PSM_SceneMap");
        if (w.Screen.Contains("[window] PC2_Chat")) w.Do("click " + Chat + "b2");
        w.Until("Elder Moss</S>");
        w.Shows("Ferryman Tull</S>");

        // W2: a tap at (540, 400) is 100 px right of the map's left edge and 160 px below its top: z 16, x 25.6.
        w.Do("click " + Map + "Scene_map at 540 400");
        w.Until(Map + "l2 \"Position : 16 , 25\"", 10f);
        w.Shows(Map + "l1 \"Cursor : 16 , 25\"");
        w.Do("wait 1");
        float x, y, z;
        GameService.ToClient(w.Character.X, w.Character.Y, w.Character.Z, w.Character.MapId, out x, out y, out z);
        Assert.Equal(25.6f, x, 0);
        Assert.Equal(16f, z, 0);

        // W7 refused: a double tap on the village's flat ground (height 0) flies nowhere and walks nowhere.
        float[] before = EntityAt(w.Screen, "0 user");
        w.Do("dblclick " + Map + "Scene_map at 600 480");
        w.Do("wait 1");
        float[] after = EntityAt(w.Screen, "0 user");
        Assert.Equal(before[0], after[0], 1);
        Assert.Equal(before[1], after[1], 1);

        // W7: a double tap on the hill (x, z 52, 6 m high) flies there; the server keeps the place.
        w.Do("dblclick " + Map + "Scene_map at 765 235");
        w.Until(Map + "l2 \"Position : 52 , 52\"", 5f);
        w.Shows("[entity] 0 user \"" + w.Character.Name + "\" at 52.0,6.1,52.0");
        GameService.ToClient(w.Character.X, w.Character.Y, w.Character.Z, w.Character.MapId, out x, out y, out z);
        Assert.Equal(52f, x, 0);
        Assert.Equal(52f, z, 0);
        Assert.True(y > 5f, "the server keeps the height " + y);

        // Back to the middle of the village.
        w.Do("click " + Map + "Scene_map at 540 400");
        w.Until(Map + "l2 \"Position : 16 , 25\"", 15f);

        // W4: Elder Moss's name on the map (its link <E=28,map,x,y,alias>, the third child) walks to him and talks.
        w.Do("click " + Map + "Scene_map/New Game Object#2/rich_text");
        w.Until("PQu3_Quest05/Anchor/Window/l1 \"Elder Moss\"", 10f);
        float[] at = EntityAt(w.Screen, "0 user");
        Assert.True(Math.Abs(at[0] - 14f) < 2f && Math.Abs(at[1] - 12f) < 2f, "the player stands at " + at[0] + "," + at[1]);
        w.Do("click PQu3_Quest05/Anchor/Window/b1");
        w.Do("click " + Map + "b1");
        w.Do("wait 0.3");
        Assert.DoesNotContain("[window] PSM_SceneMap", w.Screen);
    }

    /// <summary>A map change (Travel with Ferryman Tull to Riverside, as QuestsTests.N3): the new map's camera follows the
    /// player, so a world tap on the ferryman there walks to him and opens his menu.</summary>
    [Fact]
    public void AfterAMapChangeAWorldTapOnTheNewMapsNpcWorks()
    {
        const string Menu = "PQu3_Quest05/Anchor/Window/";
        using (InWorld p = new InWorld("traveller5", "Wend", host: w.Host))
        {
            // Tull's quest talks come first (platform 0): the first quest handed in, Boars at the Ferry and the letter accepted.
            Character c = p.Character;
            QuestsTests.Answer(p, "Ferryman Tull", "The elder sent you? Good. Here is your reward.", "Hand in");
            QuestsTests.Answer(p, "Ferryman Tull", "Boars block the road. Kill three.", "Accept");
            QuestsTests.Answer(p, "Ferryman Tull", "Would you carry this letter to Elder Moss?", "Accept");
            QuestsTests.ReadStory(p);
            p.Do("joystick right 0.4");
            p.Do("touch Ferryman Tull");
            p.Until(Menu + "l1 \"Ferryman Tull\"", 15f);
            p.Do("wait 0.5");
            p.Do("click Travel");
            p.Until("list_func/item(Clone) \"Riverside\"");
            p.Do("wait 0.5");
            p.Do("click Riverside");
            p.Until("PRa_Radar/Anchor_Bottom/Window/o/l1 \"Riverside\"", 30f);
            // Taps count again 0.5 s after the load ends (SceneManager.EnableEasyTouch).
            p.Until("npc \"Ferryman Tull\" at 8.0", 10f);
            p.Do("wait 1");
            Assert.DoesNotContain("npc \"Sagebrush\"", p.Screen);   // the village's entities left with the map change
            p.Do("touch Ferryman Tull");
            p.Until(Menu + "l1 \"Ferryman Tull\"", 15f);
            Assert.Equal((ushort)2, c.MapId);
            // The talk reached him (MISSION:START_CHOOSE answered by his Riverside welcome).
            p.Until(Menu + "rl1 \"Back to the village?\"");
            // His Travel takes the character back (BOTCHAT:SERVICE 13 0: the village's teleport).
            p.Do("wait 0.5");
            p.Do("click Travel");
            p.Until("list_func/item(Clone) \"Village\"");
            p.Do("wait 0.5");
            p.Do("click Village");
            p.Until("PRa_Radar/Anchor_Bottom/Window/o/l1 \"Start Village\"", 30f);
            Assert.Equal((ushort)1, c.MapId);
        }
    }
}
