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
}
