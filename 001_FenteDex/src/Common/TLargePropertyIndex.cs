/*
 * Index of a characteristic in another player's information (ITEM_INFO:CH_SET); one per
 * CharacteristicsType.
 */
namespace Common
{
    public enum TLargePropertyIndex
    {
        NB_LARGE_PROPERTY = CharacteristicsType.NB_Characteristic,
    }
}
