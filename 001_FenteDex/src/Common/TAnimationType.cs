/*
 * Animation channels of a character: MOVE is the body state (stand, run ...), ACTION the attack or
 * cast layered on it.
 */
namespace Common
{
    public enum TAnimationType
    {
        MOVE = 0,
        ACTION = 1,
        NB_ANIMATION_TYPE = 2,
    }
}
