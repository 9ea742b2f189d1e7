/*
 * Drives one inventory slot icon for game items: it paints the background, stack count,
 * enhancement and level labels, the new-item marker, the equipped marker and a battle-score arrow
 * that compares the item against what is already equipped. UpdateIcon is the central refresh and
 * calls the smaller Flush helpers before handing off to the base class. Clicks, presses and
 * springs all end in OnHandOn, which marks the item as handled and re-evaluates the new-item
 * marker. A static field shared by every instance tracks the single bag slot whose selection frame
 * is shown. The equipped marker is kept current through a handler registered in Awake and removed
 * when the icon is destroyed.
 */
using System;
using System.Collections.Generic;

using Common;
using FenteDex;
using UnityEngine;
using T3Sheets;

public class GameUIItem : UIItemBase
{
    /// <summary>
    /// Rich-text templates for the score label; {0} takes the integer score and the S tags select a
    /// text style.
    /// </summary>
    public const String mStyScoreEqual = "{0} -";
    public const String mStyScoreAscend = "<S=TextAscend>{0} ↑</S>";
    public const String mStyScoreDecade = "<S=TextDecrease>{0} ↓</S>";
   
    //抓取物品操作的回调
    public AudioClip grabSound;
    //放下物品操作回调
    public AudioClip placeSound;
    //出错操作回调
    public AudioClip errorSound;

    //当前物品是否处于NPC商店销售模式
    public bool mIsShopping = false;

    //显示新获得物品的图标
    public UISprite mIsNewSprite;

    //装备物品的状态
    public UISlicedSprite mSpriteEquiped;

    // 战斗力评分
    public ExUIRichLabel mLabelBattleScore;

    //不可穿
    public bool mDisable = false;

    /// <summary>
    /// Selection frame for bag slots; its atlas is set when this slot becomes the shared selection
    /// and cleared when another slot takes over.
    /// </summary>
    public UISlicedSprite mSelectedSprite;

    public void setShopping(bool shopping)
    {
        mIsShopping = shopping;
    }
    
    /// <summary>
    /// Shared by all instances, so at most one slot shows the selection frame at a time; null until
    /// the first bag slot is selected.
    /// </summary>
    private static GameUIItem S_SelectItem = null;
  
	/// <summary>
	/// Registers the equipped-state handler and runs it once so the marker is correct before any
	/// change event arrives; OnIconDestroy removes the same handler.
	/// </summary>
	private void Awake()
    {
		RegisterEquipedChangedHandle(OnEquipedChanged);
        OnEquipedChanged();
    }

    /// <summary>
    /// Drops the sound and sprite references and unregisters the handler added in Awake before the
    /// base class tears the icon down.
    /// </summary>
    protected override void OnIconDestroy() {
		grabSound = null;
		placeSound = null;
		errorSound = null;
		mIsShopping = false;
		mIsNewSprite = null;

		UnRegisterEquipedChangedHandle(OnEquipedChanged);

		base.OnIconDestroy ();
    }

    //点击后操作
    public void OnHandOn()
    {
        // Marks the item as handled, then refreshes the new-item marker from the item's isNewItem
        // flag.
        if (mItem != null)
        {
            mItem.HandOn();
        }

        FlushNewItemSprite();
    }

    /// <summary>
    /// Outside shop mode the base class handles the click; in shop mode base handling is skipped
    /// and only the trigger is read from parameters[1]. Either way OnHandOn follows.
    /// </summary>
    protected override void OnMouseClick(List<object> parameters)
    {
        if(!mIsShopping)
        {
            base.OnMouseClick(parameters);
        }
        else
        {
            SendEventBase.Trigger eventTrigger = (SendEventBase.Trigger)((int)parameters[1]);
            if ((eventTrigger == SendEventBase.Trigger.OnLeftClick))
            {
            }
        }
     
        OnHandOn();
    }

	/// <summary>
	/// A press also counts as handling the item, after the base press logic has run.
	/// </summary>
	protected override void OnItemPress(bool isPressed){
		base.OnItemPress (isPressed);
		OnHandOn();
	}

    /// <summary>
    /// Forwards a drag-drop swap to the inventory manager with the source slot first and this slot
    /// second.
    /// </summary>
    protected override void OnReplace(UIInventoryIndex index)
    {
		InventoriesManager.instance.OnReplace(index.gridtype, index.index, mIndex.gridtype, mIndex.index);
    }

    /// <summary>
    /// On platform 0 a spring sells the item if the NPC shop panel is open, otherwise uses it, and
    /// then tells the suggestion manager that this bag slot's item is gone. On any other platform
    /// it selects the slot (bag grid only) and opens the bag tooltip instead of acting.
    /// </summary>
    public override void OnSpring()
    {
        if (xyjClient.Setting.Platform == 0)
        {
            if(GameUIManager.instance.IsPanelVisible("PNS_NPCShop")) 
            {
				InventoriesManager.instance.OnSell(mIndex.gridtype, mIndex.index);
            }
            else 
            { 
                UseItem();
            }

            Singleton<EquipSuggestionManager>.GetInstance().SendBagItemDisappear(mIndex.gridtype, mIndex.index);
        }
        else {
	        if( mIndex.gridtype == Common.TInventory.Bag){
		        FlushSelectedIcon();
	        } 
	
	        if (mItem!=null && mItem.baseItem != null)
	        {
		        Singleton<UIBagTooltipManager>.GetInstance().ShowTooltip(mItem, mIndex.gridtype, mIndex.index, null);
            }
        }
       
        OnHandOn();
    }

	public void UseItem()
	{
		if (mItem == null || mItem.baseItem == null)
		{
            return;
		}
		
		// Designer items are not used directly: they are preselected in the designer list view and
		// the polish window is opened with one string parameter. Every other type goes through the
		// player entity, which needs the slot's grid and index.
		if (mItem.baseItem.m_ItemType == TItemType.Designer)
		{
			T3ClientInventory.InvDesignerView viewer =
				InventoryManagerEx.GetInstance().GetInvView(TInventory.DesignerList) as T3ClientInventory.InvDesignerView;
			if (viewer != null)
			{
				viewer.WantSelectDesigner(this.mItem);
			}

            // 自动选择强化
            List<string> parameters = new List<string>();
            parameters.Add("4");
            GameUIManager.instance.ShowWindow("PEP_EquipPolish", true, parameters);
		}
		else
		{
            UserEntity player = EntityManager.GetInstance().GetUserEntity();
			if (player != null)
			{
				player.OnUseItem(mIndex.gridtype, mIndex.index);
			}
		}
		
		OnHandOn();
	}

	public override void OnDiscardItem() {}

	/// <summary>
	/// Shows an upward arrow with the score only when this weapon or equipment outweighs the
	/// matching equipped item; lower, equal or non-equipment items clear the label. Example: weight
	/// 120 against an equipped 100 gives the Ascend text with 120, while against 150 or 120 the
	/// label is empty.
	/// </summary>
	public void FlushLabelBattleScore()
	{
		if (mLabelBattleScore == null)
		{
			return;
		}
		if (mItem == null || mItem.baseItem == null)
		{
			mLabelBattleScore.text = string.Empty;
			return;
		}

		if (Common.ItemTypeSupport.IsWeapon(mItem.baseItem.m_ItemType) ||
		    Common.ItemTypeSupport.IsEquipment(mItem.baseItem.m_ItemType))
		{
			int score = (int)mItem.GetWeight();
            int oldScore = 0;
            List<ERole> reqRoles = mItem.baseItem.GetRolReqList();
            var player = EntityManager.GetInstance().GetEntity(0) as UserEntity;
            // Forcing score to 0 means that, with nothing equipped (oldScore 0), the two scores
            // are equal and the label clears.
            if (player != null && reqRoles != null && !reqRoles.Contains(player.mPlayerRole))
            {
                // 角色不符
                score = 0;
            }
			// 比较自己已经装备的物品
			// 先获取GameItem
			GameItem oldEquip = InventoriesManager.instance.GetEquipItemByBagItem(this.mItem);
			// With no equipped counterpart oldScore stays 0, so any positive weight shows the
			// arrow.
			if (oldEquip != null)
			{
				oldScore = (int)oldEquip.GetWeight();
			}
			if (oldScore > score)
			{
				mLabelBattleScore.text = string.Empty;
			}
			else if (oldScore == score)
			{
				mLabelBattleScore.text = string.Empty;
			}
			else
			{
				mLabelBattleScore.text = string.Format(mStyScoreAscend, score);
			}
		}
		else
		{
			mLabelBattleScore.text = string.Empty;
		}
	}
	
	//更新图标资源
	protected override void UpdateIcon()
	{
        // A disabled slot shows a red background whatever it holds; otherwise the background takes
        // the item colour, or white when the slot is empty.
        if (background != null)
        {
            if (mDisable)
            {
                background.color = Color.red;
            }
            else
            {
                background.color = mItem != null ? mItem.color : Color.white;
            }
        }
		
		if (mItem != null )
        {
            if (labelCount != null)
			{
                // The stack count appears only above 1: a stack of 5 shows 5, while a single item
                // hides the label.
                if( mItem.GetQuantity() > 1)
                {
					labelCount.gameObject.SetActive(true);
                    labelCount.text = mItem.GetQuantity().ToString();
                }
				else
				{
					labelCount.gameObject.SetActive(false);
                    labelCount.text = string.Empty;
				}
			}
			
			bool isEquipment = false;
			if (mItem.baseItem != null)
			{
				isEquipment = ItemTypeSupport.IsEquipment(mItem.baseItem.m_ItemType) || ItemTypeSupport.IsWeapon(mItem.baseItem.m_ItemType);
			}
			// Only weapons and equipment show the +N enhancement label (when quality is above 0)
			// and the LV. minimum-level label; other items and empty slots clear both.
			if (isEquipment)
			{
				if (labelQhLevel != null)
				{
					if (mItem.GetQuality() > 0)
					{
						labelQhLevel.gameObject.SetActive(true);
						labelQhLevel.text = string.Format( "+{0}", mItem.GetQuality().ToString());
					}
					else
					{
						labelQhLevel.gameObject.SetActive(false);
						labelQhLevel.text = string.Empty;
					}
				}
				
				if (labelItemLevel != null)
				{
					labelItemLevel.text = string.Format("LV.{0}", mItem.baseItem.userMinLevel);
				}
			}
			else
			{
				if (labelQhLevel != null)
				{
					labelQhLevel.text = string.Empty;
					labelQhLevel.gameObject.SetActive(false);
				}
				
				if (labelItemLevel != null)
				{
					labelItemLevel.text = string.Empty;
				}
			}
		}
		else
		{
			if (labelCount != null){ labelCount.gameObject.SetActive(false); labelCount.text = string.Empty;}
			if (labelQhLevel != null){ labelQhLevel.gameObject.SetActive(false); labelQhLevel.text = string.Empty;}
			if (labelItemLevel != null){ labelItemLevel.text = string.Empty;}
		}
		
		// The overlay refreshes run before the base class updates the icon itself.
		FlushNewItemSprite();

		// 处理右下角的分数比较
		FlushLabelBattleScore();
		// 处理装备穿戴的状态
		OnEquipedChanged();
		
		base.UpdateIcon();
	}

    /// <summary>
    /// Moves the shared selection to this slot: the previous slot's frame loses its atlas and
    /// mSelected flag, then this slot requests the icon_ui atlas. If the atlas comes back at once,
    /// the sprite name is set here; otherwise LoadSelectedAtlasComplete sets it when loading
    /// finishes. Selecting the slot that is already selected does nothing.
    /// </summary>
    private void FlushSelectedIcon()
    {
        if (S_SelectItem != this)
        {
            // 先清除以前选中的icon
            if (S_SelectItem != null && S_SelectItem.mSelectedSprite != null)
            {
                S_SelectItem.mSelectedSprite.atlas = null;
            }
            
            // 加载当前选中
            if (mSelectedSprite != null)
            {
                mSelectedSprite.atlas = UIResourceManager.instance.GetResource<UIAtlas>(
					"icon_ui", LoadSelectedAtlasComplete);
                if (mSelectedSprite.atlas != null)
                {
                    mSelectedSprite.spriteName = "baoguo_xuanzhong";
                }
            }
            
            if (S_SelectItem != null)
            {
                S_SelectItem.mSelected = false;
            }
            S_SelectItem = this;
            this.mSelected = true;
        }
    }

    /// <summary>
    /// Load callback: fetches the atlas again, passing itself as the callback, and sets the sprite
    /// name without checking the result.
    /// </summary>
    private void LoadSelectedAtlasComplete(AssetCollectDepEx assetDep)
    {
        if (mSelectedSprite != null)
        {
			mSelectedSprite.atlas = UIResourceManager.instance.GetResource<UIAtlas>(
				"icon_ui", LoadSelectedAtlasComplete);
            mSelectedSprite.spriteName = "baoguo_xuanzhong";
        }
    }
    
    /// <summary>
    /// The marker is visible only for a present item whose isNewItem flag is set.
    /// </summary>
    private void FlushNewItemSprite()
    {
        if (mIsNewSprite == null)
        {
            return;
        }

        if (mItem == null)
        {
			mIsNewSprite.gameObject.SetActive(false);
        }
        else if (mItem.isNewItem)
        {
			mIsNewSprite.gameObject.SetActive(true);
        }
        else
        {
          	mIsNewSprite.gameObject.SetActive(false);
        }
    }

	/// <summary>
	/// The equipped marker shows when the item is bound to the Handling or Equipment view; an item
	/// bound to neither, or no item, hides it.
	/// </summary>
	private void OnEquipedChanged() {
		if (mSpriteEquiped == null) {
			return;
		}
		
		GameItem gameItem = GetGameItem();
		if (gameItem != null) {
			if (gameItem.HasViewBinded (TInventory.Handling) || gameItem.HasViewBinded (TInventory.Equipment)) {
				mSpriteEquiped.gameObject.SetActive(true);
			} else {
				mSpriteEquiped.gameObject.SetActive(false);
			}
		} else {
			mSpriteEquiped.gameObject.SetActive(false);
		}
	}
}
