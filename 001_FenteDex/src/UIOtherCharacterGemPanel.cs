/*
 * Shows another character's gem equipment as twelve equipment rows, each cloned from a hidden
 * template row, beside ten labels holding per-gem-type totals. Awake caches the widgets and sets
 * every total to 0. OnShow starts a coroutine that clones one row per frame and then calls
 * FlushProperty, which sums the gems those rows hold. Each row is a UIOtherGemEquip that loads its
 * own equipment and gems when it becomes active, so the totals are read only after every row
 * exists. OnClose destroys the rows by the names the coroutine gave them.
 */
using System;
using System.Collections;
using Common;
using UnityEngine;

internal class UIOtherCharacterGemPanel : GameUIPanelBase
{
	private void Awake()
	{
		GameUIManager.SetUILayer(base.gameObject, UILayerLevel.Level_10);
		this.mWindow = ObjectCommon.GetChild(base.gameObject, "Anchor/Window", true);
		GameObject child = ObjectCommon.GetChild(this.mWindow, "lv0/b1", true);
		if (child != null)
		{
			UIEventListener uieventListener = UIEventListener.Get(child);
			uieventListener.onClick = new UIEventListener.VoidDelegate(this.OnCloseButtonClick);
		}
		// The template row is hidden so only its clones appear; InitGemSlots does nothing when it
		// is missing.
		this.mItTemplet = ObjectCommon.GetChild(base.gameObject, "Anchor/Window/sv/ExUIGrid/it0", true);
		if (this.mItTemplet != null)
		{
			this.mItTemplet.SetActive(false);
		}
		this.mDragPanel = ObjectCommon.GetChildComponent<ExUIDraggablePanel>(base.gameObject, "Anchor/Window/sv");
		if (this.mDragPanel != null)
		{
			// Recorded once here so OnShow can measure how far the list has moved since the panel
			// was built.
			this.mDragPanelStartPos = this.mDragPanel.transform.localPosition;
		}
		this.mGrid = ObjectCommon.GetChildComponent<ExUIGrid>(base.gameObject, "Anchor/Window/sv/ExUIGrid");
		this.mComposeButton = ObjectCommon.GetChildComponent<ExUIButton>(base.gameObject, "Anchor/Window/lv1/b1");
		// The compose button, batch button and both cost labels are only disabled or blanked;
		// nothing in this class enables or fills them again.
		if (this.mComposeButton != null)
		{
			this.mComposeButton.disable = true;
		}
		this.mComposeBatchButton = ObjectCommon.GetChildComponent<ExUIButton>(base.gameObject, "Anchor/Window/lv1/b2");
		if (this.mComposeBatchButton != null)
		{
			this.mComposeBatchButton.disable = true;
		}
		this.mComposeLockSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(base.gameObject, "Anchor/Window/lv1/shuxing/it1/ss5");
		this.mComposeSelectedSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(base.gameObject, "Anchor/Window/lv1/shuxing/it1/ss3");
		this.mLingqiCostLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(base.gameObject, "Anchor/Window/lv1/rl3");
		this.mMoneyCostLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(base.gameObject, "Anchor/Window/lv1/rl4");
		if (this.mLingqiCostLabel != null)
		{
			this.mLingqiCostLabel.text = string.Empty;
		}
		if (this.mMoneyCostLabel != null)
		{
			this.mMoneyCostLabel.text = string.Empty;
		}
		this.InitProperty();
	}

	protected override void OnStart()
	{
	}

	public override void OnShow()
	{
		base.StartCoroutine(this.InitGemSlots());
		if (this.mDragPanel != null)
		{
			// The panel goes back to its start position while clipRange.y absorbs the same offset.
			// Example: start y 100 and current y 160 give an offset of 60, so clipRange.y grows by
			// 60 and the panel returns to y 100.
			float dragOffset = this.mDragPanel.transform.localPosition.y - this.mDragPanelStartPos.y;
			if (this.mDragPanel.panel != null)
			{
				Vector4 clipRange = this.mDragPanel.panel.clipRange;
				clipRange.y += dragOffset;
				this.mDragPanel.panel.clipRange = clipRange;
				this.mDragPanel.transform.localPosition = this.mDragPanelStartPos;
			}
		}
	}

	public override void OnClose()
	{
		// Rows are found again by the it_N names, not through mEquipGemSlotArray.
		this.DesroyGemSolts();
	}

	public override void OnRemove()
	{
	}

	private void OnCloseButtonClick(GameObject go)
	{
		GameUIManager.instance.ShowWindow("PGe_GemOthers", false, null);
	}

	private void InitProperty()
	{
		this.mMaxHPLabel = ObjectCommon.GetChildComponent<UILabel>(base.gameObject, "Anchor/Window/lv1/shuxing/l10");
		this.mMaxMPLabel = ObjectCommon.GetChildComponent<UILabel>(base.gameObject, "Anchor/Window/lv1/shuxing/l11");
		this.mPhysicalAttackLabel = ObjectCommon.GetChildComponent<UILabel>(base.gameObject, "Anchor/Window/lv1/shuxing/l1");
		this.mMagicAttackLabel = ObjectCommon.GetChildComponent<UILabel>(base.gameObject, "Anchor/Window/lv1/shuxing/l2");
		this.mPhysicalDefenceLabel = ObjectCommon.GetChildComponent<UILabel>(base.gameObject, "Anchor/Window/lv1/shuxing/l7");
		this.mMagicDefenceLabel = ObjectCommon.GetChildComponent<UILabel>(base.gameObject, "Anchor/Window/lv1/shuxing/l8");
		this.mPhysicalDodgeLabel = ObjectCommon.GetChildComponent<UILabel>(base.gameObject, "Anchor/Window/lv1/shuxing/l5");
		this.mMagicDodgeLabel = ObjectCommon.GetChildComponent<UILabel>(base.gameObject, "Anchor/Window/lv1/shuxing/l6");
		this.mPhysicalAccurateLabel = ObjectCommon.GetChildComponent<UILabel>(base.gameObject, "Anchor/Window/lv1/shuxing/l9");
		this.mMagicAccurateLabel = ObjectCommon.GetChildComponent<UILabel>(base.gameObject, "Anchor/Window/lv1/shuxing/l13");
		// The array order sets which label shows which gem type. FlushProperty writes total k into
		// element k, so index 0 is the physical attack label and index 9 the max MP label.
		this.mPropertyLabelArray[0] = this.mPhysicalAttackLabel;
		this.mPropertyLabelArray[1] = this.mMagicAttackLabel;
		this.mPropertyLabelArray[2] = this.mPhysicalDefenceLabel;
		this.mPropertyLabelArray[3] = this.mMagicDefenceLabel;
		this.mPropertyLabelArray[4] = this.mPhysicalDodgeLabel;
		this.mPropertyLabelArray[5] = this.mMagicDodgeLabel;
		this.mPropertyLabelArray[6] = this.mPhysicalAccurateLabel;
		this.mPropertyLabelArray[7] = this.mMagicAccurateLabel;
		this.mPropertyLabelArray[8] = this.mMaxHPLabel;
		this.mPropertyLabelArray[9] = this.mMaxMPLabel;
		for (int i = 0; i < 10; i++)
		{
			if (this.mPropertyLabelArray[i] != null)
			{
				this.mPropertyLabelArray[i].text = "0";
			}
		}
	}

	/// <summary>
	/// Coroutine that creates one row for each TGemSlotType value from 0 to 11, then totals the
	/// gems.
	/// </summary>
	private IEnumerator InitGemSlots()
	{
		if (this.mItTemplet == null)
		{
			yield break;
		}
		for (int i = 0; i < 12; i++)
		{
			string gObjName = string.Format("it_{0}", i);
			GameObject gObj = UnityEngine.Object.Instantiate(this.mItTemplet) as GameObject;
			UIOtherGemEquip uiEquipGemSlot = gObj.AddComponent<UIOtherGemEquip>();
			// The clone of the hidden template is itself inactive, so the slot type is set before
			// the row's Awake and OnEnable run on SetActive(true) and load that slot's equipment
			// and gems.
			uiEquipGemSlot.gemSlotType = (TGemSlotType)i;
			this.mEquipGemSlotArray[i] = uiEquipGemSlot;
			gObj.name = gObjName;
			// Placing the clone under the template's parent with a reset local transform lets
			// repositionNow have the grid lay it out.
			gObj.transform.parent = this.mItTemplet.transform.parent;
			gObj.transform.localPosition = Vector3.zero;
			gObj.transform.localScale = Vector3.one;
			gObj.transform.localRotation = Quaternion.Euler(Vector3.zero);
			gObj.SetActive(true);
			if (this.mGrid != null)
			{
				this.mGrid.repositionNow = true;
			}
			// Yielding spreads the twelve instantiations over twelve frames.
			yield return 0;
		}
		// Runs after the loop, once every row has filled its gem slots during its OnEnable.
		this.FlushProperty();
		yield break;
	}

	private void DesroyGemSolts()
	{
		for (int i = 0; i < 12; i++)
		{
			// The path must match the it_{0} names set in InitGemSlots; Destroy takes effect at
			// the end of the frame.
			string strPath = string.Format("Anchor/Window/sv/ExUIGrid/it_{0}", i);
			GameObject child = ObjectCommon.GetChild(base.gameObject, strPath, true);
			if (child != null)
			{
				UnityEngine.Object.Destroy(child);
			}
		}
	}

	public void FlushProperty()
	{
		// Per-type totals summed over 12 rows × 4 sockets, all starting at 0.
		uint[] gemValues = new uint[10];
		for (int i = 0; i < 10; i++)
		{
			gemValues[i] = 0u;
		}
		for (int j = 0; j < 12; j++)
		{
			UIOtherGemEquip uioitherGemEquip = this.mEquipGemSlotArray[j];
			if (!(uioitherGemEquip == null))
			{
				for (byte gemSlotIndex = 0; gemSlotIndex < 4; gemSlotIndex += 1)
				{
					UIOtherCharacterGemSlot gemSlot = uioitherGemEquip.GetGemSlot(gemSlotIndex);
					if (!(gemSlot == null))
					{
						// Only sockets that are enabled and hold an item of type Gem are counted.
						if (gemSlot.mEnable)
						{
							if (gemSlot.mItemSheet != null)
							{
								if (gemSlot.mItemSheet.m_ItemType == TItemType.Gem)
								{
									// Gem types of 10 or more have no label and are skipped.
									// Example: two enabled gems of type 2, worth 30 and 45, give
									// gemValues[2] = 75, which appears on the physical defence
									// label.
									if ((byte)gemSlot.mItemSheet.gemType < 10)
									{
										gemValues[(byte)gemSlot.mItemSheet.gemType] += (uint)gemSlot.mItemSheet.gemValue;
									}
								}
							}
						}
					}
				}
			}
		}
		for (int k = 0; k < 10; k++)
		{
			if (this.mPropertyLabelArray[k] != null)
			{
				this.mPropertyLabelArray[k].text = gemValues[k].ToString();
			}
		}
	}

	protected GameObject mItTemplet;

	protected GameObject mWindow;

	protected ExUIDraggablePanel mDragPanel;

	protected ExUIGrid mGrid;

	protected Vector3 mDragPanelStartPos = Vector3.zero;

	protected UISlicedSprite mComposeLockSprite;

	protected UISlicedSprite mComposeSelectedSprite;

	protected ExUIRichLabel mLingqiCostLabel;

	protected ExUIRichLabel mMoneyCostLabel;

	private ExUIButton mComposeButton;

	private ExUIButton mComposeBatchButton;

	private UILabel mMaxHPLabel;

	private UILabel mMaxMPLabel;

	private UILabel mPhysicalAttackLabel;

	private UILabel mMagicAttackLabel;

	private UILabel mPhysicalDefenceLabel;

	private UILabel mMagicDefenceLabel;

	private UILabel mPhysicalDodgeLabel;

	private UILabel mMagicDodgeLabel;

	private UILabel mPhysicalAccurateLabel;

	private UILabel mMagicAccurateLabel;

	/// <summary>
	/// Ten total labels in gem-type order, filled by InitProperty.
	/// </summary>
	private UILabel[] mPropertyLabelArray = new UILabel[10];

	/// <summary>
	/// One row per TGemSlotType value, indexed by that value. Entries stay null until InitGemSlots
	/// reaches them, and FlushProperty skips null entries.
	/// </summary>
	protected UIOtherGemEquip[] mEquipGemSlotArray = new UIOtherGemEquip[12];
}
