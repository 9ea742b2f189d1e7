/*
 * Index of a mission's talk branch: talk 0 offers the mission, talk 2 is spoken on commit, NPC talks
 * run from 3 up to MISSIONS__TALK_COUNT.
 */
namespace Common
{
    public enum QuestTalkType
    {
        QuestTalk_Available = 0,
        QuestTalk_Offer = 2,
        QuestTalk_NPC = 3,
    }
}
