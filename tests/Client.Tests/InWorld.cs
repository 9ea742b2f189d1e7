using System;
using GameServer;
using Xunit;

/// <summary>A client that logged in and entered the world on the stand-in server, shared by the tests of one class (an
/// xunit class fixture): the server and the player start once, each test leaves the screen as it found it.</summary>
public sealed class InWorld : IDisposable
{
    const string Login = "PLo_Login/Anchor_Login/Window/";
    const string Create = "PCP_CharCreate/Anchor/Window/";
    const string Select = "PCP_CharSelect/Anchor/Window/";
    const string Erase = "\b\b\b\b\b\b\b\b\b\b\b\b\b\b\b\b";

    public readonly ServerHost Host;
    public readonly FreshPlayer.DataCopy Data;
    public readonly FreshPlayer Player;
    public readonly string AccountName;
    readonly bool mOwnsHost;

    public InWorld() : this("player1", "Arden") { }

    /// <summary>Starts the server (or joins host when given: a second client on the same server) and a player that
    /// enters the world as a new account's new character.</summary>
    internal InWorld(string account, string character, ServerHost host = null, Action<string> editData = null)
    {
        if (host == null) Accounts.Shared.Clear();
        mOwnsHost = host == null;
        Host = host ?? ServerHost.Start(global::Data.Root);
        Data = new FreshPlayer.DataCopy("inworld-", Host.LoginAddress);
        if (editData != null) editData(Data.Root);
        Player = new FreshPlayer(Data.Root);
        AccountName = account;
        Assert.NotNull(Accounts.Shared.Register(account, Accounts.HashPassword(account, "secret1"), false));
        Until("PLo_Login", 30f);
        Do("wait 1");
        Do("click " + Login + "choose/b3");
        Do("type " + Login + "denglu/AccountInput/ss2 " + Erase + account);
        Do("type " + Login + "denglu/PasswdInput/ss2 " + Erase + "secret1");
        Do("click " + Login + "denglu/b3");
        Until("PCP_CharCreate");
        Do("wait 1");
        Do("click " + Create + "lv1/$b_ok");
        Do("type " + Create + "lv_name/Nameinput/ss1 " + Erase + character);
        Do("wait 1.1");
        Do("click " + Create + "lv_name/$b_enter");
        Until(Select + "lv1/item(Clone)/$rcname \"" + character + "\"");
        Do("wait 1");
        Do("click " + Select + "lv3/$b_ok");
        Until("[window] MainWindow", 20f);
        Do("wait 1");
    }

    /// <summary>The account's character on the server.</summary>
    public Character Character { get { return Accounts.Shared.Find(AccountName).Characters[0]; } }

    public string Screen { get { return Player.Screen; } }

    public void Until(string text, float seconds = 10f)
    {
        Assert.True(Player.Until(text, seconds), "\"" + text + "\" not on screen\n" + Player.Report());
    }

    public void Do(string command)
    {
        Assert.True(Player.Do(command), command + " failed\n" + Player.Report());
    }

    public void Shows(string text)
    {
        Assert.True(Player.Screen.Contains(text), "\"" + text + "\" not on screen\n" + Player.Report());
    }

    public void Dispose()
    {
        Player.Dispose();
        Data.Dispose();
        if (mOwnsHost) Host.Dispose();
    }
}
