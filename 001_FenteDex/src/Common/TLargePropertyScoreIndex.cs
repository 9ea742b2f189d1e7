/*
 * Index of a score in another player's information; one per ScoresType.
 */
namespace Common
{
    public enum TLargePropertyScoreIndex
    {
        NB_LARGE_PROPERTY_SCORE = ScoresType.NB_ScoresType,
    }
}
