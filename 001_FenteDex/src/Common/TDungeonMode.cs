/*
 * Dungeon mode of a dungeon sheet (an int, 1-3 as DungeonPageSelectPanel reads it); the member's name is the key of
 * its display string.
 */
namespace Common
{
    public enum TDungeonMode
    {
        Hunt = 1,
        Treasure = 2,
        Crusade = 3,
    }
}
