/*
 * Buy dialog for a single shop goods entry, opened with the shop type and goods id that the shop
 * panel put in its static fields. OnShow looks the goods up in SuperTradeManager and fills the
 * name, icon and unit price from item sheets. It sets the maximum quantity from the amount
 * Riches.canAfford returns, capped at 99. Every quantity change, whether from buttons or typed
 * text, goes through trySetValue, which clamps it and refreshes the input field and total price.
 * OK sends the purchase request only for a quantity from 1 to the maximum, then closes.
 */
using System;
using UnityEngine;
using System.Text;
using T3Sheets;
using FenteDex;


public class SuperBuyPanel : GameUIPanelBase
{
    /// <summary>
    /// The lower clamp is 0, not 1, so an unaffordable item shows 0 and the OK button then sends
    /// nothing.
    /// </summary>
    const int mMinQuantity = 0;
    const int mMinBuyQuantity = 1;
    const int mMaxBuyQuantity = 99;

    bool mInitLized = false;

    /// <summary>
    /// The opening shop panel sets these before showing the window. ShopCount and -1 mean nothing
    /// was chosen.
    /// </summary>
    public static Common.TShopType mShopType = Common.TShopType.ShopCount;
    public static int mGoodsId = -1;

    int mMaxQuantity = 1;
    int mCurQuantity = 0;
    int mPrice = 0;

    StringBuilder mStrBuilder = new StringBuilder(32);

    UIInput mInput;
    SimpleIcon mIcon;
    ExUIRichLabel mRLabelName;
    ExUIRichLabel mRLabelPrice;
    ExUIRichLabel mRLabelTotalPrice;

    /// <summary>
    /// Sheet of the currency the price is paid in. Its atlas and small icon are drawn next to the
    /// unit and total prices.
    /// </summary>
    ItemSheet mPriceSheet = null;

    void Awake()
    {
        
        GameUIManager.SetUILayer(gameObject, Common.UILayerLevel.Level_2);

        GameObject windowGo = ObjectCommon.GetChild(gameObject, "Anchor/Window");

        ExUIButton buttonOK = ObjectCommon.GetChildComponent<ExUIButton>(windowGo, "lv1/b1");
        if (buttonOK == null)
        {
            return;
        }

        ExUIButton buttonQuit = ObjectCommon.GetChildComponent<ExUIButton>(windowGo, "lv1/b2");
        if (buttonQuit == null)
        {
            return;
        }

        ExUIButton buttonMax = ObjectCommon.GetChildComponent<ExUIButton>(windowGo, "lv1/b3");
        if (buttonMax == null)
        {
            return;
        }

        ExUIButton buttonAdd = ObjectCommon.GetChildComponent<ExUIButton>(windowGo, "lv2/b+");
        if (buttonAdd == null)
        {
            return;
        }

        ExUIButton buttonReduce = ObjectCommon.GetChildComponent<ExUIButton>(windowGo, "lv2/b-");
        if (buttonReduce == null)
        {
            return;
        }

        mInput = ObjectCommon.GetChildComponent<UIInput>(windowGo, "lv2/Input/ss1");
        if (mInput == null)
        {
            return;
        }

        mIcon = ObjectCommon.AddChildComponent<SimpleIcon>(windowGo, "lv2/it1/ss3");

        mRLabelName = ObjectCommon.GetChildComponent<ExUIRichLabel>(windowGo, "lv2/rl1");
        mRLabelPrice = ObjectCommon.GetChildComponent<ExUIRichLabel>(windowGo, "lv2/rl2");
        mRLabelTotalPrice = ObjectCommon.GetChildComponent<ExUIRichLabel>(windowGo, "lv2/rl3");

        buttonOK.OnButtonClick = OnButtonOkClicked;
        buttonQuit.OnButtonClick = OnButtonQuitClicked;
        buttonAdd.OnButtonClick = OnButtonAddClicked;
        buttonReduce.OnButtonClick = OnButtonReduceClicked;
        buttonMax.OnButtonClick = OnButtonMaxClicked;

        mInput.OnStrChanged = OnInputChanged;

        mInitLized = true;
    }

    public override void OnClose()
    {
        
    }

    /// <summary>
    /// Drops the UI references and clears mInitLized, so a later OnShow does nothing until Awake
    /// runs again.
    /// </summary>
    public override void OnRemove()
    {
        mInitLized = false;

        if (mInput != null)
        {
            mInput.OnStrChanged = null;
        }

        mInput = null;
        mIcon = null;

        mRLabelName = null;
        mRLabelPrice = null;
        mRLabelTotalPrice = null;

        mMaxQuantity = 1;
        mPrice = 0;

        mPriceSheet = null;
    }

    public override void OnShow()
    {
        if (!mInitLized)
        {
            return;
        }

        CSuperGoods goods = Singleton<SuperTradeManager>.GetInstance().GetGoods(mShopType, mGoodsId);
        // Goods missing from the cached shop close the dialog. A missing sheet instead returns and
        // leaves the previous contents in place.
        if (goods == null)
        {
            OnButtonQuitClicked();
            return;
        }

        ItemSheet iSheet = SheetManager.GetInstance().GetItemSheet(goods._GoodsSheet);
        if (iSheet == null)
        {
            return;
        }

        ItemSheet pSheet = SheetManager.GetInstance().GetItemSheet(goods._PriceSheet);
        if (pSheet == null)
        {
            return;
        }

        mPriceSheet = pSheet;
        mPrice = goods._Price;

        mRLabelName.text = iSheet.m_Name;

        mStrBuilder.Length = 0;
        // Rich-label markup: the number, followed by an inline image from the currency sheet's
        // atlas and small icon.
        mStrBuilder.AppendFormat("{0}<I=100,25,25,0>#{1}:{2}</I>", mPrice.ToString(), mPriceSheet.m_Atlas, mPriceSheet.m_SmallIcon);
        mRLabelPrice.text = mStrBuilder.ToString();

        mIcon.SetIcon(iSheet.m_Atlas, iSheet.m_Icon);

        // For example, an affordable amount of 250 is capped to 99. An amount of 0 makes
        // trySetValue(1) below clamp the starting value to 0.
        mMaxQuantity = Singleton<Riches>.GetInstance().canAfford(pSheet, goods._Price);
        if (mMaxQuantity > mMaxBuyQuantity)
        {
            mMaxQuantity = mMaxBuyQuantity;
        }

        trySetValue(mMinBuyQuantity);
    }

    void OnButtonOkClicked()
    {
        // Only a quantity of at least 1 and within the maximum is sent. The dialog closes either
        // way.
        if (mCurQuantity >= mMinBuyQuantity && mCurQuantity <= mMaxQuantity)
        {
            T3MsgHandle.MsgTrade.SendSuperBuy(mShopType, mGoodsId, (uint)mCurQuantity);
        }

        GameUIManager.instance.ShowWindow("PMB_MallBuy", false);
    }

    void OnButtonQuitClicked()
    {
        GameUIManager.instance.ShowWindow("PMB_MallBuy", false);
    }

    void OnButtonAddClicked()
    {
        trySetValue(mCurQuantity + 1);
    }

    void OnButtonReduceClicked()
    {
        // Reducing from 0 gives -1, which trySetValue clamps back to 0.
        trySetValue(mCurQuantity - 1);
    }

    void OnButtonMaxClicked()
    {
        trySetValue(mMaxQuantity);
    }

    void OnInputChanged(string input)
    {
        int quantity = 0;
        try
        {
            // Unparsable or out-of-range text throws and falls back to 0.
            quantity = Convert.ToInt32(input);
        }
        catch
        {
            quantity = mMinQuantity;
        }

        trySetValue(quantity);
    }

    /// <summary>
    /// Clamps the value to 0..mMaxQuantity, stores it, and rewrites the field. It then shows unit
    /// price times quantity: a price of 30 and a quantity of 4 show 120. It expects OnShow to have
    /// set mPriceSheet and mPrice first.
    /// </summary>
    void trySetValue(int quantity)
    {
        if (quantity < mMinQuantity)
        {
            quantity = mMinQuantity;
        }
        else if (quantity > mMaxQuantity)
        {
            quantity = mMaxQuantity;
        }

        mCurQuantity = quantity;
        mInput.text = mCurQuantity.ToString();

        int totalPrice = mPrice * mCurQuantity;

        mStrBuilder.Length = 0;
        mStrBuilder.AppendFormat("{0}<I=100,25,25,0>#{1}:{2}</I>", totalPrice.ToString(), mPriceSheet.m_Atlas, mPriceSheet.m_SmallIcon);
        mRLabelTotalPrice.text = mStrBuilder.ToString();
    }
}
