/*
 * A gem-bag view that keeps a second list next to the base class's sorted quick list: the slots
 * holding gem-type items, ordered by item name id. InitInventoryView attaches one observer to each
 * slot's INDEX_IN_BAG leaf, and each observer carries its slot number. A leaf change therefore
 * runs the base OnInventoryIndexChanged, which then calls the BuildIndividualList override here.
 * Registered gem-list handlers run after each rebuild. The confirm methods turn the first selected
 * slot into one of three kinds of client event.
 */
using UnityEngine;
using ZenraLix;
using Common;
using FenteDex;
using System.Collections.Generic;


namespace T3ClientInventory
{
    public class InvGemView : InvViewBase
    {
        private Common.CommonDelegateDefines.CommonVVDelegate mGemItemHandle;
        private List<int> mGemItemList = new List<int>();

        public InvGemView() : base() { }

        /// <summary>
        /// Removes the changed slot first, so a slot whose item changed or emptied is never listed
        /// twice, then re-inserts it only if it now holds a Gem. It goes before the first listed
        /// item whose name id is greater or equal: listed ids 5 and 9 with a new id of 7 give 5, 7,
        /// 9. Slots whose item lookup returns null are skipped in the comparison, and an id larger
        /// than all others goes at the end.
        /// </summary>
        protected override void BuildIndividualList(int changedIndex)
        {
            if (mGemItemList.Contains(changedIndex))
            {
                mGemItemList.Remove(changedIndex);
            }

            GameItem toItem = InventoriesManager.instance.GetItem(GetInvType(), changedIndex);

            if (toItem != null && toItem.baseItem != null)
            {
                if (toItem.baseItem.m_ItemType == TItemType.Gem)
                {
                    SSlotSortWeightPair thisWeight;
                    thisWeight.slot = changedIndex;
                    thisWeight.sortWeight = toItem.GetNameId();
                    int insertPos = -1;
                    for (int index = 0; index < mGemItemList.Count; index++)
                    {
                        GameItem it = InventoriesManager.instance.GetItem(GetInvType(), mGemItemList[index]);
                        if (it == null)
                        {
                            continue;
                        }

                        if (it.GetNameId() >= thisWeight.sortWeight)
                        {
                            insertPos = index;
                            break;
                        }
                    }

                    if (insertPos != -1)
                    {
                        mGemItemList.Insert(insertPos, thisWeight.slot);
                    }
                    else
                    {
                        mGemItemList.Add(thisWeight.slot);
                    }
                }
            }

            // Gem handlers run even when the slot did not hold a gem, so listeners also see
            // removals.
            if (mGemItemHandle != null)
            {
                mGemItemHandle();
            }
        }

        /// <summary>
        /// Returns false for an invalid root, or if any slot lacks a valid child branch or
        /// INDEX_IN_BAG leaf. Such slots are skipped without stopping the loop, so the rest still
        /// get observers. A slot count of zero returns true before the arrays are allocated.
        /// </summary>
        public override bool InitInventoryView(int viewDBRoot)
        {
            if (!DBRoot.CheckBranchNode(viewDBRoot) )
            {
                return false;
            }

            int iInventorySlotCount = (int)GetIndexCount();
            if (iInventorySlotCount <= 0)
                return true;

            mInvViewDBLeaves = new int[iInventorySlotCount];
            mInvIndexDBObserver = new InvertoryDBObserver[iInventorySlotCount];

            ZenraLix.DBRoot db = RSingleton<ZenraLix.DBRoot>.GetInstance();

            int errorCount = 0;
            for (int i = 0; i < iInventorySlotCount; i++)
            {
                int childnode = db.GetChildBranch(viewDBRoot, i);
                if (!DBRoot.CheckBranchNode(childnode))
                {
                    errorCount++;
                    continue;
                }

                int indexLeaf = db.GetLeaf(childnode, ":INDEX_IN_BAG");
                if (!DBRoot.CheckLeafNode(indexLeaf))
                {
                    errorCount++;
                    continue;
                }
                mInvIndexDBObserver[i] = new InvertoryDBObserver();
                // The boxed slot number is what OnInventoryIndexChanged later casts back to int.
                mInvIndexDBObserver[i].mSlotObject = i;
                mInvIndexDBObserver[i].inventoryChanged3 += OnInventoryIndexChanged;
                db.AddLeafObserver(indexLeaf, mInvIndexDBObserver[i]);

                // After the leaf is stored, the change handler is invoked directly once, so both
                // lists reflect the slot's current content without waiting for a change.
                mInvViewDBLeaves[i] = indexLeaf;
                //ntf it!
                OnInventoryIndexChanged(i);
            }

            if (errorCount > 0)
                return false;

            return true;
        }

        public override uint GetIndexCount()
        {
            return (uint)DBNodeCount.INVENTORY_BAG_INDEX__COUNT;
        }

        public override TInventory GetInvType()
        {
            return TInventory.Gem_Bag;
        }

        public object GetGemItemByIndexKey(int key)
        {
            return base.GetItemByIndexKey(key);
        }

        public List<int> GetGemItemList()
        {
            return mGemItemList;
        }

        /// <summary>
        /// Only the first selected key is used. The enchase-gem-select event carries that slot as
        /// its single parameter.
        /// </summary>
        public void OnConfirmGemItemSelects(List<int> selectedkey)
        {
            if (selectedkey == null || selectedkey.Count <= 0)
            {
                return;
            }

            int slot = selectedkey[0];
            ClientEvent e = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (e != null)
            {
                e.SetID(GameEventID.GEEnchaseGemSelect);
                e.AddParameter(slot);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(e);
            }
        }

        /// <summary>
        /// Works like OnConfirmGemItemSelects but raises the compose-gem-select event.
        /// </summary>
        public void OnConfirmComposeGemItemSelects(List<int> selectedkey)
        {
            if (selectedkey == null || selectedkey.Count <= 0)
            {
                return;
            }

            int slot = selectedkey[0];
            ClientEvent e = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (e != null)
            {
                e.SetID(GameEventID.GEComposeGemSelect);
                e.AddParameter(slot);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(e);
            }
        }

        /// <summary>
        /// Null handles are ignored. Adding the same handle twice makes it fire twice per change.
        /// </summary>
        public void RegisterGemListChanged(CommonDelegateDefines.CommonVVDelegate handle)
        {
            if (handle == null) return;

            mGemItemHandle += handle;
        }

        public void UnRegisterGemListChanged(CommonDelegateDefines.CommonVVDelegate handle)
        {
            if (handle == null) return;

            mGemItemHandle -= handle;
        }

        /// <summary>
        /// Overrides the base no-op to push a consign-select event for the first selected slot.
        /// </summary>
        public override void OnConfirmSelects(List<int> selectedkey)
        {
            if (selectedkey == null || selectedkey.Count <= 0)
            {
                return;
            }
            int slot = selectedkey[0];

            ClientEvent e = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (e != null)
            {
                e.SetID(GameEventID.GESelectConsign);
                e.AddParameter(slot);

				RealSingleton<ClientEventManager>.GetInstance().PushEvent(e);
            }
        }
    }
}
