/*
 * Values of a mission's ":FINISHED" leaf.
 */
public enum EMissionFinishState
{
    MISSION_FINISH_STATE_YES = 1,
}
