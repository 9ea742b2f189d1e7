/*
 * Sub-command byte of DUNGN:DUNGEON_RUSH.
 */
namespace Common
{
    /// <summary>
    /// The byte base type keeps each value within one byte, so a cast to byte writes it unchanged.
    /// </summary>
    public enum TDungeonRushInfoMsgType : byte
    {
        RUSH_REQUIRE_INFO = 0,
        RUSH_ADD_TASK = 1,
        RUSH_REMOVE_TASK = 2,
        RUSH_START = 3,
        RUSH_FORCE_STOP = 4,
        RUSH_CLEAR_TASKS = 5,
    }
}
