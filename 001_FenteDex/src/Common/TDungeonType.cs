/*
 * Kind of the running dungeon. DUNGN statistics send it as a uint; values from 6 up are read as
 * Unknown.
 */
namespace Common
{
    public enum TDungeonType
    {
        TeamPvE = 0,
        SinglePvP,
        SingleGameble,
        PetHouse,
        Unknown = 6,
    }
}
