/*
 * Drives the equipment-processing panel. It builds 90 bag slot views and up to five process tabs
 * from named child objects. One tab at a time picks which sub-panel is displayed and which
 * inventory bag the slots show, and tab positions stay packed as windows open or close. The static
 * viewType carries the chosen tab across openings: each tab click sets it, loads the sub-panel
 * window if its cached reference is null, and then ResetPanelUI and FlushItems both read it. Awake
 * must run before OnShow, because it fills mItemsList, the parallel tab arrays and the event
 * subscriptions that OnRemove later drops.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Common;
using static GameItem;
using FenteDex;
using GalsaTix;
using UnityEngine;

/// <summary>
/// Awake overwrites mInstance each time it runs, so Instance returns the panel that was awakened
/// most recently.
/// </summary>
internal class UIPolishPcEx : GameUIPanelBase
{
	/// <summary>
	/// Static and shared by every instance. Awake clears it and refills it with the single Name
	/// block, so repeated Awake calls never stack duplicates, and OnRemove empties it.
	/// </summary>
	public static List<ItemToolTipBlock> mItemNameToolTipFilter = new List<ItemToolTipBlock>(); // 物品ToolTip对名称过滤
	/// <summary>
	/// Same lifecycle as the name filter, holding only the MinLvReq block.
	/// </summary>
	public static List<ItemToolTipBlock> mItemLevelToolTipFilter = new List<ItemToolTipBlock>(); // 物品ToolTip对等级过滤
	/// <summary>
	/// Composite format with three placeholders: {0} sits before an arrow icon, {1} fills the S
	/// tag's value and {2} is the text inside that tag.
	/// </summary>
	public static string styStrScoresWithGodGivProp = "<A=0>{0} <I=20, 28, 17>arrow_right</I><S={1}> {2}</S></A>";
    /// <summary>
    /// {0} fills the S tag, and {1} and {2} are written with a slash between them; for example 3
    /// and 5 give 3/5 inside the tag.
    /// </summary>
    public static string styStrStoneCount = "<S={0}>{1}/{2}</S>";
    public static string styStrScoreWithColor = "<S={0}>{1}</S>";

    /// <summary>
    /// Size of the three parallel arrays below; index k of mObjArray, mDefaultPos and mMap always
    /// refers to the same process tab.
    /// </summary>
    private const int mWindowCount = 5;
    private const int itemMaxCount = 100;
    /// <summary>
    /// Number of slot children, it0 through it89, that Awake looks up and FlushItems binds;
    /// FlushItems does nothing unless mItemsList holds at least this many entries.
    /// </summary>
    private int mItemsCount = 90;
    private GameObject[] mObjArray = new GameObject[mWindowCount];
    /// <summary>
    /// Holds slot positions, not per-tab positions: after Awake's sorting passes, smaller x values
    /// move toward the front, and UpdatePos hands the entries out to active tabs in order.
    /// </summary>
    private Vector3[] mDefaultPos = new Vector3[mWindowCount];
    /// <summary>
    /// The window whose open state decides whether the tab at the same index is visible.
    /// </summary>
    private Window[] mMap = new Window[mWindowCount];
    private List<UIPolishItem> mItemsList;
    private ExUITab mEquipedItemTab;
    private ExUITab mOtherItemTab;
    private ExUITab mVitalizeTab;
    private ExUITab mEnchantTab;
    private ExUITab mEvaluateTab;
    private ExUITab mDisintegrateTab;
    private ExUITab mComposeTab;
    private ExUITab mLegacyTab;
    private ExUITab mGemXiangQTab;
    private EnchantInvPC enchantInv;
    private VitalizeInvPc vitalizeInv;
    private EvaluateInvPc evaluateInv;
    private DisintegrateInv disintegrateInv;
    private UICompose combineInv;
	private static string _PolishScoreHigherTip;
    private static string _PolishScoreLowerTip;
    private static string _PolishScoreEqualTip;
    private StringBuilder strbuilder;
    /// <summary>
    /// Static, so the last chosen tab survives closing and reopening the panel. OnShow falls back
    /// to it when no show arguments are queued, and ResetStaticInfo returns it to Vitalize.
    /// </summary>
    private static PolishViewType viewType = PolishViewType.Vitalize;
    private static UIPolishPcEx mInstance;

    public static string PolishScoreHigherTip
    {
        get
        {
            // An empty lookup result is not cached, so the string table is queried again on each
            // access until it returns text; the equal and lower tips below work the same way.
            if(string.IsNullOrEmpty(_PolishScoreHigherTip))
            {
                _PolishScoreHigherTip = StringManagerParser.instance().GetStaticStringVal("PolishSH");
            }
            return _PolishScoreHigherTip;
        }
    }
    public static string PolishScoreEqualTip
    {
        get
        {
            if (string.IsNullOrEmpty(_PolishScoreEqualTip))
            {
                _PolishScoreEqualTip = StringManagerParser.instance().GetStaticStringVal("PolishSE");
            }
            return _PolishScoreEqualTip;
        }
    }
    public static string PolishScoreLowerTip
    {
        get
        {
            if (string.IsNullOrEmpty(_PolishScoreLowerTip))
            {
                _PolishScoreLowerTip = StringManagerParser.instance().GetStaticStringVal("PolishSL");
            }
            return _PolishScoreLowerTip;
        }
    }
    public static UIPolishPcEx Instance
    {
        get
        {
            return mInstance;
        }
    }

    /// <summary>
    /// Wires the panel once from its child hierarchy, skipping any child that is not found. If
    /// Anchor/Window is missing it returns right after creating the empty list, leaving the tabs,
    /// arrays and event subscriptions unset.
    /// </summary>
    void Awake()
    {
        mItemNameToolTipFilter.Clear();
        mItemNameToolTipFilter.Add(ItemToolTipBlock.Name);
        mItemLevelToolTipFilter.Clear();
        mItemLevelToolTipFilter.Add(ItemToolTipBlock.MinLvReq);
        mInstance = this;

        strbuilder = new StringBuilder(300);
        GameUIManager.SetUILayer(gameObject, UILayerLevel.Level_1); 
        

        
        GameObject anchorObj = ObjectCommon.GetChild(gameObject, "Anchor/Window");
        
        mItemsList = new List<UIPolishItem>();
        if (anchorObj == null)
            return;
        {
            GameObject child = null;
            
            child = ObjectCommon.GetChild(gameObject, "Anchor/Window/b1");
            if (child != null)
            {
                UIEventListener listener = UIEventListener.Get(child);
                listener.onClick = OnClickCloseButton;
            }
        }
        //遍历所有物品格子
        {
            GameObject groupGo, ChildrenGo, go;
            UIPolishItem item;
            groupGo = ObjectCommon.GetChild(anchorObj, "pack/sv2/ExUIGrid/ExUIDragPanelContents/group");
            // Slot i is looked up as child it{i}. A missing it{i} adds nothing, which shifts later
            // slots down and leaves the list shorter than mItemsCount. A present it{i} without a
            // b1 button adds a null entry, which FlushItems skips.
            for (int i = 0; i < mItemsCount; i++)
            {
                ClearStrBuilder();
                strbuilder.AppendFormat("{0}{1}", "it", i);
                ChildrenGo = ObjectCommon.GetChild(groupGo, strbuilder.ToString());
                if (ChildrenGo != null)
                {
                    item = null;
                    go = ObjectCommon.GetChild(ChildrenGo, "b1");
                    if (go != null)
                    {
                        // The component is added to the slot root and b1 becomes its click target;
                        // the sprite and label parts below are optional and stay unset when their
                        // child is absent.
                        item = ChildrenGo.AddComponent<UIPolishItem>();
						item.mClickShowToolTip = true;
                        item.SetClickDelegate(go);

                        go = ObjectCommon.GetChild(ChildrenGo, "ss3");
                        if (go != null)
                        {
                            item.spirteIcon = go.GetComponent<UISlicedSprite>();
                        }
                        go = ObjectCommon.GetChild(ChildrenGo, "ss2");
                        if (go != null)
                        {
                            item.qualityIcon = go.GetComponent<UISlicedSprite>();
                            Vector3 localPos = go.transform.localPosition;
                            // The quality frame gets a fixed local z of -7, while its x and y are
                            // kept.
                            localPos.z = -7;
                            go.transform.localPosition = localPos;
                        }
                        item.spriteRedCover = ObjectCommon.GetChild(ChildrenGo, "sh");
                        if (item.spriteRedCover != null)
                        {
                            // The red cover starts hidden.
                            item.spriteRedCover.SetActive(false);
                        }
                        go = ObjectCommon.GetChild(ChildrenGo, "ss4");
                        if (go != null)
                        {
                            item.mSpriteLocked = go.GetComponent<UISlicedSprite>();
                        }
                        
                        go = ObjectCommon.GetChild(ChildrenGo, "l2");
                        if (go != null)
                        {
                            item.labelCount = go.GetComponent<UILabel>();
                        }
                        go = ObjectCommon.GetChild(ChildrenGo, "se");
                        if (go != null)
                        {
                            item.mSpriteEquiped = go.GetComponent<UISlicedSprite>();
                        }
                    }
                    mItemsList.Add(item);
                }
            }
        }
        // Each of the five process tabs fills the same index in mObjArray and mMap, so index 4
        // pairs t_xiangqian with Window.FenJie and the disintegrate handler.
        mObjArray[0] = ObjectCommon.GetChild(anchorObj, "process/t_equippolish");
        mMap[0] = Window.Zhuling;
        mVitalizeTab = ObjectCommon.GetChildComponent<ExUITab>(anchorObj, "process/t_equippolish");
        if (mVitalizeTab != null)
        {
            mVitalizeTab.OnClickHandler += OnVitalizeTabClicked;
        }
        mObjArray[1] = ObjectCommon.GetChild(anchorObj, "process/t_xilian");
        mMap[1] = Window.Xilian;
        mEnchantTab = ObjectCommon.GetChildComponent<ExUITab>(anchorObj, "process/t_xilian");
        if (mEnchantTab != null)
        {
            mEnchantTab.OnClickHandler += OnEnchantTabClicked;
        }
        mObjArray[2] = ObjectCommon.GetChild(anchorObj, "process/t_jianding");
        mMap[2] = Window.JianDing;
        mEvaluateTab = ObjectCommon.GetChildComponent<ExUITab>(anchorObj, "process/t_jianding");
        if (mEvaluateTab != null)
        {
            mEvaluateTab.OnClickHandler += OnEvaluteTabClicked;
        }
        mObjArray[3] = ObjectCommon.GetChild(anchorObj, "process/t_compose");
        mMap[3] = Window.HeCheng;
        mComposeTab = ObjectCommon.GetChildComponent<ExUITab>(anchorObj, "process/t_compose");
        if (mComposeTab != null)
        {
            mComposeTab.OnClickHandler += OnComposeTabClicked;
        }
        mObjArray[4] = ObjectCommon.GetChild(anchorObj, "process/t_xiangqian");
        mMap[4] = Window.FenJie;
        mDisintegrateTab = ObjectCommon.GetChildComponent<ExUITab>(anchorObj, "process/t_xiangqian");
        if (mDisintegrateTab != null)
        {
            mDisintegrateTab.OnClickHandler += OnDisintegrateTabClicked;
        }
        // This tab and t_xq below are hidden at setup and are not part of the five-slot arrays, so
        // window events never show them again.
        GameObject mLegacyObj = ObjectCommon.GetChild(anchorObj, "process/t_jicheng");
        if (mLegacyObj != null)
        {
            mLegacyObj.SetActive(false);
        }

        //装备、其他物品页签
        GameObject child1 = ObjectCommon.GetChild(anchorObj, "pack/t_equip");
        if (child1 != null)
        {
            mEquipedItemTab = child1.GetComponent<ExUITab>();
            if (mEquipedItemTab != null)
            {
                // Both bag tabs clear mRelateObj, and a click on either one only refreshes the
                // slots.
                mEquipedItemTab.mRelateObj = null;
                mEquipedItemTab.OnClickHandler += OnTabEquipClicked;
            }
        }
        GameObject mXiangqObj = ObjectCommon.GetChild(anchorObj, "process/t_xq");
        if (mXiangqObj != null)
        {
            mXiangqObj.SetActive(false);
        }
        child1 = ObjectCommon.GetChild(anchorObj, "pack/t_unequip");
        if (child1 != null)
        {
            mOtherItemTab = child1.GetComponent<ExUITab>();
            if (mOtherItemTab != null)
            {
                mOtherItemTab.mRelateObj = null;
                mOtherItemTab.OnClickHandler += OnTabOtherItemCliecked;
            }
        }

        // Initial visibility follows whether each mapped window is opened. The starting local
        // position of each tab that was found is recorded, while entries for missing tabs stay at
        // the zero vector.
        for (int i = 0; i < mWindowCount; i++)
        {
            if (mObjArray[i] != null)
            {
                mObjArray[i].SetActive(Singleton<UIController>.GetInstance().IsWindowOpened(mMap[i]));
                mDefaultPos[i] = mObjArray[i].transform.localPosition;
            }
        }

        // Passes with i = 4, 3 and 2 swap neighbours whose x is out of order, moving larger x
        // toward the end. Example: x values 300, 100, 200, 400, 500 become 100, 200, 300, 400, 500
        // after the first pass.
        for (int i = 4; i > 1; i--)
        {
            for (int j = 0; j < i; j++)
            {
                Vector3 prevPos = mDefaultPos[j];
                Vector3 nextPos = mDefaultPos[j + 1];
                if (prevPos.x > nextPos.x)
                {
                    mDefaultPos[j] = nextPos;
                    mDefaultPos[j + 1] = prevPos;
                }
            }
        }

        // Packs the visible tabs into the leading slots straight away.
        UpdatePos();
        
        // OnRemove removes both subscriptions using the same handler references.
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEWindowStateChange, OnWindowStateChanged);
        Singleton<PolishInventoryManager>.GetInstance().RegisterImpulseEnchantInfo(OnImpulseEnchantInfo);
    }

    /// <summary>
    /// Restores the default tab choice from outside, since viewType is static and outlives the
    /// panel.
    /// </summary>
    public static void ResetStaticInfo()
    {
        viewType = PolishViewType.Vitalize;
    }
    /// <summary>
    /// Unsubscribes and drops references. The static tooltip filters are emptied too and stay empty
    /// until another Awake; mMap and the static viewType are left as they are.
    /// </summary>
    public override void OnRemove()
    {
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEWindowStateChange, OnWindowStateChanged);
        Singleton<PolishInventoryManager>.GetInstance().UnRegisterImpulseEnchantInfo(OnImpulseEnchantInfo);

        mItemNameToolTipFilter.Clear();
        mItemLevelToolTipFilter.Clear();
        if (mItemsList != null)
        {
            mItemsList.Clear();
            mItemsList = null;
        }
        mEquipedItemTab = null;
        mOtherItemTab = null;
        mVitalizeTab = null;
        mEnchantTab = null;
        mEvaluateTab = null;
        mDisintegrateTab = null;
        mComposeTab = null;
        mLegacyTab = null;
        mObjArray = null;
        mDefaultPos = null;
        enchantInv = null;
        vitalizeInv = null;
        evaluateInv = null;
        disintegrateInv = null;
        combineInv = null;
    }

    /// <summary>
    /// Assigns the sorted slots, in array order, to active tabs only, which closes gaps. Example:
    /// if tabs 0 and 2 are active and tab 1 is hidden, tab 0 gets mDefaultPos[0] and tab 2 gets
    /// mDefaultPos[1]. Inactive tabs keep their last position.
    /// </summary>
    private void UpdatePos()
    {
        int index = 0;

        for (int i = 0; i < mWindowCount; i++)
        {
            if (mObjArray[i] == null)
                continue;

            if (mObjArray[i].activeSelf)
            {
                mObjArray[i].transform.localPosition = mDefaultPos[index];
                index++;
            }
        }
    }
    /// <summary>
    /// viewType is set first because ResetPanelUI and FlushItems read it. When the strengthen
    /// sub-panel is not cached, ShowWindow is asked to open it with OnPanelAssetLoaded as the
    /// callback. ResetPanelUI then runs with whatever references exist now, and runs again from the
    /// callback. The other four tab handlers follow the same order with their own window name and
    /// bag.
    /// </summary>
    private void OnVitalizeTabClicked()
    {
        viewType = PolishViewType.Vitalize;
        FlushPageButton();
        if (vitalizeInv == null)
        {
            GameUIManager.instance.ShowWindow("PES_EquipStrengthen", true,OnPanelAssetLoaded);
        }
        ResetPanelUI();
        FlushItems();
    }
    private void OnEnchantTabClicked()
    {
        viewType = PolishViewType.Enchant;
        FlushPageButton();
        if (enchantInv == null)
        {
            GameUIManager.instance.ShowWindow("PEB_EquipBaptize", true, OnPanelAssetLoaded);
        }
        ResetPanelUI();
        FlushItems();
    }

    private void OnEvaluteTabClicked()
    {
        viewType = PolishViewType.Evalute;
        FlushPageButton();
        if (evaluateInv == null)
        {
            GameUIManager.instance.ShowWindow("PEA_EquipAppraisal", true, OnPanelAssetLoaded);

        }
        ResetPanelUI();
        FlushItems();
    }

    private void OnComposeTabClicked()
    {
        viewType = PolishViewType.Combine;
        FlushPageButton();
        if (combineInv == null)
        {
            GameUIManager.instance.ShowWindow("PEC_EquipCompose", true, OnPanelAssetLoaded);

        }
        ResetPanelUI();
        FlushItems();
    }

    private void OnDisintegrateTabClicked()
    {
        viewType = PolishViewType.Disintegrate;
        FlushPageButton();
        if (disintegrateInv == null)
        {
            GameUIManager.instance.ShowWindow("PES_EquipSplit", true, OnPanelAssetLoaded);
        }
        ResetPanelUI();
        FlushItems();
    }

    /// <summary>
    /// Both bag tabs only rebind the slots to the bag of the current viewType; which bag tab was
    /// pressed is not read here.
    /// </summary>
    private void OnTabEquipClicked()
    {
        FlushItems();
    }

    private void OnTabOtherItemCliecked()
    {
        FlushItems();
    }

    /// <summary>
    /// Re-reads all five sub-panel references by window name, not only the one just loaded, then
    /// lets ResetPanelUI display the one matching viewType.
    /// </summary>
    private void OnPanelAssetLoaded(AssetCollectDepEx assetCollectDep)
    {        
        vitalizeInv = GameUIManager.instance.GetWindow<VitalizeInvPc>("PES_EquipStrengthen");
        enchantInv = GameUIManager.instance.GetWindow<EnchantInvPC>("PEB_EquipBaptize");
        evaluateInv = GameUIManager.instance.GetWindow<EvaluateInvPc>("PEA_EquipAppraisal");
        disintegrateInv = GameUIManager.instance.GetWindow<DisintegrateInv>("PES_EquipSplit");
        combineInv = GameUIManager.instance.GetWindow<UICompose>("PEC_EquipCompose");
        ResetPanelUI();
    }

    /// <summary>
    /// Closes this panel by asking the UI manager to hide it by name.
    /// </summary>
    private void BtnCloseClicked()
    {
        GameUIManager.instance.ShowWindow("PEP_EquipPolish", false);
    }
    private void OnClickCloseButton(GameObject go)
    {
        BtnCloseClicked();
    }
    /// <summary>
    /// Reads the pending info from the polish inventory manager. Only enchant type 20 is acted on,
    /// and only when the disintegrate sub-panel is cached; that sub-panel then receives the item
    /// and catalyst indexes.
    /// </summary>
    private void OnImpulseEnchantInfo()
    {
        int enchantType = -1;
        int itemIndex = -1;
        int catalystIndex = -1;

        Singleton<PolishInventoryManager>.GetInstance().GetImpulseEnchantInfo(out enchantType, out itemIndex, out catalystIndex);
        if (enchantType == 20)
        {
            if (disintegrateInv != null)
                disintegrateInv.OnImpulseEnchangInfo(itemIndex, catalystIndex);
        }
    }
    /// <summary>
    /// Hides all five sub-panels before showing one, so at most one is displayed. A cached panel
    /// gets its hiding call, and an uncached one is closed by name. Only while this panel's
    /// GameObject is active is the panel for viewType displayed; Legacy and Gem have no case, so
    /// they end with nothing displayed.
    /// </summary>
    private void ResetPanelUI()
    {
        //遗留问题，某些情况下，当前界面可能已经关闭，但对应的界面实例对象依然存在
        //应该UI的系统控制流程有问题
        if (vitalizeInv != null)        
            vitalizeInv.OnHiding();        
        else
            GameUIManager.instance.CloseWindow("PES_EquipStrengthen");

        if (evaluateInv != null)        
            evaluateInv.OnHiding();        
        else        
            GameUIManager.instance.CloseWindow("PEA_EquipAppraisal");
        
        if (enchantInv != null)        
            enchantInv.OnHiding();        
        else        
            GameUIManager.instance.CloseWindow("PEB_EquipBaptize");
        
        if (disintegrateInv != null)        
            disintegrateInv.OnHiding();        
        else        
            GameUIManager.instance.CloseWindow("PES_EquipSplit");

        if (combineInv != null)        
            combineInv.OnHidding();        
        else        
            GameUIManager.instance.CloseWindow("PEC_EquipCompose");
        
        if (this.gameObject.activeSelf)
        {
            switch (viewType)
            {
                case PolishViewType.Vitalize:
                    if (vitalizeInv != null)
                        vitalizeInv.OnDisplaying();
                    break;
                case PolishViewType.Enchant:
                    if (enchantInv != null)
                        enchantInv.OnDisplaying();
                    break;
                case PolishViewType.Evalute:
                    if (evaluateInv != null)
                        evaluateInv.OnDisplaying();
                    break;
                case PolishViewType.Disintegrate:
                    if (disintegrateInv != null)
                        disintegrateInv.OnDisplaying();
                    break;
                case PolishViewType.Combine:
                    if (combineInv != null)
                        combineInv.OnDisplaying();
                    break;
                default:
                    return;
            }
        }
    }
    private void FlushPageButton()
    {
    }
    /// <summary>
    /// Rebinds slot i to index i of the bag for viewType and forces a redraw; for example, in the
    /// Enchant view slot 7 shows Enchant_Bag index 7. The Gem view keeps each slot's current
    /// binding and only redraws it. Null slots are skipped.
    /// </summary>
    private void FlushItems()
    {
        // Returns without doing anything when OnRemove has dropped the list or Awake found fewer
        // than mItemsCount slots.
        if (mItemsList == null || mItemsList.Count < mItemsCount)
            return;
        for (int i = 0; i < mItemsCount; i++)
        {
			if(null != mItemsList[i])
			{
                if (viewType == PolishViewType.Enchant)
                {
                    mItemsList[i].ChangeIndex(TInventory.Enchant_Bag, i);
                    mItemsList[i].ForceFlushItem();
                }
                else if (viewType == PolishViewType.Vitalize)
                {
                    mItemsList[i].ChangeIndex(TInventory.Vitalize_Bag, i);
                    mItemsList[i].ForceFlushItem();
                }
                else if (viewType == PolishViewType.Evalute)
                {
                    mItemsList[i].ChangeIndex(TInventory.Evaluate_Bag, i);
                    mItemsList[i].ForceFlushItem();
                }
                else if (viewType == PolishViewType.Disintegrate)
                {
                    mItemsList[i].ChangeIndex(TInventory.Disintegrate_Bag, i);
                    mItemsList[i].ForceFlushItem();
                }
                else if (viewType == PolishViewType.Combine)
                {
                    mItemsList[i].ChangeIndex(TInventory.Combine_Bag, i);
                    mItemsList[i].ForceFlushItem();
                }
                else if (viewType == PolishViewType.Legacy)
                {
                    mItemsList[i].ChangeIndex(TInventory.Legacy_Bag, i);
                    mItemsList[i].ForceFlushItem();
                }
                else if (viewType == PolishViewType.Gem)
                {
                    mItemsList[i].ForceFlushItem();
                }
			}
        }
    }
    /// <summary>
    /// Empties the shared builder in place so Awake's per-slot names reuse one buffer, and creates
    /// a small builder if none exists.
    /// </summary>
    private void ClearStrBuilder()
    {
        if (strbuilder != null)
        {
            if (strbuilder.Length > 0)
                strbuilder.Remove(0, strbuilder.Length);
        }
        else
            strbuilder = new StringBuilder(30);
    }
    /// <summary>
    /// Each Show method only marks its tab as pressed and does nothing when the tab reference is
    /// null; none of them sets viewType directly.
    /// </summary>
    public void ShowVitalize()
    {
        if (mVitalizeTab != null)
            mVitalizeTab.pressed = true;
    }
    public void ShowEnchant()
    {
        if (mEnchantTab != null)
            mEnchantTab.pressed = true;
    }
    public void ShowEvaluate()
    {
        if (mEvaluateTab != null)
            mEvaluateTab.pressed = true;
    }
    public void ShowDisintegrate()
    {
        if (mDisintegrateTab != null)
        {
            mDisintegrateTab.pressed = true;
        }
    }
    public void ShowCompose()
    {
        if (mComposeTab != null)
        {
            mComposeTab.pressed = true;
        }
    }
    public void ShowLegacy()
    {
        if (mLegacyTab != null)
        {
            mLegacyTab.pressed = true;
        }
    }
    public void ShowGem()
    {
        if (mGemXiangQTab != null)
        {
            mGemXiangQTab.pressed = true;
        }
    }
    /// <summary>
    /// Queued show arguments for PEP_EquipPolish take precedence over the stored viewType. In
    /// either case ResetPanelUI and FlushItems run at the end. The exception is a requested
    /// function that is not open: the panel then closes and returns early.
    /// </summary>
    public override void OnShow()
    {
        
        List<string> showArgsList = GameUIManager.instance.GetShowArgs("PEP_EquipPolish");
        if (showArgsList == null)
        {
            switch (viewType)
            {
                case PolishViewType.Vitalize:
                    ShowVitalize();
                    break;
                case PolishViewType.Enchant:
                    ShowEnchant();
                    break;
                case PolishViewType.Evalute:
                    ShowEvaluate();
                    break;
                case PolishViewType.Combine:
                    ShowCompose();
                    break;
                case PolishViewType.Legacy:
                    ShowLegacy();
                    break;
                case PolishViewType.Disintegrate:
                    ShowDisintegrate();
                    break;
                case PolishViewType.Gem:
                    ShowGem();
                    break;
                default:
                    ShowVitalize();
                    break;
            }
        }
        else
        {
            if (showArgsList.Count >= 1)
            {
                // The first argument is parsed as an integer, so non-numeric text makes
                // Convert.ToInt32 throw. Codes 0 to 6 select Vitalize, Enchant, Evaluate,
                // Disintegrate, Compose, Legacy and Gem. Each code first checks that its window is
                // opened; if not, it shows FUNC_NOTOPEN, closes the panel and removes the
                // arguments. Any other code selects Vitalize.
                switch (Convert.ToInt32(showArgsList[0]))
                {
                    case 3:
                        if (!Singleton<UIController>.GetInstance().IsWindowOpened(Window.FenJie))
                        {
                            RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("FUNC_NOTOPEN");
                            BtnCloseClicked();
                            GameUIManager.instance.RemoveShowArgs("PEP_EquipPolish");
                            return;
                        }
                        ShowDisintegrate();
                        break;
                    case 1:
                        if (!Singleton<UIController>.GetInstance().IsWindowOpened(Window.Xilian))
                        {
                            RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("FUNC_NOTOPEN");
                            BtnCloseClicked();
                            GameUIManager.instance.RemoveShowArgs("PEP_EquipPolish");
                            return;
                        }
                        ShowEnchant();
                        break;
                    case 2:
                        if (!Singleton<UIController>.GetInstance().IsWindowOpened(Window.JianDing))
                        {
                            RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("FUNC_NOTOPEN");
                            BtnCloseClicked();
                            GameUIManager.instance.RemoveShowArgs("PEP_EquipPolish");
                            return;
                        }
                        ShowEvaluate();
                        break;
                    case 0:

                        if (!Singleton<UIController>.GetInstance().IsWindowOpened(Window.Zhuling))
                        {
                            RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("FUNC_NOTOPEN");
                            BtnCloseClicked();
                            GameUIManager.instance.RemoveShowArgs("PEP_EquipPolish");
                            return;
                        }
                        ShowVitalize();
                        break;
                    case 4:
                        if (!Singleton<UIController>.GetInstance().IsWindowOpened(Window.HeCheng))
                        {
                            RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("FUNC_NOTOPEN");
                            BtnCloseClicked();
                            GameUIManager.instance.RemoveShowArgs("PEP_EquipPolish");
                            return;
                        }
                        ShowCompose();
                        break;
                    case 5:
                        if (!Singleton<UIController>.GetInstance().IsWindowOpened(Window.JiCheng))
                        {
                            RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("FUNC_NOTOPEN");
                            BtnCloseClicked();
                            GameUIManager.instance.RemoveShowArgs("PEP_EquipPolish");
                            return;
                        }
                        ShowLegacy();
                        break;
                    case 6:
                        if (!Singleton<UIController>.GetInstance().IsWindowOpened(Window.XiangQian))
                        {
                            RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("FUNC_NOTOPEN");
                            BtnCloseClicked();
                            GameUIManager.instance.RemoveShowArgs("PEP_EquipPolish");
                            return;
                        }
                        ShowGem();
                        break;
                    default:
                        ShowVitalize();
                        break;
                }
            }
            // The arguments are removed once they have been read, and an empty list is also
            // removed here.
            GameUIManager.instance.RemoveShowArgs("PEP_EquipPolish");
        }
        
        ResetPanelUI();
        FlushItems();
    }
    /// <summary>
    /// Performs the same hide-or-close step as the start of ResetPanelUI, but displays no sub-panel
    /// afterwards.
    /// </summary>
    public override void OnClose()
    {
        if (vitalizeInv != null)        
            vitalizeInv.OnHiding();        
        else        
            GameUIManager.instance.CloseWindow("PES_EquipStrengthen");
        
        if (enchantInv != null)        
            enchantInv.OnHiding();        
        else        
            GameUIManager.instance.CloseWindow("PEB_EquipBaptize");
        
        if (evaluateInv != null)        
            evaluateInv.OnHiding();        
        else        
            GameUIManager.instance.CloseWindow("PEA_EquipAppraisal");
        
        if (combineInv != null)        
            combineInv.OnHidding();        
        else        
            GameUIManager.instance.CloseWindow("PEC_EquipCompose");
        
        if (disintegrateInv != null)        
            disintegrateInv.OnHiding();        
        else        
            GameUIManager.instance.CloseWindow("PES_EquipSplit");
    }

    /// <summary>
    /// Searches the slots in order for the first one whose current item has the given sheet name,
    /// and returns that slot's b1 button, or null when no slot matches. Slots are read through
    /// their current bag binding, so the result depends on the active view.
    /// </summary>
    public GameObject getObjectBySheet(string sheet)
    {
        for (int i = 0; i < mItemsList.Count; i++)
        {
            GameItem gameItemTemp = InventoriesManager.instance.GetItem(mItemsList[i].mIndex.gridtype, mItemsList[i].mIndex.index);
            if (gameItemTemp != null)
            {
                string sheetName = string.Empty;
                SheetManager.GetInstance().TryGetSheetName(gameItemTemp.GetSheetID(), out sheetName);
                if (sheet == sheetName)
                {
                    GameObject child = ObjectCommon.GetChild(mItemsList[i].gameObject, "b1");
                    return child;
                }
            }
        }
        return null;
    }
    /// <summary>
    /// Sets every found tab's visibility directly, ignoring the window open state. UpdatePos is not
    /// called here, so positions stay as they are.
    /// </summary>
    public void ActiveAllState(bool open)
    {
        for (int i = 0; i < mWindowCount; i++)
        {
            if (mObjArray[i] != null)
                mObjArray[i].SetActive(open);
        }
    }
    /// <summary>
    /// Parameter 0 names the window that changed. Only the first mMap entry equal to it is updated:
    /// its tab is shown or hidden by open state and the tabs are repacked. Windows outside mMap
    /// change nothing.
    /// </summary>
    private void OnWindowStateChanged(ClientEvent eve)
    {
        Window window = Window.WindowCount;
        eve.GetParameter(ref window, 0);
        for (int i = 0; i < mWindowCount; i++)
        {
            if (mMap[i] == window)
            {
                mObjArray[i].SetActive(Singleton<UIController>.GetInstance().IsWindowOpened(window));
                UpdatePos();
                break;
            }
        }
    }

}
