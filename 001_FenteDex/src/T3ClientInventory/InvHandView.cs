/*
 * A hand inventory view that differs from the other views in two ways: during setup it writes the
 * invalid-slot value into each slot's INDEX_IN_BAG leaf, and it attaches observers with no
 * callbacks and no slot object. Leaf changes therefore do not update the sorted lists here.
 */
using UnityEngine;
using ZenraLix;
using Common;
using FenteDex;

namespace T3ClientInventory
{
    public class InvHandView : InvViewBase
    {
        public InvHandView()  : base() { }
        
        /// <summary>
        /// Returns false on an invalid root or on any bad child branch or leaf, but the remaining
        /// slots are still processed.
        /// </summary>
        public override bool InitInventoryView(int viewDBRoot)
        {
            if (!DBRoot.CheckBranchNode(viewDBRoot))
            {
				return false;
			}

            int iInventorySlotCount = (int)GetIndexCount();
            if( iInventorySlotCount <= 0)
                return true;
            
            mInvViewDBLeaves = new int[iInventorySlotCount];
            mInvIndexDBObserver = new InvertoryDBObserver[iInventorySlotCount];
            
            ZenraLix.DBRoot db = RSingleton<ZenraLix.DBRoot>.GetInstance();
            
            int errorCount = 0;
            for (int i=0; i<iInventorySlotCount; i++)
            {
                int childnode = db.GetChildBranch(viewDBRoot, i);
                if (!DBRoot.CheckBranchNode(childnode))
                {
                    errorCount ++;
                    continue;
                }
                
                int indexLeaf = db.GetLeaf(childnode, ":INDEX_IN_BAG");
                if (!DBRoot.CheckLeafNode(indexLeaf))
                {
                    Debug.Log("3");
                    errorCount ++;
                    continue;
                }
                
                // Sets the leaf to GetInvalidSlotValue, which the base class defines as the bag
                // index count, before the observer is added.
                db.SetValue64(indexLeaf, GetInvalidSlotValue());
                mInvIndexDBObserver[i] = new InvertoryDBObserver();
                db.AddLeafObserver(indexLeaf, mInvIndexDBObserver[i]);
                
                mInvViewDBLeaves[i] = indexLeaf;
            }

            if (errorCount > 0)
                return false;

            return true;
        }
        
        public override uint GetIndexCount()
        {
            return (uint)DBNodeCount.INVENTORY_HAND__COUNT;
        }
    }
}
