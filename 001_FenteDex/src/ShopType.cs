/*
 * NPC shop branches (a byte on the wire, TRADING:SHOP_NAME). TradeManager keeps one shop branch and
 * one name per value from ShopBegin to ShopCount.
 */
public enum ShopType : byte
{
    ShopBegin = 0,
    ShopCount = 3,
}
