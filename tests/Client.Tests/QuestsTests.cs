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

        w.Until("group/t_quest \"Quests\"");
        w.Do("click MainWindow/PCh_Chat/Anchor/Window/group/t_quest");
        w.Until("[window] PTa_Task");
        w.Until("The Elder's Summons");
        w.Do("wait 1");
        w.Shows("Boar Hunt");
        w.Do("click " + Task + "t_not");
        w.Until("A Letter for the Guard");
        w.Do("click " + Task + "pack/b_quxiao");
        Assert.DoesNotContain("[window] PTa_Task", w.Screen);
        Assert.Equal(new uint[] { 4001, 4004, 0, 0, 0, 0, 0, 0 }, w.Character.QuestSlots);
    }
}
