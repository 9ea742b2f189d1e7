/*
 * Runs a purchase dialog for the goods row selected in the NPC shop window. Awake binds the
 * buttons and finds the widgets under "Anchor/Window". OnShow reads the selected row's database
 * branch, loads the item and currency sheets, computes how many the player can afford and resets
 * the quantity to 1. After that, the +/- buttons, the Max button and a once-per-second poll in
 * Update all feed the quantity back through SetQuantity, which refreshes the input text and the
 * total price. OK sends a trade-buy request with the typed quantity and the static shop type, then
 * closes the dialog.
 */
using System;
using System.Text;
using Common;
using UnityEngine;
using FenteDex;
public class UIBuyPanel : GameUIPanelBase
{
    /// <summary>
    /// Static, so every instance shares it. OnShow casts it to byte to index TradeManager's shop
    /// branch table, and OnButtonOkClicked sends the same byte with the purchase.
    /// </summary>
    public static ShopType mShopType = ShopType.ShopCount;
    /// <summary>
    /// Changed only through SetQuantity, which keeps it in step with the input text and the total
    /// price label.
    /// </summary>
    int mQuantity = 1;

    UIInput mQuantityInput = null;
    SimpleIcon mIcon = null;

    UISlicedSprite mQualitySprite = null;
    ExUIRichLabel mNameLabel = null;
    ExUIRichLabel mPriceLabel = null;
    ExUIRichLabel mTotalPricelabel = null;

    /// <summary>
    /// Database branch of the selected goods row; OnShow reads the item ID, sheets and price from
    /// it.
    /// </summary>
    int mRootBranch = 0;
    ulong mGoodsId = 0;
    int mPrice = 0;

    T3Sheets.ItemSheet mItemSheet = null;
    T3Sheets.ItemSheet mMoneySheet = null;
    /// <summary>
    /// Chosen from the currency sheet's ID string in OnShow; NB_MoneyType is kept for any currency
    /// not listed there.
    /// </summary>
    T3MoneyType mMoneyType = T3MoneyType.NB_MoneyType;

    /// <summary>
    /// Affordable count from integer division in OnShow: for example, 1000 money at price 30 gives
    /// 33. The + and Max buttons respect it, but Update's clamp does not.
    /// </summary>
    int mMaxCount = 0;
    /// <summary>
    /// Together with mLastUpdateTime, this limits Update's reconciling of the input text to once
    /// per second of Time.time.
    /// </summary>
    const float deltaTime = 1.0f;
    float mLastUpdateTime = 0;

    /// <summary>
    /// Reused for the unit price label; it is cleared before each use.
    /// </summary>
    System.Text.StringBuilder mStrBuilder = new System.Text.StringBuilder(32);

    public UIBuyPanel()
    {
    }

    /// <summary>
    /// This method sets mStrBuilder to null, so OnShow must not run on this instance afterwards.
    /// </summary>
    public override void OnRemove()
    {
        mQuantityInput = null;
        mQualitySprite = null;
        mNameLabel = null;
        mPriceLabel = null;
        mTotalPricelabel = null;
        mRootBranch = 0;
        mItemSheet = null;
        mMoneySheet = null;
        mStrBuilder.Length = 0;
        mStrBuilder = null;

    }

    /// <summary>
    /// Child paths are fixed by the prefab layout. If "Anchor/Window" is missing, the method
    /// returns before any widget field is assigned.
    /// </summary>
    void Awake()
    {
        GameUIManager.SetUILayer(gameObject, UILayerLevel.Level_2);
        GameObject window = ObjectCommon.GetChild(gameObject, "Anchor/Window");
        if (null == window)
        {
            return;
        }

        ExUIButton okBtn = ObjectCommon.GetChildComponent<ExUIButton>(window, "lv1/b1");
        if (okBtn != null)
        {
            okBtn.OnButtonClick = OnButtonOkClicked;
        }

        ExUIButton cancelBtn = ObjectCommon.GetChildComponent<ExUIButton>(window, "lv1/b2");
        if (cancelBtn != null)
        {
            cancelBtn.OnButtonClick = OnButtonCancelClicked;
        }

        ExUIButton maxBtn = ObjectCommon.GetChildComponent<ExUIButton>(window, "lv1/b3");
        if (maxBtn != null)
        {
            maxBtn.OnButtonClick = OnButtonMaxClicked;
        }

        mQuantityInput = ObjectCommon.GetChildComponent<UIInput>(window, "lv2/Input/ss1");

        ExUIButton addBtn = ObjectCommon.GetChildComponent<ExUIButton>(window, "lv2/b+");
        if (addBtn != null)
        {
            addBtn.OnButtonClick = OnAddClicked;
        }

        ExUIButton subBtn = ObjectCommon.GetChildComponent<ExUIButton>(window, "lv2/b-");
        if (subBtn != null)
        {
            subBtn.OnButtonClick = OnSubClicked;
        }

        mIcon = ObjectCommon.AddChildComponent<SimpleIcon>(window, "lv2/it1/ss3");
        mIcon.mSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(window, "lv2/it1/ss3");

        mNameLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(window, "lv2/rl1");
        mPriceLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(window, "lv2/rl2");
        mTotalPricelabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(window, "lv2/rl3");

        mQualitySprite = ObjectCommon.GetChildComponent<UISlicedSprite>(window, "lv2/it1/ss4");
        
        ExUIButton iconBtn = ObjectCommon.GetChildComponent<ExUIButton>(window, "lv2/it1/b1");
        if (iconBtn != null)
        {
            iconBtn.OnButtonClick = OnButtonIconClicked;
        }
        

        // Sets the quality frame's z to one less than the icon sprite's z, so the two always keep
        // the same depth order.
        Vector3 qualitySpritePos = mQualitySprite.transform.localPosition;
        qualitySpritePos.z = mIcon.mSprite.transform.localPosition.z - 1.0f;
        mQualitySprite.transform.localPosition = qualitySpritePos;
    }

    public override void OnClose()
    {
    }

    /// <summary>
    /// The selected index comes from the "PNS_NPCShop" window; without that window, the dialog
    /// closes itself. An early return below leaves the values from a previous showing in place.
    /// </summary>
    public override void OnShow()
    {

        UINPCShop npcShopUI = GameUIManager.instance.GetWindow("PNS_NPCShop") as UINPCShop;
        if (npcShopUI == null)
        {
            OnButtonCancelClicked();
            return;
        }

        int selectIdx = npcShopUI.GetSelectedIndex();
        int shopBranch = TradeManager.Instance.mShopBranch[(byte)mShopType];
        // The selected row index is used as the child key string, so row 3 maps to the child
        // branch named "3".
        mRootBranch = RSingleton<ZenraLix.DBRoot>.GetInstance().GetBranch(shopBranch, selectIdx.ToString());
        if (!ZenraLix.DBRoot.CheckBranchNode(mRootBranch))
        {
            return;
        }

        mGoodsId = (ulong)RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue64ByName(mRootBranch, ":ITEMID");

        uint itemSheetId = (uint)RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue64ByName(mRootBranch, ":SHEET");
        if (itemSheetId == 0)
        {
            return;
        }
        
        mItemSheet = SheetManager.GetInstance().GetItemSheet(itemSheetId);
        if (mItemSheet == null)
        {
            return;
        }

        if (mNameLabel != null)
        {
            mNameLabel.text = mItemSheet.m_Name;
        }

        if (mIcon != null)
        {
            mIcon.SetIcon(mItemSheet.m_Atlas, mItemSheet.m_Icon);
        }

        if (mQualitySprite != null)
        {
            mQualitySprite.atlas = UIIconBase.DefaultQualityAtlas;
            mQualitySprite.spriteName = UIIconBase.GetQualitySpriteName(mItemSheet.ItemClass);
        }

        uint priceItemSheetId = (uint)RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue64ByName(mRootBranch, ":PRICETYPE");
        mMoneySheet = SheetManager.GetInstance().GetItemSheet(priceItemSheetId);
        if (mMoneySheet == null || mMoneySheet.sheetID == null)
        {
            return;
        }

        switch (mMoneySheet.sheetID.GetSheetID())
        {
            case "money.sitem":
                mMoneyType = T3MoneyType.UNBOUND_MONEY;
                break;
            case "bangdingyuanbao.sitem":
                mMoneyType = T3MoneyType.BOUND_YUANBAO;
                break;
            default:
                mMoneyType = T3MoneyType.NB_MoneyType;
                break;
        }
        
        mPrice = (int)RSingleton<ZenraLix.DBRoot>.GetInstance().GetValue64ByName(mRootBranch, ":PRICE");
        // The maximum count is recomputed on every showing from the current money of the chosen
        // currency type.
        mMaxCount = MoneyManger.Instance.GetMoneyValue(mMoneyType) / mPrice;

        mStrBuilder.Length = 0;
        // Builds the unit price followed by a rich-text icon tag for the currency. For price 30,
        // the label shows "30" and then the currency's small icon.
        mStrBuilder.AppendFormat("{0}<I=100,25,25,0>#{1}:{2}</I>", mPrice, mMoneySheet.m_Atlas, mMoneySheet.m_SmallIcon);

        if (mPriceLabel != null)
        {
            mPriceLabel.text = mStrBuilder.ToString();
        }

        // Starting at 1 also fills the total price label for one unit.
        SetQuantity(1);
    }

    /// <summary>
    /// An empty, non-numeric or zero quantity sends no request. The dialog closes in every case.
    /// </summary>
    void OnButtonOkClicked()
    {
        uint quantity;
        if (uint.TryParse(mQuantityInput.text, out quantity) && quantity != 0)
        {
            T3MsgHandle.MsgTrade.SendTradeBuy(mGoodsId, quantity, (byte) mShopType);
        }

        OnButtonCancelClicked();
    }

    void OnButtonCancelClicked()
    {
        GameUIManager.instance.ShowWindow("PBu_Buy", false);
    }

    void OnButtonMaxClicked()
    {
        if (mItemSheet == null)
        {
            return;
        }

        // Writes the smaller of the stack size and the affordable count, e.g. stack 99 and 33
        // affordable gives "33". Only the text changes here; Update picks it up within a second
        // and calls SetQuantity.
        mQuantityInput.text = 
            mItemSheet.GetMaxStackSize() > mMaxCount ? mMaxCount.ToString() : mItemSheet.GetMaxStackSize().ToString(); 
    }

    void OnAddClicked()
    {
        if(mItemSheet == null)
        {
            return;
        }

        // Both limits must still leave room for one more unit. Otherwise, the max-quantity message
        // is shown instead.
        if (mQuantity < mItemSheet.GetMaxStackSize() && mQuantity < mMaxCount)
        {
            SetQuantity(mQuantity + 1);
        }
        else
        {
            FenteDex.RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("CONSIGN_QUANTITY_MAX");
        }
    }
    
    void OnSubClicked()
    {
        // The quantity never drops below 1 through this button.
        if (mQuantity > 1)
        {
            SetQuantity(mQuantity - 1);
        }
    }

    void OnButtonIconClicked()
    {
        if (mItemSheet == null)
        {
            return;
        }
    }

    /// <summary>
    /// Polls the typed text. Convert.ToInt32 throws on non-numeric text or overflow, and the catch
    /// then resets the quantity to 1. Values below 1 become 1 and values above the stack size are
    /// clamped to it, e.g. "0" becomes 1 and "500" with stack 99 becomes 99.
    /// </summary>
    void Update()
    {
        // Nothing is polled until OnShow has loaded an item sheet.
        if (mItemSheet == null)
        {
            return;
        }

        if (Time.time - mLastUpdateTime < deltaTime)
        {
            return;
        }
        
        mLastUpdateTime = Time.time;
        
        if (mQuantityInput.text == string.Empty)
        {
            SetQuantity(1);
        }
        else
        {
            try
            {
                int num = Math.Max(1, Convert.ToInt32(mQuantityInput.text));
                if (num > mItemSheet.GetMaxStackSize())
                {
                    num = mItemSheet.GetMaxStackSize();
                }

                if (num != mQuantity)
                {
                    SetQuantity(num);
                }
            }
            catch
            {
                SetQuantity(1);
            }
        }
    }

    /// <summary>
    /// If the currency sheet or the total label is missing, the method returns before mQuantity
    /// changes. Otherwise, the total is quantity times unit price, e.g. 3 × 30 = 90, shown after
    /// the currency icon tag.
    /// </summary>
    void SetQuantity(int quantity)
    {
        if (mMoneySheet == null || mTotalPricelabel == null)
        {
            return;
        }

        mQuantity = quantity;
        mQuantityInput.text = mQuantity.ToString();
        
        int totalPrice = mQuantity * mPrice;
        mTotalPricelabel.text = string.Format("<I=100,25,25,0>#{0}:{1}</I>{2}", mMoneySheet.m_Atlas,
                                              mMoneySheet.m_SmallIcon, totalPrice);
    }
};
