/// <summary>
/// Drives a window with two child groups, and OnShow activates one of them from the selected
/// MagicWeapon's state: the jinhua group for CanAdvance, with the current and next sheet, lingqi
/// and money costs and up to six material slots, or the shenji group otherwise, where up to six
/// food weapons are chosen and swallowed. Awake binds child widgets by path and registers five
/// ClientEventManager handlers, which OnRemove unregisters. Events then drive later updates:
/// GEMWSwallowSelected fills food slots, GEMWSwallowPreview and GEMWAdvancePrevie copy preview
/// values from MagicWeaponManager, and GESelectAdvancePet refills the jinhua group over several
/// frames. The static mFoodIds array holds the chosen food ids that are sent on swallow.
/// </summary>
internal class MagicWeaponUpGradePanel : GameUIPanelBase
{
    //Auto Created Code
    //ShenJiObj;
    private UnityEngine.GameObject mShenJiObj = null;
    //FoodObj;
    public static ulong[] mFoodIds = new ulong[6];
    //JinHuaObj;
    private UnityEngine.GameObject mJinHuaObj = null;
    private ExUIRichLabel mUPGradeMoney = null;
    private SimpleIcon mMainMWIcon = null;
    private ExUIRichLabel mMainMWLevelLabel = null;
    private ExUIProgressBar mExpProgressBar = null;

    /// <summary>
    /// One builder is reused for every path and label string. Each use resets Length to 0 first, so
    /// text from an earlier format call never leaks into the next string.
    /// </summary>
    private System.Text.StringBuilder mStrBuilder = new System.Text.StringBuilder(32);
    private bool theCostEnought = true;
    /// <summary>
    /// The six food slot widgets of the shenji group. A slot is taken when its mId is nonzero;
    /// IsHasFood, IsNotFilled and OnSwallowSelected all rely on that test.
    /// </summary>
    private UIFoodPet[] mFoodPet = new UIFoodPet[6];
    private UILabel[] mUpLevelProperyLabels = new UILabel[5];
    private UILabel mUpLevelLevelLabel = null;
    private UILabel[] mUpLevelPreViewPropertyLabels = new UILabel[5];
    private UILabel mUpLevelPreViewLevelLabel = null;
    private ExUIRichLabel mJinjieMoneyLabel = null;
    private ExUIRichLabel mJinjieLingQiLabel = null;
    private SimpleIcon[] mJinjieSucai = new SimpleIcon[6];
    private ExUIRichLabel[] mAMlNameLabel = new ExUIRichLabel[6];
    private ExUIRichLabel[] mAMNumLabel = new ExUIRichLabel[6];
    /// <summary>
    /// One wrapper per jinhua material slot. Its mWords is rewritten on every refill: item
    /// description text for item slots, and empty for card slots and unused slots.
    /// </summary>
    private TempMateialButton[] mTempMaterialBtn = new TempMateialButton[6];
    private UILabel[] mJinHuaProperyLabels = new UILabel[5];
    private UILabel mJinHuaLevelLabel = null;
    private UILabel[] mJinHuaPreViewPropertyLabels = new UILabel[5];
    private UILabel mJinHuaPreviewLabel = null;
    private SimpleIcon mJinHuaIcon = null;
    private ExUIRichLabel mRLabelName = null;
    private SimpleIcon mJinjiePreViewIcon = null;
    private ExUIRichLabel mRLabelPreviewName = null;

    private ExUIButton mButtonAdvance = null;
    //SwallowBtn;
    private ExUIButton mButtonSwallow = null;
    //LightObj;
    private UnityEngine.GameObject mLightObj = null;

    private ExUIButton mAutoSelectBtn = null;

    private ExUIButton mAddAdvanceBtn = null;

    private void Awake()
    {
        // Puts the whole panel on UI layer Level_5 before any child lookups are done.
        GameUIManager.SetUILayer(gameObject, Common.UILayerLevel.Level_5);

        //Auto Create Code
        UnityEngine.GameObject theBaseObj = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);
        //QuitBtn;
        ExUIButton theQuitBtn = ObjectCommon.GetChildComponent<ExUIButton>(theBaseObj, "b5");
        if (theQuitBtn != null)
            theQuitBtn.OnButtonClick = OnQuitClicked;

        mShenJiObj = ObjectCommon.GetChild(theBaseObj, "shengji", true);

        //ChoiceBtn;
        ExUIButton theChoiceBtn = ObjectCommon.GetChildComponent<ExUIButton>(mShenJiObj, "b1");
        if (theChoiceBtn != null)
            theChoiceBtn.OnButtonClick = OnSelectClicked;

        //SwallowBtn;
        mButtonSwallow = ObjectCommon.GetChildComponent<ExUIButton>(mShenJiObj, "b2");
        if (mButtonSwallow != null)
            mButtonSwallow.OnButtonClick = OnSwallowClicked;

        mAutoSelectBtn = ObjectCommon.GetChildComponent<ExUIButton>(mShenJiObj, "b3");
        if (mAutoSelectBtn != null)
        {
            mAutoSelectBtn.OnButtonClick = OnAutoSelectMW;
        }

        mUPGradeMoney = ObjectCommon.GetChildComponent<ExUIRichLabel>(mShenJiObj, "rl2");
        //FoodObj;
        for (int i = 0; i < 6; i++)
        {
            // Slot paths are 1-based while the array is 0-based: i = 0 binds "sucai/it1" and i = 5
            // binds "sucai/it6".
            mStrBuilder.Length = 0;
            mStrBuilder.AppendFormat("sucai/it{0}", (i + 1).ToString());
            mFoodPet[i] = new UIFoodPet();
            // Each UIFoodPet receives its own slot index, so slot i of mFoodPet stays paired with
            // the same child object for the panel's lifetime.
            mFoodPet[i].Init(ObjectCommon.GetChild(mShenJiObj, mStrBuilder.ToString(), true), i);
        }
        // The SimpleIcon component is added on the same node whose UISlicedSprite it then draws
        // through, so SetIcon calls later in the file target that sprite.
        mMainMWIcon = ObjectCommon.AddChildComponent<SimpleIcon>(mShenJiObj, "xiangqing/it1/ss1");
        mMainMWIcon.mSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(mShenJiObj, "xiangqing/it1/ss1");
        mMainMWLevelLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mShenJiObj, "xiangqing/l2");
        mExpProgressBar = ObjectCommon.GetChildComponent<ExUIProgressBar>(mShenJiObj, "xiangqing/p1");

        mUpLevelLevelLabel = ObjectCommon.GetChildComponent<UILabel>(mShenJiObj, "xiangqing/shuxing1/l1");

        mUpLevelPreViewLevelLabel = ObjectCommon.GetChildComponent<UILabel>(mShenJiObj, "xiangqing/shuxing1/l2");

        // The effect starts hidden. OnRealSwallow turns it on, and the GELightFadeOut handler
        // turns it off again.
        mLightObj = ObjectCommon.GetChild(mShenJiObj, "xiangqing/it1/effect", true);
        if (mLightObj != null)
            mLightObj.SetActive(false);

        // Row shuxing1 holds the level, so property rows start at shuxing2. For example, i = 0
        // binds "xiangqing/shuxing2/l1" and "l2", and i = 4 binds shuxing6. The index i is later
        // cast to CharacteristicsType, so row order follows enum values 0 to 4.
        for (byte i = 0; i < 5; i++)
        {
            // Property value
            mStrBuilder.Length = 0;
            mStrBuilder.AppendFormat("xiangqing/shuxing{0}/l1", (i + 2).ToString());
            mUpLevelProperyLabels[i] = ObjectCommon.GetChildComponent<UILabel>(mShenJiObj, mStrBuilder.ToString());

            // Property preview
            mStrBuilder.Length = 0;
            mStrBuilder.AppendFormat("xiangqing/shuxing{0}/l2", (i + 2).ToString());
            mUpLevelPreViewPropertyLabels[i] = ObjectCommon.GetChildComponent<UILabel>(mShenJiObj, mStrBuilder.ToString());
        }

        mJinHuaObj = ObjectCommon.GetChild(theBaseObj, "jinhua", true);

        //AdvanceBtn;
        mButtonAdvance = ObjectCommon.GetChildComponent<ExUIButton>(mJinHuaObj, "b1");
        if (mButtonAdvance != null)
            mButtonAdvance.OnButtonClick = OnAdvanceClicked;

        mJinjieMoneyLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mJinHuaObj, "rl2");
        mJinjieLingQiLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mJinHuaObj, "rl3");
        //TempMaterial;
        for (uint i = 0; i < 6; i++)
        {
            // Icon;
            {
                // Each of the six jinhua material slots gets four bindings under "sucai/it{n}":
                // the icon at ss2, the name at rl1, the count at l1 and a button at b1. The jinhua
                // group reuses the same slot names as the shenji group, but under a different
                // parent.
                mStrBuilder.Length = 0;
                mStrBuilder.AppendFormat("sucai/it{0}/ss2", (i + 1).ToString());
                mJinjieSucai[i] = ObjectCommon.AddChildComponent<SimpleIcon>(mJinHuaObj, mStrBuilder.ToString());
                mJinjieSucai[i].mSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(mJinHuaObj, mStrBuilder.ToString());
            }

            // name;
            {
                mStrBuilder.Length = 0;
                mStrBuilder.AppendFormat("sucai/it{0}/rl1", (i + 1).ToString());
                mAMlNameLabel[i] = ObjectCommon.GetChildComponent<ExUIRichLabel>(mJinHuaObj, mStrBuilder.ToString());
            }

            // number;
            {
                mStrBuilder.Length = 0;
                mStrBuilder.AppendFormat("sucai/it{0}/l1", (i + 1).ToString());
                mAMNumLabel[i] = ObjectCommon.GetChildComponent<ExUIRichLabel>(mJinHuaObj, mStrBuilder.ToString());
            }
            // TempMaterialBtn;
            {
                mStrBuilder.Length = 0;
                mStrBuilder.AppendFormat("sucai/it{0}/b1", (i + 1).ToString());
                ExUIButton btn = ObjectCommon.GetChildComponent<ExUIButton>(mJinHuaObj, mStrBuilder.ToString());
                // The button is wrapped even if the lookup returned null, so mTempMaterialBtn
                // always holds six objects, and the refill loops can set mWords on any slot
                // without a null check.
                mTempMaterialBtn[i] = new TempMateialButton(btn);
                mTempMaterialBtn[i].OnClick = OnMateialClick;
            }

        }

        mJinHuaLevelLabel = ObjectCommon.GetChildComponent<UILabel>(mJinHuaObj, "xiangqing/shuxing1/l1");

        mJinHuaPreviewLabel = ObjectCommon.GetChildComponent<UILabel>(mJinHuaObj, "xiangqing/shuxing1/l2");
        for (byte i = 0; i < 5; i++)
        {
            mStrBuilder.Length = 0;
            mStrBuilder.AppendFormat("xiangqing/shuxing{0}/l1", (i + 2).ToString());
            mJinHuaProperyLabels[i] = ObjectCommon.GetChildComponent<UILabel>(mJinHuaObj, mStrBuilder.ToString());

            mStrBuilder.Length = 0;
            mStrBuilder.AppendFormat("xiangqing/shuxing{0}/l2", (i + 2).ToString());
            mJinHuaPreViewPropertyLabels[i] = ObjectCommon.GetChildComponent<UILabel>(mJinHuaObj, mStrBuilder.ToString());
        }
        // As with the shenji icon, the SimpleIcon is added first and its sprite is then looked up
        // by the same path. Both the current icon (it1) and the preview icon (it2) follow this
        // pattern.
        mJinHuaIcon = ObjectCommon.AddChildComponent<SimpleIcon>(mJinHuaObj, "xiangqing/it1/ss2");

        mRLabelName = ObjectCommon.AddChildComponent<ExUIRichLabel>(mJinHuaObj, "xiangqing/rl1");
        mJinHuaIcon.mSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(mJinHuaObj, "xiangqing/it1/ss2");
        mJinjiePreViewIcon = ObjectCommon.AddChildComponent<SimpleIcon>(mJinHuaObj, "xiangqing/it2/ss2");

        mRLabelPreviewName = ObjectCommon.GetChildComponent<ExUIRichLabel>(mJinHuaObj, "xiangqing/rl2");
        mJinjiePreViewIcon.mSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(mJinHuaObj, "xiangqing/it2/ss2");

        mAddAdvanceBtn = ObjectCommon.GetChildComponent<ExUIButton>(mJinHuaObj, "xiangqing/it1/b1");
        if (mAddAdvanceBtn != null) {
            mAddAdvanceBtn.OnButtonClick = OnAddAdvancePet;
        }



        //注册事件
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEMWAdvancePrevie, OnAdvancePrieview);
        // These five handlers must be removed in OnRemove with the same method groups. A
        // registration left behind would keep calling into this panel after it is gone.
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEMWSwallowSelected, OnSwallowSelected);
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEMWSwallowPreview, OnSwallowPreview);
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GELightFadeOut, OnLightFadeOut);
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GESelectAdvancePet, OnSelectAdvancePet);

        // This fills the jinhua preview labels once from MagicWeaponManager.mPropertyPrevie. The
        // handler never reads its event argument, so passing null is harmless.
        OnAdvancePrieview(null);
    }

    /// <summary>
    /// Undoes Awake: it unregisters the same five event handlers, then clears the click callbacks.
    /// The quit and choice buttons are found again by path because Awake did not keep them in
    /// fields.
    /// </summary>
    public override void OnRemove()
    {
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GEMWAdvancePrevie, OnAdvancePrieview);
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GEMWSwallowSelected, OnSwallowSelected);
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GEMWSwallowPreview, OnSwallowPreview);
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GELightFadeOut, OnLightFadeOut);
        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GESelectAdvancePet, OnSelectAdvancePet);

        UnityEngine.GameObject theBaseObj = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);
        ExUIButton theQuitBtn = ObjectCommon.GetChildComponent<ExUIButton>(theBaseObj, "b5");
        if (theQuitBtn != null)
            theQuitBtn.OnButtonClick = null;
        ExUIButton theChoiceBtn = ObjectCommon.GetChildComponent<ExUIButton>(mShenJiObj, "b1");
        if (theChoiceBtn != null)
            theChoiceBtn.OnButtonClick = null;
        if (mButtonSwallow != null)
            mButtonSwallow.OnButtonClick = null;
        if (mButtonAdvance != null)
            mButtonAdvance.OnButtonClick = null;

        if (mAutoSelectBtn != null)
            mAutoSelectBtn.OnButtonClick = null;

        if (mAddAdvanceBtn != null)
		{
			mAddAdvanceBtn.OnButtonClick = null;
		}
    }

    public override void OnClose()
    {

    }

    public override void OnShow()
    {
        // The state is read before the id is checked. A CannotAdvance result closes the window at
        // once. An id of 0 or a missing weapon or sheet then leaves the panel as it was.
        Common.TMagicWeaponState theState = FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().GetMagicWeaponState(FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().mSelcetMWId);
        if (theState == Common.TMagicWeaponState.CannotAdvance)
        {
            OnQuitClicked();
            return;
        }
        ulong theMWId = FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().mSelcetMWId;
        if (theMWId == 0)
            return;
        FenteDex.MagicWeapon theMW = FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().GetMagicWeapnById(theMWId);
        if (theMW == null)
            return;
        T3Sheets.MagicWeaponSheet theMWsheet = theMW.GetSheet();
        if (theMWsheet == null)
            return;
        // 显示界面
        if (theState == Common.TMagicWeaponState.CanAdvance)
        {
            // The two groups are toggled together, so only one of them is visible after a
            // successful refill.
            if (mJinHuaObj != null)
                mJinHuaObj.SetActive(true);
            if (mShenJiObj != null)
                mShenJiObj.SetActive(false);
            // get advance MWSheet
            string theAdvanceMWsheet = theMWsheet.GetAdvanceSheet();
            T3Sheets.MagicWeaponSheet theAdvaceMWsheet = SheetManager.GetInstance().GetMagicWeaponSheet(theAdvanceMWsheet);
            if (theAdvaceMWsheet == null)
                return;
            // Title
            mJinHuaIcon.SetIcon(theMWsheet.GetAtlas(), theMWsheet.GetSprite());

            if (mRLabelName != null)
            {
                mRLabelName.text = theMWsheet.GetNameWithColor();
            }

            mJinjiePreViewIcon.SetIcon(theAdvaceMWsheet.GetAtlas(), theAdvaceMWsheet.GetSprite());

            if (mRLabelPreviewName != null)
            {
                mRLabelPreviewName.text = theAdvaceMWsheet.GetNameWithColor();
            }



            // Preview
            {
                for (byte i = 0; i < 5; i++)
                {
                    // The current values go into both rows. The preview row
                    // (mJinHuaPreViewPropertyLabels) is written only by OnAdvancePrieview from
                    // manager data.
                    mJinHuaProperyLabels[i].text = theMW.GetProperyValue((Common.CharacteristicsType)i).ToString();
                }
                mJinHuaLevelLabel.text = theMW.GetLevel().ToString();
                // The level and preview level labels show the same number here, because this
                // method has no preview level to display.
                mJinHuaPreviewLabel.text = theMW.GetLevel().ToString();
            }

            // Sucai;
            {
                // zhenqi & money
                {
                    // This local shadows the field of the same name. It collects whether lingqi,
                    // money, every card and every item are sufficient, but only the per-row text
                    // reflects that result.
                    bool theCostEnought = true;

                    FenteDex.UserEntity theEntity = FenteDex.Singleton<FenteDex.EntityManager>.GetInstance().GetUserEntity();
                    if (theEntity == null)
                        return;

                    // lingqi
                    {
                        // Sufficiency is a plain comparison. For example, a sheet cost of 200
                        // against 150 lingqi gives isEnought false, and the row is drawn in its
                        // disabled style.
                        int lingqi = FenteDex.Singleton<Riches>.GetInstance().GetRiches(Common.TRichesType.LingQi);
                        bool isEnought = (theMWsheet.GetConsumeLingQi() <= lingqi);
                        theCostEnought = theCostEnought && isEnought;
                        if (mJinjieLingQiLabel != null)
                        {
                            mStrBuilder.Length = 0;
                            mStrBuilder.AppendFormat("{0}{1}", theMWsheet.GetConsumeLingQi().ToString(), "<I=1,30,30>#item_1:zhenqi</I>");
                            string theContent = mStrBuilder.ToString();
                            ClientCommon.DrawStrWithEnable(ref theContent, isEnought);
                            mJinjieLingQiLabel.text = theContent;
                        }
                    }

                    // money
                    {
                        // Money sufficiency is decided by MoneyManger.CanAfford on the unbound
                        // money type, not by a local comparison as for lingqi.
                        bool isEnought = FenteDex.Singleton<FenteDex.MoneyManger>.GetInstance().CanAfford(FenteDex.T3MoneyType.UNBOUND_MONEY, theMWsheet.GetConsumeMoney());
                        theCostEnought = theCostEnought && isEnought;
                        if (mJinjieMoneyLabel != null)
                        {
                            mStrBuilder.Length = 0;
                            mStrBuilder.AppendFormat("{0}{1}", theMWsheet.GetConsumeMoney().ToString(), "<I=1,30,30>#item_1:tongqian</I>");
                            string theContent = mStrBuilder.ToString();
                            ClientCommon.DrawStrWithEnable(ref theContent, isEnought);
                            mJinjieMoneyLabel.text = theContent;
                        }
                    }
                }
                // cards
                uint pos = 0;
                // pos is the next free display slot, and it is shared by both loops: cards fill
                // the slots first, then items. With 2 cards and 3 items, slots 0 to 1 show cards,
                // slots 2 to 4 show items, and slot 5 is cleared below. A sheet that fails to load
                // is skipped without using up a slot.
                if (theMWsheet.GetConsumeCards() != null)
                {
                    for (uint i = 0; i < theMWsheet.GetConsumeCards().Length; i++)
                    {
                        T3Sheets.MagicWeaponSheet theSheet = SheetManager.GetInstance().GetMagicWeaponSheet(theMWsheet.GetConsumeCards()[i].Sheet);
                        if (theSheet == null)
                            continue;
                        // Only six slots exist. Any further entries are still looped over but are
                        // neither drawn nor counted toward theCostEnought.
                        if (pos < 6)
                        {
                            // show this
                            mJinjieSucai[pos].SetIcon(theSheet.GetAtlas(), theSheet.GetSprite());
                            string theName = theSheet.GetName();
                            ClientCommon.DrawStrWithColor(ref theName, theSheet.GetQuality());
                            mAMlNameLabel[pos].text = theName;
                            uint theNeedQuanity = theMWsheet.GetConsumeCards()[i].Number;
                            // The owned count is the number of free weapons of that sheet id, as
                            // reported by MagicWeaponManager.
                            uint theQuantiy = FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().GetFreeMWCountBySheet(theSheet.sheetID.ID);
                            mStrBuilder.Length = 0;
                            mStrBuilder.AppendFormat("{0}/{1}", theQuantiy, theNeedQuanity);
                            string theNum = mStrBuilder.ToString();
                            // The label reads "have/need". For example, 1 owned against 3 needed
                            // shows "1/3" in the disabled style, because 3 <= 1 is false.
                            ClientCommon.DrawStrWithEnable(ref theNum, theNeedQuanity <= theQuantiy);
                            theCostEnought = theCostEnought && (theNeedQuanity <= theQuantiy);
                            mAMNumLabel[pos].text = theNum;
                            mTempMaterialBtn[pos].mWords = string.Empty;
                            pos++;
                        }
                    }
                }
                // items
                if (theMWsheet.GetConsumeItems() != null)
                {
                    for (uint i = 0; i < theMWsheet.GetConsumeItems().Length; i++)
                    {
                        T3Sheets.ItemSheet theSheet = SheetManager.GetInstance().GetItemSheet(theMWsheet.GetConsumeItems()[i].Sheet);
                        if (theSheet == null)
                            continue;
                        if (pos < 6)
                        {
                            // show this
                            mJinjieSucai[pos].SetIcon(theSheet.m_Atlas, theSheet.m_Icon);
                            string theName = theSheet.m_Name;
                            ClientCommon.DrawStrWithColor(ref theName, theSheet.ItemClass);
                            mAMlNameLabel[pos].text = theName;
                            uint theNeedQuantiy = theMWsheet.GetConsumeItems()[i].Number;
                            uint theQuantity = InventoriesManager.instance.GetItemCountBySheet(theSheet);
                            mStrBuilder.Length = 0;
                            mStrBuilder.AppendFormat("{0}/{1}", theQuantity, theNeedQuantiy);
                            string theNum = mStrBuilder.ToString();
                            ClientCommon.DrawStrWithEnable(ref theNum, theNeedQuantiy <= theQuantity);
                            theCostEnought = theCostEnought && (theNeedQuantiy <= theQuantity);
                            mAMNumLabel[pos].text = theNum;
                            // Item slots carry the item description into the button.
                            // OnMateialClick later parses that text for an embedded "<E...>" event
                            // tag.
                            mTempMaterialBtn[pos].mWords = theSheet.itemDescription;
                            pos++;
                        }
                    }
                }
                // clear
                for (uint i = pos; i < 6; i++)
                {
                    // Slots left over after cards and items are blanked, so materials from a
                    // weapon shown earlier do not stay on screen.
                    mJinjieSucai[i].ClearIcon();
                    mAMlNameLabel[i].text = string.Empty;
                    mAMNumLabel[i].text = string.Empty;
                    mTempMaterialBtn[i].mWords = string.Empty;
                }
            }
        }
        else
        {
            if (mShenJiObj != null)
                mShenJiObj.SetActive(true);
            if (mJinHuaObj != null)
                mJinHuaObj.SetActive(false);

            if (mButtonSwallow != null)
            {
                // The swallow button starts disabled on every refill. OnAutoSelectMW and
                // OnSwallowPreview are the places that can enable it.
                mButtonSwallow.disable = true; //fix，客户端策划要求始终禁用
            }

            mMainMWIcon.SetIcon(theMWsheet.GetAtlas(), theMWsheet.GetSprite());
            for (byte i = 0; i < 5; i++)
            {
                mUpLevelProperyLabels[i].text = theMW.GetProperyValue((Common.CharacteristicsType)i).ToString();
                mUpLevelPreViewPropertyLabels[i].text = string.Empty;
            }
            mUPGradeMoney.text = string.Empty;
            mUpLevelLevelLabel.text = theMW.GetLevel().ToString();
            if (mMainMWLevelLabel != null)
                mMainMWLevelLabel.text = string.Format("Lv.{0}/{1}", theMW.GetLevel().ToString(), theMWsheet.GetMaxLevel().ToString());
            mUpLevelPreViewLevelLabel.text = string.Empty;

            // Casting to float avoids integer division. For example, 30 exp of 120 gives 0.25. A
            // max of 0 yields a non-finite value instead of throwing.
            mExpProgressBar.sliderValue = theMW.GetExp() / (float)theMW.GetMaxExp();
            if (mExpProgressBar.centerLabel != null)
            {
                mExpProgressBar.centerLabel.text = string.Format("{0}/{1}", theMW.GetExp().ToString(), theMW.GetMaxExp().ToString());
            }

            // Entering the shenji group always empties the food slots and zeroes mFoodIds, so no
            // food choice survives a reopen or a refill.
            ClearFoodPetInfo();
        }
    }
    /// <summary>
    /// Resets both the slot widgets and the shared static id array, index by index.
    /// </summary>
    private void ClearFoodPetInfo() {
        for (uint i = 0; i < mFoodPet.Length; ++i)
        {
            if(mFoodPet[i]!=null)
            mFoodPet[i].Clear();
            mFoodIds[i] = 0;
        }
    }

    /// <summary>
    /// A linear scan of the six ids. Because empty slots hold 0, ContainsFood(0) returns true
    /// whenever at least one slot is empty.
    /// </summary>
    public static bool ContainsFood(ulong id)
    {
        for (int i = 0; i < mFoodIds.Length; i++)
        {
            if (mFoodIds[i] == id)
            {
                return true;
            }
        }
        return false;
    }

    //用户指令
    private void OnQuitClicked() {
        // Hides this panel by its window name. Every exit path in the file (quit, CannotAdvance,
        // material jump, advance send) goes through this call.
        GameUIManager.instance.ShowWindow("PMU_MagicUpgrade", false);
    }

    private void OnSelectClicked() {
        // The select panel reads mMWSelectMode to decide its purpose, so the mode must be set
        // before the window is shown.
        FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().mMWSelectMode = Common.TMWSelectMode.SwollowSelect;
        GameUIManager.instance.ShowWindow("PMS_MagicSelect", true);
    }

    private void OnMateialClick(string desc)
    {
        // 描述:<E00,100,207>获取途径：坐骑狩猎奖励、高级宠物
        if (string.IsNullOrEmpty(desc))
            return;
        // Parsing example: for "see<E51,a,b>" start is 3 and end is 11. Substring(6, 5) then gives
        // "1,a,b". The substring begins three characters after "<", so the first character after
        // "E" is not part of the id.
        int start = desc.IndexOf("<E");
        if (start < 0 || start >= desc.Length)
        {
            return;
        }
        int end = desc.IndexOf(">", start);
        // A tag shorter than four characters from "<" to ">", such as "<E1>", is rejected. With
        // exactly four, as in "<E12>", one character is left to parse.
        if (end < 0 || end >= desc.Length || (end - start) < 4)
        {
            return;
        }
        string parStr = desc.Substring(start + 3, end - start - 3);
        string[] para = parStr.Split(',');
        if (para == null || para.Length < 1)
            return;
        Common.GameEventID id = Common.GameEventID.GEIdCount;
        try
        {
            // A first field that is not an integer (empty text, letters, overflow) makes
            // Convert.ToInt32 throw, and the catch drops the click without raising any event.
            id = (Common.GameEventID)System.Convert.ToInt32(para[0]);
        }
        catch { return; }
        ClientEvent pushEvent = FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().CreateEvent();
        if (pushEvent != null)
        {
            pushEvent.SetID(id);
            //第一个是事件类型
            for (int i = 1; i < para.Length; i++)
            {
                // Fields after the first become string parameters in order. In the example above,
                // "a" and "b" are added after the event id 1 is set.
                pushEvent.AddParameter(para[i]);
            }
            FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().PushEvent(pushEvent);
        }
        // The window closes even when CreateEvent returned null and no event was pushed.
        GameUIManager.instance.ShowWindow("PMU_MagicUpgrade", false); ;
    }
    private void OnSwallowClicked()
    {
        // Only zero ids are skipped. A nonzero id whose weapon can no longer be found is skipped
        // by the null check below.
        if (mFoodIds == null || mFoodIds.Length == 0)
            return;

        for (int i = 0; i < mFoodIds.Length; i++) {
            ulong foodPetId = mFoodIds [i];

            if (foodPetId == 0)
                continue;
			
			FenteDex.MagicWeapon foodMW = FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().GetMagicWeapnById(foodPetId);
            if (foodMW == null)
            {
                continue;
            }
            
            // The first food weapon at or above Setting.HighLevel, or at or above the
            // Setting.ValuableItem quality, routes the swallow through the confirmation window,
            // with OnRealSwallow as its callback. The loop stops there, so one confirmation covers
            // the whole set.
            if ( foodMW.GetLevel () >= xyjClient.Setting.HighLevel || (int)foodMW.GetQuality() >= xyjClient.Setting.ValuableItem) {
                FenteDex.Singleton<AffrimManager>.GetInstance().OnAffirmed = OnRealSwallow;
                FenteDex.Singleton<AffrimManager>.GetInstance().WarningWords = GalsaTix.StringManagerParser.instance().GetStaticStringVal("warning_pet_swallow");
                GameUIManager.instance.ShowWindow("PAF_Affirm", true);
                return;
            }
        }

        // Reached only when no food needs confirmation.
        OnRealSwallow();
    }

    /// <summary>
    /// 判断有没有选入神剑
    /// </summary>
    /// <returns></returns>
    public bool IsHasFood()
    {
        // Checks the slot widgets' mId values, not mFoodIds. Both views of the slots must agree
        // for the swallow guard to hold.
        if (mFoodPet == null || mFoodPet.Length == 0)
        {
            return false;
        }

        for (uint i = 0; i < mFoodPet.Length; i++)
        {
            if (mFoodPet[i] != null && mFoodPet[i].mId !=0)
            {
                return true;
            }
        }
        return false;
    }

    private void OnRealSwallow()
    {
        // With no filled slot, a message is shown and no request is sent.
        if (!IsHasFood())
        {
            FenteDex.RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("Add_Pet_Mention");
            return;
        }
        FenteDex.Singleton<FenteDex.PetHouseManager>.Instance.ThePetIdToFresh = FenteDex.Singleton<FenteDex.PetHouseManager>.Instance.PetId;
        if (FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().mSelcetMWId != 0)
        {
            // The request carries the shared mFoodIds array. It is sent before ClearFoodPetInfo
            // below zeroes that same array, and reversing the order would send only zeros.
            T3MsgHandle.MsgMagicWeapon.SendSwallow(FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().mSelcetMWId, mFoodIds);


            //策划提出的需求，修改UI的表现

            ulong ouldSelectedPetId = FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().mSelcetMWId;
            if (ouldSelectedPetId == 0)
                return;
			FenteDex.MagicWeapon pet = FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().GetMagicWeapnById(ouldSelectedPetId);
            if (pet == null)
                return;
            T3Sheets.MagicWeaponSheet petsheet = pet.GetSheet();
            if (petsheet == null)
                return;

			// The main level label uses the manager's mLevelPreview right away, instead of the
			// weapon's stored level.
			mMainMWLevelLabel.text = string.Format("Lv.{0}/{1}", FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().mLevelPreview.ToString(), petsheet.GetMaxLevel().ToString());


            for (byte i = 0; i < 5; i++)
            {
                // The preview column is moved into the current column and then blanked. This must
                // happen before ClearFoodPetInfo so the preview text is still present when copied.
                mUpLevelProperyLabels[i].text = mUpLevelPreViewPropertyLabels[i].text;

                mUpLevelPreViewPropertyLabels[i].text = string.Empty;
            }
            mUPGradeMoney.text = string.Empty;
            mUpLevelLevelLabel.text = mUpLevelPreViewLevelLabel.text;

            mUpLevelPreViewLevelLabel.text = string.Empty;

            // Empties the slots once their ids have been sent, so the next swallow starts with no
            // food chosen.
            ClearFoodPetInfo();   //清空

            //闪烁一下
            if (mLightObj != null)
            {
                // The effect is shown now and hidden by OnLightFadeOut when the queued
                // GELightFadeOut event fires. That only works while the handler registered in
                // Awake is in place.
                mLightObj.SetActive(true);

                ClientEvent cliEvent = FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().CreateEvent();
                if (cliEvent != null)
                {
                    cliEvent.SetID(Common.GameEventID.GELightFadeOut);
                    // A 0.5 time lapse is attached to the fade-out event so that it is not handled
                    // immediately.
                    cliEvent.SetTimeLapse(0.5f);
                    FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().PushEvent(cliEvent);
                }
            }
        }
        
    }

    private void OnAdvanceClicked()
    {
        // If the id, the weapon or its sheet is missing, the advance request is sent straight
        // away. Only when the sheet is found does the click go through VItemManager.WantConsume,
        // with the sheet's lingqi cost and SendAdvance as the callback.
        ulong theMWId = FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().mSelcetMWId;
        if (theMWId == 0)
        {
            // send msg;
            SendAdvance();
            return;
        }
        FenteDex.MagicWeapon theMW = FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().GetMagicWeapnById(theMWId);
        if (theMW == null)
        {
            // send msg;
            SendAdvance();
            return;
        }
        T3Sheets.MagicWeaponSheet theMWsheet = theMW.GetSheet();
        if (theMWsheet == null)
        {
            // send msg;
            SendAdvance();
            return;
        }
        FenteDex.Singleton<VItemManager>.GetInstance().WantConsume(Common.TConsumeFunction.PetUpgrate,theMWsheet.GetConsumeLingQi(), SendAdvance, null, null);
    }

    private void SendAdvance() {
		// Sends the currently selected id and then closes the panel. Both direct calls and the
		// WantConsume callback end here.
		T3MsgHandle.MsgMagicWeapon.SendAdvance(FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().mSelcetMWId);
		GameUIManager.instance.ShowWindow("PMU_MagicUpgrade", false);
    }

    private void OnAddAdvancePet()
    {
        // Same flow as OnSelectClicked, but with AdvanceSelect mode set.
        FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().mMWSelectMode = Common.TMWSelectMode.AdvanceSelect;
        GameUIManager.instance.ShowWindow("PMS_MagicSelect", true);
    }

    //事件响应
    private void OnAdvancePrieview(ClientEvent eve)
    {
        // Copies the first five values of the manager's preview array into the jinhua preview
        // labels. It expects that array to hold at least five entries.
        for (byte i = 0; i < 5; i++)
        {
            mJinHuaPreViewPropertyLabels[i].text = FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().mPropertyPrevie[i].ToString();
        }
    }

    private void OnSwallowPreview(ClientEvent eve)
    {

        // Writes manager preview data into the shenji group: the level, five property values,
        // preview exp and money cost. It does nothing if the selected weapon or its sheet cannot
        // be resolved.
        ulong theMWId = FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().mSelcetMWId;
        if (theMWId == 0)
            return;
        FenteDex.MagicWeapon theMW = FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().GetMagicWeapnById(theMWId);
        if (theMW == null)
            return;
        T3Sheets.MagicWeaponSheet theMWsheet = theMW.GetSheet();
        if (theMWsheet == null)
            return;

        mUpLevelPreViewLevelLabel.text = FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().mLevelPreview.ToString();
        for (byte i = 0; i < 5; i++)
        {
            mUpLevelPreViewPropertyLabels[i].text = FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().mPropertyPrevie[i].ToString();
        }
        if (mExpProgressBar.centerLabel != null)
        {
            mExpProgressBar.centerLabel.text = string.Format("{0}/{1}", FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().mPreViewExp, FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().mPreViewMaxExp);
            // The bar and its text are updated only when the bar has a center label. Without one,
            // the preview exp is not shown at all.
            mExpProgressBar.sliderValue = FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().mPreViewExp / (float)FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().mPreViewMaxExp;
        }
        // The level is shown in the TextGreen style only when the preview level is strictly
        // higher. For example, a preview of 12 against a current level of 10 is green, while 10
        // against 10 stays plain.
        if (mMainMWLevelLabel != null)
            if(FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().mLevelPreview>theMW.GetLevel())
                mMainMWLevelLabel.text = string.Format("<S=TextGreen>Lv.{0}/{1}</S>", FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().mLevelPreview.ToString(), theMWsheet.GetMaxLevel().ToString());
            else
                mMainMWLevelLabel.text = string.Format("Lv.{0}/{1}", FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().mLevelPreview.ToString(), theMWsheet.GetMaxLevel().ToString());
        // Uses mPreViewMoneyNeed from the manager, not the sheet's consume money used by the
        // jinhua group.
        bool isEnought = FenteDex.Singleton<FenteDex.MoneyManger>.GetInstance().CanAfford(FenteDex.T3MoneyType.UNBOUND_MONEY, FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().mPreViewMoneyNeed);
        if (mUPGradeMoney != null)
        {
            mStrBuilder.Length = 0;
            mStrBuilder.AppendFormat("{0}{1}", FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().mPreViewMoneyNeed.ToString(), "<I=1,30,30>#item_1:tongqian</I>");
            string theContent = mStrBuilder.ToString();
            ClientCommon.DrawStrWithEnable(ref theContent, isEnought);
            mUPGradeMoney.text = theContent;
        }
        if (mButtonSwallow != null)
        {
            // Reaching max level disables swallowing whatever the money: level 10 with a max of 10
            // stays disabled even when the cost can be paid. Otherwise the button follows money
            // sufficiency.
            if (theMW.GetLevel() >= theMWsheet.GetMaxLevel())
                mButtonSwallow.disable = true;
            else
                mButtonSwallow.disable = !isEnought;
        }
    }

    private void OnSwallowSelected(ClientEvent eve)
    {
        // Fills only the empty slots, taking ids one by one from the front of
        // MagicWeaponSelectPanel.mSelectedFoods and removing each. For example, with slot 0 taken
        // and list [a, b], slot 1 gets a and slot 2 gets b, slots 3 to 5 are cleared, and the list
        // ends empty.
        for (uint i = 0; i < mFoodPet.Length; i++)
        {
            if (mFoodPet[i] == null)
                continue;
            if (mFoodPet[i].mId != 0)
                continue;

            if (MagicWeaponSelectPanel.mSelectedFoods != null && MagicWeaponSelectPanel.mSelectedFoods.Count != 0)
            {
                mFoodPet[i].FillData(MagicWeaponSelectPanel.mSelectedFoods [0]);
                MagicWeaponSelectPanel.mSelectedFoods.RemoveAt(0);
            }
            else {
                mFoodPet[i].Clear();
            }
        }
        // After the slots change, the manager is asked to recompute the swallow.
        FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().trySwallow();
    }

    private void OnLightFadeOut(ClientEvent eve)
    {
        if (mLightObj != null)
            mLightObj.SetActive(false);
    }

    private void OnSelectAdvancePet(ClientEvent eve)
    {
        // A repeat GESelectAdvancePet stops any fill still running first, so two fills never write
        // the same labels and builder in turn. StartCoroutine is given the method by name, so
        // renaming FillAdvanceInfo breaks this call.
        StopAllCoroutines();//安全起见，先尝试停止所有在该组件上的协程
        StartCoroutine("FillAdvanceInfo");
    }

    /// <summary>
    /// 一键选择神剑
    /// </summary>
    public void OnAutoSelectMW()
    {
        // 限制点击频率
        if (UnityEngine.Time.realtimeSinceStartup - FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().mLastSpeedTime < FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().mMinDeltaTime)
        {
            FenteDex.RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("CLIENT_REQUIRE_TOO_FREQUENCLY");
            return;
        }

        // The timestamp lives on MagicWeaponManager and is updated before the other checks. A
        // click that is then refused (slots full, nothing to pick) still starts a new wait.
        FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().mLastSpeedTime = UnityEngine.Time.realtimeSinceStartup;

        // The checks below run in order: a null list returns silently, then full slots, an empty
        // list, all candidates already added, and a weapon that needs advancing each show their
        // own message.
        System.Collections.Generic.List<FenteDex.MagicWeapon> effectMWList = FenteDex.Singleton<FenteDex.MagicWeaponManager>.Instance.GetAutoSelectMagicWeaponList();
        if (effectMWList == null)
            return;

        //是否有空位子

        if (GetEmptyHoles() == 0)
        {
            FenteDex.RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("PET_ADD_FULL");
            return;
        }

        // 是否可选择
        if (effectMWList.Count == 0)
        {
            FenteDex.RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("GMPETSELECTFAIL");
            return;
        }

        //是否已全部添加
        if (IsAllAdd())
        {
            FenteDex.RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("PET_All_ADD");
            return;
        }

        //是否需要进阶
        if (IsNeedAdvance())
        {
            FenteDex.RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("Pet_Need_Advance");
            return;
        }

        // Candidates are taken in list order. Ones that are null, have id 0 or already sit in a
        // slot are skipped. Each remaining candidate goes into the first slot whose mFoodIds entry
        // is 0.
        for (int i = 0; i < effectMWList.Count; ++i)
        {
            if (effectMWList[i] != null && effectMWList[i].GetId() != 0 && IsNotFilled(effectMWList[i].GetId()))
            {
                for (int j = 0; j < 6; j++)
                {
                    // A slot counts as free by its mFoodIds entry, while IsNotFilled reads
                    // mFoodPet mId. Within this panel, the id array is only written when
                    // ClearFoodPetInfo zeroes it.
                    if (mFoodIds[j] != 0)
                        continue;

                    if (mFoodPet[j] != null)
                    {
                        mFoodPet[j].FillData(effectMWList[i].GetId());
                        break;
                    }
                }
            }
        }

        // After filling, the swallow button is enabled, and GEMWSwallowSelected is pushed so
        // OnSwallowSelected runs and calls the manager's trySwallow.
        if (effectMWList.Count > 0)
        {
            mButtonSwallow.disable = false;
            ClientEvent pushEvent = FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().CreateEvent();
            if (pushEvent != null)
            {
                pushEvent.SetID(Common.GameEventID.GEMWSwallowSelected);
                FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().PushEvent(pushEvent);
            }
        }
    }

    public bool IsNotFilled(ulong petId)
    {
        // Returns true when no slot holds petId. A null slot array returns false, so nothing is
        // treated as placeable. Id 0 never matches a slot because of the mId != 0 test.
        if (mFoodPet == null)
        {
            return false;
        }
        for (int i = 0; i < mFoodPet.Length; i++)
        {
            if (mFoodPet[i] != null && mFoodPet[i].mId != 0 && mFoodPet[i].mId == petId)
            {
                return false;
            }
        }
        return true;
    }

    public int GetEmptyHoles()
    {
        // Counts zero entries in the shared id array. That is 6 when nothing is chosen and 0 when
        // all slots are taken.
        int emptyCounter = 0;
        for (int i = 0; i < mFoodIds.Length; i++)
        {
            if (mFoodIds[i] == 0)
            {
                emptyCounter++;
            }
        }
        return emptyCounter;
    }


    public bool IsAllAdd()
    {
		// Fetches the candidate list again and returns true only when every usable candidate
		// already sits in a slot. An empty list returns true, and a null list returns false.
		System.Collections.Generic.List<FenteDex.MagicWeapon> effectMWList = FenteDex.Singleton<FenteDex.MagicWeaponManager>.Instance.GetAutoSelectMagicWeaponList();
        if (effectMWList == null)
            return false;

        for (int i = 0; i < effectMWList.Count; ++i)
        {
            if (effectMWList[i] != null && effectMWList[i].GetId() != 0 && IsNotFilled(effectMWList[i].GetId()))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 是否需要进阶
    /// </summary>
    /// <returns></returns>
    private bool IsNeedAdvance()
    {
        ulong selectPetId = 0;
        // Inside the PetHouse dungeon the PetHouseManager's PetId is checked; elsewhere the active
        // weapon's id is used.
        if (FenteDex.Singleton<FenteDex.DungeonManager>.GetInstance().GetDunType() == Common.TDungeonType.PetHouse)
        {
            selectPetId = FenteDex.Singleton<FenteDex.PetHouseManager>.Instance.PetId;
        }
        else
        {
            selectPetId = FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().GetActiveMagicWeaponId();
        }
        // No selected weapon counts as needing advance, so OnAutoSelectMW refuses to pick food in
        // that case.
        if (selectPetId == 0)
        {
            return true;
        }
		Common.TMagicWeaponState theState = FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().GetMagicWeaponState(selectPetId);
		if (theState == Common.TMagicWeaponState.CanAdvance)
        {
            return true;
        }
               return false;
    }

    // 填充协程
    private System.Collections.IEnumerator FillAdvanceInfo()
    {
        // Repeats OnShow's logic, but yields between groups of widget updates so the work is
        // spread over frames.
        Common.TMagicWeaponState theState = FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().GetMagicWeaponState(FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().mSelcetMWId);
        if (theState == Common.TMagicWeaponState.CannotAdvance)
        {
            OnQuitClicked();
            yield break;
        }
        ulong theMWId = FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().mSelcetMWId;
        if (theMWId == 0)
            yield break;
        FenteDex.MagicWeapon theMW = FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().GetMagicWeapnById(theMWId);
        if (theMW == null)
            yield break;
        T3Sheets.MagicWeaponSheet theMWsheet = theMW.GetSheet();
        if (theMWsheet == null)
            yield break;
        // 显示界面
        if (theState == Common.TMagicWeaponState.CanAdvance)
        {
            if (mJinHuaObj != null)
                mJinHuaObj.SetActive(true);
            if (mShenJiObj != null)
                mShenJiObj.SetActive(false);
            // get advance MWSheet
            string theAdvanceMWsheet = theMWsheet.GetAdvanceSheet();
            T3Sheets.MagicWeaponSheet theAdvaceMWsheet = SheetManager.GetInstance().GetMagicWeaponSheet(theAdvanceMWsheet);
            if (theAdvaceMWsheet == null)
                yield break;
            // In a Unity coroutine, yielding any ordinary value such as 1 resumes on the next
            // frame. The jinhua title, preview names and property rows therefore appear one frame
            // apart.
            yield return 1;
            // Title
            mJinHuaIcon.SetIcon(theMWsheet.GetAtlas(), theMWsheet.GetSprite());

            if (mRLabelName != null)
            {
                mRLabelName.text = theMWsheet.GetNameWithColor();
            }
            yield return 1;

            mJinjiePreViewIcon.SetIcon(theAdvaceMWsheet.GetAtlas(), theAdvaceMWsheet.GetSprite());

            if (mRLabelPreviewName != null)
            {
                mRLabelPreviewName.text = theAdvaceMWsheet.GetNameWithColor();
            }

            yield return 1;

            // Preview
            {
                for (byte i = 0; i < 5; i++)
                {
                    mJinHuaProperyLabels[i].text = theMW.GetProperyValue((Common.CharacteristicsType)i).ToString();
                }
                mJinHuaLevelLabel.text = theMW.GetLevel().ToString();
                mJinHuaPreviewLabel.text = theMW.GetLevel().ToString();
            }
            yield return 1;
            // Sucai;
            {
                // zhenqi & money
                {
                    bool theCostEnought = true;

                    FenteDex.UserEntity theEntity = FenteDex.Singleton<FenteDex.EntityManager>.GetInstance().GetUserEntity();
                    if (theEntity == null)
                        yield break;

                    // lingqi
                    {
                        int lingqi = FenteDex.Singleton<Riches>.GetInstance().GetRiches(Common.TRichesType.LingQi);
                        bool isEnought = (theMWsheet.GetConsumeLingQi() <= lingqi);
                        theCostEnought = theCostEnought && isEnought;
                        if (mJinjieLingQiLabel != null)
                        {
                            mStrBuilder.Length = 0;
                            mStrBuilder.AppendFormat("{0}{1}", theMWsheet.GetConsumeLingQi().ToString(), "<I=1,30,30>#item_1:zhenqi</I>");
                            string theContent = mStrBuilder.ToString();
                            ClientCommon.DrawStrWithEnable(ref theContent, isEnought);
                            mJinjieLingQiLabel.text = theContent;
                        }
                    }
                    yield return 1;
                    // money
                    {
                        bool isEnought = FenteDex.Singleton<FenteDex.MoneyManger>.GetInstance().CanAfford(FenteDex.T3MoneyType.UNBOUND_MONEY, theMWsheet.GetConsumeMoney());
                        theCostEnought = theCostEnought && isEnought;
                        if (mJinjieMoneyLabel != null)
                        {
                            mStrBuilder.Length = 0;
                            mStrBuilder.AppendFormat("{0}{1}", theMWsheet.GetConsumeMoney().ToString(), "<I=1,30,30>#item_1:tongqian</I>");
                            string theContent = mStrBuilder.ToString();
                            ClientCommon.DrawStrWithEnable(ref theContent, isEnought);
                            mJinjieMoneyLabel.text = theContent;
                        }
                    }
                    yield return 1;
                }
                // cards
                uint pos = 0;
                if (theMWsheet.GetConsumeCards() != null)
                {
                    for (uint i = 0; i < theMWsheet.GetConsumeCards().Length; i++)
                    {
                        T3Sheets.MagicWeaponSheet theSheet = SheetManager.GetInstance().GetMagicWeaponSheet(theMWsheet.GetConsumeCards()[i].Sheet);
                        if (theSheet == null)
                            continue;
                        if (pos < 6)
                        {
                            // show this
                            mJinjieSucai[pos].SetIcon(theSheet.GetAtlas(), theSheet.GetSprite());
                            string theName = theSheet.GetName();
                            ClientCommon.DrawStrWithColor(ref theName, theSheet.GetQuality());
                            mAMlNameLabel[pos].text = theName;
                            uint theNeedQuanity = theMWsheet.GetConsumeCards()[i].Number;
                            uint theQuantiy = FenteDex.Singleton<FenteDex.MagicWeaponManager>.GetInstance().GetFreeMWCountBySheet(theSheet.sheetID.ID);
                            mStrBuilder.Length = 0;
                            mStrBuilder.AppendFormat("{0}/{1}", theQuantiy, theNeedQuanity);
                            string theNum = mStrBuilder.ToString();
                            ClientCommon.DrawStrWithEnable(ref theNum, theNeedQuanity <= theQuantiy);
                            theCostEnought = theCostEnought && (theNeedQuanity <= theQuantiy);
                            mAMNumLabel[pos].text = theNum;
                            mTempMaterialBtn[pos].mWords = string.Empty;
                            pos++;
                        }
                        // The yield also runs for entries that were skipped or fell beyond six
                        // slots, so every card or item entry costs one frame.
                        yield return 1;
                    }
                }
                // items
                if (theMWsheet.GetConsumeItems() != null)
                {
                    for (uint i = 0; i < theMWsheet.GetConsumeItems().Length; i++)
                    {
                        T3Sheets.ItemSheet theSheet = SheetManager.GetInstance().GetItemSheet(theMWsheet.GetConsumeItems()[i].Sheet);
                        if (theSheet == null)
                            continue;
                        if (pos < 6)
                        {
                            // show this
                            mJinjieSucai[pos].SetIcon(theSheet.m_Atlas, theSheet.m_Icon);
                            string theName = theSheet.m_Name;
                            ClientCommon.DrawStrWithColor(ref theName, theSheet.ItemClass);
                            mAMlNameLabel[pos].text = theName;
                            uint theNeedQuantiy = theMWsheet.GetConsumeItems()[i].Number;
                            uint theQuantity = InventoriesManager.instance.GetItemCountBySheet(theSheet);
                            mStrBuilder.Length = 0;
                            mStrBuilder.AppendFormat("{0}/{1}", theQuantity, theNeedQuantiy);
                            string theNum = mStrBuilder.ToString();
                            ClientCommon.DrawStrWithEnable(ref theNum, theNeedQuantiy <= theQuantity);
                            theCostEnought = theCostEnought && (theNeedQuantiy <= theQuantity);
                            mAMNumLabel[pos].text = theNum;
                            mTempMaterialBtn[pos].mWords = theSheet.itemDescription;
                            pos++;
                        }
                        yield return 1;
                    }
                }
                // clear
                for (uint i = pos; i < 6; i++)
                {
                    // As in OnShow, slots from pos to 5 are blanked. With no cards and no items,
                    // all six slots end empty.
                    mJinjieSucai[i].ClearIcon();
                    mAMlNameLabel[i].text = string.Empty;
                    mAMNumLabel[i].text = string.Empty;
                    mTempMaterialBtn[i].mWords = string.Empty;
                }
            }
        }
        else
        {
            if (mShenJiObj != null)
                mShenJiObj.SetActive(true);
            if (mJinHuaObj != null)
                mJinHuaObj.SetActive(false);

            if (mButtonSwallow != null)
            {
                mButtonSwallow.disable = true; //fix，客户端策划要求始终禁用
            }
            mMainMWIcon.SetIcon(theMWsheet.GetAtlas(), theMWsheet.GetSprite());
            for (byte i = 0; i < 5; i++)
            {
                mUpLevelProperyLabels[i].text = theMW.GetProperyValue((Common.CharacteristicsType)i).ToString();
                mUpLevelPreViewPropertyLabels[i].text = string.Empty;
            }
            // In the shenji branch, only the icon and property rows are set before the one-frame
            // pause. The level, exp and money labels follow on the next frame.
            yield return 1;
            mUPGradeMoney.text = string.Empty;
            mUpLevelLevelLabel.text = theMW.GetLevel().ToString();
            if (mMainMWLevelLabel != null)
                mMainMWLevelLabel.text = string.Format("Lv.{0}/{1}", theMW.GetLevel().ToString(), theMWsheet.GetMaxLevel().ToString());
            mUpLevelPreViewLevelLabel.text = string.Empty;

            mExpProgressBar.sliderValue = theMW.GetExp() / (float)theMW.GetMaxExp();
            if (mExpProgressBar.centerLabel != null)
            {
                mExpProgressBar.centerLabel.text = string.Format("{0}/{1}", theMW.GetExp().ToString(), theMW.GetMaxExp().ToString());
            }

            // Ends the refill by emptying all food slots and the shared id array, as OnShow does.
            ClearFoodPetInfo();
        }
    }
	
}
