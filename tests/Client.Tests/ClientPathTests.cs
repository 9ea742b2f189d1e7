/*
 * Every test builds its own world in the constructor and tears it down in Dispose. The shared
 * account store is emptied, a server host starts on the data root, a data copy is made for the
 * host's login address, and a fresh player runs on that copy until the login window shows. Until,
 * Do and Shows turn a timed-out wait, a failed command or a missing screen text into an assertion
 * that carries the player's report. LogIn, CreateCharacter, EnterWorld and Dismiss chain these
 * into the steps the tests share, and server state is checked through Accounts.Shared and
 * GameService.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using GameServer;
using Xunit;

// The account and character jobs from the client's side: log in, create and select a character, enter the world,
// and the ways back out. The client runs as a plain start runs it (FreshPlayer: the headless player in a fresh load
// of the client, frames in pace with the clock) against the stand-in server in this process, on a copy of the data
// folder whose server list is the test server's. Each test is one job, driven through the player's commands as a
// person at the device would.
public sealed class ClientPathTests : IDisposable
{
    const string Login = "PLo_Login/Anchor_Login/Window/";
    const string Create = "PCP_CharCreate/Anchor/Window/";
    const string Select = "PCP_CharSelect/Anchor/Window/";
    const string Prompt = "PPR_Prompt/Anchor/Window/";
    /// <summary>
    /// Sixteen backspaces go before every typed text, so a field holding up to sixteen characters
    /// is emptied before the new text goes in.
    /// </summary>
    const string Erase = "\b\b\b\b\b\b\b\b\b\b\b\b\b\b\b\b";

    readonly ServerHost mHost;
    readonly FreshPlayer.DataCopy mData;
    readonly FreshPlayer mPlayer;

    public ClientPathTests()
    {
        // The store is process-wide, so it is emptied first: each test starts with no accounts and
        // can register "tester" again.
        Accounts.Shared.Clear();
        mHost = ServerHost.Start(Data.Root);
        // The copy needs the host's login address, so it can only be made after the host has
        // started.
        mData = new FreshPlayer.DataCopy("clientpath-", mHost.LoginAddress);
        mPlayer = new FreshPlayer(mData.Root);
        // The first load of the client gets 30 seconds, and a further second passes before any
        // input.
        Until("PLo_Login", 30f);
        Do("wait 1");
    }

    /// <summary>
    /// The player is disposed first, then the host, then the data copy the player was started from.
    /// </summary>
    public void Dispose()
    {
        mPlayer.Dispose();
        mHost.Dispose();
        mData.Dispose();
    }

    /// <summary>
    /// Waits up to the given seconds (10 by default) for the text, and fails with the player's
    /// report if it never shows.
    /// </summary>
    void Until(string text, float seconds = 10f)
    {
        Assert.True(mPlayer.Until(text, seconds), "\"" + text + "\" not on screen\n" + mPlayer.Report());
    }

    void Do(string command)
    {
        Assert.True(mPlayer.Do(command), command + " failed\n" + mPlayer.Report());
    }

    void Shows(string text)
    {
        Assert.True(mPlayer.Screen.Contains(text), "\"" + text + "\" not on screen\n" + mPlayer.Report());
    }

    /// <summary>
    /// An empty text leaves only the erase run, which clears the field; C1 relies on this for its
    /// empty-name case.
    /// </summary>
    void Type(string path, string text)
    {
        Do("type " + path + " " + Erase + text);
    }

    /// <summary>
    /// The account goes straight into the shared store with the hash of name and password; a null
    /// from Register fails the test.
    /// </summary>
    static void NewAccount(string name, string password)
    {
        Assert.NotNull(Accounts.Shared.Register(name, Accounts.HashPassword(name, password), false));
    }

    /// <summary>
    /// Opens the login form, fills both fields and submits, but does not wait for the outcome;
    /// callers follow with their own Until.
    /// </summary>
    void LogIn(string name, string password)
    {
        Do("click " + Login + "choose/b3");
        Type(Login + "denglu/AccountInput/ss2", name);
        Type(Login + "denglu/PasswdInput/ss2", password);
        Do("click " + Login + "denglu/b3");
    }

    void CreateCharacter(string name)
    {
        Until("PCP_CharCreate");
        Do("wait 1");
        Do("click " + Create + "lv1/$b_ok");
        Type(Create + "lv_name/Nameinput/ss1", name);
        Do("wait 1.1");
        Do("click " + Create + "lv_name/$b_enter");
        // Creation counts as done only when the select screen lists the new name.
        Until(Select + "lv1/item(Clone)/$rcname \"" + name + "\"");
    }

    void EnterWorld()
    {
        Do("wait 1");
        Do("click " + Select + "lv3/$b_ok");
        // Entering the world may take up to 20 seconds.
        Until("[window] MainWindow", 20f);
        Do("wait 1");
    }

    void Dismiss()
    {
        Do("wait 0.5");
        Do("click " + Prompt + "b1");
    }

    /// <summary>
    /// The device prefs file of the data copy is read again on each access, so A9 sees it both
    /// before and after quit.
    /// </summary>
    string Prefs { get { return File.ReadAllText(Path.Combine(mData.Root, "Device", "PlayerPrefs.txt")); } }

    [Fact]
    public void A3_LogInWithAccountAndPasswordReachesCharacterCreation()
    {
        NewAccount("tester", "secret1");
        LogIn("tester", "wrong99");
        Until("The account or the password is wrong.");
        // A wrong password must keep the client on the login screen and leave the account with no
        // connection on the server.
        Assert.DoesNotContain("PCP_", mPlayer.Screen);
        Assert.Equal(0, GameService.ConnectionsOf("tester"));

        Dismiss();
        Type(Login + "denglu/PasswdInput/ss2", "secret1");
        Do("click " + Login + "denglu/b3");
        Until("[window] PCP_CharCreate");
        Assert.DoesNotContain("[window] PLo_Login", mPlayer.Screen);
        Assert.Equal(1, GameService.ConnectionsOf("tester"));
    }

    [Fact]
    public void A4_QuickRegisterFillsTheRegistrationFormWithTheNewGuest()
    {
        Do("click " + Login + "choose/b2");
        Until(Login + "zhuce/b1");
        // Quick register fills the account field with a generated name; the quoted value is
        // captured and looked up in the store.
        Match m = Regex.Match(mPlayer.Screen, Regex.Escape(Login) + "zhuce/AccountInput/ss2 \"([^\"]+)\"");
        Assert.True(m.Success, mPlayer.Report());
        Account guest = Accounts.Shared.Find(m.Groups[1].Value);
        Assert.NotNull(guest);
        Assert.True(guest.Guest);
        Match pw = Regex.Match(mPlayer.Screen, Regex.Escape(Login) + "zhuce/PasswdInput/ss2 \"([^\"]+)\"");
        Assert.True(pw.Success);
        Shows(Login + "zhuce/PasswdInput1/ss2 \"" + pw.Groups[1].Value + "\"");
        // The stored hash matches the shown password, so the form displays the real password of
        // the new guest account.
        Assert.Equal(Accounts.HashPassword(guest.Name, pw.Groups[1].Value), guest.PasswordHash);
    }

    [Fact]
    public void A5_RegisterAccountThenTheLoginFormHoldsIt()
    {
        Do("click " + Login + "choose/b2");
        Until(Login + "zhuce/b1");
        Do("wait 0.5");
        Type(Login + "zhuce/AccountInput/ss2", "alice01");
        Type(Login + "zhuce/PasswdInput/ss2", "secret1");
        Type(Login + "zhuce/PasswdInput1/ss2", "secret2");
        Do("click " + Login + "zhuce/b1");
        Until("The two passwords differ.");
        // When the two passwords differ, nothing is registered.
        Assert.Null(Accounts.Shared.Find("alice01"));

        Dismiss();
        Type(Login + "zhuce/PasswdInput1/ss2", "secret1");
        Do("click " + Login + "zhuce/b1");
        Until("The account is registered.");
        Assert.NotNull(Accounts.Shared.Find("alice01"));
        string screen = mPlayer.Screen;
        // After registering, the login form holds the new account and its password, ready to
        // submit.
        Shows(Login + "denglu/AccountInput/ss2 \"alice01\"");
        Shows(Login + "denglu/PasswdInput/ss2 \"secret1\"");

        Dismiss();
        Do("click " + Login + "denglu/b3");
        Until("[window] PCP_CharCreate");
    }

    [Fact]
    public void C1_CreateCharacterChecksTheNameThenListsIt()
    {
        NewAccount("tester", "secret1");
        LogIn("tester", "secret1");
        Until("PCP_CharCreate");
        Do("wait 1");
        Do("click " + Create + "lv1/$b_ok");
        Until(Create + "lv_name/$b_enter");
        // An empty name gives one message and a one-letter name another; neither creates a
        // character.
        Type(Create + "lv_name/Nameinput/ss1", "");
        Do("wait 1.1");
        Do("click " + Create + "lv_name/$b_enter");
        Until("Please enter a name.");
        Dismiss();
        Type(Create + "lv_name/Nameinput/ss1", "x");
        Do("wait 1.1");
        Do("click " + Create + "lv_name/$b_enter");
        Until("The name is too short.");
        Dismiss();
        Assert.Empty(Accounts.Shared.Find("tester").Characters);

        Type(Create + "lv_name/Nameinput/ss1", "Aria");
        Do("wait 1.1");
        Do("click " + Create + "lv_name/$b_enter");
        Until(Select + "lv1/item(Clone)/$rcname \"Aria\"");
        Shows(Select + "lv1/item(Clone)/$rclevel \"Level: 1\"");
        Assert.Equal("Aria", Accounts.Shared.Find("tester").Characters[0].Name);
    }

    [Fact]
    public void C2_SelectCharacterEntersTheWorldWithNameAndLevelOnTheMainWindow()
    {
        NewAccount("tester", "secret1");
        LogIn("tester", "secret1");
        CreateCharacter("Aria");
        EnterWorld();
        string screen = mPlayer.Screen;
        Shows("MainWindow/PPH_PlayerHead/Anchor/Window/l2 \"Aria\"");
        Shows("MainWindow/PPH_PlayerHead/Anchor/Window/l1 \"1\"");
        Assert.DoesNotContain("PCP_CharSelect", screen);
    }

    [Fact]
    public void C3_DeleteCharacterAfterConfirming()
    {
        NewAccount("tester", "secret1");
        LogIn("tester", "secret1");
        CreateCharacter("Aria");
        Do("wait 1");
        // Deleting the only character asks for confirmation and then falls back to character
        // creation.
        Do("click " + Select + "lv3/$b_delect");
        Until("Delete this character?");
        Do("wait 0.5");
        Do("click PAF_Affirm/Anchor/Window/b2");
        Until("[window] PCP_CharCreate");
        Assert.DoesNotContain("PCP_CharSelect", mPlayer.Screen);
        Assert.Empty(Accounts.Shared.Find("tester").Characters);
    }

    [Fact]
    public void C4_BackFromCharacterSelectGoesToTheLoginScreen()
    {
        NewAccount("tester", "secret1");
        LogIn("tester", "secret1");
        CreateCharacter("Aria");
        Do("wait 1");
        Do("click " + Select + "lv4/$b_back");
        Until(Login + "choose/b3");
        Assert.DoesNotContain("PCP_CharSelect", mPlayer.Screen);
        Do("wait 1");
        // Going back to login must close the account's connection; the one-second wait gives the
        // server time to notice.
        Assert.Equal(0, GameService.ConnectionsOf("tester"));
    }

    [Fact]
    public void W1_ArriveOnTheStartMap()
    {
        NewAccount("tester", "secret1");
        LogIn("tester", "secret1");
        CreateCharacter("Aria");
        EnterWorld();
        Until("PRa_Radar/Anchor_Bottom/Window/o/l2 \"10, 10\"");
        Shows("PRa_Radar/Anchor_Bottom/Window/o/l1 \"Start Village\"");
        Assert.DoesNotContain("PLS_LoadScene", mPlayer.Screen);
    }

    [Fact]
    public void A7_ReconnectAfterTheServerDropsTheConnection()
    {
        NewAccount("tester", "secret1");
        LogIn("tester", "secret1");
        CreateCharacter("Aria");
        EnterWorld();
        // Drop returns how many connections it cut; exactly one is expected for the single client.
        Assert.Equal(1, GameService.Drop("tester"));
        Until("The connection to the server was lost.");
        Do("wait 0.5");
        Do("click " + Prompt + "b1");
        // Five seconds are given for the client to reconnect on its own; afterwards no prompt
        // remains and the account has one connection again.
        Do("wait 5");
        string screen = mPlayer.Screen;
        Assert.DoesNotContain("[window] PPR_Prompt", screen);
        Shows("MainWindow/PPH_PlayerHead/Anchor/Window/l2 \"Aria\"");
        Assert.Equal(1, GameService.ConnectionsOf("tester"));
    }

    [Fact]
    public void A8_ReturnToLoginFromTheHelpHubLogsInAgain()
    {
        NewAccount("tester", "secret1");
        LogIn("tester", "secret1");
        CreateCharacter("Aria");
        EnterWorld();
        Do("click MainWindow/PMe_menu/Anchor1/Window/it9/b1");
        Until("[window] PH2_HelpPanel");
        Do("wait 0.5");
        // The help hub's b8 leads back to character select, and the account keeps its single
        // connection.
        Do("click PH2_HelpPanel/Anchor/Window/b_help/b8");
        Until("[window] PCP_CharSelect", 30f);
        Assert.DoesNotContain("[window] MainWindow", mPlayer.Screen);
        Assert.Equal(1, GameService.ConnectionsOf("tester"));
    }

    [Fact]
    public void A9_QuitLeavesTheGameAndForgetsAnUnsavedPassword()
    {
        NewAccount("tester", "secret1");
        Do("click " + Login + "choose/b3");
        // rb1 turns off remembering the password, which the screen shows as "[ ]".
        Do("click " + Login + "denglu/rb1");
        Shows(Login + "denglu/rb1 [ ]");
        Type(Login + "denglu/AccountInput/ss2", "tester");
        Type(Login + "denglu/PasswdInput/ss2", "secret1");
        Do("click " + Login + "denglu/b3");
        Until("[window] PCP_CharCreate");
        // Before quitting, the prefs hold a password value; after quit the user name stays and
        // T3.PWD is empty.
        Assert.Matches("T3.PWD\t.+", Prefs);
        Do("quit");
        Assert.Matches("T3.USER\ttester", Prefs);
        Assert.Matches("T3.PWD\t(\n|$)", Prefs);
        // Polls up to 50 times at 100 ms, about five seconds, for the server to drop the quitting
        // client.
        for (int i = 0; i < 50 && GameService.ConnectionsOf("tester") > 0; i++) System.Threading.Thread.Sleep(100);
        Assert.Equal(0, GameService.ConnectionsOf("tester"));
    }
}
