/*
 * Item class thresholds compared with an item sheet's ItemClass (GameItem marks new items from
 * IC_One upwards).
 */
namespace Common
{
    public enum ItemClass
    {
        IC_One = 1,
        IC_Two,
        IC_Three,
        IC_Four,
        IC_Five,
    }
}
