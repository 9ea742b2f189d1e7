/*
 * Drives chat, friends, energy gifts and invite codes through the client UI, and checks the
 * results both on each client's text screen and in server state. Each test sends click, type and
 * wait commands through Do and reads Screen, while GameService and Accounts calls set up or
 * inspect the server directly. SecondPlayer starts a second client on the same host the first time
 * a test reads B, and all later tests reuse it. Every test in the class shares the same server
 * characters, so each one removes the friendships or requests it created (Unfriend,
 * Applicants.Clear), often inside finally. That keeps later tests starting with empty lists.
 */
using System;
using GameServer;
using Xunit;

/// <summary>A second client (Bram) on the shared client's server, started by the first test that needs it.</summary>
public sealed class SecondPlayer : IDisposable
{
    /// <summary>
    /// Null until the first Get call. After that, the same client serves every test in the class.
    /// </summary>
    InWorld mB;

    public InWorld Get(InWorld w)
    {
        // host: w.Host puts the second client on the shared client's server. The w argument only
        // matters on the first call.
        if (mB == null) mB = new InWorld("player2", "Bram", host: w.Host);
        return mB;
    }

    public void Dispose()
    {
        // No test may have asked for the second client, in which case there is nothing to dispose.
        if (mB != null) mB.Dispose();
    }
}

// Chat, friends and invites: the shared client (Arden) and, for the jobs between players, a second client
// (Bram) on the same server; characters that only need to exist (offline friends, requests) are made on the server.
public sealed class SocialTests : IClassFixture<InWorld>, IClassFixture<SecondPlayer>
{
    /// <summary>
    /// Widget path prefixes. Child names are appended to them to build click and type targets and
    /// to match lines of the screen dump.
    /// </summary>
    const string Hud = "MainWindow/PCh_Chat/Anchor/Window/";
    const string Fr = "PFR_Frinends/Anchor/Window/";
    const string Power = "PPL_PowerList/Anchor/Window/";
    const string Talk = "PFC_Chat/Anchor/Window/";
    /// <summary>
    /// Sixteen backspaces, typed before new text to empty an input. Fields that may hold longer
    /// leftover text get two in a row.
    /// </summary>
    const string Erase = "\b\b\b\b\b\b\b\b\b\b\b\b\b\b\b\b";
    /// <summary>
    /// The channel byte passed to Relay. The HUD test expects lines sent on it to show with the
    /// [World] tag.
    /// </summary>
    const byte Universe = 5;

    readonly InWorld w;
    readonly SecondPlayer mSecond;

    public SocialTests(InWorld w, SecondPlayer second)
    {
        this.w = w;
        mSecond = second;
    }

    /// <summary>
    /// The first read creates the second client, so tests that never use B never start it.
    /// </summary>
    InWorld B { get { return mSecond.Get(w); } }

    /// <summary>A character of a new account that never connects (an offline player).</summary>
    static Character Offline(string account, string name)
    {
        // Find comes first so repeated calls from different tests reuse one account. Register runs
        // only when Find returns null.
        Account a = Accounts.Shared.Find(account) ?? Accounts.Shared.Register(account, Accounts.HashPassword(account, "secret1"), false);
        // Once the account has a character, that character is returned and name is ignored. Every
        // Offline("player3", "Cela") call therefore yields the same Character, which is why tests
        // clear its Applicants afterwards.
        Character c = a.Characters.Count > 0 ? a.Characters[0] : GameService.NewCharacter(name, 1, 1);
        if (a.Characters.Count == 0) Accounts.Shared.AddCharacter(a, c);
        return c;
    }

    /// <summary>Waits for text, then one more moment: the widgets that came with it start (take clicks) a frame later.</summary>
    static void See(InWorld p, string text)
    {
        p.Until(text);
        p.Do("wait 0.2");
    }

    /// <summary>Waits until text is off the screen (at most 5 s).</summary>
    static void Gone(InWorld p, string text)
    {
        // Polls at most 25 times with 0.2 s waits, which is 5 s. The assertion fails if the text
        // is still on screen after that.
        for (int i = 0; i < 25 && p.Screen.Contains(text); i++) p.Do("wait 0.2");
        Assert.DoesNotContain(text, p.Screen);
    }

    /// <summary>The prompt of a message code: its text, then OK.</summary>
    static void Prompt(InWorld p, string text)
    {
        // Waits for the prompt window, checks its text, presses b1 (OK) and then requires that the
        // window has closed.
        See(p, "PPR_Prompt/Anchor/Window/");
        p.Shows(text);
        p.Do("click PPR_Prompt/Anchor/Window/b1");
        p.Do("wait 0.3");
        Assert.DoesNotContain("[window] PPR_Prompt", p.Screen);
    }

    /// <summary>The HUD feature buttons, shown by a click on the player's head (hidden again by the next one).</summary>
    static void ShowGroup(InWorld p)
    {
        // A click on the head toggles the group, so clicking while it is already shown would hide
        // it. Returning early avoids that.
        if (p.Screen.Contains(Hud + "group/t_friend")) return;
        p.Do("click MainWindow/PPH_PlayerHead/Anchor/Window/ss1");
        See(p, Hud + "group/t_friend");
        p.Do("wait 0.5");
    }

    static void OpenFriends(InWorld p)
    {
        ShowGroup(p);
        p.Do("click " + Hud + "group/t_friend");
        See(p, "[window] PFR_Frinends");
    }

    static void CloseFriends(InWorld p)
    {
        // bquit closes the friends window. The pause lets it go before the next command.
        p.Do("click " + Fr + "lv0/bquit");
        p.Do("wait 0.5");
    }

    [Fact]
    public void HudShowsTheLatestFourChatLines()
    {
        for (int i = 1; i <= 5; i++) GameService.Relay(w.Character, Universe, "line " + i);
        See(w, "[World]Arden: line 5");
        w.Shows("line 2");
        Assert.DoesNotContain("line 1", w.Screen);
    }

    [Fact]
    public void ChatWindowSendsOnTwoChannelsToTheOtherPlayer()
    {
        const string Chat = "PC2_Chat/Anchor/Window/";
        InWorld b = B;
        // b2 toggles the chat window. The second click at the end of the test must close it again.
        w.Do("click " + Hud + "b2");
        See(w, "[window] PC2_Chat");
        w.Do("type " + Chat + "input/ss1 " + Erase + "Hello world");
        w.Do("click " + Chat + "b1");
        // The closing quote anchors the match to the end of a quoted label, so the label has to
        // end with the message.
        See(w, "Arden: Hello world\"");
        See(b, "[World]Arden: Hello world");
        w.Do("click " + Chat + "tabs/t0");
        See(w, Chat + "channel \"Say\"");
        w.Do("type " + Chat + "input/ss1 " + Erase + Erase + "Anyone near the well?");
        w.Do("click " + Chat + "b1");
        See(w, "Arden: Anyone near the well?\"");
        See(b, "[Say]Arden: Anyone near the well?");
        // The horn channel: a VIP line to everyone, with the horn banner.
        w.Do("click " + Chat + "tabs/t1");
        See(w, Chat + "channel \"Horn\"");
        w.Do("type " + Chat + "input/ss1 " + Erase + Erase + "Selling a bronze sword");
        w.Do("click " + Chat + "b1");
        w.Do("wait 0.5");
        See(b, "PHo_Horn/Anchor/Window/rl1 \"Arden: Selling a bronze sword\"");
        // A 513-character line. The sender gets the too-long prompt, and the other client must
        // never show the text.
        w.Do("type " + Chat + "input/ss1 " + Erase + Erase + new string('x', 513));
        w.Do("click " + Chat + "b1");
        Prompt(w, "The message is too long.");
        b.Do("wait 0.5");
        Assert.DoesNotContain("xxxx", b.Screen);
        w.Do("click " + Hud + "b2");
        w.Do("wait 0.3");
        Assert.DoesNotContain("[window] PC2_Chat", w.Screen);
    }

    [Fact]
    public void BroadcastsShowAsAnnouncementHornVipLineMessageAndNews()
    {
        // Broadcast returns an int, and the assertion needs it to be at least 1 while the shared
        // client is connected.
        Assert.True(GameService.Broadcast("Maintenance at noon") >= 1);
        See(w, "Maintenance at noon");
        w.Shows("[window] PGI_GMInformation");
        GameService.Horn(w.Character, "Selling swords");
        See(w, "Arden: Selling swords");
        w.Shows("[window] PHo_Horn");
        See(w, "[VIP]");
        GameService.DynString("%s has come to the village", "Cela");
        See(w, "[News]Cela has come to the village");
        GameService.MessageKey(w.Character, "FRIEND_NOT_ONLINE");
        Prompt(w, "The player is not online.");
        w.Do("wait 6");
    }

    [Fact]
    public void PlayerMenuFromANameInChatAddsAFriend()
    {
        // Cela never connects, yet Horn sends a line in her name that the shared client sees.
        Character cela = Offline("player3", "Cela");
        GameService.Horn(cela, "Who wants to team up?");
        See(w, "Who wants to team up?");
        w.Do("wait 6");
        // Clicks the name as it appears in the chat line, which opens the player menu for Cela.
        w.Do("click Cela");
        See(w, "FM_FunctionMenu/Anchor/Window/l1 \"Cela\"");
        w.Shows("Private chat");
        // For a player who is not a friend, the menu offers Add friend and has no Delete friend.
        // The private chat test checks the reverse.
        Assert.DoesNotContain("Delete friend", w.Screen);
        w.Do("click Add friend");
        Prompt(w, "Friend request sent.");
        // The request is stored in the target's Applicants. Cela is shared between tests, so her
        // list is cleared right after.
        Assert.Contains(w.Character, cela.Applicants);
        Assert.DoesNotContain("[window] FM_FunctionMenu", w.Screen);
        cela.Applicants.Clear();
    }

    [Fact]
    public void RecommendationAfterPlayingTogetherAsksToApply()
    {
        Character cela = Offline("player3", "Cela");
        GameService.PlayedTogether(w.Character, cela);
        // Playing together credits the shared client with FriendPointsTogether points toward Cela.
        Assert.Equal(GameService.FriendPointsTogether, w.Character.FriendPoints[cela]);
        // The prompt comes with the next map load (as on leaving the dungeon played together).
        Assert.True(GameService.SendToMap(w.Character, 2, 10f, 10f));
        See(w, "Ask Cela to be your friend?");
        // b2 on the affirm window is the choice that sends the request, as the following prompt
        // shows.
        w.Do("click PAF_Affirm/Anchor/Window/b2");
        Prompt(w, "Friend request sent.");
        Assert.Contains(w.Character, cela.Applicants);
        cela.Applicants.Clear();
        GameService.SendToMap(w.Character, 1, 10f, 10f);
        See(w, "\"Start Village\"");
    }

    [Fact]
    public void FriendListShowsFriendsOnlineFirstWithTheirCount()
    {
        InWorld b = B;
        Character cela = Offline("player3", "Cela");
        GameService.MakeFriends(w.Character, cela);
        // Two friends: Bram is online as the second client, Cela is offline.
        GameService.MakeFriends(w.Character, b.Character);
        try
        {
            OpenFriends(w);
            See(w, Fr + "list/sv1/ExUIGrid/it0(Clone)/l1 \"Bram\"");
            string screen = w.Screen;
            string rows = Fr + "list/sv1/ExUIGrid/it0(Clone)/l1 ";
            // Bram's row must come before Cela's in the dump. The whole screen is passed as the
            // failure message.
            Assert.True(screen.IndexOf(rows + "\"Bram\"") < screen.IndexOf(rows + "\"Cela\""), screen);
            // Only the prefix is matched: the count label must start with 2 followed by a slash.
            w.Shows(Fr + "lv0/l3 \"2/");
            // The offline friend's row shows her RoleId.
            w.Shows("\"" + cela.RoleId + "\"");
            CloseFriends(w);
        }
        finally
        {
            // Runs in finally so a failed check does not leave these friendships in place for
            // later tests.
            GameService.Unfriend(w.Character, cela);
            GameService.Unfriend(w.Character, b.Character);
        }
    }

    [Fact]
    public void FindAPlayerByIdAndApply()
    {
        InWorld b = B;
        OpenFriends(b);
        b.Do("click " + Fr + "lv0/tabs/t_seek");
        // A name is rejected, because the search takes a numeric id.
        b.Do("type " + Fr + "seek/Nameinput " + Erase + "Arden");
        b.Do("click " + Fr + "seek/b_make");
        Prompt(b, "Enter the player's id (digits).");
        // RoleId is the id the prompt asks for.
        b.Do("type " + Fr + "seek/Nameinput " + Erase + w.Character.RoleId);
        b.Do("click " + Fr + "seek/b_make");
        See(b, Fr + "seek/it0/l1 \"Arden\"");
        b.Do("click " + Fr + "seek/it0/b_power");
        Prompt(b, "Friend request sent.");
        Assert.Contains(b.Character, w.Character.Applicants);
        // A second request to the same player is refused on screen.
        b.Do("click " + Fr + "seek/b_make");
        See(b, Fr + "seek/it0/l1 \"Arden\"");
        b.Do("click " + Fr + "seek/it0/b_power");
        Prompt(b, "You are friends already or have asked before.");
        // The refused second request added nothing, so exactly one applicant remains.
        Assert.Single(w.Character.Applicants);
        See(w, Hud + "group/t_friend");
        OpenFriends(w);
        See(w, Fr + "examin/sv2/ExUIGrid/it0(Clone)/l1 \"Bram\"");
        // The tab badge shows the number of pending requests.
        w.Shows(Fr + "lv0/tabs/l1 \"1\"");
        w.Do("click " + Fr + "examin/b_refuse");
        // With no requests left, the badge label leaves the screen instead of showing 0.
        Gone(w, Fr + "lv0/tabs/l1 ");
        Assert.Empty(w.Character.Applicants);
        CloseFriends(w);
        CloseFriends(b);
    }

    [Fact]
    public void ApproveOneRequestAndRefuseAnother()
    {
        // Two offline requesters on separate accounts, player3 and player4.
        Character cela = Offline("player3", "Cela"), dara = Offline("player4", "Dara");
        GameService.Apply(cela, w.Character);
        GameService.Apply(dara, w.Character);
        OpenFriends(w);
        See(w, Fr + "lv0/tabs/l1 \"2\"");
        w.Do("click " + Fr + "lv0/tabs/t_examin");
        string rows = Fr + "examin/sv2/ExUIGrid/";
        // Every request comes ticked, in the order they came (Cela's first): untick Cela's, refuse Dara's.
        w.Shows(rows + "it0(Clone)/l1 \"Cela\"");
        // This click unticks Cela's row, so the refuse below applies only to Dara.
        w.Do("click " + rows + "it0(Clone)/fuxuankuang");
        w.Do("click " + Fr + "examin/b_refuse");
        // The badge drops from 2 to 1 after one request is refused.
        See(w, Fr + "lv0/tabs/l1 \"1\"");
        Assert.DoesNotContain(dara, w.Character.Applicants);
        Assert.DoesNotContain("\"Dara\"", w.Screen);
        // Ticks Cela's row again so the accept applies to her.
        w.Do("click " + rows + "it0(Clone)/fuxuankuang");
        w.Do("click " + Fr + "examin/b_accept");
        Gone(w, Fr + "lv0/tabs/l1 ");
        Assert.Contains(cela, w.Character.Friends);
        // Accepting adds the friendship on both sides.
        Assert.Contains(w.Character, cela.Friends);
        Assert.DoesNotContain(dara, w.Character.Friends);
        Assert.Empty(w.Character.Applicants);
        w.Do("click " + Fr + "lv0/tabs/t_list");
        See(w, Fr + "list/sv1/ExUIGrid/it0(Clone)/l1 \"Cela\"");
        CloseFriends(w);
        GameService.Unfriend(w.Character, cela);
    }

    [Fact]
    public void DeleteAFriend()
    {
        Character cela = Offline("player3", "Cela");
        GameService.MakeFriends(w.Character, cela);
        OpenFriends(w);
        See(w, Fr + "list/sv1/ExUIGrid/it0(Clone)/l1 \"Cela\"");
        // b_power on a friend row opens the power list. In that list, b3 deletes the friend, b2
        // gives energy and b1 collects it.
        w.Do("click " + Fr + "list/sv1/ExUIGrid/it0(Clone)/b_power");
        See(w, "[window] PPL_PowerList");
        w.Do("click " + Power + "b/b3");
        w.Do("wait 1");
        Assert.DoesNotContain("\"Cela\"", w.Screen);
        Assert.DoesNotContain(cela, w.Character.Friends);
        // Deleting a friend removes the link on both sides.
        Assert.DoesNotContain(w.Character, cela.Friends);
        CloseFriends(w);
    }

    [Fact]
    public void GiveAndCollectFriendEnergy()
    {
        InWorld b = B;
        GameService.MakeFriends(w.Character, b.Character);
        try
        {
            OpenFriends(w);
            string row = Fr + "list/sv1/ExUIGrid/it0(Clone)/";
            See(w, row + "b_power \"Give energy\"");
            w.Do("click " + row + "b_power");
            See(w, "[window] PPL_PowerList");
            w.Do("click " + Power + "b/b2");
            // After a gift the button label is empty, showing the give option is used up for the
            // row.
            See(w, row + "b_power \"\"");
            // EnergyFrom on the receiver is keyed by the giver and counts pending gifts.
            Assert.Equal(1, b.Character.EnergyFrom[w.Character]);
            // Given today: the give button is off.
            w.Do("click " + row + "b_power");
            See(w, "[window] PPL_PowerList");
            w.Do("click " + Power + "b/b2");
            // The second give press must not count again: EnergyGivenToday stays at 1.
            Assert.Equal(1, w.Character.EnergyGivenToday);
            // That give did nothing, so the power list is still open and is closed by hand.
            w.Do("click " + Power + "bquit");
            CloseFriends(w);

            OpenFriends(b);
            See(b, row + "b_power \"Collect energy\"");
            int before = b.Character.EnergyCollected;
            uint energy = b.Character.Energy;
            b.Do("click " + row + "b_power");
            See(b, "[window] PPL_PowerList");
            b.Do("click " + Power + "b/b1");
            See(b, row + "b_power \"Give energy\"");
            Assert.Equal(before + GameService.EnergyPerGift, b.Character.EnergyCollected);
            // Collected energy is capped at 100. For example, with Energy 98 and a gift of 5, the
            // expected value is min(100, 103) = 100.
            Assert.Equal(Math.Min(100u, energy + GameService.EnergyPerGift), b.Character.Energy);
            // Collecting removes the giver's entry, and the button returns to Give energy.
            Assert.False(b.Character.EnergyFrom.ContainsKey(w.Character));
            CloseFriends(b);
        }
        finally
        {
            GameService.Unfriend(w.Character, b.Character);
        }
    }

    [Fact]
    public void PrivateChatWithAFriendFromTheFunctionMenu()
    {
        InWorld b = B;
        GameService.MakeFriends(w.Character, b.Character);
        try
        {
            OpenFriends(w);
            See(w, Fr + "list/sv1/ExUIGrid/it0(Clone)/l1 \"Bram\"");
            // it1/b1 in a friend row opens the function menu, which lists Delete friend for
            // friends.
            w.Do("click " + Fr + "list/sv1/ExUIGrid/it0(Clone)/it1/b1");
            See(w, "FM_FunctionMenu/Anchor/Window/l1 \"Bram\"");
            w.Shows("Delete friend");
            Assert.DoesNotContain("Add friend", w.Screen);
            w.Do("click Private chat");
            See(w, Talk + "l1 \"Bram\"");
            w.Do("type " + Talk + "input Hello Bram");
            w.Do("click " + Talk + "b_send");
            See(w, "Arden: Hello Bram");
            // The private line is stored on the server for the receiving character.
            Assert.Contains("Arden: Hello Bram", b.Character.PrivateLines);
            b.Do("wait 1");
            ShowGroup(b);
            // Unread: the HUD friend button opens the talk with Arden, not the friends window.
            b.Do("click " + Hud + "group/t_friend");
            See(b, Talk + "l1 \"Arden\"");
            b.Shows("Arden: Hello Bram");
            b.Do("click " + Talk + "bquit");
            w.Do("click " + Talk + "bquit");
            // The talk put each in the other's recent contacts.
            Assert.Contains(b.Character, w.Character.LastChat);
            // The friends window is still open behind the talk, and its recent tab now lists Bram.
            See(w, Fr + "recent/sv1/ExUIGrid/it0(Clone)/l1 \"Bram\"");
            CloseFriends(w);
            b.Do("wait 0.5");
        }
        finally
        {
            GameService.Unfriend(w.Character, b.Character);
        }
    }

    [Fact]
    public void InviteCodeGetShareEnterAndRules()
    {
        OpenFriends(w);
        w.Do("click " + Fr + "lv0/tabs/t_invite");
        w.Do("click " + Fr + "invite/b1");
        See(w, "Invite rules:");
        w.Do("click PIR_InviteRule/Anchor/Window/bquit");
        w.Shows("Invite 3 friends");
        w.Do("click " + Fr + "invite/get/b_make");
        See(w, Fr + "invite/get/l5 \"2");
        Account me = Accounts.Shared.Find(w.AccountName);
        // The code has ten characters, the same length the entry prompt below insists on.
        Assert.Equal(10, me.InviteCode.Length);
        w.Shows(Fr + "invite/get/l1 \"" + me.InviteCode + "\"");
        // The share button writes to Console.Error, so the stream is swapped for a StringWriter to
        // capture that text. The finally restores stderr even if the click throws.
        System.IO.TextWriter stderr = Console.Error;
        System.IO.StringWriter native = new System.IO.StringWriter();
        Console.SetError(native);
        try { w.Do("click " + Fr + "invite/b_share"); }
        finally { Console.SetError(stderr); }
        Assert.Contains("share \"Share\": Join me with my invite code " + me.InviteCode, native.ToString());
        CloseFriends(w);

        InWorld b = B;
        OpenFriends(b);
        b.Do("click " + Fr + "lv0/tabs/t_invite");
        b.Do("click " + Fr + "invite/get/b_getaward");
        Prompt(b, "Enter a friend's invite code.");
        // ABC is too short and triggers the length prompt.
        b.Do("type " + Fr + "invite/get/l7 " + Erase + "ABC");
        b.Do("click " + Fr + "invite/get/b_getaward");
        Prompt(b, "An invite code has 10 letters.");
        b.Do("type " + Fr + "invite/get/l7 " + Erase + me.InviteCode);
        b.Do("click " + Fr + "invite/get/b_getaward");
        Prompt(b, "Invite code accepted");
        // InviteCounts, keyed by code, records one redemption.
        Assert.Equal(1, me.InviteCounts[me.InviteCode]);
        b.Do("click " + Fr + "invite/get/b_getaward");
        // An account may enter an invite code only once.
        Prompt(b, "You have already entered an invite code.");
        CloseFriends(b);
    }
}
