/*
 * Builds and refreshes a compose panel whose state lives in the PolishInventoryManager singleton.
 * Awake finds widgets under "Anchor/Window/hc" and attaches slot components for the target,
 * designer, legacy item and six cost materials. It then subscribes four refresh handlers to the
 * manager and calls each once, so the panel matches the manager's state before any change event
 * arrives. Each handler reads an index or sheet id from the manager and resolves it through
 * InventoriesManager or SheetManager. OnDisplaying and OnHidding switch the "PEC_EquipCompose"
 * window and the hc object on and off, and OnRemove unsubscribes the handlers and drops the
 * references.
 */
using UnityEngine;
using System;
using Common;
using FenteDex;




public class UICompose : GameUIPanelBase
{
    /// <summary>
    /// Root found at "Anchor/Window"; if it is missing, Awake returns before anything else is
    /// built, so every other field stays null.
    /// </summary>
    private GameObject window;
    private UIPolishItem mDesignerItem;
    private ExUIButton mBtnCompose;
    private UIComproseMaterislItem mTargetItem;
    private ExUIRichLabel mLabelCost;
    private UIComposeLegacyItem mLegacyItem;
    /// <summary>
    /// Cost material slots, filled from children it2 to it7; an entry stays null when its child
    /// object is not found.
    /// </summary>
    private UIComproseMaterislItem[] mMaterialItem = new UIComproseMaterislItem[6];
    private GameObject mParentObj;
    private UILabel mLabelLegacyName;
    private UILabel mLabelDesignerName;
	
	/// <summary>
	/// Each early return also skips the handler registration at the end, so a panel without its
	/// window or "hc" object never refreshes from the manager.
	/// </summary>
	void Awake()
	{
        GameUIManager.SetUILayer(gameObject, Common.UILayerLevel.Level_2);
		window = ObjectCommon.GetChild (gameObject, "Anchor/Window", true);
		
		if(window == null)
		{
			return;
		}
	
        mParentObj = ObjectCommon.GetChild(window, "hc", true);
        if (mParentObj == null) 
        {
            return;
        }

		mBtnCompose  = ObjectCommon.GetChildComponent<ExUIButton>(mParentObj, "lv2/b_Compose");
		if(mBtnCompose != null)
		{
			mBtnCompose.OnButtonClick += OnBtnComposeClicked;
		}
		
		// The target slot's icons come from its own object, but its name label is looked up from
		// mParentObj at "lv1/hecheng/cailiao/l9".
		GameObject tObj = ObjectCommon.GetChild(mParentObj, "lv1/hecheng/it0", true);
		if(tObj != null)
		{
			mTargetItem = tObj.AddComponent<UIComproseMaterislItem>();
			mTargetItem.spirteIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(tObj, "ss3");
			mTargetItem.qualityIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(tObj, "ss2");
			mTargetItem.mLabelName = ObjectCommon.GetChildComponent<UILabel>(mParentObj, "lv1/hecheng/cailiao/l9");
			
			GameObject tClickObj = ObjectCommon.GetChild(tObj, "b1", true);
			if(tClickObj != null)
			{
				mTargetItem.SetClickDelegate(tClickObj);
			}
			
			// Marks this slot as the combine result, unlike the material slots, which are tagged
			// CostMaterial.
			mTargetItem.mType = UIComproseMaterislItem.TCombineItemType.Target;
		}

		// The designer slot is looked up from window rather than mParentObj. When it is absent,
		// versionFix turns false, and OnDisplaying then refuses to open the panel.
		tObj = ObjectCommon.GetChild(window, "hc/it0", true);
		if(tObj != null)
		{
			mDesignerItem = tObj.AddComponent<UIPolishItem>();
			mDesignerItem.spirteIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(tObj, "ss3");
			mDesignerItem.qualityIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(tObj, "ss2");
			GameObject tClickObj = ObjectCommon.GetChild(tObj, "b1", true);
			if(tClickObj != null)
			{
				mDesignerItem.SetClickDelegate(tClickObj);
			}
            // The enum name is stored as a string, presumably so a click on this slot opens the
            // designer selection list. Tooltips are turned off for clicks.
            mDesignerItem.mSelectItemTypeName = UIItemSelect.TItemSelectType.DesignerList.ToString();
            mDesignerItem.mClickShowToolTip = false;

		}
        else
        {
            versionFix = false;
        }

		tObj = ObjectCommon.GetChild (mParentObj, "lv1/hecheng/cailiao/it1", true);
		if(tObj != null)
		{
			mLegacyItem = tObj.AddComponent<UIComposeLegacyItem>();
            mLegacyItem.spirteIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(tObj, "ss3");
			mLegacyItem.qualityIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(tObj, "ss2");
			mLegacyItem.mUIEquipedSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(tObj, "se");
			
			GameObject tClickObj = ObjectCommon.GetChild(tObj, "b1", true);
			if(tClickObj != null)
			{
				mLegacyItem.SetClickDelegate(tClickObj);
			}
		}

        // Slot i takes object it{i+2}, its name label l{2i+1} and its count label l{2i+2}. For
        // example, i = 0 uses it2, l1 and l2, and i = 5 uses it7, l11 and l12.
        for (int i = 0; i < 6; ++i)
		{
			tObj = ObjectCommon.GetChild (mParentObj, string.Format("lv1/hecheng/cailiao/it{0}", i+2), true);
			if(tObj != null)
			{
				mMaterialItem[i] = tObj.AddComponent<UIComproseMaterislItem>();
				mMaterialItem[i].mLabelName = ObjectCommon.GetChildComponent<UILabel>(mParentObj, string.Format("lv1/hecheng/cailiao/l{0}", i*2+1));
				mMaterialItem[i].mLabelCount = ObjectCommon.GetChildComponent<UILabel>(mParentObj, string.Format("lv1/hecheng/cailiao/l{0}", i*2+2));
			   mMaterialItem[i].spirteIcon= ObjectCommon.GetChildComponent<UISlicedSprite>(tObj, "ss3");
				mMaterialItem[i].qualityIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(tObj, "ss2");
				mMaterialItem[i].mType = UIComproseMaterislItem.TCombineItemType.CostMaterial;

				GameObject tClickObj = ObjectCommon.GetChild(tObj, "b1", true);
				if(tClickObj != null)
				{
					mMaterialItem[i].SetClickDelegate(tClickObj);
				}
				if(mMaterialItem[i].qualityIcon != null)
				{
					// Only the z of the quality frame's local position changes, to -7; x and y are
					// kept.
					Vector3 tVector3 = mMaterialItem[i].qualityIcon.transform.localPosition;
					tVector3.z = -7f;
					mMaterialItem[i].qualityIcon.transform.localPosition = tVector3;
				}
				mMaterialItem[i].InitMaterialItem(i);
			}
		}

        // The cost label starts empty, and OnCombineCostChanged fills it in at the end of Awake.
        mLabelCost = ObjectCommon.GetChildComponent<ExUIRichLabel>(mParentObj, "lv1/hecheng/rl1");
        if (mLabelCost != null)
        {
            mLabelCost.text = string.Empty;
        }

        mLabelLegacyName = ObjectCommon.GetChildComponent<UILabel>(mParentObj, "lv1/hecheng/cailiao/l7");
        mLabelDesignerName = ObjectCommon.GetChildComponent<UILabel>(mParentObj, "it0/l3");

        // These four subscriptions hold delegates to this panel inside the singleton, and OnRemove
        // must remove them again.
        FenteDex.Singleton<PolishInventoryManager>.GetInstance().RegisterLegacy(OnLegacyChanged);
        FenteDex.Singleton<PolishInventoryManager>.GetInstance().RegisterCombineTarget(OnCombineTargetChanged);
        FenteDex.Singleton<PolishInventoryManager>.GetInstance().RegisterCombineCost(OnCombineCostChanged);
        FenteDex.Singleton<PolishInventoryManager>.GetInstance().RegisterCombineDeignerIndexChanged(OnDesignerChanged);

        // 初始化界面
        OnDesignerChanged();
        // The designer handler runs first, then legacy, target and cost; none of them reads
        // another's output.
        OnLegacyChanged();
        OnCombineTargetChanged();
        OnCombineCostChanged();
    }

    /// <summary>
    /// Cleared only in Awake, when the designer slot object is missing.
    /// </summary>
    bool versionFix = true;
    /// <summary>
    /// Called when the panel opens. With versionFix false, it shows the "UI_VERSION_CRASH" message
    /// and hides the compose window instead of showing it.
    /// </summary>
    public void OnDisplaying()
    {
        if (!versionFix)
        {
            RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("UI_VERSION_CRASH");
            GameUIManager.instance.ShowWindow("PEC_EquipCompose", false);
            return;

        }
        // If the manager reports the compose guide as pending, the client marks it used, opens the
        // story guide and sets use flag 19, then opens the panel as usual.
        if (FenteDex.Singleton<UIUseFlag>.GetInstance().IsGuideUsed(Common.GuideType.HeCheng))
        {

            T3MsgHandle.MsgDebug.setGuide_Use(Common.GuideType.HeCheng);
            FenteDex.Singleton<StoryGuideManager>.GetInstance().ShowStoryGuideWindow(StoryGuideKey.he_cheng);

            FenteDex.Singleton<UIUseFlag>.GetInstance().setGuideUse(19);
        }

        GameUIManager.instance.ShowWindow("PEC_EquipCompose", true);
        if (mParentObj != null)
        {
            mParentObj.SetActive(true);
        }

    }
    
    /// <summary>
    /// Closes the selection panel first if it is open, then hides the compose window and the hc
    /// object.
    /// </summary>
    public void OnHidding()
    {
       if( GameUIManager.instance.IsPanelVisible("PSl_Select") )
        {
            GameUIManager.instance.ShowWindow("PSl_Select", false);
        }
        GameUIManager.instance.ShowWindow("PEC_EquipCompose", false);
        if (mParentObj != null)
        {
            mParentObj.SetActive(false);
        }

    }

    /// <summary>
    /// If the designer slot exists, it always follows the manager's current designer index. The
    /// name label is cleared when no item or base item sits at that index; otherwise it shows the
    /// name in the item-class colour.
    /// </summary>
    private void OnDesignerChanged()
    {
        if (mDesignerItem == null)
        {
            if (mLabelDesignerName != null)
            {
                mLabelDesignerName.text = string.Empty;
            }
            return;
        }

        mDesignerItem.ChangeIndex(Common.TInventory.DesignerList, FenteDex.Singleton<PolishInventoryManager>.GetInstance().GetCurDesignerIndex());

        if (mLabelDesignerName != null)
        {
            GameItem tDesigner = InventoriesManager.instance.GetItem(Common.TInventory.DesignerList, FenteDex.Singleton<PolishInventoryManager>.GetInstance().GetCurDesignerIndex());
            if (tDesigner == null || tDesigner.baseItem == null)
            {
                mLabelDesignerName.text = string.Empty;
            }
            else
            {
                mLabelDesignerName.text = tDesigner.baseItem.m_Name;
                mLabelDesignerName.color = ItemCommonConf.GetClassColor(tDesigner.baseItem.ItemClass);
            }
            
        }

    }
    
    /// <summary>
    /// Three-way fallback. It prefers the real item in Combine_Bag at the legacy index. If there is
    /// none, it shows the required legacy sheet as a preview. If neither exists, it clears the slot
    /// and the name label.
    /// </summary>
    private void OnLegacyChanged()
    {
        if(mLegacyItem == null)
        {
            if (mLabelLegacyName != null)
            {
                mLabelLegacyName.text = string.Empty;
            }
            return;
        }
        
        int curIndex06 = FenteDex.Singleton<PolishInventoryManager>.GetInstance().GetLegacyIndex();

        int curSheetId = FenteDex.Singleton<PolishInventoryManager>.GetInstance().GetNeedLegacySheetID();

        GameItem tGameItem = InventoriesManager.instance.GetItem(TInventory.Combine_Bag, curIndex06);

        // The sheet id is cast to uint before the lookup, so the manager's int id is read as
        // unsigned.
        T3Sheets.ItemSheet tItemSheet = SheetManager.GetInstance().GetItemSheet((uint)curSheetId);
        if (tGameItem != null && tGameItem.baseItem != null)
        {
            mLegacyItem.UpdateLegacyItem(tGameItem);
            if (tGameItem.baseItem != null && mLabelLegacyName != null)
            {
                mLabelLegacyName.text = tGameItem.baseItem.m_Name;
                mLabelLegacyName.color = ItemCommonConf.GetClassColor(tGameItem.baseItem.ItemClass);
            }
        }
        else if (tItemSheet != null)
        {
            mLegacyItem.UpdateLegacyItem(tItemSheet);
            if (mLabelLegacyName != null)
            {
                mLabelLegacyName.text = tItemSheet.m_Name;
                mLabelLegacyName.color = ItemCommonConf.GetClassColor(tItemSheet.ItemClass);
            }
        }
        else
        {
            mLegacyItem.ClearLegacyItem();
            if (mLabelLegacyName != null)
            {
                mLabelLegacyName.text = string.Empty;
            }
        }
    }
    
    /// <summary>
    /// GetCombineCost returns false when no cost applies, and the label is then cleared. Otherwise
    /// the amount is compared with the player's balance in the same currency.
    /// </summary>
    private void OnCombineCostChanged()
    {
        T3MoneyType costType = T3MoneyType.NB_MoneyType;

        System.Int32 costValue = 0;

        bool bCsotTypeExist = FenteDex.Singleton<PolishInventoryManager>.GetInstance().GetCombineCost(out costType, out costValue);
        if (!bCsotTypeExist)
        {
            if (mLabelCost != null)
            {
                mLabelCost.text = string.Empty;
            }
            return;
        }
        int nCurValue = FenteDex.Singleton<MoneyManger>.GetInstance().GetMoneyValue(costType);

        if (mLabelCost != null)
        {
            // A cost of 0 or less shows nothing. A positive cost is followed by inline icon
            // markup, so 500 renders as "500" plus the currency icon.
            mLabelCost.text = costValue > 0 ? costValue.ToString() + "<I=1,30,30>#item_1:tongqian</I>" : string.Empty;

            // Red means the player can't pay. For example, a cost of 500 against 300 held turns
            // the label red; 300 against 300 stays white.
            if (costValue > nCurValue)
            {
                mLabelCost.color = Color.red;
            }
            else
            {
                mLabelCost.color = Color.white;
            }
        }
    }
    
    /// <summary>
    /// Resets the target slot from the target sheet, then adds quality and required level. Quality
    /// comes from the legacy item in Combine_Bag and the level from its base item. Without a legacy
    /// item, quality is 0 and the level comes from the target sheet.
    /// </summary>
    private void OnCombineTargetChanged()
    {
        int curSheetID = FenteDex.Singleton<PolishInventoryManager>.GetInstance().GetCombineTargetSheet();
        
        if (mTargetItem != null)
        {
            int curIndex06 = FenteDex.Singleton<PolishInventoryManager>.GetInstance().GetLegacyIndex();
            GameItem tLegacy = InventoriesManager.instance.GetItem(TInventory.Combine_Bag, curIndex06);
            T3Sheets.ItemSheet tItemSheet = SheetManager.GetInstance().GetItemSheet((uint)curSheetID);
            // Runs even when the sheet lookup fails, so the slot is refreshed with a null sheet
            // before the info branches are skipped.
            mTargetItem.FlushItem(tItemSheet, 0, 0); 

            if (tLegacy != null && tItemSheet != null)
            {
                mTargetItem.AppendItemInfo( tLegacy.GetQuality(), tLegacy.baseItem.userMinLevel );

            }
            else if(tItemSheet != null)
            {
                mTargetItem.AppendItemInfo(0, tItemSheet.userMinLevel);
            }
        
        }

    }
    
    /// <summary>
    /// Only forwards the request; any checks on cost or materials happen in the manager.
    /// </summary>
    private void OnBtnComposeClicked ()
    {
        FenteDex.Singleton<PolishInventoryManager>.GetInstance().WantComposeItem();
    }
    
    public override void OnShow()
    {
        // Asks the UI manager to auto-hide between the polish and compose windows when this panel
        // is shown.
        GameUIManager.instance.AutoHideWindow("PEP_EquipPolish", "PEC_EquipCompose");
    }
    
    public override void OnClose()
    {
      
    }
    
    /// <summary>
    /// Unsubscribes all four handlers from the singleton, then nulls the cached widgets, so no
    /// callback fires after removal.
    /// </summary>
    public override void OnRemove ()
    {
        FenteDex.Singleton<PolishInventoryManager>.GetInstance().UnRegisterLegacy(OnLegacyChanged);
        FenteDex.Singleton<PolishInventoryManager>.GetInstance().UnRegisterCombineTarget(OnCombineTargetChanged);
        FenteDex.Singleton<PolishInventoryManager>.GetInstance().UnRegisterCombineCost(OnCombineCostChanged);
        FenteDex.Singleton<PolishInventoryManager>.GetInstance().UnRegisterCombineDeignerIDChanged(OnDesignerChanged);
        window = null;
        mMaterialItem = null;
        mBtnCompose = null;
        mTargetItem = null;
        mLabelCost = null;
        mLegacyItem = null;
        mDesignerItem = null;
        mParentObj = null;
    }

    /// <summary>
    /// Hides the "PCo_Compose" window; the GameObject argument is not read.
    /// </summary>
    void OnClickCloseButton(GameObject go)
    {
        GameUIManager.instance.ShowWindow("PCo_Compose", false);
    }
}
