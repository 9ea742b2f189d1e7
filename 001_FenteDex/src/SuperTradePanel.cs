/*
 * Mall window (PMl_Mall): the blue diamond and red diamond shops of SuperTradeManager, one a tab (lv1/t_blue,
 * lv1/t_red). A shop not yet received is asked of the server (BOTCHAT:REQUIRE_SHOP); its goods fill the list of
 * SuperGoodsItem rows; a row's tab selects the goods (GESelectGoods, its tooltip in rl30); b5 buys through SuperBuyPanel
 * (PMB_MallBuy), b6 closes.
 */
using UnityEngine;
using T3Sheets;
using FenteDex;

public class SuperTradePanel : GameUIPanelBase
{
    /// <summary>
    /// These statics keep their values between openings of the window. A mGoodsId of -1 means no
    /// goods is selected, and OnButtonBuyClicked copies both values into SuperBuyPanel.
    /// </summary>
    public static Common.TShopType mShopType = Common.TShopType.BlueDiamond;
    public static int mGoodsId = -1;

    ExUIRichLabel mRLabelToolTip;
    ExUIListViewTest mListViewGoods;
    /// <summary>
    /// Becomes true only when every widget was found and the handlers were registered. OnShow and
    /// OnRemove do nothing while it is false.
    /// </summary>
    bool mInitLized = false;

    void Awake()
    {
        InitGameUIPanelBase();
        GameUIManager.SetUILayer(gameObject, Common.UILayerLevel.Level_1);

        GameObject windowGo = ObjectCommon.GetChild(gameObject, "Anchor/Window");
        ExUIButton buttonBuy = ObjectCommon.GetChildComponent<ExUIButton>(windowGo, "b5");
        ExUIButton buttonQuit = ObjectCommon.GetChildComponent<ExUIButton>(windowGo, "b6");
        ExUITab tabBlue = ObjectCommon.GetChildComponent<ExUITab>(windowGo, "lv1/t_blue");
        ExUITab tabRed = ObjectCommon.GetChildComponent<ExUITab>(windowGo, "lv1/t_red");
        mRLabelToolTip = ObjectCommon.GetChildComponent<ExUIRichLabel>(windowGo, "rl30");
        mListViewGoods = ObjectCommon.GetChildComponent<ExUIListViewTest>(windowGo, "sv/ExUIGrid/ExUIDragPanelContents/list_acc");
        // If any widget is missing, the panel stays inert: no buttons are wired and no events are
        // handled.
        if (buttonBuy == null || buttonQuit == null || tabBlue == null || tabRed == null || mRLabelToolTip == null || mListViewGoods == null)
        {
            return;
        }

        buttonBuy.OnButtonClick = OnButtonBuyClicked;
        buttonQuit.OnButtonClick = OnButtonQuitClicked;
        tabBlue.OnClickHandler = OnBlueClicked;
        tabRed.OnClickHandler = OnRedClicked;

        // These registrations are removed in OnRemove; the two must stay paired, or callbacks
        // would keep reaching a removed panel.
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GESelectGoods, OnGoodsSelect);
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEShopInfoChanged, OnShopInfoChanged);

        mInitLized = true;
    }

    public override void OnShow()
    {
        if (!mInitLized)
        {
            return;
        }
        // Every show resets the window to the blue diamond shop and clears the selection.
        OnShopChanged(Common.TShopType.BlueDiamond);
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
        if (!mInitLized)
        {
            return;
        }
        mInitLized = false;
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GESelectGoods, OnGoodsSelect);
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GEShopInfoChanged, OnShopInfoChanged);
    }

    void OnBlueClicked()
    {
        OnShopChanged(Common.TShopType.BlueDiamond);
    }

    void OnRedClicked()
    {
        OnShopChanged(Common.TShopType.RedDiamond);
    }

    void OnButtonBuyClicked()
    {
        // Nothing opens unless GetGoods finds the selected id in the shop currently shown.
        if (Singleton<SuperTradeManager>.GetInstance().GetGoods(mShopType, mGoodsId) == null)
        {
            return;
        }
        SuperBuyPanel.mShopType = mShopType;
        SuperBuyPanel.mGoodsId = mGoodsId;
        GameUIManager.instance.ShowWindow("PMB_MallBuy", true);
    }

    void OnButtonQuitClicked()
    {
        GameUIManager.instance.ShowWindow("PMl_Mall", false);
    }

    void OnGoodsSelect(ClientEvent eve)
    {
        // Selections reported while the window is hidden are ignored.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        int goodsId = -1;
        eve.GetParameter<int>(ref goodsId, 0);
        CSuperGoods goods = Singleton<SuperTradeManager>.GetInstance().GetGoods(mShopType, goodsId);
        if (goods == null)
        {
            return;
        }
        mGoodsId = goodsId;
        ItemSheet iSheet = SheetManager.GetInstance().GetItemSheet(goods._GoodsSheet);
        if (iSheet != null)
        {
            mRLabelToolTip.text = iSheet.GetDefaultToolTip();
        }
    }

    void OnShopInfoChanged(ClientEvent eve)
    {
        int shopType = 0;
        eve.GetParameter<int>(ref shopType, 0);
        // The list is refilled only when the changed shop is the one on screen; the compare uses
        // the enum's int value.
        if (shopType == (int)mShopType)
        {
            // The running fill is stopped before a new one starts, so two fills never add rows to
            // the list at the same time. Stopping by name works because the fill is always started
            // by name.
            StopCoroutine("BetterFillShopInfo");
            StartCoroutine("BetterFillShopInfo");
        }
    }

    void OnShopChanged(Common.TShopType type)
    {
        mShopType = type;
        mGoodsId = -1;
        mRLabelToolTip.text = string.Empty;
        mListViewGoods.Clear();

        // A shop not yet received is requested from the server and the list stays empty. The fill
        // then runs when GEShopInfoChanged arrives for this shop type.
        if (Singleton<SuperTradeManager>.GetInstance().GetShop(type) == null)
        {
            T3MsgHandle.MsgTrade.SendRequireShop(type);
            return;
        }
        StopCoroutine("BetterFillShopInfo");
        StartCoroutine("BetterFillShopInfo");
    }

    System.Collections.IEnumerator BetterFillShopInfo()
    {
        // The list is cleared again because a restarted fill may follow a partial one.
        mListViewGoods.Clear();
        CSuperShop shop = Singleton<SuperTradeManager>.GetInstance().GetShop(mShopType);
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
            // Yields after each odd index, so about two rows are added per frame. Seven goods take
            // four frames: the yields fall at i = 1, 3 and 5, and i = 6 ends the loop. Skipped
            // null goods still count toward the index parity.
            if ((i % 2) == 1)
            {
                yield return 0;
            }
        }
    }
}
