using Xunit;

/// <summary>System and HUD jobs (issue 8) through the screen, on one client in the world.</summary>
public sealed class SystemTests : IClassFixture<InWorld>
{
    const string Chat = "PC2_Chat/Anchor/Window/";
    readonly InWorld w;

    public SystemTests(InWorld world) { w = world; }

    /// <summary>Opens the chat window from the HUD and types a line on its System tab (a GM command).</summary>
    void Command(string line)
    {
        if (!w.Screen.Contains("[window] PC2_Chat")) w.Do("click MainWindow/PCh_Chat/Anchor/Window/b2");
        w.Until("[window] PC2_Chat");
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
        Command("ug " + (before + 4));
        w.Until(Chat + "lines \"level " + before + " -> " + (before + 4) + "\"");
        w.Until("MainWindow/PPH_PlayerHead/Anchor/Window/l1 \"" + (before + 4) + "\"");
        Assert.Equal(before + 4, w.Character.Level);

        // A harmless mistake: a level that is no number changes nothing.
        Command("ug many");
        w.Until("ug: a level from 1 is needed");
        Assert.Equal(before + 4, w.Character.Level);

        w.Do("click " + Chat + "b2");
        Assert.DoesNotContain("[window] PC2_Chat", w.Screen);
    }

    const string Help = "PH2_HelpPanel/Anchor/Window/";
    const string Settings = "PAb_About/Anchor/Window/";

    void OpenHelp()
    {
        w.Do("click MainWindow/PMe_menu/Anchor1/Window/it9/b1");
        w.Until("[window] PH2_HelpPanel");
    }

    [Fact]
    public void Y4_HelpHub_ShowsVersionsServerAndContacts()
    {
        OpenHelp();
        w.Shows(Help + "l1 \"Client: V1.0.0\"");
        w.Shows(Help + "l3 \"Server: Server One\"");
        w.Shows(Help + "l5 \"QQ group: 100200300\"");
        w.Do("click " + Help + "lv0/bquit");
        Assert.DoesNotContain("[window] PH2_HelpPanel", w.Screen);
    }

    [Fact]
    public void Y1_Settings_ChangedSettingsAreKept()
    {
        OpenHelp();
        w.Do("click " + Help + "b_help/b6");
        w.Until("[window] PAb_About");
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
    readonly GameServer.ServerHost mHost;
    readonly FreshPlayer.DataCopy mData;
    readonly FreshPlayer mPlayer;

    public SystemLoginTests()
    {
        GameServer.Accounts.Shared.Clear();
        mHost = GameServer.ServerHost.Start(Data.Root);
        mData = new FreshPlayer.DataCopy("systemlogin-", mHost.LoginAddress);
        mPlayer = new FreshPlayer(mData.Root);
        Until("PLo_Login", 30f);
        Do("wait 1");
    }

    public void Dispose()
    {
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

    [Fact]
    public void A4_QuickStartRegisterEnter_ReachesCharacterCreation()
    {
        Do("click Quick start");
        Until(Login + "zhuce/b1");
        var m = System.Text.RegularExpressions.Regex.Match(mPlayer.Screen, "zhuce/AccountInput/ss2 \"([^\"]+)\"");
        Assert.True(m.Success, mPlayer.Report());
        string guest = m.Groups[1].Value;
        Do("click Register");
        Until("The account is registered.");
        Assert.False(GameServer.Accounts.Shared.Find(guest).Guest);
        Assert.Contains(Login + "denglu/AccountInput/ss2 \"" + guest + "\"", mPlayer.Screen);
        Do("wait 0.5");
        Do("click PPR_Prompt/Anchor/Window/b1");
        Do("click Enter");
        Until("[window] PCP_CharCreate");
        Assert.Equal(1, GameServer.GameService.ConnectionsOf(guest));

        // The new character: character select, and no loading window left over it.
        Do("wait 1");
        Do("click " + Create + "lv1/$b_ok");
        Do("click " + Create + "lv_name/$b_enter");
        Until(Select + "lv3/$b_ok");
        Do("wait 2");
        Assert.DoesNotContain("[window] PLd_Loading", mPlayer.Screen);
        Assert.Single(GameServer.Accounts.Shared.Find(guest).Characters);
    }
}
