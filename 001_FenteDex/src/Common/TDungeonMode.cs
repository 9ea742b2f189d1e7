/*
 * Dungeon mode of a dungeon sheet (an int); the member's name is the key of its display string.
 */
namespace Common
{
    public enum TDungeonMode
    {
        Normal = 0,
        Elite,
    }
}
