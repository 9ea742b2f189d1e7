/*
 * Client view of the enchant bag with 100 fixed slots. InitInventoryView attaches an observer to
 * each child branch's INDEX_IN_BAG leaf, tags it with the slot position and reads the slot once.
 * OnConfirmSelects turns the first selected key into a PolishInventoryManager swap request for the
 * Enchant_Bag grid against DefaultOperInvIndex.
 */
using UnityEngine;
using System.Collections.Generic;
using Common;
using FenteDex;
using ZenraLix;
namespace T3ClientInventory
{
    public class InvEnchantView : InvViewBase
    {
        public InvEnchantView()
            : base()
        { }

        public override bool InitInventoryView(int viewDBRoot)
        {
            if (false == DBRoot.CheckBranchNode(viewDBRoot))
            {
                return false;
            }

            // A count of zero or less returns true with no arrays created.
            int indexCount = (int)GetIndexCount();
            if (indexCount <= 0)
            {
                return true;
            }

            mInvViewDBLeaves = new int[indexCount];
            mInvIndexDBObserver = new InvertoryDBObserver[indexCount];

            DBRoot dbRoot = DBRoot.GetInstance();
            int failedCount = 0;
            // Failed slots are counted and skipped, leaving null observers behind. The result is
            // false if any slot failed, though the working slots stay wired.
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
                mInvIndexDBObserver[i].mSlotObject = i;
                mInvIndexDBObserver[i].inventoryChanged3 += OnInventoryIndexChanged;

                dbRoot.AddLeafObserver(indexInBagNode, mInvIndexDBObserver[i]);
                mInvViewDBLeaves[i] = indexInBagNode;

                OnInventoryIndexChanged(i);
            }

            if (failedCount > 0)
            {
                return false;
            }
            return true;
        }

        public override uint GetIndexCount()
        {
            return 100;
        }

        public override TInventory GetInvType()
        {
            return TInventory.Enchant_Bag;
        }

        public override void OnConfirmSelects(List<int> selectedkey)
        {
            if (null == selectedkey || selectedkey.Count <= 0)
                return;
            // Further selected keys are ignored, and a null or empty list does nothing.
            int index = selectedkey[0];

            UIInventoryIndex uies;
            uies.gridtype = TInventory.Enchant_Bag;
            uies.index = index;

            Singleton<PolishInventoryManager>.GetInstance().WantSwapPolishItems(uies, DefaultOperInvIndex);
        }
    }
}
