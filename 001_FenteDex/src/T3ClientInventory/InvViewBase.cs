/*
 * The base for inventory views bound to database branches. Derived InitInventoryView methods fill
 * the leaf and observer arrays, and each observed slot change arrives in OnInventoryIndexChanged.
 * That method keeps mItemLists and mQuickItemIndexList in step, ordered by item name id, then
 * calls BuildIndividualList for subclass lists and finally the registered quick-list handlers.
 * Derived classes supply the slot count, inventory type and selection handling through virtual
 * overrides.
 */
using UnityEngine;
using ZenraLix;
using Common;
using FenteDex;
using System.Collections.Generic;

namespace T3ClientInventory
{
    public class InvViewBase
    {
		protected UIInventoryIndex DefaultOperInvIndex;
        protected int mInvViewDBRoot;
        
        protected int[] mInvViewDBLeaves;
        protected InvertoryDBObserver[] mInvIndexDBObserver;

        /// <summary>
        /// Pairs a slot with the name id used to order it.
        /// </summary>
        protected struct SSlotSortWeightPair
        {
            public int slot;
            public uint sortWeight;
        }
        //pairs
        protected List<SSlotSortWeightPair> mItemLists;
        /// <summary>
        /// Holds the same slots as mItemLists at the same positions, so one index removes or
        /// inserts in both.
        /// </summary>
        protected List<int> mQuickItemIndexList;
        
        //WidgetInventory Callback
        protected Common.CommonDelegateDefines.CommonVVDelegate mQuickIndexListChangedHandle;

        public InvViewBase()
        {
            mItemLists = new List<SSlotSortWeightPair>();
            mQuickItemIndexList = new List<int>();
			
			// GetInvType is virtual, so when a derived class is constructed this stores the
			// derived override's value.
			DefaultOperInvIndex.gridtype = GetInvType ();
			DefaultOperInvIndex.index = 102;
        }

        public virtual void Clear()
        {
            mItemLists.Clear();
            mQuickItemIndexList.Clear();
			
			DefaultOperInvIndex.gridtype = GetInvType ();
			DefaultOperInvIndex.index = 102;
        }

        public void RegisterQuickIndexListChanged(Common.CommonDelegateDefines.CommonVVDelegate handle)
        {
            if (handle == null) return;

            mQuickIndexListChangedHandle += handle;
        }

        public void UnRegisterQuickIndexListChanged(Common.CommonDelegateDefines.CommonVVDelegate handle)
        {
            if (handle == null) return;

            mQuickIndexListChangedHandle -= handle;
        }
        
        public virtual bool InitInventoryView(int viewDBRoot)
        {
            return false;
        }
        
        public virtual uint GetIndexCount()
        {
            return 0;
        }
        
        public virtual int GetInvalidSlotValue()
        {
            return DBNodeCount.INVENTORY_BAG_INDEX__COUNT;
        }
        
        public virtual TInventory GetInvType()
        {
            return TInventory.MaxPetAnimal;
        }

        /// <summary>
        /// Despite its name, this searches mItemLists; the position it returns is valid for both
        /// parallel lists. The search is linear, and index stays -1 when the slot is absent.
        /// </summary>
        public bool QuickListContain(int slot, out int index)
        {
            index = -1;
            for (int i = 0; i < mItemLists.Count; i++)
            {
                if (mItemLists[i].slot == slot)
                {
                    index = i;
                    return true;
                }
            }

            return false;
        }

        protected virtual void BuildIndividualList(int changedIndex)
        { }

        /// <summary>
        /// Throws if slotObject is not a boxed int. Any existing entry for the slot is removed
        /// first. The slot is then re-inserted only if it now holds an item with a base item,
        /// placed before the first entry whose weight is greater or equal. For example, weights 3
        /// and 8 with a new 8 give 3, 8 (new), 8, so among equal ids the newest change comes first.
        /// </summary>
        protected void OnInventoryIndexChanged(object slotObject)
        {
            int changedIndex = (int)slotObject;

            int oldIndex;
            if (QuickListContain(changedIndex, out oldIndex))
            {
                mItemLists.RemoveAt(oldIndex);
                mQuickItemIndexList.RemoveAt(oldIndex);
            }

            GameItem toItem = InventoriesManager.instance.GetItem(GetInvType(), changedIndex);
            if (toItem != null && toItem.baseItem != null)
            {
                SSlotSortWeightPair thisWeight;
                thisWeight.slot = changedIndex;
                thisWeight.sortWeight = toItem.GetNameId();
                int insertPos = -1;
                for (int index = 0; index < mItemLists.Count; index++)
                {
                    if (mItemLists[index].sortWeight >= thisWeight.sortWeight)
                    {
                        insertPos = index;
                        break;
                    }
                }

                if (insertPos != -1)
                {
                    mItemLists.Insert(insertPos, thisWeight);
                    mQuickItemIndexList.Insert(insertPos, thisWeight.slot);
                }
                else
                {
                    mItemLists.Add(thisWeight);
                    mQuickItemIndexList.Add(thisWeight.slot);
                }
            }

            BuildIndividualList(changedIndex);

            //notfiy data changed
            if (mQuickIndexListChangedHandle != null)
            {
                mQuickIndexListChangedHandle();
            }
        }

        public object GetItemByIndexKey(int key)
        {
            GameItem gameItem = InventoriesManager.instance.GetItem(GetInvType(), key);
            return gameItem;
        }

        /// <summary>
        /// Returns the live list, not a copy, so callers see later changes.
        /// </summary>
        public virtual List<int> GetSelectKey()
        {
            return mQuickItemIndexList;
        }

        public virtual void OnConfirmSelects(List<int> selectedkey)
        { }
    }
}
