/*
 * Client cache of shop contents received from the server, one CSuperShop per shop type.
 * ReceiveShopInfo reads a shop type from the message and deserializes that shop's name and goods
 * list into that type's slot. It then pushes GEShopInfoChanged with the type so open panels can
 * rebuild. GetShop and GetGoods look entries up by shop type and goods id. They return null for
 * out-of-range types, shops not yet received, or unknown ids.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using T3Sheets;
using FenteDex;
using ZenraLix;

class CSuperGoods
{
    public int _ID = 0;
    public uint _GoodsSheet = 0;
    public int _Price = 0;
    public uint _PriceSheet = 0;

    /// <summary>
    /// Field order must match the message layout: id, goods sheet, price, price sheet.
    /// </summary>
    public void Serial(ref BitMemStream stream)
    {
        stream.Serial(ref _ID);
        stream.Serial(ref _GoodsSheet);
        stream.Serial(ref _Price);
        stream.Serial(ref _PriceSheet);
    }
}

class CSuperShop
{
    string _ShopName = null;

    public List<CSuperGoods> _SuperGoodList = new List<CSuperGoods>();

    public void Serial(ref BitMemStream stream)
    {
        stream.Serial(ref _ShopName);
        // Clearing first means a new message replaces the list instead of adding to it. The count
        // read next gives how many goods entries follow.
        _SuperGoodList.Clear();

        uint count = 0;
        stream.Serial(ref count);

        for (uint i = 0; i < count; ++i)
        {
            CSuperGoods goods = new CSuperGoods();
            goods.Serial(ref stream);
            _SuperGoodList.Add(goods);
        }
    }

    /// <summary>
    /// Linear search that returns the first entry with that id, or null.
    /// </summary>
    public CSuperGoods GetGoods(int key)
    {
        for (int i = 0; i < _SuperGoodList.Count; ++i)
        {
            if (_SuperGoodList[i]._ID == key)
            {
                return _SuperGoodList[i];
            }
        }
        return null;
    }
}

class SuperTradeManager : Singleton<SuperTradeManager>
{
    public const int InvalidId = -1;

    /// <summary>
    /// Indexed by shop type value. Each slot stays null until that shop's data arrives.
    /// </summary>
    public CSuperShop[] mShopList = new CSuperShop[(int)Common.TShopType.ShopCount];

    public CSuperGoods GetGoods(Common.TShopType type, int id)
    {
        // Types below Arena, or at or above ShopCount, return null.
        if (type < Common.TShopType.Arena ||
            type >= Common.TShopType.ShopCount)
        {
            return null;
        }

        CSuperShop shop = mShopList[(int)type];
        if (shop == null)
        {
            return null;
        }

        return shop.GetGoods(id);
    }

    public CSuperShop GetShop(Common.TShopType type)
    {
        if (type < Common.TShopType.Arena ||
           type >= Common.TShopType.ShopCount)
        {
            return null;
        }

        return mShopList[(int)type];
    }

    public void ReceiveShopInfo(ref BitMemStream impulse)
    {
        int Type = 0;
        impulse.Serial(ref Type);

        // An out-of-range type returns before the rest of the message is read, and no event is
        // raised.
        if (Type < (int)Common.TShopType.Arena ||
            Type >= (int)Common.TShopType.ShopCount)
        {
            return;
        }

        if (mShopList[Type] == null)
        {
            mShopList[Type] = new CSuperShop();
        }

        mShopList[Type].Serial(ref impulse);

        ClientEvent eve = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (eve != null)
        {
            eve.SetID(Common.GameEventID.GEShopInfoChanged);
            eve.AddParameter(Type);
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(eve);
        }
    }
}
