/*
 * Displays one gem socket of an equipment row. It shows either a gem icon with its level or, when
 * empty, a lock or unlock marker, and it shows a tooltip on click. The owning UIOtherGemEquip
 * writes the public fields and then calls FlushGemIcon or FlushLockIcon. OnDisable resets
 * everything, so a reactivated socket shows nothing until it is filled again.
 */
using Common;
using T3Sheets;
using UnityEngine;

internal class UIOtherCharacterGemSlot : UIIconBase
{
	public UIOtherCharacterGemSlot()
	{
	}

	private void Awake()
	{
		this.mUnLockSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(base.gameObject, "ss5");
		this.mLockSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(base.gameObject, "ss4");
		this.spirteIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(base.gameObject, "ss3");
		this.mLabel2 = ObjectCommon.GetChildComponent<UILabel>(base.gameObject, "lqh");
		if (this.mUnLockSprite != null)
		{
			// The unlock marker starts hidden; FlushGemIcon decides later which marker is shown.
			this.mUnLockSprite.gameObject.SetActive(false);
		}
		this.mButton = ObjectCommon.GetChildComponent<ExUIButton>(base.gameObject, "b1");
		if (this.mButton != null)
		{
			this.mButton.OnButtonClick = new TmUiEvent(this.OnGemSlotClick);
		}
	}

	private void OnDisable()
	{
		base.ClearItem();
		if (this.mLabel2 != null)
		{
			this.mLabel2.text = string.Empty;
		}
		if (this.mLockSprite != null)
		{
			this.mLockSprite.gameObject.SetActive(false);
		}
		if (this.mUnLockSprite != null)
		{
			this.mUnLockSprite.gameObject.SetActive(false);
		}
		if (this.mItemSheet != null)
		{
			this.mItemSheet = null;
		}
		// With mEnable false and mItemSheet null, FlushProperty counts nothing here until FlushGem
		// writes the fields again.
		this.mGemSlotType = TGemSlotType.GemSlotNum;
		this.mIndex = 12;
		this.mEnable = false;
		this.mSheetID = 0u;
	}

	public void FlushGemIcon()
	{
		// The first block sets the markers from mEnable alone, and the second block overrides it.
		// A Gem hides both markers and shows the icon with its level; otherwise the icon and level
		// are cleared and the same enabled or locked markers are applied again.
		if (this.mEnable)
		{
			if (this.mLockSprite != null)
			{
				this.mLockSprite.gameObject.SetActive(false);
			}
			if (this.mUnLockSprite != null)
			{
				this.mUnLockSprite.gameObject.SetActive(true);
			}
		}
		else
		{
			if (this.mLockSprite != null)
			{
				this.mLockSprite.gameObject.SetActive(true);
			}
			if (this.mUnLockSprite != null)
			{
				this.mUnLockSprite.gameObject.SetActive(false);
			}
		}
		if (this.mItemSheet != null && this.mItemSheet.m_ItemType == TItemType.Gem)
		{
			base.FlushItemIcon(this.mItemSheet.m_Atlas, this.mItemSheet.m_Icon, false);
			if (this.mLabel2 != null)
			{
				this.mLabel2.text = string.Format("Lv.{0}", this.mItemSheet.gemLevel);
			}
			if (this.mLockSprite != null)
			{
				this.mLockSprite.gameObject.SetActive(false);
			}
			if (this.mUnLockSprite != null)
			{
				this.mUnLockSprite.gameObject.SetActive(false);
			}
		}
		else
		{
			base.ClearItem();
			if (this.mLabel2 != null)
			{
				this.mLabel2.text = string.Empty;
			}
			if (this.mEnable)
			{
				if (this.mLockSprite != null)
				{
					this.mLockSprite.gameObject.SetActive(false);
				}
				if (this.mUnLockSprite != null)
				{
					this.mUnLockSprite.gameObject.SetActive(true);
				}
			}
			else
			{
				if (this.mLockSprite != null)
				{
					this.mLockSprite.gameObject.SetActive(true);
				}
				if (this.mUnLockSprite != null)
				{
					this.mUnLockSprite.gameObject.SetActive(false);
				}
			}
		}
	}

	public void FlushLockIcon()
	{
		// Only shows the lock marker; it does not hide the unlock marker or change the icon.
		if (this.mLockSprite != null)
		{
			this.mLockSprite.gameObject.SetActive(true);
		}
	}

	private void OnGemSlotClick()
	{
		// A tooltip appears only for an enabled socket that holds a Gem item.
		if (!this.mEnable)
		{
			return;
		}
		if (this.mItemSheet == null || this.mItemSheet.m_ItemType != TItemType.Gem)
		{
			return;
		}
		GameUITooltip.ShowTextEx(this.mItemSheet.GetDefaultToolTip(), string.Empty, TItemClass.White, null);
	}

	public UISlicedSprite mLockSprite;

	public UISlicedSprite mUnLockSprite;

	public TGemSlotType mGemSlotType;

	public byte mIndex;

	/// <summary>
	/// mEnable and mItemSheet together decide what FlushGemIcon shows and whether FlushProperty
	/// counts the gem.
	/// </summary>
	public bool mEnable;

	public uint mSheetID;

	public ItemSheet mItemSheet;

	protected ExUIButton mButton;

	protected UILabel mLabel2;
}
