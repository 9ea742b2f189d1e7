/*
 * Holds the client-side bag item slots and one view object per inventory kind, indexed by the
 * TInventory value. CoroutineInit builds the views one per frame from branches of the server
 * database, then marks the manager finished and pushes GEInventoryInitFinished, which
 * InventoryInitEngine uses to tear itself down. The queries scan the mItems slots to count items
 * by sheet, and the swap and use methods only send network messages. Clear empties both arrays and
 * resets the finished flag, so start-up can run again.
 */
using System.Collections;
using ZenraLix;
using UnityEngine;
using Common;


public class InventoryManagerEx : FenteDex.Singleton<InventoryManagerEx>
{
    public delegate void DelMoneyChanged();

    /// <summary>
    /// Size of mInvViews; every (int)TInventory used as an index in CoroutineInit must be below it,
    /// or the assignment throws.
    /// </summary>
    private const int InvViewCount = 27;

    private GameItemEx[] mItems;
    private T3ClientInventory.InvViewBase[] mInvViews;
    private bool mInitFinished = false;

    DelMoneyChanged OnMoneyChanged;

    public InventoryManagerEx()
    {
        mInitFinished = false;

        // Slots start empty (null); readers in this class skip null entries or return them as
        // null.
        mItems = new GameItemEx[ZenraLix.DBNodeCount.INVENTORY_BAG__COUNT];

        mInvViews = new T3ClientInventory.InvViewBase[InvViewCount];
    }

    public void Clear()
    {
        mInitFinished = false;

        if (mItems != null)
        {
            for (int i = 0; i < mItems.Length; ++i)
            {
                if (mItems[i] != null)
                {
                    // Each held object is cleared before its array is dropped, and a fresh array
                    // of the same size replaces it, so after Clear neither array is null.
                    mItems[i].Clear();
                }
            }

            mItems = null;
        }

        mItems = new GameItemEx[ZenraLix.DBNodeCount.INVENTORY_BAG__COUNT];

        if (mInvViews != null)
        {
            for (int i = 0; i < mInvViews.Length; ++i)
            {
                if (mInvViews[i] != null)
                {
                    mInvViews[i].Clear();
                }
            }

            mInvViews = null;
        }

        mInvViews = new T3ClientInventory.InvViewBase[InvViewCount];
    }

    public bool IsInitFinished()
    {
        return this.mInitFinished;
    }

    public GameItemEx GetItem(int slot)
    {
        // An out-of-range slot gives null, the same as an empty slot.
        if (slot >= 0 && slot < ZenraLix.DBNodeCount.INVENTORY_BAG__COUNT)
        {
            return mItems[slot];
        }
        else
        {
            return null;
        }
    }

    public uint SelectItems(T3Sheets.ItemSheet sheet, ref QuickList<int> slotList)
    {
        // The list is emptied first, so it only holds the slots found by this call; a null list
        // just skips collecting slots, and a null sheet gives 0.
        if (slotList != null)
        {
            slotList.Clear();
        }
        uint count = 0U;

        if (sheet != null)
        {
            for (int i = 0; i != ZenraLix.DBNodeCount.INVENTORY_BAG__COUNT; ++i)
            {
                GameItemEx curItem = this.mItems[i];

                if (curItem == null)
                {
                    continue;
                }

                // Sheet id 0 counts as no item, and the static form is compared with ==. Example:
                // two slots holding 5 and 3 of the matching sheet add 8 to the count and both slot
                // numbers to the list.
                if ((curItem.GetSheetID() != 0U) && (curItem.GetStaticForm() == sheet))
                {
                    if (slotList != null)
                    {
                        slotList.Add(i);
                    }
                    count += curItem.GetQuantity();
                }
            }
        }

        return count;
    }

    /// <summary>
    /// 通过物品id检索指定物品的数量
    /// </summary>
    /// <param name="sheetId"></param>
    /// <returns></returns>
    public uint GetItemNumBySheetId(uint sheetId)
    {
        uint count = 0U;

        for (int i = 0; i != ZenraLix.DBNodeCount.INVENTORY_BAG__COUNT; ++i)
        {
            GameItemEx curItem = this.mItems[i];

            if (curItem == null)
            {
                continue;
            }

            // Unlike SelectItems there is no zero check, so every non-null slot whose sheet id
            // equals the argument adds its quantity, even when the argument is 0.
            if ((curItem.GetSheetID() == sheetId))
            {
                count += curItem.GetQuantity();
            }
        }

        return count;
    }

    public T3ClientInventory.InvViewBase GetInvView(Common.TInventory invType)
    {
        // Returns null for an index past the array, or for a view CoroutineInit has not built yet.
        if ((int)invType >= InvViewCount || this.mInvViews == null)
        {
            return null;
        }

        if (this.mInvViews.Length <= (int)invType)
        {
            return null;
        }

        return this.mInvViews[(int)invType];
    }

    public IEnumerator CoroutineInit()
    {
        bool initViewResult = false;
        DBRoot root = FenteDex.RSingleton<DBRoot>.GetInstance();
        int mRootBranch = root.GetServerDBBranch("INVENTORY");
        int errorsOccurred = 0;

        // Each view is created, bound to its branch and initialised, a failure only raises
        // errorsOccurred, and the coroutine yields so the work is spread over one frame per view.
        int tempBranch = root.GetBranch(mRootBranch, "BAG_INDEX");
        this.mInvViews[(int)TInventory.Bag] = new T3ClientInventory.InvBagView();
        initViewResult = this.mInvViews[(int)TInventory.Bag].InitInventoryView(tempBranch);
        if (!initViewResult){ ++errorsOccurred; }
        yield return 0;

        tempBranch = root.GetBranch(mRootBranch, "HAND");
        this.mInvViews[(int)TInventory.Hand] = new T3ClientInventory.InvHandView();
        initViewResult = this.mInvViews[(int)TInventory.Hand].InitInventoryView(tempBranch);
        if (!initViewResult){ ++errorsOccurred; }
        yield return 0;

        tempBranch = root.GetBranch(mRootBranch, "EQUIP");
        this.mInvViews[(int)TInventory.Equip] = new T3ClientInventory.InvEquipView();
        initViewResult = this.mInvViews[(int)TInventory.Equip].InitInventoryView(tempBranch);
        if (!initViewResult){ ++errorsOccurred; }
        yield return 0;


        tempBranch = root.GetBranch(mRootBranch, "VITALIZE");
        this.mInvViews[(int)TInventory.Vitalize] = new T3ClientInventory.InvVitalizeView();
        initViewResult = this.mInvViews[(int)TInventory.Vitalize].InitInventoryView(tempBranch);
        if (!initViewResult){ ++errorsOccurred; }
        yield return 0;

        tempBranch = root.GetBranch(mRootBranch, "ENCHANT");
        this.mInvViews[(int)TInventory.Enchant] = new T3ClientInventory.InvEnchantView();
        initViewResult = this.mInvViews[(int)TInventory.Enchant].InitInventoryView(tempBranch);
        if (!initViewResult){ ++errorsOccurred; }
        yield return 0;

        tempBranch = root.GetBranch(mRootBranch, "EVALUATE");
        this.mInvViews[(int)TInventory.Evaluate] = new T3ClientInventory.InvEvaluateView();
        initViewResult = this.mInvViews[(int)TInventory.Evaluate].InitInventoryView(tempBranch);
        if (!initViewResult){ ++errorsOccurred; }
        yield return 0;

        // Combine resolves an absolute server path instead of a child of the inventory branch.
        tempBranch = FenteDex.RSingleton<DBRoot>.GetInstance().GetServerDBBranch("INVENTORY:COMBINE:EQUIP_COMBINE");
        this.mInvViews[(int)TInventory.Combine] = new T3ClientInventory.InvCombineView();
        initViewResult = this.mInvViews[(int)TInventory.Combine].InitInventoryView(tempBranch);
        if (!initViewResult){ ++errorsOccurred; }
        yield return 0;

        tempBranch = root.GetBranch(mRootBranch, "DISINTEGRATE");
        this.mInvViews[(int)TInventory.Disintegrate] = new T3ClientInventory.InvDisintegrateView();
        initViewResult = this.mInvViews[(int)TInventory.Disintegrate].InitInventoryView(tempBranch);
        if (!initViewResult){ ++errorsOccurred; }
        yield return 0;

        tempBranch = root.GetBranch(mRootBranch, "LEGACY");
        this.mInvViews[(int)TInventory.Legacy] = new T3ClientInventory.InvLegacyView();
        initViewResult = this.mInvViews[(int)TInventory.Legacy].InitInventoryView(tempBranch);
        if (!initViewResult){ ++errorsOccurred; }
        yield return 0;

        // Gem reuses the same BAG_INDEX branch as the Bag view.
        tempBranch = root.GetBranch(mRootBranch, "BAG_INDEX");
        this.mInvViews[(int)TInventory.Gem] = new T3ClientInventory.InvGemView();
        initViewResult = this.mInvViews[(int)TInventory.Gem].InitInventoryView(tempBranch);
        if (!initViewResult){ ++errorsOccurred; }
        yield return 0;
        //背饰
        tempBranch = FenteDex.RSingleton<DBRoot>.GetInstance().GetServerDBBranch("INVENTORY:COMBINE");
        // Designer binds to 'INVENTORY:COMBINE' itself, one level above the Combine view's branch.
        this.mInvViews[(int)TInventory.Designer] = new T3ClientInventory.InvDesignerView();
        initViewResult = this.mInvViews[(int)TInventory.Designer].InitInventoryView(tempBranch);
        if (!initViewResult) { ++errorsOccurred; }
        yield return 0;

        // Set after every view is built, whether or not any failed, and before the event is
        // pushed, so InventoryInitEngine's handler already sees this manager as finished.
        mInitFinished = true;

        {
            ClientEvent eve = FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().CreateEvent();
            if (eve != null)
            {
                eve.SetID(GameEventID.GEInventoryInitFinished);
                // The event carries the real time since start-up as its one parameter.
                eve.AddParameter(Time.realtimeSinceStartup);
                FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().PushEvent(eve);
            }
        }

        yield return 0;
    }

    private void Init()
    {
    }

    private void BuildError()
    {
        Debug.LogError("Inventory Manager Init Failed, Check It!");
    }

    public void OnReplace(Common.TInventory srcInventory, int srcIndex, Common.TInventory destInventory, int destIndex)
    {
        // Only sends the swap request and changes no local array. The ushort casts keep the low 16
        // bits, so -1 goes out as 65535.
        T3MsgHandle.MsgItem.SendSwapItem((ushort)srcInventory, (ushort)srcIndex, (ushort)destInventory, (ushort)destIndex);
    }

    public void OnUseItemInBag(int index)
    {
        T3MsgHandle.MsgItem.SendUseItemInBag((ushort)index);
    }

    public void UseItemBySheet(uint sheetId)
    {
    }
}
