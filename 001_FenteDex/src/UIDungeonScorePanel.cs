/*
 * Runs the dungeon settlement screen as a chain of per-frame stages. OnShow fills the first page
 * from the dungeon statistics and arms a 10-second countdown. Update then reveals three info rows
 * and counts one number up. When that count ends, tween callbacks pop one star per star level,
 * show the level sprite and a light, and slide the content 1280 units left to the second page,
 * where three more numbers count up. There the player picks one of four cards, or the countdown
 * picks the first. Stages hand over through flags, which ResetPanel clears each showing, and
 * through a shared mTotalTime timer.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using T3Sheets;
using FenteDex;

/// <summary>
/// 副本结算界面
/// </summary>
internal class UIDungeonScorePanel : GameUIPanelBase
{
#region CLASS_DEF
    /// <summary>
    /// Holds the scene parts of one reward card, gathered in Awake from its it{k} subtree. The card
    /// stays on its back sprite until its flip reaches 180 degrees, and only then are the front
    /// sprite, name, reward item and select marker shown.
    /// </summary>
    private class CardElement
    {
        public UISprite mBackGround;
        public UISprite mFrontGround;
        public ExUIRichLabel mName;
        public GameObject mCardButton;
        /// <summary>
        /// Transform of the back sprite, not of the card root. Its y euler angle is advanced from 0
        /// to 180 to flip the card, and ResetPanel puts it back to zero.
        /// </summary>
        public Transform mCardTrans;
        /// <summary>
        /// UISheetItem added at runtime to the it1 child in Awake. It is filled by ResetItemInfo
        /// when the card is revealed and cleared in OnClose.
        /// </summary>
        public UISheetItem mRewardItem;
        public GameObject mSelectObject;
        /// <summary>
        /// Flip animation started on click. Its OnOneLoopFinish callback, OnCardAnimaFinish, is
        /// what starts the rotation.
        /// </summary>
        public UISpriteAnimationEx mCardAnima;
        /// <summary>
        /// Sparkle animation played only on the picked card, once that card has finished turning.
        /// </summary>
        public UISpriteAnimationEx mCardTwinkle;
    }

#endregion

#region CONST_VALUE
    /// <总>资源文件路径</总>
    private const string ResourcePath = "sv/ExUIGrid/ExUIDragPanelContents/js/";
    /// <总>物品总数</总>
    private const int mItemCount = 6;
#endregion

#region VARIABLES
    /// <summary>
    /// 通关声音
    /// </summary>
    private AudioSource mSuccessAudio;

    /// <summary>
    /// 数字增加声音
    /// </summary>
    private AudioSource mNumberAudio;

    /// <summary>
    /// 星级增加声音
    /// </summary>
    private AudioSource mStarAudio;

    /// <summary>
    /// 下一界面
    /// </summary>
    private AudioSource mNextPanelAudio;

    /// <summary>
    /// 卡片翻转声音
    /// </summary>
    private AudioSource mCardTurnOverAudio;

    /// <summary>
    /// 评语声音
    /// </summary>
    private AudioSource mEncourageSpriteAudio;

    /// <总>浮动标签处理的总时间</总>
    private float mTotalTime = 0.0f;

    /// <summary>
    /// 是否到达卡片页面
    /// </summary>
    private bool mShowSecondPanel = false;

    /// <总>是否已经进入卡片页面</总>
    private bool mInSecondPanel = false;

    /// <总>临时使用的vector3缓存</总>
    private Vector3 mCachedVec3 = new Vector3();

    /// <总>开始翻转选中的卡片</总>
    private bool mBeginTurnOverClickedCard = false;

    /// <总>点击后显示的卡片对象</总>
    private CardElement mClickedCard = null;

    /// <总>开始翻转未被点击的卡片</总>
    private bool mBeginTurnOverOtherCard = false;

        /// <summary>
        /// 可以点击卡片的标识
        /// </summary>
        private bool mCanClickCard = true;

        /// <总>副本界面本体</总>
        private GameObject mWindow = null;

        /// <总>副本结算界面拼接路径和文本用的StringBuilder</总>
        private StringBuilder mSB = null; 

        /// <总>副本名称</总>
        private UILabel mDunNameLabel = null;

        /// <总>副本击杀人数</总>
        private ExUIRichLabel mKilledNumLabel = null;

    /// <总>副本最大连击</总>
    private ExUIRichLabel mMaxCombatHitsLabel = null;
    /// <总>副本最大连击</总>
    private int mMaxCombatHitsNum = 0;
    /// <总>当前最大连击结束</总>
    private bool mMaxCombatHitsIncStop = true;

        /// <总>副本用时</总>
        private ExUIRichLabel mUsedTimeLabel = null;

    /// <总>副本获得金钱</总>
    private ExUIRichLabel mDunObtainMoneyLabel = null;
    /// <总>副本获得金钱</总>
    private int mDunObtainMoneyNum = 0;
    /// <总>获得金钱结束</总>
    private bool mDunObtainMoneyIncStop = true;

    /// <总>副本战斗经验</总>
    private ExUIRichLabel mDunCombatExpLabel = null;
    /// <总>副本战斗经验</总>
    private int mDunCombatExpNum = 0;
    /// <总>获得战斗经验</总>
    private bool mDunCombatExpIncStop = true;

    /// <总>副本奖励经验</总>
    private ExUIRichLabel mDunRewardExpLabel = null;
    /// <总>副本奖励经验</总>
    private int mDunRewardExpNum = 0;
    /// <总>获得奖励经验</总>
    private bool mDunRewardExpIncStop = true;

    /// <总>数字增加花费时间</总>
    private float mMaxCombatHitsIncTime = 0f;
    /// <summary>
    /// Elapsed times for IncreaseNum, one per counter. Each is zeroed just before its counter is
    /// unstopped: the max-combat counter in BeginFirstPanelLabelFly, these three in
    /// BeginThirdPanelNumInc.
    /// </summary>
    private float mDunObtainMoneyIncTime = 0f;
    private float mDunCombatExpIncTime = 0f;
    private float mDunRewardExpIncTime = 0f;

        /// <总>数字增加的总时间</总>
        public float NumIncTime = 1.0f;

        /// <总>卡片翻转动画的总时间</总>
        public float CardSpinTime = 0.3f;

        /// <总>展示面板的坐标</总>
        private Vector3 [] mPanelPositionArray = new Vector3[2];

        /// <总>展示面板所在的transform</总>
        private Transform mPanelTrans = null;

        /// <总>移动展示面板的总时间</总>
        public float PanelMoveTime = 0.2f;

        /// <总>移动展示面板后停留的总时间</总>
        public float PanelStopTime = 1.0f;

        /// <总>翻转被选中的卡片后停留的总时间</总>
        public float ClickCardStopTime = 0.5f;

        /// <总>浮动标签的数组</总>
        private GameObject [] mFlyingInfoArray = null;

        /// <总>启动浮动标签处理的标志</总>
        private bool mBeginLabelFly = false;

        /// <总>浮动标签动画的总时间</总>
        public float LabelFlyTime = 0.5f;

        /// <总>浮动标签处理的总时间</总>
        private float mLabelFlyTime = 0f;

        /// <总>星级对象数组</总>
        private GameObject [] mStarArray = null;

        /// <总>星星亮化sprite的数组</总>
        private UISpriteAnimationEx[] mStarFrameAnimArray = null;

        /// <总>正在播放动画的星星索引</总>
        private int mStarAnimIndex = 0;

        /// <总>星级数</总>
        private ExUIRichLabel mStarNumLabel = null;

        /// <总>缩放星级对象的大小</总>
        private Vector3 mStarScale = new Vector3();
        /// <summary>
        /// Scale a star pops up to, read from the first star's TweenScale.to in Awake. mStarScale
        /// is the resting scale it shrinks back to, also sampled from the first star, and both are
        /// reused for all three stars.
        /// </summary>
        private Vector3 mBigStarScale = new Vector3();

        /// <总>根据星级播放的sprite对象</总>
        private UISlicedSprite mStarLvlSprite = null;

        /// <summary>
        /// 外部的光芒sprite
        /// </summary>
        private UISlicedSprite mLightSprite = null;

        /// <总>副本统计对象</总>
        private DungeonStatistics mStatistics = null;

        /// <总>继续游戏按钮</总>
        private GameObject mContinueButton = null;

        /// <总>卡片列表</总>
        private CardElement [] mCardArray = null;

    /// <总>倒计时</总>
    private CountDownManager.CountDonwRegisterInfo mCountDownInfo;

    /// <总>物品获得显示数组</总>
    private UIObtainItem [] mObtainItemArray = null;

    /// <总>面板是否已经载入</总>
    private bool mIsAwake = true;
#endregion

#region ACTIVE_FUNC
	/// <总>组件的AWake()方法</总>
	private void Awake() 
	{
        // Awake builds every path with this one builder and clears it with Length = 0 before each
        // use, so formats never pile up.
        mSB = new StringBuilder();

        // Sizes are fixed here: three flying rows, three stars, four cards and six obtain-item
        // slots. The loops below index these arrays by the same counts.
        mFlyingInfoArray = new GameObject[3];
        mStarArray = new GameObject[3];
        mStarFrameAnimArray = new UISpriteAnimationEx[3];
        mCardArray = new CardElement[4];
        mObtainItemArray = new UIObtainItem[mItemCount];

        GameObject tmpGo = null;
        UIEventListener tmpLis = null;

        mWindow = ObjectCommon.GetChild(gameObject, "Anchor/Window");
        
        // Dragging of the scroll view is switched off. The page container is moved only by
        // ShowNextPanel, between the two positions set below.
        ExUIDraggablePanel drag = ObjectCommon.GetChildComponent<ExUIDraggablePanel>(mWindow, "sv");
        if(drag != null)
        {
            drag.enabled = false;
        }

        tmpGo = ObjectCommon.GetChild(mWindow, "sv/ExUIGrid/ExUIDragPanelContents/js");
        if(null != tmpGo)
        {
            // Container whose localPosition is slid from the first page to the second.
            mPanelTrans = tmpGo.transform;
        }

        // Index 0 is the first page at the origin and index 1 the second page, 1280 units to the
        // left. ShowNextPanel moves x from the first toward the second.
        mPanelPositionArray[0] = Vector3.zero;
        mPanelPositionArray[1] = new Vector3(-1280f ,0f ,0f);


        mDunNameLabel = ObjectCommon.GetChildComponent < UILabel>(mWindow ,"sv/ExUIGrid/ExUIDragPanelContents/" + 
                                                            "js/jiesuan1/lv1/le0/$l0");
        mKilledNumLabel = ObjectCommon.GetChildComponent <ExUIRichLabel>(mWindow ,"sv/ExUIGrid/ExUIDragPanelContents/" +
                                                            "js/jiesuan1/lv1/le3/rl3");
        mMaxCombatHitsLabel = ObjectCommon.GetChildComponent < ExUIRichLabel>(mWindow ,"sv/ExUIGrid/ExUIDragPanelContents/" + 
                                                            "js/jiesuan1/lv1/le4/rl4");
        mUsedTimeLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow ,"sv/ExUIGrid/ExUIDragPanelContents/" +
                                                            "js/jiesuan1/lv1/le5/rl5");

        mDunObtainMoneyLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow ,"sv/ExUIGrid/ExUIDragPanelContents/" +
                                                            "js/jiesuan3/lv3/rl0");
        mDunCombatExpLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow ,"sv/ExUIGrid/ExUIDragPanelContents/" +
                                                            "js/jiesuan3/lv3/rl1");
        mDunRewardExpLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow ,"sv/ExUIGrid/ExUIDragPanelContents/" +
                                                            "js/jiesuan3/lv3/rl2");

        mStarNumLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow ,"sv/ExUIGrid/ExUIDragPanelContents/" +
                                                            "js/jiesuan3/lv3/rl3");

        // Six sound sources under music/. A missing one stays null, and every later use checks for
        // that.
        mSuccessAudio = ObjectCommon.GetChildComponent<AudioSource>(mWindow ,"music/fbsuccess");
        mNumberAudio = ObjectCommon.GetChildComponent<AudioSource>(mWindow ,"music/number");
        mStarAudio = ObjectCommon.GetChildComponent<AudioSource>(mWindow ,"music/star");
        mNextPanelAudio = ObjectCommon.GetChildComponent<AudioSource>(mWindow ,"music/switch");
        mCardTurnOverAudio = ObjectCommon.GetChildComponent<AudioSource>(mWindow ,"music/turn");
        mEncourageSpriteAudio = ObjectCommon.GetChildComponent<AudioSource>(mWindow ,"music/fbfinish");

        // k + 3 selects rows le3, le4 and le5. These are the parents of the kill, max-combat and
        // time labels fetched above, so whole rows are hidden in OnShow and revealed together.
        for(int k = 0; k < mFlyingInfoArray.Length; ++k)
        {
            mSB.Length = 0;
            mSB.AppendFormat("{0}jiesuan1/lv1/le{1}", ResourcePath, k + 3);
            mFlyingInfoArray[k] = ObjectCommon.GetChild(mWindow, mSB.ToString());
        }

        // Star k+1 and its starlight k+1 frame animation share index k. A missing star clears
        // mIsAwake and returns at once: the rest of the setup is skipped, and Update does nothing
        // for the life of the panel.
        for(int k = 0; k < 3; ++k)
        {
            mSB.Length = 0;
            mSB.AppendFormat("star{0}", k + 1);
            GameObject star = ObjectCommon.GetChild(mWindow ,mSB.ToString());
            if(star == null)
            {
                mIsAwake = false;
				Debug.LogWarning("obj == null");
                return;
            }
            mStarArray[k] = star;

            mSB.Length = 0;
            mSB.AppendFormat("starlight{0}", k + 1);
            mStarFrameAnimArray[k] = ObjectCommon.GetChildComponent<UISpriteAnimationEx>(mWindow ,mSB.ToString());

            // Only the first star's scales are sampled. All stars reuse mStarScale and
            // mBigStarScale in their pop tweens.
            if(k == 0 && mStarArray[k] != null)
            {
                mStarScale = mStarArray[k].transform.localScale;
                TweenScale tmpTs = mStarArray[k].GetComponent<TweenScale>();
                if(tmpTs != null)
                {
                    mBigStarScale = tmpTs.to;
                }

            }
        }
        mStarLvlSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(mWindow, "anima/ss00");
        mLightSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(mWindow, "anima/ss01");

        // Its listener is registered once here. ResetPanel hides the button, and TurnOverOtherCard
        // shows it after the other cards are revealed.
        mContinueButton = ObjectCommon.GetChild(mWindow ,"sv/ExUIGrid/ExUIDragPanelContents/" + "js/jiesuan3/lv3/b1");
        if(mContinueButton != null)
        {
            tmpLis = UIEventListener.Get(mContinueButton);
            tmpLis.onClick = this.OnContinueButtonClick;
        }

        // Adds a UIObtainItem to each of it0..it5 that exists. Missing slots stay null and OnClose
        // skips them. ResetPanel passes the whole array to DungeonManager.
        for(int k = 0; k < mItemCount; ++k)
        {
            mSB.Length = 0;
            mSB.AppendFormat("{0}jiesuan1/lv1/jiangli/it{1}", ResourcePath, k);
            tmpGo = ObjectCommon.GetChild(mWindow, mSB.ToString());
            if(tmpGo != null)
            {
                mObtainItemArray[k] = tmpGo.AddComponent <UIObtainItem>();
            }
        }

        // Each card k collects its parts from it{k}. A missing part stays null, but ResetPanel and
        // the flip code dereference these parts without checks, so the layout must contain every
        // one of them.
        for(int k = 0; k < mCardArray.Length; ++k)
        {
            CardElement tmpCardElement = new CardElement();

            mSB.Length = 0;
            mSB.AppendFormat("{0}jiesuan3/lv3/it{1}/b2", ResourcePath, k);
            tmpGo = ObjectCommon.GetChild(mWindow, mSB.ToString());
            if( null != tmpGo)
            {
                tmpCardElement.mCardButton = tmpGo;
                tmpLis = UIEventListener.Get(tmpGo);
                // All four buttons share OnCardClick, which works out the card by comparing the
                // sender.
                tmpLis.onClick = this.OnCardClick;
            }

            mSB.Length = 0;
            mSB.AppendFormat("{0}jiesuan3/lv3/it{1}/bg", ResourcePath, k);
            tmpGo = ObjectCommon.GetChild(mWindow, mSB.ToString());
            if(null != tmpGo)
            {
                tmpCardElement.mFrontGround = tmpGo.GetComponent<UISprite>();
            }

            mSB.Length = 0;
            mSB.AppendFormat("{0}jiesuan3/lv3/it{1}/ba", ResourcePath, k);
            tmpGo = ObjectCommon.GetChild(mWindow, mSB.ToString());
            if(null != tmpGo)
            {
                tmpCardElement.mBackGround = tmpGo.GetComponent<UISprite>();
                if(tmpCardElement.mBackGround != null)
                {
                    tmpCardElement.mCardTrans = tmpCardElement.mBackGround.transform;
                }
            }

            mSB.Length = 0;
            mSB.AppendFormat("{0}jiesuan3/lv3/it{1}/ss0", ResourcePath, k);
            tmpCardElement.mSelectObject = ObjectCommon.GetChild(mWindow, mSB.ToString());

            mSB.Length = 0;
            mSB.AppendFormat("{0}jiesuan3/lv3/it{1}/rl1", ResourcePath, k);
            tmpCardElement.mName = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow, mSB.ToString());

            mSB.Length = 0;
            mSB.AppendFormat("{0}jiesuan3/lv3/it{1}/it1", ResourcePath, k);
            tmpGo = ObjectCommon.GetChild(mWindow, mSB.ToString());
            if(null != tmpGo)
            {
                // The reward item component is added here, and its icon and quality sprites are
                // looked up by path and assigned by hand.
                tmpCardElement.mRewardItem = tmpGo.AddComponent<UISheetItem>();

                mSB.Length = 0;
                mSB.AppendFormat("{0}jiesuan3/lv3/it{1}/it1/ss3", ResourcePath, k);
                tmpCardElement.mRewardItem.spirteIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(mWindow , mSB.ToString());

                mSB.Length = 0;
                mSB.AppendFormat("{0}jiesuan3/lv3/it{1}/it1/ss4", ResourcePath, k);
                tmpCardElement.mRewardItem.qualityIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(mWindow , mSB.ToString());
                if(tmpCardElement.mRewardItem.qualityIcon != null)
                {
                    // The quality icon is set to z -9 and given the shared PkgSetting scale.
                    // mCachedVec3 is only scratch space here.
                    mCachedVec3 = tmpCardElement.mRewardItem.qualityIcon.transform.localPosition;
                    mCachedVec3.z = -9f;
                    tmpCardElement.mRewardItem.qualityIcon.transform.localPosition = mCachedVec3;

                    tmpCardElement.mRewardItem.qualityIcon.transform.localScale = PkgSetting.UIQualityIconScale;
                }

            }

            mSB.Length = 0;
            mSB.AppendFormat("{0}jiesuan3/lv3/it{1}/fanpai", ResourcePath ,k);
            tmpCardElement.mCardAnima = ObjectCommon.GetChildComponent<UISpriteAnimationEx>(mWindow , mSB.ToString());
            mSB.Length = 0;
            mSB.AppendFormat("{0}jiesuan3/lv3/it{1}/shanguang", ResourcePath, k);
            tmpCardElement.mCardTwinkle = ObjectCommon.GetChildComponent<UISpriteAnimationEx>(mWindow , mSB.ToString());
            if(tmpCardElement.mCardTwinkle != null)
            {
                // The sparkle is set to z -13, a different depth from the quality icon's -9.
                mCachedVec3 = tmpCardElement.mCardTwinkle.transform.localPosition;
                mCachedVec3.z = -13f;
                tmpCardElement.mCardTwinkle.transform.localPosition = mCachedVec3;
            }

            mCardArray[k] = tmpCardElement;

        }//for
    }

    /// <summary>
    /// 窗口被显示时的事件函数
    /// </summary>
    public override void OnShow()
    {
        // 检查副本管理器中的副本状态，假如不在副本内则不打开结算界面
        if(!Singleton<DungeonManager>.GetInstance().DungeonPlaying())
        {

            // Outside a running dungeon nothing is filled. A GEShowWindow event carrying
            // "PCC_Calculate" is queued instead, and the method returns before the countdown is
            // armed.
            ClientEvent evt = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if(evt != null)
            {
                evt.SetID(Common.GameEventID.GEShowWindow);
                evt.AddParameter("PCC_Calculate");

                RealSingleton<ClientEventManager>.Instance.PushEvent(evt);
            }
            return ;
        }

        // Hides the main window, the PES_EquipSuggestion window and the other active panels.
        // OnClose re-enables PES_EquipSuggestion, and the continue button restores the main
        // window.
        GameUIManager.instance.ShowMainWindow(false);
        GameUIManager.ActiveUIWindow("PES_EquipSuggestion", false);
        GameUIManager.instance.HideAllActivePanel();

        // ResetPanel reads StarLevel from these statistics, so it has to run after this null
        // check.
        mStatistics = Singleton<DungeonManager>.GetInstance().GetStatistics();
        if(mStatistics == null)
        {
            Debug.LogWarning("Get dungeon statistics error!!!");
            return ;
        }
        
        // 重设窗口显示
        ResetPanel();

        if(mPanelTrans != null)
        {
            // Always starts on the first page, because an earlier showing may have left the
            // container at -1280.
            mPanelTrans.localPosition = mPanelPositionArray[0];
        }
        
        // 副本名称
        DungeonSheet dungeonSheet = Singleton<DungeonManager>.GetInstance().GetCurrentDungeonSheet();
        if(null != dungeonSheet && mDunNameLabel != null)
        {
            mSB.Length = 0;
            mSB.AppendFormat("{0}-{1}", dungeonSheet.Name,
                GalsaTix.StringManagerParser.instance().GetStaticStringVal(((Common.TDungeonMode)dungeonSheet.Mode).ToString()));

            mDunNameLabel.text = mSB.ToString();

        }

        // 用时
        float totalSeconds = mStatistics.GetUsedSeconds();

        int second = 0;
        int minute = 0;
        // Minutes and seconds come back through the ref arguments. D2 pads each one, so 3 minutes
        // 7 seconds reads 03:07.
        Singleton<CountDownManager>.GetInstance().GetSecondMinute(totalSeconds, ref second, ref minute);
        mSB.Length = 0;
        if(null != mUsedTimeLabel)
        {
            mUsedTimeLabel.text = mSB.AppendFormat("{0:D2}:{1:D2}", minute, second).ToString();
        }

        
            // 击杀人数 
            if(mKilledNumLabel != null)
            {
                mKilledNumLabel.text = "0";
            }

            // 副本奖励经验
            if(mMaxCombatHitsLabel != null)
            {
                mMaxCombatHitsLabel.text = "0";
            }
            // Target for the first-page counter shown in mMaxCombatHitsLabel, taken from
            // TotalRewardExp. The labels start at "0", and IncreaseNum reaches each target later
            // in Update.
            mMaxCombatHitsNum = mStatistics.TotalRewardExp;

            // 副本获得金钱
            if(mDunObtainMoneyLabel != null)
            {
                mDunObtainMoneyLabel.text = "0";
            }
            mDunObtainMoneyNum = mStatistics.GetObtainMoney();

            // 副本获得战斗经验
            if(mDunCombatExpLabel != null)
            {
                mDunCombatExpLabel.text = "0";
            }
            mDunCombatExpNum = (int)mStatistics.GetObtainExp();

            // 副本获得经验
            if(mDunRewardExpLabel != null)
            {
                mDunRewardExpLabel.text = "0";
            }
            mDunRewardExpNum = (int)mStatistics.GetObtainZhenQi();

        // Starts the first stage: once LabelFlyTime has passed, the hidden rows appear and the
        // first counter begins.
        mBeginLabelFly = true;
        mLabelFlyTime = 0f;

        // The rows are hidden now so that BeginFirstPanelLabelFly can reveal them all together.
        for(int k = 0; k < mFlyingInfoArray.Length; ++k)
        {
            if(mFlyingInfoArray[k] != null)
            {
                mFlyingInfoArray[k].SetActive(false);
            }
        }

        // Stopping first means the clip restarts from the beginning on each showing.
        if( null != mSuccessAudio)
        {
            if(mSuccessAudio.isPlaying)
            {
                mSuccessAudio.Stop();
            }
            mSuccessAudio.Play();
        }

        // A countdown left from an earlier showing is cancelled before a new one is registered, so
        // only one is alive at a time.
        if(mCountDownInfo != null)
        {
            Singleton<CountDownManager>.GetInstance().CancleCountDown(ref mCountDownInfo);
            mCountDownInfo = null;
        }
        // Ten seconds of Unity time. When it runs out, OnTimeUp picks the first card for the
        // player. The per-second callback has an empty body.
        mCountDownInfo = Singleton<CountDownManager>.GetInstance().RegisterCountDown(10f, OnTimeRemainingChanged, OnTimeUp,
            CountDownManager.TimeChangeType.Second, 0f, CountDownManager.TimeType.UnityEngineTime);
    }

    // 倒计时剩余秒数量改变
    void OnTimeRemainingChanged(float remainTime)
    {

    }

    // 当倒计时到达
    void OnTimeUp()
    {
        // The null check makes the timeout act only once. The info is cancelled and cleared before
        // the click is sent.
        if(null != mCountDownInfo)
        {
            Singleton<CountDownManager>.GetInstance().CancleCountDown(ref mCountDownInfo);
            mCountDownInfo = null;

            if(mCardArray.Length > 0 && mCardArray[0] != null && mCardArray[0].mCardButton != null)
            {
                // Sends OnClick to card 0's button so its listener handles it as a normal click.
                // If a card was already picked, mCanClickCard is false and OnCardClick returns at
                // once.
                mCardArray[0].mCardButton.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Stops every sound source and undoes OnShow's window change. It also clears the reward items
    /// on the cards and the obtain slots so the next showing starts empty.
    /// </summary>
    public override void OnClose()
    {
        if(mSuccessAudio != null)
        {
            mSuccessAudio.Stop();
        }

        if(mNumberAudio != null)
        {
            mNumberAudio.Stop();
        }

        if(mStarAudio != null)
        {
            mStarAudio.Stop();
        }

        if(mNextPanelAudio != null)
        {
            mNextPanelAudio.Stop();
        }

        if(mCardTurnOverAudio != null)
        {
            mCardTurnOverAudio.Stop();
        }

        if(mEncourageSpriteAudio != null)
        {
            mEncourageSpriteAudio.Stop();
        }

        GameUIManager.ActiveUIWindow("PES_EquipSuggestion", true);

        Singleton<EntityManager>.GetInstance().ShowTeleportEntity();

        for(int k = 0, max = mCardArray.Length; k < max; ++k)
        {
            if (mCardArray[k] != null && mCardArray[k].mRewardItem != null)
            {
                mCardArray[k].mRewardItem.ClearItem();
            }
        }

        for(int k = 0, max = mObtainItemArray.Length; k < max; ++k)
        {
            if(mObtainItemArray[k] != null)
            {
                mObtainItemArray[k].ClearItem();
            }
        }
    }

    /// <summary>
    /// Drops every reference the panel holds. After this, the arrays used by Update and the
    /// handlers are null, so this has to be the last call on the panel.
    /// </summary>
    public override void OnRemove()
    {
        mSuccessAudio = null;
        mNumberAudio = null;
        mStarAudio = null;
        mNextPanelAudio = null;
        mCardTurnOverAudio = null;
        mEncourageSpriteAudio = null;

        mClickedCard = null;

        mWindow = null;

        mSB.Length = 0;
        mSB = null;

        mDunNameLabel = null;

        mKilledNumLabel = null;

        mMaxCombatHitsLabel = null;

        mUsedTimeLabel = null;

        mDunObtainMoneyLabel = null;

        mDunCombatExpLabel = null;

        mDunRewardExpLabel = null;

        mPanelTrans = null;

        mFlyingInfoArray = null;

        mStarArray = null;
        mStarFrameAnimArray = null;

        mStarNumLabel = null;


        mStarLvlSprite = null;

        mLightSprite = null;

        mStatistics = null;

        mContinueButton = null;

        mCardArray = null;

        mCountDownInfo = null;

        mObtainItemArray = null;
    }

#endregion

#region PRIVATE_FUNC
    /// <summary>
    /// 处理第一个界面星级大小数字变大
    /// </summary>
    private void BeginFirstPanelLabelFly()
    {
        // Runs each frame from Update, and while the flag is set it only adds up time. Once
        // LabelFlyTime (0.5 s by default) has passed, it reveals the three rows, plays the
        // counting sound and unstops the max-combat counter with a fresh elapsed time. That hands
        // the sequence over to IncreaseNum.
        if(mBeginLabelFly)
        {
            mLabelFlyTime += Time.deltaTime;
            if(mLabelFlyTime > LabelFlyTime)
            {
                mLabelFlyTime = 0f;
                mBeginLabelFly = false;
                for(int k = 0; k < mFlyingInfoArray.Length; ++k)
                {
                    ObjectCommon.SetObjActive(mFlyingInfoArray[k], true);
                }

                if(mNumberAudio != null)
                {
                    mNumberAudio.Play();
                }

                mMaxCombatHitsIncTime = 0f;
                mMaxCombatHitsIncStop = false;
            }
        }
    }


        /// <总>卡片点击事件</总>
        private void OnCardClick(GameObject go)
        {
            // Cleared by the first accepted click and set again only in ResetPanel, so later
            // clicks and a late timeout are ignored.
            if(!mCanClickCard)
            {
                return;
            }

            for(int k = 0, imax = mCardArray.Length; k < imax; ++k)
            {
                // A card matches when the sender is its button or any object under that button's
                // parent. Clicks on other children of the card therefore pick it too.
                if(mCardArray[k].mCardButton == go || go.transform.IsChildOf(mCardArray[k].mCardButton.transform.parent))
                {
                    mClickedCard = mCardArray[k];

                    // The flip animation is shown and hooked to OnCardAnimaFinish. The card itself
                    // starts turning only when one loop of that animation ends.
                    mClickedCard.mCardAnima.gameObject.SetActive(true);
                    mClickedCard.mCardAnima.OnOneLoopFinish = OnCardAnimaFinish;

                mClickedCard.mCardAnima.BeginSpriteAnimation();

                mCanClickCard = false;

                    // DungeonManager is told of the choice through RewardSelected, at most once
                    // per showing, because clicks are locked just above.
                    Singleton<DungeonManager>.GetInstance().RewardSelected();

                    break;
                }
            }
        }

        /// <summary>
        /// 卡片翻牌动画播放结束回调
        /// </summary>
        private void OnCardAnimaFinish()
        {
            // Starts the per-frame rotation in TurnOverClickCard.
            mBeginTurnOverClickedCard = true;

            if(mCardTurnOverAudio != null)
            {
                mCardTurnOverAudio.Play();
            }
        }

        /// <summary>
        /// Adds 180 * deltaTime / CardSpinTime degrees of y each frame. With CardSpinTime 0.3 that
        /// is 600 degrees a second: about 10 degrees a frame at 60 fps, or roughly 18 frames in
        /// all. Past 180 the angle is clamped, the front and first reward candidate are shown, and
        /// the flip of the other cards is armed.
        /// </summary>
        private void TurnOverClickCard()
        {
            if(mBeginTurnOverClickedCard && mClickedCard != null && mClickedCard.mCardTrans != null)
            {
                // Replays the turn sound whenever it has stopped, so it keeps sounding through the
                // spin.
                if(mCardTurnOverAudio != null && !mCardTurnOverAudio.isPlaying)
                {
                    mCardTurnOverAudio.Play();
                }

                mCachedVec3 = mClickedCard.mCardTrans.localEulerAngles;
                mCachedVec3.y += 180f * Time.deltaTime / CardSpinTime;
                if(mCachedVec3.y > 180f)
                {
                    mCachedVec3.y = 180f;
                    mBeginTurnOverClickedCard = false;

                    mClickedCard.mBackGround.gameObject.SetActive(false);
                    mClickedCard.mFrontGround.gameObject.SetActive(true);

                    mClickedCard.mSelectObject.SetActive(true);

                    // The picked card always shows CandidateItems[0], and the other cards receive
                    // entries 1 onward in TurnOverOtherCard. With an empty list the card is
                    // revealed without any item info being set.
                    List<ItemSheet> DropItemList = Singleton<DungeonManager>.GetInstance().GetRewardItemInfo().CandidateItems;

                    if(DropItemList.Count > 0 && DropItemList[0] != null)
                    {
                        mClickedCard.mRewardItem.ResetItemInfo(DropItemList[0]);
                        // The rich-text style is chosen by itemClassValue. For example, class 4
                        // gives <S=TipNameLv4>name</S>.
                        mClickedCard.mName.text = string.Format("<S=TipNameLv{0}>{1}</S>", DropItemList[0].itemClassValue, DropItemList[0].m_Name);
                    }
                    mClickedCard.mRewardItem.gameObject.SetActive(true);

                    mBeginTurnOverOtherCard = true;
                    // mTotalTime is zeroed so TurnOverOtherCard waits ClickCardStopTime from this
                    // moment. ShowNextPanel and LightTweenScaleFinish also use this field.
                    mTotalTime = 0f;
                    mClickedCard.mCardTwinkle.gameObject.SetActive(true);
                    mClickedCard.mCardTwinkle.BeginSpriteAnimation();
                }

                mClickedCard.mCardTrans.localEulerAngles = mCachedVec3;
            }
        }

        /// <summary>
        /// Once ClickCardStopTime (0.5 s by default) has passed, the unpicked cards spin together
        /// at the same rate as the picked one did.
        /// </summary>
        private void TurnOverOtherCard()
        {
            if(mBeginTurnOverOtherCard)
            {
                mTotalTime += Time.deltaTime;
                if(mTotalTime <= ClickCardStopTime)
                {
                    return;
                }

                if(mCardTurnOverAudio != null && !mCardTurnOverAudio.isPlaying)
                {
                    mCardTurnOverAudio.Play();
                }

                for(int k = 0, kMax = mCardArray.Length; k < kMax; ++k)
                {
                    if(mClickedCard == mCardArray[k])
                        continue;

                    mCachedVec3 = mCardArray[k].mCardTrans.localEulerAngles;
                    mCachedVec3.y += 180f * Time.deltaTime / CardSpinTime;
                    // All unpicked cards start at 0 and advance by equal steps, so the first one
                    // to pass 180 stands for them all. The reveal then runs once, and the outer
                    // loop breaks.
                    if(mCachedVec3.y > 180f)
                    {
                        mCachedVec3.y = 180f;
                        mBeginTurnOverOtherCard = false;

                        // index counts the unpicked cards and is raised before use, so they take
                        // candidates 1, 2 and 3 in card order. Example with card 2 picked and
                        // three candidates: card 0 gets 1, card 1 gets 2, and card 3 reaches index
                        // 3, which is not below the count, so it keeps its back face.
                        int index = 0;

                        for(int i = 0; i < kMax; i ++)
                        {
                            if (mClickedCard == mCardArray[i])
                                continue;

                            index ++;

                            if (index >= Singleton<DungeonManager>.GetInstance().GetRewardItemInfo().CandidateItems.Count)
                                continue;

                            mCardArray[i].mBackGround.gameObject.SetActive(false);
                            mCardArray[i].mFrontGround.gameObject.SetActive(true);

                            mCardArray[i].mRewardItem.ResetItemInfo(Singleton<DungeonManager>.GetInstance().GetRewardItemInfo().CandidateItems[index]);
                            mCardArray[i].mRewardItem.gameObject.SetActive(true);

                            mCardArray[i].mCardTrans.localEulerAngles = mCachedVec3;

                            ItemSheet itemSheet = Singleton<DungeonManager>.GetInstance().GetRewardItemInfo().CandidateItems[index];
                            mCardArray[i].mName.text = string.Format("<S=TipNameLv{0}>{1}</S>", itemSheet.itemClassValue, itemSheet.m_Name);
                        }

                        // The continue button appears only after this reveal.
                        mContinueButton.SetActive(true);
                        break;
                    }
                    mCardArray[k].mCardTrans.localEulerAngles = mCachedVec3;
                }
            }
            
        }
        
    /// <总>重设面板信息</总>
    private void ResetPanel()
    {
        // Passes the obtain-item slots to DungeonManager. OnClose clears them again.
        Singleton<DungeonManager>.GetInstance().SetUIObtainItem(mObtainItemArray);

        CardElement tmpCardElement = null;
        // 卡片全部设置为初始状态
        for(int k = 0, imax = mCardArray.Length; k < imax; ++k)
        {
            // Every card goes back to its back face at zero rotation, with its flip and sparkle
            // hidden. Its loop callback is also cleared, so a flip left from an earlier showing
            // cannot fire.
            tmpCardElement = mCardArray[k];
            
            tmpCardElement.mSelectObject.SetActive(false);
            tmpCardElement.mFrontGround.gameObject.SetActive(false);
            tmpCardElement.mBackGround.gameObject.SetActive(true);
            tmpCardElement.mName.text = string.Empty;
            tmpCardElement.mCardTrans.localEulerAngles = Vector3.zero;

            tmpCardElement.mRewardItem.gameObject.SetActive(false);
            tmpCardElement.mCardAnima.gameObject.SetActive(false);
                tmpCardElement.mCardTwinkle.gameObject.SetActive(false);

            tmpCardElement.mCardAnima.OnOneLoopFinish = null;

            // 根据不同等级来显示不同背景的sprite
            if(mStatistics.StarLevel <= 1)
            {
                // The back sprite is chosen by star level: 1 or less uses card_b, 2 uses card_p
                // and 3 uses card_o. Any higher value keeps whatever sprite was set before.
                tmpCardElement.mBackGround.spriteName = "card_b";
            }
            else if(mStatistics.StarLevel == 2)
            {
                tmpCardElement.mBackGround.spriteName = "card_p";
            }
            else if(mStatistics.StarLevel == 3)
            {
                tmpCardElement.mBackGround.spriteName = "card_o";
            }
        }

            // 显示评级
            mSB.Length = 0;
            // The style index is StarLevel + 2, so a 3-star result becomes <S=NameLv5>3</S>.
            mSB.AppendFormat("<S=NameLv{0}>{1}</S>", mStatistics.StarLevel + 2, mStatistics.StarLevel);

            if(mStarNumLabel != null)
            {
                mStarNumLabel.text = mSB.ToString();
            }

            // 重置第一界面的显示效果
            for(int k = 0, imax = mStarArray.Length; k < imax; ++k)
            {
                // Stars and their frame animations are hidden here. ResetStarScaleTween and
                // StarTweenScaleFinish show them again one by one.
                if(mStarArray[k] != null)
                {
                    mStarArray[k].SetActive(false);
                }

                mStarFrameAnimArray[k].gameObject.SetActive(false);
                
            }

            if(mStarLvlSprite != null)
            {
                mStarLvlSprite.gameObject.SetActive(false);
            // Uses the same star-level mapping as the card backs, this time for the level sprite
            // that StarTweenScaleFinish shows after the last lit star.
            if(mStatistics.StarLevel <= 1)
            {
                        mStarLvlSprite.spriteName = "jiesuan_1";
                    }
                    else if(mStatistics.StarLevel == 2)
                    {
                        mStarLvlSprite.spriteName = "jiesuan_2";
                    }
                    else if(mStatistics.StarLevel == 3)
                    {
                        mStarLvlSprite.spriteName = "jiesuan_3";
            }
            }

            mLightSprite.gameObject.SetActive(false);

            mContinueButton.SetActive(false);
        // All stage flags go back to their start values, so no timer or flip carries over from an
        // earlier showing. OnShow sets mBeginLabelFly again right after this.
        mShowSecondPanel = false;
        mInSecondPanel = false;
        mBeginTurnOverClickedCard = false;
        mBeginTurnOverOtherCard = false;
        mCanClickCard = true;

        mMaxCombatHitsIncStop = true;
        mDunObtainMoneyIncStop = true;
        mDunCombatExpIncStop = true;
        mDunRewardExpIncStop = true;

        mBeginLabelFly = false;
    }

    /// <总>组件的Update()方法</总>
    private void Update() 
    {
        // Nothing runs if Awake failed to find the stars.
        if(!mIsAwake)
        {
            return;
        }

        // Each call below acts only while its own flag is set. A stage unstopped earlier in this
        // list, such as the max-combat counter armed by BeginFirstPanelLabelFly, already advances
        // in the same frame.
        BeginFirstPanelLabelFly();
        IncreaseNum(ref mMaxCombatHitsLabel, ref mMaxCombatHitsIncTime, ref mMaxCombatHitsIncStop, mMaxCombatHitsNum, NumIncTime);
        IncreaseNum(ref mDunObtainMoneyLabel, ref mDunObtainMoneyIncTime, ref mDunObtainMoneyIncStop, mDunObtainMoneyNum, NumIncTime);
        IncreaseNum(ref mDunCombatExpLabel, ref mDunCombatExpIncTime, ref mDunCombatExpIncStop, mDunCombatExpNum, NumIncTime);
        IncreaseNum(ref mDunRewardExpLabel, ref mDunRewardExpIncTime, ref mDunRewardExpIncStop, mDunRewardExpNum, NumIncTime);
        ShowNextPanel(ref mShowSecondPanel, PanelStopTime);
        TurnOverClickCard();
        TurnOverOtherCard();
	}

    /// <summary>
    /// Counts a label up linearly: num = (int)(sumTime * maxNum / timeLimit). With maxNum 250 and
    /// timeLimit 1, it reads 100 after 0.4 s, and from 1 s on it is clamped to 250 and stop is set.
    /// A maxNum of 0 finishes on the first frame.
    /// </summary>
    private void IncreaseNum(ref ExUIRichLabel label, ref float sumTime, ref bool stop, int maxNum, float timeLimit = 2.0f)
    {
        if(stop || label == null)
        {
            return;
        }

        sumTime += Time.deltaTime;
        int num = (int)(sumTime * maxNum / timeLimit);
        if(num >= maxNum)
        {
            num = maxNum;
            label.text = num.ToString();
            stop = true;

            // On the first page only the max-combat counter runs, so its finish silences the
            // counting sound and starts the star chain from star 0.
            if(!mInSecondPanel && mMaxCombatHitsIncStop)
            {
                if(null != mNumberAudio)
                {
                    mNumberAudio.Stop();
                }

                mStarAnimIndex = 0;
                ResetStarScaleTween();
            }

            // On the second page the sound stops only once all three counters are done. Counters
            // that finish earlier fail this test.
            if(mInSecondPanel && mDunObtainMoneyIncStop && mDunCombatExpIncStop && mDunRewardExpIncStop)
            {
                if(null != mNumberAudio)
                {
                    mNumberAudio.Stop();
                }
            }
        }

        label.text = num.ToString();
    }

    /// <summary>
    /// Called once, when the slide to the second page completes. It restarts the counting sound and
    /// unstops the money, combat-exp and reward-exp counters with zeroed times, so all three count
    /// up together.
    /// </summary>
    private void BeginThirdPanelNumInc()
    {
        if(mNumberAudio != null)
        {
            mNumberAudio.Play();
        }

        mDunObtainMoneyIncTime = 0f;
        mDunObtainMoneyIncStop = false;
        mDunCombatExpIncTime = 0f;
        mDunCombatExpIncStop = false;
        mDunRewardExpIncTime = 0f;
        mDunRewardExpIncStop = false;
    }

    /// <summary>
    /// Once the light tween sets the flag, it waits panelStopTime and then moves x each frame by
    /// (-1280 - 0) * deltaTime / PanelMoveTime. With the defaults that is 6400 units a second,
    /// about 107 a frame at 60 fps, or roughly 12 frames. Once x passes -1280 it snaps there, marks
    /// the second page, clears the flag and mTotalTime, and starts the second-page counters.
    /// </summary>
    private void ShowNextPanel(ref bool showPanel, float panelStopTime = 1.0f)
    {
        if(showPanel)
        {
            mTotalTime += Time.deltaTime;
            if(mTotalTime > panelStopTime)
            {
                if(mNextPanelAudio != null && !mNextPanelAudio.isPlaying)
                {
                    mNextPanelAudio.Play();
                }

                    mCachedVec3 = mPanelTrans.localPosition;
                

                    mCachedVec3.x += (mPanelPositionArray[1].x - mPanelPositionArray[0].x) * Time.deltaTime / PanelMoveTime;
                    if(mCachedVec3.x < mPanelPositionArray[1].x)
                    {
                        mInSecondPanel = true;

                        if(mNextPanelAudio != null)
                        {
                            mNextPanelAudio.Stop();
                        }
                    mPanelTrans.localPosition = mPanelPositionArray[1];
                        showPanel = false;
                    mTotalTime = 0f;

                    BeginThirdPanelNumInc();
                }
                    else
                    {
                        mPanelTrans.localPosition = mCachedVec3;
                    }
                }
            }
    }

    /// <summary>
    /// 点击确定事件
    /// </summary>
    /// <param name="go"></param>
    private void OnContinueButtonClick(GameObject go)
    {
        // Calls ShowWindow for "PCC_Calculate" with false, then shows the main window that OnShow
        // had hidden.
        GameUIManager.instance.ShowWindow("PCC_Calculate", false, null);


        GameUIManager.instance.ShowMainWindow(true);
    }
#endregion

#region PRIVATE_METHOD
        /// <summary>
        /// Starts the pop of star mStarAnimIndex: the star is shrunk to (0,0,1), tweened up to
        /// mBigStarScale, and ChangeStarScale is named as the finish callback. The tween callbacks
        /// are found by their name strings, so renaming any of these methods breaks the chain.
        /// </summary>
        private void ResetStarScaleTween()
        {
            // Only three stars exist, so an index of 3 or more does nothing.
            if(mStarAnimIndex >= mStarArray.Length)
            {
                return;
            }
            TweenScale ts = mStarArray[mStarAnimIndex].GetComponent<TweenScale>();
            ts.eventReceiver = this.gameObject;
            ts.callWhenFinished = "ChangeStarScale";
        

            mCachedVec3.Set(0.0f ,0.0f ,1.0f);
            mStarArray[mStarAnimIndex].transform.localScale = mCachedVec3;

        TweenScale.BeginEx(mStarArray[mStarAnimIndex], ts.duration, mBigStarScale);
            ts.Reset();
            ts.enabled = true;

            mStarArray[mStarAnimIndex].SetActive(true);

            // Restarted for each star, so every pop plays its own sound.
            if(mStarAudio != null)
            {
                if(mStarAudio.isPlaying)
                {
                    mStarAudio.Stop();
                }
                mStarAudio.Play();
            }
        }

        /// <summary>
        /// Second half of a pop: the same star tweens back to mStarScale, and then
        /// StarTweenScaleFinish decides what comes next.
        /// </summary>
        private void ChangeStarScale()
        {
            if(mStarAnimIndex >= mStarArray.Length)
            {
                return;
            }
            TweenScale ts = mStarArray[mStarAnimIndex].GetComponent<TweenScale>();
            ts.eventReceiver = this.gameObject;
            ts.callWhenFinished = "StarTweenScaleFinish";

        TweenScale.BeginEx(mStarArray[mStarAnimIndex], ts.duration, mStarScale);
            ts.Reset();
            ts.enabled = true;
        }

        /// <summary>
        /// Lights the finished star's frame animation if that star counts toward the level, then
        /// either ends the chain or pops the next star. Example with StarLevel 2: star 0 lights and
        /// the index moves to 1, then star 1 lights and equals StarLevel - 1, so the level sprite
        /// tweens in and star 3 stays hidden. With StarLevel 0 no branch matches, and the chain
        /// stops after star 0.
        /// </summary>
        private void StarTweenScaleFinish()
        {
            if(mStarAnimIndex < mStatistics.StarLevel)
            {
                mStarFrameAnimArray[mStarAnimIndex].gameObject.SetActive(true);
                mStarFrameAnimArray[mStarAnimIndex].BeginSpriteAnimation();
            }

            if(mStarAnimIndex == (mStatistics.StarLevel - 1))
            {
                // The level sprite's position and scale tweens restart together. Only the position
                // tween carries the callback to StarLevelTweenPositionFinish.
                mStarLvlSprite.gameObject.SetActive(true);

                TweenPosition TP = mStarLvlSprite.GetComponent<TweenPosition>();
                TP.eventReceiver = this.gameObject;
                TP.callWhenFinished = "StarLevelTweenPositionFinish";

                TweenScale TS = mStarLvlSprite.GetComponent<TweenScale>();
                TP.Reset();
                TS.Reset();
                TP.enabled = true;
                TS.enabled = true;

                if(null != mEncourageSpriteAudio)
                {
                    mEncourageSpriteAudio.Play();
                }
            }
            else if(mStarAnimIndex < (mStatistics.StarLevel - 1))
            {
                ++mStarAnimIndex;
                ResetStarScaleTween();
            }
        }

        /// <summary>
        /// Shows the outer light and plays its scale tween, whose end hands over to
        /// LightTweenScaleFinish.
        /// </summary>
        private void StarLevelTweenPositionFinish()
        {
            mLightSprite.gameObject.SetActive(true);

            TweenScale TS = mLightSprite.GetComponent<TweenScale>();
            TS.eventReceiver = this.gameObject;
            TS.callWhenFinished = "LightTweenScaleFinish";
            TS.Reset();
            TS.enabled = true;
        }

        /// <summary>
        /// Last link of the star chain. It arms ShowNextPanel and zeroes the shared mTotalTime, so
        /// the panelStopTime wait starts now.
        /// </summary>
        private void LightTweenScaleFinish()
        {
            mShowSecondPanel = true;
            mTotalTime = 0f;
        }
#endregion
}
