// Quests, NPCs and story (jobs Q1-Q9, N1-N5): one client in the world for the class.
using System;
using GameServer;
using Xunit;

public sealed class QuestsTests : IClassFixture<InWorld>
{
    const string Task = "PTa_Task/Anchor/Window/";
    const string Quest = "PQU_Quest/Anchor/Window/lv1/q_content/";
    readonly InWorld w;

    public QuestsTests(InWorld world)
    {
        w = world;
    }

    [Fact]
    public void Q1_QuestLogListsAcceptedAndOpenQuests()
    {

        OpenLog();
        w.Until("The Elder's Summons");
        w.Do("wait 1");
        w.Shows("Boar Hunt");
        w.Do("click " + Task + "t_not");
        w.Until("A Letter for the Guard");
        w.Do("click " + Task + "pack/b_quxiao");
        Assert.DoesNotContain("[window] PTa_Task", w.Screen);
        Assert.Equal(new uint[] { 4001, 4004, 0, 0, 0, 0, 0, 0 }, w.Character.QuestSlots);
    }

    /// <summary>Opens the quest log from the HUD: the player's head shows the chat panel's buttons, then t_quest.</summary>
    void OpenLog()
    {
        if (!w.Screen.Contains("group/t_quest")) w.Do("click MainWindow/PPH_PlayerHead/Anchor/Window/ss1");
        w.Until("group/t_quest");
        w.Do("click MainWindow/PCh_Chat/Anchor/Window/group/t_quest");
        w.Until("[window] PTa_Task");
    }

    /// <summary>Opens the details of the quest with this title from the quest log.</summary>
    void OpenDetails(string title)
    {
        OpenLog();
        w.Until(title);
        string row = RowOf(title);
        w.Do("click " + row + "/it1/b1");
        w.Until("[window] PQU_Quest");
    }

    string RowOf(string title)
    {
        foreach (string line in w.Screen.Split('\n'))
            if (line.Contains("/l1 \"" + title + "\"")) return line.Trim().Split(' ')[1].Replace("/l1", "");
        throw new Xunit.Sdk.XunitException(title + " not in the log\n" + w.Screen);
    }

    [Fact]
    public void Q2_DetailsShowTitleTextAndButton()
    {
        OpenDetails("The Elder's Summons");
        w.Until(Quest + "l3 \"The village elder waits for news by the well.\"");
        w.Shows(Quest + "l1 \"The Elder's Summons\"");
        // A main quest cannot be abandoned: its button is there but disabled.
        w.Shows(Quest + "b_track \"Abandon\"");
        w.Do("click " + Quest + "b_track");
        w.Do("wait 0.5");
        w.Shows("[window] PQU_Quest");
        Assert.Contains(4001u, w.Character.QuestSlots);
        w.Do("click PQU_Quest/Anchor/Window/lv0/bquit");
        w.Do("wait 0.5");
        Assert.DoesNotContain("[window] PQU_Quest", w.Screen);
        if (w.Screen.Contains("[window] PTa_Task")) w.Do("click " + Task + "pack/b_quxiao");
    }

    [Fact]
    public void Q4_AbandonABranchQuest()
    {
        OpenDetails("Boar Hunt");
        w.Shows(Quest + "b_track \"Abandon\"");
        w.Do("click " + Quest + "b_track");
        w.Do("wait 1");
        Assert.DoesNotContain("[window] PQU_Quest", w.Screen);
        Assert.DoesNotContain("[window] PTa_Task", w.Screen);
        Assert.DoesNotContain(4004u, w.Character.QuestSlots);
        // The quest is open to accept again: the log lists it under "Not accepted" with the way to its giver.
        OpenLog();
        w.Do("click " + Task + "t_not");
        w.Until("Go to Guard Bran");
        w.Shows("Boar Hunt");
        w.Do("click " + Task + "pack/b_quxiao");
    }

    [Fact]
    public void Q3_TrackAQuestFromTheLogAndTheTracker()
    {
        // The HUD tracker shows the accepted main quest's goal with its link.
        w.Until("PQT_QuestTracking/Anchor/Window/b1 \"\\n<S=TextYellow><E=28,1,14,12,0,2,4102>Talk to Elder Rowan</E></S>\"");
        OpenLog();
        w.Until("Talk to Elder Rowan");
        w.Do("wait 0.5");
        w.Do("click " + RowOf("The Elder's Summons") + "/b2");
        w.Do("wait 0.5");
        // The goal link starts the way to the quest's NPC: the log closes.
        Assert.False(w.Screen.Contains("[window] PTa_Task"), w.Player.Report());
        w.Do("click MainWindow/PQT_QuestTracking/Anchor/Window/b1");
        w.Do("wait 0.5");
        Assert.Contains(4001u, w.Character.QuestSlots);
    }
}
