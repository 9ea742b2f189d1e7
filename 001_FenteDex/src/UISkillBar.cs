/*
 * Drives the main-screen shortcut bar. Awake finds six dungeon buttons (children it-1 through it4)
 * and two town buttons for sparring and talking, then subscribes to client events and EasyTouch
 * spring gestures; OnRemove unsubscribes all of them. HideWindow switches between the town and
 * dungeon layouts when the panel is shown and whenever the dungeon run changes: inside a dungeon
 * it binds the buttons from ShortcutManager, outside it clears them. The slot-0 learned phrase
 * drives a mask animation: events set mXpState, and Update, while the window is active, moves the
 * mask shader's _CullOff to follow that phrase's cooldown. Whenever the phrase is ready and slot 0
 * is visible, a beginner guide window is shown to players of level 4 or below.
 */
using System.Text;
using Common;
using T3Sheets;
using UnityEngine;
using FenteDex;

/// <summary>
/// 快捷栏
/// </summary>
public class UISkillBar : GameUIPanelBase
{
    /// <summary>
    /// Mask animation state: Increase fills the mask as the slot-0 cooldown elapses, Reduce drains
    /// it from CurCDTimeTime, and Stop leaves it as it is. Stop is 0, so it is also the default
    /// before InitXpAnimaTime runs.
    /// </summary>
    public enum XPState : int
    {
        Stop = 0,
        Increase,
        Reduce
    }

    /// <summary>
    /// 快捷栏按钮数
    /// </summary>
    private const int BUTTON_NUM = 6;

    /// <summary>
    /// 快捷栏按钮预置数组
    /// </summary>
    private GameObject[] mObjArray;

    /// <summary>
    /// 新手功能上指引
    /// </summary>
    public static GameObject mUpGuideObj;

    /// <summary>
    /// 新手功能下指引
    /// </summary>
    public static GameObject mDownGuideObj;

    /// <summary>
    /// 字符串缓存
    /// </summary>
    private StringBuilder mSB;

    /// <summary>
    /// 快捷栏的根物体
    /// </summary>
    private GameObject mWindow = null;

    #region SkillBar

    /// <summary>
    /// 快捷栏所有Button的状态管理
    /// </summary>
    public ShorttcutButton[] shortcutButtons;

    /// <summary>
    /// 城镇界面
    /// </summary>
    GameObject mCityObj;

    /// <summary>
    /// Dungeon layout root that holds the it-1 to it4 buttons. It is hidden outside dungeons and
    /// also when the dungeon sheet sets HideShortCut.
    /// </summary>
    GameObject mDungeonObj;

    /// <summary>
    /// Leave-dungeon button. Awake hides it and wires its click.
    /// </summary>
    GameObject mLeaveDunButton = null;

    #endregion

    #region 仙元技

    /// <summary>
    /// Effect under slot 0. InitXpAnimaTime shows it when the phrase is ready, and RefreshXpEffect
    /// hands it to button 0.
    /// </summary>
    private GameObject mXPEffectObject;

    /// <summary>
    /// Overlay on slot 0. It starts hidden and HideWindow shows it only in PvP dungeons.
    /// </summary>
    private UISlicedSprite mXpForbid;

    private XPState mXpState;

    /// <summary>
    /// Cached slot-0 learned phrase. Once it is set, InitXpAnimaTime does nothing until OnExitGame
    /// clears it.
    /// </summary>
    private Phrase mXpPhrase;

    /// <summary>
    /// Sprite whose material value _CullOff is written between 0 and 1 to show progress.
    /// </summary>
    private UISlicedSprite mMaskSprite;

    /// <summary>
    /// Seconds accumulated since the last mask refresh. It is reset to 0 on each refresh and
    /// whenever an animation starts.
    /// </summary>
    private float mXpAnimaFrameTime;

    /// <summary>
    /// Seconds between mask refreshes while increasing: MaxCDTime / 60, so a 30-second cooldown
    /// refreshes every 0.5 s.
    /// </summary>
    private float mXpAnimaIncreaseRate;

    /// <summary>
    /// Seconds between refreshes while reducing, taken from MaxCDTimeTime rather than MaxCDTime.
    /// </summary>
    private float mXpAnimaReduceRate;

    //存储界面默认位置，用于界面打开的动效
    private Vector3[] mDefaultPos = new Vector3[6];

    #endregion

    /// <summary>
    /// Looks up children by path under Anchor/Window, builds the shortcut buttons, records default
    /// positions and subscribes handlers. Each subscription made here has a matching removal in
    /// OnRemove.
    /// </summary>
    private void Awake()
    {
        mObjArray = new GameObject[BUTTON_NUM];
        mSB = new StringBuilder();

        GameObject childObj = null;
        UIEventListener childListener = null;

        // 根窗口
        mWindow = ObjectCommon.GetChild(gameObject, "Anchor/Window");
        
        mXPEffectObject = ObjectCommon.GetChild(mWindow, "dungeon/it-1/ss5");

        // 上指引
        mUpGuideObj = ObjectCommon.GetChild(mWindow, "dungeon/it-1/up");

        // mUpGuideObj and mDownGuideObj are static, so they are shared by every instance, and each
        // Awake overwrites them. Both start hidden.
        if (mUpGuideObj != null)
        {
            mUpGuideObj.SetActive(false);
        }

        // 下指引
        mDownGuideObj = ObjectCommon.GetChild(mWindow, "dungeon/it-1/down");

        if (mDownGuideObj != null)
        {
            mDownGuideObj.SetActive(false);
        }

        // 切磋
        childObj = ObjectCommon.GetChild(mWindow, "city/it2/b1");

        if (childObj != null)
        {
            childListener = UIEventListener.Get(childObj);
            childListener.onClick = OnCharacterTabClick;
        }

        // 对话
        childObj = ObjectCommon.GetChild(mWindow, "city/it0/b1");

        if (childObj != null)
        {
            childListener = UIEventListener.Get(childObj);
            childListener.onClick = OnCharacterTalkClick;
        }

        // 离开"离开副本"的按钮
        mLeaveDunButton = ObjectCommon.GetChild(mWindow, "dungeon/b1");
        if (mLeaveDunButton != null)
        {
            childListener = UIEventListener.Get(mLeaveDunButton);
            childListener.onClick = OnLeaveDungeonButtonClick;
            //默认是不可见的
            mLeaveDunButton.SetActive(false);
        }

        mCityObj = ObjectCommon.GetChild(mWindow, "city");
        mDungeonObj = ObjectCommon.GetChild(mWindow, "dungeon");

        shortcutButtons = new ShorttcutButton[BUTTON_NUM];
        // Without the dungeon root no buttons are created, and every entry of shortcutButtons and
        // mObjArray stays null.
        if (null != mDungeonObj)
        {
            for (int i = 0; i < BUTTON_NUM; i++)
            {
                mSB.Length = 0;
                // Index i maps to child it{i-1}. So i = 0 finds it-1, the slot holding mask,
                // jinzhi and ss5, and i = 5 finds it4.
                mSB.AppendFormat("it{0}", (i - 1));

                GameObject obj = ObjectCommon.GetChild(mDungeonObj, mSB.ToString());
                mObjArray[i] = obj;

                if (obj != null)
                {
                    ShorttcutButton nORButton = obj.AddComponent<ShorttcutButton>();
                    // Only buttons 0 and 1 get shortcuts here. HideWindow binds all six once a
                    // dungeon is playing.
                    if (i == 0 || i == 1)
                    {
                        nORButton.Reset(ShortcutManager.GetInstance().GetShotcut(i));
                    }

                    nORButton.SetDragLock(true);
                    shortcutButtons[i] = nORButton;

                    // SetAttackSkillIcon reads shortcutButtons[1], so it must run after the
                    // assignment above.
                    if (i == 1)
                    {
                        nORButton.SetRunSpring(true);
                        SetAttackSkillIcon();
                    }
                }
            }
        }

        // Runs after mWindow and the buttons are set. It caches the mask and forbid sprites and
        // the slot-0 phrase.
        InitMaskAnim();

        //获取各界面状态
        for (int wndIndex = (int) Window.MagicWin; wndIndex <= (int) Window.MeditationWnd; ++wndIndex)
        {
            // wndIndex - 21 maps each window id from MagicWin through MeditationWnd onto
            // mObjArray. That range must land within 0..5 or the indexing throws. OnShow and
            // OnWindowStateChanged use the same mapping.
            if (mObjArray[wndIndex - 21] != null)
            {
                mObjArray[wndIndex - 21].SetActive(
                    Singleton<UIController>.GetInstance().IsWindowOpened((Window) wndIndex));
                // This default position is later passed to FlyCompent.Init in
                // OnWindowStateChanged.
                mDefaultPos[wndIndex - 21] = mObjArray[wndIndex - 21].transform.localPosition;
            }
        }

        // Every handler registered here must have a matching RemoveProcessFunction in OnRemove.
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUseHotKeyBoard,
            OnUseKeyBoard);
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GESpecialSkillEffect,
            OnSpecialSkillEffectChange);
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEXpBeginReduce,
            OnXpReduceBegin);
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUIDungeonRunChanged,
            OnDungeonRunChanged);
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUserCreated,
            OnUserReady);
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEReturnLogin, OnExitGame);
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(
            GameEventID.GEWindowStateChange, OnWindowStateChanged);

        EasyTouch.On_SlippageSpring_Up += On_SlippageSpring_Up;
        EasyTouch.On_SlippageSpring_Down += On_SlippageSpring_Down;
    }

    /// <summary>
    /// The only per-frame work is the mask animation.
    /// </summary>
    private void Update()
    {
        // While the root window is hidden the mask is not updated. The next refresh after
        // reactivation writes the current fraction.
        if (null == mWindow || !mWindow.activeSelf)
        {
            return;
        }

        UpdateXpAnima();
    }

    /// <summary>
    /// 触发新手引导的条件:等级不超过4级
    /// </summary>
    private void TryBeginGuide()
    {
        // The guide opens only when a user entity exists and its level is 4 or less; a level-5
        // user returns here.
        UserEntity userEntity = Singleton<EntityManager>.GetInstance().GetUserEntity();
        if (null == userEntity || userEntity.GetLevelValue() > 4)
        {
            return;
        }

        GameUIManager.instance.ShowWindow("PSB_SkillBar1");
    }

    private void TryEndGuide()
    {
        // The null check lets OnDisable run even when GameUIManager.instance is null.
        if (GameUIManager.instance != null)
        {
            GameUIManager.instance.ShowWindow("PSB_SkillBar1", false);
        }
    }

    /// <summary>
    /// Nothing is undone on close; the guide is hidden through OnDisable instead.
    /// </summary>
    public override void OnClose()
    {
    }

    public override void OnShow()
    {
        // Despite its name, HideWindow chooses the town or dungeon layout. It runs first so that
        // the guide check below sees the current activeInHierarchy of slot 0, which sits under the
        // dungeon root.
        HideWindow();

        //获取各界面状态
        for (int wndIndex = (int) Window.MagicWin; wndIndex <= (int) Window.MeditationWnd; ++wndIndex)
        {
            // Same visibility refresh as in Awake. The default positions are recorded again.
            if (mObjArray[wndIndex - 21] != null)
            {
                mObjArray[wndIndex - 21].SetActive(
                    Singleton<UIController>.GetInstance().IsWindowOpened((Window) wndIndex));
                mDefaultPos[wndIndex - 21] = mObjArray[wndIndex - 21].transform.localPosition;
            }
        }

        //新手引导
        Phrase firstPhrase = Singleton<PhraseManager>.GetInstance().GetLearnedPhraseBySlot(0);
        // The guide condition needs all three: the slot-0 phrase exists, its CDTime is exactly 0,
        // and the slot-0 object is active in the hierarchy.
        if (null != firstPhrase && firstPhrase.CDTime == 0.0f && null != mObjArray[0] && mObjArray[0].activeInHierarchy)
        {
            TryBeginGuide();
        }
    }

    void OnDisable()
    {
        TryEndGuide();
    }

    /// <summary>
    /// 退出游戏
    /// </summary>
    public override void OnRemove()
    {
        // Releases references and unsubscribes. The static guide fields are cleared as well, which
        // affects every instance.
        mObjArray = null;
        mUpGuideObj = null;
        mDownGuideObj = null;
        mSB.Length = 0;
        mSB = null;
        mWindow = null;
        shortcutButtons = null;
        mCityObj = null;
        mDungeonObj = null;
        mLeaveDunButton = null;
        mXPEffectObject = null;
        mXpForbid = null;
        mXpPhrase = null;

        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUseHotKeyBoard,
            OnUseKeyBoard);
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GESpecialSkillEffect,
            OnSpecialSkillEffectChange);
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEXpBeginReduce,
            OnXpReduceBegin);
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUIDungeonRunChanged,
            OnDungeonRunChanged);
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEUserCreated,
            OnUserReady);
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEReturnLogin,
            OnExitGame);
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(
            GameEventID.GEWindowStateChange, OnWindowStateChanged);

        EasyTouch.On_SlippageSpring_Up -= On_SlippageSpring_Up;
        EasyTouch.On_SlippageSpring_Down -= On_SlippageSpring_Down;
    }

    /// <summary>
    /// 切磋按钮
    /// </summary>
    /// <param name="go"></param>
    private void OnCharacterTabClick(GameObject go)
    {
        Singleton<UserController>.GetInstance().SelectionNearFriendlyEntity();
    }

    /// <summary>
    /// 对话按钮
    /// </summary>
    /// <param name="go"></param>
    private void OnCharacterTalkClick(GameObject go)
    {
        // Returns before touching the user when none exists. The found entity's slot becomes the
        // user's selection first, and only then is TalkToCharacterEntity called, with no argument.
        if (Singleton<EntityManager>.GetInstance().GetUserEntity() == null)
            return;

        CharacterEntity entity = Singleton<UserController>.GetInstance().GetNearFriendlyEntity();

        if (entity != null)
        {
            Singleton<EntityManager>.GetInstance().GetUserEntity().Selection = entity.GetSlot();
            Singleton<UserController>.GetInstance().TalkToCharacterEntity();
        }
    }

    /// <summary>
    /// 离开副本
    /// </summary>
    /// <param name="go"></param>
    private void OnLeaveDungeonButtonClick(GameObject go)
    {
        // Clears the story flag before asking DungeonManager to leave.
        Singleton<StoryManager>.GetInstance().mIsPlayingStory = false;
        Singleton<DungeonManager>.GetInstance().LeaveDungeon();
    }

    /// <summary>
    /// 使用物品栏
    /// </summary>
    /// <param name="eve"></param>
    private void OnUseKeyBoard(ClientEvent eve)
    {
        // Parameter 0 is the key. Eight and Nine call OnSpring(0, true) and OnSpring(1, true) on
        // the slot-0 shortcut, the same calls the up and down gestures make. Values strictly
        // between Undefine and Six spring the button at that index.
        ECustomEvent eParam = ECustomEvent.Undefine;

        eve.GetParameter(ref eParam, 0);

        if (eParam == ECustomEvent.Eight)
        {
            for (int i = 0, imax = shortcutButtons.Length; i < imax; ++i)
            {
                // The search stops at the first button whose shortcut has Slot 0. If that shortcut
                // has ShortcutType 0, nothing is sent.
                if (null != shortcutButtons[i] && shortcutButtons[i].mShortcut != null && shortcutButtons[i].mShortcut.Slot == 0)
                {
                    if (shortcutButtons[i].mShortcut.ShortcutType != 0)
                    {
                        shortcutButtons[i].mShortcut.OnSpring(0, true);
                    }
                    break;
                }
            }
            return;
        }

        if (eParam == ECustomEvent.Nine)
        {
            for (int i = 0, imax = shortcutButtons.Length; i < imax; ++i)
            {
                if (null != shortcutButtons[i] && shortcutButtons[i].mShortcut != null && shortcutButtons[i].mShortcut.Slot == 0)
                {
                    if (shortcutButtons[i].mShortcut.ShortcutType != 0)
                    {
                        shortcutButtons[i].mShortcut.OnSpring(1, true);
                    }
                    break;
                }
            }
            return;
        }

        // The enum value is used directly as the index into shortcutButtons, so values between
        // Undefine and Six must fall within 0..5.
        if ((int)eParam > (int)ECustomEvent.Undefine
            && (int)eParam < (int)ECustomEvent.Six)
        {
            shortcutButtons[(int) eParam].OnSpring();
        }
    }

    /// <summary>
    /// 在副本中时，主界面隐藏
    /// 脱离副本时，主界面显现
    /// </summary>
    /// <param name="eve"></param>
    private void OnDungeonRunChanged(ClientEvent eve)
    {
        // Re-evaluates the whole layout on every run change.
        HideWindow();
    }

    /// <summary>
    /// 是否显示快捷栏
    /// </summary>
    private void HideWindow()
    {
        //判断是否在副本中
        bool isActive = DungeonManager.GetInstance().DungeonPlaying();

        // Inside a dungeon with no sheet, the method returns before changing anything, so the
        // previous layout stays.
        if (isActive)
        {
            DungeonSheet dungeonSheet = Singleton<DungeonManager>.GetInstance().GetCurrentDungeonSheet();
            if (dungeonSheet == null)
            {
                return;
            }

            // Binds each button i to shortcut i, including buttons 2 to 5, which Awake left
            // unbound.
            for (int i = 0; i < BUTTON_NUM; i++ )
            {
                if (i < shortcutButtons.Length && shortcutButtons[i] != null)
                {
                    shortcutButtons[i].Reset(ShortcutManager.GetInstance().GetShotcut(i));
                }
            }

            //xp技能禁用装饰
            if (null != mXpForbid)
            {
                // The forbid overlay follows PvP: shown in PvP and hidden otherwise. The gesture
                // handlers also refuse the slot-0 skill in PvP.
                bool isPvp = Singleton<DungeonManager>.GetInstance().GetPvP();
                if (!isPvp)
                {
                    mXpForbid.gameObject.SetActive(false);
                }
                else
                {
                    mXpForbid.gameObject.SetActive(true);
                }
            }

            if (mCityObj != null)
            {
                mCityObj.SetActive(false);
            }

            // HideShortCut hides the whole dungeon button row, slot 0 included.
            bool isHideShortCut = dungeonSheet.HideShortCut;

            if (isHideShortCut == false)
            {
                if (mDungeonObj != null)
                {
                    mDungeonObj.SetActive(true);
                }
            }
            else
            {
                if (mDungeonObj != null)
                {
                    mDungeonObj.SetActive(false);
                }
            }

            // Runs after the buttons are reset, so it works on the freshly bound buttons.
            ChangeSPMagicEffect();
        }
        else
        {
            if (mCityObj != null)
            {
                mCityObj.SetActive(true);
            }

            if (mDungeonObj != null)
            {
                mDungeonObj.SetActive(false);
            }


            // Outside a dungeon the buttons are cleared rather than reset.
            for (int i = 0; i < BUTTON_NUM; i++)
            {
                if (i < shortcutButtons.Length && shortcutButtons[i] != null)
                {
                    shortcutButtons[i].ClearItem();
                }
            }
        }
    }

    #region 仙元技

    private void InitMaskAnim()
    {
        //仙元技遮罩
        mMaskSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(mWindow, "dungeon/it-1/mask");

        //禁用仙元技遮罩
        mXpForbid = ObjectCommon.GetChildComponent<UISlicedSprite>(mWindow, "dungeon/it-1/jinzhi");
        // The forbid overlay starts hidden until HideWindow sees a PvP dungeon.
        if (null != mXpForbid)
        {
            mXpForbid.gameObject.SetActive(false);
        }

        InitXpAnimaTime();
    }

    /// <summary>
    /// 初始化仙元技动画时间
    /// </summary>
    private void InitXpAnimaTime()
    {
        // Returns once a phrase is cached, so the state and rates are set once per login.
        // OnExitGame clears mXpPhrase, and OnUserReady then runs this again.
        if (mXpPhrase != null)
        {
            return;
        }

        // If the phrase or the mask is missing, mXpState stays at Stop and both rates stay 0. The
        // phrase is still cached, so later calls return early.
        mXpPhrase = PhraseManager.GetInstance().GetLearnedPhraseBySlot(0);
        if (null != mXpPhrase && null != mMaskSprite)
        {
            // A phrase still cooling down starts in Increase with the effect hidden. A ready
            // phrase starts in Stop with the effect shown.
            if (mXpPhrase.CDTime > 0.0f)
            {
                mXpState = XPState.Increase;
                if (null != mXPEffectObject)
                {
                    mXPEffectObject.SetActive(false);
                }
            }
            else
            {
                mXpState = XPState.Stop;
                if (null != mXPEffectObject)
                {
                    mXPEffectObject.SetActive(true);
                }
            }

            // 整个过程分60次刷新
            mXpAnimaIncreaseRate = mXpPhrase.MaxCDTime/60.0f;
            // The reduce rate uses MaxCDTimeTime: a value of 12 gives a refresh every 0.2 s.
            mXpAnimaReduceRate = mXpPhrase.MaxCDTimeTime/60.0f;
        }
    }

    // 增加/减少仙元
    private void UpdateXpAnima()
    {
        if (null == mMaskSprite || null == mXpPhrase)
        {
            return;
        }

        if (mXpState == XPState.Increase)
        {
            // When the cooldown ends, the mask is set to 1 and the state becomes Stop. The rest of
            // this branch still runs this frame, so a refresh due now writes (Max - CD) / Max,
            // which is at least 1 once CDTime is 0 or below.
            if (mXpPhrase.CDTime <= 0.0f)
            {
                //收放进化的特效动画
                mMaskSprite.material.SetFloat("_CullOff", 1.0f);

                mXpState = XPState.Stop;
            }

            // Time is reset to 0 on refresh instead of being reduced by the rate. Refreshes
            // therefore come at least one rate apart, about 60 per full cooldown.
            mXpAnimaFrameTime += Time.deltaTime;

            if (mXpAnimaFrameTime > mXpAnimaIncreaseRate)
            {
                mXpAnimaFrameTime = 0.0f;

                // Fraction of the cooldown elapsed: MaxCDTime 60 and CDTime 15 give (60 - 15) / 60
                // = 0.75.
                mMaskSprite.material.SetFloat("_CullOff",
                    (mXpPhrase.MaxCDTime - mXpPhrase.CDTime)/mXpPhrase.MaxCDTime);
            }
        }
        else if (mXpState == XPState.Reduce)
        {
            // Reduce ends when CurCDTimeTime reaches 0. This class only sets that value, to the
            // maximum, in OnXpReduceBegin.
            if (mXpPhrase.CurCDTimeTime <= 0.0f)
            {
                mXpState = XPState.Stop;

                //收放进化的特效动画
                mMaskSprite.material.SetFloat("_CullOff", 0.0f);
            }

            mXpAnimaFrameTime += Time.deltaTime;

            if (mXpAnimaFrameTime > mXpAnimaReduceRate)
            {
                mXpAnimaFrameTime = 0.0f;

                // Fraction remaining: CurCDTimeTime 5 of MaxCDTimeTime 20 gives 0.25, so the mask
                // drains from 1 toward 0.
                mMaskSprite.material.SetFloat("_CullOff", mXpPhrase.CurCDTimeTime/mXpPhrase.MaxCDTimeTime);
            }
        }
    }

    private void OnXpReduceBegin(ClientEvent eve)
    {
        // Ignores repeat events while already reducing, and events that arrive before a phrase is
        // cached.
        if (mXpState == XPState.Reduce || mXpPhrase == null)
        {
            return;
        }

        mXpState = XPState.Reduce;
        mXpAnimaFrameTime = 0.0f;

        // Starting at the maximum makes the first refresh write 1, a full mask.
        mXpPhrase.CurCDTimeTime = mXpPhrase.MaxCDTimeTime;
    }

    private void OnSpecialSkillEffectChange(ClientEvent eve)
    {
        int type = int.MaxValue;
        int param = int.MaxValue;

        eve.GetParameter(ref type, 0);
        eve.GetParameter(ref param, 1);

        // Only type 0 is handled. It refreshes the effect, then either restarts Increase and hides
        // the guide while the phrase is cooling down, or finishes the running animation and shows
        // the guide when the phrase is ready.
        if (type == 0)
        {
            RefreshXpEffect();

            if (mXpPhrase != null)
            {
                if (mXpPhrase.CDTime > 0.0f)
                {
                    mXpState = XPState.Increase;
                    mXpAnimaFrameTime = 0.0f;

                    TryEndGuide();
                }
                else
                {
                    //仙元技状态初始化
                    if (null != mMaskSprite)
                    {
                        // Increase ends at 1 and Reduce ends at 0, the same end values
                        // UpdateXpAnima writes. A phrase already in Stop keeps its mask as it is.
                        if (mXpState == XPState.Increase)
                        {
                            mMaskSprite.material.SetFloat("_CullOff", 1.0f);
                        }
                        else if (mXpState == XPState.Reduce)
                        {
                            mMaskSprite.material.SetFloat("_CullOff", 0.0f);
                        }

                        mXpState = XPState.Stop;
                        mXpAnimaFrameTime = 0.0f;

                        // This is reached only when mMaskSprite exists, so without the mask this
                        // event never shows the guide.
                        if (null != mObjArray[0] && mObjArray[0].activeInHierarchy)
                        {
                            TryBeginGuide();
                        }
                    }
                }
            }
        }
    }

    private void OnDungeonFailed(ClientEvent eve)
    {
        GameUIManager.instance.ShowWindow("PCF_CalculateFail");
    }

    /// <summary>
    /// 刷新XPEffect道具显示状态
    /// </summary>
    private void RefreshXpEffect()
    {
        // Only button 0, the slot-0 button, receives the effect object.
        if (shortcutButtons[0] != null)
        {
            shortcutButtons[0].ChangeFlushMagicEffect(mXPEffectObject);
        }
    }

    //更换哪个魔法特效
    private void ChangeSPMagicEffect()
    {
        //隐藏第一个快捷栏按钮的图标
        if (shortcutButtons.Length >= 1 && shortcutButtons[0] != null && shortcutButtons[0].spirteIcon != null)
        {
            shortcutButtons[0].spirteIcon.gameObject.SetActive(false);
        }

        //隐藏第二个按钮的特效
        if (shortcutButtons.Length >= 2 && shortcutButtons[1] != null && shortcutButtons[1].gameObject != null)
        {
            // ss2 is looked up on button 1 on every call rather than cached.
            var ss2Obj = ObjectCommon.GetChild(shortcutButtons[1].gameObject, "ss2");

            if (ss2Obj != null)
            {
                ss2Obj.SetActive(false);
            }
        }

        RefreshXpEffect(); //主要是刷新仙元技的状态
    }

    /// <summary>
    /// 玩家显示出来的时候(第一次显示，进入副本切换回来)
    /// </summary>
    /// <param name="eve"></param>
    private void OnUserReady(ClientEvent eve)
    {
        // InitXpAnimaTime fetches the phrase only when none is cached. SetAttackSkillIcon runs
        // again here because Awake skips it when no user entity exists yet.
        InitXpAnimaTime();
        SetAttackSkillIcon();
    }

    /// <summary>
    /// 根据角色的职业，设置普攻的图标
    /// </summary>
    private void SetAttackSkillIcon()
    {
        var userEntity = Singleton<EntityManager>.Instance.GetUserEntity();

        if (userEntity != null)
        {
            // Length > 2 always holds for the six-element array, so in practice only button 1
            // needs to exist. Roles other than the three listed leave the sprite unchanged.
            if (shortcutButtons.Length > 2 && shortcutButtons[1] != null)
            {
                UISlicedSprite sprite = ObjectCommon.GetChildComponent<UISlicedSprite>(
                    shortcutButtons[1].gameObject, "ss1");

                if (sprite != null)
                {
                    ERole role = userEntity.mPlayerRole;

                    if (role == ERole.WuSheng)
                    {
                        sprite.spriteName = "wusheng";
                    }
                    else if (role == ERole.XianYi)
                    {
                        sprite.spriteName = "xianyi";
                    }
                    else if (role == ERole.WuLing)
                    {
                        sprite.spriteName = "wuling";
                    }
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// 是否显示“离开副本”的按钮
    /// </summary>
    /// <param name="eve"></param>
    private void ShowLeave(ClientEvent eve)
    {
        if (null == mLeaveDunButton)
        {
            return;
        }

        bool isOn = false;
        eve.GetParameter(ref isOn, 0);

        if (isOn)
        {
            mLeaveDunButton.gameObject.SetActive(true);
        }
        else
        {
            mLeaveDunButton.gameObject.SetActive(false);
        }
    }

    private void OnExitGame(ClientEvent eve)
    {
        // Clearing the cached phrase lets InitXpAnimaTime fetch the next character's slot-0
        // phrase.
        mXpPhrase = null;
    }

    private void OnWindowStateChanged(ClientEvent eve)
    {
        // Parameter 0 is the window and parameter 1 says whether it is closing. Windows outside
        // MagicWin..MeditationWnd are ignored.
        Window eParam = Window.WindowCount;

        eve.GetParameter(ref eParam, 0);

        bool beClose = false;
        eve.GetParameter(ref beClose, 1);

        if (eParam > Window.MeditationWnd || eParam < Window.MagicWin)
        {
            return;
        }

        if (null != mObjArray[(int) eParam - 21])
        {
            // Visibility follows UIController's IsWindowOpened, not beClose.
            mObjArray[(int) eParam - 21].SetActive(Singleton<UIController>.GetInstance().IsWindowOpened(eParam));

            //添加动效
            if (!beClose)
            {
                // Each opening adds another FlyCompent, initialised with the position recorded in
                // Awake or OnShow.
                mObjArray[(int) eParam - 21].AddComponent<FlyCompent>().Init(mDefaultPos[(int) eParam - 21]);
            }
        }

        //界面状态变化时尝试唤起新手引导
        Phrase firstPhrase = Singleton<PhraseManager>.GetInstance().GetLearnedPhraseBySlot(0);
        if (null != firstPhrase && firstPhrase.CDTime == 0.0f && null != mObjArray[0] && mObjArray[0].activeInHierarchy)
        {
            TryBeginGuide();
        }
    }

    private void On_SlippageSpring_Down(Gesture gesture)
    {
        // Only gestures that start in the right 40% of the screen count: on a 1920-pixel-wide
        // screen, startPosition.x must be at least 1152.
        if (gesture.startPosition.x < Screen.width * 0.6)
        {
            return;
        }

        // This panel and the dungeon layout must both be active, so gestures in town do nothing.
        if (!gameObject.activeSelf || null == mDungeonObj || !mDungeonObj.activeSelf)
        {
            return;
        }

        // The slot-0 shortcut fires only when the cached phrase has CDTime 0 or below and button 0
        // has a shortcut. Unlike the keyboard path, this uses button 0 directly.
        if (mXpPhrase == null || mXpPhrase.CDTime > 0.0f || shortcutButtons[0] == null || shortcutButtons[0].mShortcut == null)
        {
            return;
        }

        bool bPVP = DungeonManager.GetInstance().GetPvP();

        // In PvP a message is shown instead of the press, matching the forbid overlay.
        if (bPVP)
        {
            RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("PVP_XPSKILL_FORBID");
        }
        else
        {
            //按下
            shortcutButtons[0].mShortcut.OnSpring(1, true);
        }
    }

    private void On_SlippageSpring_Up(Gesture gesture)
    {
        // Mirrors On_SlippageSpring_Down with the same screen, layout, cooldown and PvP checks,
        // but calls OnSpring(0, true) instead of OnSpring(1, true).
        if (gesture.startPosition.x < Screen.width * 0.6)
        {
            return;
        }

        if (!gameObject.activeSelf || null == mDungeonObj || !mDungeonObj.activeSelf)
        {
            return;
        }

        if (mXpPhrase == null || mXpPhrase.CDTime > 0.0f || shortcutButtons[0] == null || shortcutButtons[0].mShortcut == null)
        {
            return;
        }

        bool bPVP = DungeonManager.GetInstance().GetPvP();

        if (bPVP)
        {
            RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("PVP_XPSKILL_FORBID");
        }
        else
        {
            //弹起
            shortcutButtons[0].mShortcut.OnSpring(0, true);
        }
    }
}
