/*
 * Shows the active magic weapon: its name, level, experience, five property values, main and vice
 * skills, score, carry level and recast costs, plus a 3D model shown through an avatar sprite.
 * Awake caches child widgets by path, wires button callbacks and subscribes to four client events,
 * and OnRemove undoes that wiring. OnShow either fills the panel through a coroutine spread over
 * several frames, when no sheet is cached yet, or only rebuilds the model. Flush does the same
 * refresh in one call when an event reports a change. mOldPetSheet and mPetEntity are shared by
 * these paths: the model is rebuilt only when the active weapon's sheet differs from the cached
 * one, and its load-complete callback sets layer, scale and avatar preview.
 */
using Common;
using System;
using System.Collections;
using System.Text;
using FenteDex;
using T3Sheets;
using GalsaTix;
using UnityEngine;

/// <summary>
/// 法宝
/// </summary>
class MagicWeaponPanel : GameUIPanelBase
{
    /// <summary>
    /// 重铸灵气消耗
    /// </summary>
    private ExUIRichLabel mLingQiSpendLabel;

    /// <summary>
    /// 重铸铜钱消耗
    /// </summary>
    private ExUIRichLabel mMoneySpendLabel;


    /// <summary>
    /// 技能1 Icon
    /// </summary>
    private SimpleIcon mMainSkillIcon = null;

    /// <summary>
    /// 技能2 Icon
    /// </summary>
    private SimpleIcon mViceSkillIcon = null;

    /// <summary>
    /// Filled by the refresh with the skill name, recoloured in place by the skill's class.
    /// </summary>
    private ExUIRichLabel mMainSkillName = null;

    /// <summary>
    /// Shows the skill's explanation, or a static placeholder string when the weapon has no main
    /// skill.
    /// </summary>
    private UILabel mMainSkillDes = null;

    private ExUIRichLabel mViceSkillName = null;

    private UILabel mViceSkillDes = null;

    /// <summary>
    /// Its text and enabled state are set by the refresh's switch on the weapon state; clicks go to
    /// OnUPLevelClicked.
    /// </summary>
    private ExUIButton mUpLevelButton = null;

    /// <summary>
    /// Slider holds exp divided by max exp, and its centre label shows "exp/max".
    /// </summary>
    private ExUIProgressBar mExpBar = null;

    private ExUIRichLabel mNameLabel = null;

    private UILabel mLevelLabel = null;

    /// <summary>
    /// Shows the carry level taken from the weapon's sheet.
    /// </summary>
    private UILabel mBringLabel = null;

    private UILabel mScoreLabel = null;
    // 生成文字的时候使用
    StringBuilder mStrBuilder = new StringBuilder(32);

    // 建立5个属性label
    private UILabel[] mPropertyLabels = new UILabel[5];

    // 宠物主动技能
    private FenteDex.Phrase mMainSkill = new FenteDex.Phrase();
    /// <summary>
    /// Rebuilt from the vice skill id on every refresh, like mMainSkill, to supply icon atlas, icon
    /// name and skill sheet.
    /// </summary>
    private FenteDex.Phrase mViceSkill = new FenteDex.Phrase();

    /// <summary>
    /// Model entity for the displayed weapon. It is created in CreatePetObject and removed in
    /// OnClose, in a refresh that finds a new sheet, or in OnRemove.
    /// </summary>
    private PetEntity mPetEntity = null;

    /// <summary>
    /// Sheet the current model was built for. Null means no refresh has cached one yet, which makes
    /// OnShow take the coroutine path.
    /// </summary>
    private T3Sheets.MagicWeaponSheet mOldPetSheet = null;

    /// <summary>
    /// Sprite the avatar preview is drawn into. It is registered with AvatarManager in Awake and
    /// handed to CreateCharacterPreview.
    /// </summary>
    private UISlicedSprite mAvatarSprite = null;
    private ExUIButton mButtonRecast = null;

    /// <summary>
    /// Disabled by OnShow while the current dungeon type is PetHouse.
    /// </summary>
    private ExUIButton buttonMWList = null;

    /// <summary>
    /// True between OnShow and OnClose. While false, Flush updates labels and caches the sheet but
    /// skips model creation, and OnShow builds the model later.
    /// </summary>
    private bool mIsShown = false;

    /// <summary>
    /// Runs once. It looks up every widget under "Anchor/Window" by relative path, and most lookups
    /// are null-checked before use.
    /// </summary>
    void Awake()
    {
        GameUIManager.SetUILayer(gameObject, UILayerLevel.Level_1);

        GameObject window = ObjectCommon.GetChild(gameObject, "Anchor/Window");

        mLingQiSpendLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(window, "gjcz/rl1");
        mMoneySpendLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(window, "gjcz/rl2");

        mButtonRecast = ObjectCommon.GetChildComponent<ExUIButton>(window, "gjcz/sx/b1");
        if (mButtonRecast != null)
        {
            mButtonRecast.OnButtonClick = OnButtonRecastClicked;
            // Starts disabled. OnRecastInfoChanged enables it once the active weapon's quality is
            // not White.
            mButtonRecast.disable = true;
        }

        // AddChildComponent attaches the icon component to the child, and the next line binds it
        // to the sliced sprite on that same child.
        mMainSkillIcon = ObjectCommon.AddChildComponent<SimpleIcon>(window, "jn/it1/ss2");
        mMainSkillIcon.mSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(window, "jn/it1/ss2");

        mViceSkillIcon = ObjectCommon.AddChildComponent<SimpleIcon>(window, "jn/it2/ss2");
        mViceSkillIcon.mSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(window, "jn/it2/ss2");

        mMainSkillName = ObjectCommon.GetChildComponent<ExUIRichLabel>(window, "jn/l2");
        mMainSkillDes = ObjectCommon.GetChildComponent<UILabel>(window, "jn/l4");
        if (mMainSkillDes != null)
        {
            mMainSkillDes.text = string.Empty;
        }
        mViceSkillName = ObjectCommon.GetChildComponent<ExUIRichLabel>(window, "jn/l6");
        mViceSkillDes = ObjectCommon.GetChildComponent<UILabel>(window, "jn/l8");
        if (mViceSkillDes != null)
        {
            mViceSkillDes.text = string.Empty;
        }
        // avatar
        mAvatarSprite = ObjectCommon.AddChildComponent<UISlicedSprite>(window, "xianchong");
        // Registered under the same window name that OnQuitClicked and OnMWListClicked pass to
        // ShowWindow to hide this panel.
        AvatarManager.GetInstance().AddUserAvatarSprite(mAvatarSprite, "PMW_MagicWeapon");

        mUpLevelButton = ObjectCommon.GetChildComponent<ExUIButton>(window, "gjcz/sx/b2");
        if (mUpLevelButton != null)
        {
            mUpLevelButton.OnButtonClick = OnUPLevelClicked;
            // Stays disabled until a refresh sees CanAdvance or CanSwallow.
            mUpLevelButton.disable = true;
        }

        // 建立5个属性label
        for (uint i = 0; i < 5; i++)
        {
            // The shared builder is cleared before each path. For i = 0 the path is "sx/l1", and
            // for i = 4 it is "sx/l5".
            mStrBuilder.Length = 0;
            mStrBuilder.AppendFormat("sx/l{0}", (i + 1).ToString());
            // Array index i later matches the CharacteristicsType value cast from the same index
            // in the refresh.
            mPropertyLabels[i] = ObjectCommon.GetChildComponent<UILabel>(window, mStrBuilder.ToString());
        }
        

        buttonMWList = ObjectCommon.GetChildComponent<ExUIButton>(window, "xs/b1");
        if (buttonMWList != null)
        {
            buttonMWList.OnButtonClick = OnMWListClicked;
        }

        // 退出小鸡界面
        ExUIButton quitPanelButton = ObjectCommon.GetChildComponent<ExUIButton>(window, "xs/b5");
        if (quitPanelButton != null)
        {
            quitPanelButton.OnButtonClick = OnQuitClicked;
        }

        // 选择战宠展示
        ExUIButton exchangeButton = ObjectCommon.GetChildComponent<ExUIButton>(window, "xs/b2");
        if (exchangeButton != null)
        {
            exchangeButton.OnButtonClick = OnSelectFightClicked;
        }

        mExpBar = ObjectCommon.GetChildComponent<ExUIProgressBar>(window, "xs/p1");
        if (mExpBar != null)
        {
            // Bar and its text start empty until a refresh with a non-zero max exp fills them.
            mExpBar.sliderValue = 0;
            if (mExpBar.centerLabel != null)
            {
                mExpBar.centerLabel.text = string.Empty;
            }
        }

        mNameLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(window, "xs/xx/l1");

        mLevelLabel = ObjectCommon.GetChildComponent<UILabel>(window, "xs/xx/l2");
        if (mLevelLabel != null)
        {
            mLevelLabel.text = string.Empty;
        }

        mBringLabel = ObjectCommon.GetChildComponent<UILabel>(window, "l1");
        if (mBringLabel != null)
        {
            mBringLabel.text = string.Empty;
        }

        mScoreLabel = ObjectCommon.GetChildComponent<UILabel>(window, "l3");
        if (mScoreLabel != null)
        {
            mScoreLabel.text = string.Empty;
        }

        GameObject card = ObjectCommon.GetChild(window, "back");
        if (card != null)
        {
            // A listener is added to the card background so clicking the card opens the same
            // selection window as the exchange button.
            UIEventListener listener = card.AddComponent<UIEventListener>();
            if (listener != null)
            {
                listener.onClick = OnSelectActiveClicked;
            }
        }


        ExUIButton helpButton = ObjectCommon.GetChildComponent<ExUIButton>(window, "b_help");
        if (null != helpButton)
        {
            helpButton.OnButtonClick = OnHelpBtnClick;
        }

        //  监听激活的法宝发生改变
        ClientEventManager.GetInstance().AddProcessFunction(GameEventID.GEUIActiveMagicWeaponChanged, OnActiveMagicWeaponChanged);
        // 监听宠物发生改变
        ClientEventManager.GetInstance().AddProcessFunction(GameEventID.GEUIMagicWeaponChanged, OnMagicWeaponChanged);

        // 监听灵气，银两变化
        ClientEventManager.GetInstance().AddProcessFunction(GameEventID.GEMoneyChanged, OnRecastInfoChanged);
        // Money and riches changes both route to OnRecastInfoChanged. OnRemove must remove these
        // four handlers with the same method groups.
        ClientEventManager.GetInstance().AddProcessFunction(GameEventID.GERichesChanged, OnRecastInfoChanged);
    }

    private void OnHelpBtnClick()
    {
        StoryGuideManager.GetInstance().ShowStoryGuideWindow(StoryGuideKey.xian_chong);
    }

    /// <summary>
    /// Marks the panel shown before any refresh, so a Flush running from an event during this call
    /// may create the model.
    /// </summary>
    public override void OnShow()
    {
        mIsShown = true;
        // With no cached sheet, the full refresh runs in the coroutine. Otherwise the labels are
        // taken as already current from earlier refreshes, and only the model destroyed by OnClose
        // is rebuilt.
        if (mOldPetSheet == null)
        {
            // 将对象制造降低到协程里面
            StopAllCoroutines();
            // Any earlier refresh coroutine is stopped first so two of them never interleave
            // writes to the same labels and model fields.
            StartCoroutine(CoroutineFlushPanel());
        }
        else
        {
            CreatePetObject();
        }

        // Inside the PetHouse dungeon the list button is disabled. Its handler sends a request to
        // enter that dungeon.
        if (DungeonManager.GetInstance().GetDunType() == Common.TDungeonType.PetHouse)
        {
            if (buttonMWList != null)
            {
                buttonMWList.disable = true;
            }
        }
        else if (buttonMWList != null)
        {
            buttonMWList.disable = false;
        }
    }

    /// <summary>
    /// Requires mOldPetSheet to be non-null, since its sheet ID is read. An entity is created only
    /// when none exists, but the load handler is subscribed on every call.
    /// </summary>
    private void CreatePetObject()
    {
        //创建法宝
        if (mPetEntity == null)
        {
            // The "as" cast yields null if the added entity is not a PetEntity, and then nothing
            // is subscribed.
            mPetEntity = EntityManager.GetInstance().AddObjEntity(mOldPetSheet.sheetID.ID) as PetEntity;
        }

        if (mPetEntity != null)
        {
            mPetEntity.LoadCompleteEvent += new PetEntity.LoadCompleteHandle(this.AssetLoadSuccess);
        }
    }

    /// <summary>
    /// Acts only once the entity's instance object exists. If it is still missing, the handler
    /// stays subscribed for a later completion.
    /// </summary>
    private void AssetLoadSuccess()
    {
        if (mPetEntity != null && mPetEntity.GetInstance() != null && mPetEntity.GetInstance().InstanceObject != null)
        {
            // Removing through a new delegate instance works because delegate equality compares
            // target and method.
            mPetEntity.LoadCompleteEvent -= new PetEntity.LoadCompleteHandle(this.AssetLoadSuccess);

            mPetEntity.GetInstance().InstanceObject.layer = LayerMask.NameToLayer("User");
            mPetEntity.IsUpdate = false;
            mPetEntity.GetInstance().scale = 1f;

            // The model is placed on the "User" layer before InitAvatar is called with that same
            // layer.
            AvatarManager.GetInstance().InitAvatar(mPetEntity.GetInstance().InstanceObject, LayerMask.NameToLayer("User"), false);

            //偶尔出现avatar启动时还没创建好，或者创建好了但因为没加载出来logo还不显示的情况
            //这里强制再次创建
            CreateCharacterPreview();
        }
    }

    /// <summary>
    /// Unsubscribes, resets rotation, releases the entity's slot and resets AvatarManager.
    /// mOldPetSheet is kept, so the next OnShow skips the coroutine and only rebuilds the model.
    /// </summary>
    public override void OnClose()
    {
        mIsShown = false;
        if (mPetEntity != null)
        {
            mPetEntity.LoadCompleteEvent -= new PetEntity.LoadCompleteHandle(this.AssetLoadSuccess);
            if (mPetEntity.GetInstance() != null && mPetEntity.GetInstance().InstanceObject != null)
            {
                // 还原旋转
                mPetEntity.GetInstance().GetTransform().localEulerAngles = Vector3.zero;
            }
            // The slot is read before the field is nulled, because the slot identifies the entity
            // to EntityManager.
            EntityManager.GetInstance().RemoveObjEntity(mPetEntity.GetSlot());
            mPetEntity = null;
        }

        AvatarManager.GetInstance().Reset();
    }

    /// <summary>
    /// Mirrors Awake: it removes the four event handlers and clears the click callbacks that Awake
    /// set.
    /// </summary>
    public override void OnRemove()
    {
        //  监听激活的法宝发生改变
        ClientEventManager.GetInstance().RemoveProcessFunction(GameEventID.GEUIActiveMagicWeaponChanged, OnActiveMagicWeaponChanged);
        // 监听宠物发生改变
        ClientEventManager.GetInstance().RemoveProcessFunction(GameEventID.GEUIMagicWeaponChanged, OnMagicWeaponChanged);


        // 监听灵气，银两变化
        ClientEventManager.GetInstance().RemoveProcessFunction(GameEventID.GEMoneyChanged, OnRecastInfoChanged);
        ClientEventManager.GetInstance().RemoveProcessFunction(GameEventID.GERichesChanged, OnRecastInfoChanged);

        GameObject window = ObjectCommon.GetChild(gameObject, "Anchor/Window");

        if (mButtonRecast != null)
        {
            mButtonRecast.OnButtonClick = null;
        }

        if (mUpLevelButton != null)
        {
            mUpLevelButton.OnButtonClick = null;
        }

        // "xs/b1" is the path Awake used for buttonMWList, so this clears the list button's
        // callback.
        ExUIButton upLevelButton = ObjectCommon.GetChildComponent<ExUIButton>(window, "xs/b1");
        if (upLevelButton != null)
        {
            upLevelButton.OnButtonClick = null;
        }

        // 退出小鸡界面
        ExUIButton quitPanelButton = ObjectCommon.GetChildComponent<ExUIButton>(window, "xs/b5");
        if (quitPanelButton != null)
        {
            quitPanelButton.OnButtonClick = null;
        }

        // 选择战宠展示
        ExUIButton exchangeButton = ObjectCommon.GetChildComponent<ExUIButton>(window, "xs/b2");
        if (exchangeButton != null)
        {
            exchangeButton.OnButtonClick = null;
        }

        GameObject card = ObjectCommon.GetChild(window, "back");
        if (card != null)
        {
            UIEventListener listener = card.GetComponent<UIEventListener>();
            if (listener != null)
            {
                listener.onClick = null;
            }
        }

        if (mAvatarSprite != null)
        {
            mAvatarSprite.atlas = null;
            mAvatarSprite = null;
        }

        if (mPetEntity != null)
        {
            // Unlike OnClose, this disposes the entity through its own OnRemoveOldEntity instead
            // of EntityManager.RemoveObjEntity.
            mPetEntity.OnRemoveOldEntity();
            mPetEntity = null;
        }

        // With the cache cleared, the next OnShow takes the coroutine path again.
        mOldPetSheet = null;
    }

    /// <summary>
    /// Asks VItemManager to consume the sheet's lingqi cost for the PetEnchant function. The recast
    /// request is sent only from the OnRealRecast callback, never directly here.
    /// </summary>
    private void OnButtonRecastClicked()
    {
        MagicWeaponSheet magicWeaponSheet = GetActiveMagicWeaponSheet();
        if (magicWeaponSheet == null)
        {
            return;
        }
        VItemManager.GetInstance().WantConsume(TConsumeFunction.PetEnchant, magicWeaponSheet.GetWashSkillLingQi(), OnRealRecast, null);
    }

    void OnRealRecast()
    {
        // The active id is read when the callback runs, not when the button was clicked.
        T3MsgHandle.MsgMagicWeapon.SendRecast(MagicWeaponManager.GetInstance().GetActiveMagicWeaponId());
    }

    /// <summary>
    /// An active id of 0 means no weapon is active, so nothing happens.
    /// </summary>
    void OnUPLevelClicked()
    {
        // 获取出战的宠物
        if (MagicWeaponManager.GetInstance().GetActiveMagicWeaponId() == 0)
        {
            return;
        }

        // The selected id is stored on the manager before the upgrade window opens.
        MagicWeaponManager.GetInstance().mSelcetMWId = MagicWeaponManager.GetInstance().GetActiveMagicWeaponId();

        TMagicWeaponState ret = MagicWeaponManager.GetInstance().GetMagicWeaponState(MagicWeaponManager.GetInstance().mSelcetMWId);
        // CannotAdvance returns without opening anything. CanAdvance sends the advance request and
        // then opens the upgrade window, and any other state, such as CanSwallow, opens it without
        // sending.
        if (ret == TMagicWeaponState.CannotAdvance)
        {
            return;
        }

        if (ret == TMagicWeaponState.CanAdvance)
        {
            // 可以进化。给服务器发消息
            T3MsgHandle.MsgMagicWeapon.SendTryAdvance(MagicWeaponManager.GetInstance().mSelcetMWId);
        }

        // 打开升级界面
        GameUIManager.instance.ShowWindow("PMU_MagicUpgrade");
    }

    void OnMWListClicked()
    {
        // Hides this panel and then asks the server to enter the pet house.
        GameUIManager.instance.ShowWindow("PMW_MagicWeapon", false);

        PetHouseManager.GetInstance().SendEnterPetHouseMsgToServer();
    }

    /// <summary>
    /// 退出面板
    /// </summary>
    void OnQuitClicked()
    {
        // 关闭面版
        GameUIManager.instance.ShowWindow("PMW_MagicWeapon", false);
    }

    /// <summary>
    /// 选择出战宠物
    /// </summary>
    /// <param name="go"></param>
    void OnSelectActiveClicked(GameObject go)
    {
        // 加载宠物打开界面
        OnSelectFightClicked();
    }

    /// <summary>
    /// The select mode is set to Active before "PMS_MagicSelect" opens, so the mode is in place
    /// when that window shows.
    /// </summary>
    void OnSelectFightClicked()
    {
        // 进入选择法宝界面
        MagicWeaponManager.GetInstance().mMWSelectMode = TMWSelectMode.Active;
        GameUIManager.instance.ShowWindow("PMS_MagicSelect");
    }

    // 监听新的法宝激活
    void OnActiveMagicWeaponChanged(ClientEvent eve)
    {
        // Any change of which weapon is active triggers a full refresh in one call.
        Flush();
    }

    // 监听法宝改变
    void OnMagicWeaponChanged(ClientEvent eve)
    {
        // The event's parameter at index 0 is read by ref into id as a ulong. Only a change to the
        // currently active weapon refreshes the panel.
        ulong id = 0;
        eve.GetParameter<ulong>(ref id, 0);

        if (id == MagicWeaponManager.GetInstance().GetActiveMagicWeaponId())
        {
            Flush();
        }
    }

    // 监听灵气银两变化
    void OnRecastInfoChanged(ClientEvent eve)
    {
        UserEntity player = EntityManager.GetInstance().GetUserEntity();
        if (player == null)
        {
            return;
        }

        MagicWeaponSheet magicWeaponSheet = GetActiveMagicWeaponSheet();
        if (magicWeaponSheet == null)
        {
            return;
        }

        Int32 curLingQi = Riches.GetInstance().GetRiches(TRichesType.LingQi);

        // Cost not above the current amount counts as enough: a cost of 200 with 200 lingqi gives
        // true, and with 150 gives false.
        bool lingQiEnough = magicWeaponSheet.GetWashSkillLingQi() <= curLingQi;

        if (mLingQiSpendLabel != null)
        {
            mStrBuilder.Length = 0;
            // Label text is the cost followed by inline icon markup, then recoloured in place by
            // DrawStrWithEnable according to affordability.
            mStrBuilder.AppendFormat("{0}{1}", magicWeaponSheet.GetWashSkillLingQi().ToString(), "<I=1,30,30>#item_1:zhenqi</I>");

            string str = mStrBuilder.ToString();
            ClientCommon.DrawStrWithEnable(ref str, lingQiEnough);
            mLingQiSpendLabel.text = str;
        }

        // Copper affordability is checked against unbound money through MoneyManger.CanAfford, not
        // by a direct comparison.
        bool moneyEnough = MoneyManger.GetInstance().CanAfford(T3MoneyType.UNBOUND_MONEY, magicWeaponSheet.GetWashSkillMoney());
        if (mMoneySpendLabel != null)
        {
            mStrBuilder.Length = 0;
            mStrBuilder.AppendFormat("{0}{1}", magicWeaponSheet.GetWashSkillMoney().ToString(), "<I=1,30,30>#item_1:tongqian</I>");

            string str = mStrBuilder.ToString();
            ClientCommon.DrawStrWithEnable(ref str, moneyEnough);
            mMoneySpendLabel.text = str;
        }

        // 没有属性可洗时候 按钮置灰
        if (mButtonRecast != null)
        {
            // Only quality decides the recast button's state: White disables it, and affordability
            // never does.
            mButtonRecast.disable = magicWeaponSheet.GetQuality() == Common.Quality.White;
        }
    }

    // 获取出战宠物的Sheet
    MagicWeaponSheet GetActiveMagicWeaponSheet()
    {
        MagicWeapon mw = MagicWeaponManager.GetInstance().GetActiveMagicWeapon();
        if (mw == null)
        {
            return null;
        }

        return mw.GetSheet();
    }

    void Clear()
    {
    }

    /// <summary>
    /// Synchronous form of CoroutineFlushPanel, running the same steps in one frame: labels, costs,
    /// exp, properties, skills, score, button state, carry level, then the model.
    /// </summary>
    void Flush()
    {
        // 刷得时候
        UInt64 mwId = MagicWeaponManager.GetInstance().GetActiveMagicWeaponId();
        if (mwId == 0)
        {
            Clear();
            return;
        }

        // 获取宠物
        MagicWeapon magicWeapon = MagicWeaponManager.GetInstance().GetMagicWeapnById(mwId);
        if (magicWeapon == null)
        {
            Clear();
            return;
        }

        MagicWeaponSheet petSheet = magicWeapon.GetSheet();
        if (petSheet == null)
        {
            // A missing sheet returns before any label changes.
            return;
        }

        // 刷名字，品质
        if (mNameLabel != null)
        {
            mNameLabel.text = petSheet.GetNameWithColorAndPotential();
        }

        // Level text is current over max: level 12 with max 60 shows "12/60".
        mLevelLabel.text = string.Format("{0}/{1}", magicWeapon.GetLevel().ToString(), petSheet.GetMaxLevel().ToString());

        // Reuses the event handler to refresh both cost labels and the recast button.
        OnRecastInfoChanged(null);

        // 等级及经验值
        Int64 exp = magicWeapon.GetExp();
        Int64 expUpgrade = magicWeapon.GetMaxExp();
        // A max exp of 0 leaves the bar untouched, avoiding division by zero. Exp 300 of 1200
        // gives a slider of 0.25 and the text "300/1200".
        if (expUpgrade != 0)
        {
            if (mExpBar != null)
            {
                mExpBar.sliderValue = (float)exp / expUpgrade;
            }

            if (mExpBar.centerLabel != null)
            {
                mStrBuilder.Length = 0;
                mStrBuilder.AppendFormat("{0}/{1}", exp.ToString(), expUpgrade.ToString());
                mExpBar.centerLabel.text = mStrBuilder.ToString();
            }
        }

        // 武力 灵性 体力 威力 智力
        for (uint idx = 0; idx < 5; ++idx)
        {
            // Indices 0 to 4 are cast to CharacteristicsType, so label order follows that enum's
            // first five values.
            mPropertyLabels[idx].text = magicWeapon.GetProperyValue((CharacteristicsType)idx).ToString();
        }

        // 技能相关
        // 主动技能
        UInt32 petactskillId = magicWeapon.GetMainSkillId();
        // A main skill id of 0 means none: the icon is cleared, the name emptied and a static
        // placeholder description shown.
        if (petactskillId == 0)
        {
            // 清理
            if (mMainSkillIcon != null)
            {
                mMainSkillIcon.ClearIcon();
            }

            if (mMainSkillName != null)
            {
                mMainSkillName.text = string.Empty;
            }

            if (mMainSkillDes != null)
            {
                mMainSkillDes.text = StringManagerParser.instance().GetStaticStringVal("pet_desc_mainskill");
            }
        }
        else
        {
            // 有主动技能的情况下
            mMainSkill.BuildPhrase(petactskillId);
            if (mMainSkillIcon != null)
            {
                // The icon comes from the atlas and sprite name of the phrase just built from the
                // skill id.
                mMainSkillIcon.SetIcon(mMainSkill.GetSkillAtlas(), mMainSkill.GetSkillIcon());
            }

            BrickSheet skillSheet = mMainSkill.GetSkillInfo();
            // A missing skill sheet ends the whole refresh here, so the vice skill, score, button,
            // carry level and model are not updated.
            if (skillSheet == null)
            {
                return;
            }

            // 设置名字和品质
            if (mMainSkillName != null)
            {
                string skillName = skillSheet.SkillName;
                // DrawStrWithColor rewrites the name through ref, colouring it by the skill's
                // class.
                ClientCommon.DrawStrWithColor(ref skillName, skillSheet.SkillClass);
                mMainSkillName.text = skillName;
            }

            // 设置描述
            if (mMainSkillDes != null)
            {
                mMainSkillDes.text = skillSheet.SkillExplain;
            }
        }

        // 副技能
        UInt32 viceSkillId = magicWeapon.GetViceSkill();
        // Same handling as the main skill, with its own placeholder string key.
        if (viceSkillId == 0)
        {
            if (mViceSkillIcon != null)
            {
                mViceSkillIcon.ClearIcon();
            }

            if (mViceSkillName != null)
            {
                mViceSkillName.text = string.Empty;
            }

            if (mViceSkillDes != null)
            {
                mViceSkillDes.text = StringManagerParser.instance().GetStaticStringVal("pet_desc_viceskill");
            }
        }
        else
        {
            // 有副技能的情况下
            mViceSkill.BuildPhrase(viceSkillId);
            if (mViceSkillIcon != null)
            {
                mViceSkillIcon.SetIcon(mViceSkill.GetSkillAtlas(), mViceSkill.GetSkillIcon());
            }

            BrickSheet skillSheet = mViceSkill.GetSkillInfo();
            // As with the main skill, returning here skips score, button, carry level and model.
            if (skillSheet == null)
            {
                return;
            }

            // 设置名字和品质
            if (mViceSkillName != null)
            {
                string skillName = skillSheet.SkillName;
                ClientCommon.DrawStrWithColor(ref skillName, skillSheet.SkillClass);
                mViceSkillName.text = skillName;
            }

            // 设置描述
            if (mViceSkillDes != null)
            {
                mViceSkillDes.text = skillSheet.SkillExplain;
            }
        }

        if (mScoreLabel != null)
        {
            mScoreLabel.text = magicWeapon.GetScore().ToString();
        }

        // 进化按钮改变文字，
        switch (MagicWeaponManager.GetInstance().GetMagicWeaponState(MagicWeaponManager.GetInstance().GetActiveMagicWeaponId()))
        {
            // CanAdvance and CannotAdvance share the advance text and differ only in enabled
            // state. Any state not listed leaves the button as it was.
            case TMagicWeaponState.CanAdvance:
                {
                    if (mUpLevelButton != null)
                    {
                        mUpLevelButton.text = StringManagerParser.instance().GetStaticStringVal("magicweapon_advance");

                        mUpLevelButton.disable = false;
                    }
                }
                break;
            case TMagicWeaponState.CannotAdvance:
                {
                    if (mUpLevelButton != null)
                    {
                        mUpLevelButton.text = StringManagerParser.instance().GetStaticStringVal("magicweapon_advance");

                        mUpLevelButton.disable = true;
                    }
                }
                break;
            // Swallowing uses its own text and keeps the button enabled.
            case TMagicWeaponState.CanSwallow:
                {
                    if (mUpLevelButton != null)
                    {
                        mUpLevelButton.text = StringManagerParser.instance().GetStaticStringVal("magicweapon_swallow");

                        mUpLevelButton.disable = false;
                    }
                }
                break;
        }


        mBringLabel.text = petSheet.GetBringLevel().ToString();

        // The model is kept only when a loaded instance exists and its sheet matches the cache. A
        // different sheet destroys it and falls through to rebuild it.
        if (mPetEntity != null && petSheet != null &&
            mPetEntity.GetInstance() != null)
        {
            // 确认是否要重新创建模型，如果SHEET改变了，需要重新创建模型
            if (petSheet != mOldPetSheet)
            {
                // 还原旋转
                if (mPetEntity.GetInstance().GetTransform() != null)
                {
                    mPetEntity.GetInstance().GetTransform().localEulerAngles = Vector3.zero;
                }

                // After release the field is nulled so CreatePetObject makes a new entity for the
                // new sheet.
                EntityManager.GetInstance().RemoveObjEntity(mPetEntity.GetSlot());
                mPetEntity = null;
            }
            else
            {
                return;
            }
        }

        // Reached when there is no entity, its instance is not loaded yet, or the sheet changed.
        // In these cases the new sheet is cached.
        mOldPetSheet = petSheet;

        // While hidden, only the sheet is cached, and OnShow builds the model from it later.
        if (!mIsShown)
        {
            return;
        }

        CreatePetObject();
    }

    // 协程函数
    IEnumerator CoroutineFlushPanel()
    {
        // 刷得时候
        UInt64 mwId = MagicWeaponManager.GetInstance().GetActiveMagicWeaponId();
        if (mwId == 0)
        {
            Clear();
            yield break;
        }

        // 获取宠物
        MagicWeapon magicWeapon = MagicWeaponManager.GetInstance().GetMagicWeapnById(mwId);
        if (magicWeapon == null)
        {
            Clear();
            yield break;
        }

        MagicWeaponSheet petSheet = magicWeapon.GetSheet();
        if (petSheet == null)
        {
            yield break;
        }

        // 刷名字，品质
        if (mNameLabel != null)
        {
            mNameLabel.text = petSheet.GetNameWithColorAndPotential();
        }

        mLevelLabel.text = string.Format("{0}/{1}", magicWeapon.GetLevel().ToString(), petSheet.GetMaxLevel().ToString());

        // From here on, later groups run on later frames, so widget state may change between them.
        yield return 1;

        OnRecastInfoChanged(null);

        // 等级及经验值
        Int64 exp = magicWeapon.GetExp();
        Int64 expUpgrade = magicWeapon.GetMaxExp();
        if (expUpgrade != 0)
        {
            if (mExpBar != null)
            {
                mExpBar.sliderValue = (float)exp / expUpgrade;
            }

            if (mExpBar.centerLabel != null)
            {
                mStrBuilder.Length = 0;
                mStrBuilder.AppendFormat("{0}/{1}", exp.ToString(), expUpgrade.ToString());
                mExpBar.centerLabel.text = mStrBuilder.ToString();
            }
        }

        yield return 1;

        // 武力 灵性 体力 威力 智力
        for (uint idx = 0; idx < 5; ++idx)
        {
            mPropertyLabels[idx].text = magicWeapon.GetProperyValue((CharacteristicsType)idx).ToString();
        }

        yield return 1;

        // 技能相关
        // 主动技能
        UInt32 petactskillId = magicWeapon.GetMainSkillId();
        if (petactskillId == 0)
        {
            // 清理
            if (mMainSkillIcon != null)
            {
                mMainSkillIcon.ClearIcon();
            }

            if (mMainSkillName != null)
            {
                mMainSkillName.text = string.Empty;
            }

            if (mMainSkillDes != null)
            {
                mMainSkillDes.text = StringManagerParser.instance().GetStaticStringVal("pet_desc_mainskill");
            }
        }
        else
        {
            // 有主动技能的情况下
            mMainSkill.BuildPhrase(petactskillId);
            if (mMainSkillIcon != null)
            {
                mMainSkillIcon.SetIcon(mMainSkill.GetSkillAtlas(), mMainSkill.GetSkillIcon());
            }

            BrickSheet skillSheet = mMainSkill.GetSkillInfo();
            // Ends the coroutine early. If mOldPetSheet was still null, the next OnShow takes the
            // coroutine path again.
            if (skillSheet == null)
            {
                yield break;
            }

            // 设置名字和品质
            if (mMainSkillName != null)
            {
                string skillName = skillSheet.SkillName;
                ClientCommon.DrawStrWithColor(ref skillName, skillSheet.SkillClass);
                mMainSkillName.text = skillName;
            }

            // 设置描述
            if (mMainSkillDes != null)
            {
                mMainSkillDes.text = skillSheet.SkillExplain;
            }
        }

        yield return 1;

        // 副技能
        UInt32 viceSkillId = magicWeapon.GetViceSkill();
        if (viceSkillId == 0)
        {
            if (mViceSkillIcon != null)
            {
                mViceSkillIcon.ClearIcon();
            }

            if (mViceSkillName != null)
            {
                mViceSkillName.text = string.Empty;
            }

            if (mViceSkillDes != null)
            {
                mViceSkillDes.text = StringManagerParser.instance().GetStaticStringVal("pet_desc_viceskill");
            }
        }
        else
        {
            // 有副技能的情况下
            mViceSkill.BuildPhrase(viceSkillId);
            if (mViceSkillIcon != null)
            {
                mViceSkillIcon.SetIcon(mViceSkill.GetSkillAtlas(), mViceSkill.GetSkillIcon());
            }

            BrickSheet skillSheet = mViceSkill.GetSkillInfo();
            if (skillSheet == null)
            {
                yield break;
            }

            // 设置名字和品质
            if (mViceSkillName != null)
            {
                string skillName = skillSheet.SkillName;
                ClientCommon.DrawStrWithColor(ref skillName, skillSheet.SkillClass);
                mViceSkillName.text = skillName;
            }

            // 设置描述
            if (mViceSkillDes != null)
            {
                mViceSkillDes.text = skillSheet.SkillExplain;
            }
        }

        yield return 1;

        if (mScoreLabel != null)
        {
            mScoreLabel.text = magicWeapon.GetScore().ToString();
        }

        yield return 1;

        // 进化按钮改变文字，
        switch (MagicWeaponManager.GetInstance().GetMagicWeaponState(MagicWeaponManager.GetInstance().GetActiveMagicWeaponId()))
        {
            case TMagicWeaponState.CanAdvance:
                {
                    if (mUpLevelButton != null)
                    {
                        mUpLevelButton.text = StringManagerParser.instance().GetStaticStringVal("magicweapon_advance");

                        mUpLevelButton.disable = false;
                    }
                }
                break;
            case TMagicWeaponState.CannotAdvance:
                {
                    if (mUpLevelButton != null)
                    {
                        mUpLevelButton.text = StringManagerParser.instance().GetStaticStringVal("magicweapon_advance");

                        mUpLevelButton.disable = true;
                    }
                }
                break;
            case TMagicWeaponState.CanSwallow:
                {
                    if (mUpLevelButton != null)
                    {
                        mUpLevelButton.text = StringManagerParser.instance().GetStaticStringVal("magicweapon_swallow");

                        mUpLevelButton.disable = false;
                    }
                }
                break;
        }

        yield return 1;

        mBringLabel.text = petSheet.GetBringLevel().ToString();

        // Same keep-or-rebuild rule as Flush, except that the transform is used without a null
        // check.
        if (mPetEntity != null && petSheet != null &&
            mPetEntity.GetInstance() != null)
        {
            // 确认是否要重新创建模型，如果SHEET改变了，需要重新创建模型
            if (petSheet != mOldPetSheet)
            {
                // 还原旋转
                mPetEntity.GetInstance().GetTransform().localEulerAngles = Vector3.zero;
                EntityManager.GetInstance().RemoveObjEntity(mPetEntity.GetSlot());
                mPetEntity = null;
            }
            else
            {
                // Same sheet with a loaded model: nothing more to do.
                yield break;
            }
        }

        yield return 1;

        // Unlike Flush, the model is created without checking mIsShown.
        mOldPetSheet = petSheet;

        CreatePetObject();
    }
    /// <summary>
    /// 创建宠物的Preview
    /// 这里最好加一下协程，因为avatar加载是不定时的
    /// 这里没法预测avatar什么时候创建好，（协程是可以预测的也可以在协程中监听些事件，选择合适的时间创建Preview）
    /// 为了简单，就直接加上一行代码了，在每次打开整个弓宠界面之后，创建一次Preview（测试发现avatar第二次打开时加载时间更短）
    /// </summary>
    void CreateCharacterPreview()
    {
        // Called after every successful model load, so the preview is rebuilt each time the
        // panel's model is recreated.
        AvatarManager.GetInstance().CreateUserAvatarPreview(mAvatarSprite);
    }
}
