/*
 * Drives a gem panel that shows gems inlaid in twelve equipment slot groups, sums their stat
 * bonuses, and handles inlaying a bag gem and composing gems into a higher level. Awake finds
 * child widgets by fixed paths, wires the buttons and subscribes to three client events. OnShow
 * creates the twelve slot objects from a hidden template, one per frame, then totals the stats
 * with FlushProperty. Selection events flow in: a slot change updates one hole and re-totals, an
 * inlay pick opens a confirmation that sends the inlay for the slot stored by SetCurGemSlot, and a
 * compose pick goes through SetComposeItemSelect, which looks up costs and enables the compose
 * button. OnShow/OnClose and Awake/OnRemove register and remove their handlers in pairs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FenteDex;
using T3Sheets;
using Common;
class UIGemPanel : GameUIPanelBase
{
	/// <summary>
	/// Hidden template row that InitGemSlots clones once per equipment slot type.
	/// </summary>
	protected GameObject mItTemplet = null;
	protected ExUIDraggablePanel mDragPanel = null;
	/// <summary>
	/// Scroll position captured in Awake; OnShow moves the list back to it.
	/// </summary>
	protected Vector3 mDragPanelStartPos = Vector3.zero;
	protected ExUIGrid mGrid = null;

	/// <summary>
	/// Target of the next inlay, written by SetCurGemSlot and read by OnSendGemEnchase.
	/// </summary>
	protected TGemSlotType mCurType;
	protected byte mCurIndex;

	/// <summary>
	/// The chosen compose gem and the compose rule for its next level; both are null while nothing
	/// is selected.
	/// </summary>
	protected ItemSheet mComposeItem = null;
	protected DfnGemCompose mGemCompose = null;

	/// <summary>
	/// One entry per TGemSlotType value, filled by InitGemSlots; entries not yet created stay null
	/// and every loop skips them.
	/// </summary>
	protected UIEquip_GemSlot[] mEquipGemSlotArray = new UIEquip_GemSlot[12];
	protected UISlicedSprite mComposeLockSprite = null;
	protected UISlicedSprite mComposeSelectedSprite = null;
	protected UILabel mComposeLabel1 = null;
	protected UILabel mComposeLabel2 = null;
	protected ExUIRichLabel mLingqiCostLabel = null;
	protected ExUIRichLabel mMoneyCostLabel = null;
	ExUIButton mComposeButton = null;
	ExUIButton mComposeBatchButton = null;

	/// <summary>
	/// Bag gem waiting for the inlay confirmation; cleared after sending, on show and on close.
	/// </summary>
	GameItem mCurrentGemItem = null;

	#region property
	UILabel mMaxHPLabel = null;
	UILabel mMaxMPLabel = null;
	UILabel mPhysicalAttackLabel = null;
	UILabel mMagicAttackLabel = null;
	UILabel mPhysicalDefenceLabel = null;
	UILabel mMagicDefenceLabel = null;
	UILabel mPhysicalDodgeLabel = null;
	UILabel mMagicDodgeLabel = null;
	UILabel mPhysicalAccurateLabel = null;
	UILabel mMagicAccurateLabel   = null;
	UILabel mPhysicalBound = null;
	UILabel mMagicBound = null;
	UILabel mPhysicalBreak = null;
	UILabel mPhysicalParry = null;
	#endregion

	/// <summary>
	/// Slot order matters: FlushProperty writes total k into entry k, and totals are indexed by gem
	/// type.
	/// </summary>
	UILabel[] mPropertyLabelArray = new UILabel[10];

	#region logic

	void Awake()
	{
		// Application.isPlaying is false in edit mode, so widget lookup and event subscription
		// happen only at runtime.
		if (!Application.isPlaying )
			return;

		GameUIManager.SetUILayer(gameObject, UILayerLevel.Level_2);

		SetPropertyLabel();

		mItTemplet = ObjectCommon.GetChild(gameObject, "Anchor/Window/sv/ExUIGrid/it0", true);
		if (mItTemplet != null)
			mItTemplet.SetActive(false);

		mDragPanel = ObjectCommon.GetChildComponent<ExUIDraggablePanel>(gameObject, "Anchor/Window/sv");
		if (mDragPanel != null)
		{
			mDragPanelStartPos = mDragPanel.transform.localPosition;
		}

		mGrid = ObjectCommon.GetChildComponent<ExUIGrid>(gameObject, "Anchor/Window/sv/ExUIGrid");

		ExUIButton close = ObjectCommon.GetChildComponent<ExUIButton>(gameObject, "Anchor/Window/lv0/b1");
		if (close != null)
		{
			close.OnButtonClick = OnCloseButtonClick;
		}

		ExUIButton composeGem = ObjectCommon.GetChildComponent<ExUIButton>(gameObject, "Anchor/Window/lv1/shuxing/it1/b1");
		if (composeGem != null)
		{
			composeGem.OnButtonClick = OnComposeGemClick;
		}

		mComposeButton = ObjectCommon.GetChildComponent<ExUIButton>(gameObject, "Anchor/Window/lv1/b1");
		if (mComposeButton != null)
		{
			mComposeButton.OnButtonClick = OnComposeClick;
		}

		mComposeBatchButton = ObjectCommon.GetChildComponent<ExUIButton>(gameObject, "Anchor/Window/lv1/b2");
		if (mComposeBatchButton != null)
		{
			mComposeBatchButton.OnButtonClick = OnComposeBatchClick;
		}

		mComposeLockSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(gameObject, "Anchor/Window/lv1/shuxing/it1/ss5");
		mComposeSelectedSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(gameObject, "Anchor/Window/lv1/shuxing/it1/ss3");

		mComposeLabel1 = ObjectCommon.GetChildComponent<UILabel>(gameObject, "Anchor/Window/lv1/shuxing/it1/l1");
		mComposeLabel2 = ObjectCommon.GetChildComponent<UILabel>(gameObject, "Anchor/Window/lv1/shuxing/it1/lqh");
		mLingqiCostLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(gameObject, "Anchor/Window/lv1/rl3");
		mMoneyCostLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(gameObject, "Anchor/Window/lv1/rl4");

		// Starts the compose area empty: lock sprite shown, texts blank, both compose buttons
		// disabled.
		SetComposeItemSelect(null);
		
		// 注册事件, label本人也可以订阅事件，但是考虑到消息的统一性还是发到父窗口
		ClientEventManager.GetInstance().AddProcessFunction(Common.GameEventID.GEGemSlotChanged, this.OnGemSlotChanged);
		// All three subscriptions are removed in OnRemove, not OnClose, so they stay active while
		// the panel is closed.
		ClientEventManager.GetInstance().AddProcessFunction(Common.GameEventID.GEEnchaseGemSelect, this.OnGemSlotEnchase);
		ClientEventManager.GetInstance().AddProcessFunction(Common.GameEventID.GEComposeGemSelect, this.OnGemSlotComposeSelect);
	}

	/// <summary>
	/// Number of slot objects already created, so a coroutine that stops early is resumed from here
	/// on the next OnShow without duplicating slots.
	/// </summary>
	protected  int mInitGemSlotsCount = 0;
	IEnumerator InitGemSlots()
	{
		if (mItTemplet == null)
			yield break;

		for (int i = mInitGemSlotsCount; i < mEquipGemSlotArray.Length; i++)
		{
			string gObjName = string.Format("it_{0}", i);
			GameObject gObj = (GameObject)Instantiate(mItTemplet);
			UIEquip_GemSlot gs = gObj.AddComponent<UIEquip_GemSlot>();
			// Slot i is given type i, which is why OnGemSlotChanged can index the array by the
			// type value.
			gs.gemSlotType = (Common.TGemSlotType)i;
			mEquipGemSlotArray[i] = gs;
			gs.gemPanel = this;
			gObj.name = gObjName;
			// Clones sit under the grid next to the template; repositionNow asks the grid to lay
			// them out again.
			gObj.transform.parent = mItTemplet.transform.parent;
			gObj.transform.localPosition = Vector3.zero;
			gObj.transform.localScale = Vector3.one;
			gObj.transform.localRotation = Quaternion.Euler(Vector3.zero);
			gObj.SetActive(true);
			if (mGrid != null)
				mGrid.repositionNow = true;
			mInitGemSlotsCount++;
			// Waits one frame per slot, so all twelve appear over twelve frames.
			yield return 0;
		}

		// Reached only after the last slot exists, so the totals then cover every slot.
		FlushProperty();
	}

	protected override void OnStart()
	{

	}

	public override void OnShow()
	{
		// Same guide block as in OnDisplaying: shows the inlay story guide and records it through
		// setGuideUse.
		if (UIUseFlag.GetInstance().IsGuideUsed(GuideType.XiangQian))
        {
            T3MsgHandle.MsgDebug.setGuide_Use(GuideType.XiangQian);
            StoryGuideManager.GetInstance().ShowStoryGuideWindow(StoryGuideKey.xiang_qian);
            UIUseFlag.GetInstance().setGuideUse((int)GuideType.XiangQian);
        }

		// Starts creation only while slots are still missing; later shows skip it.
		if (mInitGemSlotsCount < mEquipGemSlotArray.Length)
		{
			StartCoroutine(InitGemSlots());
		}

		//把滚动列表强制拉回起点
		if (mDragPanel != null)
		{
			// Scrolling moved the transform and shifted clipRange the opposite way; undoing both
			// keeps the view aligned. Example: start y 0, current y 120 gives changeHeight 120,
			// the clip centre rises by 120 and the transform returns to 0.
			float changeHeight = mDragPanel.transform.localPosition.y - mDragPanelStartPos.y;
			if (mDragPanel.panel!=null)
			{
				Vector4 clipRange = mDragPanel.panel.clipRange;
				clipRange.y += changeHeight;
				mDragPanel.panel.clipRange = clipRange;

				mDragPanel.transform.localPosition = mDragPanelStartPos;
			}
		}

		// The handler registered here is removed in OnClose, so counts are tracked only while the
		// panel is shown.
		mCurrentGemItem = null;
		// 需要侦听物品数量的变化
		InventoriesManager.instance.RegisterGameItemChangedHandle(OnGemCountChanged);

		FlushProperty();
	}

	public override void OnClose()
	{
		// Clears the pending inlay and compose selection; the client events stay subscribed until
		// OnRemove.
		mCurrentGemItem = null;
		SetComposeItemSelect(null);
		InventoriesManager.instance.UnRegisterGameItemChangedHandle(OnGemCountChanged);
	}

	public override void OnRemove()
	{
		ClientEventManager.GetInstance().RemoveProcessFunction(Common.GameEventID.GEGemSlotChanged, this.OnGemSlotChanged);
		ClientEventManager.GetInstance().RemoveProcessFunction(Common.GameEventID.GEEnchaseGemSelect, this.OnGemSlotEnchase);
		ClientEventManager.GetInstance().RemoveProcessFunction(Common.GameEventID.GEComposeGemSelect, this.OnGemSlotComposeSelect);
	}

	public void OnHidding()
	{
		// Closes the item selection window if open, together with the gem window.
		if (GameUIManager.instance.IsPanelVisible("PSl_Select"))
		{
			GameUIManager.instance.ShowWindow("PSl_Select", false, null);
		}
		GameUIManager.instance.ShowWindow("PGe_GemSelf", false, null);
	}

	public void OnDisplaying()
	{
		if (UIUseFlag.GetInstance().IsGuideUsed(GuideType.XiangQian))
        {
            T3MsgHandle.MsgDebug.setGuide_Use(GuideType.XiangQian);
            StoryGuideManager.GetInstance().ShowStoryGuideWindow(StoryGuideKey.xiang_qian);
            UIUseFlag.GetInstance().setGuideUse((int)GuideType.XiangQian);
        }
		GameUIManager.instance.ShowWindow("PGe_GemSelf", true, null);
	}

	#endregion //logic

	void OnGemSlotChanged(ClientEvent eve )
	{
		// Start values stay if a parameter is not read; the type is bounds-checked against the
		// array and the hole lookup is null-checked.
		Common.TGemSlotType gemSlotType = Common.TGemSlotType.GemSlotNum;
		byte index = 128;
		bool enable = false;
		uint gemSheetID = 0;

		// Parameter order: slot type, hole index, enabled flag, gem sheet ID.
		eve.GetParameter<Common.TGemSlotType>(ref gemSlotType, 0);
		eve.GetParameter<byte>(ref index, 1);
		eve.GetParameter<bool>(ref enable, 2);
		eve.GetParameter<uint>(ref gemSheetID, 3);

		// 更新 property
		UIEquip_GemSlot equipGemSlot = ((byte)gemSlotType < mEquipGemSlotArray.Length ?
			mEquipGemSlotArray[(byte)gemSlotType] : null);
		if (equipGemSlot == null)
			return;

		UIGemSlot slot = equipGemSlot.GetGemSlot(index);
		if (slot == null)
			return;

		slot.slotEnable = enable;
		slot.gemSheetID = gemSheetID;

		// flush property
		FlushProperty();
	}

	void OnGemSlotEnchase(ClientEvent eve)
	{
		int bagPos = 0;
		eve.GetParameter<int>(ref bagPos, 0);

		// Only a bag item whose base item is a gem goes on to the confirmation.
		mCurrentGemItem = InventoriesManager.instance.GetItem(Common.TInventory.Bag, bagPos);
		if (mCurrentGemItem == null ||
			 mCurrentGemItem.baseItem == null ||
			 mCurrentGemItem.baseItem.m_ItemType != TItemType.Gem)
			return;

		// 对镶嵌消耗做处理
		GemRuleSheet gemRuleSheet = SheetManager.GetInstance().GetGemRuleSheet();
		if (gemRuleSheet == null)
			return;

		// Inlay rule chosen by the gem's level supplies the money cost, money type and lingQi cost
		// shown in the prompt.
		DfnGemEnchase enchase = gemRuleSheet.GetDfnGemEnchase(mCurrentGemItem.baseItem.gemLevel);
		if (enchase == null)
			return;

		// Arguments go to the format string in this order: coloured gem name, money cost, money
		// icon, lingQi cost, lingQi icon markup.
		AffrimManager.GetInstance().WarningWords = string.Format(GalsaTix.StringManagerParser.instance().GetStaticStringVal("GemExcavate_ClueOnInfo"),
			mCurrentGemItem.baseItem.GetNameWithColor(),
			enchase.cost,
			GetMoneyImage(enchase.moneyType),
			enchase.lingQi,
			"<I=1,30,30>#item_1:zhenqi</I>");
		// Nothing is sent until the player confirms; OnSendGemEnchase then runs.
		AffrimManager.GetInstance().OnAffirmed = OnSendGemEnchase;
		GameUIManager.instance.ShowWindow("PAF_Affirm", true, null);
	}

	void OnSendGemEnchase()
	{
		if (mCurrentGemItem == null)
			return;

		// Sends the slot type and hole last set by SetCurGemSlot; clearing the item makes a
		// repeated confirm do nothing.
		T3MsgHandle.MsgGem.SendGemEnchase((byte)mCurType, mCurIndex, mCurrentGemItem.GetSheetID());
		mCurrentGemItem = null;
	}

	void OnGemSlotComposeSelect(ClientEvent eve)
	{
		int bagPos = 0;
		eve.GetParameter<int>(ref bagPos, 0);
		GameItem gameItem = InventoriesManager.instance.GetItem(Common.TInventory.Bag, bagPos);
		if (gameItem == null)
			return;

		// Unlike the inlay path, no item type check is made before selecting.
		SetComposeItemSelect(gameItem.baseItem);
	}

	#region button_event

	void OnCloseButtonClick()
	{
		GameUIManager.instance.ShowWindow("PGe_GemSelf", false, null);
	}

	#endregion //button_event

	public void SetTabClick(byte type)
	{
		// Un-presses every tab except index type; the tab at type is left as it is.
		for (byte i = 0; i < mEquipGemSlotArray.Length; i++)
		{
			if (mEquipGemSlotArray[i] == null)
				continue;

			if (i != type)
			{
				mEquipGemSlotArray[i].SetTabPressed(false);
			}
		}
	}

	public void SetCurGemSlot(Common.TGemSlotType slotType, byte index)
	{
		mCurType = slotType;
		mCurIndex = index;
	}

	protected void SetPropertyLabel()
	{
		mMaxHPLabel = ObjectCommon.GetChildComponent<UILabel>(gameObject, "Anchor/Window/lv1/shuxing/l10");
		mMaxMPLabel = ObjectCommon.GetChildComponent<UILabel>(gameObject, "Anchor/Window/lv1/shuxing/l11");
		mPhysicalAttackLabel = ObjectCommon.GetChildComponent<UILabel>(gameObject, "Anchor/Window/lv1/shuxing/l1");
		mMagicAttackLabel = ObjectCommon.GetChildComponent<UILabel>(gameObject, "Anchor/Window/lv1/shuxing/l2");
		mPhysicalDefenceLabel = ObjectCommon.GetChildComponent<UILabel>(gameObject, "Anchor/Window/lv1/shuxing/l7");
		mMagicDefenceLabel = ObjectCommon.GetChildComponent<UILabel>(gameObject, "Anchor/Window/lv1/shuxing/l8");
		mPhysicalDodgeLabel = ObjectCommon.GetChildComponent<UILabel>(gameObject, "Anchor/Window/lv1/shuxing/l5");
		mMagicDodgeLabel = ObjectCommon.GetChildComponent<UILabel>(gameObject, "Anchor/Window/lv1/shuxing/l6");
		mPhysicalAccurateLabel = ObjectCommon.GetChildComponent<UILabel>(gameObject, "Anchor/Window/lv1/shuxing/l9");
		mMagicAccurateLabel = ObjectCommon.GetChildComponent<UILabel>(gameObject, "Anchor/Window/lv1/shuxing/l13");
		mPhysicalBound = ObjectCommon.GetChildComponent<UILabel>(gameObject, "Anchor/Window/lv1/shuxing/l3");
		mMagicBound = ObjectCommon.GetChildComponent<UILabel>(gameObject, "Anchor/Window/lv1/shuxing/l4");
		mPhysicalBreak = ObjectCommon.GetChildComponent<UILabel>(gameObject, "Anchor/Window/lv1/shuxing/l14");
		mPhysicalParry = ObjectCommon.GetChildComponent<UILabel>(gameObject, "Anchor/Window/lv1/shuxing/l12");

		// These four labels are not in mPropertyLabelArray, so FlushProperty never changes them
		// and they keep showing 0.
		if (mPhysicalBound != null) mPhysicalBound.text = "0";
		if (mMagicBound != null) mMagicBound.text = "0";
		if (mPhysicalBreak != null) mPhysicalBreak.text = "0";
		if (mPhysicalParry != null) mPhysicalParry.text = "0";
		mPropertyLabelArray[0] = mPhysicalAttackLabel;
		mPropertyLabelArray[1] = mMagicAttackLabel;
		mPropertyLabelArray[2] = mPhysicalDefenceLabel;
		mPropertyLabelArray[3] = mMagicDefenceLabel;
		mPropertyLabelArray[4] = mPhysicalDodgeLabel;
		mPropertyLabelArray[5] = mMagicDodgeLabel;
		mPropertyLabelArray[6] = mPhysicalAccurateLabel;
		mPropertyLabelArray[7] = mMagicAccurateLabel;
		mPropertyLabelArray[8] = mMaxHPLabel;
		mPropertyLabelArray[9] = mMaxMPLabel;

		for (int i = 0; i < mPropertyLabelArray.Length; i++)
		{
			if (mPropertyLabelArray[i] != null)
				mPropertyLabelArray[i].text = "0";
		}
	}

	public void FlushProperty()
	{
		// Ten running totals, one per label index; position k is gem type k.
		uint[] arrayValue = {
		  0,  //PROPERTY_PHYSICAL_ATTACK
		  0,  //PROPERTY_MAGIC_ATTACK
		  0,  //PROPERTY_PHYSICAL_DEFENCE
		  0,  //PROPERTY_MAGIC_DEFENCE
			
		  0,  //PROPERTY_HIT
		  0,  //PROPERTY_DODGE

		  0,  //PROPERTY_PARRY
		  0,  //PROPERTY_ACCURATE

		  0,  //PROPERTY_HP

		  0
		  };

		// 顺序别写错
		TGemType[] arrayGemType = {
		    TGemType.PropertyPhysicalAttack,
		    TGemType.PropertyMagicAttack,
		    TGemType.PropertyPhysicalDefence,
		    TGemType.PropertyMagicDefence,
		    TGemType.PropertyHit,
		    TGemType.PropertyDodge,
		    TGemType.PropertyParry,
		    TGemType.PropertyAccurate,
		    TGemType.PropertyHp,
		    TGemType.PropertyMagicHit,
		};

		// Walks twelve slot types with four holes each, skipping missing, disabled, empty and
		// non-gem holes.
		for (int i = 0; i < 12; i++)
		{
			UIEquip_GemSlot equipGemSlot = mEquipGemSlotArray[i];
			if (equipGemSlot == null)
				continue;

			for (byte j = 0; j < 4; j++)
			{
				UIGemSlot slot = equipGemSlot.GetGemSlot(j);
				if (slot == null)
					continue;

				if (slot.slotEnable == false)
					continue;

				if (slot.itemSheet == null)
					continue;

				if (slot.itemSheet.m_ItemType != TItemType.Gem)
					continue;
                // 这里还只是做简单防错
                if ((byte)slot.itemSheet.gemType >= arrayGemType.Length)
                    continue;

				// arrayGemType is used only for its length. Example: two enabled gems whose type
				// value is 0 with gemValue 15 and 20 give arrayValue[0] = 35, shown in
				// mPhysicalAttackLabel.
				arrayValue[(byte)slot.itemSheet.gemType] += (uint)slot.itemSheet.gemValue;
			}
		}

		for (int i = 0; i < mPropertyLabelArray.Length ; i++)
		{
			if (mPropertyLabelArray[i] != null)
				mPropertyLabelArray[i].text = arrayValue[i].ToString();
		}
	}

	/// <summary>
	/// Re-runs the selection with the same item so the owned count and button states follow
	/// inventory changes; with nothing selected it just resets the empty state.
	/// </summary>
	void OnGemCountChanged()
	{
		// 合成宝石上有多少个宝石
		SetComposeItemSelect(mComposeItem);
	}

	void FlushLingQiAndPrice()
	{
		int lingQi = 0;
		// Needs mGemCompose set, which SetComposeItemSelect checks before calling. Without entity
		// 0 the lingQi stays 0 and the cost shows in the TextDecrease style.
		UserEntity player = EntityManager.GetInstance().GetEntity(0) as UserEntity;
		if (player != null)
		{
			lingQi = Riches.GetInstance().GetRiches(TRichesType.LingQi);
		}

		if (mLingqiCostLabel != null)
		{
			// Enough lingQi shows the plain cost; otherwise the number is wrapped in the
			// TextDecrease style tag.
			if (lingQi >= mGemCompose.lingQi)
			{
				mLingqiCostLabel.text = string.Format("{0}{1}",
					mGemCompose.lingQi.ToString(),
					"<I=1,30,30>#item_1:zhenqi</I>");
			}
			else
			{
				mLingqiCostLabel.text = string.Format("<S=TextDecrease>{0}</S>{1}",
					mGemCompose.lingQi.ToString(),
					"<I=1,30,30>#item_1:zhenqi</I>");
			}
		}

		if (mMoneyCostLabel != null)
		{
			// The money cost is shown without checking whether the player can pay it.
			mMoneyCostLabel.text = string.Format("{0}{1}",
				mGemCompose.cost,
				GetMoneyImage(mGemCompose.moneyType));
		}
	}

	void SetComposeItemSelect(ItemSheet sheetItem)
	{
		// Null clears the selection. The atlas count is reduced before the sprite drops its atlas
		// so the resource manager's count stays balanced.
		if (sheetItem == null)
		{
			mComposeItem = null;
			mGemCompose = null;

			if (mComposeLockSprite != null)
				mComposeLockSprite.gameObject.SetActive(true);

			if (mComposeSelectedSprite != null)
			{
				if (mComposeSelectedSprite.atlas != null)
					UIResourceManager.instance.ReduceAtlasCount(mComposeSelectedSprite, mComposeSelectedSprite.atlas.name);

				mComposeSelectedSprite.atlas = null;
				mComposeSelectedSprite.spriteName = string.Empty;
			}

			if (mComposeLabel1 != null)
				mComposeLabel1.text = string.Empty;

			if (mComposeLabel2 != null)
				mComposeLabel2.text = string.Empty;

			if (mLingqiCostLabel != null)
				mLingqiCostLabel.text = string.Empty;

			if (mMoneyCostLabel != null)
				mMoneyCostLabel.text = string.Empty;

			if (mComposeButton != null)
				mComposeButton.disable = true;

			if (mComposeBatchButton != null)
				mComposeBatchButton.disable = true;
		}
		else
		{
			mComposeItem = sheetItem;

			if (mComposeLockSprite != null)
				mComposeLockSprite.gameObject.SetActive(false);

			// 加载图标
			if (mComposeSelectedSprite != null)
			{
				// A null result means the atlas is not loaded yet;
				// OnLoadComposeSelectedIconCoplete assigns the icon when it is.
				UIAtlas atlas = UIResourceManager.instance.GetAtlasResource(mComposeItem.m_Atlas, mComposeLockSprite, OnLoadComposeSelectedIconCoplete );
				if (atlas!= null)
				{
					mComposeSelectedSprite.atlas = atlas;
					mComposeSelectedSprite.spriteName = mComposeItem.m_Icon;
				}
            }

			// 重新计算
			GemRuleSheet gemRuleSheet = SheetManager.GetInstance().GetGemRuleSheet();
			if (gemRuleSheet == null)
				return;

			// Looks up the rule for the next level: a level 3 gem uses rule 4. With no rule, the
			// method returns early and leaves the labels and buttons as they were.
			mGemCompose = gemRuleSheet.GetGemCompose(mComposeItem.gemLevel + 1);
			if (mGemCompose == null)
				return;

			FlushLingQiAndPrice();

			// Label "6 / 1"
			uint hasCount = InventoriesManager.instance.GetItemCountBySheet(mComposeItem);
			if (mComposeLabel1 != null)
			{
				mComposeLabel1.text = string.Format("{0}/{1}", hasCount, mGemCompose.materialCount);
				// Example: 2 owned, 3 needed shows "2/3" in red and disables both buttons; 5 owned
				// shows "5/3" in green and enables compose. Batch stays disabled in both cases,
				// and buttons change only when the label exists.
				if (hasCount < mGemCompose.materialCount )
				{
					mComposeLabel1.color = new Color(255, 0, 0);
					if (mComposeButton != null)
						mComposeButton.disable = true;
					if (mComposeBatchButton != null)
						mComposeBatchButton.disable = true;
				}
				else
				{
					mComposeLabel1.color = new Color(0, 255, 0);
					if (mComposeButton != null)
						mComposeButton.disable = false;
					if (mComposeBatchButton != null)
						mComposeBatchButton.disable = true;
				}
			}
		}
	}

	/// <summary>
	/// Load callback: if the selection was cleared meanwhile it does nothing, otherwise it fetches
	/// the atlas again and sets the icon.
	/// </summary>
	void OnLoadComposeSelectedIconCoplete(AssetCollectDepEx assetDep )
	{
		if (mComposeItem == null ||
			mComposeLockSprite == null)
			return;

		UIAtlas atlas = UIResourceManager.instance.GetAtlasResource(mComposeItem.m_Atlas, mComposeLockSprite, OnLoadComposeSelectedIconCoplete);
		if (atlas != null)
		{
			mComposeSelectedSprite.atlas = atlas;
			mComposeSelectedSprite.spriteName = mComposeItem.m_Icon;
		}
	}

	/// <summary>
	/// Toggles the slot: empty opens the selection window in ComposeGem mode, whose choice comes
	/// back through GEComposeGemSelect; a selected gem is cleared instead.
	/// </summary>
	void OnComposeGemClick()
	{
		if (mComposeItem == null)
		{
			List<string> list = new List<string>();
			list.Add(UIItemSelect.TItemSelectType.ComposeGem.ToString() );
			GameUIManager.instance.ShowWindow("PSl_Select", true, list);
		}
		else
		{
			SetComposeItemSelect(null);
		}
	}

	void OnComposeClick()
	{
		if (mComposeItem == null)
			return;

		// Passes the compose lingQi cost to WantConsume with SendCompose as the callback.
		VItemManager.GetInstance().WantConsume(Common.TConsumeFunction.GemCompose, mGemCompose.lingQi, SendCompose, null, null);
	}

	void SendCompose()
	{
		// Asks the server to compose one gem from the selected sheet.
		T3MsgHandle.MsgGem.SendGemCompose(mComposeItem.sheetID.ID, 1);
	}

	/// <summary>
	/// Empty handler; SetComposeItemSelect never enables this button.
	/// </summary>
	void OnComposeBatchClick()
	{

	}

	/// <summary>
	/// Maps a money type name to inline icon markup for rich labels; BoundMoney and unknown names
	/// give an empty string, so the cost shows as a bare number.
	/// </summary>
	public string GetMoneyImage(string moneyType)
	{
		switch (moneyType)
		{
			case "BoundYuanbao":
				return "<I=1,30,30>#item_1:red</I>";

			case "UnboundYuanbao":
				return "<I=1,30,30>#item_1:bule</I>";

			case "BoundMoney":
				return string.Empty;

			case "UnboundMoney":
				return "<I=1,30,30>#item_1:tongqian</I>";

			default:
				return string.Empty;
		}
	}
}
