/*
 * Shows a panel that rolls a new set of extra properties for the equipment in slot 100 of
 * Enchant_Bag, with the stone item in slot 101, and lets the player swap the rolled set in for the
 * current one. Awake finds the child widgets by path, wires the two buttons and the two slot
 * items, and subscribes handlers to the PolishInventoryManager singleton and to the riches-changed
 * event. OnRemove unsubscribes the same handlers. Each handler reads the current state back from
 * the manager and rewrites its own labels, so the handlers can run repeatedly and in any order.
 * OnDisplaying shows the panel and refreshes every part of it. OnHiding requests swaps that move
 * slots 100 and 101 into 102.
 */
using FenteDex;
using Common;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class EnchantInvPC : GameUIPanelBase
{
	public EnchantInvPC()
	{
	}

	/// <summary>
	/// A missing child leaves its field null, and every later use of these fields checks for null.
	/// If "Anchor/Window" or "xl" is missing, Awake returns before any handler is subscribed and
	/// mEnchantObj may stay null, which OnDisplaying and OnHiding check for.
	/// </summary>
	private void Awake()
	{
		GameUIManager.SetUILayer(base.gameObject, UILayerLevel.Level_2);
		GameObject obj = ObjectCommon.GetChild(base.gameObject, "Anchor/Window", true);
		if (obj == null)
		{
			return;
		}
		this.mEnchantObj = ObjectCommon.GetChild(obj, "xl", true);
		if (this.mEnchantObj == null)
		{
			return;
		}
		GameObject gameObject = ObjectCommon.GetChild(this.mEnchantObj, "xl/in/b_xilian", true);
		if (gameObject != null)
		{
			this.btnGiveMeNextProp = gameObject.GetComponent<ExUIButton>();
			if (this.btnGiveMeNextProp != null)
			{
				this.btnGiveMeNextProp.OnButtonClick += this.BtnEnchantClicked;
			}
		}
		gameObject = ObjectCommon.GetChild(this.mEnchantObj, "xl/in/b_tihuan", true);
		if (gameObject != null)
		{
			this.btnReplace = gameObject.GetComponent<ExUIButton>();
			if (this.btnReplace != null)
			{
				this.btnReplace.OnButtonClick += this.BtnReplaceEnchantClicked;
			}
		}
		// AppendFormat appends to the builder, so Length is reset before each path is built. For i
		// = 0 the path is "xl/in/shuxing/l11", and for i = 9 it is "xl/in/shuxing/l110".
		for (int i = 0; i < 10; i++)
		{
			this.builder.Length = 0;
			gameObject = ObjectCommon.GetChild(this.mEnchantObj, this.builder.AppendFormat("xl/in/shuxing/l1{0}", i + 1).ToString(), true);
			if (gameObject != null)
			{
				this.mLabelCurrentProps[i] = gameObject.GetComponent<UILabel>();
			}
		}
		// This loop builds the same paths with the "l2" prefix, from "l21" to "l210", for the
		// rolled properties column.
		for (int j = 0; j < 10; j++)
		{
			this.builder.Length = 0;
			gameObject = ObjectCommon.GetChild(this.mEnchantObj, this.builder.AppendFormat("xl/in/shuxing/l2{0}", j + 1).ToString(), true);
			if (gameObject != null)
			{
				this.mLabelNextProps[j] = gameObject.GetComponent<UILabel>();
			}
		}
		this.mLabelItemName = ObjectCommon.GetChildComponent<ExUIRichLabel>(this.mEnchantObj, "xl/in/equip/rl1");
		this.mLabelItemLevel = ObjectCommon.GetChildComponent<UILabel>(this.mEnchantObj, "xl/in/equip/l3");
		this.mLabelStoneName = ObjectCommon.GetChildComponent<ExUIRichLabel>(this.mEnchantObj, "xl/in/prop/rl1");
		this.mLabelStoneCountOnPanel = ObjectCommon.GetChildComponent<ExUIRichLabel>(this.mEnchantObj, "xl/in/prop/rl2");
		gameObject = ObjectCommon.GetChild(this.mEnchantObj, "xl/in/rl4", true);
		if (gameObject != null)
		{
			this.mRLEquipScore = gameObject.GetComponent<ExUIRichLabel>();
		}
		gameObject = ObjectCommon.GetChild(this.mEnchantObj, "xl/in/rl5", true);
		if (gameObject != null)
		{
			this.mRLEquipScoreNext = gameObject.GetComponent<ExUIRichLabel>();
		}
		this.mRLScoreDiff = ObjectCommon.GetChildComponent<ExUIRichLabel>(this.mEnchantObj, "xl/in/rl6");
		this.mRLSH = ObjectCommon.GetChildComponent<ExUIRichLabel>(this.mEnchantObj, "xl/in/rl7");
		// These three paths hang directly off mEnchantObj rather than off "xl/in".
		this.mRLZQ = ObjectCommon.GetChildComponent<ExUIRichLabel>(this.mEnchantObj, "l3");
		this.mRLPrice = ObjectCommon.GetChildComponent<ExUIRichLabel>(this.mEnchantObj, "l1");
		this.mLabReplacePrice = ObjectCommon.GetChildComponent<ExUIRichLabel>(this.mEnchantObj, "rl3");
		// The equipment slot item is created only when its "b1" child exists. Without "b1", none
		// of its handlers are subscribed and mEffect stays null. A property change refreshes both
		// the current property labels and the score. An index change refreshes the name and level
		// labels.
		gameObject = ObjectCommon.GetChild(this.mEnchantObj, "xl/in/it1", true);
		if (gameObject != null)
		{
			UIPolishItem uIPolishItem = null;
			GameObject child = ObjectCommon.GetChild(gameObject, "b1", true);
			if (child != null)
			{
				uIPolishItem = gameObject.AddComponent<UIPolishItem>();
				uIPolishItem.SetClickDelegate(child);
				uIPolishItem.RegisterPropChangedHandle(new UIItemBase.VoidItemChangedHandle(this.OnCurrentAddPropChanged));
				uIPolishItem.RegisterPropChangedHandle(new UIItemBase.VoidItemChangedHandle(this.OnEquipScoreChanged));
				uIPolishItem.RegisterIndexChangedHandle(new UIItemBase.VoidItemChangedHandle(this.OnItemIndexChanged));
				uIPolishItem.AddImmuneLock(ItemLockState.Enchanting);
				uIPolishItem.ChangeIndex(TInventory.Enchant_Bag, 100);
				GameObject itemIconObj = ObjectCommon.GetChild(gameObject, "ss3", true);
				if (itemIconObj != null)
				{
					uIPolishItem.spirteIcon = itemIconObj.GetComponent<UISlicedSprite>();
					uIPolishItem.FlushIcon();
				}
				GameObject itemQualityObj = ObjectCommon.GetChild(gameObject, "ss2", true);
				if (itemQualityObj != null)
				{
					uIPolishItem.qualityIcon = itemQualityObj.GetComponent<UISlicedSprite>();
					// Vector3 is a struct, so the position is copied, its z is set to -7 with x
					// and y kept, and the copy is assigned back. Changing localPosition.z directly
					// would not compile.
					Vector3 localPosition = itemQualityObj.transform.localPosition;
					localPosition.z = -7f;
					itemQualityObj.transform.localPosition = localPosition;
				}
				uIPolishItem.mSelectItemTypeName = UIItemSelect.TItemSelectType.Enchant.ToString();
				GameObject itemEquippedObj = ObjectCommon.GetChild(gameObject, "se", true);
				if (itemEquippedObj != null)
				{
					uIPolishItem.mSpriteEquiped = itemEquippedObj.GetComponent<UISlicedSprite>();
				}
				this.mEffect = ObjectCommon.GetChild(gameObject, "effect", true);
			}
		}
		// The stone slot subscribes only to index changes. Its "l2" label receives the same stone
		// count text that OnStoneCountChanged writes to the panel label.
		gameObject = ObjectCommon.GetChild(this.mEnchantObj, "xl/in/it2", true);
		if (gameObject != null)
		{
			UIPolishItem uIPolishItem2 = null;
			GameObject stoneButtonObj = ObjectCommon.GetChild(gameObject, "b1", true);
			if (stoneButtonObj != null)
			{
				uIPolishItem2 = gameObject.AddComponent<UIPolishItem>();
				uIPolishItem2.SetClickDelegate(stoneButtonObj);
				uIPolishItem2.AddImmuneLock(ItemLockState.Enchanting);
				uIPolishItem2.RegisterIndexChangedHandle(new UIItemBase.VoidItemChangedHandle(this.OnStoneIndexChanged));
				uIPolishItem2.ChangeIndex(TInventory.Enchant_Bag, 101);
				GameObject stoneIconObj = ObjectCommon.GetChild(gameObject, "ss3", true);
				if (stoneIconObj != null)
				{
					uIPolishItem2.spirteIcon = stoneIconObj.GetComponent<UISlicedSprite>();
					uIPolishItem2.FlushIcon();
				}
				GameObject stoneQualityObj = ObjectCommon.GetChild(gameObject, "ss2", true);
				if (stoneQualityObj != null)
				{
					uIPolishItem2.qualityIcon = stoneQualityObj.GetComponent<UISlicedSprite>();
					Vector3 localPosition2 = stoneQualityObj.transform.localPosition;
					localPosition2.z = -7f;
					stoneQualityObj.transform.localPosition = localPosition2;
				}
				GameObject stoneCostLabelObj = ObjectCommon.GetChild(gameObject, "l2", true);
				if (stoneCostLabelObj != null)
				{
					this.mLabelStoneCost = stoneCostLabelObj.GetComponent<ExUIRichLabel>();
				}
			}
		}
		// These handlers are subscribed to manager-level changes. OnEquipScoreChanged is reached
		// from two sources: here, through the next-score change, and through the property change
		// of the equipment slot item.
		Singleton<PolishInventoryManager>.GetInstance().RegisterAddPorpChanged(new InvertoryDBObserver.InventoryChanged(this.OnNextAddPropChanged));
		Singleton<PolishInventoryManager>.GetInstance().RegisterEnchantableChanged(new InvertoryDBObserver.InventoryChanged(this.OnEnchantableChanged));
		Singleton<PolishInventoryManager>.GetInstance().RegisterReadyReplaceChanged(new InvertoryDBObserver.InventoryChanged(this.OnReadyReplaceChanged));
		Singleton<PolishInventoryManager>.GetInstance().RegisterNextScoreChanged(new InvertoryDBObserver.InventoryChanged(this.OnEquipScoreChanged));
		Singleton<PolishInventoryManager>.GetInstance().RegisterEnchantPrice(new InvertoryDBObserver.InventoryChanged(this.OnPriceChanged));
		RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GERichesChanged, new ClientEventManager.VoidDelegate(this.OnRichesChanged));
		// This is the first refresh after wiring. Name, stone, replace-button and price labels are
		// filled later, by OnDisplaying.
		this.OnEnchantableChanged();
		this.OnCurrentAddPropChanged();
		this.OnNextAddPropChanged();
		this.OnEquipScoreChanged();
	}

	public override void OnShow()
	{
		GameUIManager.instance.AutoHideWindow("PEP_EquipPolish", "PEB_EquipBaptize");
	}

	public override void OnClose()
	{
	}

	/// <summary>
	/// Each new delegate is built from the same method and target as the one subscribed in Awake,
	/// so C# delegate equality lets it match. After this runs, no refresh may happen, because the
	/// label arrays are null and the loops index them without checking.
	/// </summary>
	public override void OnRemove()
	{
		Singleton<PolishInventoryManager>.GetInstance().UnRegisterAddPorpChanged(new InvertoryDBObserver.InventoryChanged(this.OnNextAddPropChanged));
		Singleton<PolishInventoryManager>.GetInstance().UnRegisterEnchantableChanged(new InvertoryDBObserver.InventoryChanged(this.OnEnchantableChanged));
		Singleton<PolishInventoryManager>.GetInstance().UnRegisterReadyReplaceChanged(new InvertoryDBObserver.InventoryChanged(this.OnReadyReplaceChanged));
		Singleton<PolishInventoryManager>.GetInstance().UnRegisterNextScoreChanged(new InvertoryDBObserver.InventoryChanged(this.OnEquipScoreChanged));
		Singleton<PolishInventoryManager>.GetInstance().UnRegisterEnchantPrice(new InvertoryDBObserver.InventoryChanged(this.OnPriceChanged));
		RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GERichesChanged, new ClientEventManager.VoidDelegate(this.OnRichesChanged));
		this.builder.Length = 0;
		this.builder = null;
		this.btnGiveMeNextProp = null;
		this.btnReplace = null;
		this.mLabelCurrentProps = null;
		this.mLabelNextProps = null;
		this.mLabelItemName = null;
		this.mLabelStoneName = null;
		this.mLabelItemLevel = null;
		this.mLabelStoneCost = null;
		this.mLabelStoneCountOnPanel = null;
		this.mRLEquipScore = null;
		this.mRLEquipScoreNext = null;
		this.mRLScoreDiff = null;
		this.mRLSH = null;
		this.mRLPrice = null;
		this.mRLZQ = null;
		this.mEnchantObj = null;
		this.mEffect = null;
	}

	/// <summary>
	/// SendEnchant is passed to WantConsume as the callback for the ZQ cost of the Enchant
	/// function. The roll request is sent only from that callback.
	/// </summary>
	private void BtnEnchantClicked()
	{
		int enchantZQCost = Singleton<PolishInventoryManager>.GetInstance().GetEnchantZQCost();
		TConsumeFunction tconsumeFunction = TConsumeFunction.Enchant;
		Singleton<VItemManager>.GetInstance().WantConsume(tconsumeFunction, enchantZQCost, new VoidDelegate(this.SendEnchant), null, null);
	}

	/// <summary>
	/// This sets a 3-second window in which the next property refresh plays the effect. Update
	/// counts the window down. Example: if the rolled properties arrive after 1.2 s, about 1.8 s
	/// remain, so the effect plays once and the window is cleared. If they arrive after 3.5 s, the
	/// window has run out and no effect plays.
	/// </summary>
	private void SendEnchant()
	{
		Singleton<PolishInventoryManager>.GetInstance().WantRollNextAddProps();
		this.HasRightToPlayFx = 3f;
	}

	private void BtnReplaceEnchantClicked()
	{
		Singleton<PolishInventoryManager>.GetInstance().WantReplaceNextAddProps();
	}

	/// <summary>
	/// The event parameter starts at TRichesCount, so if GetParameter leaves it unchanged, the
	/// method returns. Only LingQi changes refresh the prices.
	/// </summary>
	private void OnRichesChanged(ClientEvent eve)
	{
		TRichesType trichesType = TRichesType.TRichesCount;
		eve.GetParameter<TRichesType>(ref trichesType, 0);
		if (trichesType != TRichesType.LingQi)
		{
			return;
		}
		this.OnPriceChanged();
	}

	/// <summary>
	/// The money price is cleared when the manager call fails, when the currency is at or above
	/// NB_MoneyType, or when the price is 0 or less. Otherwise the price turns red if it is above
	/// the player's balance in that currency. Example: price 500 with a balance of 300 shows red,
	/// and price 300 with a balance of 300 shows white.
	/// </summary>
	private void OnPriceChanged()
	{
		if (this.mRLPrice != null)
		{
			int priceValue = 0;
			T3MoneyType t3MoneyType = T3MoneyType.NB_MoneyType;
			if (!Singleton<PolishInventoryManager>.GetInstance().GetEnchantPrice(ref t3MoneyType, ref priceValue))
			{
				this.mRLPrice.text = string.Empty;
			}
			else if (t3MoneyType >= T3MoneyType.NB_MoneyType || priceValue <= 0)
			{
				this.mRLPrice.text = string.Empty;
			}
			else
			{
				this.mRLPrice.text = Singleton<MoneyManger>.GetInstance().GetPriceText(t3MoneyType, priceValue);
				int moneyLeft = Singleton<MoneyManger>.GetInstance().GetMoneyValue(t3MoneyType);
				if (priceValue > moneyLeft)
				{
					this.mRLPrice.color = Color.red;
				}
				else
				{
					this.mRLPrice.color = Color.white;
				}
			}
		}
		if (this.mRLZQ != null)
		{
			int enchantZQCost = Singleton<PolishInventoryManager>.GetInstance().GetEnchantZQCost();
			// When the cost is 0 or less, the ZQ label is empty. Otherwise it shows the cost
			// followed by inline icon markup.
			this.mRLZQ.text = ((enchantZQCost > 0) ? (enchantZQCost.ToString() + "<I=1,30,30>#item_1:zhenqi</I>") : string.Empty);
			int lingQiLeft = 0;
			// LingQi is read only when entity 0 is a UserEntity. Otherwise it stays 0, so any
			// positive cost then shows red.
			UserEntity userEntity = Singleton<EntityManager>.GetInstance().GetEntity(0) as UserEntity;
			if (userEntity != null)
			{
				lingQiLeft = Singleton<Riches>.GetInstance().GetRiches(TRichesType.LingQi);
			}
			// When LingQi is short, for example a cost of 20 against 15 held, the ZQ label turns
			// red. The replacement price is then shown, computed from the total stone count. When
			// LingQi covers the cost, that label is cleared.
			if (enchantZQCost > lingQiLeft)
			{
				this.mRLZQ.color = Color.red;
				if (this.mLabReplacePrice != null)
				{
					T3MoneyType t3MoneyType2 = T3MoneyType.NB_MoneyType;
					int replacePrice = 0;
					int enchantStoneTotalCount = Singleton<PolishInventoryManager>.GetInstance().GetEnchantStoneTotalCount();
					Singleton<PolishInventoryManager>.GetInstance().GetPolishReplaceMoney(enchantStoneTotalCount, ref t3MoneyType2, ref replacePrice);
					if (replacePrice <= 0 || t3MoneyType2 == T3MoneyType.NB_MoneyType)
					{
						this.mLabReplacePrice.text = string.Empty;
					}
					else
					{
						this.mLabReplacePrice.text = string.Format("{0}{1}", replacePrice, Singleton<MoneyManger>.GetInstance().GetMoneyLabelImagePkg(t3MoneyType2));
					}
				}
			}
			else
			{
				this.mRLZQ.color = Color.white;
				if (this.mLabReplacePrice != null)
				{
					this.mLabReplacePrice.text = string.Empty;
				}
			}
		}
	}

	private void OnNextAddPropChanged()
	{
		GameItem currentEnchantItem = Singleton<PolishInventoryManager>.GetInstance().GetCurrentEnchantItem();
		List<string> nextPropStrs = null;
		if (currentEnchantItem != null && currentEnchantItem.baseItem != null)
		{
			int addPrpLockCount = ItemCommonConf.GetAddPrpLockCount(currentEnchantItem.baseItem.ItemClass);
			nextPropStrs = Singleton<PolishInventoryManager>.GetInstance().GetNextAdditionalPropStrs(addPrpLockCount);
		}
		if (nextPropStrs != null && nextPropStrs.Count != 0)
		{
			Color classColor = ItemCommonConf.GetClassColor(currentEnchantItem.baseItem.ItemClass);
			for (int i = 0; i < 10; i++)
			{
				if (nextPropStrs.Count > i)
				{
					if (this.mLabelNextProps[i] != null)
					{
						this.mLabelNextProps[i].color = classColor;
						this.mLabelNextProps[i].text = nextPropStrs[i];
					}
				}
				else if (this.mLabelNextProps[i] != null)
				{
					this.mLabelNextProps[i].color = classColor;
					this.mLabelNextProps[i].text = string.Empty;
				}
			}
		}
		else
		{
			for (int j = 0; j < 10; j++)
			{
				if (this.mLabelNextProps[j] != null)
				{
					this.mLabelNextProps[j].text = string.Empty;
				}
			}
		}
		// The effect plays only when this refresh arrives inside the window armed by SendEnchant.
		// Setting the window to 0 stops a second refresh from replaying it.
		if (this.HasRightToPlayFx > 0f)
		{
			this.PlayEffect();
			this.HasRightToPlayFx = 0f;
		}
	}

	/// <summary>
	/// The replace button stays disabled until the manager reports a rolled set ready to swap in.
	/// </summary>
	private void OnReadyReplaceChanged()
	{
		bool readyReplace = Singleton<PolishInventoryManager>.GetInstance().GetReadyReplace();
		if (this.btnReplace != null)
		{
			this.btnReplace.disable = !readyReplace;
		}
	}

	private void OnEnchantableChanged()
	{
	}

	/// <summary>
	/// The stone count text is filled only when both the equipment and stone slots hold items and
	/// both the cost and the stones held are above 0. Otherwise it is empty. The format gets a
	/// style name, then the stones held, then the cost. Example: a cost of 5 with 3 stones held
	/// uses "TextDecrease", and a cost of 3 with 5 held uses "TextAscend". In this class, it is
	/// called only from OnDisplaying.
	/// </summary>
	private void OnStoneCountChanged()
	{
		string stoneCountText = string.Empty;
		GameItem currentEnchantItem = Singleton<PolishInventoryManager>.GetInstance().GetCurrentEnchantItem();
		GameItem enchantItem = Singleton<PolishInventoryManager>.GetInstance().GetEnchantItem(101U);
		if (currentEnchantItem != null && enchantItem != null)
		{
			int enchantCostCount = Singleton<PolishInventoryManager>.GetInstance().GetEnchantCostCount();
			int enchantStoneTotalCount = Singleton<PolishInventoryManager>.GetInstance().GetEnchantStoneTotalCount();
			if (enchantCostCount > 0 && enchantStoneTotalCount > 0)
			{
				if (enchantCostCount > enchantStoneTotalCount)
				{
					stoneCountText = string.Format(UIPolishPcEx.styStrStoneCount, "TextDecrease", enchantStoneTotalCount, enchantCostCount);
				}
				else
				{
					stoneCountText = string.Format(UIPolishPcEx.styStrStoneCount, "TextAscend", enchantStoneTotalCount, enchantCostCount);
				}
			}
			else
			{
				stoneCountText = string.Empty;
			}
		}
		else
		{
			stoneCountText = string.Empty;
		}
		if (this.mLabelStoneCost != null)
		{
			this.mLabelStoneCost.text = stoneCountText;
		}
		if (this.mLabelStoneCountOnPanel != null)
		{
			this.mLabelStoneCountOnPanel.text = stoneCountText;
		}
	}

	/// <summary>
	/// This mirrors OnNextAddPropChanged, except that labels past the end of the list are emptied
	/// without being recolored, and no lock count is applied.
	/// </summary>
	private void OnCurrentAddPropChanged()
	{
		GameItem currentEnchantItem = Singleton<PolishInventoryManager>.GetInstance().GetCurrentEnchantItem();
		List<string> currentPropStrs = null;
		if (currentEnchantItem != null && currentEnchantItem.baseItem != null)
		{
			currentPropStrs = Singleton<PolishInventoryManager>.GetInstance().GetCurrentEnchantProps();
		}
		if (currentPropStrs != null && currentPropStrs.Count != 0)
		{
			Color classColor = ItemCommonConf.GetClassColor(currentEnchantItem.baseItem.ItemClass);
			for (int i = 0; i < 10; i++)
			{
				if (currentPropStrs.Count > i)
				{
					if (this.mLabelCurrentProps[i] != null)
					{
						this.mLabelCurrentProps[i].color = classColor;
						this.mLabelCurrentProps[i].text = currentPropStrs[i];
					}
				}
				else if (this.mLabelCurrentProps[i] != null)
				{
					this.mLabelCurrentProps[i].text = string.Empty;
				}
			}
		}
		else
		{
			for (int j = 0; j < 10; j++)
			{
				if (this.mLabelCurrentProps[j] != null)
				{
					this.mLabelCurrentProps[j].text = string.Empty;
				}
			}
		}
	}

	/// <summary>
	/// The name label uses the item tooltip with the shared name filter. The level label shows the
	/// item's userMinLevel.
	/// </summary>
	private void OnItemIndexChanged()
	{
		GameItem currentEnchantItem = Singleton<PolishInventoryManager>.GetInstance().GetCurrentEnchantItem();
		if (currentEnchantItem == null || currentEnchantItem.baseItem == null)
		{
			if (this.mLabelItemName != null)
			{
				this.mLabelItemName.text = string.Empty;
			}
			if (this.mLabelItemLevel != null)
			{
				this.mLabelItemLevel.text = string.Empty;
			}
		}
		else
		{
			if (this.mLabelItemName != null)
			{
				this.mLabelItemName.text = currentEnchantItem.GetTooltip(UIPolishPcEx.mItemNameToolTipFilter, false);
			}
			if (this.mLabelItemLevel != null)
			{
				this.mLabelItemLevel.text = currentEnchantItem.baseItem.userMinLevel.ToString();
			}
		}
	}

	/// <summary>
	/// The stone name comes from slot 101 and uses the same tooltip filter as the item name.
	/// </summary>
	private void OnStoneIndexChanged()
	{
		GameItem enchantItem = Singleton<PolishInventoryManager>.GetInstance().GetEnchantItem(101U);
		if (enchantItem == null || enchantItem.baseItem == null)
		{
			if (this.mLabelStoneName != null)
			{
				this.mLabelStoneName.text = string.Empty;
			}
		}
		else if (this.mLabelStoneName != null)
		{
			this.mLabelStoneName.text = enchantItem.GetTooltip(UIPolishPcEx.mItemNameToolTipFilter, false);
		}
	}

	/// <summary>
	/// A missing item or a rolled score of 0 resets both score labels to "0" and hides the
	/// difference and tip labels. Otherwise the difference is the rolled score minus the current
	/// weight. Example: weight 1200 and rolled score 1350 give "+150" in green with the higher tip.
	/// A rolled score of 1100 gives "-100" in red with the lower tip. Equal scores give "--" in
	/// white. The difference and tip labels are updated only when mRLEquipScoreNext exists.
	/// </summary>
	private void OnEquipScoreChanged()
	{
		int nextPropBattleScore = Singleton<PolishInventoryManager>.GetInstance().GetNextPropBattleScore();
		GameItem currentEnchantItem = Singleton<PolishInventoryManager>.GetInstance().GetCurrentEnchantItem();
		if (currentEnchantItem == null || nextPropBattleScore == 0)
		{
			if (this.mRLEquipScore != null)
			{
				this.mRLEquipScore.text = "0";
			}
			if (this.mRLEquipScoreNext != null)
			{
				this.mRLEquipScoreNext.text = "0";
			}
			if (this.mRLScoreDiff != null)
			{
				this.mRLScoreDiff.gameObject.SetActive(false);
			}
			if (this.mRLSH != null)
			{
				this.mRLSH.gameObject.SetActive(false);
			}
		}
		else
		{
			if (this.mRLEquipScore != null)
			{
				this.mRLEquipScore.text = currentEnchantItem.GetWeight().ToString();
			}
			if (this.mRLEquipScoreNext != null)
			{
				int scoreDiff = nextPropBattleScore - (int)currentEnchantItem.GetWeight();
				string scoreStyle = (scoreDiff >= 0) ? "TextAscend" : "TextDecrease";
				this.mRLEquipScoreNext.text = string.Format(UIPolishPcEx.styStrScoreWithColor, scoreStyle, nextPropBattleScore);
				if (this.mRLScoreDiff != null)
				{
					this.mRLScoreDiff.gameObject.SetActive(true);
					if (scoreDiff > 0)
					{
						this.mRLScoreDiff.text = "+";
						this.mRLScoreDiff.text += scoreDiff.ToString();
						this.mRLScoreDiff.color = Color.green;
					}
					else if (scoreDiff == 0)
					{
						this.mRLScoreDiff.text = "--";
						this.mRLScoreDiff.color = Color.white;
					}
					else
					{
						this.mRLScoreDiff.text = scoreDiff.ToString();
						this.mRLScoreDiff.color = Color.red;
					}
				}
				if (this.mRLSH != null)
				{
					this.mRLSH.gameObject.SetActive(true);
					this.mRLSH.color = Color.white;
					if (scoreDiff > 0)
					{
						this.mRLSH.text = UIPolishPcEx.PolishScoreHigherTip;
					}
					else if (scoreDiff == 0)
					{
						this.mRLSH.text = UIPolishPcEx.PolishScoreEqualTip;
					}
					else
					{
						this.mRLSH.text = UIPolishPcEx.PolishScoreLowerTip;
					}
				}
			}
		}
	}

	/// <summary>
	/// Slot 100 is swapped with 102 first, then slot 101 is swapped with 102, reusing targetIndex
	/// and changing only sourceIndex.index. Both fields of these struct locals are assigned before
	/// use, which C# requires. The swaps are requested even when mEnchantObj is null.
	/// </summary>
	public void OnHiding()
	{
		if (GameUIManager.instance.IsPanelVisible("PSl_Select"))
		{
			GameUIManager.instance.ShowWindow("PSl_Select", false, null);
		}
		GameUIManager.instance.ShowWindow("PEB_EquipBaptize", false, null);
		UIInventoryIndex sourceIndex;
		sourceIndex.gridtype = TInventory.Enchant_Bag;
		sourceIndex.index = 100;
		UIInventoryIndex targetIndex;
		targetIndex.gridtype = TInventory.Enchant_Bag;
		targetIndex.index = 102;
		Singleton<PolishInventoryManager>.GetInstance().WantSwapPolishItems(sourceIndex, targetIndex);
		sourceIndex.index = 101;
		Singleton<PolishInventoryManager>.GetInstance().WantSwapPolishItems(sourceIndex, targetIndex);
		if (this.mEnchantObj == null)
		{
			return;
		}
		this.mEnchantObj.SetActive(false);
	}

	/// <summary>
	/// When IsGuideUsed returns true, the guide window opens and guide flag 16 is set. Each refresh
	/// handler then runs once, so labels that no subscribed event feeds, such as the stone count,
	/// are brought up to date. mEffect is hidden so an effect left on from before does not show.
	/// </summary>
	public void OnDisplaying()
	{
		if (Singleton<UIUseFlag>.GetInstance().IsGuideUsed(GuideType.Xilian))
		{
			T3MsgHandle.MsgDebug.setGuide_Use(GuideType.Xilian);
			Singleton<StoryGuideManager>.GetInstance().ShowStoryGuideWindow(StoryGuideKey.xi_lian);
			Singleton<UIUseFlag>.GetInstance().setGuideUse(16);
		}
		GameUIManager.instance.ShowWindow("PEB_EquipBaptize", true, null);
		if (this.mEnchantObj == null)
		{
			return;
		}
		this.mEnchantObj.SetActive(true);
		this.OnEnchantableChanged();
		this.OnReadyReplaceChanged();
		this.OnCurrentAddPropChanged();
		this.OnNextAddPropChanged();
		this.OnItemIndexChanged();
		this.OnStoneIndexChanged();
		this.OnStoneCountChanged();
		this.OnEquipScoreChanged();
		this.OnPriceChanged();
		if (this.mEffect != null)
		{
			this.mEffect.SetActive(false);
		}
	}

	/// <summary>
	/// The window can drop slightly below 0. Every check uses "&gt; 0f", so a negative value counts
	/// as expired.
	/// </summary>
	private void Update()
	{
		if (this.HasRightToPlayFx > 0f)
		{
			this.HasRightToPlayFx -= Time.deltaTime;
		}
	}

	/// <summary>
	/// The effect object is shown, and CountDownManager is asked to call StopEffect after 0.4
	/// seconds of Unity time.
	/// </summary>
	private void PlayEffect()
	{
		if (this.mEffect != null)
		{
			this.mEffect.SetActive(true);
			Singleton<CountDownManager>.GetInstance().RegisterCountDown(0.4f, null, new CountDownManager.OnTimeUp(this.StopEffect), CountDownManager.TimeChangeType.Second, 0f, CountDownManager.TimeType.UnityEngineTime);
		}
	}

	private void StopEffect()
	{
		if (this.mEffect != null)
		{
			this.mEffect.SetActive(false);
		}
	}

	private const int PropsCountMax = 10;

	/// <summary>
	/// Holds the seconds left in which a rolled-property refresh may play the effect. SendEnchant
	/// sets it to 3, Update decrements it, and playing the effect resets it to 0.
	/// </summary>
	private float HasRightToPlayFx;

	private ExUIButton btnGiveMeNextProp;

	private ExUIButton btnReplace;

	/// <summary>
	/// A reusable buffer used only by Awake to build the label paths. OnRemove sets it to null.
	/// </summary>
	private StringBuilder builder = new StringBuilder(50);

	/// <summary>
	/// Entry i holds the label found at "l1" followed by i + 1, or null if none was found.
	/// OnCurrentAddPropChanged fills these from the item's current properties.
	/// </summary>
	private UILabel[] mLabelCurrentProps = new UILabel[10];

	/// <summary>
	/// Entry i holds the label at "l2" followed by i + 1, and shows the rolled properties that a
	/// replace would apply.
	/// </summary>
	private UILabel[] mLabelNextProps = new UILabel[10];

	private ExUIRichLabel mLabelItemName;

	private ExUIRichLabel mLabelStoneName;

	private UILabel mLabelItemLevel;

	private ExUIRichLabel mLabelStoneCost;

	private ExUIRichLabel mLabelStoneCountOnPanel;

	private ExUIRichLabel mRLEquipScore;

	private ExUIRichLabel mRLEquipScoreNext;

	private ExUIRichLabel mRLScoreDiff;

	private ExUIRichLabel mRLSH;

	private ExUIRichLabel mRLPrice;

	private ExUIRichLabel mRLZQ;

	private ExUIRichLabel mLabReplacePrice;

	private GameObject mEnchantObj;

	/// <summary>
	/// The effect object under the equipment slot. PlayEffect shows it, and StopEffect and
	/// OnDisplaying hide it.
	/// </summary>
	private GameObject mEffect;
}
