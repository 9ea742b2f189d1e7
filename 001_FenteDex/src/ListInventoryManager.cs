/*
 * Sorts the bag's slots into four display lists (All, Equip, Material, Other) and tells listeners
 * when a list changes or a new-item flag flips. Init creates one CItemIndexChgNoticer per bag
 * index; each watches its slot through InventoriesManager, refreshes its GameItem and calls
 * OnIndexChanged. OnIndexChanged moves the noticer between lists and fires changedHandle once per
 * changed list. OnItemNewChanged counts new-item flips per list, fires newCountHandle, and pushes
 * GEOnItemChanged for items that become new. Lists are kept in name id order, and the queries map
 * a list position back to a bag index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZenraLix;


public class ListInventoryManager : FenteDex.Singleton<ListInventoryManager>
{
    private const int InvalidInvSlot = -1;			//无效的slot
    /// <summary>
    /// Length of the per-list arrays; the int values of All, Equip, Material and Other must be
    /// below it, since they index mIndexLists, mChangedSlots and mNewItemCountList directly.
    /// </summary>
    private const int ListTypeCount = 4;

    public delegate void OnDragItemListChanged(TListInveClassfyType type);
    /// <summary>
    /// Multicast delegates: the Register and UnRegister methods add and remove handlers, and Clear
    /// drops them all.
    /// </summary>
    private OnDragItemListChanged changedHandle;
    private OnDragItemListChanged newCountHandle;
    //------------------------------------------------------------------//
    public class CItemIndexChgNoticer
    {
        public delegate void OnIndexChanged(CItemIndexChgNoticer itemIndex);
        private OnIndexChanged handle;
        private int mIndex;
        private GameItem mItem;
        /// <summary>
        /// The list this noticer was last filed in; it is None until OnIndexChanged first files it
        /// and is read back as the old type on the next change.
        /// </summary>
        public TListInveClassfyType mListType;

        public CItemIndexChgNoticer(int index)
        {
            mListType = TListInveClassfyType.None;
            mIndex = index;
            // UIInventoryIndex is filled field by field without new, so it is a struct passed by
            // value to name bag slot mIndex.
            UIInventoryIndex uiIndex;
            uiIndex.gridtype = Common.TInventory.Bag;
            uiIndex.index = mIndex;
            InventoriesManager.instance.RegisterIndexChangedHandle(BagItemIndexChanged, uiIndex);
            // Loads the current item at once; handle is still null here, so no notification goes
            // out during construction.
            BagItemIndexChanged();
        }

        public void Clear()
        {
            handle = null;
            mIndex = 0;
            if (mItem != null)
            {
                mItem.Clear();
                mItem = null;
            }
            mListType = TListInveClassfyType.None;
        }

        private void BagItemIndexChanged()
        {
            // Fetched again on every change, so Item holds the slot's latest object, or null for
            // an empty slot.
            mItem = InventoriesManager.instance.GetItem(Common.TInventory.Bag, mIndex);
            if (handle != null)
            {
                handle(this);
            }
        }

        //注册改变事件
        public void RegisterIndexChanged(OnIndexChanged changeHandle)
        {
            // A null argument is ignored, so only Clear removes the handler; a new non-null
            // handler replaces the old one.
            if (changeHandle != null)
            {
                handle = changeHandle;
            }
        }

        public int BagIndex { get { return mIndex; } }
        public GameItem Item { get { return mItem; } }
    };
    //------------------------------------------------------------------//
    private CItemIndexChgNoticer[] mAllIndexs = null;                           //所有背包的Index，一旦对应的item改变，会通知
    private List<CItemIndexChgNoticer>[] mIndexLists = null;					//不同分类的背包列表
    private bool inited = false;
    private bool[] mChangedSlots;                                             //某分类是否被改变了，通过OnIndexChanged处理
    /// <summary>
    /// Running new-item count per list, raised on toNew and lowered on toOld; GetListNewItemCount
    /// does not read it and counts flags directly.
    /// </summary>
    private int[] mNewItemCountList;

    //---------------------------------------------------------------------------
    //function:		public void Init()
    //description:	初始化 
    //return :		void
    //param	:		void
    //date :		2013/12/17
    //--------------------------------------------------------------------------
    public void Init()
    {
        // Init runs once until Clear resets inited, so repeated calls do not register the slot
        // handlers twice.
        if (inited)
            return;
        mAllIndexs = new CItemIndexChgNoticer[ZenraLix.DBNodeCount.INVENTORY_BAG_INDEX__COUNT];
        for (int i = 0; i < ZenraLix.DBNodeCount.INVENTORY_BAG_INDEX__COUNT; ++i)
        {
            mAllIndexs[i] = new CItemIndexChgNoticer(i);
            // Registered after the constructor's own first read, so the first filing into lists
            // comes from UpdateAllList below, not from the constructor.
            mAllIndexs[i].RegisterIndexChanged(OnIndexChanged);
        }
        mIndexLists = new List<CItemIndexChgNoticer>[ListTypeCount];
        mChangedSlots = new bool[ListTypeCount];
        mNewItemCountList = new int[ListTypeCount];
        for (int i = 0; i < ListTypeCount; ++i)
        {
            mIndexLists[i] = new List<CItemIndexChgNoticer>();
            mChangedSlots[i] = false;
            mNewItemCountList[i] = 0;
        }
        //register
        for (int i = 0; i < 100; ++i)
        {
            // Registers OnItemNewChanged for indices 0 through 99.
            InventoriesManager.instance.RegisterBagNewItemChanged(i, OnItemNewChanged);
        }
        // Files every slot once, so the lists are full before inited is set.
        UpdateAllList();
        inited = true;
    }

    //---------------------------------------------------------------------------
    //function:		public void Clear
    //description:	清理
    //return :		void
    //param	:		void
    //date :		2013/12/17
    //--------------------------------------------------------------------------
    public void Clear()
    {
        // Drops all listeners and noticers and sets the lists and counters to null, so Init must
        // run again before the query methods are used.
        changedHandle = null;
        newCountHandle = null;
        if (mAllIndexs != null)
        {
            for (int i = 0; i < mAllIndexs.Length; ++i)
            {
                if (mAllIndexs[i] != null)
                {
                    mAllIndexs[i].Clear();
                }
            }
            mAllIndexs = null;
        }
        mIndexLists = null;
        inited = false;
        mChangedSlots = null;
        mNewItemCountList = null;
    }

    //---------------------------------------------------------------------------
    //function:		private void UpdateallList()
    //description:	更新所有列表
    //return :		void
    //param	:		void
    //date :		2013/12/17
    //--------------------------------------------------------------------------
    private void UpdateAllList()
    {
        // Calls OnIndexChanged for every slot; listeners already registered at this point can be
        // notified once per changed list for each slot.
        for (int i = 0; i < ZenraLix.DBNodeCount.INVENTORY_BAG_INDEX__COUNT; ++i)
        {
            OnIndexChanged(mAllIndexs[i]);
        }
    }

    //---------------------------------------------------------------------------
    //function:		private void OnIndexChanged(CItemIndexChgNoticer itemIndex)
    //description:	背包Index改变，如果item存在，则放到对应的列表里
    //return :		void
    //param	:		CItemIndexChgNoticer itemIndex--背包位置
    //date :		2013/12/17
    //--------------------------------------------------------------------------
    private void OnIndexChanged(CItemIndexChgNoticer itemIndex)
    {
        if (itemIndex == null)
            return;
        //data
        for (int i = 0; i < ListTypeCount; ++i)
        {
            // Flags are reset on each call, so each call reports only the lists it touched itself.
            mChangedSlots[i] = false;
        }
        // oldType is where the noticer was last filed; newType comes from the slot's current item
        // and is None for an empty slot.
        TListInveClassfyType oldType = itemIndex.mListType;
        TListInveClassfyType newType = ClassfyItem(itemIndex.Item);
        //先处理全部
        if (oldType == TListInveClassfyType.None)
        {
            // On first filing the noticer joins All only when the slot holds an item.
            if (newType != TListInveClassfyType.None)
            {
                if (AddNoticer(TListInveClassfyType.All, itemIndex))
                {
                    mChangedSlots[(int)TListInveClassfyType.All] = true;
                } 
            }
        }
        else
        {
            // An already filed noticer is always taken out and put back (if the slot still holds
            // an item), so its sorted place follows a changed name id; All is reported changed
            // even when the position ends up the same.
            RemoveNoticer(TListInveClassfyType.All, itemIndex);
            if (newType != TListInveClassfyType.None)
            {
                AddNoticer(TListInveClassfyType.All, itemIndex);
            }
            mChangedSlots[(int)TListInveClassfyType.All] = true;
        }

        //清理原来的
        if (oldType != TListInveClassfyType.None)
        {
            // The noticer then leaves its old category and joins the new one. Example: a slot
            // changing from a material to a weapon leaves Material, joins Equip, and together with
            // All reports three lists.
            if (RemoveNoticer(oldType, itemIndex))
            {
                mChangedSlots[(int)oldType] = true;
            }
        }
        //更新新的
        if (newType != TListInveClassfyType.None)
        {
            // mListType is written only when the slot holds an item; for an emptied slot it keeps
            // its earlier value.
            itemIndex.mListType = newType;
            if (AddNoticer(newType, itemIndex))
            {
                mChangedSlots[(int)newType] = true;
            }
        }
        //通知改变
        if (changedHandle == null)
            return;
        // Handlers are called once per flagged list, in list index order.
        for (int i = 0; i < ListTypeCount; ++i)
        {
            if (mChangedSlots[i])
            {
                changedHandle((TListInveClassfyType)i);
            }
        }
    }

    //---------------------------------------------------------------------------
    //function:		private void OnItemNewChanged
    //description:	新物品标志发生改变
    //return :		void
    //param	:		GameItem item, GameItem.TGameItemChangeType type
    //date :		2013/12/17
    //--------------------------------------------------------------------------
    private void OnItemNewChanged(GameItem item, GameItem.TGameItemChangeType type)
    {
        if (item == null)
        {
            return;
        }
        // An item becoming new pushes GEOnItemChanged with its sheet id as a string, whatever
        // happens in the counting below.
        if (type == GameItem.TGameItemChangeType.toNew)
        {
            //增加，触发事件--检查是否为任务开始条件
            ClientEvent eve = FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().CreateEvent();
            if (eve != null)
            {
                eve.SetID(Common.GameEventID.GEOnItemChanged);
                eve.AddParameter(item.GetSheetID().ToString());
                FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().PushEvent(eve);
            }
        }
        // Counting needs Init; after Clear only the event above is sent.
        if (mIndexLists == null || mNewItemCountList == null)
        {
            return;
        }
        for (int i = 0; i < ListTypeCount; ++i)
        {
            if (mIndexLists[i] == null)
            {
                continue;
            }
            for (int j = 0; j < mIndexLists[i].Count; ++j)
            {
                CItemIndexChgNoticer indexItem = mIndexLists[i][j];
                if (indexItem == null)
                {
                    continue;
                }
                // Matching is by object reference. An item filed in both All and its category list
                // raises both counters, and each change calls newCountHandle for that list; change
                // types other than toNew and toOld alter nothing.
                if (indexItem.Item == item)
                {
                    if (type == GameItem.TGameItemChangeType.toNew)
                    {
                        mNewItemCountList[i]++;
                        if (newCountHandle != null)
                        {
                            newCountHandle((TListInveClassfyType)i);
                        }
                    }
                    else if (type == GameItem.TGameItemChangeType.toOld)
                    {
                        mNewItemCountList[i]--;
                        if (newCountHandle != null)
                        {
                            newCountHandle((TListInveClassfyType)i);
                        }
                    }
                }
            }
        }
    }

    //---------------------------------------------------------------------------
    //function:		public void UnRegisterNewItemCount
    //description:	注销新物品标志 
    //return :		void
    //param	:		OnDragItemListChanged handle
    //date :		2013/12/17
    //--------------------------------------------------------------------------
    public void UnRegisterNewItemCount(OnDragItemListChanged handle)
    {
        if (handle == null)
            return;
        // Null is ignored; removing a handler that was never added leaves the delegate unchanged.
        newCountHandle -= handle;
    }

    //---------------------------------------------------------------------------
    //function:		public void RegisterNewItemCount
    //description:	注册新物品标志
    //return :		void
    //param	:		OnDragItemListChanged handle
    //date :		2013/12/17
    //--------------------------------------------------------------------------
    public void RegisterNewItemCount(OnDragItemListChanged handle) 
    {
        if (handle == null)
            return;
        // Adding the same handler twice makes it run twice per notification.
        newCountHandle += handle;
    }

    //---------------------------------------------------------------------------
    //function:		public void UnRegisterItemChanged
    //description:	注销对索引变化的关注
    //return :		void
    //param	:		OnDragItemListChanged handle
    //date :		2013/12/17
    //--------------------------------------------------------------------------
    public void UnRegisterItemChanged(OnDragItemListChanged handle)
    {
        if (handle == null)
            return;
        changedHandle -= handle;
    }
    
    //---------------------------------------------------------------------------
    //function:		public void RegisterItemChanged
    //description:	注册对索引变化的关注
    //return :		void
    //param	:		OnDragItemListChanged handle
    //date :		2013/12/17
    //--------------------------------------------------------------------------
    public void RegisterItemChanged(OnDragItemListChanged handle)
    {
        if (handle == null)
            return;
        changedHandle += handle;
    }

    //---------------------------------------------------------------------------
    //function:		private bool RemoveNoticer
    //description:	从某分类里删除对应的Index
    //return :		bool
    //param	:		TListInveClassfyType type, CItemIndexChgNoticer noticer
    //date :		2013/12/17
    //--------------------------------------------------------------------------
    private bool RemoveNoticer(TListInveClassfyType type, CItemIndexChgNoticer noticer)
    {
        if ((int)type >= ListTypeCount)
        {
            return false;
        }
        if (noticer == null)
        {
            return false;
        }
        // Returns true only when the noticer was present, which OnIndexChanged uses to decide
        // whether the list changed.
        List<CItemIndexChgNoticer> list = mIndexLists[(int)type];
        if (list.Contains(noticer))
        {
            list.Remove(noticer);
            return true;
        }
        return false;
    }

    //---------------------------------------------------------------------------
    //function:		bool AddNoticer
    //description:	增加对分类的影响
    //return :		bool
    //param	:		TListInveClassfyType type, CItemIndexChgNoticer noticer
    //date :		2013/12/17
    //--------------------------------------------------------------------------
    private bool AddNoticer(TListInveClassfyType type, CItemIndexChgNoticer noticer)
    {
        if ((int)type >= ListTypeCount)
        {
            return false;
        }
        if (noticer == null)
        {
            return false;
        }
        bool inserted = false;
        List<CItemIndexChgNoticer> list = mIndexLists[(int)type];
        // A noticer already in the list is not added again, and the call returns false.
        if (list.Contains(noticer))
        {
            return false;
        }
        // Inserts before the first entry whose name id is not lower, keeping ascending order;
        // entries with no item, or a noticer with no item, are passed over. Example: ids 3, 7, 9
        // and a new 7 give 3, new 7, 7, 9.
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i].Item == null || noticer.Item == null)
            {
                continue;
            }
            if (list[i].Item.GetNameId() < noticer.Item.GetNameId())
                continue;

            list.Insert(i, noticer);
            inserted = true;
            break;
        }
        // With no larger or equal entry found, or nothing comparable, the noticer goes to the end.
        if (inserted == false)
        {
            list.Add(noticer);
            inserted = true;
        }
        if (!inserted)
        {
            return false;
        }
        return true;
    }

    //---------------------------------------------------------------------------
    //function:		private TListInveClassfyType ClassfyItem(GameItem item)
    //description:	item分类
    //return :		TListInveClassfyType
    //param	:		GameItem item
    //date :		2013/12/17
    //--------------------------------------------------------------------------
    private TListInveClassfyType ClassfyItem(GameItem item)
    {
        // No item or no base item means the slot is filed in no list.
        if (item == null || item.baseItem == null)
            return TListInveClassfyType.None;
        Common.TItemType itemType = item.baseItem.m_ItemType;
        // Weapons and equipment share the Equip list; the checks run in this order, so a type
        // passing both the equipment and the material test is filed as Equip.
        if (Common.ItemTypeSupport.IsWeapon(itemType) || Common.ItemTypeSupport.IsEquipment(itemType))
        {
            return TListInveClassfyType.Equip;
        }
        if (Common.ItemTypeSupport.IsMaterial(itemType))
        {
            return TListInveClassfyType.Material;
        }
        return TListInveClassfyType.Other;
    }

    //---------------------------------------------------------------------------
    //function:		public int GetItemIndexInBag(TListInveClassfyType type, int listSlot)
    //description:	获取Index，包括两个分类列表，
    //return :		int
    //param	:		TListInveClassfyType type
    //param	:		int listSlot
    //date :		2013/12/17
    //--------------------------------------------------------------------------
    public int GetItemIndexInBag(TListInveClassfyType type, int listSlot)
    {
        // INVENTORY_BAG_INDEX__COUNT, one past the last bag index, is returned for a bad type or
        // for a position past the end of the list.
        if ((int)type >= ListTypeCount)
            return ZenraLix.DBNodeCount.INVENTORY_BAG_INDEX__COUNT;
        List<CItemIndexChgNoticer> list = mIndexLists[(int)type];
        if (listSlot >= list.Count)
            return ZenraLix.DBNodeCount.INVENTORY_BAG_INDEX__COUNT;
        return list[listSlot].BagIndex;
    }

    //---------------------------------------------------------------------------
    //function:		public int GetListCount(TListInveClassfyType type)
    //description:	某分类的列表数目
    //return :		int
    //param	:		TListInveClassfyType type
    //date :		2013/12/17
    //--------------------------------------------------------------------------
    public int GetListCount(TListInveClassfyType type)
    {
        if ((int)type >= ListTypeCount)
            return 0;
        List<CItemIndexChgNoticer> list = mIndexLists[(int)type];
        return list.Count;
    }

    //---------------------------------------------------------------------------
    //function:		public int GetListNewItemCount(TListInveClassfyType type)
    //description:	某分类的新物品数目
    //return :		int
    //param	:		TListInveClassfyType type
    //date :		2013/12/17
    //--------------------------------------------------------------------------
    public int GetListNewItemCount(TListInveClassfyType type)
    {
        if ((int)type >= ListTypeCount)
            return 0;
        int itemNewCount = 0;
        List<CItemIndexChgNoticer> list = mIndexLists[(int)type];
        if (list == null)
        {
            return 0;
        }
        // Counts the live isNewItem flags, so the result comes from the items at call time and not
        // from mNewItemCountList.
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i].Item == null)
            {
                continue;
            }
            if (list[i].Item.isNewItem)
            {
                itemNewCount += 1;
            }
        }
        return itemNewCount;
    }
};
