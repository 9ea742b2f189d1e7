/*
 * Equipment parts that carry gem slots (GEMSLOT:GEMSLOTLISTn:TYPE, a byte). The gem panel builds one
 * tab per value below GemSlotNum.
 */
namespace Common
{
    public enum TGemSlotType
    {
        GemSlotWeapon = 0,
        GemSlotHead,
        GemSlotShield,
        GemSlotNecklace,
        GemSlotChest,
        GemSlotArms,
        GemSlotWristL,
        GemSlotWristR,
        GemSlotFingerL,
        GemSlotFingerR,
        GemSlotLegs,
        GemSlotFeet,
        GemSlotNum,
    }
}
