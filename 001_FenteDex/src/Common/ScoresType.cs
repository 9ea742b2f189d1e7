/*
 * Kinds of score (bar) of a character; the value is also the index of the CHARACTER_INFO:SCORESn
 * branch (ScoresManager.Init). NB_SocresType and NB_ScoresType both name the count.
 */
namespace Common
{
    public enum ScoresType
    {
        HP = 0,
        MP = 1,
        AP = 2,
        NB_SocresType = 3,
        NB_ScoresType = NB_SocresType,
        SocresType_Health = HP,
    }
}
