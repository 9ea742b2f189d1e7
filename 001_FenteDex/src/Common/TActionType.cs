/*
 * Kind of timed action shown by the cast bar (USER:ACT_TYPE).
 */
namespace Common
{
    public enum TActionType
    {
        None = 0,
    }
}
