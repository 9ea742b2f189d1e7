/*
 * Drives one shortcut-bar slot: it shows the icon of the bound Shortcut, fires it on press, click
 * or drag, and paints a gray cooldown overlay. Reset binds a Shortcut and hooks its change, cost
 * and CD callbacks, and OnIconDestroy unhooks them again. OnShortcutChanged refreshes the icon and
 * looks up the skill Phrase for the slot. That Phrase is the shared state: the click handler,
 * OnSpring and ChangeFlushMagicEffect read its CDTime and GroupTime to decide whether to act.
 * ResetCDTime sets the cooldown length in mTimeCD, and Update turns the remaining time into the
 * overlay's _CullOff value each frame. Slot 0 is skipped by OnSpring and is fired by the click and
 * drag handlers instead.
 */
using UnityEngine;
using FenteDex;
using T3Sheets;
using Common;

public class ShorttcutButton : UIDragableIcon
{
    /// <summary>
    /// Full cooldown length in seconds that the overlay measures progress against; 0 means no
    /// cooldown is being drawn, and Update then skips the overlay.
    /// </summary>
    ExUIButton  mClickButton = null;
    UISlicedSprite  mGraySprite = null;
    float mTimeCD =0.0f;
    /// <summary>
    /// Chooses whether Update reads the phrase's GroupTime or its own CDTime.
    /// </summary>
    bool mIsGroupCD = false;
    /// <summary>
    /// Skill data for the bound slot; it stays null for non-skill shortcuts, which turns off every
    /// CD check below.
    /// </summary>
    Phrase mPhrase = null;
    GameObject mXpSprite = null;
    UISpriteAnimationEx mSpriteAnimaEx =null;

    public Shortcut mShortcut;
    /// <summary>
    /// Together with mPressed, makes Update call OnSpring on every frame the icon is held down.
    /// </summary>
    protected bool mRunSpring = false;
    protected bool mPressed = false;

    private void OnDisable()
    {
        // Clearing the press state stops a held button from firing again when the object is
        // re-enabled.
        mPressed = false;
        if (mSpriteAnimaEx != null)
        {
            mSpriteAnimaEx.EndSpriteAnimation();
        }
    }

    void Awake()
    {
        mXpSprite = ObjectCommon.GetChild(this.gameObject, "pg");

        //将效果Sprite中的其UISpriteAnimation组件替换为扩展版UISpriteAnimationEx
        UISpriteAnimation spriteNativeAnima = ObjectCommon.GetChildComponent<UISpriteAnimation>(this.gameObject, "effect");
        if (spriteNativeAnima != null)
        {
            GameObject.Destroy(spriteNativeAnima);
        }

        mSpriteAnimaEx = ObjectCommon.AddChildComponent<UISpriteAnimationEx>(this.gameObject, "effect");
        if(mSpriteAnimaEx!=null)
        {
            // 0.15 seconds per loop; the animation is stopped here and is started later by
            // ResetCDTime.
            mSpriteAnimaEx.secondPerLoop = 0.15f;
            mSpriteAnimaEx.EndSpriteAnimation();
        }
        GameObject _ss3 = ObjectCommon.GetChild(this.gameObject, "ss3");
        if (_ss3 != null)
        {
            spirteIcon = _ss3.GetComponent<UISlicedSprite>();
        }


        mClickButton = ObjectCommon.GetChildComponent<ExUIButton>(this.gameObject, "b1");
        if (mClickButton != null)
        {
            mClickButton.OnDragSpringTop = OnDragSpringTop;
            mClickButton.OnDragSpringBottom = OnDragSpringBottom;
            // Drag up, drag down and click are wired to the handlers below; click ends in the same
            // path as drag down.
            mClickButton.OnButtonClick = OnClickXpButton;

            // 添加 Off上需要的点击事件
            SendEventBase sendEvent = mClickButton.gameObject.AddComponent<SendEventBase>();
            if (sendEvent != null)
            {
                sendEvent.trigger = SendEventBase.Trigger.OnClick;
                sendEvent.SetDelegate(OnMouseClick);
            }
        }

        //技能灰度
        GameObject uiComponentManager = GameObject.Find(PkgSetting.PkgAtlasGrayTexturePath);
        // Gray overlay setup: the mask texture is read from the shared gray atlas, then that atlas
        // is cloned and given a new GrayClip material carrying the same main texture plus the
        // mask.
        if (uiComponentManager != null)
        {
            UIAtlas Atlas = uiComponentManager.GetComponent<UIAtlas>();
            Texture tex = Atlas.spriteMaterial.GetTexture("_Mask");
            GameObject graySprite = ObjectCommon.GetChild(this.gameObject, "ss4");
            if (graySprite != null)
            {
                mGraySprite = graySprite.GetComponent<UISlicedSprite>();
                if (mGraySprite != null)
                {
                    mGraySprite.gameObject.SetActive(false);
                }
            }

            if(Atlas != null && mGraySprite != null)
            {
                // Each button gets its own atlas copy and material, so the _CullOff values written
                // during a cooldown change only this button's overlay.
                Atlas = Object.Instantiate(Atlas) as UIAtlas;
                UIResourceManager.instance.AddGray(Atlas.gameObject);
                Shader mShader = Shader.Find("Unlit/Transparent Colored(GrayClip)");
                if (mShader != null)
                {
                    Material mMat = new Material(mShader);
                    if (Atlas.spriteMaterial != null)
                    {
                        mMat.mainTexture = Atlas.spriteMaterial.mainTexture;
                        mMat.SetTexture("_Mask", tex);
                    }
                    Atlas.spriteMaterial = mMat;
                    mGraySprite.atlas = Atlas;
                }
            }
        }
    }

    //添加按键CD点击清除
    private void OnClickXpButton()
    {
        // Click fires only the slot-0 shortcut; while its skill CD is running the click is
        // ignored, otherwise it acts as a drag down.
        if (mShortcut == null || mShortcut.Slot != 0)
            return;
        if (mShortcut.ShortcutType == EntitySheet.SheetType.Sphrase        //是技能，有CD
                && mPhrase != null && mPhrase.CDTime > 0.0f)
        {
            return;
        }
        OnDragSpringBottom();
    }

    protected override void OnIconDestroy()
    {
        mClickButton = null;
        mGraySprite = null;
        mTimeCD = 0.0f;
        mIsGroupCD = false;
        mPhrase = null;
        mXpSprite = null;
        // Unhooking the callbacks stops the Shortcut from calling back into this destroyed icon.
        if (mShortcut != null)
        {
            mShortcut.OnShortcutChanged = null;
            mShortcut.OnCostValidate = null;
            mShortcut.OnCDTimeChanged = null;
        }
        mShortcut = null;
        mRunSpring = false;
        mPressed = false;
        base.OnIconDestroy();
    }

    public void SetRunSpring(bool runSpring)
    {
        this.mRunSpring = runSpring;
    }

    protected override void OnItemPress(bool isPressed)
    {
        this.mPressed = isPressed;

        base.OnItemPress(isPressed);
    }

    protected override void OnReplace(UIInventoryIndex index)
    {
        // Passes source grid and index first, then this icon's grid and index.
        Singleton<ShortcutManager>.GetInstance().OnReplace(index.gridtype, index.index, this.mIndex.gridtype, this.mIndex.index);
    }

    void Start()
    {
        // Draws whatever Shortcut is already assigned when the component starts; with none it
        // clears the icon.
        OnShortcutChanged();
    }

    //随着数据更新而更新
    public void OnShortcutChanged()
    {
        // A shortcut needs both an atlas and an icon name to be shown; otherwise the icon is
        // cleared and the CD callback and phrase are dropped, so an empty slot draws no overlay.
        if (mShortcut != null && mShortcut.Atlas != string.Empty && mShortcut.Icon != string.Empty)
        {
            this.atlasName = mShortcut.Atlas;
            this.iconName = mShortcut.Icon;
            mShortcut.OnCDTimeChanged = ResetCDTime;
            FlushIcon();
            if (mShortcut.ShortcutType == EntitySheet.SheetType.Sphrase)
            {
                // The phrase is looked up by slot, so every later CD check follows whatever skill
                // sits in that slot.
                mPhrase = Singleton<PhraseManager>.GetInstance().GetPhraseBySlot(mShortcut.Slot);
            }
            else
            {
                mPhrase = null;
            }
        }
        else
        {
            ClearResource();
            if (mShortcut != null)
            {
                mShortcut.OnCDTimeChanged = null;
            }
            mPhrase = null;
        }
    }

    //第一次设置  数据和委托
    public void Reset(Shortcut shortcut)
    {
        // With null, only the reference is stored; nothing is hooked or redrawn.
        this.mShortcut = shortcut;
        if (mShortcut == null)
        {
            return;
        }
        // Marks this icon as a ShortcutList cell; OnReplace passes this grid and index when icons
        // are swapped.
        mIndex.gridtype = Common.TInventory.ShortcutList;
        mIndex.index = shortcut.ShortcutIndex;
        mShortcut.OnShortcutChanged = OnShortcutChanged;
        mShortcut.OnCostValidate = SetIconDisableCol;
        OnShortcutChanged();
    }

    public void ChangeFlushMagicEffect(GameObject effectObj)
    {
        if (null == this.gameObject || null == effectObj)
            return;
        
        // The effect and the pg sprite show only for the slot-0 skill whose CD is exactly 0, and
        // then vertical drag is enabled. While that CD runs they hide and drag is turned off. For
        // any other shortcut they hide and the drag direction is left as it was.
        if (mShortcut == null || mPhrase == null || mShortcut.ShortcutType != EntitySheet.SheetType.Sphrase
                || mShortcut.Slot != 0)
        {
            effectObj.SetActive(false);
            if (mXpSprite != null)
            {
                mXpSprite.SetActive(false);
            }
        }
        else
        {
            if (mPhrase.CDTime == 0.0f)
            {
                effectObj.SetActive(true);
                if (mXpSprite != null)
                {
                    mXpSprite.SetActive(true);
                }
                if (null != mClickButton)
                    mClickButton.direction = ExUIButton.Direction.Vertical;
            }
            else
            {
                effectObj.SetActive(false);
                if (mXpSprite != null)
                {
                    mXpSprite.SetActive(false);
                }
                if (null != mClickButton)
                    mClickButton.direction = ExUIButton.Direction.None;
            }
        }
    }

    //动画效果只need player上飞
    void OnDragSpringTop()
    {
        // Both drag handlers refuse in PvP with a message; otherwise they pass 0 (top drag) or 1
        // (bottom drag) with true to Shortcut.OnSpring.
        bool bIsPVP = Singleton<DungeonManager>.GetInstance().GetPvP();
        if (bIsPVP)
        {
            RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("PVP_XPSKILL_FORBID");
            return;
        }

        if (mShortcut != null && mShortcut.ShortcutType != EntitySheet.SheetType.Unknown)
        {
            mShortcut.OnSpring(0, true);
        }
    }

    //下飞
    void OnDragSpringBottom()
    {
        bool bIsPVP = Singleton<DungeonManager>.GetInstance().GetPvP();
        if (bIsPVP)
        {
            RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("PVP_XPSKILL_FORBID");
            return;
        }

        if (mShortcut != null && mShortcut.ShortcutType != EntitySheet.SheetType.Unknown)
        {
            mShortcut.OnSpring(1, true);
        }
    }

    public override void OnSpring()
    {
        if (mShortcut == null)
        {
            return;
        }
        // Slot 0 is fired by click and drag instead, so hold-to-repeat skips it.
        if (mShortcut.Slot == 0)
        {
            return;
        }
        if (mShortcut.ShortcutType == EntitySheet.SheetType.Sphrase         //是技能，检查CD
                && mPhrase != null)
        {
            // Either the skill's own CD or the group CD blocks firing.
            if (mPhrase.CDTime > 0.0f || mPhrase.GroupTime > 0.0f)
            {
                return;
            }
        }
        if (mShortcut.ShortcutType != EntitySheet.SheetType.Unknown)
        {
            // Always direction 0 with false, unlike the drag handlers, which pass true.
            mShortcut.OnSpring(0, false);
        }
    }

    public override void OnDiscardItem()
    {
    }

    /// <summary>
    /// Called by the Shortcut when a cooldown is set; maxTime becomes the new full length, and the
    /// gray overlay stays shown until SetGraySprite hides it.
    /// </summary>
    public void ResetCDTime(float maxTime, float curTime, bool isGroupCD = false)
    {
        if (mPhrase == null)
            return;

        mIsGroupCD = isGroupCD;

        if (mGraySprite != null)
        {
            mGraySprite.gameObject.SetActive(true);
        }

        // When a new CD arrives while the old length exceeds the remaining CD, the elapsed part
        // carries over: with mTimeCD 10, CDTime 4 and maxTime 1, the length becomes 1 + (10 - 4) =
        // 7.
        if (curTime > 0.0f && mTimeCD > mPhrase.CDTime)     //技能、物品都有进公共cd的
        {
            mTimeCD = maxTime + (mTimeCD - mPhrase.CDTime);
        }
        else
        {
            mTimeCD = maxTime;
        }

        // A zero curTime starts the effect animation, but only if its object is active in the
        // hierarchy.
        if (curTime == 0)
        {
            if(mSpriteAnimaEx != null && mSpriteAnimaEx.gameObject.activeInHierarchy)
            {
                mSpriteAnimaEx.BeginSpriteAnimation();
            }
        }

        // A zero length with zero remaining CD sets the overlay to its finished value at once
        // (_CullOff 1, as in SetGraySprite).
        if (mTimeCD == 0 && mTimeCD == mPhrase.CDTime)
        {
            if (mGraySprite != null && mGraySprite.material != null)
            {
                mGraySprite.material.SetFloat("_CullOff", 1.0f);
            }
        }
    }

    void Update()
    {
        // Hold-to-repeat runs before the CD check, so it keeps trying even when no overlay is
        // active; OnSpring itself refuses during a CD.
        if (mRunSpring && mPressed)
            OnSpring();

        if (mTimeCD == 0.0f || mPhrase == null)
            return;

        // The remaining time comes from GroupTime or CDTime, as the last ResetCDTime chose.
        if (mIsGroupCD)//使用公共cd
        {
            SetGraySprite(mPhrase.GroupTime);
        }
        else
        {
            SetGraySprite(mPhrase.CDTime);
        }
    }
	
	void SetGraySprite(float cdTime)
	{
		// Finished when the remaining time is gone or exceeds the stored length: mTimeCD goes to 0
		// so Update stops, the overlay hides and _CullOff is set to 1.
		if (cdTime <= 0.0f || mTimeCD < cdTime)
		{
			mTimeCD = 0.0f;
            if (mGraySprite != null)
            {
                mGraySprite.gameObject.SetActive(false);
            }
			if (mGraySprite != null && mGraySprite.material != null)
			{
				mGraySprite.material.SetFloat("_CullOff", 1.0f);
			}
		}
		else
		{
            if (mGraySprite != null && mGraySprite.material != null)
            {
                // Elapsed fraction of the length: mTimeCD 10 and cdTime 4 give (10 - 4) / 10 =
                // 0.6. The divisor is above zero here because cdTime is positive and not larger
                // than mTimeCD.
                mGraySprite.material.SetFloat("_CullOff", Mathf.Clamp01((mTimeCD - cdTime) / mTimeCD));
            }
		}
	}
	
	public void OnItemGameUITooltip(bool show)
    {
        if (show)
        {
            if (mShortcut != null)
            {
                string text = string.Empty;

                // Skill tooltip: the learned phrase for the slot, replaced for slot 9 by a phrase
                // built from a fixed sheet; if that sheet is missing, no tooltip is shown.
                if (mShortcut.ShortcutType == EntitySheet.SheetType.Sphrase)
                {
                    PhraseManager phraseMgr = Singleton<PhraseManager>.GetInstance();
                    Phrase phrase = phraseMgr.GetLearnedPhraseBySlot(mShortcut.Slot);
                    Phrase addLevelPhrase = null;
                    if (mShortcut.Slot == 9)//需求要求当玩家未学习时，显示普通攻击人
                    {
                        phrase = new Phrase();
                        PhraseSheet sheet = SheetManager.GetInstance().GetPhraseSheet("fbs_067_01.sphrase");
                        if (sheet == null)
                        {
                            return;
                        }

                        phrase.BuildPhrase(sheet);
                    }
                    
                    // With bonus levels the tooltip uses the sheet at base level plus mAddLevel
                    // (level 3 with 2 added shows the level-5 sheet) and the shortcut variant of
                    // the top-right text; if no such sheet exists, the base phrase is shown.
                    if (phrase != null && phrase.mAddLevel > 0 && phrase.GetSkillInfo() != null)
                    {
                        PhraseSheet newsheet = RealSingleton<PhraseSheetManager>.GetInstance().GetPhraseSheet(phrase.GetSkillInfo().ID, phrase.GetSkillInfo().Level + phrase.mAddLevel);
                        if (newsheet != null)
                        {
                            addLevelPhrase = new Phrase();
                            addLevelPhrase.BuildPhrase(newsheet);
                        }
                    }
                    if (addLevelPhrase == null)
                    {
                        text = phraseMgr.GetToolTipText(phrase);
                        GameUITooltip.ShowTextEx(text,phraseMgr.GetTooltipTopRightText(phrase), TItemClass.White);
                    }
                    else
                    {
                        text = phraseMgr.GetToolTipText(addLevelPhrase);
                        GameUITooltip.ShowTextEx(text, phraseMgr.GetShortcutToolTipTopRightText(addLevelPhrase), TItemClass.White);
                    }
                }
                else if (mShortcut.ShortcutType == EntitySheet.SheetType.Item)
                {
                    // Item tooltips look up the bag item by the shortcut's slot and show its main
                    // and right texts in their own styles.
                    GameItem item = InventoriesManager.instance.GetItem(mShortcut.Slot);
                    if (item != null)
                    {
                        GameUITooltip.ShowTextEx(item.GetTooltip(Singleton<UIItemBase.ItemToolTipCSS>.GetInstance().GetMainTPCSS()),
                            item.GetTooltip(Singleton<UIItemBase.ItemToolTipCSS>.GetInstance().GetRightTPCSS()), TItemClass.White);
                    }
                }
            }
        }
        else
        {
            GameUITooltip.HideUITooltip();
        }
    }

    public bool FindSamePhrase(Phrase phrase)
    {
        // Compares skill IDs; returns false when either phrase is missing.
        if (phrase == null || mPhrase == null)
            return false;

        if (phrase.GetSkillID() == mPhrase.GetSkillID())
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// 获取技能类型的物品
    /// </summary>
    public Phrase GetPhrase()
    {
        return mPhrase;
    }
}
