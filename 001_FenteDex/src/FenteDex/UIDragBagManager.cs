/*
 * Holds the drag-bag state that several panels share: the filtered list of checked bag slots, the
 * money total and currency type of a sale, and a list of items queued for polish disintegration.
 * Assigning checkItemList refills one fixed list instance with only the visible, saleable entries,
 * and the sell panel keeps a reference to that same instance. sellMoney is written by the sell
 * panel after a sale and read by the success-prompt manager, together with moneyType. For polish,
 * SetDisintegrateItemList must run first to fill the queue. DisintegrateCheckItem then acts on
 * that queue once for each time disintegrateFromDragBag is set.
 */
using System.Collections.Generic;
using Common;

namespace FenteDex
{
    public class UIDragBagManager : Singleton<UIDragBagManager>
    {
        private List<DragBagUIItem> mCheckItemList = new List<DragBagUIItem>();
        public List<DragBagUIItem> checkItemList
        {
            get
            {
                return mCheckItemList;
            }

            // The setter never replaces the list; it clears and refills the same instance, so any
            // reference taken earlier from the getter sees the new contents.
            set
            {
                mCheckItemList.Clear();
                DragBagUIItem item = null;
                for (int i = 0, count = value.Count; i < count; i++)
                {
                    item = value[i];
                    // An entry is dropped if it is null, if its slot object is missing or
                    // inactive, if it has no game item or base data, or if the base item is not
                    // Saleable.
                    if (item == null || item.parent == null || !item.parent.activeSelf || 
                        item.GetGameItem() == null || item.GetGameItem().baseItem == null || !item.GetGameItem().baseItem.Saleable)
                    {
                        continue;
                    }
                    mCheckItemList.Add(item);
                }
            }
        }

        public int sellMoney;
        public TItemType moneyType; 

        #region For Polish

        /// <summary>
        /// DisintegrateCheckItem resets this flag before doing any swaps, so each time it is set
        /// true it triggers at most one batch.
        /// </summary>
        public bool disintegrateFromDragBag = false;
        
        private List<GameItem> mDisintegrateItemList = new List<GameItem>();
        /// <summary>
        /// A null argument leaves the queue empty, because the clear runs before the null check.
        /// </summary>
        public void SetDisintegrateItemList(List<DragBagUIItem> bagUIItemList)
        {
            mDisintegrateItemList.Clear();

            if (bagUIItemList == null)
            {
                return;
            }

            // Items are kept only if they appear in the polish manager's list of items that can be
            // disintegrated, matched with List.Contains.
            var canDisintegrateItemList = PolishInventoryManager.GetInstance().GetCanDisintegrateGameItemList();
            DragBagUIItem item = null;
            for (int i = 0, count = bagUIItemList.Count; i < count; i++)
            {
                item = bagUIItemList[i];
                if (item == null || item.parent == null || !item.parent.activeSelf || 
                    item.GetGameItem() == null || item.GetGameItem().baseItem == null || !canDisintegrateItemList.Contains(item.GetGameItem()))
                {
                    continue;
                }
                mDisintegrateItemList.Add(item.GetGameItem());
            }
        }

        public void DisintegrateCheckItem()
        {
            if (disintegrateFromDragBag)
            {
                disintegrateFromDragBag = false;
                // Only the first four queued items are processed, even if more were collected.
                for (int i = 0; i < 4 && i < mDisintegrateItemList.Count; i++)
                {
                    if (mDisintegrateItemList[i] == null)
                    {
                        continue;
                    }
                    var index = PolishInventoryManager.GetInstance().GetDisintegratePolishItemsIndex(mDisintegrateItemList[i]);
                    // When the polish manager returns 100 for an item, that item gets no swap
                    // request.
                    if (index == 100)
                    {
                        continue;
                    }
                    // Each request moves the item from its found slot to slot 102, both inside
                    // Disintegrate_Bag. Both fields of each index are assigned before use.
                    UIInventoryIndex fromIndex;
                    fromIndex.gridtype = TInventory.Disintegrate_Bag;
                    fromIndex.index = index;
                    UIInventoryIndex toIndex;
                    toIndex.gridtype = TInventory.Disintegrate_Bag;
                    toIndex.index = 102;
                    PolishInventoryManager.GetInstance().WantSwapPolishItems(fromIndex, toIndex);
                }
            }
        }
        #endregion
    }
}
