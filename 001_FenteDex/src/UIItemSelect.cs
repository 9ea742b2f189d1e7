/*
 * Shows a pop-up grid of up to 100 item rows, lets the player pick some, and hands the chosen keys
 * back to an inventory view. Each TItemSelectType maps to an SUISelectConf of delegates bound to
 * one inventory view: one fetches the list of keys to show, one resolves a key, two attach and
 * detach a change listener, and one receives the confirmed keys. OnShow reads the type from the
 * "PSl_Select" show arguments, swaps the active configuration, and starts InitItems, which clones
 * the row template one per frame. OnKeyListChanged re-reads the keys and updates only the rows
 * whose key moved, while the checkbox and tap handlers keep a capped, oldest-first selection that
 * OnBtnConfirmClicked turns back into keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Common;
using T3ClientInventory;
using CommonDelegateDefines = Common.CommonDelegateDefines;

/// <summary>
/// Null stands for "nothing to show" throughout: the Empty entry is null, and any type whose
/// inventory view was missing is also null, so the equality checks against the Empty entry treat
/// both alike.
/// </summary>
public class UIItemSelect : GameUIPanelBase
{
    public enum TItemSelectType
    {
        Vitalize = 0,
        Enchant,
        Evaluate,
        Disintegrate,
        Legacy,
        Combine,
        Bag,
        UnBindedItems,
        EnchaseGem,
        ComposeGem,
        DesignerList,
        Pet,
        Empty
    }

    /// <summary>
    /// Receives the keys of the chosen rows in the order they were selected, or null when the
    /// selection lists are missing.
    /// </summary>
    public delegate void DOnConfirmSelectedItemDelegate(List<int> selectedkey);

    /// <summary>
    /// Given a handler, arranges for it to be called whenever the source's key list changes;
    /// AttachCurSelect passes OnKeyListChanged.
    /// </summary>
    public delegate void DRegisterKeyListChangeDelegate(CommonDelegateDefines.CommonVVDelegate handle);

    /// <summary>
    /// Returns the keys to display; position i in the list is shown by row i.
    /// </summary>
    public delegate List<int> DUISelectGetKey();

    public delegate object DUISelectGetObject(int key);

    /// <summary>
    /// Undoes the registration made through DRegisterKeyListChangeDelegate with the same handler.
    /// </summary>
    public delegate void DUnRegisterKeyListChangeDelegate(CommonDelegateDefines.CommonVVDelegate handle);

    /// <summary>
    /// Fixed number of rows InitItems builds; keys past position 99 get no row and are never shown.
    /// </summary>
    public const int mItemCount = 100;

    /// <summary>
    /// Static, yet rebuilt by every Awake that finds its window, so it reflects the inventory views
    /// that existed at that moment.
    /// </summary>
    private static SortedDictionary<TItemSelectType, SUISelectConf> UISelectDelegatesTable;

    private int mMaxSelectedItemCount;

    /// <summary>
    /// Holds row positions (SignIndex values), not inventory keys, ordered oldest selection first
    /// so that overflow evicts element 0.
    /// </summary>
    private List<int> mSelectedObjIndexList;

    /// <summary>
    /// Copy of the key list last read from the source; Compare diffs against it, and confirm maps
    /// row positions through it.
    /// </summary>
    private List<int> mCurKeyList;

    private List<UIGameItemEx> mItemList;

    private SUISelectConf mCurrentSelectConf;

    private ExUIButton mBtnClose;

    private ExUIButton mBtnConfirm;

    private ExUIGrid mUIGrid;

    private UILabel mLabCount;

    /// <summary>
    /// Still non-null while rows remain to be built; InitItems destroys it and nulls it only after
    /// the last row exists, and OnClose reads that.
    /// </summary>
    private GameObject mItemTemplete;

    /// <summary>
    /// Set at the start of InitItems; while false, OnKeyListChanged does nothing.
    /// </summary>
    private bool itemInitFlag;

    /// <summary>
    /// Binds one selection mode to an inventory view: where keys come from, how many may be picked,
    /// and what a tap or confirm does.
    /// </summary>
    public class SUISelectConf
    {
        /// <summary>
        /// Placeholder type, overwritten for every configuration whose view is found and passed to
        /// ChangeIndex for each shown key.
        /// </summary>
        public TInventory mInvType = TInventory.MaxPetAnimal;

        /// <summary>
        /// Selection cap; adding past it drops the earliest selected row.
        /// </summary>
        public int mMaxSelectedKeyCount;

        public DUISelectGetObject mGetObject;

        public DUISelectGetKey mGetKey;

        public DRegisterKeyListChangeDelegate mRegisterKeyListChanged;

        public DUnRegisterKeyListChangeDelegate mUnRegisnterKeyListChanged;

        public DOnConfirmSelectedItemDelegate mOnConfirm;

        /// <summary>
        /// When true, evicting a row because of the cap shows the UI_ITEM_SELECT_OVERFLOW message;
        /// only the checkbox path checks it.
        /// </summary>
        public bool mNeedOverflowSelectNotice;

        /// <summary>
        /// Receives the tapped row component; most modes confirm at once, the Pet mode only shows
        /// item info.
        /// </summary>
        public CommonDelegateDefines.CommonVSDelegate mOnItemTabClick;
    }

    /// <summary>
    /// Builds one configuration per selection type from InventoryManagerEx views; a type whose view
    /// is not present stays null and so behaves like Empty.
    /// </summary>
    private void InitDelegateTables()
    {
        SUISelectConf disintegrateListConf = null;
        SUISelectConf vitalizeListConf = null;
        SUISelectConf enchantListConf = null;
        SUISelectConf evaluateListConf = null;
        SUISelectConf legacyListConf = null;
        SUISelectConf combineListConf = null;
        SUISelectConf bagInvListConf = null;
        SUISelectConf bagInvUnbindedItemConf = null;
        SUISelectConf gemBagSelectConf = null;
        SUISelectConf gemComposeBagSelectConf = null;
        SUISelectConf designerListConf = null;
        SUISelectConf bagInvPetConf = null;

        // All single-view blocks below share this shape and differ only in view, cap, notice flag
        // and tap handler.
        if (FenteDex.Singleton<InventoryManagerEx>.GetInstance().GetInvView(TInventory.Vitalize_Bag) != null)
        {
            vitalizeListConf = new SUISelectConf();
            InvViewBase invView = FenteDex.Singleton<InventoryManagerEx>.GetInstance().GetInvView(TInventory.Vitalize_Bag);
            vitalizeListConf.mInvType = TInventory.Vitalize_Bag;
            vitalizeListConf.mGetKey = new DUISelectGetKey(invView.GetSelectKey);
            vitalizeListConf.mGetObject = new DUISelectGetObject(invView.GetItemByIndexKey);
            vitalizeListConf.mRegisterKeyListChanged = new DRegisterKeyListChangeDelegate(invView.RegisterQuickIndexListChanged);
            vitalizeListConf.mUnRegisnterKeyListChanged = new DUnRegisterKeyListChangeDelegate(invView.UnRegisterQuickIndexListChanged);
            vitalizeListConf.mMaxSelectedKeyCount = 1;
            vitalizeListConf.mOnConfirm = new DOnConfirmSelectedItemDelegate(invView.OnConfirmSelects);
            vitalizeListConf.mOnItemTabClick = new CommonDelegateDefines.CommonVSDelegate(OnItemForceConfirmClicked);
            vitalizeListConf.mNeedOverflowSelectNotice = false;
        }

        if (FenteDex.Singleton<InventoryManagerEx>.GetInstance().GetInvView(TInventory.Enchant_Bag) != null)
        {
            enchantListConf = new SUISelectConf();
            InvViewBase invView = FenteDex.Singleton<InventoryManagerEx>.GetInstance().GetInvView(TInventory.Enchant_Bag);
            enchantListConf.mInvType = TInventory.Enchant_Bag;
            enchantListConf.mGetKey = new DUISelectGetKey(invView.GetSelectKey);
            enchantListConf.mGetObject = new DUISelectGetObject(invView.GetItemByIndexKey);
            enchantListConf.mRegisterKeyListChanged = new DRegisterKeyListChangeDelegate(invView.RegisterQuickIndexListChanged);
            enchantListConf.mUnRegisnterKeyListChanged = new DUnRegisterKeyListChangeDelegate(invView.UnRegisterQuickIndexListChanged);
            enchantListConf.mMaxSelectedKeyCount = 1;
            enchantListConf.mOnConfirm = new DOnConfirmSelectedItemDelegate(invView.OnConfirmSelects);
            enchantListConf.mOnItemTabClick = new CommonDelegateDefines.CommonVSDelegate(OnItemForceConfirmClicked);
            enchantListConf.mNeedOverflowSelectNotice = false;
        }

        if (FenteDex.Singleton<InventoryManagerEx>.GetInstance().GetInvView(TInventory.Evaluate_Bag) != null)
        {
            evaluateListConf = new SUISelectConf();
            InvViewBase invView = FenteDex.Singleton<InventoryManagerEx>.GetInstance().GetInvView(TInventory.Evaluate_Bag);
            evaluateListConf.mInvType = TInventory.Evaluate_Bag;
            evaluateListConf.mGetKey = new DUISelectGetKey(invView.GetSelectKey);
            evaluateListConf.mGetObject = new DUISelectGetObject(invView.GetItemByIndexKey);
            evaluateListConf.mRegisterKeyListChanged = new DRegisterKeyListChangeDelegate(invView.RegisterQuickIndexListChanged);
            evaluateListConf.mUnRegisnterKeyListChanged = new DUnRegisterKeyListChangeDelegate(invView.UnRegisterQuickIndexListChanged);
            evaluateListConf.mMaxSelectedKeyCount = 1;
            evaluateListConf.mOnConfirm = new DOnConfirmSelectedItemDelegate(invView.OnConfirmSelects);
            evaluateListConf.mOnItemTabClick = new CommonDelegateDefines.CommonVSDelegate(OnItemForceConfirmClicked);
            evaluateListConf.mNeedOverflowSelectNotice = false;
        }

        if (FenteDex.Singleton<InventoryManagerEx>.GetInstance().GetInvView(TInventory.Legacy_Bag) != null)
        {
            legacyListConf = new SUISelectConf();
            InvViewBase invView = FenteDex.Singleton<InventoryManagerEx>.GetInstance().GetInvView(TInventory.Legacy_Bag);
            legacyListConf.mInvType = TInventory.Legacy_Bag;
            legacyListConf.mGetKey = new DUISelectGetKey(invView.GetSelectKey);
            legacyListConf.mGetObject = new DUISelectGetObject(invView.GetItemByIndexKey);
            legacyListConf.mRegisterKeyListChanged = new DRegisterKeyListChangeDelegate(invView.RegisterQuickIndexListChanged);
            legacyListConf.mUnRegisnterKeyListChanged = new DUnRegisterKeyListChangeDelegate(invView.UnRegisterQuickIndexListChanged);
            legacyListConf.mMaxSelectedKeyCount = 1;
            legacyListConf.mOnConfirm = new DOnConfirmSelectedItemDelegate(invView.OnConfirmSelects);
            legacyListConf.mOnItemTabClick = new CommonDelegateDefines.CommonVSDelegate(OnItemForceConfirmClicked);
            legacyListConf.mNeedOverflowSelectNotice = false;
        }

        if (FenteDex.Singleton<InventoryManagerEx>.GetInstance().GetInvView(TInventory.Combine_Bag) != null)
        {
            combineListConf = new SUISelectConf();
            InvViewBase invView = FenteDex.Singleton<InventoryManagerEx>.GetInstance().GetInvView(TInventory.Combine_Bag);
            combineListConf.mInvType = TInventory.Combine_Bag;
            combineListConf.mGetKey = new DUISelectGetKey(invView.GetSelectKey);
            combineListConf.mGetObject = new DUISelectGetObject(invView.GetItemByIndexKey);
            combineListConf.mRegisterKeyListChanged = new DRegisterKeyListChangeDelegate(invView.RegisterQuickIndexListChanged);
            combineListConf.mUnRegisnterKeyListChanged = new DUnRegisterKeyListChangeDelegate(invView.UnRegisterQuickIndexListChanged);
            combineListConf.mMaxSelectedKeyCount = 1;
            combineListConf.mOnConfirm = new DOnConfirmSelectedItemDelegate(invView.OnConfirmSelects);
            combineListConf.mOnItemTabClick = new CommonDelegateDefines.CommonVSDelegate(OnItemForceConfirmClicked);
            combineListConf.mNeedOverflowSelectNotice = false;
        }

        if (FenteDex.Singleton<InventoryManagerEx>.GetInstance().GetInvView(TInventory.Disintegrate_Bag) != null)
        {
            disintegrateListConf = new SUISelectConf();
            InvViewBase invView = FenteDex.Singleton<InventoryManagerEx>.GetInstance().GetInvView(TInventory.Disintegrate_Bag);
            disintegrateListConf.mInvType = TInventory.Disintegrate_Bag;
            disintegrateListConf.mGetKey = new DUISelectGetKey(invView.GetSelectKey);
            disintegrateListConf.mGetObject = new DUISelectGetObject(invView.GetItemByIndexKey);
            disintegrateListConf.mRegisterKeyListChanged = new DRegisterKeyListChangeDelegate(invView.RegisterQuickIndexListChanged);
            disintegrateListConf.mUnRegisnterKeyListChanged = new DUnRegisterKeyListChangeDelegate(invView.UnRegisterQuickIndexListChanged);
            // The only mode here that allows several picks (4) and warns when a fifth evicts the
            // first.
            disintegrateListConf.mMaxSelectedKeyCount = 4;
            disintegrateListConf.mOnConfirm = new DOnConfirmSelectedItemDelegate(invView.OnConfirmSelects);
            disintegrateListConf.mOnItemTabClick = new CommonDelegateDefines.CommonVSDelegate(OnItemForceConfirmClicked);
            disintegrateListConf.mNeedOverflowSelectNotice = true;
        }

        if (FenteDex.Singleton<InventoryManagerEx>.GetInstance().GetInvView(TInventory.Bag) != null)
        {
            bagInvListConf = new SUISelectConf();
            InvViewBase inv_view = FenteDex.Singleton<InventoryManagerEx>.GetInstance().GetInvView(TInventory.Bag);
            bagInvListConf.mInvType = TInventory.Bag;
            bagInvListConf.mGetKey = new DUISelectGetKey(inv_view.GetSelectKey);
            bagInvListConf.mGetObject = new DUISelectGetObject(inv_view.GetItemByIndexKey);
            bagInvListConf.mRegisterKeyListChanged = new DRegisterKeyListChangeDelegate(inv_view.RegisterQuickIndexListChanged);
            bagInvListConf.mUnRegisnterKeyListChanged = new DUnRegisterKeyListChangeDelegate(inv_view.UnRegisterQuickIndexListChanged);
            bagInvListConf.mMaxSelectedKeyCount = 1;
            bagInvListConf.mOnConfirm = new DOnConfirmSelectedItemDelegate(inv_view.OnConfirmSelects);
            bagInvListConf.mOnItemTabClick = new CommonDelegateDefines.CommonVSDelegate(OnItemForceConfirmClicked);
            bagInvListConf.mNeedOverflowSelectNotice = false;
        }

        // Same Bag view as the block above, but listing only unbound items through
        // InvBagView-specific calls; if the view is not an InvBagView, this configuration keeps
        // its field defaults.
        if (FenteDex.Singleton<InventoryManagerEx>.GetInstance().GetInvView(TInventory.Bag) != null)
        {
            bagInvUnbindedItemConf = new SUISelectConf();
            InvBagView bag_invView = FenteDex.Singleton<InventoryManagerEx>.GetInstance().GetInvView(TInventory.Bag) as InvBagView;
            if (bag_invView != null)
            {
                bagInvUnbindedItemConf.mInvType = TInventory.Bag;
                bagInvUnbindedItemConf.mGetKey = new DUISelectGetKey(bag_invView.GetUnBindedItemList);
                bagInvUnbindedItemConf.mGetObject = new DUISelectGetObject(bag_invView.GetUnBindedItemByIndexKey);
                bagInvUnbindedItemConf.mRegisterKeyListChanged = new DRegisterKeyListChangeDelegate(bag_invView.RegisterUnBindedListChanged);
                bagInvUnbindedItemConf.mUnRegisnterKeyListChanged = new DUnRegisterKeyListChangeDelegate(bag_invView.UnRegisterUnBindedListChanged);
                bagInvUnbindedItemConf.mMaxSelectedKeyCount = 1;
                bagInvUnbindedItemConf.mOnConfirm = new DOnConfirmSelectedItemDelegate(bag_invView.OnConfirmSelects);
                bagInvUnbindedItemConf.mOnItemTabClick = new CommonDelegateDefines.CommonVSDelegate(OnItemForceConfirmClicked);
                bagInvUnbindedItemConf.mNeedOverflowSelectNotice = false;
            }
        }
        
        if (FenteDex.Singleton<InventoryManagerEx>.GetInstance().GetInvView(TInventory.Gem_Bag) != null)
        {
            gemBagSelectConf = new SUISelectConf();
            InvGemView inv_view = FenteDex.Singleton<InventoryManagerEx>.GetInstance().GetInvView(TInventory.Gem_Bag) as InvGemView;
            if (inv_view != null)
            {
                gemBagSelectConf.mInvType = TInventory.Gem_Bag;
                gemBagSelectConf.mGetKey = new DUISelectGetKey(inv_view.GetGemItemList);
                gemBagSelectConf.mGetObject = new DUISelectGetObject(inv_view.GetGemItemByIndexKey);
                gemBagSelectConf.mRegisterKeyListChanged = new DRegisterKeyListChangeDelegate(inv_view.RegisterGemListChanged);
                gemBagSelectConf.mUnRegisnterKeyListChanged = new DUnRegisterKeyListChangeDelegate(inv_view.UnRegisterGemListChanged);
                gemBagSelectConf.mMaxSelectedKeyCount = 1;
                gemBagSelectConf.mOnConfirm = new DOnConfirmSelectedItemDelegate(inv_view.OnConfirmGemItemSelects);
                gemBagSelectConf.mOnItemTabClick = new CommonDelegateDefines.CommonVSDelegate(OnItemForceConfirmClicked);
                gemBagSelectConf.mNeedOverflowSelectNotice = false;
            }
        }

        // Shares the gem list and listener with EnchaseGem; only the confirm target differs.
        if (FenteDex.Singleton<InventoryManagerEx>.GetInstance().GetInvView(TInventory.Gem_Bag) != null)
        {
            gemComposeBagSelectConf = new SUISelectConf();
            InvGemView inv_view = FenteDex.Singleton<InventoryManagerEx>.GetInstance().GetInvView(TInventory.Gem_Bag) as InvGemView;
            if (inv_view != null)
            {
                gemComposeBagSelectConf.mInvType = TInventory.Gem_Bag;
                gemComposeBagSelectConf.mGetKey = new DUISelectGetKey(inv_view.GetGemItemList);
                gemComposeBagSelectConf.mGetObject = new DUISelectGetObject(inv_view.GetGemItemByIndexKey);
                gemComposeBagSelectConf.mRegisterKeyListChanged = new DRegisterKeyListChangeDelegate(inv_view.RegisterGemListChanged);
                gemComposeBagSelectConf.mUnRegisnterKeyListChanged = new DUnRegisterKeyListChangeDelegate(inv_view.UnRegisterGemListChanged);
                gemComposeBagSelectConf.mMaxSelectedKeyCount = 1;
                gemComposeBagSelectConf.mOnConfirm = new DOnConfirmSelectedItemDelegate(inv_view.OnConfirmComposeGemItemSelects);
                gemComposeBagSelectConf.mOnItemTabClick = new CommonDelegateDefines.CommonVSDelegate(OnItemForceConfirmClicked);
                gemComposeBagSelectConf.mNeedOverflowSelectNotice = false;
            }
        }

        if (FenteDex.Singleton<InventoryManagerEx>.GetInstance().GetInvView(TInventory.DesignerList) != null)
        {
            designerListConf = new SUISelectConf();
            InvViewBase inv_view = FenteDex.Singleton<InventoryManagerEx>.GetInstance().GetInvView(TInventory.DesignerList);
            designerListConf.mInvType = TInventory.DesignerList;
            designerListConf.mGetKey = new DUISelectGetKey(inv_view.GetSelectKey);
            designerListConf.mGetObject = new DUISelectGetObject(inv_view.GetItemByIndexKey);
            designerListConf.mRegisterKeyListChanged = new DRegisterKeyListChangeDelegate(inv_view.RegisterQuickIndexListChanged);
            designerListConf.mUnRegisnterKeyListChanged = new DUnRegisterKeyListChangeDelegate(inv_view.UnRegisterQuickIndexListChanged);
            designerListConf.mMaxSelectedKeyCount = 1;
            designerListConf.mOnConfirm = new DOnConfirmSelectedItemDelegate(inv_view.OnConfirmSelects);
            designerListConf.mOnItemTabClick = new CommonDelegateDefines.CommonVSDelegate(OnItemForceConfirmClicked);
            designerListConf.mNeedOverflowSelectNotice = false;
        }

        // Pet mode taps show item info instead of confirming, so picking happens through
        // checkboxes and the confirm button.
        if (FenteDex.Singleton<InventoryManagerEx>.GetInstance().GetInvView(TInventory.Bag) != null)
        {
            bagInvPetConf = new SUISelectConf();
            InvBagView inv_view = FenteDex.Singleton<InventoryManagerEx>.GetInstance().GetInvView(TInventory.Bag) as InvBagView;
            bagInvPetConf.mInvType = TInventory.Bag;

            bagInvPetConf.mGetKey = new DUISelectGetKey(inv_view.GetPetList);
            bagInvPetConf.mGetObject = new DUISelectGetObject(inv_view.GetPetItemByIndexKey);
            bagInvPetConf.mRegisterKeyListChanged = new DRegisterKeyListChangeDelegate(inv_view.RegisterPetListChanged);
            bagInvPetConf.mUnRegisnterKeyListChanged = new DUnRegisterKeyListChangeDelegate(inv_view.UnRegisterPetListChanged);
            bagInvPetConf.mMaxSelectedKeyCount = 1;
            bagInvPetConf.mOnConfirm = new DOnConfirmSelectedItemDelegate(inv_view.OnConfirmPetItemSelects);
            bagInvPetConf.mOnItemTabClick = new CommonDelegateDefines.CommonVSDelegate(OnShowItemInfoClicked);
            bagInvPetConf.mNeedOverflowSelectNotice = false;
        }

        // Every enum value gets a key, including Empty mapped to null, so the lookups of the Empty
        // entry elsewhere never miss.
        UISelectDelegatesTable = new SortedDictionary<TItemSelectType, SUISelectConf>();
        UISelectDelegatesTable.Add(TItemSelectType.Vitalize, vitalizeListConf);
        UISelectDelegatesTable.Add(TItemSelectType.Enchant, enchantListConf);
        UISelectDelegatesTable.Add(TItemSelectType.Evaluate, evaluateListConf);
        UISelectDelegatesTable.Add(TItemSelectType.Legacy, legacyListConf);
       
        UISelectDelegatesTable.Add(TItemSelectType.Disintegrate, disintegrateListConf);
        UISelectDelegatesTable.Add(TItemSelectType.Combine, combineListConf);
        UISelectDelegatesTable.Add(TItemSelectType.Bag, bagInvListConf);
        UISelectDelegatesTable.Add(TItemSelectType.UnBindedItems, bagInvUnbindedItemConf);
        UISelectDelegatesTable.Add(TItemSelectType.EnchaseGem, gemBagSelectConf);
        UISelectDelegatesTable.Add(TItemSelectType.ComposeGem, gemComposeBagSelectConf);
        UISelectDelegatesTable.Add(TItemSelectType.DesignerList, designerListConf);
        UISelectDelegatesTable.Add(TItemSelectType.Pet, bagInvPetConf);
        UISelectDelegatesTable.Add(TItemSelectType.Empty, null);
    }

    /// <summary>
    /// Coroutine that builds rows one per frame; it is started from OnShow, and StartCoroutine runs
    /// it synchronously up to the first yield, so the flag and the first row exist before OnShow
    /// continues.
    /// </summary>
    private IEnumerator InitItems()
    {
        if (itemInitFlag)
        {
            yield break;
        }
        itemInitFlag = true;

        // Without a template no rows can be built; the flag stays set, so later calls return at
        // once.
        if (mItemTemplete == null)
        {
            yield break;
        }

        if (mItemList == null) mItemList = new List<UIGameItemEx>();
        mItemTemplete.SetActive(false);

        List<int> newList = null;
        if (mCurrentSelectConf == UISelectDelegatesTable[TItemSelectType.Empty])
        {
            newList = null;
        }
        else
        {
            newList = mCurrentSelectConf.mGetKey();
        }

        // Starts from the rows already built, so a build cut short by closing the window resumes
        // where it stopped instead of duplicating rows.
        for (int i = mItemList.Count; i < mItemCount; i++)
        {
            GameObject clone = GameObject.Instantiate(mItemTemplete) as GameObject;
            clone.SetActive(true);
            // Strips the cloned UIPanel so each row draws inside the grid's panel rather than as
            // its own.
            UIPanel panel = clone.GetComponent<UIPanel>();
            if (panel != null)
            {
                UnityEngine.Object.DestroyImmediate(panel);
            }
            // D3 pads to three digits: row 7 becomes "it007", keeping names in order for the grid.
            clone.name = string.Format("it{0:D3}", i);
            clone.transform.parent = mItemTemplete.transform.parent;
            // Parks the new row above the visible area until Reposition lays it out.
            clone.transform.localPosition = new Vector3(0.0f, 200.0f, 0.0f);
            clone.transform.localScale = Vector3.one;
            UIGameItemEx newItem = clone.AddComponent<UIGameItemEx>();
            newItem.SignIndex = i;
            // Both row callbacks route back to this panel; OnRemove clears them again.
            newItem.OnCheckBoxClickEvent = OnCheckBoxChecked;
            newItem.OnConfirmCliekEvent = OnItemTabClicked;
            clone.SetActive(false);
            mItemList.Add(newItem);
            // Rows made after keys were loaded get their key here, because the OnKeyListChanged
            // calls made before this row existed skipped it.
            if (mCurKeyList != null && mCurKeyList.Count > i)
            {
                newItem.ChangeIndex(mCurrentSelectConf.mInvType, mCurKeyList[i]);
            }

            if (mUIGrid != null)
            {
                mUIGrid.Reposition();
            }

            // Yielding a plain value waits one frame in Unity, spreading the 100 clones across 100
            // frames.
            yield return 1;
        }

        // Reaching here means all rows exist; destroying the template marks the build finished for
        // OnClose, and the final refresh fills every row.
        GameObject.Destroy(mItemTemplete);
        mItemTemplete = null;
        OnKeyListChanged();
    }

    /// <summary>
    /// Runs once when the panel object is created; the delegate table and widgets are set up only
    /// if the Anchor/Window child is found.
    /// </summary>
    void Awake()
    {
        itemInitFlag = false;
        GameUIManager.SetUILayer(gameObject, UILayerLevel.Level_5);
        // Created before any early return so that OnShow and OnKeyListChanged can always clear and
        // fill them.
        mCurKeyList = new List<int>();
        mSelectedObjIndexList = new List<int>();
        GameObject window = ObjectCommon.GetChild(gameObject,"Anchor/Window",true);
        if (window == null)
        {
            return;
        }
        InitDelegateTables();

        mBtnClose = ObjectCommon.GetChildComponent<ExUIButton>(window, "pack/b_quxiao");
        if (mBtnClose != null)
        {
            mBtnClose.OnButtonClick = OnBtnCloseClicked;
        }
        mBtnConfirm = ObjectCommon.GetChildComponent<ExUIButton>(window, "pack/b_sell");
        if (mBtnConfirm != null)
        {
            mBtnConfirm.OnButtonClick = OnBtnConfirmClicked;
        }
        mLabCount = ObjectCommon.GetChildComponent<UILabel>(window, "pack/$l1");
        mItemTemplete = ObjectCommon.GetChild(window, "pack/sv/ExUIGrid/it0",true);
        mUIGrid = ObjectCommon.GetChildComponent<ExUIGrid>(window, "pack/sv/ExUIGrid");
    }

    /// <summary>
    /// Shows "selected/available", for example 2 selected of 15 keys gives "2/15"; missing lists
    /// count as 0.
    /// </summary>
    private void OnItemsCountChanged()
    {
        if (mLabCount == null)
        {
            return;
        }
        int curSlot = mCurKeyList == null ? 0 : mCurKeyList.Count;
        int selectCount = mSelectedObjIndexList == null ? 0 : mSelectedObjIndexList.Count;
        mLabCount.text = string.Format("{0}/{1}", selectCount, curSlot);
    }

    /// <summary>
    /// Returns every position whose key differs between the two lists, plus the tail of whichever
    /// list is longer. Example: new [5,6,9], old [5,7] gives [1,2]; new [5], old [5,7,8] gives
    /// [1,2] as well, from the old tail.
    /// </summary>
    private List<int> Compare(List<int> newList, List<int> oldList)
    {
        List<int> changedIndexs = new List<int>();
        int i = 0;
        int newCount = newList == null ? 0 : newList.Count;
        int oldCount = oldList == null ? 0 : oldList.Count;
        for (i = 0; (i < newCount && i < oldCount); i++)
        {
            if (newList[i] != oldList[i])
            {
                changedIndexs.Add(i);
            }
        }
        // Here i is the shorter length; at most one of the two tail loops adds anything.
        if (i < newCount)
        {
            for (int j = i; j < newCount; j++)
            {
                changedIndexs.Add(j);
            }
        }
        if (i < oldCount)
        {
            for (int j = i; j < oldCount; j++)
            {
                changedIndexs.Add(j);
            }
        }
        return changedIndexs;
    }

    /// <summary>
    /// Refreshes only the rows whose key changed, then updates the counter and layout; it is the
    /// listener registered with the inventory view and is also called on show, close and build end.
    /// </summary>
    private void OnKeyListChanged()
    {
        if (!itemInitFlag)
        {
            return;
        }
        List<int> newList = null;
        // The Empty configuration yields no keys, which blanks every row that previously showed
        // one.
        if (mCurrentSelectConf == UISelectDelegatesTable[TItemSelectType.Empty])
        {
            newList = null;
        }
        else
        {
            newList = mCurrentSelectConf.mGetKey();
        }
        // The diff must be taken before mCurKeyList is overwritten, since it compares against the
        // old contents.
        List<int> changedIndexs = Compare(newList, mCurKeyList);
        mCurKeyList.Clear();
        if (newList != null)
        {
            for (int i = 0; i < newList.Count; i++)
            {
                mCurKeyList.Add(newList[i]);
            }
        }
        if (changedIndexs == null)
        {
            return;
        }

        for (int i = 0; i < changedIndexs.Count; i++)
        {
            int key = -1;
            int signIndex = changedIndexs[i];

            // Positions of rows not yet built, or at or beyond 100, are skipped; InitItems assigns
            // keys to rows as it creates them.
            if (mItemList == null || mItemList.Count <= signIndex || mItemList[signIndex] == null)
            {
                continue;
            }
            if (newList != null && newList.Count > signIndex)
            {
                key = newList[signIndex];
            }

            // Positions past the end of the new list, and any key equal to -1, reset the row to
            // the default inventory index.
            if (key == -1)
            {
                mItemList[signIndex].ChangeIndex(UIInventoryIndex.DefaultValue.gridtype, UIInventoryIndex.DefaultValue.index);
            }
            else
            {
                mItemList[signIndex].ChangeIndex(mCurrentSelectConf.mInvType, key);
            }
        }
        OnItemsCountChanged();

        if (mUIGrid != null)
        {
            mUIGrid.Reposition();
        }
    }

    /// <summary>
    /// Maps selected row positions to keys through mCurKeyList, passes them to the mode's confirm
    /// delegate and hides the window. Example: selection [3,0] over keys [40,41,42,43] yields
    /// [43,40].
    /// </summary>
    void OnBtnConfirmClicked()
    {
        if (mCurrentSelectConf == UISelectDelegatesTable[TItemSelectType.Empty])
        {
            return;
        }
        if (mSelectedObjIndexList == null || mCurKeyList == null)
        {
            mCurrentSelectConf.mOnConfirm(null);
            GameUIManager.instance.ShowWindow("PSl_Select", false);
            return;
        }
        List<int> selectedKeyList = new List<int>();
        for (int i = 0; i < mSelectedObjIndexList.Count; i++)
        {
            int curIndex = mSelectedObjIndexList[i];
            // A selected row can point past a key list that has shrunk since; such rows are
            // dropped rather than read out of range.
            if (mCurKeyList.Count <= curIndex)
            {
                continue;
            }
            selectedKeyList.Add(mCurKeyList[curIndex]);
        }

        mCurrentSelectConf.mOnConfirm(selectedKeyList);
        GameUIManager.instance.ShowWindow("PSl_Select", false);
    }

    void OnBtnCloseClicked()
    {
        GameUIManager.instance.ShowWindow("PSl_Select", false);
    }

    /// <summary>
    /// Tap handler for confirm-on-tap modes: adds the tapped row to the selection if absent,
    /// evicting the oldest pick when over the cap, then confirms immediately. A row already
    /// selected confirms with the selection as it stands.
    /// </summary>
    void OnItemForceConfirmClicked(object obj)
    {
        UIGameItemEx cObj = obj as UIGameItemEx;
        if (cObj == null)
        {
            return;
        }
        int signIndex = cObj.SignIndex;
        int index = mSelectedObjIndexList.IndexOf(signIndex);

        if (index < 0 || index >= mSelectedObjIndexList.Count)
        {
            mSelectedObjIndexList.Add(signIndex);
            // With a cap of 1, tapping row 5 while row 2 is selected leaves only row 5 selected
            // and unchecks row 2.
            if (mCurrentSelectConf != null && mSelectedObjIndexList.Count > mCurrentSelectConf.mMaxSelectedKeyCount)
            {
                if (mItemList == null || mItemList.Count <= mSelectedObjIndexList[0])
                {
                    return;
                }
                UIGameItemEx fistitem = mItemList[mSelectedObjIndexList[0]];
                mSelectedObjIndexList.Remove(mSelectedObjIndexList[0]);
                
                if (fistitem != null)
                {
                    fistitem.Checked(false);
                }
            }
        } 

        OnBtnConfirmClicked();
    }

    /// <summary>
    /// Tap handler for the Pet mode: shows the row's item details without touching the selection.
    /// </summary>
    void OnShowItemInfoClicked(object obj)
    {
        UIGameItemEx cObj = obj as UIGameItemEx;
        if (cObj == null)
        {
            return;
        }
        cObj.ShowInfo();
    }

    /// <summary>
    /// Every row's tap lands here and is forwarded to whichever handler the active configuration
    /// supplies.
    /// </summary>
    void OnItemTabClicked(object obj)
    {
        if (mCurrentSelectConf == null)
        {
            return;
        }
        if (mCurrentSelectConf.mOnItemTabClick != null)
        {
            mCurrentSelectConf.mOnItemTabClick(obj);
        }
    }

    /// <summary>
    /// Keeps mSelectedObjIndexList in step with a row's checkbox. Unchecking removes the row;
    /// checking adds it once and, past the cap, evicts the earliest pick. Example: with
    /// Disintegrate's cap of 4, checking a fifth row unchecks the first and, because the notice
    /// flag is set, shows the overflow message.
    /// </summary>
    void OnCheckBoxChecked(object obj)
    {
        GameObject cObj = (obj as MonoBehaviour) != null ? (obj as MonoBehaviour).gameObject : null;
        UIGameItemEx item = obj as UIGameItemEx;
        if (item == null)
        {
            return;
        }
        int signIndex = item.SignIndex;
        bool isChecked = item.IsChecked;
        int index = mSelectedObjIndexList.IndexOf(signIndex);
        if (!isChecked)
        {
            if (index >= 0)
            {
                mSelectedObjIndexList.RemoveAt(index);
            }
        }
        else
        {
            // A row already in the list is not added twice, so duplicate check events leave the
            // selection and counter unchanged.
            if (index >= 0)
            {
                return;
            }
            mSelectedObjIndexList.Add(signIndex);
            if (mCurrentSelectConf != null && mSelectedObjIndexList.Count > mCurrentSelectConf.mMaxSelectedKeyCount)
            {
                if (mItemList == null || mItemList.Count <= mSelectedObjIndexList[0])
                {
                    return;
                }

                UIGameItemEx firstitem = mItemList[mSelectedObjIndexList[0]];
                mSelectedObjIndexList.Remove(mSelectedObjIndexList[0]);

                if (firstitem != null)
                {
                    firstitem.Checked(false);
                    if (mCurrentSelectConf.mNeedOverflowSelectNotice)
                    {
                        FenteDex.RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("UI_ITEM_SELECT_OVERFLOW");
                    }
                }
            }
        }
        OnItemsCountChanged();
    }

    /// <summary>
    /// Entry point each time the window opens; expects the selection type's name as the first show
    /// argument.
    /// </summary>
    public override void OnShow()
    {
        UIGameItemEx.UnTabCurrentItem();
        mCurKeyList.Clear();
        if (mSelectedObjIndexList != null)
        {
            mSelectedObjIndexList.Clear();
        }

        List<string> inputArgs = GameUIManager.instance.GetShowArgs("PSl_Select");
        // Without an argument there is no mode to show, so the window closes itself straight away.
        if (inputArgs == null || inputArgs.Count < 1)
        {
            GameUIManager.instance.ShowWindow("PSl_Select", false);
        }
        else
        {
            string argStr = inputArgs[0];
            TItemSelectType argType = TItemSelectType.Empty;
            try
            {
                // Enum.Parse also takes numbers: "3" gives Disintegrate, while "99" parses to an
                // undefined value that the ContainsKey check below sends to Empty; text that fails
                // to parse also becomes Empty.
                argType = (TItemSelectType)Enum.Parse(typeof(TItemSelectType), argStr);
            }
            catch
            {
                argType = TItemSelectType.Empty;
            }

            SUISelectConf sConf;
            if (UISelectDelegatesTable.ContainsKey(argType))
            {
                sConf = UISelectDelegatesTable[argType];
            }
            else
            {
                sConf = UISelectDelegatesTable[TItemSelectType.Empty];
            }

            // Detaches the listener from the previous mode before switching, so that view stops
            // calling OnKeyListChanged.
            ClearCurSelect();
            mCurrentSelectConf = sConf;
            AttachCurSelect();
        }

        // Arguments are consumed so a later show without new arguments does not reuse them.
        GameUIManager.instance.RemoveShowArgs("PSl_Select");

        if (!itemInitFlag)
        {
            StartCoroutine(InitItems());
        }

        // Loads the new mode's keys into whatever rows exist now; rows built later pick up their
        // keys in InitItems.
        OnKeyListChanged();
    }

    /// <summary>
    /// Detaches from the current source and blanks all rows by refreshing against Empty, then
    /// clears the highlighted row.
    /// </summary>
    public override void OnClose()
    {
        // A window hidden before its rows were all made stops InitItems; it goes on at the next show.
        if (mItemTemplete != null) itemInitFlag = false;
        ClearCurSelect();
        mCurrentSelectConf = UISelectDelegatesTable[TItemSelectType.Empty];
        OnKeyListChanged();
        UIGameItemEx.UnTabCurrentItem();
    }

    /// <summary>
    /// Breaks the link from each row back to this panel when the panel is removed.
    /// </summary>
    public override void OnRemove()
    {
        if (mItemList != null)
        {
            for (int i = 0; i < mItemList.Count; i++)
            {
                mItemList[i].OnConfirmCliekEvent = null;
                mItemList[i].OnCheckBoxClickEvent = null;
            }
        }
    }

    /// <summary>
    /// Registers OnKeyListChanged only when the configuration can also unregister it, so every
    /// attach made here can later be undone by ClearCurSelect.
    /// </summary>
    void AttachCurSelect()
    {
        if (mCurrentSelectConf == UISelectDelegatesTable[TItemSelectType.Empty])
        {
            return;
        }
        if (mCurrentSelectConf.mRegisterKeyListChanged == null || mCurrentSelectConf.mUnRegisnterKeyListChanged == null)
        {
            return;
        }
        mCurrentSelectConf.mRegisterKeyListChanged(OnKeyListChanged);
    }

    /// <summary>
    /// Must run before mCurrentSelectConf is replaced; it also resets the field to the Empty entry
    /// itself.
    /// </summary>
    void ClearCurSelect()
    {
        if (mCurrentSelectConf == UISelectDelegatesTable[TItemSelectType.Empty])
        {
            return;
        }
        if (mCurrentSelectConf.mUnRegisnterKeyListChanged != null)
        {
            mCurrentSelectConf.mUnRegisnterKeyListChanged(OnKeyListChanged);
        }
        mCurrentSelectConf = UISelectDelegatesTable[TItemSelectType.Empty];
    }

    /// <summary>
    /// Returns the GameObject of the first row's mTab, or null when no rows exist yet or that row
    /// has no mTab.
    /// </summary>
    public GameObject getTheFuckingObj() 
    {
        if (mItemList == null || mItemList.Count == 0)
        {
            return null;
        }
        UIGameItemEx item = mItemList[0];
        if (item == null || item.mTab == null) 
        {
            return null;
        }
        return item.mTab.gameObject;
    }
}
