/*
 * Lists the goods of the Hornor shop type and lets the player pick one and open the buy window for
 * it. Awake wires the buttons and subscribes to goods-selection and shop-info events. It then
 * calls OnShopChanged, which asks the server for the shop when SuperTradeManager holds none yet.
 * When shop data arrives, a GEShopInfoChanged event for this shop type restarts the
 * BetterFillShopInfo coroutine, which rebuilds the list. Selecting a goods item stores its id in
 * the static mGoodsId and shows its tooltip. Buy hands the shop type and that id to
 * SuperBuyPanel's static fields before showing that window.
 */
using System.Collections.Generic;
using UnityEngine;
using T3Sheets;
using FenteDex;


class HornorShopPanel : GameUIPanelBase
{
    /// <summary>
    /// Id of the selected goods, -1 when none. It is static, so every instance shares it and it
    /// outlives the panel.
    /// </summary>
    public static int mGoodsId = -1;

    public const Common.TShopType mShopType = Common.TShopType.Hornor;

    ExUIRichLabel mRLabelToolTip;

    ExUIListViewTest mListViewGoods;

    /// <summary>
    /// Set only once Awake reaches its end, so OnRemove detaches nothing for a panel whose setup
    /// stopped early.
    /// </summary>
    bool mInitLized = false;

    void Awake()
    {

        GameUIManager.SetUILayer(gameObject, Common.UILayerLevel.Level_1);

        GameObject windowGo = ObjectCommon.GetChild(gameObject, "Anchor/Window");

        ExUIButton buttonBuy = ObjectCommon.GetChildComponent<ExUIButton>(windowGo, "b5");
        if (buttonBuy == null)
        {
            return;
        }

        ExUIButton buttonQuitShop = ObjectCommon.GetChildComponent<ExUIButton>(windowGo, "b6");
        if (buttonQuitShop == null)
        {
            return;
        }

        mRLabelToolTip = ObjectCommon.GetChildComponent<ExUIRichLabel>(windowGo, "rl30");
        if (mRLabelToolTip == null)
        {
            return;
        }

        mListViewGoods = ObjectCommon.GetChildComponent<ExUIListViewTest>(windowGo, "sv/ExUIGrid/ExUIDragPanelContents/list_acc");
        if (mListViewGoods == null)
        {
            return;
        }

        buttonBuy.OnButtonClick = OnButtonBuyClicked;
        buttonQuitShop.OnButtonClick = OnButttonQuitClicked;

        // Registered here and removed in OnRemove. GESelectGoods arrives from the list items' tab
        // clicks.
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GESelectGoods, OnGoodsSelect);
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEShopInfoChanged, OnShopInfoChanged);

        mInitLized = true;

        OnShopChanged();
    }

    public override void OnClose()
    {

    }

    public override void OnShow()
    {
    }

    public override void OnRemove()
    {
        if (!mInitLized)
        {
            return;
        }

        GameUIManager.SetUILayer(gameObject, Common.UILayerLevel.Level_1);

        GameObject windowGo = ObjectCommon.GetChild(gameObject, "Anchor/Window");

        ExUIButton buttonBuy = ObjectCommon.GetChildComponent<ExUIButton>(windowGo, "b5");

        ExUIButton buttonQuitShop = ObjectCommon.GetChildComponent<ExUIButton>(windowGo, "b6");

        mInitLized = false;

        buttonBuy.OnButtonClick = null;
        buttonQuitShop.OnButtonClick = null;

        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GESelectGoods, OnGoodsSelect);
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GEShopInfoChanged, OnShopInfoChanged);
    }
    void OnButtonBuyClicked()
    {
        SuperBuyPanel.mShopType = Common.TShopType.Hornor;
        // SuperBuyPanel reads these static fields in its OnShow, so they must be set before the
        // window is shown.
        SuperBuyPanel.mGoodsId = mGoodsId;
       
        GameUIManager.instance.ShowWindow("PMB_MallBuy", true);
    }

    void OnButttonQuitClicked()
    {
        GameUIManager.instance.ShowWindow("PHS_HorShop", false);
    }

    void OnGoodsSelect(ClientEvent eve)
    {
        // Parameter 0 is the goods id pushed by the clicked list item.
        eve.GetParameter<int>(ref mGoodsId, 0);

        CSuperGoods goods = Singleton<SuperTradeManager>.GetInstance().GetGoods(mShopType, mGoodsId);
        if (goods == null)
        {
            return;
        }

        ItemSheet iSheet = SheetManager.GetInstance().GetItemSheet(goods._GoodsSheet);
        if (iSheet == null)
        {
            return;
        }

        mRLabelToolTip.text = iSheet.GetDefaultToolTip();
    }

    void OnShopInfoChanged(ClientEvent eve)
    {
        int shopType = 0;
        eve.GetParameter<int>(ref shopType, 0);
        // Events for other shop types are ignored. For this type the fill is stopped and
        // restarted, so only one rebuild runs at a time.
        if (shopType == (int)HornorShopPanel.mShopType)
        {
            StopCoroutine("BetterFillShopInfo");
            StartCoroutine("BetterFillShopInfo");
        }
    }

    void OnShopChanged()
    {
        mGoodsId = -1;

        mRLabelToolTip.text = string.Empty;

        mListViewGoods.Clear();

        CSuperShop shop = Singleton<SuperTradeManager>.GetInstance().GetShop(Common.TShopType.Hornor);

        // Without cached data, a request is sent and the list stays empty. The reply reaches this
        // panel as GEShopInfoChanged.
        if (shop == null)
        {//apply shop
            T3MsgHandle.MsgTrade.SendRequireShop(Common.TShopType.Hornor);
            return;
        }


        // Name-based Stop/StartCoroutine is used because Unity can stop by name only coroutines
        // that were started by name.
        StopCoroutine("BetterFillShopInfo");
        StartCoroutine("BetterFillShopInfo");
    }

    System.Collections.IEnumerator BetterFillShopInfo()
    {
        mListViewGoods.Clear();

        CSuperShop shop = Singleton<SuperTradeManager>.GetInstance().GetShop(Common.TShopType.Hornor);

        if (shop == null)
        {
            yield break;
        }

        for (int i = 0; i < shop._SuperGoodList.Count; ++i)
        {
            CSuperGoods goods = shop._SuperGoodList[i];
 
            if (goods == null)
            {
                continue;
            }

            SuperGoodsItem item = mListViewGoods.AddElmToList<SuperGoodsItem>();
            item.Fill(goods);

            // Yields after each odd index, so items are added two per frame: indices 0 and 1, then
            // 2 and 3, and so on.
            if ((i % 2) == 1)
            {
                yield return 0;
            }
        }
    }
}
