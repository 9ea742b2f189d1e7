/*
 * Client view of the disintegrate bag with 100 slots that also tracks the items placed for
 * disintegration in PolishInventoryManager, whose places number TConst.DISINTEGRATE_MAX_PLACE.
 * After a fully successful InitInventoryView, InitRegister hooks two callbacks per place: one
 * recounts the occupied places and the other sums their ZQ produce, and each fires its own
 * handlers only when its cached value changes. Selections from the UI, or from the bulk filters by
 * denied role or by item class, send swap requests for the Disintegrate_Bag grid. Items bound to
 * the Handling or Equipment views are left out of GetSelectKey and of both bulk filters.
 */
using UnityEngine;
using System.Collections.Generic;
using Common;
using FenteDex;
using ZenraLix;
namespace T3ClientInventory
{
    public class InvDisintegrateView : InvViewBase
    {
        /// <summary>
        /// Scratch buffer reused by the bulk selection methods, where -1 marks an unused entry.
        /// </summary>
        private int[] tempSlots = new int[TConst.DISINTEGRATE_MAX_PLACE];
        public InvDisintegrateView()
            : base()
        { }

        /// <summary>
        /// Registers OnCurDisZQChanged and OnDisitemsIndexChanged for every place index from 0 to
        /// DISINTEGRATE_MAX_PLACE minus 1.
        /// </summary>
        public void InitRegister()
        {
            for (int i = 0; i < TConst.DISINTEGRATE_MAX_PLACE; ++i)
            {
                Singleton<PolishInventoryManager>.GetInstance().RegisterDisintegrateItemZQProduce(OnCurDisZQChanged, i);
                Singleton<PolishInventoryManager>.GetInstance().RegisterDisintegrateItem(OnDisitemsIndexChanged, i);
            }
        }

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

            // If any slot failed, the method returns false before InitRegister, so the place
            // callbacks are never hooked and both cached totals stay at 0.
            if (failedCount > 0)
            {
                return false;
            }

            InitRegister();

            return true;
        }

        /// <summary>
        /// Reused result list for GetSelectKey; each call clears and refills it, so a list returned
        /// earlier changes on the next call.
        /// </summary>
        protected List<int> mNoEquipedItemQuickList = null;
        public override List<int> GetSelectKey()
        {
            if (null == mNoEquipedItemQuickList)
            {
                mNoEquipedItemQuickList = new List<int>();
            }
            mNoEquipedItemQuickList.Clear();

            // With no quick list yet, the result is an empty list, never null.
            if (null == mQuickItemIndexList)
            {
                return mNoEquipedItemQuickList;
            }

            for (int i = 0; i < mQuickItemIndexList.Count; i++)
            {
                GameItem item = InventoriesManager.instance.GetItem(GetInvType(), mQuickItemIndexList[i]);
                if (null == item)
                    continue;

                // Items bound to the Handling or Equipment view are kept out of the selectable
                // keys.
                if (item.HasViewBinded(TInventory.Handling) ||
                    item.HasViewBinded(TInventory.Equipment))
                    continue;

                mNoEquipedItemQuickList.Add(mQuickItemIndexList[i]);
            }
            return mNoEquipedItemQuickList;
        }

        public override uint GetIndexCount()
        {
            return 100;
        }

        public override TInventory GetInvType()
        {
            return TInventory.Disintegrate_Bag;
        }

        public override void OnConfirmSelects(List<int> selectedkey)
        {
            if (null == selectedkey || selectedkey.Count <= 0)
                return;

            // Unlike the single-slot views, every selected key up to DISINTEGRATE_MAX_PLACE is
            // sent as its own swap request, in list order, and any extra keys are dropped.
            for (int i = 0; i < selectedkey.Count && i < TConst.DISINTEGRATE_MAX_PLACE; ++i)
            {
                int index = selectedkey[i];
                UIInventoryIndex uies;
                uies.gridtype = TInventory.Disintegrate_Bag;
                uies.index = index;

                Singleton<PolishInventoryManager>.GetInstance().WantSwapPolishItems(uies, DefaultOperInvIndex);
            }
        }

        /// <summary>
        /// Cached count of occupied disintegrate places, updated by OnDisitemsIndexChanged.
        /// </summary>
        int mCurrentDisItems = 0;
        CommonDelegateDefines.CommonVVDelegate mDisItemsCountChanged = null;
        public void RegisterCurDisItemsCountChanged(CommonDelegateDefines.CommonVVDelegate handle)
        {
            if (null == handle)
                return;
            mDisItemsCountChanged += handle;
        }

        public void UnRegisterCurDisItemsCountChanged(CommonDelegateDefines.CommonVVDelegate handle)
        {
            if (null == handle)
                return;
            mDisItemsCountChanged -= handle;
        }


        /// <summary>
        /// Cached sum of ZQ produce over the occupied places, updated by OnCurDisZQChanged.
        /// </summary>
        int mCurrentZQ = 0;
        CommonDelegateDefines.CommonVVDelegate mDisCurZQChanged = null;
        public void RegisterCurZQChanged(CommonDelegateDefines.CommonVVDelegate handle)
        {
            if (null == handle)
                return;
            mDisCurZQChanged += handle;
        }

        public void UnRegisterCurZQChanged(CommonDelegateDefines.CommonVVDelegate handle)
        {
            if (null == handle)
                return;
            mDisCurZQChanged -= handle;
        }

        public int GetCurDisItems()
        {
            return mCurrentDisItems;
        }

        public int GetCurZQProduce()
        {
            return mCurrentZQ;
        }


        /// <summary>
        /// Fills the free disintegrate places with unbound items whose role requirement list does
        /// not contain deniedRole.
        /// </summary>
        public void SelectItemByRoleDeny(ERole deniedRole)
        {
            if (tempSlots == null)
            {
                tempSlots = new int[TConst.DISINTEGRATE_MAX_PLACE];
            }

            for (int i = 0; i < TConst.DISINTEGRATE_MAX_PLACE; i++)
            {
                tempSlots[i] = -1;
            }

            int wantCount = 0;
            for (int i = 0; i < TConst.DISINTEGRATE_MAX_PLACE; i++)
            {
                if (Singleton<PolishInventoryManager>.GetInstance().GetWantDisintegrateItem(i) != null)
                {
                    wantCount++;
                }
            }

            // Free places are the maximum minus the places already occupied. For example, with 4
            // places and 1 occupied, at most 3 items are picked; if no place is free, the scan
            // below does not run.
            int placeLeftCap = TConst.DISINTEGRATE_MAX_PLACE - wantCount;

            // i counts picks and j scans the 100 disintegrate slots in order, so the
            // lowest-numbered matching slots are chosen and the scan stops as soon as the free
            // places are filled.
            for (int i = 0, j = 0; j < 100 && i < placeLeftCap; j++)
            {
                GameItem item = Singleton<PolishInventoryManager>.GetInstance().GetDisintegrateItem(j);
                if (null == item || null == item.baseItem)
                    continue;

                if (item.HasViewBinded(TInventory.Handling) ||
                    item.HasViewBinded(TInventory.Equipment))
                    continue;

                var rolReqList = item.baseItem.GetRolReqList();
                // An item with no role requirement list is accepted; one that lists the denied
                // role is skipped.
                if (null != rolReqList && rolReqList.Contains(deniedRole))
                {
                    continue;
                }

                tempSlots[i] = j;
                i++;
            }

            // Requests are issued only after the scan, one per filled entry; entries still at -1
            // are skipped.
            for (int i = 0; i < TConst.DISINTEGRATE_MAX_PLACE; i++)
            {
                if (tempSlots[i] == -1)
                    continue;

                UIInventoryIndex uies;
                uies.gridtype = TInventory.Disintegrate_Bag;
                uies.index = tempSlots[i];

                Singleton<PolishInventoryManager>.GetInstance().WantSwapPolishItems(uies, DefaultOperInvIndex);
            }
        }

        /// <summary>
        /// Makes the same selection as SelectItemByRoleDeny but keeps only items whose base
        /// ItemClass equals itemClass.
        /// </summary>
        public void SelectItemsByItemClass(TItemClass itemClass)
        {
            if (tempSlots == null)
            {
                tempSlots = new int[TConst.DISINTEGRATE_MAX_PLACE];
            }

            for (int i = 0; i < TConst.DISINTEGRATE_MAX_PLACE; i++)
            {
                tempSlots[i] = -1;
            }

            int wantCount = 0;
            for (int i = 0; i < TConst.DISINTEGRATE_MAX_PLACE; i++)
            {
                if (Singleton<PolishInventoryManager>.GetInstance().GetWantDisintegrateItem(i) != null)
                {
                    wantCount++;
                }
            }

            int placeLeftCap = TConst.DISINTEGRATE_MAX_PLACE - wantCount;

            for (int i = 0, j = 0; j < 100 && i < placeLeftCap; j++)
            {
                GameItem item = Singleton<PolishInventoryManager>.GetInstance().GetDisintegrateItem(j);
                if (null == item || null == item.baseItem)
                    continue;

                if (item.HasViewBinded(TInventory.Handling) ||
                    item.HasViewBinded(TInventory.Equipment))
                    continue;

                if (item.baseItem.ItemClass != itemClass)
                {
                    continue;
                }

                tempSlots[i] = j;
                i++;
            }

            for (int i = 0; i < TConst.DISINTEGRATE_MAX_PLACE; i++)
            {
                if (tempSlots[i] == -1)
                    continue;

                UIInventoryIndex uies;
                uies.gridtype = TInventory.Disintegrate_Bag;
                uies.index = tempSlots[i];

                Singleton<PolishInventoryManager>.GetInstance().WantSwapPolishItems(uies, DefaultOperInvIndex);
            }
        }

        /// <summary>
        /// Recounts the occupied places from scratch rather than adjusting the cache, and notifies
        /// only on a difference. For example, going from 2 to 3 placed items fires the handlers
        /// once, while a repeated notification that still finds 3 fires nothing.
        /// </summary>
        private void OnDisitemsIndexChanged()
        {
            int iter = 0;
            for (int i = 0; i < TConst.DISINTEGRATE_MAX_PLACE; ++i)
            {
                if (Singleton<PolishInventoryManager>.GetInstance().GetWantDisintegrateItem(i) != null)
                {
                    iter++;
                }
            }

            if (mCurrentDisItems != iter)
            {
                mCurrentDisItems = iter;

                if (null != mDisItemsCountChanged)
                {
                    mDisItemsCountChanged();
                }
            }
        }

        /// <summary>
        /// Adds GetDisintegrateItemZQProduce only for occupied places, so produce reported for an
        /// empty place is ignored; the handlers fire only when the total changes.
        /// </summary>
        public void OnCurDisZQChanged()
        {
            int iter = 0;
            for (int i = 0; i < TConst.DISINTEGRATE_MAX_PLACE; ++i)
            {
                if (Singleton<PolishInventoryManager>.GetInstance().GetWantDisintegrateItem(i) == null)
                {
                    continue;
                }

                int each = Singleton<PolishInventoryManager>.GetInstance().GetDisintegrateItemZQProduce(i);
                iter += each;
            }

            if (iter != mCurrentZQ)
            {
                mCurrentZQ = iter;

                if (null != mDisCurZQChanged)
                {
                    mDisCurZQChanged();
                }
            }
        }
    }
}
