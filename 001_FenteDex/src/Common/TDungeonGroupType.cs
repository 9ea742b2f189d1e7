/*
 * Which dungeon group list the selected dungeon belongs to (DungeonManager.mGroupType).
 */
namespace Common
{
    public enum TDungeonGroupType
    {
        Normal = 0,
        Elite,
        Unknow,
    }
}
