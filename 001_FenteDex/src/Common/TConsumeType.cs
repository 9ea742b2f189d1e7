/*
 * Currency or resource a virtual-item consume entry spends (VItemManager). Values stay below 15,
 * the size of the exchange-rate table.
 */
namespace Common
{
    public enum TConsumeType
    {
        None = 0,
        BoundMoney,
        UnBoundYuanBao,
        BoundYuanBao,
        LingQi,
        ZhenQi,
        YouQingPoints,
        Energy,
        Horn,
        Time,
    }
}
