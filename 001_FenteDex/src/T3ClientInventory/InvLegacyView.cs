/*
 * A legacy-bag view with a fixed 100 slots that follows the base class pattern: an observer on
 * each slot's INDEX_IN_BAG leaf feeds OnInventoryIndexChanged with the slot number, and setup
 * seeds the sorted quick list. Confirming a selection asks the PolishInventoryManager to swap the
 * chosen legacy slot with the default operation index.
 */
using UnityEngine;
using ZenraLix;
using Common;
using FenteDex;
using System.Collections.Generic;

namespace T3ClientInventory
{
    public class InvLegacyView : InvViewBase
    {
        public InvLegacyView() : base() { }

        /// <summary>
        /// Bad child branches or leaves are counted and skipped. They make the result false, but
        /// the other slots are still wired. A slot count of zero or less returns true before any
        /// array is created.
        /// </summary>
        public override bool InitInventoryView(int viewDBRoot)
        {
            if (!DBRoot.CheckBranchNode(viewDBRoot))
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
                mInvIndexDBObserver[i].mSlotObject = i;
                mInvIndexDBObserver[i].inventoryChanged3 += OnInventoryIndexChanged;
                db.AddLeafObserver(indexLeaf, mInvIndexDBObserver[i]);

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
            return 100;
        }
        
        public override TInventory GetInvType()
        {
            return TInventory.Legacy_Bag;
        }

        /// <summary>
        /// Only the first selected key matters. DefaultOperInvIndex is set in the base constructor
        /// to this view's type and index 102.
        /// </summary>
        public override void OnConfirmSelects(List<int> selectedkey)
        {
            if (selectedkey == null || selectedkey.Count <= 0)
            {
                return;
            }
            int slot = selectedkey[0];

            UIInventoryIndex index;
            index.gridtype = TInventory.Legacy_Bag;
            index.index = slot;

            Singleton<PolishInventoryManager>.GetInstance().WantSwapPolishItems(index, DefaultOperInvIndex);
        }
    }
}
