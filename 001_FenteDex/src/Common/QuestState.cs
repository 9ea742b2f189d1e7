/*
 * Values of a mission's ":PREREQ_STATE" leaf as the NPC panel reads them (the same numbers as
 * EQuestState): can be accepted, running, done but not committed.
 */
namespace Common
{
    public enum QuestState
    {
        QuestStatus_Available = 0,
        QuestStatus_Incomplete = 3,
        QuestStatus_Complete = 4,
    }
}
