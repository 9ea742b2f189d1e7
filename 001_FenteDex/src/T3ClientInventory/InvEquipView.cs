/*
 * Binds the equipment view to database leaves without reacting to them. For each of the
 * INVENTORY_EQUIP__COUNT child branches it writes GetInvalidSlotValue into the INDEX_IN_BAG leaf
 * and registers a bare observer. Unlike the other views, the observers get no slot tag or change
 * handler, no initial read is made, and GetInvType and OnConfirmSelects are not overridden here.
 */
using UnityEngine;
using Common;
namespace T3ClientInventory
{
    public class InvEquipView : InvViewBase
    {
        public InvEquipView()
            : base()
        { }

        public override bool InitInventoryView(int viewDBRoot)
        {
            if (false == ZenraLix.DBRoot.CheckBranchNode(viewDBRoot))
            {
                return false;
            }

            int indexCount = (int)GetIndexCount();
            if (indexCount <= 0)
            {
                return true;
            }

            mInvViewDBLeaves = new int[indexCount];
            mInvIndexDBObserver = new InvertoryDBObserver[indexCount];

            ZenraLix.DBRoot dbRoot = ZenraLix.DBRoot.GetInstance();
            int failedCount = 0;
            for (int i = 0; i < indexCount; ++i)
            {
                int viewNode = dbRoot.GetChildBranch(viewDBRoot, i);
                if (false == ZenraLix.DBRoot.CheckBranchNode(viewNode))
                {
                    failedCount++;
                    continue;
                }

                int indexInBagNode = dbRoot.GetLeaf(viewNode, ":INDEX_IN_BAG");
                if (false == ZenraLix.DBRoot.CheckLeafNode(indexInBagNode))
                {
                    UnityEngine.Debug.Log("3");
                    failedCount++;
                    continue;
                }

                // The leaf is reset to the invalid slot value before its observer is attached.
                dbRoot.SetValue64(indexInBagNode, GetInvalidSlotValue());

                mInvIndexDBObserver[i] = new InvertoryDBObserver();
                dbRoot.AddLeafObserver(indexInBagNode, mInvIndexDBObserver[i]);
                mInvViewDBLeaves[i] = indexInBagNode;
            }

            // Any missing branch or leaf yields false, while the slots already handled keep their
            // reset value and observer.
            if (failedCount > 0)
            {
                return false;
            }
            return true;
        }

        public override uint GetIndexCount()
        {
            return (uint)(ZenraLix.DBNodeCount.INVENTORY_EQUIP__COUNT);
        }
    }
}
