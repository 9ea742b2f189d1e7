/*
 * Runs the vitalize panel. Init looks up labels, buttons and the item slot by child path under the
 * given object. It hooks the slot's change handlers and subscribes to price, success-ratio and
 * riches events, and Release undoes exactly those three subscriptions. Most handlers read fresh
 * values from PolishInventoryManager each time rather than caching them. The exceptions are the
 * battle-score comparison, which keeps the last item and score, and one shared StringBuilder.
 * Clicking the vitalize button asks VItemManager to confirm the consumption, and its callback
 * sends the request and plays a short effect.
 */
using System.Text;
using UnityEngine;

using FenteDex;
using Common;
using GalsaTix;

public class VitalizePanelPc
{

    //------------------------------------------------------------------------------------
    public static float HasChanceToCompare = 0F;
    //------------------------------
    private const string styPrice = "<S={0}>{1}/{2}</S>";
    
    /// <summary>
    /// The equal case carries an empty style, while the increase and decrease formats take the
    /// style name as {0}; OnBattleScoreChanged passes "TextAscend" or "TextDecrease" there.
    /// </summary>
    private const string styBatScoEqu = "<S=>{0}</S>";
    private const string styBatScoInc = "<S={0}>{1}</S>";
    private const string styBatScoDec = "<S={0}>{1}</S>";

    // 物理、魔法攻击
    private const string styAtkProp = "<A=0>{0} {1}-{2}</A>";
    // 其它属性
    private const string styComProp = "<A=0>{0} {1}</A>";

    /// <summary>
    /// Comparison forms of the two property formats: the old value(s) come first, then an arrow and
    /// the new value(s) wrapped in the style tag given as {3} or {2}.
    /// </summary>
    private const string styAtkPropComp = "<A=0>{0} {1}-{2}<S={3}>→{4}-{5}</S></A>";
    private const string styComPropComp = "<A=0>{0} {1}<S={2}>→{3}</S></A>";
    
    //------------------------------

    private GameObject parent;

    private GameObject mPriceAndRatioParent;

    private GameObject mRatioObj;
    private GameObject mVitalizeLevelObj;
    private GameObject mTotalIncObj;
    private GameObject mCurrentSoulIncObj;

    private ExUIRichLabel mItemNameLabel;
    private UILabel mLabelItemLevel;
    private ExUIRichLabel mLabvitalizeLevel;
    private ExUIRichLabel mLabStoneName;
    private ExUIRichLabel mLabStoneCountOnPanel;

    private ExUIRichLabel mLabPrice;
    private ExUIRichLabel mLabZQ;

    private ExUIRichLabel mLabTotalInc;
    private ExUIRichLabel mLabBattleScore;
    private ExUIRichLabel mLabCurrentSoulInc;
    private ExUIRichLabel mLabStoneCount;
    private UILabel mLabOwnMoney;
    private UILabel mLabRatio;
    private ExUIRichLabel mLabTip;
    /// <summary>
    /// One label per static-property row, sized to the same maximum that GetStaticPropStrings
    /// fills; entries stay null when the matching row object is not found.
    /// </summary>
    private ExUIRichLabel[] mLabStaticPreoperty = new ExUIRichLabel[ItemStaticProperty.StaticPropertyNumMax];
    
    private ExUIButton mBtnVitalzie;
    private ExUIButton mBtnWantIncStone;
    private ExUIButton mBtnWantDecStone;

    /// <summary>
    /// Bound in Init to Vitalize_Bag index 100; the lucky stone is read separately from index 101
    /// by OnStoneIndexChanged.
    /// </summary>
    private UIPolishItem itemCurrentVitalize;
    private UIPolishItem itemCurrentLuckyStone;
    /// <summary>
    /// Shared by OnSuccessRatioChanged and GetStaticPropStrings; each caller resets Length to 0
    /// before appending, so output from one call never leaks into the next.
    /// </summary>
    private StringBuilder builder = new StringBuilder(256);
    private string stoneCostCountFromServer = string.Empty;
    private GameObject mEffect;
    /// <summary>
    /// mLastItem and mLastBattleScore hold the baseline OnBattleScoreChanged compares against; they
    /// reset when the slot empties or a different item instance appears.
    /// </summary>
    private GameItem mLastItem;
    private uint mLastBattleScore;

    public void Init(GameObject go)
    {
        // Reset before the null check, so even a call with no root object clears the score
        // baseline.
        mLastBattleScore = 0;
        if (go == null)
        {
            return;
        }
        parent = go;


        GameObject go1 = ObjectCommon.GetChild(go, "it1");
        if (go1 != null)
        {

            itemCurrentVitalize = go1.GetComponent<UIPolishItem>();
            if (itemCurrentVitalize == null)
            {
                itemCurrentVitalize = go1.AddComponent<UIPolishItem>();
            }
            GameObject bt = ObjectCommon.GetChild(go1, "b1");
            itemCurrentVitalize.SetClickDelegate(bt);
            GameObject ss3 = ObjectCommon.GetChild(go1, "ss3");
            if (ss3 != null)
            {
                itemCurrentVitalize.spirteIcon = ss3.GetComponent<UISlicedSprite>();
            }
            itemCurrentVitalize.qualityIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(go1, "ss2");
            if (itemCurrentVitalize.qualityIcon != null)
            {
                // Only the z coordinate is changed (to -7); x and y keep the position given in the
                // layout.
                Vector3 localPos = itemCurrentVitalize.qualityIcon.transform.localPosition;
                localPos.z = -7;
                itemCurrentVitalize.qualityIcon.transform.localPosition = localPos;
            }
            itemCurrentVitalize.mSelectItemTypeName = UIItemSelect.TItemSelectType.Vitalize.ToString();
            GameObject se = ObjectCommon.GetChild(go1, "se");
            if (se != null)
            {
                itemCurrentVitalize.mSpriteEquiped = se.GetComponent<UISlicedSprite>();
            }
            mEffect = ObjectCommon.GetChild(go1, "effect");
            itemCurrentVitalize.AddImmuneLock(ItemLockState.Vitalizing);
            // The slot is pointed at its bag index and flushed before the handlers are registered,
            // so that initial fill does not go through them.
            itemCurrentVitalize.ChangeIndex(TInventory.Vitalize_Bag, 100);
            itemCurrentVitalize.ForceFlushItem();

            itemCurrentVitalize.RegisterIndexChangedHandle(OnIndexPropChanged);
            // Two property-changed handlers are registered on the same slot: one rewrites the
            // name, level and stat labels, the other updates the battle-score comparison.
            itemCurrentVitalize.RegisterPropChangedHandle(OnItemPropChanged);
            itemCurrentVitalize.RegisterPropChangedHandle(OnBattleScoreChanged);


        }

        GameObject go2 = ObjectCommon.GetChild(go, "equip/rl1");
        if (go2 != null)
        {
            mItemNameLabel = go2.GetComponent<ExUIRichLabel>();
        }


        go2 = ObjectCommon.GetChild(go, "equip/l3");
        if (go2 != null)
        {
            mVitalizeLevelObj = go2;
            mLabelItemLevel = go2.GetComponent<UILabel>();
        }

        go2 = ObjectCommon.GetChild(go, "prop/rl1");
        if (go2 != null)
        {
            mLabStoneName = go2.GetComponent<ExUIRichLabel>();
        }

        go2 = ObjectCommon.GetChild(go, "prop/rl2");
        if (go2 != null)
        {
            mLabStoneCountOnPanel = go2.GetComponent<ExUIRichLabel>();
        }

        for (int i = 0; i < ItemStaticProperty.StaticPropertyNumMax; ++i)
        {
            // Searches the root's parent, not the root, for rows named sx1, sx2 and so on
            // (1-based), so go must have a parent transform here.
            Transform static_property = go.transform.parent.FindChild(string.Format("sx{0}/rl1", (i + 1)));
            if(static_property != null)
            {
                mLabStaticPreoperty[i] = static_property.gameObject.GetComponent<ExUIRichLabel>();
            }
        }

        // 获取当前精炼需要花费的真气值
        mLabZQ = ObjectCommon.GetChildComponent<ExUIRichLabel>(parent, "l3");
        // 获取当前精炼需要花费的铜钱数量
        mLabPrice = ObjectCommon.GetChildComponent<ExUIRichLabel>(parent, "rl6");

        // These lookups use unprefixed names under go; GetChild decides how "rl1" is matched,
        // which is separate from the "equip/rl1" and "prop/rl1" lookups above.
        GameObject goInc = ObjectCommon.GetChild(go, "rl1");
        if (goInc != null)
        {
            mTotalIncObj = goInc;
            mLabTotalInc = goInc.GetComponent<ExUIRichLabel>();
        }

        goInc = ObjectCommon.GetChild(go, "rl4");
        if (goInc != null)
        {
            mLabBattleScore = goInc.GetComponent<ExUIRichLabel>();
        }


        mLabRatio = ObjectCommon.GetChildComponent<UILabel>(go, "l7");

        mLabTip = ObjectCommon.GetChildComponent<ExUIRichLabel>(go, "tip/rl1");
        if (mLabTip != null)
        {
            // The tip text is set once here and is never refreshed by the display handlers.
            mLabTip.text = StringManagerParser.instance().GetStaticStringVal("vitalize_tip");
        }

        GameObject goBtn = ObjectCommon.GetChild(go, "b_zhuling");
        if (goBtn != null)
        {
            mBtnVitalzie = goBtn.GetComponent<ExUIButton>();
            if (mBtnVitalzie != null)
            {
                // Added with += here, while the help button below assigns with =, replacing any
                // handler already attached.
                mBtnVitalzie.OnButtonClick += OnVitalizeBtnClicked;
            }
        }
        ExUIButton btnHelp = ObjectCommon.GetChildComponent<ExUIButton>(go, "b_help");
        if (btnHelp != null)
        {
            btnHelp.OnButtonClick = OnHelpBtnClick;
        }

        // Each of these three subscriptions must be matched in Release; the slot and button
        // handlers are not removed there.
        PolishInventoryManager.GetInstance().RegisterVitalizePriceChanged(OnPriceChanged);
        PolishInventoryManager.GetInstance().RegisterVitalizeSuccessRatioChanged(OnSuccessRatioChanged);
        ClientEventManager.GetInstance().AddProcessFunction(GameEventID.GERichesChanged, OnRichesChanged);
        // Fills the item labels immediately, so the panel shows the current item without waiting
        // for a change event.
        OnItemPropChanged();
    }

    public void Release()
    {
        PolishInventoryManager.GetInstance().UnRegisterVitalizePriceChanged(OnPriceChanged);
        PolishInventoryManager.GetInstance().UnRegisterVitalizeSuccessRatioChanged(OnSuccessRatioChanged);
        ClientEventManager.GetInstance().RemoveProcessFunction(GameEventID.GERichesChanged, OnRichesChanged);
    }

    /// <summary>
    /// Only LingQi changes matter, because the zhenqi cost label is compared against LingQi riches.
    /// If the event has no type parameter, the TRichesCount default makes this return early.
    /// </summary>
    private void OnRichesChanged(ClientEvent eve)
    {
        Common.TRichesType type = Common.TRichesType.TRichesCount;
        eve.GetParameter<Common.TRichesType>(ref type, 0);
        if (type != Common.TRichesType.LingQi)
        {
            return;
        }
        OnPriceChanged();
    }

	/// <summary>
	/// Shows the ratio as a percentage only while an item is in the vitalize slot; with no item the
	/// label is cleared even if a ratio is stored.
	/// </summary>
	public void OnSuccessRatioChanged()
    {
        if(mLabRatio == null)
        {
            return;
        }
        int ratio = PolishInventoryManager.GetInstance().GetSoulActiveRatioData();
		GameItem item = PolishInventoryManager.GetInstance().GetCurrentVitalizeItem();

		if(item != null)
		{
            builder.Length = 0;
            mLabRatio.text = builder.AppendFormat("{0}%", ratio).ToString();
		}
        else
        {
            mLabRatio.text = string.Empty;
        }

    }

    /// <summary>
    /// Refreshes the copper-price label and the zhenqi-cost label. Each one turns red when the
    /// player holds less than the cost.
    /// </summary>
    public void OnPriceChanged()
    {
		
		if(mLabPrice != null)
        {
			
            int vitalizePrice = 0;
            T3MoneyType moneyType = T3MoneyType.NB_MoneyType;
            bool ret = PolishInventoryManager.GetInstance().GetVitalizePrice(ref moneyType, ref vitalizePrice);
			
            // A failed price lookup is treated as price 0. The label then goes blank and stays
            // white unless the money value is negative.
            if(!ret)
            {
                vitalizePrice = 0;
            }
			

            int moneyval = MoneyManger.GetInstance().GetMoneyValue(moneyType);
			
            // For example, a price of 500 becomes "500" followed by the inline copper icon markup;
            // zero or negative shows nothing.
            mLabPrice.text = vitalizePrice <= 0 ? string.Empty : vitalizePrice.ToString() + "<I=1,30,30>#item_1:tongqian</I>";
			
            if(vitalizePrice > moneyval)
            {
                mLabPrice.color = Color.red;
            }
            else
            {
                mLabPrice.color = Color.white;

            }
			
			
        }

        if (mLabZQ != null)
        {
			int vitazqcost = PolishInventoryManager.GetInstance().GetVitaZQCost();
            mLabZQ.text = vitazqcost <= 0 ? string.Empty : vitazqcost.ToString() + "<I=1,30,30>#item_1:zhenqi</I>";
            int zhenqi = 0;
            // Riches are read only when entity 0 is a UserEntity. Otherwise zhenqi stays 0, so any
            // positive cost turns the label red.
            UserEntity user = EntityManager.GetInstance().GetEntity(0) as UserEntity;
            if (user != null)
            {
                zhenqi = Riches.GetInstance().GetRiches(TRichesType.LingQi);
            }
			
            if(vitazqcost > zhenqi)
            {
                mLabZQ.color = Color.red;
            }
            else
            {
                mLabZQ.color = Color.white;

            }
        }
    }

    /// <summary>
    /// The price itself is not shown here. The lookup is only used to learn which money type to
    /// display, and on failure moneyType keeps the NB_MoneyType value passed in.
    /// </summary>
    public void OnMoneyChanged()
    {
        int vitalizePrice = 0;
        T3MoneyType moneyType = T3MoneyType.NB_MoneyType;
        bool ret = PolishInventoryManager.GetInstance().GetVitalizePrice(ref moneyType, ref vitalizePrice);
        if (!ret)
        {
            vitalizePrice = 0;
        }

        int moneyval = MoneyManger.GetInstance().GetMoneyValue(moneyType);
        if (mLabOwnMoney != null)
        {
            mLabOwnMoney.text = moneyval.ToString();
        }
    }

    /// <summary>
    /// Colours the battle score against the last value seen for the same item instance. For
    /// example, if the last score is 120 and the new one is 135, the score shows in TextAscend. A
    /// newly selected item shows its score unstyled and becomes the new baseline.
    /// </summary>
    public void OnBattleScoreChanged()
    {
        if (mLabBattleScore == null)
        {
            return;
        }
        GameItem currentitem = PolishInventoryManager.GetInstance().GetCurrentVitalizeItem();

        if (currentitem == null)
        {
            mLabBattleScore.text = string.Empty;
            mLastBattleScore = 0;
            mLastItem = null;
            return;
        }
        // Reference identity, not item equality, decides whether this is the same item, so a
        // replaced object with equal data counts as a new item.
        if (ReferenceEquals(mLastItem, currentitem))
        {
            uint battleScore = currentitem.GetWeight();

            if (mLastBattleScore < battleScore)
            {
                mLabBattleScore.text = string.Format(styBatScoInc, "TextAscend", battleScore);
            }
            else if (mLastBattleScore > battleScore)
            {
                mLabBattleScore.text = string.Format(styBatScoDec, "TextDecrease", battleScore);
            }
            else
            {
                mLabBattleScore.text = string.Format(styBatScoEqu, battleScore);
            }
            mLastBattleScore = battleScore;
        }
           
        else
        {
            mLabBattleScore.text = string.Format(styBatScoEqu, currentitem.GetWeight());
            mLastItem = currentitem;

            mLastBattleScore = currentitem.GetWeight();
        }
        
    }

    /// <summary>
    /// Refreshes every section in turn when the panel is shown and hides any leftover effect; it
    /// does nothing if Init never received a root object.
    /// </summary>
    public void OnDisPlaying()
    {
        if(parent != null)
        {
            OnItemPropChanged();
            OnMoneyChanged();
            OnPriceChanged();
            OnSuccessRatioChanged();
            ItemSoul itemSoul = null;
            PolishInventoryManager.GetInstance().GetSelectedSoul(ref itemSoul);
            FlushCurrentSoulUI(itemSoul);
            OnBattleScoreChanged();
            OnStoneIndexChanged();
            if(mEffect != null)
            {
                mEffect.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Only deactivates the root; event subscriptions stay active until Release is called.
    /// </summary>
    public void OnHiding()
    {
        if(parent != null)
        {
            parent.SetActive(false);
        }
    }
    
    
	/// <summary>
	/// Shows the soul bonus percentage only when the value is non-zero and the state is NoSoul or
	/// Full; otherwise it hides it. A null soul leaves the display unchanged.
	/// </summary>
	public void FlushCurrentSoulUI(ItemSoul itemSoul)
	{
		if(itemSoul != null)
		{
            // Any state other than NoSoul or Full hides the bonus, whatever its value.
            if (itemSoul.GetValue() == 0 || ((itemSoul.GetState() != TItemSoulState.NoSoul) && (itemSoul.GetState() != TItemSoulState.Full)))
			{
				if(mCurrentSoulIncObj != null)
				{
					mCurrentSoulIncObj.SetActive(false);
				}
			}
			else
			{
				if(mCurrentSoulIncObj != null)
				{
					mCurrentSoulIncObj.SetActive(true);
					if(mLabCurrentSoulInc != null)
					{	
						mLabCurrentSoulInc.text = string.Format("{0}%", itemSoul.GetValue());
					}
				}
			}
		}
	}

    /// <summary>
    /// Does nothing without an item in the slot. Otherwise it asks VItemManager to confirm the
    /// zhenqi consumption, with SendVitalize as the continuation.
    /// </summary>
    private void OnVitalizeBtnClicked()
    {
        GameItem tmpitem = PolishInventoryManager.GetInstance().GetCurrentVitalizeItem();
        if(tmpitem == null)
        {
            return;
        }

        int needZQ = PolishInventoryManager.GetInstance().GetVitaZQCost();
        int soulslotindex = PolishInventoryManager.GetInstance().GetVitalizeSelectedSoul();
        // The consume function is chosen by offsetting Vitalize1 by the selected soul slot index,
        // so slot 2 maps to Vitalize1 + 2. This relies on those enum values being consecutive.
        TConsumeFunction consumefuc = (TConsumeFunction)((int)TConsumeFunction.Vitalize1 + soulslotindex);
        VItemManager.GetInstance().WantConsume(consumefuc, needZQ, SendVitalize);
    }

    private void SendVitalize()
    {
        // 设置Fx播放缓冲
        ItemSoulBallPc.HasChanceToShowFx = 2;
        // Both counters are set before the request goes out, so they are already in place whenever
        // the result comes back.
        HasChanceToCompare = 2;
        // 发送精炼物品的消息
        PolishInventoryManager.GetInstance().WantVitalizeItem();

        // The effect plays right after the request is sent, without waiting for the server reply.
        PlayEffect();
    }

    private void OnHelpBtnClick()
    {
        StoryGuideManager.GetInstance().ShowStoryGuideWindow(StoryGuideKey.zhu_ling);
    }     

	/// <summary>
	/// Registered as the slot's index-changed handler in Init; it currently has no body.
	/// </summary>
	private void OnIndexPropChanged()
	{
	
	}


    /// <summary>
    /// Rebuilds the item section from the current vitalize item: name, required level, total
    /// enchant percentage and the scaled static-property rows. With no item, it clears or hides
    /// each of them.
    /// </summary>
    private void OnItemPropChanged()
    {

        GameItem item = PolishInventoryManager.GetInstance().GetCurrentVitalizeItem();
        
        if(item == null)
        {
            if(mItemNameLabel != null)
            {
                mItemNameLabel.text = string.Empty;
            }
            if(mVitalizeLevelObj != null)
            {
                mVitalizeLevelObj.SetActive(false);
            }
            if(mLabelItemLevel != null)
            {
                mLabelItemLevel.text = string.Empty;
            }
            if(mTotalIncObj != null)
            {
                mTotalIncObj.SetActive(false);
            }

            for (int i = 0; i < ItemStaticProperty.StaticPropertyNumMax; ++i)
            {
                if (mLabStaticPreoperty[i] != null)
                {
                  mLabStaticPreoperty[i].text = string.Empty;  
                }
            }

        }
        else
        {
            if(mItemNameLabel != null)
            {
                mItemNameLabel.text = item.GetTooltip(UIPolishPcEx.mItemNameToolTipFilter);
            }
            if(mVitalizeLevelObj != null)
            {
                mVitalizeLevelObj.gameObject.SetActive(true);
            }
            if(mLabelItemLevel != null)
            {
                mLabelItemLevel.text = item.baseItem.userMinLevel.ToString();
            }
            // The enchant value is shown directly as a percentage; 35 displays as "35%".
            // GetStaticPropStrings uses the same value to scale the stats.
            int vitalizeField = item.GetEnchantValue();

            if (mTotalIncObj != null)
            {
                mTotalIncObj.SetActive(true);
            }
            if (mLabTotalInc != null)
            {
				mLabTotalInc.text = string.Format("{0}%", vitalizeField);
			}			
			string[] tmpStaticProp = null;
			tmpStaticProp = GetStaticPropStrings(item);
			if(tmpStaticProp != null)
			{
                for (int i = 0; i < ItemStaticProperty.StaticPropertyNumMax; ++i)
				{
					if(mLabStaticPreoperty[i] != null)
					{	
                        // Null entries are skipped, but empty strings are written, which clears
                        // rows beyond the item's property count.
                        if (tmpStaticProp[i] == null)
                        {
                            continue;
                        }
						mLabStaticPreoperty[i].text = tmpStaticProp[i];
					}
				}
			}
        }
    }

    /// <summary>
    /// Writes the same stone-count text to both stone labels. A count of 0 or less shows nothing.
    /// Otherwise the text is styled TextAscend when the stock covers the cost (for example 5
    /// against 5) and TextDecrease when it does not (3 against 5).
    /// </summary>
    public void OnStoneCountChanged()
    {
        int count = PolishInventoryManager.GetInstance().GetVitaTotalStoneCount();
        int costCount = PolishInventoryManager.GetInstance().GetVitaWantCostStoneCount();
        string text = string.Empty;
        if (count <= 0)
        {
            text = string.Empty;
        }
        else if(count >= costCount)
        {
            text = string.Format(UIPolishPcEx.styStrStoneCount, "TextAscend", count, costCount);
        }
        else
        {
            text = string.Format(UIPolishPcEx.styStrStoneCount, "TextDecrease", count, costCount);
        }
        if(mLabStoneCount != null)
        {
            mLabStoneCount.text = text;
        }
        if (mLabStoneCountOnPanel != null)
        {
            mLabStoneCountOnPanel.text = text;
        }
    }


    public void OnStoneIndexChanged()
    {
        // Reads the lucky stone from vitalize-bag index 101, next to the item slot's index 100,
        // and shows its name tooltip or clears the label.
        GameItem stone = PolishInventoryManager.GetInstance().GetVitalzieItem(101u);
        if(stone == null)
        {
            if(mLabStoneName != null)
            {
                mLabStoneName.text = string.Empty;
            }
        }
        else
        {
            if(mLabStoneName != null)
            {
                mLabStoneName.text = stone.GetTooltip(UIPolishPcEx.mItemNameToolTipFilter);
            }
        }
    }


    public void OnCountLabTextChanged(string text)
    {
        if(text != stoneCostCountFromServer)
        {
        }
    }

    /// <summary>
    /// Shows the effect and registers a 0.4-second countdown that calls StopEffect; each call
    /// registers its own countdown.
    /// </summary>
    public void PlayEffect()
    {
        if(mEffect != null)
        {
            mEffect.SetActive(true);
            CountDownManager.GetInstance().RegisterCountDown(0.4f, null, StopEffect, CountDownManager.TimeChangeType.Second);
        }
    }
    
    public void StopEffect()
    { 
        if(mEffect != null)
        {
            mEffect.SetActive(false);
        }
    }

    /// <summary>
    /// Returns one display string per static-property row, every entry defaulting to empty, so
    /// callers never receive null. Stats are scaled as base * (100 + enchant) / 100 with integer
    /// division. An oldEnchatValue of -1 means no comparison. Any other value produces "old→new"
    /// text; the panel's own caller uses only the default.
    /// </summary>
    private string[] GetStaticPropStrings(GameItem item, int oldEnchatValue = -1)
    {
        string[] resStr = new string[ItemStaticProperty.StaticPropertyNumMax];
        for (int i = 0; i < ItemStaticProperty.StaticPropertyNumMax; ++i)
        {
            resStr[i] = string.Empty;
        }

        // A missing item, base item or static-property set yields the all-empty array rather than
        // null.
        if(item == null || item.baseItem == null)
        {
            return resStr;
        }
        ItemStaticProperty itemStaticProp = item.GetStaticProp();
        if(itemStaticProp == null)
        {
            return resStr;
        }

        builder.Length = 0;

        int enchatValue = item.GetEnchantValue();

        // Weapons and rings show only physical and magic attack ranges. Magic attack goes in row 1
        // when physical attack took row 0, otherwise in row 0.
        if (ItemTypeSupport.IsWeapon(item.baseItem.m_ItemType) || item.baseItem.m_ItemType == TItemType.Ring)
        {
            ItemStaticProperty.AtkValue phyAtkValue = itemStaticProp.GetPhyAtkValue();
            ItemStaticProperty.AtkValue magAtkValue = itemStaticProp.GetMagAtkValue();
            if (oldEnchatValue == -1)
            {
                if (phyAtkValue != ItemStaticProperty.EmptyAtkValue)
                {


                    builder.AppendFormat(styAtkProp, StringManagerParser.instance().GetStaticStringVal("PhyAtk"),
                        phyAtkValue.Min * (100 + enchatValue) / 100, phyAtkValue.Max * (100 + enchatValue) / 100);
                    resStr[0] = builder.ToString();
                    
                    builder.Length = 0;
                }
                if (magAtkValue != ItemStaticProperty.EmptyAtkValue)
                {
                    builder.AppendFormat(styAtkProp, StringManagerParser.instance().GetStaticStringVal("MagAtk"),
                        magAtkValue.Min * (100 + enchatValue) / 100, magAtkValue.Max * (100 + enchatValue) / 100);
                    if (!string.IsNullOrEmpty(resStr[0]))
                    {
                        resStr[1] = builder.ToString();
                    }
                    else
                    {
                        resStr[0] = builder.ToString();
                    }
                    builder.Length = 0;
                }
            }
            else
            {
                // Equal old and new enchant counts as ascending. With old 10 and new 25, 80-120
                // renders as "88-132" then an arrow and "100-150" in TextAscend.
                string sty = oldEnchatValue <= enchatValue ? "TextAscend" : "TextDecrease";
                if (phyAtkValue != ItemStaticProperty.EmptyAtkValue)
                {
                    builder.AppendFormat(styAtkPropComp, StringManagerParser.instance().GetStaticStringVal("PhyAtk"),
                        phyAtkValue.Min * (100 + oldEnchatValue) / 100, phyAtkValue.Max * (100 + oldEnchatValue) / 100, sty,
                        phyAtkValue.Min * (100 + enchatValue) / 100, phyAtkValue.Max * (100 + enchatValue) / 100);
                    resStr[0] = builder.ToString();

                    builder.Length = 0;
                }
                if (magAtkValue != ItemStaticProperty.EmptyAtkValue)
                {
                    builder.AppendFormat(styAtkPropComp, StringManagerParser.instance().GetStaticStringVal("MagAtk"),
                        magAtkValue.Min * (100 + oldEnchatValue) / 100, magAtkValue.Max * (100 + oldEnchatValue) / 100, sty,
                        magAtkValue.Min * (100 + enchatValue) / 100, magAtkValue.Max * (100 + enchatValue) / 100);
                    if (!string.IsNullOrEmpty(resStr[0]))
                    {
                        resStr[1] = builder.ToString();
                    }
                    else
                    {
                        resStr[0] = builder.ToString();
                    }
                    builder.Length = 0;
                }
            }


        }
        else if (ItemTypeSupport.IsEquipment(item.baseItem.m_ItemType))
        {
            if (oldEnchatValue == -1)
            {
                int count = itemStaticProp.Count;
                for (int i = 0; i < ItemStaticProperty.StaticPropertyNumMax; ++i)
                {
                    if (i >= count)
                    {
                        resStr[i] = string.Empty;
                    }
                    else
                    {
                        builder.Length = 0;
                        ItemStaticPropertyModifierValue propvalue = itemStaticProp[i];
                        builder.AppendFormat(styComProp, propvalue.TranslateIDToShowName(),
                            propvalue.Modifier * (100 + enchatValue) / 100);
                        resStr[i] = builder.ToString();
                    }
                } 
            }
            else
            {
                int count = itemStaticProp.Count;
                string sty = oldEnchatValue <= enchatValue ? "TextAscend" : "TextDecrease";
                for (int i = 0; i < ItemStaticProperty.StaticPropertyNumMax; ++i)
                {
                    if (i >= count)
                    {
                        resStr[i] = string.Empty;
                    }
                    else
                    {
                        builder.Length = 0;
                        ItemStaticPropertyModifierValue propvalue = itemStaticProp[i];
                        // Same layout as the attack comparison, but with a single value on each
                        // side of the arrow, both scaled from the same base modifier.
                        builder.AppendFormat(styComPropComp, propvalue.TranslateIDToShowName(),
                            propvalue.Modifier * (100 + oldEnchatValue) / 100, sty,
                            propvalue.Modifier * (100 + enchatValue) / 100);
                        resStr[i] = builder.ToString();
                    }
                } 
            }
            
        }
        // Rows never written in the weapon or ring branch (row 1 without magic attack, and any
        // rows beyond it) keep their empty default.
        return resStr;
    }
}
