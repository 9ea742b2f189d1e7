/*
 * Values of a mission's ":PREREQ_STATE" leaf as QuestManager reads them (the same numbers as
 * EQuestState).
 */
namespace Common
{
    public enum EMissionState
    {
        unavaliable = 0,
        avaliable = 1,
        accepted = 3,
        completable = 4,
    }
}
