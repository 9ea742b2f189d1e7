/*
 * Item classification values compared with an item sheet's ItemClass.
 */
public enum ItemClassify
{
    ECIC_EQUIP = 0,
}
