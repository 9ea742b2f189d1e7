using Xunit;

/// <summary>A client in the world whose settings' web addresses (client_config, PlatFormCfg) point at the test server.</summary>
public sealed class InWorldSystem : System.IDisposable
{
    public readonly InWorld World = new InWorld("player1", "Arden", editData: root =>
    {
        string list = System.IO.File.ReadAllText(System.IO.Path.Combine(root, "Resources", "srvlist_url.xml"));
        string address = System.Text.RegularExpressions.Regex.Match(list, @"127\.0\.0\.1:\d+").Value;
        foreach (string file in new[] { System.IO.Path.Combine(root, "Raw", "DataIOS", "config.ab", "config", "client_config.xml"),
                                        System.IO.Path.Combine(root, "Resources", "PlatFormCfg.xml") })
            System.IO.File.WriteAllText(file, System.IO.File.ReadAllText(file).Replace("127.0.0.1:18080", address));
    });

    /// <summary>
    /// As a class fixture this runs once, after the last test of SystemTests, so the one world
    /// lives through all of them.
    /// </summary>
    public void Dispose() { World.Dispose(); }
}

/// <summary>System and HUD jobs through the screen, on one client in the world.</summary>
public sealed class SystemTests : IClassFixture<InWorldSystem>
{
    /// <summary>
    /// Widget path prefixes; a command names a widget by its full path, window prefix plus child
    /// path.
    /// </summary>
    const string Chat = "PC2_Chat/Anchor/Window/";
    const string Prompt = "PPR_Prompt/Anchor/Window/";
    readonly InWorld w;

    /// <summary>
    /// xUnit hands every test the same fixture instance, so level, money, guides and open windows
    /// carry over from test to test.
    /// </summary>
    public SystemTests(InWorldSystem fixture) { w = fixture.World; }

    /// <summary>Opens the chat window from the HUD and types a line on its System tab (a GM command).</summary>
    void Command(string line)
    {
        // The HUD's chat button is clicked only when the chat window is not already on screen, so
        // a chat window left open by an earlier command is reused.
        if (!w.Screen.Contains("[window] PC2_Chat")) w.Do("click MainWindow/PCh_Chat/Anchor/Window/b2");
        w.Until("[window] PC2_Chat");
        // Tab t7 is the System tab; only lines sent from it are taken as GM commands.
        w.Do("click " + Chat + "tabs/t7");
        w.Do("type " + Chat + "input/ss1 " + line);
        w.Do("click " + Chat + "b1");
    }

    [Fact]
    public void Y2_GmCommands_OpenAWindowLocally_AndChangeTheLevelOnTheServer()
    {
        // A local command: shwin opens a window in the client.
        Command("shwin PH2_HelpPanel on");
        w.Until("[window] PH2_HelpPanel");
        Assert.DoesNotContain("[window] PC2_Chat", w.Screen);   // the help hub and the chat window exclude each other

        // A server command: ug sets the level; the server answers on the system channel.
        uint before = w.Character.Level;
        // Relative to the current level so the test works whatever earlier tests set; from level 4
        // this sends "ug 9" and waits for "level 4 -> 9".
        Command("ug " + (before + 5));
        w.Until("level " + before + " -> " + (before + 5));
        w.Until("MainWindow/PPH_PlayerHead/Anchor/Window/l1 \"" + (before + 5) + "\"");
        Assert.Equal(before + 5, w.Character.Level);

        // A harmless mistake: a level that is no number changes nothing.
        Command("ug many");
        // The server rejects the text argument with this line, and the level stays at before + 5.
        w.Until("ug: a level from 1 is needed");
        Assert.Equal(before + 5, w.Character.Level);

        // A second server command: money adds to the unbound money; taking more than there is changes nothing.
        long money = w.Character.Money[(int)FenteDex.T3MoneyType.UNBOUND_MONEY];
        // With 1000 unbound money this waits for "money 1000 -> 1250".
        Command("money 250");
        w.Until("money " + money + " -> " + (money + 250));
        Assert.Equal(money + 250, w.Character.Money[(int)FenteDex.T3MoneyType.UNBOUND_MONEY]);
        // A withdrawal larger than the balance is refused; the message quotes the balance, 1250 in
        // the same example, and nothing changes.
        Command("money -99999999");
        w.Until("money: only " + (money + 250) + " to take from");
        Assert.Equal(money + 250, w.Character.Money[(int)FenteDex.T3MoneyType.UNBOUND_MONEY]);

        // Closes the chat window opened by Command.
        w.Do("click " + Chat + "b2");
        Assert.DoesNotContain("[window] PC2_Chat", w.Screen);
    }

    [Fact]
    public void Y7_ActivationCode_WrongLengthThenActivatedThenUsed()
    {
        const string Code = "PAC_ActivationCode/Anchor/Window/";
        Command("shwin PAC_ActivationCode on");
        w.Until("[window] PAC_ActivationCode");
        // Three characters are a wrong length, and the server records no user for the code.
        w.Do("type " + Code + "input/ss1 ABC");
        w.Do("click " + Code + "b1");
        w.Until("The activation code has a wrong length.");
        w.Do("click " + Prompt + "b1");
        Assert.Null(GameServer.GameService.ActivationCodeUser("ABC"));

        // The three backspaces erase "ABC" still standing in the input before the valid code is
        // typed.
        w.Do("type " + Code + "input/ss1 \b\b\bWELCOME12345");
        w.Do("click " + Code + "b1");
        w.Until("The activation code is activated.");
        Assert.Equal(w.AccountName, GameServer.GameService.ActivationCodeUser("WELCOME12345"));
        w.Do("click " + Prompt + "b1");
        // The code is still in the input, so a second submit of the same code now gets the
        // already-used answer.
        w.Do("click " + Code + "b1");
        w.Until("The activation code has already been used.");
        w.Do("click " + Prompt + "b1");

        w.Do("click " + Code + "b2");
        w.Do("click " + Chat + "b2");
        Assert.DoesNotContain("[window] PAC_ActivationCode", w.Screen);
    }

    [Fact]
    public void Y9_Confirmation_CancelKeepsThePlace()
    {
        // The place before the confirmation, compared after cancelling.
        int x = w.Character.X, z = w.Character.Z;
        OpenHelp();
        // The help hub's b_help/b1 brings the stuck confirmation.
        w.Do("click " + Help + "b_help/b1");
        w.Until("PAF_Affirm/Anchor/Window/rl1 \"Stuck? You will be taken back to a safe place on this map.\"");
        w.Do("wait 0.5");
        // b1 on the confirmation is the cancel choice; the window closes and the position must not
        // change.
        w.Do("click PAF_Affirm/Anchor/Window/b1");
        w.Do("wait 0.5");
        Assert.DoesNotContain("[window] PAF_Affirm", w.Screen);
        Assert.Equal(x, w.Character.X);
        Assert.Equal(z, w.Character.Z);
        w.Do("click " + Help + "lv0/bquit");
    }

    [Fact]
    public void Y3_Y8_AskGm_ShowsTheSignedGmPageInTheWebView_AndItsBackLinkClosesIt()
    {
        OpenHelp();
        w.Do("click " + Help + "b_help/b2");
        w.Until("[window] PAG_AskGM");
        w.Until("page \"GM service for");
        // The signed page names the server and this account, so the web view got the parameters
        // the client signs.
        w.Shows("on Server One. Account " + w.AccountName);
        // Clicks the link by its text inside the web view, not by a widget path.
        w.Do("click Back to the game");
        w.Do("wait 0.5");
        Assert.DoesNotContain("[web]", w.Screen);
        w.Do("click PAG_AskGM/Anchor/Window/lv0/bquit");
        w.Do("wait 0.5");
        Assert.DoesNotContain("[window] PAG_AskGM", w.Screen);
        w.Do("click " + Help + "lv0/bquit");
    }

    [Fact]
    public void Y5_NewFunctionBanner_OnLevelUp_TapTellsTheServer()
    {
        // Goes to 3 unless the character is already there, then to 5; each target has its own
        // banner text and its own window expected in FunctionsMet afterwards.
        bool three = w.Character.Level != 3;
        Command("ug " + (three ? 3 : 5));
        w.Until("PNF_NewFunction/Anchor/Window/rl1 \"" + (three ? "Level 3: skills can be learned now." : "Level 5: dungeons are open.") + "\"");
        w.Do("wait 1");
        w.Do("click PNF_NewFunction/Anchor/Window/ss1");
        w.Do("wait 0.5");
        Assert.DoesNotContain("[window] PNF_NewFunction", w.Screen);
        // Tapping the banner reports that window to the server, which records it for the
        // character.
        Assert.Contains((int)(three ? Common.Window.Skill : Common.Window.Dungeon), w.Character.FunctionsMet);
        w.Do("click " + Chat + "b2");
        w.Do("wait 2");
    }

    /// <summary>Y5 forced tutorials: from level 10 the server sends the guide step "chat" (AIS_EGS_CLIENT GUIDES), once;
    /// the focus box, the mask and the guide window with the step's text show until the player taps the HUD's Chat
    /// button, the widget the step points at.</summary>
    [Fact]
    public void Y5_ForcedGuide_FromTheServer_ShowsUntilItsWidgetIsTapped()
    {
        Command("ug 9");
        w.Until("-> 9");
        // Level 9 first and an emptied record, so GuidesSent afterwards holds only what levels 10
        // and 11 cause.
        w.Character.GuidesSent.Clear();
        Assert.DoesNotContain("[window] PGu_Guide", w.Screen);
        Command("ug 10");
        w.Until("PGu_Guide/Anchor/Window/l1 \"Tap Chat: the chat window sends your words, and GM lines on its System tab.\"");
        w.Shows("[window] PBo_Box");
        w.Shows("[window] PMa_mask");
        Assert.Contains("chat", w.Character.GuidesSent);

        // Closing the chat window that Command opened is not the guide's widget, so the guide has
        // to stay.
        w.Do("click " + Chat + "b2");
        w.Do("wait 1");
        w.Shows("[window] PGu_Guide");

        // The step followed: a tap on Chat opens the chat window and ends the guide.
        w.Do("click MainWindow/PCh_Chat/Anchor/Window/b2");
        w.Until("[window] PC2_Chat");
        w.Do("wait 0.5");
        Assert.DoesNotContain("[window] PGu_Guide", w.Screen);
        Assert.DoesNotContain("[window] PBo_Box", w.Screen);
        Assert.DoesNotContain("[window] PMa_mask", w.Screen);

        // Once a character: a further level sends no step again.
        Command("ug 11");
        w.Until("-> 11");
        w.Do("wait 1");
        // Still only the one "chat" step: the guide is sent once per character.
        Assert.Single(w.Character.GuidesSent);
        Assert.DoesNotContain("[window] PGu_Guide", w.Screen);
        w.Do("click " + Chat + "b2");
        w.Do("wait 2.5");
    }

    const string Help = "PH2_HelpPanel/Anchor/Window/";
    const string Settings = "PAb_About/Anchor/Window/";

    void OpenHelp()
    {
        // Menu item it9 of the HUD opens the help hub.
        w.Do("click MainWindow/PMe_menu/Anchor1/Window/it9/b1");
        w.Until("[window] PH2_HelpPanel");
    }

    [Fact]
    public void Y4_HelpHub_ShowsVersionsServerAndContacts()
    {
        OpenHelp();
        w.Shows(Help + "l1 \"Client: V1.0.0\"");
        // The server name comes from the shard this client logged into.
        w.Shows(Help + "l3 \"Server: Server One\"");
        w.Shows(Help + "l5 \"QQ group: 100200300\"");
        w.Do("click " + Help + "lv0/bquit");
        Assert.DoesNotContain("[window] PH2_HelpPanel", w.Screen);
    }

    /// <summary>Y4/Y9: Help -> Announcements: the Notice tab lists the server's announcements this client received,
    /// Activity the activity sheet's rows, Help the help text (main_help); a level-4 character entering sees it.</summary>
    [Fact]
    public void Y4_Announcements_TabsShowNoticesActivitiesAndHelp_AndALevel4EntryOpensIt()
    {
        const string Ann = "PAN_Announcement/Anchor/Window/";
        // The server pushes the line to connected clients; its return must be at least 1 for this
        // client to be among them.
        Assert.True(GameServer.GameService.Broadcast("Boar hunt tonight at eight") >= 1);
        w.Until("PGI_GMInformation/Anchor/Window/rl1 \"Boar hunt tonight at eight\"");
        OpenHelp();
        w.Do("click " + Help + "b_help/b5");
        w.Until("[window] PAN_Announcement");
        w.Shows(Ann + "notice/text \"Boar hunt tonight at eight\"");
        w.Do("click " + Ann + "Activity");
        w.Shows(Ann + "activity/text \"Boar Hunt: Two heroes clear the boars out of the hollow together.\\nDen Raid:");
        // Switching tabs replaces the notice text with the activity text.
        Assert.DoesNotContain(Ann + "notice/text", w.Screen);
        w.Do("click " + Ann + "Help");
        w.Shows(Ann + "help/text \"Move with the joystick or tap the ground;");
        w.Do("click " + Ann + "bquit");
        Assert.DoesNotContain("[window] PAN_Announcement", w.Screen);

        // At level 4, back to the login screen and into the world again: the window opens on entering.
        w.Do("click " + Help + "lv0/bquit");
        // Level 4 is the level at which entering the world opens the announcements.
        Command("ug 4");
        w.Until("-> 4");
        w.Do("click " + Chat + "b2");
        OpenHelp();
        // b_help/b8 leaves the world for character select; the longer timeouts below cover leaving
        // and reloading the map.
        w.Do("click " + Help + "b_help/b8");
        w.Until("PCP_CharSelect/Anchor/Window/lv3/$b_ok", 20f);
        w.Do("wait 1");
        w.Do("click PCP_CharSelect/Anchor/Window/lv3/$b_ok");
        w.Until("[window] PAN_Announcement", 20f);
        w.Shows(Ann + "notice/text \"Boar hunt tonight at eight\"");
        w.Until("MainWindow/PMe_menu/Anchor1/Window/it9/b1", 20f);   // the map loaded (it builds the user again)
        w.Do("wait 1");
        w.Do("click " + Ann + "bquit");
        Assert.DoesNotContain("[window] PAN_Announcement", w.Screen);
    }

    [Fact]
    public void Y1_Settings_ChangedSettingsAreKept()
    {
        OpenHelp();
        w.Do("click " + Help + "b_help/b6");
        w.Until("[window] PAb_About");
        // The defaults the shared character starts with: Sound on, Hide pets off.
        w.Shows(Settings + "c1 [x] \"Sound\"");
        w.Shows(Settings + "c4 [ ] \"Hide pets\"");
        w.Do("click " + Settings + "c1");
        w.Do("click " + Settings + "c4");
        w.Do("click " + Settings + "lv0/bquit");
        Assert.DoesNotContain("[window] PAb_About", w.Screen);

        // Opened again, the window reads the kept settings.
        OpenHelp();
        w.Do("click " + Help + "b_help/b6");
        w.Until("[window] PAb_About");
        w.Shows(Settings + "c1 [ ] \"Sound\"");
        w.Shows(Settings + "c4 [x] \"Hide pets\"");
        // Toggles both back so later tests see the defaults again.
        w.Do("click " + Settings + "c1");
        w.Do("click " + Settings + "c4");
        w.Do("click " + Settings + "lv0/bquit");
    }
}

/// <summary>System jobs that start at the login screen: a fresh client on its own server.</summary>
public sealed class SystemLoginTests : System.IDisposable
{
    const string Login = "PLo_Login/Anchor_Login/Window/";
    const string Create = "PCP_CharCreate/Anchor/Window/";
    const string Select = "PCP_CharSelect/Anchor/Window/";
    /// <summary>
    /// Sixteen backspaces, enough to clear the prefilled text in the input fields before typing.
    /// </summary>
    const string Erase = "\b\b\b\b\b\b\b\b\b\b\b\b\b\b\b\b";
    readonly GameServer.ServerHost mHost;
    readonly FreshPlayer.DataCopy mData;
    FreshPlayer mPlayer;

    public SystemLoginTests()
    {
        // The account store is shared across tests, so it is emptied before each test's server
        // starts.
        GameServer.Accounts.Shared.Clear();
        mHost = GameServer.ServerHost.Start(Data.Root);
        mData = new FreshPlayer.DataCopy("systemlogin-", mHost.LoginAddress);
        mPlayer = new FreshPlayer(mData.Root);
        // The longer wait covers the first start, which updates from the server list and copies
        // the data.
        Until("PLo_Login", 30f);
        Do("wait 1");
    }

    public void Dispose()
    {
        // The client goes before the server it is connected to, and the data copy last.
        mPlayer.Dispose();
        mHost.Dispose();
        mData.Dispose();
    }

    void Until(string text, float seconds = 10f)
    {
        Assert.True(mPlayer.Until(text, seconds), "\"" + text + "\" not on screen\n" + mPlayer.Report());
    }

    void Do(string command)
    {
        Assert.True(mPlayer.Do(command), command + " failed\n" + mPlayer.Report());
    }

    /// <summary>The native calls of this client so far (the native layer of its fresh load).</summary>
    string[] NativeCalls()
    {
        // Reads FreshPlayer's private load context by reflection; each fresh client loads its own
        // Native assembly, so the static Calls of HeadlessNative.NativeLayer found there hold only
        // this client's calls. GetType with true throws if the type is missing; an absent Native
        // assembly gives an empty list and the assertions on it fail.
        var context = (System.Runtime.Loader.AssemblyLoadContext)typeof(FreshPlayer)
            .GetField("mContext", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(mPlayer);
        foreach (System.Reflection.Assembly a in context.Assemblies)
            if (a.GetName().Name == "Native")
                return (string[])a.GetType("HeadlessNative.NativeLayer", true).GetProperty("Calls").GetValue(null);
        return new string[0];
    }

    [Fact]
    public void Y10_PlatformInfoAnalyticsAndSharing_ReachTheNativeLayer()
    {
        // Joined into one text so each assertion can look for a call by a substring of it.
        string calls = string.Join("\n", NativeCalls());
        Assert.Contains("_GetBundleVersion(\"Main:OnGetSysInfo\")", calls);
        Assert.Contains("setAppKey(", calls);
        Assert.Contains("setWXAppId(", calls);
        // Builds the top label path from Login: PLo_Login/Anchor_Top/Window/l1 "Client: V1.0.0".
        Assert.Contains(Login.Replace("Anchor_Login", "Anchor_Top").Replace("Window/", "Window/l1 \"Client: V1.0.0\""), mPlayer.Screen);
    }

    [Fact]
    public void A4_QuickStartRegisterWithOwnPassword_EntersAfterARestart()
    {
        // Quick start creates a guest account on the server and shows its name and a suggested
        // password in the register form.
        Do("click Quick start");
        Until(Login + "zhuce/b1");
        // Captures the guest account name shown in the register form's account field.
        var m = System.Text.RegularExpressions.Regex.Match(mPlayer.Screen, "zhuce/AccountInput/ss2 \"([^\"]+)\"");
        Assert.True(m.Success, mPlayer.Report());
        string guest = m.Groups[1].Value;
        // The user's own password instead of the suggested one: a mistyped second one is refused first.
        Do("type " + Login + "zhuce/PasswdInput/ss2 " + Erase + "lantern77");
        // The second password differs by one letter, so registering must be refused.
        Do("type " + Login + "zhuce/PasswdInput1/ss2 " + Erase + "lantern78");
        Do("click Register");
        Until("The two passwords differ.");
        // The refused registration leaves the account a guest.
        Assert.True(GameServer.Accounts.Shared.Find(guest).Guest);
        Do("wait 0.5");
        Do("click PPR_Prompt/Anchor/Window/b1");
        // Only the second field is retyped; the first still holds lantern77.
        Do("type " + Login + "zhuce/PasswdInput1/ss2 " + Erase + "lantern77");
        Do("click Register");
        Until("The account is registered.");
        Assert.False(GameServer.Accounts.Shared.Find(guest).Guest);
        // After registering, the login form is filled with the same account name.
        Assert.Contains(Login + "denglu/AccountInput/ss2 \"" + guest + "\"", mPlayer.Screen);

        // After a restart of the client, the account logs in with that password.
        mPlayer.Dispose();
        // A new client on the same data copy and server, so the account must be found again by
        // logging in.
        mPlayer = new FreshPlayer(mData.Root);
        Until("PLo_Login", 30f);
        Do("wait 1");
        // choose/b3 leads to the account and password fields in this configuration.
        Do("click " + Login + "choose/b3");
        Do("type " + Login + "denglu/AccountInput/ss2 " + Erase + guest);
        Do("type " + Login + "denglu/PasswdInput/ss2 " + Erase + "lantern77");
        Do("click Enter");
        Until("[window] PCP_CharCreate");
        // One connection for the account: the login created no second session.
        Assert.Equal(1, GameServer.GameService.ConnectionsOf(guest));

        // The new character: character select, and no loading window left over it.
        Do("wait 1");
        Do("click " + Create + "lv1/$b_ok");
        Do("click " + Create + "lv_name/$b_enter");
        Until(Select + "lv3/$b_ok");
        Do("wait 2");
        Assert.DoesNotContain("[window] PLd_Loading", mPlayer.Screen);
        // The server stored exactly the one character just created.
        Assert.Single(GameServer.Accounts.Shared.Find(guest).Characters);
    }
}

/// <summary>A client in the world on platform 1 (client_config Platform 1, a data copy): the HUD's menu button and the
/// player head's status read by that layout.</summary>
public sealed class InWorldPlatform1 : System.IDisposable
{
    public readonly InWorld World = new InWorld("plat1", "Pella", editData: root =>
    {
        string config = System.IO.Path.Combine(root, "Raw", "DataIOS", "config.ab", "config", "client_config.xml");
        // Only the Platform element changes from 0 to 1 in the copied client_config.xml.
        System.IO.File.WriteAllText(config, System.IO.File.ReadAllText(config).Replace("<Platform>0</Platform>", "<Platform>1</Platform>"));
    });

    public void Dispose() { World.Dispose(); }
}

public sealed class SystemPlatformTests : IClassFixture<InWorldPlatform1>
{
    const string Head = "MainWindow/PPH_PlayerHead/Anchor/Window/";
    const string Group = "MainWindow/PCh_Chat/Anchor/Window/group/";
    readonly InWorld w;

    public SystemPlatformTests(InWorldPlatform1 fixture) { w = fixture.World; }

    [Fact]
    public void Y6_HeadMenuButton_ShowsAndHidesTheHudFeatureButtons()
    {
        // The head's menu button toggles the HUD feature buttons; the test leaves them as it found them.
        bool shown = w.Screen.Contains(Group + "t_quest");
        // Notes whether the feature buttons were shown, shows them if not, and at the end hides
        // them again in that case.
        if (!shown) { w.Do("click " + Head + "b1"); w.Do("wait 0.6"); }
        w.Until(Group + "t_quest \"Quests\"");
        w.Shows(Group + "t_player \"Character\"");
        w.Shows(Group + "t_friend \"Friends\"");
        w.Do("click " + Head + "b1");
        w.Do("wait 1.5");
        // One click on the head's menu button hides the group after the wait.
        Assert.DoesNotContain(Group + "t_quest", w.Screen);
        w.Do("click " + Head + "b1");
        w.Until(Group + "t_quest \"Quests\"");
        w.Do("wait 0.6");
        if (!shown) { w.Do("click " + Head + "b1"); w.Do("wait 1.5"); }
    }

    [Fact]
    public void Y11_HeadStatus_ShowsLevelEnergyVip_AndTheLevelUpBanner()
    {
        w.Shows(Head + "l1 \"Pella\"");
        // The energy label reads the server's energy over a maximum of 100.
        w.Shows(Head + "rl5 \"" + w.Character.Energy + "/100\"");
        w.Shows(Head + "b_vip \"0\"");
        // Five above the current level, so a level-up banner always follows.
        uint level = w.Character.Level + 5;
        w.Do("click MainWindow/PCh_Chat/Anchor/Window/b2");
        w.Until("[window] PC2_Chat");
        w.Do("click PC2_Chat/Anchor/Window/tabs/t7");
        w.Do("type PC2_Chat/Anchor/Window/input/ss1 ug " + level);
        w.Do("click PC2_Chat/Anchor/Window/b1");
        w.Until(Head + "l3 \"" + level + "\"");
        w.Until("PLU_LevelUP/Anchor/Window/Label \"Level up!\"");
        Assert.Equal(level, w.Character.Level);
        w.Do("click PC2_Chat/Anchor/Window/b2");
        w.Do("wait 2.5");
        Assert.DoesNotContain("[window] PLU_LevelUP", w.Screen);
    }

    [Fact]
    public void Y2_GmVipAndEnergy_ShowInTheHead()
    {
        // The current values, restored at the end for the other tests of the shared character.
        uint vip = GameServer.Accounts.Shared.Find(w.AccountName).VipLevel, energy = w.Character.Energy;
        w.Do("click MainWindow/PCh_Chat/Anchor/Window/b2");
        w.Until("[window] PC2_Chat");
        w.Do("click PC2_Chat/Anchor/Window/tabs/t7");
        w.Do("type PC2_Chat/Anchor/Window/input/ss1 vip 3");
        w.Do("click PC2_Chat/Anchor/Window/b1");
        w.Until(Head + "b_vip \"3\"");
        w.Do("type PC2_Chat/Anchor/Window/input/ss1 energy 55");
        w.Do("click PC2_Chat/Anchor/Window/b1");
        w.Until(Head + "rl5 \"55/100\"");
        Assert.Equal(3u, GameServer.Accounts.Shared.Find(w.AccountName).VipLevel);
        Assert.Equal(55u, w.Character.Energy);
        // Both values go back, and the test waits for the energy label to show the old value.
        w.Do("type PC2_Chat/Anchor/Window/input/ss1 vip " + vip);
        w.Do("click PC2_Chat/Anchor/Window/b1");
        w.Do("type PC2_Chat/Anchor/Window/input/ss1 energy " + energy);
        w.Do("click PC2_Chat/Anchor/Window/b1");
        w.Until(Head + "rl5 \"" + energy + "/100\"");
        w.Do("click PC2_Chat/Anchor/Window/b2");
        w.Do("wait 0.5");
    }
}

/// <summary>A6: a client whose ADIDConfig has LKUser false (a data copy) logs in through the platform SDK.</summary>
public sealed class SystemSdkLoginTests : System.IDisposable
{
    readonly GameServer.ServerHost mHost;
    readonly FreshPlayer.DataCopy mData;
    readonly FreshPlayer mPlayer;

    public SystemSdkLoginTests()
    {
        GameServer.Accounts.Shared.Clear();
        mHost = GameServer.ServerHost.Start(Data.Root);
        mData = new FreshPlayer.DataCopy("systemsdk-", mHost.LoginAddress);
        string adid = System.IO.Path.Combine(mData.Root, "Resources", "ADIDConfig.xml");
        // With LKUser false the client uses the platform SDK's native sign-in instead of its own
        // account form.
        System.IO.File.WriteAllText(adid, System.IO.File.ReadAllText(adid).Replace("<LKUser>true</LKUser>", "<LKUser>false</LKUser>"));
        mPlayer = new FreshPlayer(mData.Root);
        Assert.True(mPlayer.Until("PLo_Login", 30f), mPlayer.Report());
        Do("wait 1");
    }

    public void Dispose()
    {
        mPlayer.Dispose();
        mHost.Dispose();
        mData.Dispose();
    }

    void Do(string command)
    {
        Assert.True(mPlayer.Do(command), command + " failed\n" + mPlayer.Report());
    }

    void Until(string text)
    {
        Assert.True(mPlayer.Until(text, 10f), "\"" + text + "\" not on screen\n" + mPlayer.Report());
    }

    [Fact]
    public void A6_PlatformSdkLogin_ANameSignedInOnTheNativeScreenReachesCharacterCreation()
    {
        // In this configuration choose/b3 opens the native sign-in box.
        Do("click PLo_Login/Anchor_Login/Window/choose/b3");
        Until("[native box] Sign in");
        Assert.DoesNotContain("[window] PLd_Loading", mPlayer.Screen);

        // The harmless mistake: no name typed; the sign-in asks again and nobody logs in.
        Do("native \"Sign in\"");
        Until("Name: (a name is needed)");
        // The empty attempt created no account on the server.
        Assert.Null(GameServer.Accounts.Shared.Find("Mira"));

        Do("type native Mira");
        Do("native \"Sign in\"");
        Until("[window] PCP_CharCreate");
        Assert.DoesNotContain("[native box]", mPlayer.Screen);
        GameServer.Account a = GameServer.Accounts.Shared.Find("Mira");
        Assert.NotNull(a);
        // An SDK sign-in makes a regular account, not a guest.
        Assert.False(a.Guest);
        Assert.Equal(1, GameServer.GameService.ConnectionsOf("Mira"));
    }
}
