/*
 * Client view of the designer list with 100 slots. Unlike the bag-style views, each slot's branch
 * is found by name, DESIGNER_LIST followed by the slot number, and is observed through its SLOT
 * leaf. As elsewhere, each observer is tagged with its position and read once at setup. Confirming
 * a selection, or naming a designer item directly through WantSelectDesigner, ends in
 * PolishInventoryManager.WantSelectCombineDesigner with a quick-list key.
 */
using UnityEngine;
using System.Collections.Generic;
using Common;
using FenteDex;
using ZenraLix;
using T3Sheets;
namespace T3ClientInventory
{
    public class InvDesignerView : InvViewBase
    {
        public InvDesignerView()
            : base()
        { }

        public override bool InitInventoryView(int viewDBRoot)
        {
            if (false == DBRoot.CheckBranchNode(viewDBRoot))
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

            DBRoot dbRoot = DBRoot.GetInstance();
            int failedCount = 0;
            for (int i = 0; i < indexCount; ++i)
            {
                // Example: slot 3 looks up the branch named DESIGNER_LIST3 under the view root.
                int viewNode = dbRoot.GetBranch(viewDBRoot, string.Format("DESIGNER_LIST{0}",i));
                if (false == DBRoot.CheckBranchNode(viewNode))
                {
                    failedCount++;
                    continue;
                }

                int indexInBagNode = dbRoot.GetLeaf(viewNode, ":SLOT");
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

            // Any missing branch or SLOT leaf gives false, while the other slots stay wired.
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
            return TInventory.DesignerList;
        }

        public override void OnConfirmSelects(List<int> selectedkey)
        {
            if (null == selectedkey || selectedkey.Count <= 0)
                return;
            int index = selectedkey[0];

            Singleton<PolishInventoryManager>.GetInstance().WantSelectCombineDesigner(index);
        }

        /// <summary>
        /// Guards reject a null item, one with no base item and any item whose type is not
        /// Designer, returning without effect.
        /// </summary>
        public void WantSelectDesigner(GameItem item)
        {
            if (null == item)
                return;

            if (null == item.baseItem)
                return;

            if (item.baseItem.m_ItemType != TItemType.Designer)
                return;

            if (null == mQuickItemIndexList)
                return;

            int index = -1;
            // Linear search of the base quick list for the key whose item compares equal with ==.
            // The key itself, not its position in the list, is passed on, and no match returns
            // silently.
            for (int i = 0; i < mQuickItemIndexList.Count; i++)
            {
                if (GetItemByIndexKey(mQuickItemIndexList[i]) == item)
                {
                    index = mQuickItemIndexList[i];
                    break;
                }
            }

            if (index == -1)
                return;

            Singleton<PolishInventoryManager>.GetInstance().WantSelectCombineDesigner(index);
        }
    }
}
