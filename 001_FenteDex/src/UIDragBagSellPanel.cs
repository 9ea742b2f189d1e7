/*
 * Sell panel that lists the bag items chosen for sale, with a checkbox on each and a running count
 * and money total. Awake builds a fixed pool of 90 slot objects from the "it0" template and wires
 * up the buttons and checkbox callbacks. OnShow reads UIDragBagManager's checked list and fills
 * one slot for each entry still found in the bag. The checkbox and "put all white equipment"
 * handlers then change mSellItemNum, mSellMoney and mSellGameItemList together, which keeps all
 * three in step. Selling asks for confirmation when any item's class is above the valuable
 * threshold, sells each listed item at its current bag index, stores the total for the success
 * prompt and closes the panel.
 */
using System.Collections.Generic;
using Common;
using FenteDex;
using ZenraLix;
using UnityEngine;

public class UIDragBagSellPanel : GameUIPanelBase
{
    private GameObject mWindow;
    private ExUIDraggablePanel dragPanel;
    private ExUIGrid grid;
    private UILabel mSellItemNumLabel;
    private ExUIRichLabel mSellMoneyLabel;

    private int mSellItemNum;
    private int mSellMoney;

    private ExUIButton mUIPutAllWhiteEquipButton;
    /// <summary>
    /// Assigned from the manager's getter, so this is the manager's own list instance; clearing it
    /// here also empties UIDragBagManager.checkItemList.
    /// </summary>
    private List<DragBagUIItem> mCheckItemList;
    /// <summary>
    /// Filled from InventoriesManager on each "put all white equipment" click; entries already in
    /// the checked list are removed from it.
    /// </summary>
    private List<GameItem> mWhiteClassEquipItemList;

    /// <summary>
    /// Size of the slot pool. Checked entries past the 90th are never shown or counted.
    /// </summary>
    private const int mItemCount = 90;
    private List<DragBagUIItem> mItemList = new List<DragBagUIItem>();
    /// <summary>
    /// The items OnRealSell will actually sell; each add or remove here comes with a matching
    /// change to the count and the money total.
    /// </summary>
    private List<GameItem> mSellGameItemList = new List<GameItem>();

    /// <summary>
    /// Set at the end of OnShow so that the scroll reset runs in the next Update rather than inside
    /// OnShow.
    /// </summary>
    private bool mIsOnShow;

    private void Awake()
    {
        GameUIManager.SetUILayer(gameObject, UILayerLevel.Level_2);
        mWindow = ObjectCommon.GetChild(gameObject, "Anchor/Window");
        
        var closeButton = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "pack/b_quxiao");
        if (closeButton != null)
        {
            closeButton.OnButtonClick = OnClickCloseButton;
        }

        var sellButton = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "pack/b_sell");
        if (sellButton != null)
        {
            sellButton.OnButtonClick = OnSell;
        }

        mUIPutAllWhiteEquipButton = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "pack/b_fangru");
        if (mUIPutAllWhiteEquipButton != null)
        {
            mUIPutAllWhiteEquipButton.OnButtonClick = OnPutAllWhiteClassEquip;
        }

        mSellItemNumLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "pack/l1");
        if (mSellItemNumLabel != null)
        {
            mSellItemNumLabel.text = "0";
        }

        mSellMoneyLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow, "pack/rl1");
        if (mSellMoneyLabel != null)
        {
            mSellMoneyLabel.text = "0";
        }

        dragPanel = ObjectCommon.GetChildComponent<ExUIDraggablePanel>(mWindow, "pack/sv");
        grid = ObjectCommon.GetChildComponent<ExUIGrid>(mWindow, "pack/sv/ExUIGrid");
        // The template is hidden. Instantiated copies keep its inactive state, so every pooled
        // slot starts hidden until OnShow or a later click activates it.
        GameObject itemObj = ObjectCommon.GetChild(mWindow, "pack/sv/ExUIGrid/it0");
        GameObject parentObj = null;
        GameObject newItemObj = null;
        if (itemObj != null)
        {
            parentObj = itemObj.transform.parent.gameObject;
            itemObj.SetActive(false);
        }

        // The pool is only built when the template and its parent are found.
        if (itemObj != null && parentObj != null)
        {
            for (int i = 0; i < mItemCount; i++)
            {
                newItemObj = NGUITools.AddChild(parentObj, itemObj);
                var item = new DragBagUIItem();
                item.InitSellItem(newItemObj, dragPanel);
                // Toggling any pooled checkbox routes to OnCheckBoxClick, which updates the
                // totals.
                item.OnCheckBoxClickEvent = OnCheckBoxClick;
                mItemList.Add(item);
            }
        }
    }

    private void Update()
    {
        if (mIsOnShow)
        {
            mIsOnShow = false;
            if (dragPanel != null)
            {
                dragPanel.ResetPosition();
            }
        }
    }

    /// <summary>
    /// Every showing re-enables the white-equipment button and rebuilds the count, the money total
    /// and the sell list from zero.
    /// </summary>
    public override void OnShow()
    {
        if (mUIPutAllWhiteEquipButton != null)
        {
            mUIPutAllWhiteEquipButton.disable = false;
        }

        mSellItemNum = 0;
        mSellMoney = 0;
        mSellGameItemList.Clear();
        mCheckItemList = UIDragBagManager.GetInstance().checkItemList;
        var checkItemCount = mCheckItemList.Count;
        DragBagUIItem item = null;
        // With nothing checked, every slot is hidden and both labels are reset to "0".
        if (mCheckItemList == null || checkItemCount <= 0)
        {
            for (int i = 0; i < mItemCount; i++)
            {
                item = mItemList[i];
                if (item != null && item.parent != null)
                {
                    item.parent.SetActive(false);
                }
            }

            if (mSellItemNumLabel != null)
            {
                mSellItemNumLabel.text = "0";
            }

            if (mSellMoneyLabel != null)
            {
                mSellMoneyLabel.text = "0";
            }

            return;
        }

        GameItem gameItem = null;
        var dragCount = mItemList.Count;
        // Bounded by both the 90-slot limit and the real pool size, in case the pool was built
        // smaller.
        for (int i = 0; i < mItemCount; i++)
        {
            if (i >= dragCount)
            {
                break;
            }
            item = mItemList[i];
            if (item != null && item.parent != null && item.GetUICheckBox() != null)
            {
                if (i < checkItemCount)
                {
                    if (mCheckItemList[i] != null)
                    {
                        gameItem = mCheckItemList[i].GetGameItem();
                        // A result equal to INVENTORY_BAG_INDEX__COUNT is treated as "not in the
                        // bag", and that slot is hidden.
                        var itemIndex = InventoriesManager.instance.GetBagIndex(gameItem);
                        if (gameItem != null && gameItem.baseItem != null && itemIndex != DBNodeCount.INVENTORY_BAG_INDEX__COUNT)
                        {
                            item.parent.SetActive(true);
                            item.GetUICheckBox().isChecked = true;
                            // The slot is bound to the item's current bag position, found by
                            // lookup rather than taken from the checked entry.
                            item.ChangeSellItemIndex(TInventory.Bag, itemIndex);

                            mSellItemNum++;
                            // The item's value is its sell price times its quantity: price 25 with
                            // quantity 4 adds 100.
                            mSellMoney += (gameItem.GetSellPrice() * gameItem.GetQuantity());
                            mSellGameItemList.Add(gameItem);
                        }
                        else
                        {
                            item.parent.SetActive(false);
                        }

                    }
                    else
                    {
                        item.parent.SetActive(false);
                    }

                }
                else
                {
                    item.parent.SetActive(false);
                }
            }
        }

        // Lays the grid out again after slots have been shown or hidden.
        if (grid != null)
        {
            grid.Reposition();
        }

        mIsOnShow = true;

        if (mSellItemNumLabel != null)
        {
            mSellItemNumLabel.text = mSellItemNum.ToString();
        }

        if (mSellMoneyLabel != null)
        {
            mSellMoneyLabel.text = mSellMoney.ToString();
        }
    }

    /// <summary>
    /// Because mCheckItemList is the manager's instance, clearing it also empties the shared
    /// checked list. Every reference is dropped afterwards, so the panel cannot be shown again
    /// without rerunning Awake.
    /// </summary>
    public override void OnRemove()
    {
        if (mItemList != null)
        {
            mItemList.Clear();
        }
        mItemList = null;
        mWindow = null;
        dragPanel = null;
        grid = null;
        mSellItemNumLabel = null;
        mSellMoneyLabel = null;
        mSellItemNum = 0;
        mSellMoney = 0;
        mUIPutAllWhiteEquipButton = null;
        if (mCheckItemList != null)
        {
            mCheckItemList.Clear();
        }
        mCheckItemList = null;
        if (mSellGameItemList != null)
        {
            mSellGameItemList.Clear();
        }
        mSellGameItemList = null;
        if (mWhiteClassEquipItemList != null)
        {
            mWhiteClassEquipItemList.Clear();
        }
        mWhiteClassEquipItemList = null;
        mIsOnShow = false;
    }

    /// <summary>
    /// Closing empties the shared checked list. The count, the money total and mSellGameItemList
    /// stay until the next OnShow resets them.
    /// </summary>
    public override void OnClose()
    {
        if (mCheckItemList != null)
        {
            mCheckItemList.Clear();
        }

        if (mWhiteClassEquipItemList != null)
        {
            mWhiteClassEquipItemList.Clear();
        }
    }

    private void OnClickCloseButton()
    {
        // Hides the "PSl_Sell" window; OnRealSell uses the same call after a sale.
        GameUIManager.instance.ShowWindow("PSl_Sell", false, null);
    }

    /// <summary>
    /// Sends a tidy request for the bag inventory, then shows the equipment suggestion.
    /// </summary>
    private void OnTidyButtonClick(GameObject go)
    {
        T3MsgHandle.MsgItem.SendTidyItem(TInventory.Bag);
        EquipSuggestionManager.GetInstance().ShowEquipSuggestion();
    }

    /// <summary>
    /// Finds the first listed item whose class, as an int, is above xyjClient.Setting.ValuableItem.
    /// If one exists, OnRealSell is set as the confirm callback, the warning dialog opens, and
    /// nothing is sold until the player confirms. If none exists, the sale runs at once.
    /// </summary>
    private void OnSell()
    {
        GameItem mGameItem = null;
        for (int i = 0, count = mSellGameItemList.Count; i < count; i++)
        {
            mGameItem = mSellGameItemList[i];
            if (mGameItem == null || mGameItem.baseItem == null)
            {
                continue;
            }
            if ((int) mGameItem.baseItem.ItemClass > xyjClient.Setting.ValuableItem)
            {
                AffrimManager.GetInstance().OnAffirmed = OnRealSell;
                AffrimManager.GetInstance().WarningWords = GalsaTix.StringManagerParser.instance().GetStaticStringVal("warning_sell");
                GameUIManager.instance.ShowWindow("PAF_Affirm", true);
                return;
            }
        }
        OnRealSell();
    }

    /// <summary>
    /// Looks up each item's bag index again at sale time, so items no longer in the bag are skipped
    /// and the others are sold at their current position.
    /// </summary>
    private void OnRealSell()
    {
        GameItem mGameItem = null;
        for (int i = 0, count = mSellGameItemList.Count; i < count; i++)
        {
            mGameItem = mSellGameItemList[i];
            if (mGameItem == null || mGameItem.baseItem == null)
            {
                continue;
            }
            var itemIndex = InventoriesManager.instance.GetBagIndex(mGameItem);

            if (itemIndex != DBNodeCount.INVENTORY_BAG_INDEX__COUNT)
            {
                InventoriesManager.instance.OnSell(TInventory.Bag, itemIndex);
            }
        }
        // Stores the total shown in the panel so that UIDragBagSellSuccessPanelManager can format
        // the success text.
        UIDragBagManager.GetInstance().sellMoney = mSellMoney;
        if (mUIPutAllWhiteEquipButton != null)
        {
            mUIPutAllWhiteEquipButton.disable = false;
        }
        // Closing the panel triggers OnClose, which clears the shared checked list.
        GameUIManager.instance.ShowWindow("PSl_Sell", false, null);
    }

    /// <summary>
    /// Adds every White-class equipment item that is in the bag but not in the checked list to free
    /// pooled slots, checked and counted. The button is then disabled, so the batch cannot be added
    /// twice before the next OnShow or sale re-enables it.
    /// </summary>
    private void OnPutAllWhiteClassEquip()
    {
        DragBagUIItem item = null;
        GameItem gameItem = null;
        mWhiteClassEquipItemList = InventoriesManager.instance.GetClassEquipItem(TItemClass.White);
        if (mWhiteClassEquipItemList == null || mWhiteClassEquipItemList.Count <= 0)
        {
            return;
        }

        // This compares against the list taken at OnShow, not the current checkbox state. An item
        // the player has since unchecked is still excluded here and is not added back.
        for (int i = 0, count = mCheckItemList.Count; i < count; i++)
        {
            item = mCheckItemList[i];
            if (item != null && item.GetGameItem() != null && mWhiteClassEquipItemList.Contains(item.GetGameItem()))
            {
                mWhiteClassEquipItemList.Remove(item.GetGameItem());
            }
        }

        for (int i = 0, count = mWhiteClassEquipItemList.Count; i < count; i++)
        {
            gameItem = mWhiteClassEquipItemList[i];
            if (gameItem == null || gameItem.baseItem == null)
            {
                continue;
            }
            var itemIndex = InventoriesManager.instance.GetBagIndex(gameItem);

            if (itemIndex == DBNodeCount.INVENTORY_BAG_INDEX__COUNT)
            {
                continue;
            }

            // Takes the first inactive slot. If all slots are active, the item is skipped without
            // being counted.
            for (int j = 0, num = mItemList.Count; j < num; j++)
            {
                item = mItemList[j];
                if (item != null && item.parent != null && !item.parent.activeSelf && item.GetUICheckBox() != null)
                {
                    item.parent.SetActive(true);
                    item.GetUICheckBox().isChecked = true;
                    item.ChangeSellItemIndex(TInventory.Bag, itemIndex);
                    mSellItemNum++;
                    mSellMoney += (gameItem.GetSellPrice() * gameItem.GetQuantity());
                    mSellGameItemList.Add(gameItem);
                    break;
                }
            }
        }

        if (grid != null)
        {
            grid.Reposition();
        }

        // Unlike OnShow, the scroll position is reset right away here.
        if (dragPanel != null)
        {
            dragPanel.ResetPosition();
        }

        if (mSellItemNumLabel != null)
        {
            mSellItemNumLabel.text = mSellItemNum.ToString();
        }

        if (mSellMoneyLabel != null)
        {
            mSellMoneyLabel.text = mSellMoney.ToString();
        }

        if (mUIPutAllWhiteEquipButton != null)
        {
            mUIPutAllWhiteEquipButton.disable = true;
        }
    }

    /// <summary>
    /// Hides the slot and removes the item from the count and the sell list. The amount taken off
    /// the total is the base item's m_SellingPrice times the quantity.
    /// </summary>
    private void OnCancelSellClick(DragBagUIItem uiItem)
    {
        if (uiItem == null || uiItem.GetGameItem() == null || uiItem.GetGameItem().baseItem == null)
        {
            return;
        }

        ObjectCommon.SetObjActive(uiItem.parent, false);
        if (grid != null)
        {
            grid.Reposition();
        }

        if (dragPanel != null)
        {
            dragPanel.ResetPosition();
        }

        mSellItemNum--;
        mSellMoney -= (uiItem.GetGameItem().baseItem.m_SellingPrice * uiItem.GetGameItem().GetQuantity());
        if (mSellItemNumLabel != null)
        {
            mSellItemNumLabel.text = mSellItemNum.ToString();
        }

        if (mSellMoneyLabel != null)
        {
            mSellMoneyLabel.text = mSellMoney.ToString();
        }

        mSellGameItemList.Remove(uiItem.GetGameItem());
        
        
    }

    /// <summary>
    /// Reads the checkbox's current state: checked adds the item, unchecked removes it. For
    /// example, unchecking an item with sell price 10 and quantity 3 lowers the count by 1 and the
    /// total by 30.
    /// </summary>
    private void OnCheckBoxClick(DragBagUIItem uiItem)
    {
        if (uiItem == null || uiItem.GetGameItem() == null || uiItem.GetGameItem().baseItem == null)
        {
            return;
        }
        var checkBox = uiItem.GetUICheckBox();
        if (checkBox == null)
        {
            return;
        }

        if (checkBox.isChecked)
        {
            mSellItemNum++;
            mSellMoney += (uiItem.GetGameItem().GetSellPrice() * uiItem.GetGameItem().GetQuantity());
            // This guard keeps the item from being added to the sell list twice.
            if (!mSellGameItemList.Contains(uiItem.GetGameItem()))
            {
                mSellGameItemList.Add(uiItem.GetGameItem());
            }
        }
        else
        {
            mSellItemNum--;
            mSellMoney -= (uiItem.GetGameItem().GetSellPrice() * uiItem.GetGameItem().GetQuantity());
            mSellGameItemList.Remove(uiItem.GetGameItem());
        }

        if (mSellItemNumLabel != null)
        {
            mSellItemNumLabel.text = mSellItemNum.ToString();
        }

        if (mSellMoneyLabel != null)
        {
            mSellMoneyLabel.text = mSellMoney.ToString();
        }
    }
}
