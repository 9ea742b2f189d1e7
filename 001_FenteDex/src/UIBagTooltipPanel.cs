/*
 * Shows a bag item tooltip window with one main panel and up to two extra comparison panels, and
 * reads everything it displays from the UIBagTooltipManager singleton. Awake finds the NGUI child
 * objects, clones the equipment panel twice for the extra panels and wires the buttons. OnShow
 * then picks the equipment or item layout and the button set from the manager's data, calls
 * SetTooltip to size and place the panels, and starts SetText to fill the labels a few frames
 * later. SetTooltip subscribes to EasyTouch touch-down so a tap outside the window closes it, and
 * OnClose unsubscribes and clears the manager's data. Every button handler ends by hiding the
 * "PTi_Tips" window.
 */
using System.Collections;
using System.Collections.Generic;
using FenteDex;
using UnityEngine;

public class UIBagTooltipPanel : GameUIPanelBase
{
    private GameObject mWindow = null;
    private Transform mTrans = null;
    /// <summary>
    /// Local position of the window; SetTooltipPos overwrites it with the placed and rounded
    /// position, and reuses it as scratch space in the mouse-position fallback.
    /// </summary>
    private Vector3 mPos;
    /// <summary>
    /// Size of one tooltip panel for the current show, reset to mEquipSize or mPropSize on each
    /// OnShow path. SetTooltip then multiplies x by the panel count, and SetTooltipPos may divide
    /// it by UIRoot.mScale, so it must be reset before every SetTooltip call or these changes would
    /// compound.
    /// </summary>
    private Vector3 mSize;
    /// <summary>
    /// Local scale of the equipment panel's ss1 background, read once in Awake and used as that
    /// panel's width and height; its x also spaces the clone panels apart.
    /// </summary>
    private Vector3 mEquipSize;
    /// <summary>
    /// Same as mEquipSize, but read from the item panel's ss1 background.
    /// </summary>
    private Vector3 mPropSize;

    private ExUIButton mObjectSellButton = null;
    private GameObject mEquipButton = null;// 道具：使用、装备：脱下
    private GameObject mUseButton = null;
    private GameObject mSellButtonEquip = null; // 出售按钮装备类
    private GameObject mSellButtonObject = null; // 出售按钮道具类
    private GameObject mSendButtonEquip = null;
    private GameObject mSendButtonObject = null;

    // 装备tooltip
    private GameObject mEquipObj = null;
    // 道具tooltip
    private GameObject mPropObj = null;

    // 装备物品判断操作、卸下改脱下 story27224
    private ExUIRichLabel mEquipButtonLabel = null;

    // 装备物品判断操作、卸下改脱下 story27248
    private ExUIRichLabel mEquipButtonSellLabel = null;

    private ExUIRichLabel mEquipLabel = null;
    private ExUIRichLabel mPropLabel = null;

    private GameObject mMaskObj;
    private GameObject mBgObj = null;

    /// <summary>
    /// Handles for one copy of the equipment panel made in Awake. mHideObj is the copy's button
    /// row, which stays hidden; mCurrentEquip is its label, which is shown only on copies.
    /// </summary>
    private class CloneTooltip
    {
        public GameObject mObj = null;
        public ExUIRichLabel mLabel = null;
        public GameObject mHideObj = null;
        public GameObject mCurrentEquip = null;// 当前佩戴  story26960
    }

    // 层数
    private int mTipNum = 0;
    private Camera mCamera = null;
    private UIRoot mUIRoot = null;

    /// <summary>
    /// Two copies allow at most three panels in total, which is why SetTooltip rejects more than
    /// three entries.
    /// </summary>
    private CloneTooltip[] mCloneTooltipArray = new CloneTooltip[2];

    private GameObject mEquipButton1 = null;
    private GameObject mEquipButton2 = null;
    private GameObject mEquipButton3 = null;
    private GameObject mEquipButton4 = null;

    private GameObject mObjectButton1 = null;
    private GameObject mObjectButton2 = null;
    private GameObject mObjectButton3 = null;
    private GameObject mObjectButton4 = null;

    /// <summary>
    /// Runs before OnShow. The camera cached here is replaced by SetTooltipPos on every placement.
    /// </summary>
    void Awake()
    {
        if (null == mCamera)
        {
            mCamera = UICamera.currentCamera;
        }

        mUIRoot = GameUIManager.instance.uiRootComponent;

        mWindow = ObjectCommon.GetChild(this.gameObject, "Anchor/Window");
        if (null != mWindow)
        {
            mTrans = mWindow.transform;
        }
        if (null != mTrans)
        {
            mPos = mTrans.localPosition;
        }
        if (null != mTrans)
        {
            mSize = mTrans.localScale;
        }
        // These background scales stand in for panel sizes in the later layout math.
        GameObject childObj = ObjectCommon.GetChild(mWindow, "Equip/lv0/ss1");
        if (null != childObj)
        {
            mEquipSize = childObj.transform.localScale;
        }
        childObj = ObjectCommon.GetChild(mWindow, "Object/lv0/ss1");
        if (null != childObj)
        {
            mPropSize = childObj.transform.localScale;
        }

        mEquipObj = ObjectCommon.GetChild(mWindow, "Equip");
        mPropObj = ObjectCommon.GetChild(mWindow, "Object");

        mUseButton = ObjectCommon.GetChild(mWindow, "Object/lv1/b2");
        mEquipButton = ObjectCommon.GetChild(mWindow, "Equip/lv1/b2");

        // 装备物品判断操作、卸下改脱下 story27224
        mEquipButtonLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow, "Equip/lv1/b2/rl");

        // 装备物品判断操作、卸下改脱下 story27248
        mEquipButtonSellLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow, "Equip/lv1/b3/rl");

        mEquipLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow, "Equip/ob/rl1");
        mPropLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow, "Object/ob/rl1");

        mSellButtonEquip = ObjectCommon.GetChild(mWindow, "Equip/lv1/b3");
        mSendButtonEquip = ObjectCommon.GetChild(mWindow, "Equip/lv1/b4");

        mSellButtonObject = ObjectCommon.GetChild(mWindow, "Object/lv1/b3");
        mSendButtonObject = ObjectCommon.GetChild(mWindow, "Object/lv1/b4");
        if (null != mSellButtonObject)
        {
            mObjectSellButton = mSellButtonObject.GetComponent<ExUIButton>();
        }

        // 主tooltip不提示当前佩戴，clone时提示当前佩戴
        childObj = ObjectCommon.GetChild(mWindow, "Equip/lv0/Label");
        if (null != childObj)
        {
            childObj.SetActive(false);
        }
        // The copies are made from mEquipObj while it is still active, before it is hidden further
        // down, so each copy keeps the equipment layout. Each copy then hides its button row,
        // shows its label, and is itself hidden until SetTooltip needs it.
        for (int i = 0, iMax = mCloneTooltipArray.Length; i < iMax; ++i )
        {
            CloneTooltip cloneTooltip = new CloneTooltip();
            mCloneTooltipArray[i] = cloneTooltip;
            childObj = NGUITools.AddChild(mWindow, mEquipObj);
            cloneTooltip.mObj = childObj;
            cloneTooltip.mLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(childObj, "ob/rl1");
            cloneTooltip.mHideObj = ObjectCommon.GetChild(childObj, "lv1");
            if (null != cloneTooltip.mHideObj)
            {
                cloneTooltip.mHideObj.SetActive(false);
            }
            cloneTooltip.mCurrentEquip = ObjectCommon.GetChild(childObj, "lv0/Label");
            if (null != cloneTooltip.mCurrentEquip)
            {
                cloneTooltip.mCurrentEquip.SetActive(true);
            }
            if (null != childObj)
            {
                childObj.SetActive(false);
            }
        }

        // 关闭
        mEquipButton1 = ObjectCommon.GetChild(mWindow, "Equip/lv1/b1");
        if (null != mEquipButton1)
        {
            UIEventListener evt = UIEventListener.Get(mEquipButton1);
            evt.onClick = OnCloseBtnClick;
        }

        mObjectButton1 = ObjectCommon.GetChild(mWindow, "Object/lv1/b1");
        if (null != mObjectButton1)
        {
            UIEventListener evt = UIEventListener.Get(mObjectButton1);
            evt.onClick = OnCloseBtnClick;
        }

        // 使用
        mEquipButton2 = ObjectCommon.GetChild(mWindow, "Equip/lv1/b2");
        // This is the same object as mEquipButton, so OnShow's label and visibility changes to
        // mEquipButton apply to the button wired to OnUseBtnClick here.
        if (null != mEquipButton2)
        {
            UIEventListener evt = UIEventListener.Get(mEquipButton2);
            evt.onClick = OnUseBtnClick;
        }

        mObjectButton2 = ObjectCommon.GetChild(mWindow, "Object/lv1/b2");
        if (null != mObjectButton2)
        {
            UIEventListener evt = UIEventListener.Get(mObjectButton2);
            evt.onClick = OnUseBtnClick;
        }

        // 出售
        mEquipButton3 = ObjectCommon.GetChild(mWindow, "Equip/lv1/b3");
        if (null != mEquipButton3)
        {
            UIEventListener evt = UIEventListener.Get(mEquipButton3);
            evt.onClick = OnSellBtnClick;
        }

        // 发送
        mEquipButton4 = ObjectCommon.GetChild(mWindow, "Equip/lv1/b4");
        if (null != mEquipButton4)
        {
            UIEventListener evt = UIEventListener.Get(mEquipButton4);
            evt.onClick = OnSendBtnClick;
        }

        // 道具：出售|发送
        mObjectButton3 = ObjectCommon.GetChild(mWindow, "Object/lv1/b3");
        if (null != mObjectButton3)
        {
            UIEventListener evt = UIEventListener.Get(mObjectButton3);
            evt.onClick = OnSellBtnClick;
        }

        mObjectButton4 = ObjectCommon.GetChild(mWindow, "Object/lv1/b4");
        if (null != mObjectButton4)
        {
            UIEventListener evt = UIEventListener.Get(mObjectButton4);
            evt.onClick = OnSendBtnClick;
        }

        // Both layouts start hidden; OnShow activates the one it needs.
        if (null != mEquipObj)
        {
            mEquipObj.SetActive(false);
        }
        if (null != mPropObj)
        {
            mPropObj.SetActive(false);
        }

        mMaskObj = ObjectCommon.GetChild(gameObject, "Anchor/mask");
        if (null != mMaskObj)
        {
            mMaskObj.SetActive(false);
        }

        mBgObj = ObjectCommon.GetChild(mWindow, "ss1");
        if (null != mBgObj)
        {
            mBgObj.SetActive(false);
        }
    }

    #region method
    /// <summary>
    /// Releases every cached reference, including the clone array, and resets the panel count.
    /// </summary>
    public override void OnRemove()
    {
        mWindow = null;
        mTrans = null;

        mObjectSellButton = null;
        mEquipButton = null;
        mUseButton = null;
        mSellButtonEquip = null;
        mSellButtonObject = null;
        mSendButtonEquip = null;
        mSendButtonObject = null;

        // 装备tooltip
        mEquipObj = null;
        // 道具tooltip
        mPropObj = null;

        mEquipButtonLabel = null;
        mEquipButtonSellLabel = null;

        mEquipLabel = null;
        mPropLabel = null;

        mMaskObj = null;
        mBgObj = null;

        // 层数
        mTipNum = 0;
        mCamera = null;
        mUIRoot = null;

        mCloneTooltipArray = null;

        mEquipButton1 = null;
        mEquipButton2 = null;
        mEquipButton3 = null;
        mEquipButton4 = null;

        mObjectButton1 = null;
        mObjectButton2 = null;
        mObjectButton3 = null;
        mObjectButton4 = null;
    }

    /// <summary>
    /// Every button starts visible here, and each branch below hides what does not apply. When the
    /// manager has no text, the method returns before any layout change, so the previous layout
    /// stays in place.
    /// </summary>
    public override void OnShow()
    {
        if (null != mUseButton)
        {
            mUseButton.SetActive(true);
        }
        if (null != mEquipButton)
        {
            mEquipButton.SetActive(true);
        }
        if (null != mSendButtonEquip)
        {
            mSendButtonEquip.SetActive(true);
        }
        if (null != mSendButtonObject)
        {
            mSendButtonObject.SetActive(true);
        }
        UIBagTooltipManager mgr = UIBagTooltipManager.GetInstance();
        if (mgr.mTextList.Count < 1)
        {
            return;
        }
        GalsaTix.StringManagerParser stringManagerIns = GalsaTix.StringManagerParser.instance();
        if (null != mObjectSellButton)
        {
            mObjectSellButton.text = stringManagerIns.GetStaticStringVal("Sell");
        }
        // A non-null item sheet takes precedence over the inventory type. The item layout is
        // shown, the sell button is relabelled from mUseButtonText, and OnSellBtnClick then runs
        // the manager's handler instead of selling.
        if (null != mgr.mItemSheet)
        {
            if (null != mEquipObj)
            {
                mEquipObj.SetActive(false);
            }
            if (null != mPropObj)
            {
                mPropObj.SetActive(true);
            }
            mSize = mPropSize;
            if (null != mObjectSellButton)
            {
                mObjectSellButton.text = stringManagerIns.GetStaticStringVal(mgr.mUseButtonText);
            }
            if (null != mSellButtonObject)
            {
                mSellButtonObject.SetActive(true);
            }
            if (null != mSendButtonObject)
            {
                mSendButtonObject.SetActive(false);
            }
            ObjectCommon.SetObjActive(mUseButton, false);
            SetTooltip();
            StartCoroutine(SetText());
            return;
        }

        // The mask and background are shown only when the manager holds a game item.
        if (null != mgr.mGameItem)
        {
            ObjectCommon.SetObjActive(mMaskObj, true);
            ObjectCommon.SetObjActive(mBgObj, true);
        }
        else
        {
            ObjectCommon.SetObjActive(mMaskObj, false);
            ObjectCommon.SetObjActive(mBgObj, false);
        }

        // In the bag, equipment gets the equipment layout with PutOn and Sell. Any other item gets
        // the item layout with the sell button visible.
        if (mgr.mItemInven == Common.TInventory.Bag)
        {
            if (InventoriesManager.instance.IsEquip(mgr.mGameItem))
            {
                if (null != mEquipObj)
                {
                    mEquipObj.SetActive(true);
                }
                if (null != mPropObj)
                {
                    mPropObj.SetActive(false);
                }
                if (null != mEquipButtonLabel)
                {
                    mEquipButtonLabel.text = stringManagerIns.GetStaticStringVal("PutOn");
                }
                mSize = mEquipSize;
                if (null != mSellButtonEquip)
                {
                    mSellButtonEquip.SetActive(true);
                }

                // story27224 设置出售按钮
                if (null != mEquipButtonSellLabel)
                {
                    mEquipButtonSellLabel.text = stringManagerIns.GetStaticStringVal("Sell");
                }
            }
            else
            {
                if (null != mEquipObj)
                {
                    mEquipObj.SetActive(false);
                }
                if (null != mPropObj)
                {
                    mPropObj.SetActive(true);
                }
                mSize = mPropSize;
                if (null != mSellButtonObject)
                {
                    mSellButtonObject.SetActive(true);
                }
            }
        }
        else if (mgr.mItemInven == Common.TInventory.Gem_Bag)
        {
            // Gem bag: item layout with no sell, send or use button.
            if (null != mEquipObj)
            {
                mEquipObj.SetActive(false);
            }
            if (null != mPropObj)
            {
                mPropObj.SetActive(true);
            }
            mSize = mPropSize;
            if (null != mSellButtonObject)
            {
                mSellButtonObject.SetActive(false);
            }
            if (null != mSendButtonObject)
            {
                mSendButtonObject.SetActive(false);
            }
            ObjectCommon.SetObjActive(mUseButton, false);
        }
        else if (mgr.mItemInven == Common.TInventory.Equipment || mgr.mItemInven == 0)
        {
            // Equipment inventory, or an inventory value of zero: equipment layout labelled
            // GetOff, with the sell button hidden.
            if (null != mEquipObj)
            {
                mEquipObj.SetActive(true);
            }
            if (null != mPropObj)
            {
                mPropObj.SetActive(false);
            }
            if (null != mEquipButtonLabel)
            {
                mEquipButtonLabel.text = stringManagerIns.GetStaticStringVal("GetOff");
            }
            mSize = mEquipSize;
            if (null != mSellButtonEquip)
            {
                mSellButtonEquip.SetActive(false);
            }

            // story27224 取消出售按钮
            if (null != mEquipButtonSellLabel)
            {
                mEquipButtonSellLabel.text = stringManagerIns.GetStaticStringVal("Sell");
            }
        }
        else if (mgr.mItemInven == Common.TInventory.Vitalize_Bag ||
            mgr.mItemInven == Common.TInventory.Enchant_Bag ||
            mgr.mItemInven == Common.TInventory.Evaluate_Bag ||
            mgr.mItemInven == Common.TInventory.Disintegrate_Bag ||
            mgr.mItemInven == Common.TInventory.Combine_Bag ||
            mgr.mItemInven == Common.TInventory.Legacy_Bag)
        {
            // Processing bags hide the equip, send and sell buttons in both layouts, and the equip
            // button label reads OperIn.
            if (null != mEquipButton)
            {
                mEquipButton.SetActive(false);
            }
            if (null != mSendButtonEquip)
            {
                mSendButtonEquip.SetActive(false);
            }
            if (null != mSendButtonObject)
            {
                mSendButtonObject.SetActive(false);
            }
            if (InventoriesManager.instance.IsEquip(mgr.mGameItem))
            {
                if (null != mEquipObj)
                {
                    mEquipObj.SetActive(true);
                }
                if (null != mPropObj)
                {
                    mPropObj.SetActive(false);
                }
                if (null != mSellButtonEquip)
                {
                    mSellButtonEquip.SetActive(false);
                }
                if (null != mSellButtonObject)
                {
                    mSellButtonObject.SetActive(false);
                }
                mSize = mEquipSize;
            }
            else
            {
                if (null != mEquipObj)
                {
                    mEquipObj.SetActive(false);
                }
                if (null != mPropObj)
                {
                    mPropObj.SetActive(true);
                }
                if (null != mSellButtonEquip)
                {
                    mSellButtonEquip.SetActive(false);
                }
                if (null != mSellButtonObject)
                {
                    mSellButtonObject.SetActive(false);
                }
                mSize = mPropSize;
            }
            if (null != mEquipButtonLabel)
            {
                mEquipButtonLabel.text = stringManagerIns.GetStaticStringVal("OperIn");
            }
        }
        else
        {
            // Any other inventory hides every action button and blanks the equipment button
            // labels.
            if (null != mUseButton)
            {
                mUseButton.SetActive(false);
            }
            if (null != mEquipButton)
            {
                mEquipButton.SetActive(false);
            }
            if (null != mSendButtonEquip)
            {
                mSendButtonEquip.SetActive(false);
            }
            if (null != mSendButtonObject)
            {
                mSendButtonObject.SetActive(false);
            }
            if (InventoriesManager.instance.IsEquip(mgr.mGameItem))
            {
                if (null != mEquipObj)
                {
                    mEquipObj.SetActive(true);
                }
                if (null != mPropObj)
                {
                    mPropObj.SetActive(false);
                }
                if (null != mEquipButtonLabel)
                {
                    mEquipButtonLabel.text = string.Empty;
                }
                mSize = mEquipSize;
                if (null != mSellButtonEquip)
                {
                    mSellButtonEquip.SetActive(false);
                }

                // story27224 取消出售按钮
                if (null != mEquipButtonSellLabel)
                {
                    mEquipButtonSellLabel.text = string.Empty;
                }
            }
            else
            {
                if (null != mEquipObj)
                {
                    mEquipObj.SetActive(false);
                }
                if (null != mPropObj)
                {
                    mPropObj.SetActive(true);
                }
                mSize = mPropSize;
                if (null != mSellButtonObject)
                {
                    mSellButtonObject.SetActive(false);
                }
            }
        }

        // Every path that reaches here has just reset mSize, which SetTooltip scales in place.
        SetTooltip();
        StartCoroutine(SetText());
    }

    /// <summary>
    /// Each yield of a plain value waits one frame, so the labels are filled on the fourth frame
    /// after OnShow. Text 0 goes to both main labels, and copy i gets text i+1; for example, three
    /// entries fill copies 0 and 1 with texts 1 and 2.
    /// </summary>
    IEnumerator SetText()
    {
        int count = 3;
        while (count-- > 0)
        {
            yield return 1;
        }
        UIBagTooltipManager mgr = UIBagTooltipManager.GetInstance();
        // The count comes from mItemClassList, while each text index is checked against mTextList;
        // SetTooltip only lays out panels when the two counts match.
        int tipNum = mgr.mItemClassList.Count;
        if (tipNum >= 1)
        {
            if (null != mEquipLabel)
            {
                mEquipLabel.text = mgr.mTextList[0];
            }
            if (null != mPropLabel)
            {
                mPropLabel.text = mgr.mTextList[0];
            }
        }
        if (tipNum > 1)
        {
            for (int i = 0, maxCount = mCloneTooltipArray.Length; i < maxCount; ++i)
            {
                CloneTooltip cloneTooltip = mCloneTooltipArray[i];
                if (i < tipNum - 1)
                {
                    if (null != cloneTooltip &&
                        null != mEquipObj &&
                        null != cloneTooltip.mLabel &&
                        i + 1 < mgr.mTextList.Count)
                    {
                        cloneTooltip.mLabel.text = mgr.mTextList[i + 1];
                    }
                }
            }
        }
    }

    private void SetTooltip()
    {
        UIBagTooltipManager mgr = UIBagTooltipManager.GetInstance();

        mTipNum = mgr.mItemClassList.Count;
        // Counts that disagree, or anything other than one to three entries, log a warning and
        // return. This happens before positioning and before the touch handler is subscribed, so a
        // tap outside will not close the window in that case.
        if (mTipNum != mgr.mTextList.Count || mTipNum < 1 || mTipNum > 3)
        {
            Debug.LogWarning("@@@@@@@Show Tooltip Error!");
            return;
        }

        // The window width becomes the panel count times one panel width, e.g. 3 × 300 = 900, and
        // SetTooltipPos uses this total when fitting the window on screen.
        mSize.x *= mTipNum;

        SetTooltipPos(mgr.hoverGameObject);

        // SetTooltipPos has just put mEquipObj at local zero, so copy i lands (i+1) equipment
        // widths to its right. Copies at index mTipNum-1 and beyond are hidden.
        for (int i = 0, iMax = mCloneTooltipArray.Length; i < iMax; ++i)
        {
            CloneTooltip cloneTooltip = mCloneTooltipArray[i];
            if (i < mTipNum - 1)
            {
                if (null != cloneTooltip &&
                    null != mEquipObj)
                {
                    Vector3 objLocPos = mEquipObj.transform.localPosition;
                    objLocPos.x = objLocPos.x + (i + 1) * mEquipSize.x;
                    if (null != cloneTooltip.mObj)
                    {
                        cloneTooltip.mObj.transform.localPosition = objLocPos;
                        cloneTooltip.mObj.SetActive(true);
                    }

                }
            }
            else
            {
                if (null != cloneTooltip &&
                    null != cloneTooltip.mObj)
                {
                    cloneTooltip.mObj.SetActive(false);
                }
            }
        }

        // The main panel swaps places with the rightmost active copy, and that copy takes the main
        // panel's old position with z lowered by 2. For example, with three panels of width 300,
        // main moves to x 600 and copy 1 moves to x 0. The length check keeps the index inside the
        // array.
        if (mTipNum > 1 && mTipNum - 2 < mCloneTooltipArray.Length)
        {
            Vector3 tempPos = mEquipObj.transform.localPosition;
            tempPos.z -= 2f;
            mEquipObj.transform.localPosition = mCloneTooltipArray[mTipNum - 2].mObj.transform.localPosition;
            mCloneTooltipArray[mTipNum - 2].mObj.transform.localPosition = tempPos;
        }

        // Subscribed on every successful layout, and removed once in OnClose.
        EasyTouch.On_TouchDown += On_TouchDown;
    }

    /// <summary>
    /// Clears the manager's data first, then detaches the touch handler and blanks every label so
    /// the next SetText starts from empty text.
    /// </summary>
    public override void OnClose()
    {
        // 清空临时数据
        UIBagTooltipManager.GetInstance().Clear();

        EasyTouch.On_TouchDown -= On_TouchDown;

        if (null != mEquipLabel)
        {
            mEquipLabel.text = string.Empty;
        }

        if (null != mPropLabel)
        {
            mPropLabel.text = string.Empty;
        }

        for (int i = 0, iMax = mCloneTooltipArray.Length; i < iMax; ++i)
        {
            CloneTooltip cloneTooltip = mCloneTooltipArray[i];
            if (null != cloneTooltip && null != cloneTooltip.mLabel)
            {
                cloneTooltip.mLabel.text = string.Empty;
            }
        }
    }
    #endregion

    // button event
    private void OnCloseBtnClick(GameObject go)
    {
        // Bound to the b1 button of both the equipment and the item layout.
        GameUIManager.instance.ShowWindow("PTi_Tips", false);
    }

    /// <summary>
    /// Bound to b2 in both layouts; OnShow labels it PutOn, GetOff or OperIn for equipment, and
    /// hides it where no use applies.
    /// </summary>
    private void OnUseBtnClick(GameObject go)
    {
        UIBagTooltipManager.GetInstance().UseGoods();

        GameUIManager.instance.ShowWindow("PTi_Tips", false);
    }

    /// <summary>
    /// Mirrors OnShow: with an item sheet, this button shows mUseButtonText and runs
    /// mUseItemHandler when one is set. Otherwise it asks the manager to sell the item.
    /// </summary>
    private void OnSellBtnClick(GameObject go)
    {
        if (null != UIBagTooltipManager.GetInstance().mItemSheet)
        {
            if (null != UIBagTooltipManager.GetInstance().mUseItemHandler)
            {
                UIBagTooltipManager.GetInstance().mUseItemHandler();
            }
        }
        else
        {
            UIBagTooltipManager.GetInstance().Try2SellGoods();
        }

        GameUIManager.instance.ShowWindow("PTi_Tips", false);
    }

    private void OnSendBtnClick(GameObject go)
    {
        UIBagTooltipManager mgr = UIBagTooltipManager.GetInstance();
        if (mgr != null)
        {
            int slot = InventoriesManager.instance.GetItemSlot(mgr.mItemInven, mgr.mItemIndex);
            // The item's slot becomes a dollar sign followed by at least three zero-padded digits,
            // e.g. slot 7 gives "$007". This string is passed to the chat window as its only
            // parameter.
            string txt = string.Format("{0:000}", slot);
            string text = '$' + txt;
            List<string> parameter = new List<string>();
            parameter.Add(text);
            // Chat is opened only when it is not already visible, so an open chat window does not
            // receive the parameter.
            if (!GameUIManager.instance.IsPanelVisible("PC2_Chat"))
                GameUIManager.instance.ShowWindow("PC2_Chat", true, parameter);
        }
        GameUIManager.instance.ShowWindow("PTi_Tips", false);
    }

    // Set Position
    private void SetTooltipPos(GameObject hoveredObj = null)
    {
        // Resets the main panel to local zero so SetTooltip can offset the copies from it, then
        // places the window. With a UI camera, a single panel is anchored beside the hovered
        // button and several are centred. The computed point is treated as the window's top-left
        // corner in screen pixels, with y growing upward.
        mEquipObj.transform.localPosition = Vector3.zero;

        mCamera = UICamera.currentCamera;

        // 此处是使用Ngui的UICamera的射线检测，需要有射线
        if (null != mCamera)
        {
            // The hover object passed in by the manager wins; UICamera.hoveredObject is only the
            // fallback.
            if (null == hoveredObj)
            {
                hoveredObj = UICamera.hoveredObject;
            }
            Vector3 toolTipPos = Vector3.zero;
            Vector2 tileSize = Vector2.zero;
            if (null != hoveredObj && null != hoveredObj.GetComponent<ExUIButton>() && null != mTrans)
            {
                ExUIButton tempObj = hoveredObj.GetComponent<ExUIButton>();
                tileSize = tempObj.size;
                // Half the button size is the distance from its centre to its edges.
                tileSize.x = tileSize.x / 2f;
                tileSize.y = tileSize.y / 2f;

                toolTipPos = mCamera.WorldToScreenPoint(hoveredObj.transform.position);

                // When UIRoot is not automatic, pixel sizes are divided by UIRoot.mScale. This
                // changes mSize itself, which is another reason OnShow resets it on each show.
                if (null != mUIRoot && false == mUIRoot.automatic)
                {
                    tileSize = tileSize / UIRoot.mScale;
                    mSize.x = mSize.x / UIRoot.mScale;
                    mSize.y = mSize.y / UIRoot.mScale;
                }

                // Several panels are centred horizontally. A single panel goes right of the button
                // if it fits, else left of it, else flush with the screen's left edge. Example:
                // screen 1280, button centre 1100, half width 40, panel 300. Then 1280-1100-40 =
                // 140 is too little room on the right, but 1100-40-300 = 760 fits, so the panel
                // ends at 1060, the button's left edge.
                if (mTipNum > 1)
                {
                    toolTipPos.x = (Screen.width - mSize.x) / 2;
                }
                else if (mTipNum == 1)
                {
                    if (Screen.width - toolTipPos.x - tileSize.x >= mSize.x)
                    {
                        toolTipPos.x = toolTipPos.x + tileSize.x;
                    }
                    else
                    {
                        if (toolTipPos.x - tileSize.x - mSize.x >= 0)
                        {
                            toolTipPos.x = toolTipPos.x - tileSize.x - mSize.x;
                        }
                        else
                        {
                            toolTipPos.x = 0;
                        }
                    }
                }

                if (mTipNum > 1)
                {
                    // Several panels are centred vertically: y is half of the screen height plus
                    // the panel height, which is the top edge of a centred window.
                    toolTipPos.y = (Screen.height + mSize.y) / 2;
                }
                else if (mTipNum == 1)
                {
                    // A single panel hangs down from the button's top edge when enough room lies
                    // below it. Otherwise the next test places it so its bottom lines up with the
                    // button's bottom edge, and if both tests fail it is centred vertically.
                    if (toolTipPos.y + tileSize.y >= mSize.y)
                    {
                        toolTipPos.y = toolTipPos.y + tileSize.y;
                    }
                    else
                    {
                        if (Screen.height - toolTipPos.y + tileSize.y >= mSize.y)
                        {
                            toolTipPos.y = toolTipPos.y - tileSize.y + mSize.y;
                        }
                        else
                        {
                            toolTipPos.y = (Screen.height + mSize.y) / 2;
                        }
                    }
                }
            }
            else
            {
                if (null != mUIRoot && false == mUIRoot.automatic)
                {
                    tileSize = tileSize / UIRoot.mScale;
                    mSize.x = mSize.x / UIRoot.mScale;
                    mSize.y = mSize.y / UIRoot.mScale;
                }

                // Without a hovered button, the window is centred on screen.
                toolTipPos.x = (Screen.width - mSize.x) / 2;
                toolTipPos.y = (Screen.height + mSize.y) / 2;
            }

            // Three panels always start at the left edge, overriding the centring above.
            if (3 == mTipNum)
            {
                toolTipPos.x = 0;
            }

            mTrans.position = mCamera.ScreenToWorldPoint(toolTipPos);

            mPos = mTrans.localPosition;

            // 解决整数，避免小数导致错层问题
            if (true)
            {
                // Local x and y are rounded to whole units. The window is then set to z -1200 and
                // the mask 50 units further along z, at -1150.
                mPos.x = Mathf.Round(mPos.x);
                mPos.y = Mathf.Round(mPos.y);
            }

            // 避免被设备遮挡
            mPos.z = -1200.0f;
            mTrans.localPosition = mPos;

            if (null != mMaskObj)
            {
                toolTipPos = mMaskObj.transform.localPosition;
                toolTipPos.z = mPos.z + 50.0f;
                mMaskObj.transform.localPosition = toolTipPos;
            }
        }
        else
        {
            // 此处是使用NGUI的计算方法，没有new NGUI的射线
            mPos = Input.mousePosition;

            // Without a UI camera, the mouse position is clamped so the window's right edge stays
            // on screen and its bottom stays above zero. It is then shifted by half the screen so
            // the origin sits at the screen centre. Example on 1280×720 with size 300×200: a mouse
            // at (1200, 100) becomes (980, 200), then (340, -160).
            if (mPos.x + mSize.x > Screen.width)
            {
                mPos.x = Screen.width - mSize.x;
            }

            if (mPos.y - mSize.y < 0)
            {
                mPos.y = mSize.y;
            }

            mPos.x -= Screen.width * 0.5f;
            mPos.y -= Screen.height * 0.5f;

            if (null != mTrans)
            {
                mTrans.localPosition = mPos;
            }
        }
    }

    /// <summary>
    /// Closes the tooltip when a touch lands on screen but not on this panel.
    /// </summary>
    private void On_TouchDown(Gesture gesture)
    {
        if (null == gesture || null == UICamera.currentCamera || null == UICamera.eventHandler)
        {
            return;
        }

        Vector2 pos = gesture.position;
        // 转成视口坐标
        Vector3 toolTipPos = UICamera.currentCamera.ScreenToViewportPoint(pos);
        if (toolTipPos.x < 0 || toolTipPos.x > 1 || toolTipPos.y < 0 || toolTipPos.y > 1)
        {
            // object outside the screen area
            return;
        }

        RaycastHit rayhit;

        Camera cam = UICamera.currentCamera;
        UICamera eventHandler = UICamera.eventHandler;
        Ray ray = cam.ScreenPointToRay(pos);
        // The raycast follows NGUI's own event settings. It only hits layers that the camera
        // renders and the event handler accepts, up to the handler's range distance, or the
        // camera's clip depth when no range is set.
        int mask = cam.cullingMask & (int)eventHandler.eventReceiverMask;
        float dist = eventHandler.rangeDistance > 0f ? eventHandler.rangeDistance : cam.farClipPlane - cam.nearClipPlane;

        bool isHit = Physics.Raycast(ray, out rayhit, dist, mask);
        // A miss leaves the tooltip open; only a hit on a collider outside this panel's hierarchy
        // closes it.
        if (null == rayhit.collider || null == gameObject)
        {
            return;
        }

        if (NGUITools.IsChild(gameObject.transform, rayhit.collider.transform))
        {
            return;
        }

        GameUIManager.instance.ShowWindow("PTi_Tips", false);
    }
}
