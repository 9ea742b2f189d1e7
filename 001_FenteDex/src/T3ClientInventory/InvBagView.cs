/*
 * Keeps a client-side view of the bag inventory bound to database leaves, and on top of the base
 * view maintains two derived slot lists: unbound items with a known item class, and pet items.
 * InitInventoryView attaches one observer per bag slot leaf and reads each slot once. Slot changes
 * reach BuildIndividualList, which updates both lists and then fires the registered change
 * handlers. Selection confirmations turn the first chosen key into a client event. Clear drops the
 * handlers and empties both lists, so listeners must register again after it.
 */
using UnityEngine;
using System.Collections.Generic;
using Common;
using FenteDex;
using ZenraLix;
namespace T3ClientInventory
{
    public class InvBagView : InvViewBase
    {
        public InvBagView()
            : base()
        { }

        /// <summary>
        /// Multicast handlers that run after every update of the unbound list, whether or not the
        /// list actually changed; null means no listener.
        /// </summary>
        CommonDelegateDefines.CommonVVDelegate mUnBindedItemHandle = null;
        CommonDelegateDefines.CommonVVDelegate mPetListHandle = null;

        /// <summary>
        /// Bag slot indexes of unbound items, kept in ascending order of GetNameId and shared by
        /// reference with callers of GetUnBindedItemList.
        /// </summary>
        private List<int> mUnBindedItemList = new List<int>();
        /// <summary>
        /// Bag slot indexes of pet items, kept in the same ascending name-id order as the unbound
        /// list.
        /// </summary>
        private List<int> mPetList = new List<int>();

        private void OnChangePetList(int changedIndex)
        {
            //如果已经有这个index了那么就移除，然后再找排序插入
            if (mPetList.Contains(changedIndex))
            {
                mPetList.Remove(changedIndex);
            }

            // The old entry is dropped first, and the slot is re-added only if it still holds a
            // pet item, so an emptied slot simply leaves the list.
            GameItem item = InventoriesManager.instance.GetItem(GetInvType(), changedIndex);
            if (null != item && null != item.baseItem)
            {
                if (item.baseItem.m_ItemType == TItemType.PetItem)
                {
                    // The sheet lookup only gates insertion: a pet item whose sheet is missing or
                    // is not an ItemSheet stays out of the list.
                    var itemSheet = SheetManager.GetInstance().GetSheetByID(item.GetSheetID()) as T3Sheets.ItemSheet;
                    if (null != itemSheet)
                    {
                        SSlotSortWeightPair toAddPair;
                        toAddPair.slot = changedIndex;
                        toAddPair.sortWeight = item.GetNameId();

                        int foundIndex = -1;
                        // Linear scan for the first entry whose name id is not smaller than the
                        // new one; slots that no longer resolve to an item are skipped. Example:
                        // name ids 3, 5, 8 and a new 5 give foundIndex 1, so the new slot goes
                        // before the existing 5.
                        for (int i = 0; i < mPetList.Count; i++)
                        {
                            GameItem iterItem = InventoriesManager.instance.GetItem(TInventory.Bag, mPetList[i]);
                            if (null == iterItem)
                                continue;

                            if (iterItem.GetNameId() < toAddPair.sortWeight)
                                continue;


                            foundIndex = i;
                            break;
                        }

                        if (foundIndex != -1)
                        {
                            mPetList.Insert(foundIndex, toAddPair.slot);
                        }
                        else
                        {
                            // No entry with an equal or larger name id was found, or the list is
                            // empty, so the slot goes at the end.
                            mPetList.Add(toAddPair.slot);
                        }
                    }
                }
            }

            if (null != mPetListHandle)
            {
                mPetListHandle();
            }
        }

        private void OnChangeUnBindList(int changedIndex)
        {
            //如果已经有这个index了那么就移除，然后再找排序插入
            if (mUnBindedItemList.Contains(changedIndex))
            {
                mUnBindedItemList.Remove(changedIndex);
            }
            
            GameItem item = InventoriesManager.instance.GetItem(GetInvType(), changedIndex);
            if (null != item && null != item.baseItem)
            {
                // Only unbound items count, and below only those whose sheet gives a class other
                // than Unknow.
                if (item.GetBinded() == false)
                {
                    var itemSheet = SheetManager.GetInstance().GetSheetByID(item.GetSheetID()) as T3Sheets.ItemSheet;
                    if (null != itemSheet && itemSheet.ItemClass != TItemClass.Unknow)
                    {
                        SSlotSortWeightPair toAddPair;
                        toAddPair.slot = changedIndex;
                        toAddPair.sortWeight = item.GetNameId();

                        int foundIndex = -1;
                        // Same ordered insertion as the pet list: before the first entry with an
                        // equal or larger name id, otherwise appended.
                        for (int i = 0; i < mUnBindedItemList.Count; i++)
                        {
                            GameItem iterItem = InventoriesManager.instance.GetItem(TInventory.Bag, mUnBindedItemList[i]);
                            if (null == iterItem)
                                continue;

                            if (iterItem.GetNameId() < toAddPair.sortWeight)
                                continue;


                            foundIndex = i;
                            break;
                        }

                        if (foundIndex != -1)
                        {
                            mUnBindedItemList.Insert(foundIndex, toAddPair.slot);
                        }
                        else
                        {
                            mUnBindedItemList.Add(toAddPair.slot);
                        }
                    }
                }
            }
            
            if (null != mUnBindedItemHandle)
            {
                mUnBindedItemHandle();
            }
        }

        /// <summary>
        /// Takes the changed slot index and updates the unbound list, firing its handlers, before
        /// it updates the pet list.
        /// </summary>
        protected override void BuildIndividualList(int changedIndex)
        {
            OnChangeUnBindList(changedIndex);
            OnChangePetList(changedIndex);
        }

        public override bool InitInventoryView(int viewDBRoot)
        {
            if (false == DBRoot.CheckBranchNode(viewDBRoot))
            {
                return false;
            }

            // The uint count is cast to int; a count of zero or less leaves the leaf and observer
            // arrays unallocated and still reports success.
            int indexCount = (int)GetIndexCount();
            if (indexCount <= 0)
            {
                return true;
            }

            mInvViewDBLeaves = new int[indexCount];
            mInvIndexDBObserver = new InvertoryDBObserver[indexCount];

            DBRoot dbRoot = DBRoot.GetInstance();
            // A slot whose branch or INDEX_IN_BAG leaf is missing is counted and skipped, leaving
            // a null observer and a 0 leaf at that position while the loop still wires the other
            // slots.
            int failedCount = 0;
            for (int i = 0; i < indexCount; ++i)
            {
                int viewNode = dbRoot.GetChildBranch(viewDBRoot, i);
                if (false == DBRoot.CheckBranchNode(viewNode))
                {
                    failedCount++;
                    continue;
                }

                int indexInBagNode = dbRoot.GetLeaf(viewNode, ":INDEX_IN_BAG");
                if (false == DBRoot.CheckLeafNode(indexInBagNode))
                {
                    failedCount++;
                    continue;
                }

                mInvIndexDBObserver[i] = new InvertoryDBObserver();
                // The observer is tagged with its position i before registration, and the base
                // OnInventoryIndexChanged runs once so the view picks up the leaf's current value
                // at setup.
                mInvIndexDBObserver[i].mSlotObject = i;
                mInvIndexDBObserver[i].inventoryChanged3 += OnInventoryIndexChanged;

                dbRoot.AddLeafObserver(indexInBagNode, mInvIndexDBObserver[i]);
                mInvViewDBLeaves[i] = indexInBagNode;

                OnInventoryIndexChanged(i);
            }

            // Returns false if any slot failed, but the slots wired around the failure stay
            // registered.
            if (failedCount > 0)
            {
                return false;
            }
            return true;
        }

        public override uint GetIndexCount()
        {
            return (uint)(ZenraLix.DBNodeCount.INVENTORY_BAG_INDEX__COUNT);
        }

        public override TInventory GetInvType()
        {
            return TInventory.Bag;
        }

        public object GetUnBindedItemByIndexKey(int key)
        {
            return GetItemByIndexKey(key);
        }

        public List<int> GetUnBindedItemList()
        {
            // Returns the live list, not a copy; it changes under the caller on every slot update
            // and is emptied by Clear.
            return mUnBindedItemList;
        }

        public void OnConfirmUnBindedItemSelects(List<int> selectedkey)
        { }

        public void RegisterUnBindedListChanged(CommonDelegateDefines.CommonVVDelegate handle)
        {
            // A null handler is ignored; adding the same handler twice makes it run twice per
            // change, and each unregister removes one copy.
            if (null == handle)
                return;
            mUnBindedItemHandle += handle;
        }

        public void UnRegisterUnBindedListChanged(CommonDelegateDefines.CommonVVDelegate handle)
        {
            if (null == handle)
                return;
            mUnBindedItemHandle -= handle;
        }


        public object GetPetItemByIndexKey(int key)
        {
            return GetItemByIndexKey(key);
        }

        public List<int> GetPetList()
        {
            return mPetList;
        }

        /// <summary>
        /// Only the first selected key is used, sent as the parameter of a GEClickPetItem client
        /// event. Nothing is pushed if the key list is null or empty or if no event could be
        /// created.
        /// </summary>
        public void OnConfirmPetItemSelects(List<int> selectedkey)
        {
            if (null == selectedkey || selectedkey.Count <= 0)
                return;
            int index = selectedkey[0];
            
            ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (null != clientEvent)
            {
                clientEvent.SetID(GameEventID.GEClickPetItem);
                clientEvent.AddParameter(index);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(clientEvent);
            }
        }

        public void RegisterPetListChanged(CommonDelegateDefines.CommonVVDelegate handle)
        {
            if (null == handle)
                return;
            mPetListHandle += handle;
        }

        public void UnRegisterPetListChanged(CommonDelegateDefines.CommonVVDelegate handle)
        {
            if (null == handle)
                return;
            mPetListHandle -= handle;
        }

        public override void Clear()
        {
            // The base state is cleared first, then both handler chains and both derived lists.
            base.Clear();
            mUnBindedItemHandle = null;
            mPetListHandle = null;
            mPetList.Clear();
            mUnBindedItemList.Clear();
        }

        /// <summary>
        /// Works like the pet confirmation but raises GESelectConsign with the first selected key;
        /// any further keys are ignored.
        /// </summary>
        public override void OnConfirmSelects(List<int> selectedkey)
        {
            if (null == selectedkey || selectedkey.Count <= 0)
                return;
            int index = selectedkey[0];

            ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (null != clientEvent)
            {
                clientEvent.SetID(GameEventID.GESelectConsign);
                clientEvent.AddParameter(index);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(clientEvent);
            }
        }
    }
}
