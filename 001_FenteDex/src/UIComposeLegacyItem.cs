/*
 * Shows one slot of the compose panel that holds either a concrete GameItem, an ItemSheet template
 * or nothing, tracked by a state value. The two UpdateLegacyItem overloads and ClearLegacyItem set
 * the state and data. UpdateIcon then resolves the icon, greys it for sheets and updates the
 * equipped marker. Clicking an empty or item slot opens the selection window in combine mode,
 * while clicking a sheet slot shows that sheet's tooltip.
 */
using System.Collections.Generic;

using T3Sheets;
using UnityEngine;
using FenteDex;
using Common;

public class UIComposeLegacyItem : UIIconBase
{
	public UISlicedSprite mUIEquipedSprite;
	
	public enum TUILegacyItemState
	{
		Empty = 0,
		Item,
		Sheet,
		None,
	};
	
	private ItemSheet mSheet;
	private GameItem mItem;
    private TUILegacyItemState state;

    private void Awake()
    {
		state = TUILegacyItemState.Empty;
    }

    public void ClearLegacyItem()
    {
		state = TUILegacyItemState.Empty;
		mSheet = null;
		UpdateIcon();
    }

	/// <summary>
	/// Ignores null and a repeat of the current sheet, so repeated calls do not reload the icon;
	/// the item overload has no such repeat check.
	/// </summary>
	public void UpdateLegacyItem(ItemSheet sheet)
	{
		if (sheet == null || mSheet == sheet)
		{
			return;
		}
		
		state = TUILegacyItemState.Sheet;
		mItem = null;
		mSheet = sheet;
		UpdateIcon();
	}
	
	public void UpdateLegacyItem(GameItem item)
	{
		if (item == null || item.baseItem == null)
		{
			return;
		}
		
		state = TUILegacyItemState.Item;
		mSheet = null;
		mItem = item;
		UpdateIcon();
	}

    /// <summary>
    /// Falls back to Empty when the state's data is missing, which clears the resource instead of
    /// loading one. A sheet icon is drawn disabled, and disableIcon is only written when its value
    /// differs.
    /// </summary>
    protected override void UpdateIcon()
    {
        if (state == TUILegacyItemState.Item && mItem != null && mItem.baseItem != null)
        {
            atlasName = mItem.baseItem.m_Atlas;
            iconName = mItem.baseItem.m_Icon;
        }
        else if (state == TUILegacyItemState.Sheet && mSheet != null)
        {
            atlasName = mSheet.m_Atlas;
            iconName = mSheet.m_Icon;
        }
        else
        {
			state = TUILegacyItemState.Empty;
            atlasName = string.Empty;
            iconName = string.Empty;
        }

        if (state == TUILegacyItemState.Empty)
        {
            ClearResource();
        }
        else
        {
            FlushIcon();
        }

        if (state == TUILegacyItemState.Sheet)
		{
			if (!disableIcon)
			{
				disableIcon = true;
			}
		}
		else
		{
			if (disableIcon)
			{
				disableIcon = false;
			}
		}
		
		FlushEquipIcon();
    }
	
	private void FlushEquipIcon()
	{
		if (mUIEquipedSprite == null)
		{
			return;
		}

		// Sheet and empty states hide the marker; an item shows it only when it is bound to
		// Handling or Equipment.
		if (state == TUILegacyItemState.Item && mItem != null)
		{
			if (mItem.HasViewBinded(TInventory.Handling) || mItem.HasViewBinded(TInventory.Equipment))
			{
				mUIEquipedSprite.gameObject.SetActive(true);
			}
			else
			{
				mUIEquipedSprite.gameObject.SetActive(false);
			}
		}
		else
		{
			mUIEquipedSprite.gameObject.SetActive(false);
		}
	}
	
	protected override void OnMouseClick(List<object> parameters)
	{
		if (state == TUILegacyItemState.Empty || state == TUILegacyItemState.Item)
		{
			List<string> parameterList = new List<string>();
			parameterList.Add (UIItemSelect.TItemSelectType.Combine.ToString ());
			GameUIManager.instance.ShowWindow("PSl_Select", true, parameterList);
		}
		
		if (state == TUILegacyItemState.Sheet && mSheet != null)
		{
			GameUITooltip.ShowTextEx(mSheet.GetTooltip(Singleton<UIItemBase.ItemToolTipCSS>.GetInstance().GetBagTPCSS(), true), string.Empty,
				Common.TItemClass.White, null);
		}
	}

}
