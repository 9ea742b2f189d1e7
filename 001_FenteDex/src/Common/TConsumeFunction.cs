/*
 * What a virtual-item consumption pays for; the index of VItemManager's table (below 1024).
 * Vitalize1 is followed by one function per item soul (Vitalize1 + soul index).
 */
namespace Common
{
    public enum TConsumeFunction
    {
        Vitalize1 = 0,
        Enchant = GameItem.ItemSoulCountMax,
        Evaluate,
        GemCompose,
        EnergyValue,
        Respawn,
        PetEnchant,
        PetUpgrate,
    }
}
