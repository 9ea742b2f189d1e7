/*
 * Binds an inventory slot to a draggable icon and keeps the icon in step with that slot. When the
 * index is set, the icon subscribes to InventoriesManager for changes at that index and to the
 * current GameItem for property and bind-view changes. It refreshes the icon and passes each event
 * on to handlers added through the public Register methods. A bitmask of immune lock states
 * decides whether item locks count, and the red cover marks items whose level or role requirement
 * the player does not meet. The nested ItemToolTipCSS supplies fixed block orders used to build
 * the item's tooltip and comparison tooltips against equipped items.
 */
using System.Collections.Generic;
using FenteDex;
using T3Sheets;
using UnityEngine;

public class UIItemBase : UIDragableIcon
{
    /// <summary>
    /// Signature shared by the three relay events: index changed, item properties changed and item
    /// bind view changed.
    /// </summary>
    public  delegate void    VoidItemChangedHandle ();
    private VoidItemChangedHandle               mOnIndexChangedHdl;
    private VoidItemChangedHandle               mOnPropChangeddHdl;
    private VoidItemChangedHandle               mOnItemBindViewChangedHandle;

    public  UIWidget                            background;
    public  UILabel                             labelCount;
    public  UILabel                             labelQhLevel;
	public  UILabel								labelEqLevel;
	public  UILabel								labelItemLevel;

    protected GameItem                          mItem;
	protected bool								mSelect;

    /// <summary>
    /// 无视某些锁定提示的位列表
    /// </summary>
    protected uint                              mImmuneLockList;

	public GameObject							spriteRedCover;

    public GameItem GetGameItem()
    {
        return mItem;
    }

	public bool Select
	{
		get
		{
			return mSelect;
		}
	}
    /// <summary>
    /// Moves subscriptions from the old slot to the current one. The index handler is removed at
    /// mOldIndex and added again at mIndex, and the item handlers move from the previous GameItem
    /// to the one now in the slot. Without the removals, the old slot and the old item would keep
    /// calling into this icon.
    /// </summary>
    private void ReSetItemBase()
    {
        InventoriesManager.instance.UnRegisterIndexChangedHandle(OnItemIndexChanged, mOldIndex);
        if( mItem != null )
        {
            mItem.UnRegisterItemPropertyChanged(OnItemPropChanged);
            mItem.UnRegisterItemBindViewChange(OnItemBindViewChanged);
        }
        mItem = InventoriesManager.instance.GetItem(mIndex.gridtype, mIndex.index);
        InventoriesManager.instance.RegisterIndexChangedHandle(OnItemIndexChanged, mIndex);

        if( mItem != null )
        {
            mItem.RegisterItemPropertyChanged(OnItemPropChanged);
            mItem.RegisterItemBindViewChange(OnItemBindViewChanged);
        }
    }

    /// <summary>
    /// Runs when the watched slot's contents change. It rebinds the item events, refreshes the
    /// icon, then fires both the index relay and the property relay, because a different item also
    /// brings different properties.
    /// </summary>
    private void OnItemIndexChanged()
    {
        if (mItem != null)
        {
            mItem.UnRegisterItemPropertyChanged(OnItemPropChanged);
            mItem.UnRegisterItemBindViewChange(OnItemBindViewChanged);
        }
        mItem = InventoriesManager.instance.GetItem(mIndex.gridtype, mIndex.index);
        if (mItem != null)
        {
            mItem.RegisterItemPropertyChanged(OnItemPropChanged);
            mItem.RegisterItemBindViewChange(OnItemBindViewChanged);
        }
        UpdateIcon();

        if (mOnIndexChangedHdl != null)
        {
            mOnIndexChangedHdl();
        }

        if (mOnPropChangeddHdl != null)
        {
            mOnPropChangeddHdl();
        }
    }

    /// <summary>
    /// A property change on the same item only refreshes the icon and fires the property relay;
    /// subscriptions stay as they are.
    /// </summary>
    private void OnItemPropChanged()
    {
        UpdateIcon();

        if (mOnPropChangeddHdl != null)
        {
            mOnPropChangeddHdl();
        }
    }

    private void OnItemBindViewChanged()
    {
        if (mOnItemBindViewChangedHandle != null)
        {
            mOnItemBindViewChangedHandle();
        }
    }
    /// <summary>
    /// Rebinds before UpdateIcon so that the refresh reads the item at the new slot.
    /// </summary>
    protected override void OnSetIndex()
    {
        ReSetItemBase();
        UpdateIcon();
    }
	
	/// <summary>
	/// Null handlers are ignored. Registering the same handler twice adds it twice to the multicast
	/// delegate, and each unregister call removes one copy.
	/// </summary>
	public void RegisterIndexChangedHandle(VoidItemChangedHandle handle)
    {
		if (handle != null)
        {
            mOnIndexChangedHdl += handle;
        }
    }

    public void UnRegisterIndexChangedHandle(VoidItemChangedHandle handle)
    {
		if (handle != null)
        {
            mOnIndexChangedHdl -= handle;
        }
    }

    public void RegisterPropChangedHandle(VoidItemChangedHandle handle)
    {
        if (handle != null)
        {
            mOnPropChangeddHdl += handle;
        }
    }

    public void UnRegisterPropChangedHandle(VoidItemChangedHandle handle)
    {
        if (handle != null)
        {
            mOnPropChangeddHdl -= handle;
        }
    }

    /// <summary>
    /// These feed the bind-view relay, which OnItemBindViewChanged raises.
    /// </summary>
    public void RegisterEquipedChangedHandle(VoidItemChangedHandle handle)
    {
        if (handle != null)
        {
            mOnItemBindViewChangedHandle += handle;
        }
    }

    public void UnRegisterEquipedChangedHandle(VoidItemChangedHandle handle)
    {
        if (handle != null)
        {
            mOnItemBindViewChangedHandle -= handle;
        }
    }

    /// <summary>
    /// True when no item is bound, or when every lock bit the item carries is also in
    /// mImmuneLockList. With immune 0b0110 and item locks 0b0010, the AND is 0b0010, which equals
    /// the item locks, so the result is true. With item locks 0b0011, the AND is still 0b0010, so
    /// the result is false. An item with no locks (0) always passes.
    /// </summary>
    protected bool IsImmuneAllItemLocks()
    {
        if (mItem == null)
        {
            return true;
        }

        uint itemLockVal = mItem.GetLockSlotsValue();

        if ((mImmuneLockList & itemLockVal) == itemLockVal)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True if any bit of lockState is set in the immune mask, not only when all of its bits are.
    /// </summary>
    protected bool HasLock(Common.ItemLockState lockState)
    {
        uint lockTarget = (uint)lockState;
        if ((mImmuneLockList & lockTarget) == 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// ORs the lock bits into the mask, but is skipped when any of those bits is already present.
    /// </summary>
    public void AddImmuneLock(Common.ItemLockState lK)
    {
        if (HasLock(lK))
        {
            return;
        }
        mImmuneLockList |= (uint)lK;
    }

    /// <summary>
    /// Subtracts the value when any of its bits is present. For a single-bit state that is already
    /// set, this clears just that bit: 0b0110 minus 0b0010 leaves 0b0100.
    /// </summary>
    public void RemoveImmuneLock(Common.ItemLockState lK)
    {
        if (HasLock(lK))
        {
            mImmuneLockList -= (uint)lK;
            return;
        }
    }
	
	/// <summary>
	/// Starts with no item, so the first ReSetItemBase has nothing to unsubscribe from.
	/// </summary>
	void Awake()
	{
		mItem = null;
	}

    /// <summary>
    /// Drops the relays and widget references, then unregisters from InventoriesManager at mIndex
    /// and from the item, so neither calls back into a destroyed icon. It also resets the immune
    /// mask before the base cleanup runs.
    /// </summary>
    protected override void OnIconDestroy()
    {
        mOnIndexChangedHdl          = null;
        mOnPropChangeddHdl          = null;
        mOnItemBindViewChangedHandle= null;

        background                  = null;
        labelCount                  = null;
        labelQhLevel                = null;
        labelEqLevel				= null;

        InventoriesManager.instance.UnRegisterIndexChangedHandle(OnItemIndexChanged, mIndex);
        if( mItem != null )
        {
            mItem.UnRegisterItemPropertyChanged(OnItemPropChanged);
            mItem.UnRegisterItemBindViewChange(OnItemBindViewChanged);
        }
        mItem = null;

        mImmuneLockList = 0;

		spriteRedCover = null;

        base.OnIconDestroy();
    }

    #region Tooltip related
    /// <summary>
    /// Holds three fixed, ordered lists of tooltip blocks: Main for the tooltip body, Right for the
    /// top-right panel and Bag for sheet-based tooltips. The getters return the same list instances
    /// every time, so any change a caller makes to a list is seen by every later tooltip that uses
    /// it.
    /// </summary>
    public class ItemToolTipCSS : Singleton<ItemToolTipCSS>
    {
        private List<GameItem.ItemToolTipBlock> MainTPCSS = new List<GameItem.ItemToolTipBlock>(); //中心信息结构体


        private List<GameItem.ItemToolTipBlock> RightTPCSS = new List<GameItem.ItemToolTipBlock>(); //右侧信息结构体

        private List<GameItem.ItemToolTipBlock> BagTPCSS = new List<GameItem.ItemToolTipBlock>(); //背包中ToolTip结构体

        public ItemToolTipCSS()
        {
            //主要信息结构体
            MainTPCSS.Clear();
            MainTPCSS.Add(GameItem.ItemToolTipBlock.Name);
            MainTPCSS.Add(GameItem.ItemToolTipBlock.Bind);
            MainTPCSS.Add(GameItem.ItemToolTipBlock.Icon);
            MainTPCSS.Add(GameItem.ItemToolTipBlock.BattleScore);
            MainTPCSS.Add(GameItem.ItemToolTipBlock.StaticProp);
            MainTPCSS.Add(GameItem.ItemToolTipBlock.AdditionalProp);
            MainTPCSS.Add(GameItem.ItemToolTipBlock.Des);
            MainTPCSS.Add(GameItem.ItemToolTipBlock.BkgDes);
            
            //右侧信息结构体
            RightTPCSS.Clear();
            RightTPCSS.Add(GameItem.ItemToolTipBlock.Type);
            RightTPCSS.Add(GameItem.ItemToolTipBlock.MinLvReq);
            RightTPCSS.Add(GameItem.ItemToolTipBlock.RoleReq);
            
            //背包中信息结构体
            BagTPCSS.Clear();
            BagTPCSS.Add(GameItem.ItemToolTipBlock.Name);
            BagTPCSS.Add(GameItem.ItemToolTipBlock.Bind);
            BagTPCSS.Add(GameItem.ItemToolTipBlock.BattleScore);
            BagTPCSS.Add(GameItem.ItemToolTipBlock.Type);
            BagTPCSS.Add(GameItem.ItemToolTipBlock.MinLvReq);
            BagTPCSS.Add(GameItem.ItemToolTipBlock.RoleReq);
            BagTPCSS.Add(GameItem.ItemToolTipBlock.SellPrice);
            BagTPCSS.Add(GameItem.ItemToolTipBlock.Des);
            BagTPCSS.Add(GameItem.ItemToolTipBlock.StaticProp);
            BagTPCSS.Add(GameItem.ItemToolTipBlock.AdditionalProp);
        }

        public List<GameItem.ItemToolTipBlock> GetMainTPCSS()
        {
            return MainTPCSS;
        }

        public List<GameItem.ItemToolTipBlock> GetRightTPCSS()
        {
            return RightTPCSS;
        }

        public List<GameItem.ItemToolTipBlock> GetBagTPCSS()
        {
            return BagTPCSS;
        }
    }

	/// <summary>
	/// Shows the items equipped in two paired slots as comparison tooltips. If both slots hold an
	/// item, the double comparison is used; if exactly one does, the single comparison is used; if
	/// neither does, nothing is shown.
	/// </summary>
	private void ShowMulitToolTip(SLOTTYPE.TSlotEquipment l,SLOTTYPE.TSlotEquipment r)
	{
		GameItem itemL = InventoriesManager.instance.GetItem(Common.TInventory.Equipment, (int)l);
		GameItem itemR = InventoriesManager.instance.GetItem(Common.TInventory.Equipment, (int)r);
		if( null != itemL && null != itemR )
		{
			GameUITooltip.ShowDoubleCmpText(itemL.GetTooltip(ItemToolTipCSS.GetInstance().GetMainTPCSS(), false), itemR.GetTooltip(ItemToolTipCSS.GetInstance().GetMainTPCSS(), false),
											itemL.GetTooltip(ItemToolTipCSS.GetInstance().GetRightTPCSS(), false), itemR.GetTooltip(ItemToolTipCSS.GetInstance().GetRightTPCSS(), false),
											itemL.baseItem.ItemClass, itemR.baseItem.ItemClass);
		}
		else if( null == itemL && null == itemR )
		{
			return;
		}
		else
		{
			if( null != itemL )
			{
				GameUITooltip.ShowCmpText(itemL.GetTooltip(ItemToolTipCSS.GetInstance().GetMainTPCSS(), false),
										  itemL.GetTooltip(ItemToolTipCSS.GetInstance().GetRightTPCSS(), false), itemL.baseItem.ItemClass);
			}
			else if( null != itemR )
			{
				GameUITooltip.ShowCmpText(itemR.GetTooltip(ItemToolTipCSS.GetInstance().GetMainTPCSS(), false),
										  itemR.GetTooltip(ItemToolTipCSS.GetInstance().GetRightTPCSS(), false), itemR.baseItem.ItemClass);
			}
		}
	}
	
	public virtual void OnItemGameUITooltip(bool show)
	{
		ShowTooltip(show);
	}
	
    /// <summary>
    /// When show is true and the bound item has sheet data, shows its tooltip. For a bag item it
    /// also shows what is already equipped where the item would go. Wrist and finger items can fill
    /// either of two slots, so both slots of the pair are compared. Any other type is compared
    /// against the single item from GetEquipItemByBagItem, if there is one. In every other case the
    /// tooltip is hidden.
    /// </summary>
    public void ShowTooltip(bool show)
    {
		if( show && mItem != null && mItem.baseItem != null )
        {
			GameUITooltip.ShowTextEx(mItem.GetTooltip(ItemToolTipCSS.GetInstance().GetMainTPCSS(), false),
			                         mItem.GetTooltip(ItemToolTipCSS.GetInstance().GetRightTPCSS(), false), 
			                         mItem.baseItem.ItemClass, null);

			if( mIndex.gridtype == Common.TInventory.Bag )
			{
				SLOTTYPE.TSlotEquipment equipType = InventoriesManager.instance.GetEquipTypeByBagItem(mItem);
				if( SLOTTYPE.TSlotEquipment.Wristl == equipType || SLOTTYPE.TSlotEquipment.Wristr == equipType )
				{
					this.ShowMulitToolTip(SLOTTYPE.TSlotEquipment.Wristl, SLOTTYPE.TSlotEquipment.Wristr);
				}
				else if( SLOTTYPE.TSlotEquipment.Fingel == equipType || SLOTTYPE.TSlotEquipment.Fingerr == equipType )
				{
					this.ShowMulitToolTip(SLOTTYPE.TSlotEquipment.Fingel, SLOTTYPE.TSlotEquipment.Fingerr);
				}
				else
				{
					GameItem otherItem = InventoriesManager.instance.GetEquipItemByBagItem(mItem);
					if( null != otherItem )
					{
						GameUITooltip.ShowCmpText(otherItem.GetTooltip(ItemToolTipCSS.GetInstance().GetMainTPCSS(), false),
						                      otherItem.GetTooltip(ItemToolTipCSS.GetInstance().GetRightTPCSS(), false), otherItem.baseItem.ItemClass);
					}
				}
			}
        }
        else
        {
            GameUITooltip.HideUITooltip();
        }
    }
	
	/// <summary>
	/// Main-block text for the bound item, or an empty string when the slot is empty.
	/// </summary>
	public string GetTooltipText()
	{
		if( null == mItem )
		{
			return string.Empty;
		}
		return mItem.GetTooltip(ItemToolTipCSS.GetInstance().GetMainTPCSS(), false);
	}
	
	public string GetTooltipTopRightText()
	{
		if( null == mItem )
		{
			return string.Empty;
		}
		return mItem.GetTooltip(ItemToolTipCSS.GetInstance().GetRightTPCSS(), false);
	}
    #endregion

    public void ForceFlushItem()
    {
        UpdateIcon();
    }

	/// <summary>
	/// Empty hook that UpdateIcon calls on every refresh, both with and without an item; subclasses
	/// override it to draw the lock state.
	/// </summary>
	protected virtual void FlushLockState()
	{
	}

    /// <summary>
    /// With no item or no sheet data, the icon is cleared and the red cover hidden. Otherwise the
    /// atlas and icon names come from the ItemSheet, and then the lock state and the quality frame
    /// are redrawn.
    /// </summary>
    protected override void UpdateIcon()
    {
		T3Sheets.ItemSheet itemSheet = null;
		if (mItem == null || mItem.baseItem == null)
		{
			ClearResource();
			FlushLockState();
			ObjectCommon.SetObjActive(spriteRedCover, false);
			return;
		}
        itemSheet = mItem.baseItem;
		atlasName = itemSheet.m_Atlas;
		iconName = itemSheet.m_Icon;
		FlushIcon();
		
		FlushLockState();
		
		FlushQualityIcon("icon_ui", GetQualityIconName(itemSheet.ItemClass), false);

		// Entity 0 is cast to UserEntity; if it is absent or of another type, the cover stays
		// hidden.
		UserEntity userEntity = EntityManager.GetInstance().GetEntity(0) as UserEntity;
		List<Common.ERole> requireRolList = itemSheet.GetRolReqList();
		if( null != userEntity )
		{
			// The cover shows when the player is below userMinLevel, or when a role list exists
			// and lacks the player's role. A null list means no role limit, while an empty list
			// matches nobody and so shows the cover. For example, a level 12 player and a
			// userMinLevel of 20 show the cover.
			if( userEntity.GetLevelValue() < itemSheet.userMinLevel 
				|| (null != requireRolList && false == requireRolList.Contains(userEntity.mPlayerRole)) )
			{
				ObjectCommon.SetObjActive(spriteRedCover, true);
			}
			else
			{
				ObjectCommon.SetObjActive(spriteRedCover, false);
			}
		}
		else
		{
			ObjectCommon.SetObjActive(spriteRedCover, false);
		}
    }
}
