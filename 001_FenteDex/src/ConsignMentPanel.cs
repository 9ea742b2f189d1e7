/*
 * Consignment window (PCn_Consignment): the market (lv1/t_market) and the player's own listings (lv1/t_mine).
 * The market page asks the server for the goods on sale that match the search text (BOTCHAT:REQUIR_CONSIGNEX) and shows
 * them as UIConsignItem rows (buy with a confirmation); the own page shows ConsignManager's listings with cancel and
 * collect. Listing an item: the unbound items of the bag (PSl_Select "UnBindedItems", GESelectConsign with the bag slot),
 * then its quantity (PIN_InputNum, GENBConsgin) at the price typed in, at most ConsignManager's 10 listings.
 * mSlot is the bag slot of the item being put up for sale; the quantity input window reads the item from it.
 */
using System;
using UnityEngine;
using FenteDex;
using T3MsgHandle;

public class ConsignMentPanel : GameUIPanelBase
{
    /// <summary>
    /// Static, so every instance of the panel shares it. -1 means no item is picked, and
    /// OnConsignQuantity sends nothing while it stays -1; it is reset after a listing is sent and
    /// in OnRemove.
    /// </summary>
    public static int mSlot = -1;

    /// <summary>
    /// Number of entries asked for per search; OnSearchClicked always starts at offset 0, so only
    /// the first 20 matches are requested.
    /// </summary>
    const uint PageSize = 20;

    GameObject mMarketPage;
    GameObject mMinePage;
    UIInput mSearchInput;
    UIInput mPriceInput;
    UILabel mLabelCount;
    UILabel mLabelMineCount;
    ExUIListViewTest mListMarket;
    ExUIListViewTest mListMine;
    /// <summary>
    /// Set only at the end of Awake, after every required child was found and every handler
    /// registered; OnShow and OnRemove do nothing for a panel whose Awake stopped early.
    /// </summary>
    bool mInitLized = false;

    void Awake()
    {
        InitGameUIPanelBase();
        GameUIManager.SetUILayer(gameObject, Common.UILayerLevel.Level_1);
        GameObject windowGo = ObjectCommon.GetChild(gameObject, "Anchor/Window");
        if (windowGo == null)
        {
            // Returning here leaves mInitLized false, so the panel stays inert.
            return;
        }
        mMarketPage = ObjectCommon.GetChild(windowGo, "market");
        mMinePage = ObjectCommon.GetChild(windowGo, "mine");
        mSearchInput = ObjectCommon.GetChildComponent<UIInput>(windowGo, "market/Input/ss1");
        mLabelCount = ObjectCommon.GetChildComponent<UILabel>(windowGo, "market/l_count");
        mListMarket = ObjectCommon.GetChildComponent<ExUIListViewTest>(windowGo, "market/sv/ExUIGrid/ExUIDragPanelContents/list");
        mPriceInput = ObjectCommon.GetChildComponent<UIInput>(windowGo, "mine/Input/ss1");
        mLabelMineCount = ObjectCommon.GetChildComponent<UILabel>(windowGo, "mine/l_count");
        mListMine = ObjectCommon.GetChildComponent<ExUIListViewTest>(windowGo, "mine/sv/ExUIGrid/ExUIDragPanelContents/list");
        ExUITab tabMarket = ObjectCommon.GetChildComponent<ExUITab>(windowGo, "lv1/t_market");
        ExUITab tabMine = ObjectCommon.GetChildComponent<ExUITab>(windowGo, "lv1/t_mine");
        ExUIButton buttonSearch = ObjectCommon.GetChildComponent<ExUIButton>(windowGo, "market/b_search");
        ExUIButton buttonAdd = ObjectCommon.GetChildComponent<ExUIButton>(windowGo, "mine/b_add");
        ExUIButton buttonClose = ObjectCommon.GetChildComponent<ExUIButton>(windowGo, "b_close");
        // The two count labels are not required; the fill methods test them for null instead.
        if (mMarketPage == null || mMinePage == null || mSearchInput == null || mPriceInput == null || mListMarket == null
            || mListMine == null || tabMarket == null || tabMine == null || buttonSearch == null || buttonAdd == null || buttonClose == null)
        {
            return;
        }
        tabMarket.OnClickHandler = OnMarketClicked;
        tabMine.OnClickHandler = OnMineClicked;
        buttonSearch.OnButtonClick = OnSearchClicked;
        buttonAdd.OnButtonClick = OnAddClicked;
        buttonClose.OnButtonClick = OnCloseClicked;

        // These handlers live in the shared event manager, so each must be removed in OnRemove
        // with the same delegate, or it keeps running after the panel is gone.
        ClientEventManager events = RealSingleton<ClientEventManager>.GetInstance();
        events.AddProcessFunction(Common.GameEventID.GEConsignListFlush, OnConsignListFlush);
        // A removal from the market rebuilds the whole market list from ConsignManager, the same
        // as a full flush.
        events.AddProcessFunction(Common.GameEventID.GERemoveConsign, OnConsignListFlush);
        events.AddProcessFunction(Common.GameEventID.GEMyConsignFlus, OnMyConsignFlush);
        events.AddProcessFunction(Common.GameEventID.GEAddMyConsign, OnMyConsignFlush);
        events.AddProcessFunction(Common.GameEventID.GEUpdateMyConsign, OnMyConsignFlush);
        events.AddProcessFunction(Common.GameEventID.GERemoveMyConsign, OnMyConsignFlush);
        events.AddProcessFunction(Common.GameEventID.GESelectConsign, OnSelectConsign);
        events.AddProcessFunction(Common.GameEventID.GENBConsgin, OnConsignQuantity);
        mInitLized = true;
    }

    public override void OnShow()
    {
        if (!mInitLized)
        {
            return;
        }
        // Every show opens the market tab, which also sends a fresh search.
        OnMarketClicked();
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
        // Cleared before the mInitLized test, so a pending item is dropped even for a panel that
        // never finished Awake.
        mSlot = -1;
        if (!mInitLized)
        {
            return;
        }
        // Cleared first so a second OnRemove finds nothing to unregister.
        mInitLized = false;
        ClientEventManager events = RealSingleton<ClientEventManager>.GetInstance();
        // Each line mirrors one registration in Awake; a handler added there needs its removal
        // here.
        events.RemoveProcessFunction(Common.GameEventID.GEConsignListFlush, OnConsignListFlush);
        events.RemoveProcessFunction(Common.GameEventID.GERemoveConsign, OnConsignListFlush);
        events.RemoveProcessFunction(Common.GameEventID.GEMyConsignFlus, OnMyConsignFlush);
        events.RemoveProcessFunction(Common.GameEventID.GEAddMyConsign, OnMyConsignFlush);
        events.RemoveProcessFunction(Common.GameEventID.GEUpdateMyConsign, OnMyConsignFlush);
        events.RemoveProcessFunction(Common.GameEventID.GERemoveMyConsign, OnMyConsignFlush);
        events.RemoveProcessFunction(Common.GameEventID.GESelectConsign, OnSelectConsign);
        events.RemoveProcessFunction(Common.GameEventID.GENBConsgin, OnConsignQuantity);
    }

    void OnMarketClicked()
    {
        mMarketPage.SetActive(true);
        mMinePage.SetActive(false);
        // Switching to the market always sends a new request with the current search text.
        OnSearchClicked();
    }

    void OnMineClicked()
    {
        mMarketPage.SetActive(false);
        mMinePage.SetActive(true);
        // The own page is rebuilt from ConsignManager's cached listings; no request is sent.
        FillMine();
    }

    void OnSearchClicked()
    {
        // A null search text is sent as an empty string.
        MsgTrade.SendRequestConsignList(mSearchInput.text ?? string.Empty, 0, PageSize);
    }

    void OnCloseClicked()
    {
        GameUIManager.instance.ShowWindow("PCn_Consignment", false);
    }

    // 上架: the unbound items of the bag
    void OnAddClicked()
    {
        // The listing limit and the price are checked before the selection window opens, so no
        // item is picked for a listing that could not be sent.
        if (!Singleton<ConsignManager>.GetInstance().CanConsignMore())
        {
            RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("CONSIGN_MAX_NB");
            return;
        }
        if (GetPrice() <= 0)
        {
            RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("CONSIGN_NO_PRICE");
            return;
        }
        System.Collections.Generic.List<string> args = new System.Collections.Generic.List<string>();
        // The selection window receives the name of the enum member, not its number.
        args.Add(UIItemSelect.TItemSelectType.UnBindedItems.ToString());
        GameUIManager.instance.ShowWindow("PSl_Select", true, args);
    }

    int GetPrice()
    {
        int price = 0;
        // TryParse fails on empty, non-numeric or out-of-range text ("abc", "3000000000"), which
        // counts as no price; a negative number parses but the callers reject anything <= 0.
        if (!int.TryParse(mPriceInput.text, out price))
        {
            return 0;
        }
        return price;
    }

    void OnSelectConsign(ClientEvent eve)
    {
        // A selection that arrives while this panel is not active starts no listing.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        // The choice is the item's place in the bag view; the quantity window and the server take its slot.
        int index = -1;
        // If the event carries no parameter, index stays -1.
        eve.GetParameter<int>(ref index, 0);
        mSlot = InventoriesManager.instance.GetItemSlot(Common.TInventory.Bag, index);
        System.Collections.Generic.List<string> args = new System.Collections.Generic.List<string>();
        // The input window gets the name of GENBConsgin, the event this panel handles with
        // OnConsignQuantity.
        args.Add(Common.GameEventID.GENBConsgin.ToString());
        GameUIManager.instance.ShowWindow("PIN_InputNum", true, args);
    }

    void OnConsignQuantity(ClientEvent eve)
    {
        uint quantity = 0;
        // ClientEvent converts another numeric parameter type to uint; with no parameter quantity
        // stays 0 and nothing is sent.
        eve.GetParameter<uint>(ref quantity, 0);
        // The price is read again here, so a price changed after the item was picked is the one
        // sent.
        int price = GetPrice();
        // If any value is missing, mSlot is kept, so a later quantity can still list the same
        // item.
        if (mSlot < 0 || quantity == 0 || price <= 0)
        {
            return;
        }
        // mSlot is non-negative here, so the cast to uint keeps its value.
        MsgTrade.SendAddConsign((uint)mSlot, quantity, price);
        // Cleared so a repeated quantity event cannot list the same slot twice.
        mSlot = -1;
    }

    void OnConsignListFlush(ClientEvent eve)
    {
        ConsignManager manager = Singleton<ConsignManager>.GetInstance();
        // The list is cleared and rebuilt on every flush or removal; rows keep no state of their
        // own.
        mListMarket.Clear();
        for (int i = 0; i < manager.mConsignList.Count; ++i)
        {
            UIConsignItem item = mListMarket.AddElmToList<UIConsignItem>();
            item.FillData(manager.mConsignList[i]);
        }
        if (mLabelCount != null)
        {
            // Rows shown over ConsignManager's mConsignCount: with 20 rows and a count of 57 the
            // label reads "20/57".
            mLabelCount.text = manager.mConsignList.Count + "/" + manager.mConsignCount;
        }
    }

    void OnMyConsignFlush(ClientEvent eve)
    {
        FillMine();
    }

    void FillMine()
    {
        ConsignManager manager = Singleton<ConsignManager>.GetInstance();
        mListMine.Clear();
        for (int i = 0; i < manager.mMyConsignList.Count; ++i)
        {
            UIMyConsignItem item = mListMine.AddElmToList<UIMyConsignItem>();
            item.FillData(manager.mMyConsignList[i]);
        }
        if (mLabelMineCount != null)
        {
            // The divisor is the fixed limit of 10 listings: 3 listings read "3/10".
            mLabelMineCount.text = manager.mMyConsignList.Count + "/10";
        }
    }
}

/// <summary>One of the player's own listings: name, quantity, price, on sale or sold; cancel while on sale, collect the
/// proceeds once sold.</summary>
class UIMyConsignItem : EXUIListItemTest
{
    ExUIRichLabel mRLabelName;
    UILabel mLabelQuantity;
    ExUIRichLabel mRLabelPrice;
    UILabel mLabelState;
    GameObject mButtonCancel;
    GameObject mButtonCollect;
    /// <summary>
    /// Set by FillData and sent by both buttons; it stays 0 until a non-null listing is filled in.
    /// </summary>
    ulong mConsignId;

    public override void Init(GameObject obj)
    {
        base.Init(obj);
        mRLabelName = ObjectCommon.GetChildComponent<ExUIRichLabel>(obj, "rl2");
        mLabelQuantity = ObjectCommon.GetChildComponent<UILabel>(obj, "l1");
        mRLabelPrice = ObjectCommon.GetChildComponent<ExUIRichLabel>(obj, "rl1");
        mLabelState = ObjectCommon.GetChildComponent<UILabel>(obj, "l4");
        ExUIButton cancel = ObjectCommon.GetChildComponent<ExUIButton>(obj, "b_cancel");
        ExUIButton collect = ObjectCommon.GetChildComponent<ExUIButton>(obj, "b_collect");
        // Either button may be absent; its field then stays null and is passed as null to
        // SetObjActive.
        if (cancel != null)
        {
            cancel.OnButtonClick = OnCancelClicked;
            mButtonCancel = cancel.gameObject;
        }
        if (collect != null)
        {
            collect.OnButtonClick = OnCollectClicked;
            mButtonCollect = collect.gameObject;
        }
    }

    public void FillData(MyConsign consign)
    {
        if (consign == null)
        {
            // A null listing leaves the row showing its previous data and id.
            return;
        }
        mConsignId = consign._ConsignId;
        T3Sheets.ItemSheet sheet = SheetManager.GetInstance().GetItemSheet(consign._SheetId);
        if (mRLabelName != null)
        {
            // A sheet id with no item sheet shows an empty name.
            mRLabelName.text = sheet != null ? sheet.GetNameWithColor() : string.Empty;
        }
        if (mLabelQuantity != null)
        {
            mLabelQuantity.text = consign._Quantity.ToString();
        }
        if (mRLabelPrice != null)
        {
            // The price is followed by an inline icon tag of the rich label.
            mRLabelPrice.text = string.Format("{0}{1}", consign._Price.ToString(), "<I=1,30,30>#item_1:bule</I>");
        }
        if (mLabelState != null)
        {
            mLabelState.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal(consign._OnSale ? "consign_on_sale" : "consign_sold");
        }
        // Exactly one button is shown: cancel while the listing is on sale, collect once it is
        // sold.
        ObjectCommon.SetObjActive(mButtonCancel, consign._OnSale);
        ObjectCommon.SetObjActive(mButtonCollect, !consign._OnSale);
    }

    void OnCancelClicked()
    {
        MsgTrade.SendCancelMyConsign(mConsignId);
    }

    void OnCollectClicked()
    {
        MsgTrade.SendHarvestMyConsign(mConsignId);
    }
}
