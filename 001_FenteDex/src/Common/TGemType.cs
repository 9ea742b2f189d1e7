/*
 * Property a gem adds (item sheet gemType). UIGemPanel sums gem values into a 10-entry table indexed
 * by this value, so the Property* names are the same ten positions as the names GemSlotManager
 * shows.
 */
namespace Common
{
    public enum TGemType
    {
        PhysicalAttack = 0,
        MagicAttack,
        PhysicalDefence,
        MagicDefence,
        PhysicalDodge,
        MagicDodge,
        PhysicalAccurate,
        MagicAccurate,
        HP,
        MP,

        PropertyPhysicalAttack = PhysicalAttack,
        PropertyMagicAttack = MagicAttack,
        PropertyPhysicalDefence = PhysicalDefence,
        PropertyMagicDefence = MagicDefence,
        PropertyHit = PhysicalDodge,
        PropertyDodge = MagicDodge,
        PropertyParry = PhysicalAccurate,
        PropertyAccurate = MagicAccurate,
        PropertyHp = HP,
        PropertyMagicHit = MP,
    }
}
