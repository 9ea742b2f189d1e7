/*
 * Range of special-property state indices in another player's information: the force and the
 * resistance lists each hold one value per SpecialPropertyStateType from Min up to
 * NB_SPECIAL_PROPERTY.
 */
namespace Common
{
    public enum TSpecialPropertyIndex
    {
        Min = 0,
        NB_SPECIAL_PROPERTY = SpecialPropertyStateType.NB_SpecialProperty,
    }
}
