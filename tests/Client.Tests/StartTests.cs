using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using GameServer;
using Xunit;

// The start of the client against the stand-in server, both in this process, as a plain start runs it: the headless
// player lays out the first scene and runs frames in pace with the clock (the server answers in real time); the client
// reads a copy of the data folder whose server list URL is the test server's, with an empty persistent folder (the
// install step copies the data there). Each test is one job of the start.
public sealed class StartTests : IDisposable
{
    const string Login = "PLo_Login/Anchor_Login/Window/";
    const string Zone = "PZo_Zone/Anchor/Window/sv/ExUIGrid/article/";

    readonly ServerHost mHost;
    readonly FreshPlayer.DataCopy mData;
    FreshPlayer mPlayer;

    public StartTests()
    {
        mHost = ServerHost.Start(Data.Root);
        mData = new FreshPlayer.DataCopy("start-", mHost.LoginAddress);
    }

    public void Dispose()
    {
        if (mPlayer != null) mPlayer.Dispose();
        mHost.Dispose();
        GameServer.Program.ControlCode = GameServer.Program.CC_None;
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
    public void A1_StartUpdatesFromTheServerListAndShowsLoginWithVersions()
    {
        mPlayer = new FreshPlayer(mData.Root);
        Until("Resource: V1.0.0.0", 15f);
        string screen = mPlayer.Screen;
        Assert.Contains("PLo_Login/Anchor_Top/Window/l1 \"Client: V1.0.0\"", screen);
        Assert.Contains(Login + "choose/b1 \"Server One (change)\"", screen);   // the list's recommended shard
        Assert.DoesNotContain("[native box]", screen);
        Assert.True(File.Exists(Path.Combine(mData.Root, "Device", "DataIOS", "FileList.t3lk")), "the install step copied the data");
    }

    [Fact]
    public void A1_ServerSayingTheClientMustUpgradeBringsTheUpgradePrompt()
    {
        GameServer.Program.ControlCode = GameServer.Program.CC_AppForceUpgrade;
        mPlayer = new FreshPlayer(mData.Root);
        Until("-> UpdateCon:ForceUpdateClient:", 15f);
        Do("frames 15");
        Assert.DoesNotContain("PLo_Login", mPlayer.Screen);
    }

    [Fact]
    public void A2_ServerListWindowListsTheShardsAndTheChosenOneShowsOnLogin()
    {
        mPlayer = new FreshPlayer(mData.Root);
        Until("Resource: V1.0.0.0", 15f);
        Do("click " + Login + "choose/b1");
        Until(Login + "fwq/b4");
        Do("click " + Login + "fwq/b4");
        Until("[window] PZo_Zone");
        string screen = mPlayer.Screen;
        Assert.Contains(Zone + "it0 \"Server One\"", screen);
        Assert.Contains(Zone + "it1 \"Server Two\"", screen);
        Assert.Contains(Zone + "it2 \"Server Three\"", screen);
        Do("click " + Zone + "it2");
        Until(Login + "choose/b1 \"Server Three (change)\"");
        Assert.DoesNotContain("PZo_Zone", mPlayer.Screen);
    }
}
