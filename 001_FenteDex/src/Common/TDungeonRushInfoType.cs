/*
 * First byte of a DUNGN:DUNGEON_RUSH answer; DungeonRushManager.OnImpulseDungeonRushInfo reads the
 * rest by it.
 */
namespace Common
{
    public enum TDungeonRushInfoType : byte
    {
        RushSetting = 0,
        RushBegin,
        RushStart,
        RushFinish,
        RushEnd,
        TaskChangeRespone,
        RushStop,
    }
}
