/*
 * Gem slot addressing of another character's gem list (CHARACTER_INFO gem entries): the slot's
 * equipment part and its index on that part. The initial values of a read entry are war-equipment
 * gem slots.
 */
public static class ItemDefine
{
    public enum SlotType : uint
    {
        SLOT_TYPE_WAR = 0,
    }

    public enum SlotIndex : uint
    {
        SLOT_INDEX_WAR_GEM = 0,
    }
}
