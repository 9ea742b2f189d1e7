/*
 * Inventory icon for the polish grid that adds an equipped marker, a lock overlay and a disabled
 * tint on top of UIItemBase. It routes the base bind-view event to OnEquipedChanged. When an item
 * is dropped within the same grid, it swaps the two items through PolishInventoryManager. On click
 * it opens either the selection window or the bag tooltip, depending on mClickShowToolTip.
 */
using System.Collections.Generic;
using FenteDex;
using UnityEngine;

public class UIPolishItem : UIItemBase
{
    private UIResourceManager.SpriteSet mLockSpriteSet;

    public  string                      mSelectItemTypeName = "Empty";
    public  bool                        mClickShowToolTip   = false;

	//显示是否装备
	public  UISlicedSprite				mSpriteEquiped;
	public  UISlicedSprite              mSpriteLocked;
    //是否显示为不可操作
    public bool mDisable;

    private UIInventoryIndex mDefaultIndex;

    /// <summary>
    /// Subscribes to bind-view changes and runs the handler once, so the marker is correct before
    /// the first event arrives.
    /// </summary>
    void Start()
    {
        RegisterEquipedChangedHandle(OnEquipedChanged);
        OnEquipedChanged();
    }

    protected override void OnIconDestroy()
    {
        mLockSpriteSet = null;
        mSelectItemTypeName = "Empty";
        mClickShowToolTip = false;
        mDisable = false;
        mSpriteLocked = null;
		mSpriteEquiped = null;

        UnRegisterEquipedChangedHandle(OnEquipedChanged);

        base.OnIconDestroy();
    }

    protected override void OnMouseClick(List<object> parameters)
    {
        base.OnMouseClick(parameters);
    }

    protected override void OnItemPress(bool isPressed)
    {
        base.OnItemPress(isPressed);
    }

    /// <summary>
    /// Drops from another grid type are ignored; within the grid, any two slots may be swapped.
    /// </summary>
    protected override void OnReplace(UIInventoryIndex index)
    {
        if (index.gridtype == mIndex.gridtype)//抛光背包开放全盘
        {
            PolishInventoryManager.GetInstance().WantSwapPolishItems(index, mIndex);
        }
    }

    public override void OnSpring()
    {
        if (mClickShowToolTip == false)
        {
			// The selection window receives a one-element list holding the current type name.
			List<string> list = new List<string>() {mSelectItemTypeName};
            GameUIManager.instance.ShowWindow("PSl_Select", true, list);
        }
        else
        {
            if (mItem != null && mItem.baseItem != null)
            {
                UIBagTooltipManager.GetInstance().ShowTooltip(mItem, mIndex.gridtype, mIndex.index, null);
            }
        }
    }

	/// <summary>
	/// The marker shows only when the item is bound to the Handling or Equipment view; an empty
	/// slot hides it.
	/// </summary>
	void OnEquipedChanged()
	{
		if( null == mSpriteEquiped )
		{
			return;
		}
		if( null != mItem )
		{
			if( mItem.HasViewBinded(Common.TInventory.Handling) || mItem.HasViewBinded(Common.TInventory.Equipment) )
			{
				mSpriteEquiped.gameObject.SetActive(true);
			}
			else
			{
				mSpriteEquiped.gameObject.SetActive(false);
			}
		}
		else
		{
			mSpriteEquiped.gameObject.SetActive(false);
		}
	}

    /// <summary>
    /// Runs FlushLockState again once the lock atlas has loaded.
    /// </summary>
    private void OnLoadLockResourceComplete(AssetCollectDepEx assetCollectDep)
    {
        FlushLockState();
    }

    /// <summary>
    /// Caches the first sprite set registered under "polish_lock". If none is registered, it
    /// returns false and leaves mLockSpriteSet null, so the next flush tries again.
    /// </summary>
    private bool GetLockSpriteConf()
    {
        List<UIResourceManager.SpriteSet> spriteSetList;
        UIResourceManager.instance.mSpriteMap.TryGetValue("polish_lock", out spriteSetList);
        if (spriteSetList == null || spriteSetList.Count <= 0)
        {
            return false;
        }

        mLockSpriteSet = spriteSetList[0];
        if (mLockSpriteSet == null)
        {
            return false;
        }

        return true;
    }

	protected override void FlushLockState()
	{
		if( null == mSpriteLocked )
		{
			return;
		}
		if( null == mItem )
		{
			mSpriteLocked.spriteName = string.Empty;
		}

		// A null item counts as immune, so an empty slot also ends up with no atlas and no sprite.
		if( true == IsImmuneAllItemLocks() )
		{
			mSpriteLocked.atlas = null;
			mSpriteLocked.spriteName = string.Empty;
		}
		else
		{
			if( null == mLockSpriteSet && false == GetLockSpriteConf() )
			{
				return;
			}
			// GetResource receives OnLoadLockResourceComplete so the overlay is redrawn when the
			// atlas finishes loading.
			mSpriteLocked.atlas = UIResourceManager.instance.GetResource<UIAtlas>(mLockSpriteSet.atlas, OnLoadLockResourceComplete);
			mSpriteLocked.spriteName = mLockSpriteSet.sprite;
		}
	}
    protected override void UpdateIcon()
    {
        if (background != null)
        {
            if (mDisable)
            {
                // The disabled tint takes priority over the item's own colour; with no item and no
                // disable, the background is white.
                background.color = Color.red;
            }
            else
            {
                background.color = mItem != null ? mItem.color : Color.white;
            }
            
        }

        if (labelCount != null)
        {
            // The count shows only for stacks above one; a single item or an empty slot shows
            // nothing.
            if (mItem != null && mItem.GetQuantity() > 1)
            {
                labelCount.text = mItem.GetQuantity().ToString();
            }
            else
            {
                labelCount.text = string.Empty;
            }
        }

		if( null != mSpriteEquiped && null == mItem )
		{// 界面上刷新时，未能收到底层的消息，这里需要强制刷新
			mSpriteEquiped.gameObject.SetActive(false);
		}
		
        OnEquipedChanged();
        // base.UpdateIcon calls FlushLockState, which dispatches to this class's override, so the
        // lock overlay is redrawn on every refresh.
        base.UpdateIcon();
    }
}
