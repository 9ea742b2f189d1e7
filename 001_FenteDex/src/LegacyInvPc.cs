/*
 * Shows a side-by-side view of the old and new item held in PolishInventoryManager's legacy slots,
 * with each item's icon, name, static properties, vitalize value and quality, plus the cost of the
 * legacy action. Awake wires up the child widgets, registers three manager callbacks (new slot,
 * old slot, cost), and calls each of them once so the view starts from the current state. Each
 * slot handler re-reads its item from the manager, moves its per-item property-change subscription
 * to that item, and redraws the text through the shared Flush helpers. OnRemove must run to undo
 * both the manager and the item subscriptions. OnHidding asks the manager to empty any slot this
 * panel shows as filled.
 */
using UnityEngine;
using FenteDex;
using Common;
using T3MsgHandle;
using GalsaTix;
using System;
using System.Text;

public class LegacyInvPc: GameUIPanelBase 
{
	/// <summary>
	/// Placeholders are {0} the base item's itemClassValue, which picks the TipNameLv style, {1}
	/// the name and {2} the quality; for example class 3, name N and quality 2 give
	/// "&lt;S=TipNameLv3&gt;N +2&lt;/S&gt;".
	/// </summary>
	private const string styNameWithQuality = "<S=TipNameLv{0}>{1} +{2}</S>";
    private const string styNameNoQuality = "<S=TipNameLv{0}>{1}</S>";

	private const string styAtkPropWithQuality = "{0} {1}-{2}<S=TextAscend>({3}+{4}%)</S>";
	private const string styComPropWithQuality = "{0} {1}<S=TextAscend>({2}+{3}%)</S>";

	/// <summary>
	/// Used by GetStaticPropStrings for weapon and ring attack lines: {0} is the looked-up label
	/// and {1}-{2} the min and max, so label L with 10 and 20 gives "L 10-20".
	/// </summary>
	private const string styAtkPropNoQuality = "{0} {1}-{2}";
	private const string styComPropNoQuality = "{0} {1}";

    /// <summary>
    /// Static, so the cache is shared by every instance of the panel; FlushVitalize fills it lazily
    /// and fetches it again for as long as it is still null or empty.
    /// </summary>
    static private string mVitalizeStaticString = null;

    /// <summary>
    /// mParent is the root of the inheritance widgets and is toggled in OnDisplaying and OnHidding;
    /// mGO is only used to find the quit button.
    /// </summary>
    private GameObject mParent = null;
    private GameObject mGO = null;

    private ExUIButton mBtnView = null;                           //查看 
    private ExUIButton mBtnLegacy = null;                     //继承按钮
    private ExUIButton mQuit = null;

    private ExUIRichLabel mLabelCost = null;                      //消耗银两
    /// <summary>
    /// Both arrays are sized to StaticPropertyNumMax; Awake fills them from children rl1 through
    /// rlN, and FlushPropLabel writes one string into each entry.
    /// </summary>
    private ExUIRichLabel[] mLabelOldItemProps = new ExUIRichLabel[ItemStaticProperty.StaticPropertyNumMax];             //老装备属性
    private ExUIRichLabel[] mLabelNewItemProps = new ExUIRichLabel[ItemStaticProperty.StaticPropertyNumMax];            //新装备属性
    private UILabel mOldItemQuality = null;
    private UILabel mNewItemQuality = null;

    private UIComproseMaterislItem mUIOldItem = null;
    private UIComproseMaterislItem mUINewItem = null;
    //是老装备下面的装备名字
    private ExUIRichLabel mOldItemName = null;
    //是新装备下面的装备名字
    private ExUIRichLabel mNewItemName = null;

    private ExUIRichLabel mOldItemVitalize = null;
    private ExUIRichLabel mNewItemVitalize = null;
    /// <summary>
    /// These are the items currently drawn, and each one carries a property-change subscription
    /// that must be removed before the field is replaced or cleared.
    /// </summary>
    private GameItem mOldItem = null;
    private GameItem mNewItem = null;

    private void Awake()
    {

        GameUIManager.SetUILayer(this.gameObject, Common.UILayerLevel.Level_2);

        // If this root is missing, Awake returns before any callback is registered, so every
        // widget field stays null and the handlers return early.
        mParent = ObjectCommon.GetChild(gameObject, "Anchor/Window/jc", true);
        if (mParent == null)
            return;

        mBtnView = ObjectCommon.GetChildComponent<ExUIButton>(mParent, "b_chakan");
        if (mBtnView != null)
            mBtnView.OnButtonClick += this.OnBtnViewClicked;

        mBtnLegacy = ObjectCommon.GetChildComponent<ExUIButton>(mParent, "b_jicheng");
        if (mBtnLegacy != null)
            mBtnLegacy.OnButtonClick += this.OnBtnLegacyClicked;

        mGO = ObjectCommon.GetChild(gameObject, "Anchor/Window/lv0", true);
        mQuit = ObjectCommon.GetChildComponent<ExUIButton>(mGO, "b1");
        if (mQuit != null)
            mQuit.OnButtonClick += this.OnQuit;

        mLabelCost = ObjectCommon.GetChildComponent<ExUIRichLabel>(mParent, "rl1");
        for (int i = 0; i < ItemStaticProperty.StaticPropertyNumMax; i++)
        {
            mLabelOldItemProps[i] = ObjectCommon.GetChildComponent<ExUIRichLabel>(mParent, string.Format("lv1/equip1/rl{0}", i+1));
            mLabelNewItemProps[i] = ObjectCommon.GetChildComponent<ExUIRichLabel>(mParent, string.Format("lv1/equip2/rl{0}", i+1));
        }

        mOldItemVitalize = ObjectCommon.GetChildComponent<ExUIRichLabel>(mParent, "lv1/equip1/rl5");
        mNewItemVitalize = ObjectCommon.GetChildComponent<ExUIRichLabel>(mParent, "lv1/equip2/rl5");

        mOldItemName = ObjectCommon.GetChildComponent<ExUIRichLabel>(mParent, "zb/equip0/rl1");
        mNewItemName = ObjectCommon.GetChildComponent<ExUIRichLabel>(mParent, "zb/equip1/rl1");

        {
            // Each icon block attaches a UIComproseMaterislItem at runtime and points it at the
            // sprites under the slot; the old and new blocks differ only in path, quality label
            // and mType.
            GameObject iconParent = ObjectCommon.GetChild(mParent, "zb/it0", true);
            if (iconParent != null)
            {
                mUIOldItem = iconParent.AddComponent<UIComproseMaterislItem>();
                mUIOldItem.spirteIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(iconParent, "ss3");
                mUIOldItem.qualityIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(iconParent, "ss2");
                mUIOldItem.mUIEquipedSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(iconParent, "se");
                mOldItemQuality = ObjectCommon.GetChildComponent<UILabel>(iconParent, "lqh");

                GameObject itembtn = ObjectCommon.GetChild(iconParent, "b1", true);
                if (itembtn != null)
                {
                    mUIOldItem.SetClickDelegate(itembtn);
                }
                if (mUIOldItem.qualityIcon != null)
                {
                    // Only z changes, to a fixed -7 in the sprite's parent space; x and y keep the
                    // values from the layout.
                    Vector3 pos = mUIOldItem.qualityIcon.transform.localPosition;
                    pos.z = -7f;
                    mUIOldItem.qualityIcon.transform.localPosition = pos;
                }

                // The type tag tells LegacyItemOld and LegacyItemNew apart when both slots share
                // the same OnLegacyItemClicked delegate.
                mUIOldItem.mType = UIComproseMaterislItem.TCombineItemType.LegacyItemOld;
                mUIOldItem.RegisterOnClicked(OnLegacyItemClicked);
            }
        }

        {
            GameObject iconParent = ObjectCommon.GetChild(mParent, "zb/it1", true);
            if (iconParent != null)
            {
                mUINewItem = iconParent.AddComponent<UIComproseMaterislItem>();
                mUINewItem.spirteIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(iconParent, "ss3");
                mUINewItem.qualityIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(iconParent, "ss2");
                mUINewItem.mUIEquipedSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(iconParent, "se");
                mNewItemQuality = ObjectCommon.GetChildComponent<UILabel>(iconParent, "lqh");

                GameObject itembtn = ObjectCommon.GetChild(iconParent, "b1", true);
                if (itembtn != null)
                {
                    mUINewItem.SetClickDelegate(itembtn);
                }
                if (mUINewItem.qualityIcon != null)
                {
                    Vector3 pos = mUINewItem.qualityIcon.transform.localPosition;
                    pos.z = -7f;
                    mUINewItem.qualityIcon.transform.localPosition = pos;
                }

                mUINewItem.mType = UIComproseMaterislItem.TCombineItemType.LegacyItemNew;
                mUINewItem.RegisterOnClicked(OnLegacyItemClicked);
            }
        }

        // Registration comes before the three direct calls below, so later changes reach the
        // panel, while the direct calls draw the state that exists now.
        FenteDex.Singleton<PolishInventoryManager>.GetInstance().RegisterLegacyCost(OnCostChanged);
        FenteDex.Singleton<PolishInventoryManager>.GetInstance().RegisterLegacyNewItemSlot(OnNewItemChanged);
        FenteDex.Singleton<PolishInventoryManager>.GetInstance().RegisterLegacyOldItemSlot(OnOldItemChanged);

        OnNewItemChanged();
        OnOldItemChanged();
        OnCostChanged();
    }

	/// <summary>
	/// When IsGuideUsed returns true for JiCheng, the story guide window is shown and the flag is
	/// set through setGuideUse(21); OnDisplaying repeats the same check.
	/// </summary>
	public override void OnShow()
	{
        //引导继承
        if (FenteDex.Singleton<UIUseFlag>.GetInstance().IsGuideUsed(Common.GuideType.JiCheng))
        {
            MsgDebug.setGuide_Use(Common.GuideType.JiCheng);
            FenteDex.Singleton<StoryGuideManager>.GetInstance().ShowStoryGuideWindow(Common.StoryGuideKey.ji_cheng);
            FenteDex.Singleton<UIUseFlag>.GetInstance().setGuideUse(21);
        }
	}

	public override void OnClose()
	{
	}

	public override void OnRemove()
	{
        // The delegates passed here must be the same handlers registered in Awake for
        // unregistration to match them.
        FenteDex.Singleton<PolishInventoryManager>.GetInstance().UnRegisterLegacyCost(OnCostChanged);
        FenteDex.Singleton<PolishInventoryManager>.GetInstance().UnRegisterLegacyNewItemSlot(OnNewItemChanged);
        FenteDex.Singleton<PolishInventoryManager>.GetInstance().UnRegisterLegacyOldItemSlot(OnOldItemChanged);

        mParent = null;
        mBtnView = null;
        mBtnLegacy = null;
        mLabelCost = null;
        mLabelOldItemProps = null;
        mLabelNewItemProps = null;
        mOldItemQuality = null;
        mNewItemQuality = null;
        mUIOldItem = null;
        mUINewItem = null;
        mOldItemName = null;
        mNewItemName = null;
        mOldItemVitalize = null;
        mNewItemVitalize = null;
        // Item subscriptions are dropped before the fields are nulled; otherwise the items would
        // keep calling handlers on a panel that has been removed.
        if (mOldItem != null)
            mOldItem.UnRegisterItemPropertyChanged(OnOldItemPropChanged);
        if (mNewItem != null)
            mNewItem.UnRegisterItemPropertyChanged(OnNewItemPropChanged);
        mOldItem = null;
        mNewItem = null;
	}

	/// <summary>
	/// Finds the new item's position in the vitalize bag by comparing references over positions 0
	/// to 99; 100 serves as the not-found marker, and the method then does nothing.
	/// </summary>
	private void OnBtnViewClicked()
	{
        if (mNewItem == null)
            return;

        UInt32 index = 100;
        for (UInt32 pos = 0; pos < 100; pos++)
        {
            GameItem item = FenteDex.Singleton<PolishInventoryManager>.GetInstance().GetVitalzieItem(pos);
            if (mNewItem == item)
            {
                index = pos;
                break;
            }
        }
        if (index == 100)
            return;

        // For example, a new item at position 7 gives a swap request from {Vitalize_Bag, 7} to
        // {Vitalize_Bag, 102}; this only happens when UIPolishPcEx.Instance exists, after
        // ShowVitalize.
        if (UIPolishPcEx.Instance != null)
        {
            UIPolishPcEx.Instance.ShowVitalize();
            UIInventoryIndex From;
            From.gridtype = TInventory.Vitalize_Bag;
            From.index = (int)index;

            UIInventoryIndex To;
            To.gridtype = TInventory.Vitalize_Bag;
            To.index = 102;
            FenteDex.Singleton<PolishInventoryManager>.GetInstance().WantSwapPolishItems(From, To);
        }
	}

	private void OnBtnLegacyClicked()
	{
		// The click only forwards a request; any redraw must come back through the callbacks
		// registered in Awake.
		FenteDex.Singleton<PolishInventoryManager>.GetInstance().WantLegacyItem();
	}

	private void OnNewItemChanged()
	{
        if (mUINewItem == null)
            return;

        // With no item, or an item without baseItem, the icon is cleared and the equipped marker
        // is hidden. Otherwise the marker is shown only if the item is bound to the Handling or
        // Equipment view.
        GameItem item = FenteDex.Singleton<PolishInventoryManager>.GetInstance().GetLegacyNewItem();
        if (item == null || item.baseItem == null)
        {
            mUINewItem.FlushItem(null, 0, 0);
            if (mUINewItem.mUIEquipedSprite != null)
                mUINewItem.mUIEquipedSprite.gameObject.SetActive(false);
        }
        else
        {
            mUINewItem.FlushItem(item.baseItem, 0, 0);
            if (mUINewItem.mUIEquipedSprite != null)
            {
                if (item.HasViewBinded(TInventory.Handling )|| item.HasViewBinded(TInventory.Equipment ))
                    mUINewItem.mUIEquipedSprite.gameObject.SetActive(true);
                else
                    mUINewItem.mUIEquipedSprite.gameObject.SetActive(false);
            }
        }

        // Swaps the subscription from the previous item to the new one. An item with a null
        // baseItem is still stored and subscribed, and the Flush helpers then draw it as blank.
        if (mNewItem != null)
            mNewItem.UnRegisterItemPropertyChanged(OnNewItemPropChanged);

        mNewItem = item;
        if (mNewItem != null)
                mNewItem.RegisterItemPropertyChanged(OnNewItemPropChanged);

        // The text is redrawn directly because changing the slot does not trigger the item's own
        // property-change event.
        OnNewItemPropChanged();
	}

	private void OnOldItemChanged()
	{
        if (mUIOldItem == null)
            return;

        // This mirrors OnNewItemChanged for the old slot, using the old-item widgets and
        // OnOldItemPropChanged.
        GameItem item = FenteDex.Singleton<PolishInventoryManager>.GetInstance().GetLegacyOldItem();
        if (item == null || item.baseItem == null)
        {
            mUIOldItem.FlushItem(null, 0, 0);
            if (mUIOldItem.mUIEquipedSprite != null)
                mUIOldItem.mUIEquipedSprite.gameObject.SetActive(false);
        }
        else
        {
            mUIOldItem.FlushItem(item.baseItem, 0, 0);
            if (mUIOldItem.mUIEquipedSprite != null)
            {
                if (item.HasViewBinded(TInventory.Handling) || item.HasViewBinded(TInventory.Equipment))
                    mUIOldItem.mUIEquipedSprite.gameObject.SetActive(true);
                else
                    mUIOldItem.mUIEquipedSprite.gameObject.SetActive(false);
            }
        }

        if (mOldItem != null)
            mOldItem.UnRegisterItemPropertyChanged(OnOldItemPropChanged);

        mOldItem = item;
        if (mOldItem != null)
            mOldItem.RegisterItemPropertyChanged(OnOldItemPropChanged);

        OnOldItemPropChanged();
	}

	private void OnNewItemPropChanged()
	{
        FlushItemName(mNewItemName, mNewItem);
        FlushPropLabel(mLabelNewItemProps, mNewItem);
        FlushVitalize(mNewItemVitalize, mNewItem);
        // The quality label reads "+N", for example "+3" for quality 3, and stays empty when there
        // is no item or the quality is 0.
        if (mNewItemQuality != null)
        {
            if (mNewItem == null || mNewItem.GetQuality() == 0)
            {
                mNewItemQuality.text = string.Empty;
            }
            else
            {
                mNewItemQuality.text = string.Format("+{0}", mNewItem.GetQuality());
            }
        }
	}

	private void OnOldItemPropChanged()
	{
        FlushItemName(mOldItemName, mOldItem);
        FlushPropLabel(mLabelOldItemProps, mOldItem);
        FlushVitalize(mOldItemVitalize, mOldItem);
        if (mOldItemQuality != null)
        {
            if (mOldItem == null || mOldItem.GetQuality() == 0)
            {
                mOldItemQuality.text = string.Empty;
            }
            else
            {
                mOldItemQuality.text = string.Format("+{0}", mOldItem.GetQuality());
            }
        }
	}

    private void OnCostChanged()
    {
        if (mLabelCost == null)
            return;
        T3MoneyType type;
        int value;
        // The label is left empty when the manager reports no cost, when the money type value is 4
        // or more, or when the amount is not positive.
        bool ret = FenteDex.Singleton<PolishInventoryManager>.GetInstance().GetLegacyCost(out type, out value);
        if (!ret)
        {
            mLabelCost.text = string.Empty;
            return;
        }
        if ((int)type >= 4 || value <= 0)
        {
            mLabelCost.text = string.Empty;
            return;
        }
        mLabelCost.text = value.ToString() + "<I=1,30,30>#item_1:tongqian</I>";
        // The colour compares the player's balance of that money type with the cost; for example a
        // cost of 500 against a balance of 300 turns the text red, and 500 or more keeps it white.
        int readValue = FenteDex.Singleton<MoneyManger>.GetInstance().GetMoneyValue(type);
        if (readValue >= value)
        {
            mLabelCost.color = Color.white;
        }
        else
        {
            mLabelCost.color = Color.red;
        }
    }

	private void OnLegacyItemClicked(UIComproseMaterislItem item)
	{
	}

    private void FlushVitalize(ExUIRichLabel label, GameItem item)
    {
        if (label == null)
            return;

        // The label stays empty when there is no item or the enchant value is 0; otherwise it
        // shows the cached Vitalize string and the value, for example "+12%" for 12.
        if (item == null || item.GetEnchantValue() == 0)
        {
            label.text = string.Empty;
        }
        else
        {
            if (string.IsNullOrEmpty(mVitalizeStaticString))
            {
                mVitalizeStaticString = StringManagerParser.instance().GetStaticStringVal("Vitalize");
            }
            label.text = string.Format("<S=TextAscend>{0} +{1}%</S>", mVitalizeStaticString, item.GetEnchantValue()); 
        }
    }

    //刷新显示装备属性
    //@label: 需要刷新的属性标签
    //@item:	道具
    private void FlushPropLabel(ExUIRichLabel[] label, GameItem item)
    {
        if (label == null)
            return;
        // GetStaticPropStrings always returns StaticPropertyNumMax entries, matching the arrays
        // built in Awake, so the empty branch only matters for a label array of a different
        // length.
        string[] attrs = GetStaticPropStrings(item);
        for (int i = 0; i < label.Length; i++)
        {
            if (i < attrs.Length)
                label[i].text = attrs[i];
            else
                label[i].text = string.Empty;
        }
    }

    //format str;
    private void FlushItemName(ExUIRichLabel label, GameItem item)
    {
        if (label == null)
            return;

        if (item == null || item.baseItem == null)
        {
            label.text = string.Empty;
            return;
        }
        // A quality of 0 or less uses the plain name format; a positive quality appends
        // "+quality".
        if (item.GetQuality() <= 0)
            label.text = string.Format(styNameNoQuality, item.baseItem.itemClassValue, item.baseItem.m_Name);
        else
            label.text = string.Format(styNameWithQuality, item.baseItem.itemClassValue, item.baseItem.m_Name, item.GetQuality());
    }


    private string[] GetStaticPropStrings(GameItem item)
    {
        // Every entry starts out empty, so the early returns and the unmatched branches below
        // still yield a full array of blank lines.
        string[] res = new string[ItemStaticProperty.StaticPropertyNumMax];
        for (int i = 0; i < ItemStaticProperty.StaticPropertyNumMax; i++)
            res[i] = string.Empty;

        if (item == null || item.baseItem == null)
            return res;
        ItemStaticProperty prop = item.GetStaticProp();
        if (prop == null)
            return res;

        StringBuilder sb = new StringBuilder(256);
        // One builder is reused for every line; its Length is reset after each line so text from
        // one line never leaks into the next.
        sb.Length = 0;

        // Weapons and rings produce at most two lines, physical attack first. Any other type is
        // handled only if IsEquipment accepts it, and anything else stays all empty.
        if (ItemTypeSupport.IsWeapon(item.baseItem.m_ItemType) || item.baseItem.m_ItemType == TItemType.Ring)
        {
            ItemStaticProperty.AtkValue phyAtk = ItemStaticProperty.EmptyAtkValue;
            ItemStaticProperty.AtkValue magAtk = ItemStaticProperty.EmptyAtkValue;
            phyAtk = prop.GetPhyAtkValue();
            magAtk = prop.GetMagAtkValue();
            if (phyAtk != ItemStaticProperty.EmptyAtkValue)
            {
                sb.AppendFormat(styAtkPropNoQuality, StringManagerParser.instance().GetStaticStringVal("PhyAtk"), phyAtk.Min, phyAtk.Max);
                res[0] = sb.ToString();
                sb.Length = 0;
            }
            if (magAtk != ItemStaticProperty.EmptyAtkValue)
            {
                sb.AppendFormat(styAtkPropNoQuality, StringManagerParser.instance().GetStaticStringVal("MagAtk"), magAtk.Min, magAtk.Max);
                // With no physical attack, the magic line moves up into res[0]; for example magic
                // 5-9 alone gives res[0] as "label 5-9" and leaves res[1] empty.
                if (!string.IsNullOrEmpty(res[0]))
                    res[1] = sb.ToString();
                else
                    res[0] = sb.ToString();
                sb.Length = 0;
            }
        }
        else if (ItemTypeSupport.IsEquipment(item.baseItem.m_ItemType))
        {
            // One line is written per property, using each modifier's show name and value, up to
            // the smaller of Count and the array size; for example Count 2 with 4 slots fills
            // res[0] and res[1] and leaves the rest empty.
            int cnt = prop.Count;
            for (int i = 0; i < ItemStaticProperty.StaticPropertyNumMax; i++)
            {
					
                if (i >= cnt)
                    res[i] = string.Empty;
                else
                {
                    sb.Length = 0;
                    ItemStaticPropertyModifierValue value = prop[i];
                    sb.AppendFormat(styComPropNoQuality, value.TranslateIDToShowName(), value.Modifier);
                    res[i] = sb.ToString();
                }
            }
        }
        return res;
    }

	public void OnDisplaying()
	{
        //引导继承
        if (FenteDex.Singleton<UIUseFlag>.GetInstance().IsGuideUsed(Common.GuideType.JiCheng))
        {
            MsgDebug.setGuide_Use(Common.GuideType.JiCheng);
            FenteDex.Singleton<StoryGuideManager>.GetInstance().ShowStoryGuideWindow(Common.StoryGuideKey.ji_cheng);
            FenteDex.Singleton<UIUseFlag>.GetInstance().setGuideUse(21);
        }


        // Opens the PEI_EquipInherit window by name and shows the inheritance root, which
        // OnHidding hides again.
        GameUIManager.instance.ShowWindow( "PEI_EquipInherit" ,true,null );
		if( mParent != null )
			mParent.SetActive( true );
	}

	public void OnHidding()
	{
        // PSl_Select is closed only when it is visible; the inherit window is always closed.
        if( GameUIManager.instance.IsPanelVisible("PSl_Select" ) )
            GameUIManager.instance.ShowWindow(   "PSl_Select",false,null );

		//继承界面不要禁用背包界面。
		GameUIManager.instance.ShowWindow(  "PEI_EquipInherit",false ,null );

        if( mParent != null)
            mParent.SetActive( false );
        // Removal is requested only for slots this panel currently shows as holding an item.
        if( mOldItem != null )
            FenteDex.Singleton<PolishInventoryManager>.GetInstance().WantRemoveLegacyOldItem();
        if (mNewItem != null)
            FenteDex.Singleton<PolishInventoryManager>.GetInstance().WantRemoveLegacynewItem();
	}
	
	public void OnQuit()
	{
        // This only closes the window by name; it does not itself request the slot removals that
        // OnHidding makes.
        GameUIManager.instance.ShowWindow("PEI_EquipInherit", false,null);
	}
}
