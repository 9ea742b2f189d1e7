/*
 * Runs the equipment disintegration panel. Awake finds the widgets under "Anchor/Window", adds a
 * UIDisintegrateItem to each of four equipment slots and a UIDisintegrateTarget to each of four
 * result slots, and subscribes to the disintegration cost, the tooltip event and the
 * Disintegrate_Bag view's statistics callbacks. OnRemove unregisters those same handlers. The
 * quick-select buttons pass item selection on to the InvDisintegrateView. The disintegrate button
 * asks for confirmation first when a slot holds a high-class item. OnDisplaying and OnHiding
 * switch the "fj" subtree and the split window on and off and reset the running totals, which
 * OnImpulseEnchangInfo adds to while the panel is active.
 */
using UnityEngine;
using xyj;
using static xyjClient;
using GalsaTix;
using T3MsgHandle;
using T3ClientInventory;
using Common;
using FenteDex;

public class DisintegrateInv : GameUIPanelBase
{
    private GameObject mParent;
    /// <summary>
    /// One entry per equipment slot, indexed to match children "fj/zb/it0" to "it3". An entry stays
    /// null when its child object is missing, so every loop over this array skips nulls.
    /// </summary>
    private UIDisintegrateItem[] mDisintegrateItems = new UIDisintegrateItem[4];
    /// <summary>
    /// Result slots indexed to match "fj/cl/it0" to "it3". An entry stays null when its child is
    /// missing.
    /// </summary>
    private UIDisintegrateTarget[] mdisintegrateTargets = new UIDisintegrateTarget[4];
    private ExUIRichLabel mLabelPrice = null;
    private ExUIButton mButtonDisintegrate = null;

    private ExUIButton mBtnDisGreenItems = null;
    private ExUIButton mBtnDisBlueItems = null;
    private ExUIButton mBtnDisRoleDenyItems = null;

    private UILabel mLabTotalItCount = null;
    private UILabel mLabCurItCount = null;
    private ExUIRichLabel mLabCurZQ = null;
    /// <summary>
    /// Running totals of items disintegrated and produce gained. Both reset to zero on every show
    /// and hide and are only added to by OnImpulseEnchangInfo.
    /// </summary>
    private int totalDisItCount = 0;
    private int totalProduceZQ = 0;

    private void Awake()
    {
        GameUIManager.SetUILayer(base.gameObject, Common.UILayerLevel.Level_2);

        GameObject winObj = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);
        // Without the window object Awake stops here, so every widget field stays null and none of
        // the callbacks below are registered.
        if (winObj == null)
            return;
        mParent = ObjectCommon.GetChild(winObj, "fj", true);

        GameObject obj = null;
        mBtnDisGreenItems = ObjectCommon.GetChildComponent<ExUIButton>(winObj, "fj/b_lv");
        if (mBtnDisGreenItems != null)
        {
            mBtnDisGreenItems.OnButtonClick = OnBtnDisGreenItemsClicked;
        }
        mBtnDisBlueItems = ObjectCommon.GetChildComponent<ExUIButton>(winObj, "fj/b_lan");
        if (mBtnDisBlueItems != null)
        {
            mBtnDisBlueItems.OnButtonClick = OnBtnDisBlueItemsClicked;
        }
        mBtnDisRoleDenyItems = ObjectCommon.GetChildComponent<ExUIButton>(winObj, "fj/b_zhiye");
        if (mBtnDisRoleDenyItems != null)
        {
            mBtnDisRoleDenyItems.OnButtonClick = OnBtnDisRoleDenyItemsClicked;
        }

        for (int i = 0; i < 4; ++i)
        {
            // The slot's icons come from the "it" object, but its text labels come from the
            // matching "equip" subtree under winObj, not from obj.
            obj = ObjectCommon.GetChild(winObj, "fj/zb/it" + i, true);
            if (obj == null)
                continue;
            mDisintegrateItems[i] = obj.AddComponent<UIDisintegrateItem>();
            mDisintegrateItems[i].spirteIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(obj, "ss3");
            mDisintegrateItems[i].qualityIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(obj, "ss2");

            mDisintegrateItems[i].mLabelName = ObjectCommon.GetChildComponent<ExUIRichLabel>(winObj, "fj/zb/equip" + i + "/rl1");
            mDisintegrateItems[i].mLabelScore = ObjectCommon.GetChildComponent<ExUIRichLabel>(winObj, "fj/zb/equip" + i + "/rl2");
            mDisintegrateItems[i].mLabelZQProduce = ObjectCommon.GetChildComponent<ExUIRichLabel>(winObj, "fj/zb/equip" + i + "/rl5");
            mDisintegrateItems[i].mLabelCost = ObjectCommon.GetChildComponent<ExUIRichLabel>(winObj, "fj/zb/equip" + i + "/rl6");
            mDisintegrateItems[i].mLabelLevel = ObjectCommon.GetChildComponent<UILabel>(winObj, "fj/zb/equip" + i + "/l4");

            if (mDisintegrateItems[i].qualityIcon != null)
            {
                Vector3 pos = mDisintegrateItems[i].qualityIcon.transform.localPosition;
                // Only the depth changes: x and y of the quality frame keep their layout values.
                pos.z = -7f;
                mDisintegrateItems[i].qualityIcon.transform.localPosition = pos;
            }

            mDisintegrateItems[i].InitItem(i);
        }

        for (int i = 0; i < 4; ++i)
        {
            obj = ObjectCommon.GetChild(winObj, "fj/cl/it" + i, true);
            if (obj != null)
            {
                mdisintegrateTargets[i] = obj.AddComponent<UIDisintegrateTarget>();
                mdisintegrateTargets[i].spirteIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(obj, "ss3");
                mdisintegrateTargets[i].qualityIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(obj, "ss2");
                if (mdisintegrateTargets[i].qualityIcon != null)
                {
                    Vector3 pos = mdisintegrateTargets[i].qualityIcon.transform.localPosition;
                    pos.z = -7f;
                    mdisintegrateTargets[i].qualityIcon.transform.localPosition = pos;
                }
                mdisintegrateTargets[i].mLabelCount = ObjectCommon.GetChildComponent<UILabel>(obj, "l2");

                mdisintegrateTargets[i].InitItem(i);
            }
        }

        mLabelPrice = ObjectCommon.GetChildComponent<ExUIRichLabel>(winObj, "fj/rl1");
        // This registration is paired with UnRegisterDisintegrateCost in OnRemove.
        FenteDex.Singleton<PolishInventoryManager>.GetInstance().RegisterDisintegrateCost(OnCostChanged);

        mButtonDisintegrate = ObjectCommon.GetChildComponent<ExUIButton>(winObj, "fj/b_fenjie");
        if (mButtonDisintegrate != null)
        {
            // Unlike the three quick-select buttons, which replace OnButtonClick, this one appends
            // its handler with +=.
            mButtonDisintegrate.OnButtonClick += OnBtnDisintegrateClicked;
        }

        mLabCurItCount = ObjectCommon.GetChildComponent<UILabel>(winObj, "fj/hj/l2");
        mLabCurZQ = ObjectCommon.GetChildComponent<ExUIRichLabel>(winObj, "fj/hj/rl3");

        // The event carries the slot index as a string in parameter 0.
        // OnShowDisintegrateItemTooltip parses it.
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEUIShowDisintegrateItemTooltip, OnShowDisintegrateItemTooltip);

        InvDisintegrateView iv = FenteDex.Singleton<InventoryManagerEx>.GetInstance().GetInvView(Common.TInventory.Disintegrate_Bag) as InvDisintegrateView;
        // If the bag view is missing or is not an InvDisintegrateView, the statistics labels only
        // refresh when OnDisplaying calls the handler directly. Both callbacks share one handler
        // because it re-reads both values each time.
        if (iv != null)
        {
            iv.RegisterCurDisItemsCountChanged(OnCurStasticsDataChanged);
            iv.RegisterCurZQChanged(OnCurStasticsDataChanged);
        }
    }

    public override void OnShow()
    {
        GameUIManager.instance.AutoHideWindow("PEP_EquipPolish", "PES_EquipSplit");
    }

    public override void OnClose()
    {
        
    }

    public override void OnRemove()
    {
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GEUIShowDisintegrateItemTooltip, OnShowDisintegrateItemTooltip);
        FenteDex.Singleton<PolishInventoryManager>.GetInstance().UnRegisterDisintegrateCost(OnCostChanged);

        InvDisintegrateView iv = FenteDex.Singleton<InventoryManagerEx>.GetInstance().GetInvView(Common.TInventory.Disintegrate_Bag) as InvDisintegrateView;
        if (iv != null)
        {
            iv.UnRegisterCurDisItemsCountChanged(OnCurStasticsDataChanged);
            iv.UnRegisterCurZQChanged(OnCurStasticsDataChanged);
        }

        // Drops the widget references after the handlers above are unregistered.
        mParent = null;
        mDisintegrateItems = null;
        mdisintegrateTargets = null;
        mLabelPrice = null;
        mButtonDisintegrate = null;
    }

    private void OnBtnDisGreenItemsClicked()
    {
        InvDisintegrateView iv = FenteDex.Singleton<InventoryManagerEx>.GetInstance().GetInvView(Common.TInventory.Disintegrate_Bag) as InvDisintegrateView;
        if (iv == null)
            return;

        iv.SelectItemsByItemClass(TItemClass.Green);
    }

    private void OnBtnDisBlueItemsClicked()
    {
        InvDisintegrateView iv = FenteDex.Singleton<InventoryManagerEx>.GetInstance().GetInvView(Common.TInventory.Disintegrate_Bag) as InvDisintegrateView;
        if (iv == null)
            return;

        iv.SelectItemsByItemClass(TItemClass.Blue);
    }

    private void OnBtnDisRoleDenyItemsClicked()
    {
        InvDisintegrateView iv = FenteDex.Singleton<InventoryManagerEx>.GetInstance().GetInvView(Common.TInventory.Disintegrate_Bag) as InvDisintegrateView;
        if (iv == null)
            return;

        // Entity 0 is used as the local player. If it is not a UserEntity, nothing gets selected.
        UserEntity e = FenteDex.Singleton<EntityManager>.GetInstance().GetEntity(0) as UserEntity;
        if (e == null)
            return;

        iv.SelectItemByRoleDeny(e.mPlayerRole);
    }

    private void OnCostChanged()
    {
        if (mLabelPrice != null)
        {
            // The cost is compared against unbound money only. For example, cost 500 with 300
            // unbound shows "500" in red, cost 200 with 300 shows it in white, and cost 0 or below
            // clears the text.
            int cost = PolishInventoryManager.GetInstance().GetDisintegrateCost();
            int currModey = FenteDex.Singleton<FenteDex.MoneyManger>.GetInstance().GetMoneyValue(T3MoneyType.UNBOUND_MONEY);

            // The text after the number is rich-label markup for an inline currency icon.
            mLabelPrice.text = cost <= 0 ? string.Empty : cost.ToString() + "<I=1,30,30>#item_1:tongqian</I>";
            if (cost > currModey)
            {
                mLabelPrice.color = Color.red;
            }
            else
            {
                mLabelPrice.color = Color.white;
            }
        }
    }

    private void OnBtnDisintegrateClicked()
    {
        if (mDisintegrateItems != null)
        {
            // Slots are scanned in order. The first item whose class, compared as an integer,
            // exceeds Setting.ValuableItem opens the confirmation window and returns. From then on
            // DisintegrateItems runs only through AffrimManager's OnAffirmed.
            for (int index = 0; index < mDisintegrateItems.Length; index++ )
            {
                if (mDisintegrateItems[index] == null)
                    continue;
                GameItem gItem = mDisintegrateItems[index].Item;
                if (gItem == null || gItem.baseItem == null)
                    continue;
                if ((int)gItem.baseItem.ItemClass > Setting.ValuableItem)
                {
                    // The callback and warning text are set on the manager before the window is
                    // shown, so the confirm window can read them when it opens.
                    FenteDex.Singleton<AffrimManager>.GetInstance().OnAffirmed = DisintegrateItems;
                    FenteDex.Singleton<AffrimManager>.GetInstance().WarningWords = GalsaTix.StringManagerParser.instance().GetStaticStringVal("warning_disintegrate");
                    GameUIManager.instance.ShowWindow("PAF_Affirm", true);
                    return;
                }
            }
        }

        // This point is reached when no slot exceeds the threshold, including when every slot is
        // empty or null.
        DisintegrateItems();
    }

    private void DisintegrateItems()
    {
        // The actual request goes through PolishInventoryManager. This panel does not change the
        // slots itself.
        PolishInventoryManager.GetInstance().WantDisintegrate();
    }

    private void OnShowDisintegrateItemTooltip(ClientEvent eve)
    {
        string data = string.Empty;
        // Non-numeric data makes TryParse fail, and no tooltip is shown.
        eve.GetParameter<string>(ref data, 0);

        int index = 0;
        if (int.TryParse(data, out index))
        {
            // The item is fetched before the range check. Only the anchor object depends on the
            // index being 0 to 3 and the slot existing; otherwise go stays null when passed to the
            // tooltip.
            GameItem gItem = PolishInventoryManager.GetInstance().GetWantDisintegrateItem(index);
            GameObject go = null;
            if (index >= 0 && index < 4 && mDisintegrateItems[index] != null)
            {
                go = ObjectCommon.GetChild(mDisintegrateItems[index].gameObject, "b1", true);
            }
            if (gItem != null && gItem.baseItem != null)
            {
                // Builds two tooltip texts from the same item with the main and right stylesheets,
                // keyed by the item class.
                GameUITooltip.ShowTextEx(gItem.GetTooltip(FenteDex.Singleton<UIItemBase.ItemToolTipCSS>.GetInstance().GetMainTPCSS(), false), gItem.GetTooltip(FenteDex.Singleton<UIItemBase.ItemToolTipCSS>.GetInstance().GetRightTPCSS(), false), gItem.baseItem.ItemClass, go);
            }
        }
    }

    private void OnCurStasticsDataChanged()
    {
        InvDisintegrateView iv = FenteDex.Singleton<InventoryManagerEx>.GetInstance().GetInvView(Common.TInventory.Disintegrate_Bag) as InvDisintegrateView;
        if (iv == null)
            return;

        if (mLabCurZQ != null)
        {
            // Shows the current produce total followed by an inline icon.
            mLabCurZQ.text = iv.GetCurZQProduce().ToString() + "<I=1,30,30>#item_1:zhenqi</I>";
        }

        if (mLabCurItCount != null)
        {
            // For example, three selected items show as "×3".
            mLabCurItCount.text = "×" + iv.GetCurDisItems().ToString();
        }
    }

    private void OnTotalStatisticsChanged()
    {
    }

    public void OnHiding()
    {
        totalDisItCount = 0;
        totalProduceZQ = 0;

        // The selection panel is closed only if it is visible, while the split window is hidden
        // every time.
        if (GameUIManager.instance.IsPanelVisible("PSl_Select"))
        {
            GameUIManager.instance.ShowWindow("PSl_Select", false);
        }
        GameUIManager.instance.ShowWindow("PES_EquipSplit", false);

        for (int i = 0; i < 4; ++i)
        {
            // OnSpring is called only on slots that currently hold an item.
            if (mDisintegrateItems[i] != null && mDisintegrateItems[i].Item != null)
            {
                mDisintegrateItems[i].OnSpring();
            }
        }

        if (mParent != null)
        {
            mParent.SetActive(false);
        }
    }

    public void OnDisplaying()
    {
        // When IsGuideUsed returns true, the story guide is shown and the guide use is recorded
        // through both MsgDebug and UIUseFlag.
        if (UIUseFlag.GetInstance().IsGuideUsed(GuideType.LianHua))
        {
            StoryGuideManager.GetInstance().ShowStoryGuideWindow(StoryGuideKey.lian_hua);
            MsgDebug.setGuide_Use(GuideType.LianHua);
            UIUseFlag.GetInstance().setGuideUse(20);
        }

        totalDisItCount = 0;
        totalProduceZQ = 0;

        GameUIManager.instance.ShowWindow("PES_EquipSplit", true);

        if (mParent != null)
        {
            mParent.SetActive(true);
        }
        // The view's callbacks fire only on change, so the labels are filled here once to match
        // the current selection.
        OnCurStasticsDataChanged();
        OnTotalStatisticsChanged();

        // Lets the drag-bag manager check the items after the panel and split window are shown.
        UIDragBagManager.GetInstance().DisintegrateCheckItem();
    }

    public void OnImpulseEnchangInfo(int msgCode0, int msgCode1)
    {
        // Calls while the panel's object is inactive are dropped, so totals only accumulate while
        // the panel is displayed.
        if (!gameObject.activeSelf)
        {
            return;
        }

        // A negative value in either code rejects both, so the two totals always change together.
        if (msgCode0 < 0 || msgCode1 < 0)
        {
            return;
        }
        totalDisItCount += msgCode0;
        totalProduceZQ += msgCode1;
        OnTotalStatisticsChanged();
    }


}
