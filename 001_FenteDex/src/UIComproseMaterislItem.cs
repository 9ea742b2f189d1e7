/*
 * Drives one icon in the equipment combine panel, and mType decides its role as a cost material,
 * designer, target, legacy slot or compose slot. Material and designer icons subscribe to the
 * polish inventory manager by index and redraw through OnMaterialChanged or OnDesignerChanged.
 * Both of these end in a FlushItem overload that loads sheet data and then calls UpdateIcon. A
 * static delegate shared by every instance is invoked whenever any designer icon refreshes. Clicks
 * act by type, from tooltips to parsing an event tag out of a material description and pushing a
 * client event, and then call any registered click handler.
 */
using System;
using System.Collections.Generic;

using T3Sheets;
using ZenraLix;
using FenteDex;
using UnityEngine;
using Common;
using GalsaTix;

public class UIComproseMaterislItem : UIIconBase
{
	//定义改变delegate
	public delegate void OnDesignerChangedDelegate();
	/// <summary>
	/// Static, so one handler list serves every instance; it fires on each designer refresh that
	/// found a designer and stays attached until UnRegisterDesignerChanged.
	/// </summary>
	private static OnDesignerChangedDelegate mDeisgnerChangeHandle;
	
	public UILabel mLabelCount;
	public UILabel mLabelName;
	public UISlicedSprite mUIEquipedSprite;
	
	public delegate void OnIconClicked(UIComproseMaterislItem item);
	/// <summary>
	/// Combined multicast handler invoked after every click; ResetItem drops all of it at once.
	/// </summary>
	private OnIconClicked mIconClickedHandle = null;

	/// <summary>
	/// Slot indexes into the manager's material list (0 to 5) and designer list (0 to 99).
	/// </summary>
	private int mMaterialIndex;
	private int mDesignerIndex;

	public enum TCombineItemType
	{
		CostMaterial = 0,
		ComposeLegacy = 1,
		Designer = 2,
		Target = 3,
		LegacyItemOld = 4,
		LegacyItemNew = 5,
		None = 6,
		/// <summary>
		/// Shares the value 6 with None.
		/// </summary>
		Nb_CombineItem = 6,
	};
	
	private int mTotalCount = 0;
	private int mCostCount = 0;
	private string mItemName;
	private Color mNameColor;
	/// <summary>
	/// Sheet id currently shown; 0 means no sheet, and this is the cache key that FlushItem(Int32,
	/// ...) compares against.
	/// </summary>
	private int mSheetId = 0;
	public TCombineItemType mType;

    protected override void OnIconDestroy()
    {
        mLabelCount = null;
        mLabelName = null;
		
		base.OnIconDestroy();
    }

    /// <summary>
    /// Sets the indexes one past the ranges the Init methods accept (6 and 100) and zeroes the
    /// cache and counts. It does not unregister, so ResetItem must run first while the indexes are
    /// still the registered ones.
    /// </summary>
    public override void ClearItem()
    {
		mMaterialIndex = 6;
		mDesignerIndex = 100;
		mSheetId = 0;
		mTotalCount = 0;
		mCostCount = 0;
		
		ClearResource();
    }
    
    /// <summary>
    /// Unregisters with the same index that was used to register, then clears every click handler.
    /// </summary>
    public void ResetItem()
    {
        if (mType == TCombineItemType.CostMaterial)
        {
			Singleton<PolishInventoryManager>.GetInstance().UnRegisterMaterialIndex(OnMaterialChanged, mMaterialIndex);
        }
        
        if (mType == TCombineItemType.Designer)
        {
            Singleton<PolishInventoryManager>.GetInstance().UnRegisterCombineDesignerListChange(OnDesignerChanged, (uint)mDesignerIndex);
        }
        
        mIconClickedHandle = null;
    }

	/// <summary>
	/// Rejects indexes outside 0 to 5 without changing state; on success it registers for changes
	/// and draws immediately.
	/// </summary>
	public void InitMaterialItem(Int32 index)
	{
		if (index < 0 || index >= 6)
		{
			return;
		}

		mType = TCombineItemType.CostMaterial;
		mMaterialIndex = index;
		Singleton<PolishInventoryManager>.GetInstance().RegisterMaterialIndex(OnMaterialChanged, index);
		OnMaterialChanged();
	}

    // 强制更新物品信息
    public void ForceFlushIcon()
    {
        // Only material and designer icons have a data source to re-read; other types are left
        // unchanged.
        if (mType == TCombineItemType.Designer)
        {
            OnDesignerChanged();
        }
        else if (mType == TCombineItemType.CostMaterial)
        {
            OnMaterialChanged();
        }
        else
        {
        }
    }
    
	/// <summary>
	/// Same pattern as InitMaterialItem, for designer indexes 0 to 99.
	/// </summary>
	public void InitDesignerItem(Int32 index)
	{
		if (index < 0 || index >= 100)
		{
			return;
		}

		mType = TCombineItemType.Designer;
		mDesignerIndex = index;
		Singleton<PolishInventoryManager>.GetInstance().RegisterCombineDesignerListChange(OnDesignerChanged, (uint)mDesignerIndex);
		OnDesignerChanged();
	}
	
	/// <summary>
	/// When the manager reports no designer at this index, nothing changes. Otherwise the icon is
	/// shown with the designer's sheet, or cleared and hidden when the bag slot holds no item; both
	/// paths notify the shared delegate.
	/// </summary>
	private void OnDesignerChanged()
	{
		Int32 inventoryIndex = DBNodeCount.INVENTORY_BAG__COUNT;
		bool hasDesigner = Singleton<PolishInventoryManager>.GetInstance().GetDesigner(mDesignerIndex, out inventoryIndex);
		if (!hasDesigner)
		{
			return;
		}
		
		GameItem gameItem = InventoriesManager.instance.GetItem(inventoryIndex);
		if (gameItem == null || gameItem.baseItem == null)
		{
			FlushItem(null, 0, 0);
			gameObject.SetActive(false);
			if (mDeisgnerChangeHandle != null) mDeisgnerChangeHandle();
		}
		else
		{
	        FlushItem(gameItem.baseItem, 0, 0);
			gameObject.SetActive(true);
			if (mDeisgnerChangeHandle != null) mDeisgnerChangeHandle();
		}
	}
	
	private void OnMaterialChanged()
	{
		Int32 itemSheetID = 0;
		Int32 currentCount = 0;
		Int32 costCount = 0;
		// If the manager has no data for this index, the icon keeps its previous content.
		bool gotData = Singleton<PolishInventoryManager>.GetInstance().GetCombineEquipMaterialData(
			mMaterialIndex, out itemSheetID, out currentCount, out costCount);
		if (!gotData)
		{
			return;
		}

		FlushItem(itemSheetID, currentCount, costCount);
	}

    /// <summary>
    /// Always reloads from the given sheet, even the same one again, and clears everything when the
    /// sheet is null.
    /// </summary>
    public void FlushItem(ItemSheet itemSheet, int total, int cost)
	{
		if (itemSheet != null)
		{
			mSheetId = (Int32)itemSheet.sheetID.ID;
			atlasName = itemSheet.m_Atlas;
			iconName = itemSheet.m_Icon;
			mItemName = itemSheet.m_Name;
			mNameColor = ItemCommonConf.GetClassColor(itemSheet.ItemClass);
			FlushQualityIcon("icon_ui", GetQualityIconName(itemSheet.ItemClass), false);
		}
		else
		{
			mSheetId = 0;
			atlasName = string.Empty;
			iconName = string.Empty;
			mItemName = string.Empty;
			mNameColor = Color.white;
			FlushQualityIcon("icon_ui", string.Empty, false);
		}
		
		mTotalCount = total;
		mCostCount = cost;
		UpdateIcon();
	}
	
	/// <summary>
	/// Reloads sheet data only when the id has changed, while the counts and the redraw apply on
	/// every call. Example: two calls with the same id and counts 2/5 then 4/5 fetch the sheet once
	/// but show both counts. An id with no sheet clears the display but is still cached.
	/// </summary>
	public void FlushItem(Int32 sheetId, int total, int cost)
	{
		if (this.mSheetId != sheetId)
		{
			this.mSheetId = sheetId;
			ItemSheet itemSheet = SheetManager.GetInstance().GetItemSheet((UInt32)sheetId);
			if (itemSheet != null)
			{
				atlasName = itemSheet.m_Atlas;
				iconName = itemSheet.m_Icon;
				mItemName = itemSheet.m_Name;
				mNameColor = ItemCommonConf.GetClassColor(itemSheet.ItemClass);
				FlushQualityIcon("icon_ui", GetQualityIconName(itemSheet.ItemClass), false);
			}
			else
			{
				atlasName = string.Empty;
				iconName = string.Empty;
				mItemName = string.Empty;
				mNameColor = Color.white;
				FlushQualityIcon("icon_ui", string.Empty, false);
			}
		}
		
		mTotalCount = total;
		mCostCount = cost;
		UpdateIcon();
	}
	
	/// <summary>
	/// Overwrites the name label with the name, the +N enhancement when it is above 0, and the
	/// localized Level string with the level, e.g. name +3 (Level: 40). UpdateIcon resets the label
	/// to the bare name, so call this after any flush.
	/// </summary>
	public void AppendItemInfo(Int32 VitalizeLevel, Int32 level)
	{
		if (mLabelName == null)
		{
			return;
		}

		if (string.IsNullOrEmpty(mItemName))
		{
			return;
		}
		
		if (VitalizeLevel > 0)
		{
            mLabelName.text = string.Format("{0} +{1} ({2}: {3})", mItemName,
                VitalizeLevel, 
                StringManagerParser.instance().GetStaticStringVal("Level"),
                level);
		}
		else
		{
            mLabelName.text = string.Format("{0} ({1}: {2})", mItemName,
                StringManagerParser.instance().GetStaticStringVal("Level"),
                level);
		}
	}

	public int MaterialIndex
	{
		get { return this.mMaterialIndex; }
	}

	public int DesignerIndex
	{
		get { return this.mDesignerIndex; }
	}
	
	/// <summary>
	/// Without both an atlas name and an icon name, the icon and labels are cleared. Otherwise the
	/// count label shows owned/needed and turns red when short: 3/5 is red, while 5/5 and 7/5 are
	/// white.
	/// </summary>
	protected override void UpdateIcon()
	{
		if (string.IsNullOrEmpty(atlasName) || string.IsNullOrEmpty(iconName))
		{
			ClearResource();
			if (mLabelCount != null)
			{
				mLabelCount.text = string.Empty;
			}
			if (mLabelName != null)
			{
				mLabelName.text = string.Empty;
			}
			return;
		}

		FlushIcon();
		if (mLabelCount != null)
		{
			mLabelCount.text = string.Format ("{0}/{1}", mTotalCount, mCostCount);
			if (mTotalCount < mCostCount)
			{
				mLabelCount.color = Color.red;
			}
			else
			{
				mLabelCount.color = Color.white;
			}
		}

		if (mLabelName != null)
		{
			mLabelName.color = mNameColor;
			mLabelName.text = mItemName;
		}
	}

    protected override void OnMouseClick(List<object> parameters)
    {
        // Target icons show the sheet tooltip for mSheetId; nothing happens if the sheet is not
        // found.
        if (mType == TCombineItemType.Target)
        {
            ItemSheet itemSheet = SheetManager.GetInstance().GetItemSheet((UInt32)(mSheetId));
            if (itemSheet == null)
            {
                return;
            }

            GameUITooltip.ShowTextEx(itemSheet.GetTooltip(Singleton<UIItemBase.ItemToolTipCSS>.GetInstance().GetBagTPCSS(), true), string.Empty,
                TItemClass.White, null);
        }
        else if (mType == TCombineItemType.CostMaterial)
        {
            // Cost materials look for an event tag in the description; a missing description, tag,
            // closing '>' or number falls back to the sheet tooltip.
            ItemSheet itemSheet = SheetManager.GetInstance().GetItemSheet((UInt32)(mSheetId));
            if (itemSheet == null)
            {
                return;
            }
            
            string itemDescription = itemSheet.itemDescription;
            if (String.IsNullOrEmpty(itemDescription))
            {
                GameUITooltip.ShowTextEx(itemSheet.GetTooltip(Singleton<UIItemBase.ItemToolTipCSS>.GetInstance().GetBagTPCSS(), true), string.Empty,
                    TItemClass.White, null);
                return;
            }
            
            // The tag starts at the first <E and ends at the next '>' after it; a span of fewer
            // than four characters between them is rejected.
            int start = itemDescription.IndexOf("<E");
            if (start < 0 || start >= itemDescription.Length)
            {
                GameUITooltip.ShowTextEx(itemSheet.GetTooltip(Singleton<UIItemBase.ItemToolTipCSS>.GetInstance().GetBagTPCSS(), true), string.Empty,
                    TItemClass.White, null);
                return;
            }
            
            int end = itemDescription.IndexOf(">", start);
            if (end < 0 || end >= itemDescription.Length || (end - start) < 4)
            {
                GameUITooltip.ShowTextEx(itemSheet.GetTooltip(Singleton<UIItemBase.ItemToolTipCSS>.GetInstance().GetBagTPCSS(), true), string.Empty,
                    TItemClass.White, null);
                return;
            }
            
            // Skips <E and the one character after it. Example: an eight-character tag made of <E,
            // one character and 12,5> gives start 0 and end 7, so Substring(3, 4) is 12,5, which
            // splits into event id 12 and one parameter 5.
            string parameterString = itemDescription.Substring(start + 3, end - start - 3);
            string[] parameterStringArray = parameterString.Split(new char[] { ',' });
            if (parameterStringArray == null || parameterStringArray.Length < 1)
            {
                GameUITooltip.ShowTextEx(itemSheet.GetTooltip(Singleton<UIItemBase.ItemToolTipCSS>.GetInstance().GetBagTPCSS(), true), string.Empty,
                    TItemClass.White, null);
                return;
            }
            
            // Holds GEIdCount until parsing succeeds; Convert.ToInt32 throws on a non-numeric or
            // overflowing first field, which is caught and falls back to the tooltip.
            GameEventID eventId = GameEventID.GEIdCount;
            try
            {
                eventId = (GameEventID)(Convert.ToInt32(parameterStringArray[0]));
            }
            catch (Exception)
            {
                GameUITooltip.ShowTextEx(itemSheet.GetTooltip(Singleton<UIItemBase.ItemToolTipCSS>.GetInstance().GetBagTPCSS(), true), String.Empty,
                    TItemClass.White, null);
                return;
            }
            
            // The remaining fields are passed as string parameters in order, and the event is
            // pushed only if the manager created one.
            ClientEvent newEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (newEvent != null)
            {
                newEvent.SetID(eventId);
                for (int i = 1; i < parameterStringArray.Length; i++)
                {
                    newEvent.AddParameter(parameterStringArray[i]);
                }	
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(newEvent);
            }
        }
        else if (mType == TCombineItemType.Designer)
        {

        }
        else if (mType == TCombineItemType.ComposeLegacy)
        {
            // Compose slots open the selection window in combine mode.
            List<String> parameterList = new List<string>();
            parameterList.Add(UIItemSelect.TItemSelectType.Combine.ToString());
            GameUIManager.instance.ShowWindow("PSl_Select", true, parameterList);
        }
        else if (mType == TCombineItemType.LegacyItemOld || mType == TCombineItemType.LegacyItemNew)
        {
            // An empty legacy slot opens the selection window in legacy mode; a filled one asks
            // the manager to remove the new or old legacy item, matching its type.
            if (mSheetId == 0)
            {
                List<String> parameterList = new List<string>();
                parameterList.Add(UIItemSelect.TItemSelectType.Legacy.ToString());
                GameUIManager.instance.ShowWindow("PSl_Select", true, parameterList);
            }
            else
            {
                if (mType == TCombineItemType.LegacyItemNew)
                {
                    Singleton<PolishInventoryManager>.GetInstance().WantRemoveLegacynewItem();
                }
                else
                {
                    Singleton<PolishInventoryManager>.GetInstance().WantRemoveLegacyOldItem();
                }
            }   
        }
        else
        { 
        
        }
   
        // Runs for every type after its own handling, including types with no action.
        if (mIconClickedHandle != null)
        {
            mIconClickedHandle(this);
        }
    }

    /// <summary>
    /// Handlers add up, so registering the same handler twice calls it twice; null is ignored.
    /// </summary>
    public void RegisterOnClicked(OnIconClicked handle)
    {
        if (handle != null)
        {
            mIconClickedHandle += handle;
        }
    }
	
	/// <summary>
	/// Static counterparts for the shared designer delegate; both ignore null.
	/// </summary>
	public static void UnRegisterDesignerChanged(OnDesignerChangedDelegate handle)
	{
		if(handle != null){
			mDeisgnerChangeHandle -= handle;
		}
	}
	public static void RegisterDesignerChanged(OnDesignerChangedDelegate handle)
	{
		if(handle != null)
			mDeisgnerChangeHandle += handle;
	}
};
