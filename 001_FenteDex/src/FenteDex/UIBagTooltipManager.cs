/*
 * Builds the text for the item tooltip window and runs the sell and use actions it offers. A
 * ShowTooltip overload fills two parallel lists, tooltip strings and item classes, then opens the
 * "PTi_Tips" window, which reads them from this shared singleton. For bag items the hovered item
 * comes first, followed by the equipped item or items it would replace. The item-based overload
 * also stores the item, its inventory and its slot index, and Try2SellGoods and UseGoods later act
 * on those stored values, so a tooltip must be shown before either is called.
 */
using UnityEngine;
using System.Collections.Generic;

using SLOTTYPE;
using T3Sheets;
using Common;
using T3ClientInventory;

namespace FenteDex
{
    public class UIBagTooltipManager : Singleton<UIBagTooltipManager>
    {
        // Use the item call back
        public delegate void UseItemDelegate();
        /// <summary>
        /// Callback for the use button; only the sheet-based ShowTooltip sets it, and Clear drops
        /// it.
        /// </summary>
        public UseItemDelegate mUseItemHandler;
        // The hover string
        public List<string> mTextList = new List<string>();
        /// <summary>
        /// Parallel to mTextList: entry i holds the class of the item whose tooltip is
        /// mTextList[i].
        /// </summary>
        public List<TItemClass> mItemClassList = new List<TItemClass>();
        // The use button string
        public string mUseButtonText = string.Empty;
        // The Item sheet
        public ItemSheet mItemSheet;
        // Show tooltip position object
        public GameObject hoverGameObject;
        /// <summary>
        /// Inventory, item and slot of the last item-based tooltip; Try2SellGoods, SellGoods and
        /// UseGoods act on these.
        /// </summary>
        public Common.TInventory mItemInven;
        public GameItem mGameItem;
        public int mItemIndex;
        
        public UIBagTooltipManager()
        {
        }

        /// <summary>
        /// Shows a tooltip from item sheet data alone, as a single entry with its default text, and
        /// keeps the use callback and button text for the window. It leaves mGameItem, mItemInven
        /// and mItemIndex as they were. A null sheet returns before anything changes.
        /// </summary>
        public void ShowTooltip(ItemSheet item, UseItemDelegate fun, string strUseButton)
        {
            if (item == null) { return; }
            mUseItemHandler = fun;
            mUseButtonText = strUseButton;
            mItemSheet = item;
            mTextList.Clear();
            mItemClassList.Clear();
            mTextList.Add(item.GetDefaultToolTip());
            mItemClassList.Add(item.ItemClass);
            GameUIManager.instance.ShowWindow("PTi_Tips", true);
        }
        
        public void ShowTooltip(GameItem item , TInventory inven , int index , GameObject hoverObj = null)
        {
			// An item without baseItem is rejected here because every branch below reads
			// baseItem.ItemClass.
			if(item == null || item.baseItem == null)
			{
				Debug.LogWarning("@@@@@@@Show Tooltip Error!");
                return;
			}

            hoverGameObject = hoverObj;
            mGameItem = item;
            mItemInven = inven;
            mItemIndex = index;
            mTextList.Clear();
            mItemClassList.Clear();

            // Items in the bag and the work bags are compared with equipped gear; any other
            // inventory shows only the item itself.
            if (inven == TInventory.Bag || inven == TInventory.Vitalize_Bag || inven == TInventory.Enchant_Bag || inven == TInventory.Evaluate_Bag || inven == TInventory.Disintegrate_Bag || inven == TInventory.Combine_Bag || inven == TInventory.Legacy_Bag)
            {
                TSlotEquipment type = InventoriesManager.instance.GetEquipTypeByBagItem(item);
                // Wrist and finger items can go into either of two slots, so both slots are
                // compared.
                if (type == TSlotEquipment.Wristl || type == TSlotEquipment.Wristr)
                {
                    ShowMulitToolTip(TSlotEquipment.Wristl, TSlotEquipment.Wristr, mTextList, mItemClassList, item);
                }
                else if (type == TSlotEquipment.Fingel || type == TSlotEquipment.Fingerr)
                {
                    ShowMulitToolTip(TSlotEquipment.Fingel, TSlotEquipment.Fingerr, mTextList, mItemClassList, item);
                }
                else
                {
                    // Example: a bag helmet with a helmet equipped yields two entries, the bag
                    // helmet and then the equipped helmet; with nothing equipped there, it yields
                    // only one entry.
                    GameItem equipItem = InventoriesManager.instance.GetEquipItemByBagItem(item);
                    if (equipItem != null && equipItem.baseItem != null)
                    {
                        mTextList.Add(item.GetTooltip(Singleton<UIItemBase.ItemToolTipCSS>.GetInstance().GetBagTPCSS(), true));
                        mItemClassList.Add(item.baseItem.ItemClass);
                        mTextList.Add(equipItem.GetTooltip(Singleton<UIItemBase.ItemToolTipCSS>.GetInstance().GetBagTPCSS(), true));
                        mItemClassList.Add(equipItem.baseItem.ItemClass);
                    }
                    else
                    {
                        mTextList.Add(item.GetTooltip(Singleton<UIItemBase.ItemToolTipCSS>.GetInstance().GetBagTPCSS(), true));
                        mItemClassList.Add(item.baseItem.ItemClass);
                    }
                    GameUIManager.instance.ShowWindow("PTi_Tips", true);
                }
            }
            else
            {
                mTextList.Add(item.GetTooltip(Singleton<UIItemBase.ItemToolTipCSS>.GetInstance().GetBagTPCSS(), true));
                mItemClassList.Add(item.baseItem.ItemClass);
                GameUIManager.instance.ShowWindow("PTi_Tips", true);
            }
        }

        /// <summary>
        /// Resets only the sheet-tooltip state; the lists and the stored item, inventory and index
        /// stay until the next ShowTooltip.
        /// </summary>
        public void Clear()
        {
            hoverGameObject = null;
            mUseItemHandler = null;
            mUseButtonText = string.Empty;
            mItemSheet = null;
        }

        public void Try2SellGoods()
        {
            if(mGameItem == null || mGameItem.baseItem == null)
				return;
			
			// Items whose class is above the ValuableItem setting need confirmation: SellGoods
			// becomes the affirm callback and the confirm window opens. Items at or below it sell
			// at once.
			if (mGameItem.baseItem.ItemClass > (TItemClass)xyjClient.Setting.ValuableItem)
            {
                Singleton<AffrimManager>.GetInstance().OnAffirmed = SellGoods;
                Singleton<AffrimManager>.GetInstance().WarningWords = GalsaTix.StringManagerParser.instance().GetStaticStringVal("warning_sell");
                GameUIManager.instance.ShowWindow("PAF_Affirm", true);
            }
            else
            {
                SellGoods();
            }
        }

        private void SellGoods()
        {
            if (mGameItem != null && mGameItem.baseItem != null)
            {
                InventoriesManager.instance.OnSell(mItemInven, mItemIndex);
                // Records the total paid for the stack; for example, a sell price of 25 and a
                // quantity of 4 give 100.
                Singleton<UIDragBagManager>.GetInstance().sellMoney = mGameItem.GetSellPrice() * mGameItem.GetQuantity();
            }
        }

        public void UseGoods()
        {
            if (mGameItem == null || mGameItem.baseItem == null)
                return;

            // Items in the bag, in equipment or in no inventory are used according to their type;
            // gem, designer, KunLun and horn items open a window instead of being used directly.
            if (mItemInven == TInventory.Bag || mItemInven == TInventory.Equipment || mItemInven == TInventory.Null)
            {
                if (mGameItem.baseItem.m_ItemType == TItemType.Gem)
                {
                    List<string> stlParams = new List<string>();
                    stlParams.Add(6.ToString());
                    GameUIManager.instance.ShowWindow("PEP_EquipPolish", true, stlParams);
                }
                else if (mGameItem.baseItem.m_ItemType == TItemType.Designer)
                {
                    // For a designer item, the designer list view is told which designer to select
                    // before the polish window opens, so the selection is in place when it shows.
                    InvDesignerView view = Singleton<InventoryManagerEx>.GetInstance().GetInvView(TInventory.DesignerList) as InvDesignerView;
                    if (view != null)
                    {
                        view.WantSelectDesigner(mGameItem);
                    }
                    List<string> stlParams = new List<string>();
                    stlParams.Add(4.ToString());
                    GameUIManager.instance.ShowWindow("PEP_EquipPolish", true, stlParams);
                }
				else if(mGameItem.baseItem.m_ItemType == TItemType.KunLun)
				{
					List<string> stlArgs = new List<string>();
                    stlArgs.Add(1.ToString());
                    GameUIManager.instance.ShowWindow("PAT_Activity", true, stlArgs);
				}
                else if (mGameItem.baseItem.m_ItemType == TItemType.Horn)
                {
                    GameUIManager.instance.ShowWindow("PHE_HornEnter", true);
                }
                else
                {
                    OnRealUseGoods();
                }
            }
            else if (mItemInven == TInventory.Vitalize_Bag || mItemInven == TInventory.Enchant_Bag || mItemInven == TInventory.Evaluate_Bag || mItemInven == TInventory.Disintegrate_Bag
                || mItemInven == TInventory.Combine_Bag || mItemInven == TInventory.Legacy_Bag)
            {
                // In a work bag, using an item sends a swap request that moves it from its slot to
                // slot 102 of the same inventory.
                UIInventoryIndex srcIndex;
                srcIndex.gridtype = mItemInven;
                srcIndex.index = mItemIndex;
                UIInventoryIndex destIndex;
                destIndex.gridtype = mItemInven;
                destIndex.index = 102;
                Singleton<PolishInventoryManager>.GetInstance().WantSwapPolishItems(srcIndex, destIndex);
            }
        }

        private void OnRealUseGoods()
        {
            UserEntity user = Singleton<EntityManager>.GetInstance().GetUserEntity();
            if (user != null)
            {
                user.OnUseItem(this.mItemInven, this.mItemIndex);
            }
        }

        /// <summary>
        /// Adds the hovered item first, then the left slot item, then the right one. Example: with
        /// only a right ring equipped there are two entries, the bag ring and the right ring; with
        /// neither slot filled, only the bag ring is shown.
        /// </summary>
        private void ShowMulitToolTip(TSlotEquipment l, TSlotEquipment r,
         List<string> textList, List<TItemClass> itemClassList, GameItem item)
        {
            textList.Add(item.GetTooltip(Singleton<UIItemBase.ItemToolTipCSS>.GetInstance().GetBagTPCSS(), true));
            itemClassList.Add(item.baseItem.ItemClass);

            GameItem itemL = InventoriesManager.instance.GetItem(TInventory.Equipment, (int)l);
            GameItem itemR = InventoriesManager.instance.GetItem(TInventory.Equipment, (int)r);
            if (itemL != null && itemR != null)
            {
                textList.Add(itemL.GetTooltip(Singleton<UIItemBase.ItemToolTipCSS>.GetInstance().GetBagTPCSS(), true));
                itemClassList.Add(itemL.baseItem.ItemClass);
                textList.Add(itemR.GetTooltip(Singleton<UIItemBase.ItemToolTipCSS>.GetInstance().GetBagTPCSS(), true));
                itemClassList.Add(itemR.baseItem.ItemClass);
            }
            else if (itemL != null || itemR != null)
            {
                if (itemL != null)
                {
                    textList.Add(itemL.GetTooltip(Singleton<UIItemBase.ItemToolTipCSS>.GetInstance().GetBagTPCSS(), true));
                    itemClassList.Add(itemL.baseItem.ItemClass);
                }
                else if (itemR != null)
                {
                    textList.Add(itemR.GetTooltip(Singleton<UIItemBase.ItemToolTipCSS>.GetInstance().GetBagTPCSS(), true));
                    itemClassList.Add(itemR.baseItem.ItemClass);
                }
            }
            GameUIManager.instance.ShowWindow("PTi_Tips", true);
        }
    }
}
