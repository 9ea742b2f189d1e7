/*
 * Drives an equipment appraisal panel. The player places an item in slot 100 and a stone in slot
 * 101 of the evaluate bag, pays to roll a new set of static properties, and may replace the
 * current set with the rolled one. PolishInventoryManager owns the item and property state; the
 * panel subscribes to its change callbacks in Awake and unsubscribes in OnRemove, and each handler
 * redraws its labels from the manager. During an evaluation, mIsEvaluating holds back the new
 * property and score text while a rotation and holo effect play. StopEffect2 then shows the
 * held-back text.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using FenteDex;

public class EvaluateInvPc : GameUIPanelBase
{
    #region 变量

    #region 常量
    /// <summary>
    /// Number of property rows per column (current, next and max); every label array below is sized
    /// by it and every redraw loop runs exactly this many times.
    /// </summary>
    private const int PropsCountMax = 4;
    #endregion

    #region 私有变量

    //播放效果所需要的点数大于0，就可以播放了
    private float HasRightToPlayFx = 0;
    #region  组件
    ExUIButton btnGiveMeNextProp;
    ExUIButton btnReplace;
    ExUIRichLabel mLabelItemName;
    ExUIRichLabel mLabelStoneName;
    UILabel mLabelItemLevel;
    ExUIRichLabel mRLEquipScore;
    ExUIRichLabel mRLEquioScoreNext;
    ExUIRichLabel mRLScoreDiff;
    ExUIRichLabel mRLSH;
    ExUIRichLabel mLabelStoneCost;
    ExUIRichLabel mLabelStoneCostOnPanel;
    ExUIRichLabel mRLPrice;
    ExUIRichLabel mRLZQ;
    GameObject mEvaluateObj;
    GameObject mEffect = null;
    ExTweenRotation mTweenRotation = null;
    #endregion

    //正在鉴定的时候，是不想看到数据变动的
    bool mIsEvaluating = false;
    //鉴定结果到而且，数据需要变动
    bool mIsNextStaticPropChanged = false;
    //鉴定结果到而且，属性评分需要变动
    bool mIsNextScoreChange = false;
    UISprite mHoloSprite = null;
    /// <summary>
    /// Handle of the 0.4 second timer that hides mEffect; set in PlayEffect and cleared by
    /// StopEffect or cancelled in OnRemove.
    /// </summary>
    CountDownManager.CountDonwRegisterInfo effectCountDownInfo1 = null;
    /// <summary>
    /// Handle of the timer that ends the rotation and releases deferred text; it is non-null only
    /// while that animation runs, which OnNextStaticPropChanged checks to decide whether to flush
    /// immediately.
    /// </summary>
    CountDownManager.CountDonwRegisterInfo effectCountDownInfo2 = null;
    /// <summary>
    /// Shared scratch builder used only in Awake to compose child paths; its Length is reset before
    /// each use so paths don't accumulate.
    /// </summary>
    StringBuilder builder = new StringBuilder(50);
    UILabel[] mLabelCurrentProps = new UILabel[PropsCountMax];
    UILabel[] mLabelNextProps = new UILabel[PropsCountMax];
    UILabel[] mLabelCurrentScors = new UILabel[PropsCountMax];
    UILabel[] mLabelNextScors = new UILabel[PropsCountMax];
    UILabel[] mLabelMaxProps = new UILabel[PropsCountMax];
    /// <summary>
    /// Next-score text and diff text/colour computed by OnEquipScoreChanged; kept in fields so
    /// StopEffect2 can apply them after an evaluation animation ends.
    /// </summary>
    string mNextScoreStr = string.Empty;
    string mScoreDiffStr = string.Empty;
    Color mScoreDiffCol = Color.white;
    #endregion
    #endregion

    #region 系统函数
    /// <summary>
    /// Finds all child widgets under Anchor/Window/jd, wires the two item slots and the manager
    /// callbacks, then runs the refresh handlers once. If the window or jd object is missing it
    /// returns before any subscription is made.
    /// </summary>
    void Awake()
	{
        GameUIManager.SetUILayer(this.gameObject, Common.UILayerLevel.Level_2);
        GameObject winObj = ObjectCommon.GetChild(this.gameObject, "Anchor/Window", true);
        if (null == winObj)
        {
            return;
        }

        this.mEvaluateObj = ObjectCommon.GetChild(winObj, "jd", true);
        if (null == this.mEvaluateObj)
        {
            return;
        }
        // Child paths are looked up relative to mEvaluateObj; a missing child simply leaves that
        // field null, which every handler checks before use.
        GameObject child = ObjectCommon.GetChild(this.mEvaluateObj, "jd/in/b_jianding", true);
        if (null != child)
        {
            this.btnGiveMeNextProp = child.GetComponent<ExUIButton>();
            if (null != this.btnGiveMeNextProp)
            {
                this.btnGiveMeNextProp.OnButtonClick += BtnEvaluateClicked;
            }
        }

        child = ObjectCommon.GetChild(this.mEvaluateObj, "jd/in/b_tihuan", true);
        if (null != child)
        {
            this.btnReplace = child.GetComponent<ExUIButton>();
            if (null != this.btnReplace)
            {
                this.btnReplace.OnButtonClick += BtnReplaceEvaluateClicked;
            }
        }

        for (int i = 0; i < PropsCountMax; ++i)
        {
            this.builder.Length = 0;
            // Current property labels are l11 to l14; for i = 0 the builder produces
            // "jd/in/shuxing/l11".
            child = ObjectCommon.GetChild(this.mEvaluateObj, this.builder.AppendFormat("jd/in/shuxing/l1{0}", i + 1).ToString(), true);
            if (null != child)
            {
                this.mLabelCurrentProps[i] = child.GetComponent<UILabel>();
            }
        }

        for (int i = 0; i < PropsCountMax; ++i)
        {
            this.builder.Length = 0;
            child = ObjectCommon.GetChild(this.mEvaluateObj, this.builder.AppendFormat("jd/in/shuxing/l2{0}", i + 1).ToString(), true);
            if (null != child)
            {
                this.mLabelNextProps[i] = child.GetComponent<UILabel>();
            }
        }

        for (int i = 0; i < PropsCountMax; ++i)
        {
            this.builder.Length = 0;
            // The max-value labels share the l2 prefix with the next-property labels but start at
            // 5, so i = 0..3 gives l25 to l28 while the loop above used l21 to l24.
            child = ObjectCommon.GetChild(this.mEvaluateObj, this.builder.AppendFormat("jd/in/shuxing/l2{0}", i + 5).ToString(), true);
            if (null != child)
            {
                this.mLabelMaxProps[i] = child.GetComponent<UILabel>();
            }
        }

        this.mLabelItemName = ObjectCommon.GetChildComponent<ExUIRichLabel>(this.mEvaluateObj, "jd/in/equip/rl1");
        this.mLabelItemLevel = ObjectCommon.GetChildComponent<UILabel>(this.mEvaluateObj, "jd/in/equip/l3");
        this.mLabelStoneName = ObjectCommon.GetChildComponent<ExUIRichLabel>(this.mEvaluateObj, "jd/in/prop/rl1");
        this.mLabelStoneCostOnPanel = ObjectCommon.GetChildComponent<ExUIRichLabel>(this.mEvaluateObj, "jd/in/prop/rl2");
        child = ObjectCommon.GetChild(this.mEvaluateObj, "jd/in/rl4", true);
        if (null != child)
        {
            this.mRLEquipScore = child.GetComponent<ExUIRichLabel>();
        }
        child = ObjectCommon.GetChild(this.mEvaluateObj, "jd/in/rl5", true);
        if (null != child)
        {
            this.mRLEquioScoreNext = child.GetComponent<ExUIRichLabel>();
        }
        this.mRLScoreDiff = ObjectCommon.GetChildComponent<ExUIRichLabel>(this.mEvaluateObj, "jd/in/rl7");
        this.mRLSH = ObjectCommon.GetChildComponent<ExUIRichLabel>(this.mEvaluateObj, "jd/in/rl8");
        this.mRLZQ = ObjectCommon.GetChildComponent<ExUIRichLabel>(this.mEvaluateObj, "l3");
        this.mRLPrice = ObjectCommon.GetChildComponent<ExUIRichLabel>(this.mEvaluateObj, "l6");
        // Subscribed before the slot components are created; OnRemove unregisters this same
        // delegate, so the register and unregister lists must be kept matching.
        Singleton<PolishInventoryManager>.GetInstance().RegisterEvaluatePrice(OnPriceChanged);

        child = ObjectCommon.GetChild(this.mEvaluateObj, "jd/in/it1", true);
        if (null != child)
        {
            UIPolishItem scrollItem = null;
            GameObject clickObj = ObjectCommon.GetChild(child, "b1", true);
            if (null != clickObj)
            {
                // The appraised item lives at slot 100 of the evaluate bag; property and score
                // handlers are registered on this slot component so they rerun when its contents
                // change.
                scrollItem = child.AddComponent<UIPolishItem>();

                scrollItem.SetClickDelegate(clickObj);
                scrollItem.RegisterPropChangedHandle(OnCurrentStaticPropChanged);
                scrollItem.RegisterPropChangedHandle(OnEquipScoreChanged);
                scrollItem.RegisterIndexChangedHandle(OnItemIndexChanged);
                scrollItem.AddImmuneLock(Common.ItemLockState.Evaluate);
                scrollItem.ChangeIndex(Common.TInventory.Evaluate_Bag, 100);

                scrollItem.qualityIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(child, "ss4");
                if (null != scrollItem.qualityIcon)
                {
                    Vector3 pos = scrollItem.qualityIcon.transform.localPosition;
                    // Quality icon is moved to z = -7, the same depth used for the stone slot
                    // below.
                    pos.z = -7;
                    scrollItem.qualityIcon.transform.localPosition = pos;
                }
                GameObject icon = ObjectCommon.GetChild(child, "ss3", true);
                if (null != icon)
                {
                    scrollItem.spirteIcon = icon.GetComponent<UISlicedSprite>();
                    scrollItem.FlushIcon();
                }
                scrollItem.mSelectItemTypeName = UIItemSelect.TItemSelectType.Evaluate.ToString();
                GameObject select = ObjectCommon.GetChild(child, "se", true);
                if (null != select)
                {
                    scrollItem.mSpriteEquiped = select.GetComponent<UISlicedSprite>();
                }
                this.mEffect = ObjectCommon.GetChild(child, "effect", true);
            }
        }

        child = ObjectCommon.GetChild(this.mEvaluateObj, "jd/in/it2", true);
        if (null != child)
        {
            UIPolishItem stoneItem = null;
            GameObject clickObj = ObjectCommon.GetChild(child, "b1", true);
            if (null != clickObj)
            {
                stoneItem = child.AddComponent<UIPolishItem>();

                stoneItem.SetClickDelegate(clickObj);
                stoneItem.AddImmuneLock(Common.ItemLockState.Evaluate);
                // The stone uses slot 101; GetEvaluateItem(101) in the stone handlers reads the
                // same slot.
                stoneItem.ChangeIndex(Common.TInventory.Evaluate_Bag, 101);

                stoneItem.qualityIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(child, "ss4");
                if (null != stoneItem.qualityIcon)
                {
                    Vector3 pos = stoneItem.qualityIcon.transform.localPosition;
                    pos.z = -7;
                    stoneItem.qualityIcon.transform.localPosition = pos;
                }
                GameObject icon = ObjectCommon.GetChild(child, "ss3", true);
                if (null != icon)
                {
                    stoneItem.spirteIcon = icon.GetComponent<UISlicedSprite>();
                    stoneItem.FlushIcon();
                }
                GameObject children = ObjectCommon.GetChild(child, "l2", true);
                if (null != children)
                {
                    this.mLabelStoneCost = children.GetComponent<ExUIRichLabel>();
                }
                stoneItem.RegisterIndexChangedHandle(OnStoneIndexChanged);
            }
        }


        this.mTweenRotation = ObjectCommon.GetChildComponent<ExTweenRotation>(this.mEvaluateObj, "jd/in/shuxing/s2");
        this.mHoloSprite = ObjectCommon.GetChildComponent<UISprite>(this.mEvaluateObj, "jd/in/shuxing/s3");


        // These four manager callbacks and the riches event are all removed again in OnRemove.
        Singleton<PolishInventoryManager>.GetInstance().RegisterStaticPorpChanged(OnNextStaticPropChanged);
        Singleton<PolishInventoryManager>.GetInstance().RegisterEvaluateableChanged(this.OnEvaluateableChanged);
        Singleton<PolishInventoryManager>.GetInstance().RegisterEvaluateReadyReplaceChanged(this.OnEvaluateReadyReplaceChanged);
        Singleton<PolishInventoryManager>.GetInstance().RegisterEvaluateBattleScoreChanged(this.OnEquipScoreChanged);
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GERichesChanged, OnRichesChanged);

        // Initial draw so the panel reflects whatever the manager already holds before any change
        // event arrives.
        this.OnEvaluateableChanged();
        this.OnCurrentStaticPropChanged();
        this.OnNextStaticPropChanged();
        this.OnEquipScoreChanged();
	}
    public override void OnShow()
    {
        // Passes the polish and appraisal panel names to AutoHideWindow each time this panel is
        // shown.
        GameUIManager.instance.AutoHideWindow("PEP_EquipPolish", "PEA_EquipAppraisal");
    }
    public override void OnClose()
    {
    }
    public override void OnRemove()
    {
        // Pending countdowns are cancelled first so neither StopEffect nor StopEffect2 fires after
        // the references below are set to null.
        if (null != this.effectCountDownInfo1)
        {
            Singleton<CountDownManager>.GetInstance().CancleCountDown(ref this.effectCountDownInfo1);
        }
        if (null != this.effectCountDownInfo2)
        {
            Singleton<CountDownManager>.GetInstance().CancleCountDown(ref this.effectCountDownInfo2);
        }
        // Mirrors the subscriptions made in Awake; each registered handler is removed by the same
        // method reference.
        Singleton<PolishInventoryManager>.GetInstance().UnRegisterEvaluatePrice(OnPriceChanged);
        Singleton<PolishInventoryManager>.GetInstance().UnRegisterStaticPorpChanged(OnNextStaticPropChanged);
        Singleton<PolishInventoryManager>.GetInstance().UnRegisterEvaluateableChanged(this.OnEvaluateableChanged);
        Singleton<PolishInventoryManager>.GetInstance().UnRegisterEvaluateReadyReplaceChanged(this.OnEvaluateReadyReplaceChanged);
        Singleton<PolishInventoryManager>.GetInstance().UnRegisterEvaluateBattleScoreChanged(this.OnEquipScoreChanged);

        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GERichesChanged, OnRichesChanged);

        this.builder.Length = 0;
        this.builder = null;
        this.btnGiveMeNextProp = null;
        this.btnReplace = null;
        this.mLabelCurrentProps = null;
        this.mLabelNextProps = null;
        this.mLabelCurrentScors = null;
        this.mLabelNextScors = null;
        this.mLabelMaxProps = null;
        this.mLabelItemName = null;
        this.mLabelStoneName = null;
        this.mLabelItemLevel = null;
        this.mRLEquipScore = null;
        this.mRLEquioScoreNext = null;
        this.mRLScoreDiff = null;
        this.mRLSH = null;
        this.mLabelStoneCost = null;
        this.mLabelStoneCostOnPanel = null;
        this.mRLPrice = null;
        this.mRLZQ = null;
        this.mEvaluateObj = null;
        this.mEffect = null;
    }
    #endregion

    #region 自定义函数

    #region 按钮响应函数
    void BtnEvaluateClicked()
    {
        // The cost sent with the consume request is the same value OnPriceChanged shows in mRLZQ.
        int consumeCount = Singleton<PolishInventoryManager>.GetInstance().GetEvaluateZQCost();
        Common.TConsumeFunction consumeType = Common.TConsumeFunction.Evaluate;
        //这样写是因为你靠鉴定的那个界面会被关掉，这下面那个再申请就没用了。      
        Common.VoidDelegate consumeDelgate = this.SendEvaluate;
        // SendEvaluate is handed to WantConsume as the delegate to run for this consume request.
        Singleton<VItemManager>.GetInstance().WantConsume(consumeType, consumeCount, consumeDelgate, null, null);
    }
    void SendEvaluate()
    {
        // The flag is raised before the roll request so that a result raised during or after the
        // request is deferred by OnNextStaticPropChanged and OnEquipScoreChanged rather than drawn
        // at once.
        this.mIsEvaluating = true;
        Singleton<PolishInventoryManager>.GetInstance().WantRollNextStaticProps();
        // Opens a three-second window in which the returning result is allowed to trigger
        // PlayEffect.
        HasRightToPlayFx = 3;
    }
    void BtnReplaceEvaluateClicked()
    {
        // Enabling of this button follows OnEvaluateReadyReplaceChanged.
        Singleton<PolishInventoryManager>.GetInstance().WantReplaceNextStaticProps();
    }
    #endregion

    #region

    /// <summary>
    /// Only LingQi changes matter here, because that is the balance compared against the evaluate
    /// cost in OnPriceChanged; other riches types are ignored.
    /// </summary>
    void OnRichesChanged(ClientEvent eve)
    {
        Common.TRichesType type = Common.TRichesType.TRichesCount;
        eve.GetParameter(ref type, 0);
        if (type != Common.TRichesType.LingQi)
        {
            return;
        }
        OnPriceChanged();
    }

    /// <summary>
    /// Redraws the two price labels and colours each red when the player holds less than the cost.
    /// </summary>
    void OnPriceChanged()
    {
        if (null != mRLPrice)
        {
            int num = 0;
            T3MoneyType moneyType = T3MoneyType.NB_MoneyType;
            // Blank text when the manager reports no price; moneyType starts at NB_MoneyType, and
            // any value at or past it, or a non-positive amount, is also shown as blank.
            if (!Singleton<PolishInventoryManager>.GetInstance().GetEvaluatePrice(ref moneyType, ref num))
            {
                mRLPrice.text = string.Empty;
            }
            else if (moneyType >= T3MoneyType.NB_MoneyType || num <= 0)
            {
                mRLPrice.text = string.Empty;
            }
            else
            {
                mRLPrice.text = Singleton<MoneyManger>.GetInstance().GetPriceText(moneyType, num);
                int has = Singleton<MoneyManger>.GetInstance().GetMoneyValue(moneyType);
                // Example: price 500 with 300 held gives red text; 300 held against a price of 300
                // stays white.
                if (num > has)
                {
                    mRLPrice.color = Color.red;
                }
                else
                {
                    mRLPrice.color = Color.white;
                }
            }
        }

        if (null != mRLZQ)
        {
            int cost = Singleton<PolishInventoryManager>.GetInstance().GetEvaluateZQCost();
            // A cost of zero or less shows no text; otherwise the cost is prefixed to the
            // rich-text icon markup.
            mRLZQ.text = (cost <= 0) ? string.Empty : (cost + "<I=1,30,30>#item_1:zhenqi</I>");
            // has stays 0 when entity 0 is not a UserEntity, so any positive cost then shows red
            // while a zero cost stays white.
            int has = 0;
            UserEntity userEntity = Singleton<EntityManager>.GetInstance().GetEntity(0) as UserEntity;
            if (null != userEntity)
            {
                has = Singleton<Riches>.GetInstance().GetRiches(Common.TRichesType.LingQi);
            }
            if (cost > has)
            {
                mRLZQ.color = Color.red;
            }
            else
            {
                mRLZQ.color = Color.white;
            }
        }
    }

    /// <summary>
    /// 下一个点数发生了变化
    /// </summary>
    void OnNextStaticPropChanged()
    {
        //效果正在播放
        if (this.mIsEvaluating)
        {
            this.mIsNextStaticPropChanged = true;
            if (HasRightToPlayFx > 0)
            {
                // The effect starts only for the first result inside the three-second window;
                // zeroing the counter stops a second change from restarting it.
                this.PlayEffect();
                HasRightToPlayFx = 0;
            }
            // When no rotation timer was started (no tween, no holo sprite, or the window had run
            // out), StopEffect2 runs now, clears mIsEvaluating and calls back into this method, so
            // the result appears immediately.
            if (null == this.effectCountDownInfo2)
            {
                this.StopEffect2();
            }
            return;
        }
        // Fills the next-property column in order; with two strings, rows 0 and 1 get text and
        // rows 2 and 3 are blanked, and strings past the fourth are not shown.
        List<string> props = Singleton<PolishInventoryManager>.GetInstance().GetNextStaticPropStrs();
		if(props != null && props.Count > 0)
		{
	        for (int i = 0; i < PropsCountMax; ++i)
	        {
	            if (props.Count > i)
	            {
	                if (null != this.mLabelNextProps[i])
	                {
	                    this.mLabelNextProps[i].text = props[i];
	                }
	                if(null != this.mLabelNextScors[i])
	                {
	                    this.mLabelNextScors[i].text = string.Empty;
	                }
	            }
	            else
	            {
	                if (null != this.mLabelNextProps[i])
	                {
	                    this.mLabelNextProps[i].text = string.Empty;
	                }
	                if (null != this.mLabelNextScors[i])
	                {
	                    this.mLabelNextScors[i].text = string.Empty;
	                }
	            }
	        }
		}
		else
		{
	        for (int i = 0; i < PropsCountMax; ++i)
	        {
	            if (null != this.mLabelNextProps[i])
	            {
	                this.mLabelNextProps[i].text = string.Empty;
	            }
	            if (null != this.mLabelNextScors[i])
	            {
	                this.mLabelNextScors[i].text = string.Empty;
	            }
	        }
		}
    }

    void OnEvaluateReadyReplaceChanged()
    {
        if (null == this.btnReplace)
        {
            return;
        }
        bool bReady = Singleton<PolishInventoryManager>.GetInstance().GetEvaluateReadyReplace();
        // The replace button is disabled unless the manager reports a rolled set ready to replace
        // the current one.
        this.btnReplace.disable = !bReady;
    }

    //当可鉴定时发生变化
    void OnEvaluateableChanged()
    {
    }

    //当有物品投入鉴定界面时发生的改变
    void OnDrop(GameObject go)
    {
    }

    /// <summary>
    /// 当前点数发生了变化
    /// </summary>
    void OnCurrentStaticPropChanged()
    {
        // Same row rules as the next-property column: up to four strings in order, remaining rows
        // blanked, and every row blanked for a null or empty list.
        List<string> props = Singleton<PolishInventoryManager>.GetInstance().GetCurrentEvaluateProps();
        if(null != props && props.Count > 0)
        {
            for (int i = 0; i < PropsCountMax; ++i)
            {
                if (props.Count > i)
                {
                    if (null != this.mLabelCurrentProps[i])
                    {
                        this.mLabelCurrentProps[i].text = props[i];
                    }
                    if(null != this.mLabelCurrentScors[i])
                    {
                        this.mLabelCurrentScors[i].text = string.Empty;
                    }
                }
                else
                {
                    if (null != this.mLabelCurrentProps[i])
                    {
                        this.mLabelCurrentProps[i].text = string.Empty;
                    }
                    if(null != this.mLabelCurrentScors[i])
                    {
                        this.mLabelCurrentScors[i].text = string.Empty;
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < PropsCountMax; ++i)
            {
                if (null != this.mLabelCurrentProps[i])
                {
                    this.mLabelCurrentProps[i].text = string.Empty;
                }
                if(null != this.mLabelCurrentScors[i])
                {
                    this.mLabelCurrentScors[i].text = string.Empty;
                }
            }
        }
    }

    //当鉴定的物品发生变化
    void OnItemIndexChanged()
    {
        // Redraws the item name, required level, quality stars and max-value column for the item
        // in slot 100.
        GameItem current = Singleton<PolishInventoryManager>.GetInstance().GetCurrentEvaluateItem();
        for (int i = 0; i < PropsCountMax; ++i)
        {
            if (null == this.mLabelMaxProps[i])
            {
                continue;
            }
            // Max labels are cleared first; the magic attack placement below depends on row 0
            // being empty when no physical attack was written.
            this.mLabelMaxProps[i].text = string.Empty;
        }

        if (null != this.mLabelItemName)
        {
            this.mLabelItemName.text = string.Empty;
        }

        if (null != this.mLabelItemLevel)
        {
            this.mLabelItemLevel.text = string.Empty;
        }
        if (null != this.mRLSH)
        {
            if (null == current)
            {
                this.mRLSH.text = string.Empty;
            }
            else
            {
                StringBuilder tempBuilder = new StringBuilder();
                // Star text is shown only when AppendStaticPropQualityStar reports true; otherwise
                // the label is blanked.
                if (current.AppendStaticPropQualityStar(ref tempBuilder))
                {
                    this.mRLSH.text = tempBuilder.ToString();
                }
                else
                {
                    this.mRLSH.text = string.Empty;
                }
            }
        }

        // With no item, or an item without base data, the panel stays cleared apart from the star
        // label handled above.
        if (null == current || null == current.baseItem)
        {
            return;
        }

        // Weapons and rings show attack ranges. Example: physical 10-20 and magic 5-8 give "10-20"
        // in row 0 and "5-8" in row 1; with no physical attack the magic range moves up to row 0.
        if (Common.ItemTypeSupport.IsWeapon(current.baseItem.m_ItemType) || current.baseItem.m_ItemType == Common.TItemType.Ring)
        {
            Common.ItemStaticProperty.AtkValue phyAtk = current.baseItem.GetPhyAtk();
            Common.ItemStaticProperty.AtkValue magAtk = current.baseItem.GetMagAtk();
            if (phyAtk != Common.ItemStaticProperty.EmptyAtkValue && null != this.mLabelMaxProps[0])
            {
                this.mLabelMaxProps[0].text = string.Format("{0}-{1}", phyAtk.Min, phyAtk.Max);
            }
            if (magAtk != Common.ItemStaticProperty.EmptyAtkValue)
            {
                if (null != this.mLabelMaxProps[0] && this.mLabelMaxProps[0].text == string.Empty)
                {
                    this.mLabelMaxProps[0].text = string.Format("{0}-{1}", magAtk.Min, magAtk.Max);
                }
                else if (null != this.mLabelMaxProps[1])
                {
                    this.mLabelMaxProps[1].text = string.Format("{0}-{1}", magAtk.Min, magAtk.Max);
                }
            }
        }
        else if (Common.ItemTypeSupport.IsEquipment(current.baseItem.m_ItemType))
        {
            // Other equipment shows its max static properties in row order, as a flat modifier
            // when one exists or otherwise as a percentage such as "15%".
            List<Common.ItemStaticPropertyModifierValue> lisProps = current.baseItem.GetMaxStaticPropList();
            if(null != lisProps)
            {
                for (int j = 0; j < lisProps.Count; ++j)
                {
                    if (null != this.mLabelMaxProps[j])
                    {
                        this.mLabelMaxProps[j].text = lisProps[j].HasModifierValue ? lisProps[j].Modifier.ToString() : string.Format("{0}%", lisProps[j].PercentMultifier);
                    }
                }
            }
        }

        if (null != this.mLabelItemName)
        {
            this.mLabelItemName.text = current.GetTooltip(UIPolishPcEx.mItemNameToolTipFilter, false);
        }

        if (null != this.mLabelItemLevel)
        {
            this.mLabelItemLevel.text = current.baseItem.userMinLevel.ToString();
        }
	}

	void OnEquipScoreChanged()
	{
        // Shows the current item weight, the score after the rolled properties and the difference
        // between them.
        GameItem current = Singleton<PolishInventoryManager>.GetInstance().GetCurrentEvaluateItem();
        int nextScore = Singleton<PolishInventoryManager>.GetInstance().GetNextEvaluateItemBattleScore();
        if (null != this.mRLSH)
        {
            if (null == current)
            {
                this.mRLSH.text = string.Empty;
            }
            else
            {
                StringBuilder tempBuilder = new StringBuilder();
                if (current.AppendStaticPropQualityStar(ref tempBuilder))
                {
                    this.mRLSH.text = tempBuilder.ToString();
                }
                else
                {
                    this.mRLSH.text = string.Empty;
                }
            }
        }
        // A missing item or a next score of 0 shows "0" for both scores and hides the difference
        // label.
        if (null == current || 0 == nextScore)
        {
            if (null != this.mRLEquipScore)
            {
                this.mRLEquipScore.text = "0";
            }

            if (null != this.mRLEquioScoreNext)
            {
                this.mRLEquioScoreNext.text = "0";
            }

            if (null != this.mRLScoreDiff)
            {
                this.mRLScoreDiff.gameObject.SetActive(false);
            }
        }
        else
        {
            if (null != this.mRLEquipScore)
            {
                this.mRLEquipScore.text = current.GetWeight().ToString();
            }

            if (null != this.mRLEquioScoreNext)
            {
                // Example: weight 100 and next score 120 give diff 20, the TextAscend style and
                // "+20" in green; a next score of 90 gives TextDecrease and "-10" in red; equal
                // scores show "--" in white.
                int diff = nextScore - (int)current.GetWeight();
                string tempStyle = (diff >= 0) ? "TextAscend" : "TextDecrease";
                this.mNextScoreStr = string.Format(UIPolishPcEx.styStrScoreWithColor, tempStyle, nextScore);
                if (null != this.mRLScoreDiff)
                {
                    this.mRLScoreDiff.gameObject.SetActive(true);
                    if (diff > 0)
                    {
                        this.mScoreDiffStr = "+" + diff;
                        this.mScoreDiffCol = Color.green;
                    }
                    else if (diff == 0)
                    {
                        this.mScoreDiffStr = "--";
                        this.mScoreDiffCol = Color.white;
                    }
                    else
                    {
                        this.mScoreDiffStr = diff.ToString();
                        this.mScoreDiffCol = Color.red;
                    }
                    // During an evaluation the strings are only stored; StopEffect2 applies them
                    // when the animation ends, so the new score appears together with the new
                    // properties.
                    if (this.mIsEvaluating)
                    {
                        this.mIsNextScoreChange = true;
                    }
                    else
                    {
                        this.mRLEquioScoreNext.text = this.mNextScoreStr;
                        this.mRLScoreDiff.text = this.mScoreDiffStr;
                        this.mRLScoreDiff.color = this.mScoreDiffCol;
                    }
                }
            }

        }
	}

    /// <summary>
    /// Builds the stone count against the cost needed and writes the same text to the slot label
    /// and the panel label.
    /// </summary>
    void OnStoneCountChanged()
    {
        string txt = string.Empty;
        GameItem stone = Singleton<PolishInventoryManager>.GetInstance().GetEvaluateItem(101);
        if (null != Singleton<PolishInventoryManager>.GetInstance().GetCurrentEvaluateItem() && null != stone)
        {
            int cost = Singleton<PolishInventoryManager>.GetInstance().GetEvaluateCost();
            int count = Singleton<PolishInventoryManager>.GetInstance().GetEvaluateStoneTotalCount();
            // Text is shown only when both an item and a stone are placed and cost and count are
            // both positive. Example: cost 3 with 1 stone uses TextDecrease; 5 stones use
            // TextAscend. A count of 0 leaves the text blank instead of marking it short.
            if (cost > 0 && count > 0)
            {
                if (cost > count)
                {
                    txt = string.Format(UIPolishPcEx.styStrStoneCount, "TextDecrease", count, cost);
                }
                else
                {
                    txt = string.Format(UIPolishPcEx.styStrStoneCount, "TextAscend", count, cost);
                }
            }
            else
            {
                txt = string.Empty;
            }
        }
        else
        {
            txt = string.Empty;
        }
        if (null != this.mLabelStoneCost)
        {
            this.mLabelStoneCost.text = txt;
        }

        if (null != this.mLabelStoneCostOnPanel)
        {
            this.mLabelStoneCostOnPanel.text = txt;
        }
    }

    void OnStoneIndexChanged()
    {
        // Reads slot 101, the stone slot set up in Awake.
        GameItem stone = Singleton<PolishInventoryManager>.GetInstance().GetEvaluateItem(101);
        if (null == stone)
        {
            if(null != this.mLabelStoneName)
            {
                this.mLabelStoneName.text = string.Empty;
            }
        }
        else if (null != this.mLabelStoneName)
        {
            this.mLabelStoneName.text = stone.GetTooltip(UIPolishPcEx.mItemNameToolTipFilter, false);
        }
    }
    #endregion

    #region 界面控制

    /// <summary>
    /// Closes the selection panel if it is open and hides the appraisal window before the slots are
    /// restored.
    /// </summary>
    public void OnHiding()
    {
        if (GameUIManager.instance.IsPanelVisible("PSl_Select"))
        {
            GameUIManager.instance.ShowWindow("PSl_Select", false, null);
        }
        GameUIManager.instance.ShowWindow("PEA_EquipAppraisal", false, null);

        //关闭的时候把位置恢复
        UIInventoryIndex src;
        src.gridtype = Common.TInventory.Evaluate_Bag;
        src.index = 100;
        UIInventoryIndex dst;
        dst.gridtype = Common.TInventory.Evaluate_Bag;
        dst.index = 102;
        // Slot 100 (the item) is swapped with slot 102 first, then slot 101 (the stone) with the
        // same slot 102, each as a separate request to the manager.
        Singleton<PolishInventoryManager>.GetInstance().WantSwapPolishItems(src, dst);
        src.index = 101;
        Singleton<PolishInventoryManager>.GetInstance().WantSwapPolishItems(src, dst);

        // The swaps are requested even when the jd object was never found; only the deactivation
        // depends on it.
        if (null == this.mEvaluateObj)
        {
            return;
        }
        this.mEvaluateObj.SetActive(false);
    }

    public void OnDisplaying()
    {
        // The guide branch runs when IsGuideUsed returns true for the appraisal guide type; it
        // records the use with the server, opens the story guide and marks the local flag.
        if (Singleton<UIUseFlag>.GetInstance().IsGuideUsed(Common.GuideType.JianDing))
        {
            //发服务器记录
            T3MsgHandle.MsgDebug.setGuide_Use(Common.GuideType.JianDing);
			//弹出引导
			Singleton<StoryGuideManager>.GetInstance().ShowStoryGuideWindow(Common.StoryGuideKey.jian_ding);
			//记录
            Singleton<UIUseFlag>.GetInstance().setGuideUse(17);    
            
        }
        GameUIManager.instance.ShowWindow("PEA_EquipAppraisal", true, null);
        if (null == this.mEvaluateObj)
        {
            return;
        }
        this.mEvaluateObj.SetActive(true);
        // Every handler is rerun on display because the panel may have missed manager changes
        // while hidden.
        this.OnEvaluateableChanged();
        this.OnEvaluateReadyReplaceChanged();
        this.OnCurrentStaticPropChanged();
        this.OnNextStaticPropChanged();
        this.OnItemIndexChanged();
        this.OnStoneIndexChanged();
        this.OnStoneCountChanged();
        this.OnPriceChanged();
        // Stopping both effects clears mIsEvaluating and flushes any deferred text, so a new
        // display never starts stuck in the animating state.
        this.StopEffect();
        this.StopEffect2();
    }

    void Update()
    {
        // Counts the effect window down in real frame time; once it reaches zero or below, a late
        // result no longer plays the effect.
        if (HasRightToPlayFx > 0)
        {
            HasRightToPlayFx -= Time.deltaTime;
        }
    }

    #endregion

    #region 动画

    void PlayEffect()
    {
        // Any running timers are cancelled first so an earlier timer cannot stop this new run
        // early.
        if (null != this.effectCountDownInfo1)
        {
            Singleton<CountDownManager>.GetInstance().CancleCountDown(ref this.effectCountDownInfo1);
        }
        if(null != this.effectCountDownInfo2)
        {
            Singleton<CountDownManager>.GetInstance().CancleCountDown(ref this.effectCountDownInfo2);
        }
        //效果
        if (null != this.mEffect)
        {
            this.mEffect.SetActive(true);
            // mEffect is shown for 0.4 seconds, after which StopEffect hides it.
            this.effectCountDownInfo1 = Singleton<CountDownManager>.GetInstance().RegisterCountDown(0.4f, null, this.StopEffect, CountDownManager.TimeChangeType.Second, 0.0f, CountDownManager.TimeType.UnityEngineTime);
        }

        if (null != this.mTweenRotation)
        {
            // The rotation restarts from its start; the holo timer uses the tween's duration, so
            // deferred results are released exactly when the rotation finishes.
            this.mTweenRotation.Reset();
            this.mTweenRotation.Play(true);

            if (null != this.mHoloSprite)
            {
                this.mHoloSprite.enabled = true;
                // This timer is only registered when both the tween and the holo sprite exist;
                // otherwise effectCountDownInfo2 stays null and OnNextStaticPropChanged flushes at
                // once.
                this.effectCountDownInfo2 = Singleton<CountDownManager>.GetInstance().RegisterCountDown(this.mTweenRotation.duration, null, this.StopEffect2, CountDownManager.TimeChangeType.Second, 0.0f, CountDownManager.TimeType.UnityEngineTime);
            }
        }
    }

    void StopEffect2()
    {
        // mIsEvaluating is cleared before the replay below, otherwise OnNextStaticPropChanged
        // would defer the text again and the new properties would never be drawn.
        this.mIsEvaluating = false;
        if (this.mIsNextStaticPropChanged)
        {
            this.mIsNextStaticPropChanged = false;
            this.OnNextStaticPropChanged();
        }
        if (this.mIsNextScoreChange)
        {
            this.mIsNextScoreChange = false;
            // mIsNextScoreChange is set only after both score labels were found non-null, so the
            // stored strings go to the same labels OnEquipScoreChanged would have written.
            this.mRLEquioScoreNext.text = mNextScoreStr;
            this.mRLScoreDiff.text = this.mScoreDiffStr;
            this.mRLScoreDiff.color = this.mScoreDiffCol;
        }
        // Cleared so the next result can tell that no rotation is pending.
        this.effectCountDownInfo2 = null;
        if (null != this.mTweenRotation)
        {
            this.mTweenRotation.enabled = false;
        }
        if (null != this.mHoloSprite)
        {
            this.mHoloSprite.enabled = false;
        }
    }

    void StopEffect()
    {
        // The timer has fired or is being reset, so its handle is dropped; PlayEffect and OnRemove
        // only cancel when this is non-null.
        this.effectCountDownInfo1 = null;
        if (null != this.mEffect)
        {
            this.mEffect.SetActive(false);
        }
    }

    #endregion

    #endregion
}
