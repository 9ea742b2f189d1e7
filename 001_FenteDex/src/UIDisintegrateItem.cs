/*
 * One place of the disintegrate work bag (0 to 3): shows the item put there, its name, battle
 * score, level, the ZhenQi it gives and the cost, and follows the server's changes to that place.
 * Clicking it (OnSpring) takes the item out again.
 */
using UnityEngine;
using FenteDex;
using Common;

public class UIDisintegrateItem : UIIconBase
{
    public ExUIRichLabel mLabelName;
    public ExUIRichLabel mLabelScore;
    public ExUIRichLabel mLabelZQProduce;
    public ExUIRichLabel mLabelCost;
    public UILabel mLabelLevel;

    /// <summary>
    /// The bag place, starting at 0; it is -1 until InitItem runs, and OnSpring ignores the slot
    /// while it is negative.
    /// </summary>
    private int mPlace = -1;
    private GameItem mItem;

    public GameItem Item
    {
        get { return mItem; }
    }

    public void InitItem(int place)
    {
        mPlace = place;
        PolishInventoryManager manager = Singleton<PolishInventoryManager>.GetInstance();
        // Flush is registered for changes to the item at this place, to its ZhenQi, and to the
        // shared cost; each change redraws the whole slot.
        manager.RegisterDisintegrateItem(Flush, mPlace);
        manager.RegisterDisintegrateItemZQProduce(Flush, mPlace);
        manager.RegisterDisintegrateCost(Flush);
        Flush();
    }

    public void Flush()
    {
        mItem = Singleton<PolishInventoryManager>.GetInstance().GetWantDisintegrateItem(mPlace);
        // An empty place, or an item with no sheet, clears the icon and all labels; mItem is set
        // to null so OnSpring does nothing.
        if (mItem == null || mItem.baseItem == null)
        {
            mItem = null;
            ClearResource();
            SetLabel(mLabelName, string.Empty);
            SetLabel(mLabelScore, string.Empty);
            SetLabel(mLabelZQProduce, string.Empty);
            SetLabel(mLabelCost, string.Empty);
            if (mLabelLevel != null)
            {
                mLabelLevel.text = string.Empty;
            }
            return;
        }

        T3Sheets.ItemSheet sheet = mItem.baseItem;
        FlushItemIcon(sheet.m_Atlas, sheet.m_Icon, false);
        FlushQualityIcon(DefaultQualityAtlasName, GetQualityIconName(sheet.ItemClass), false);
        SetLabel(mLabelName, sheet.m_Name);
        SetLabel(mLabelScore, mItem.GetWeight().ToString());
        // The ZhenQi comes from the manager for this place, while the cost is one shared value
        // read without a place.
        SetLabel(mLabelZQProduce, Singleton<PolishInventoryManager>.GetInstance().GetDisintegrateItemZQProduce(mPlace).ToString());
        SetLabel(mLabelCost, Singleton<PolishInventoryManager>.GetInstance().GetDisintegrateCost().ToString());
        if (mLabelLevel != null)
        {
            // Shows the item's minimum usable level, for example "LV.30".
            mLabelLevel.text = string.Format("LV.{0}", sheet.userMinLevel);
        }
    }

    private void SetLabel(ExUIRichLabel label, string text)
    {
        if (label != null)
        {
            label.text = text;
        }
    }

    public override void OnSpring()
    {
        if (mItem == null || mPlace < 0)
        {
            return;
        }

        // The source is WorkItemIndex plus the place (place 2 gives WorkItemIndex + 2), the target
        // is OperateIndex in the same bag, and the manager is asked to swap the two.
        UIInventoryIndex from;
        from.gridtype = TInventory.Disintegrate_Bag;
        from.index = PolishInventoryManager.WorkItemIndex + mPlace;
        UIInventoryIndex to;
        to.gridtype = TInventory.Disintegrate_Bag;
        to.index = PolishInventoryManager.OperateIndex;
        Singleton<PolishInventoryManager>.GetInstance().WantSwapPolishItems(from, to);
    }

    protected override void OnIconDestroy()
    {
        // References are dropped before the base class cleans up the icon.
        mItem = null;
        mLabelName = null;
        mLabelScore = null;
        mLabelZQProduce = null;
        mLabelCost = null;
        mLabelLevel = null;
        base.OnIconDestroy();
    }
}
