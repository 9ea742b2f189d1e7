/*
 * Lock bits of an item's ":LOCKED" leaf (GameItem.HasLock tests them with a mask): the item sits in a
 * polishing work slot.
 */
namespace Common
{
    public enum ItemLockState
    {
        Vitalizing = 1 << 0,
        Enchanting = 1 << 1,
        Evaluate = 1 << 2,
    }
}
