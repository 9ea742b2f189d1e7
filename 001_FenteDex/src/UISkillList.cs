/*
 * Drives a skill window with three tabs (initiative, passive and XP skills), a reusable pool of
 * list items, a learn/upgrade panel and four editable skill-bar slots. Awake finds the UI nodes,
 * builds the item pool and subscribes to level, zhen-qi, money and learned-skill notifications.
 * OnShow loads the current shortcut assignments into the bar slots. Tab clicks refill the pool
 * from PhraseManager lists, and item clicks fill the detail panel. Clicking a bar slot, or
 * learning a new draggable skill, only changes local SkillBar state. OnClose writes that state
 * back through ShortcutManager, and only if something changed while the window was open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using FenteDex;
using T3Sheets;
using T3MsgHandle;
using GalsaTix;
using Common;

public class UISkillList : GameUIPanelBase
{
    /// <summary>
    /// Fixed size of the list-item pool built in Awake. A tab whose phrase list is longer than this
    /// shows only its first 30 entries.
    /// </summary>
    private const int cloneItemCount = 30;
    /// <summary>
    /// Holds one bottom skill-bar slot: the clickable button, the icon component added at runtime,
    /// the ShortcutManager shortcut it maps to, and the phrase currently placed in it during this
    /// session.
    /// </summary>
    private class SkillBar
    {
        public UIIconBase skillIcon = null;
        public GameObject Button = null;
        public Shortcut shortcut = null;
        public Phrase phrase = null;
        public SkillBar()
        {

        }

        /// <summary>
        /// Compares by skill ID rather than by reference, so another Phrase instance for the same
        /// skill still matches. It returns false when either side is null, so an empty slot never
        /// matches.
        /// </summary>
        public bool FindSamePhrase(Phrase learnPhrase)
        {
            if (this.phrase == null || learnPhrase == null)
            {
                return false;
            }

            if (this.phrase.GetSkillID() == learnPhrase.GetSkillID())
            {
                return true;
            }

            return false;
        }
    }

	private GameObject mWindow;

    // 工具
    private StringBuilder mSB;
    /// <summary>
    /// Scratch reference reused by Awake for each lookup. It holds no lasting meaning between
    /// calls.
    /// </summary>
    private GameObject mCacheGo;
    private UIEventListener mCacheLis;
	private Vector3 mCacheVec3;

    // 界面节点
	private GameObject mPrefabItem;
	private GameObject mSkillListObj;
    private ExUITab mInitiativeTab;
    private ExUITab mPassiveTab;
    private ExUITab mXpTab;
    /// <summary>
    /// Subset of mCloneItemList that is active for the current tab, in phrase-list order.
    /// GetSkillGuideObject and the mention-icon logic search only this list.
    /// </summary>
    private QuickList<UISkillItem> mSkillItemList;
    /// <summary>
    /// Every pooled item created in Awake, always cloneItemCount long when all clones succeeded. It
    /// is indexed directly in OnClose and RefreshPhraseList.
    /// </summary>
    private QuickList<UISkillItem> mCloneItemList;
    // LearnOrUpgrade
    private GameObject mLevelUpButton;
    private ExUIButton mLevelUpUIButton;
    /// <summary>
    /// Item whose details the lower panel shows. OnLevelUpButtonClick and OnSkillbarClick both act
    /// on it.
    /// </summary>
    private UISkillItem mSelectItem;

    // NextLevelInfo;
    private UILabel mLevelupLabel;
    private UILabel mCurrentSkillDescriptionLabel;
    private UILabel mNextLvlSkillDescriptionLabel;
    private UILabel mNextLvlSkillMPLabel;
    private UILabel mNextLvlSkillCDLabel;
    private UILabel mRequireUserLvlLabel;
    private ExUIRichLabel mRequireYinLiangLabel;
    private ExUIRichLabel mRequirezhenQiLabel;

    // SkillBar
    private ExUIGrid mUIGrid;
    private ExUIDraggablePanel mUIDragPanel;
    private UILabel mInitiativeMentionLabel;
    private UILabel mPassiveMentionLabel;
    private UILabel mXPMentionLabel;
    private UISprite mInitiativeMentionSprite;
    private UISprite mPassiveMentionSprite;
    private UISprite mXPMentionSprite;
	
	// User
	private int mUserLevel;
	private int mUserMoney;
	private long mUserZhenQi;

    /// <summary>
    /// Static, so its value is shared by every instance of this panel. SetSkillIcon sets it when an
    /// item receives the mention icon, and SelectFirstItem and SelectYellowIconItem read it.
    /// </summary>
    public static bool mIsSetSkilMentionIcon = false;
    /// <summary>
    /// Item currently carrying the mention icon. OnItemClick moves the icon to the clicked item
    /// only while this is non-null.
    /// </summary>
    public UISkillItem mMentionItem;

    /// <summary>
    /// Dirty flags raised by the money, zhen-qi and learn callbacks. Update consumes them so that
    /// several changes in one frame cause a single red-dot refresh and a single GESKILLITEMCHANGE
    /// event.
    /// </summary>
    private bool IsMoneyCosted = false;
    private bool IsZhenqiCosted = false;
    private bool IsLevelUp = false;

    private QuickList<SkillBar> mSkillBarList;
    /// <summary>
    /// Set true once a bar slot is edited. ReplaceAllSkill commits only when it is set, and OnShow
    /// resets it for each opening.
    /// </summary>
    private bool mCanReplaceShortcut;

    /// <summary>
    /// 初始化
    /// </summary>
    void Awake()
    {
        // The containers must exist before the callbacks below can fire, because the money,
        // zhen-qi and learn handlers touch them.
        mSB = new StringBuilder();
		mSkillItemList = new QuickList<UISkillItem>();
		mCloneItemList = new QuickList<UISkillItem>();
        mSkillBarList = new QuickList<SkillBar>();
		
		GameUIManager.SetUILayer(this.gameObject, UILayerLevel.Level_1);
        //消息
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GELevelChanged, OnUserLevelChange);
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEZhenQiChanged, OnZhenQiChange);
        InventoriesManager.instance.RegisterMoneyDelegate(OnUpdateMoney);
        // Assignment rather than +=, so this panel replaces any other OnLearnedSkillReceive
        // handler. OnRemove sets it back to null.
        Singleton<PhraseManager>.GetInstance().OnLearnedSkillReceive = OnLearnedSkillReceive;
		// 容器
		mWindow = ObjectCommon.GetChild(this.gameObject, "Anchor/Window");

        // Entity 0 is cast to the user. If it is not a UserEntity, the cached stats stay 0 until
        // the first change callback arrives.
        UserEntity user = Singleton<EntityManager>.GetInstance().GetEntity(0) as UserEntity;

        if (user != null)
        {
            mUserLevel = user.GetLevelValue();
            mUserMoney = Singleton<MoneyManger>.GetInstance().GetMoneyValue(T3MoneyType.UNBOUND_MONEY);
            mUserZhenQi = user.GetZhenQiValue();
        }

		//关闭按钮
		mCacheGo = ObjectCommon.GetChild(mWindow, "lv0/bquit");
		if (mCacheGo != null)
        {
            UIEventListener lis = UIEventListener.Get(mCacheGo);
			lis.onClick = OnClickCloseButton;
		}

        ExUITab prefabExUITab = null;
		// 技能列表
        mUIGrid = ObjectCommon.GetChildComponent<ExUIGrid>(mWindow, "lv1/sv/ExUIGrid");
        mUIDragPanel = ObjectCommon.GetChildComponent<ExUIDraggablePanel>(mWindow, "lv1/sv");
		mSkillListObj = ObjectCommon.GetChild(mWindow, "lv1/sv/ExUIGrid");
        mPrefabItem = ObjectCommon.GetChild(mWindow, "lv1/sv/ExUIGrid/item");

        if (mPrefabItem != null)
        {
            prefabExUITab = mPrefabItem.GetComponent<ExUITab>();
        }

        mInitiativeMentionLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv1/l1");
        mPassiveMentionLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv1/l2");
        mXPMentionLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv1/l3");

        mInitiativeMentionSprite = ObjectCommon.GetChildComponent<UISprite>(mWindow, "lv1/t1/s1");
        if (mInitiativeMentionSprite != null)
        {
            mInitiativeMentionSprite.gameObject.SetActive(false);
        }

        mPassiveMentionSprite = ObjectCommon.GetChildComponent<UISprite>(mWindow, "lv1/t2/s1");
        if (mPassiveMentionSprite != null)
        {
            mPassiveMentionSprite.gameObject.SetActive(false);
        }

        mXPMentionSprite = ObjectCommon.GetChildComponent<UISprite>(mWindow, "lv1/t3/s1");
        if (mXPMentionSprite != null)
        {
            mXPMentionSprite.gameObject.SetActive(false);
        }

        if (mPrefabItem != null)
        {
            // The template itself is hidden. Only the clones created below appear in the grid.
            mPrefabItem.SetActive(false);
        }
		// Builds the pool once. Each clone is shown, gets OnItemClick as its tab handler, and gets
		// a UISkillItem added at runtime. A failed AddChild leaves the pool shorter than
		// cloneItemCount.
		for (int i = 0; i < cloneItemCount; i++)
		{
			mCacheGo = NGUITools.AddChild(mSkillListObj, mPrefabItem);
			if(null != mCacheGo)
			{
				mCacheGo.SetActive(true);

                prefabExUITab = mCacheGo.GetComponent<ExUITab>();
                prefabExUITab.OnTabClick = OnItemClick;

				UISkillItem item = mCacheGo.AddComponent<UISkillItem>();
				mCloneItemList.Add(item);
			}
		}

		// 主动页签
        mInitiativeTab = ObjectCommon.GetChildComponent<ExUITab>(mWindow, "lv1/t1");
        if (mInitiativeTab != null)
        {
            mInitiativeTab.OnClickHandler = OnInitiativeBtnClick;
        }

        // 被动页签
        mPassiveTab = ObjectCommon.GetChildComponent<ExUITab>(mWindow, "lv1/t2");
        if (mPassiveTab != null)
        {
            mPassiveTab.OnClickHandler = OnPassiveBtnClick;
        }

        // 修炼页签
        mXpTab = ObjectCommon.GetChildComponent<ExUITab>(mWindow, "lv1/t3");
        if (mXpTab != null)
        { 
            mXpTab.OnClickHandler = OnXPBtnClick;
        }

        // 学习或者升级
        mLevelUpButton = ObjectCommon.GetChild(mWindow, "lv2/lv2/b1");
        mLevelUpUIButton = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "lv2/lv2/b1");
        if (mLevelUpButton != null)
        {
            mCacheLis = UIEventListener.Get(mLevelUpButton);
            mCacheLis.onClick = OnLevelUpButtonClick;
        }

        /// <summary>
        /// 技能信息
        /// </summary>
        //升级信息
        mLevelupLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv2/lv1/l1");
        if (mLevelupLabel != null)
        {
            mLevelupLabel.text = string.Empty;
        }

        // 当前技能描述
        mCurrentSkillDescriptionLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv2/lv1/l8");
        // 技能描述
        mNextLvlSkillDescriptionLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv2/lv1/l2");

        if (mNextLvlSkillDescriptionLabel != null)
        {
            mNextLvlSkillDescriptionLabel.text = string.Empty;
        }

        // 消耗
        mNextLvlSkillMPLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv2/lv1/l4");
        if (mNextLvlSkillMPLabel != null)
        {
            mNextLvlSkillMPLabel.text = string.Empty;
        }

        // 冷却
        mNextLvlSkillCDLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv2/lv1/l6");
        if (mNextLvlSkillCDLabel != null)
        {
            mNextLvlSkillCDLabel.text = string.Empty;
        }

        // 等级
        mRequireUserLvlLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv2/lv2/l2");
        if (mRequireUserLvlLabel != null)
        {
            mRequireUserLvlLabel.text = string.Empty;
        }

        // 银两
        mRequireYinLiangLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow, "lv2/lv2/rl1");
        if (mRequireYinLiangLabel != null)
        {
            mRequireYinLiangLabel.text = string.Empty;
        }

        // 真气
        mRequirezhenQiLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow, "lv2/lv2/rl2");
        if (mRequirezhenQiLabel != null)
        {
            mRequirezhenQiLabel.text = string.Empty;
        }

        /// <summary>
        /// 底部技能
        /// </summary>
        for (int i = 5; i <= 8; i++)
        {
            // The StringBuilder is reset before each path so the two formatted paths do not run
            // together.
            mSB.Length = 0;
            mSB.AppendFormat("lv1/zd/it{0}/b1", i);
            SkillBar skillBar = new SkillBar();
            skillBar.Button = ObjectCommon.GetChild(mWindow, mSB.ToString());
            if (skillBar.Button != null)
            {
                mCacheLis = UIEventListener.Get(skillBar.Button);
                mCacheLis.onClick = OnSkillbarClick;
            }

            mSB.Length = 0;
            mSB.AppendFormat("lv1/zd/it{0}", i);
            mCacheGo = ObjectCommon.GetChild(mWindow, mSB.ToString());
            if (mCacheGo != null)
            {
                skillBar.skillIcon = mCacheGo.AddComponent<UIIconBase>();
                skillBar.skillIcon.spirteIcon = ObjectCommon.GetChildComponent<UISlicedSprite>(mCacheGo, "ss3");
            }

            skillBar.shortcut = Singleton<ShortcutManager>.GetInstance().GetShotcut(i - 3);
            
            mSkillBarList.Add(skillBar);
        }

        OpenSkillbar();
    }

    /// <summary>
    /// 调用打开界面
    /// </summary>
    public override void OnShow()
    {
        // Edits from a previous opening have already been committed or dropped in OnClose, so each
        // opening starts with nothing to write back.
        mCanReplaceShortcut = false;

        SkillBar bar = null;
        for (int i = 0, total = mSkillBarList.Count; i < total; ++i)
        {
            bar = mSkillBarList[i];
            // Refetches the shortcut for indices 2 to 5 and takes the learned phrase held in that
            // shortcut's slot. This makes the local bar state match the live shortcuts before any
            // edit.
            bar.shortcut = Singleton<ShortcutManager>.GetInstance().GetShotcut(i + 2);

            if (bar == null || bar.skillIcon == null || bar.shortcut == null) continue;

            bar.phrase = Singleton<PhraseManager>.GetInstance().GetLearnedPhraseBySlot(bar.shortcut.Slot);
        }

        // The rest of the opening runs over several frames in CoroutineShow.
        StartCoroutine(CoroutineShow());
    }

    IEnumerator CoroutineShow()
    {
        // Waits a frame before pressing a tab. The show args and tab objects are then read after
        // the window has been activated.
        yield return 1;

        // The first show arg selects the tab. "1" selects passive, "2" selects XP, and any other
        // value or no args selects initiative. Pressing the tab is how the list gets filled.
        List<string> args = GameUIManager.instance.GetShowArgs("PSi_Skill");

        if (args != null && args.Count > 0)
        {
            if (args[0].Equals("1"))
            {
                if (mPassiveTab != null)
                {
                    mPassiveTab.pressed = true;
                }
            }
            else if (args[0].Equals("2"))
            {
                if (mXpTab != null)
                {
                    mXpTab.pressed = true;
                }
            }
            else
            {
                if (mInitiativeTab != null)
                {
                    mInitiativeTab.pressed = true;
                }
            }
        }
        else
        {
            if (mInitiativeTab != null)
            {
                mInitiativeTab.pressed = true;
            }
        }

        // A second frame passes before the red-dot counts and bar icons are computed.
        yield return 1;

        ShowRedIcon();

        int i = 0;
        int maxCount = mSkillBarList.Count;
        // Flushes one bar icon per frame, yielding after each, so four slots take four frames.
        // Slots missing an icon or a shortcut are skipped without a yield.
        for (; i < maxCount; i++)
        {
            var skillBar = mSkillBarList[i];

            if (skillBar == null || skillBar.skillIcon == null || skillBar.shortcut == null) continue;

            skillBar.skillIcon.FlushItemIcon(skillBar.shortcut.Atlas, skillBar.shortcut.Icon);

            yield return 1;
        }
    }

    void Update()
    {
        // Any dirty flag triggers one refresh. ShowRedIcon clears all three flags, so the event
        // below is pushed at most once for each batch of changes.
        if (IsMoneyCosted || IsZhenqiCosted || IsLevelUp)
        {
            ShowRedIcon();

            //皮肤内置视图中的视图背包会刷新的
            ClientEvent gameEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (gameEvent != null)
            {
                gameEvent.SetID(GameEventID.GESKILLITEMCHANGE);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(gameEvent);
            }
        }
    }

    /// <summary>
    /// Recounts upgradeable skills for all three tabs from PhraseManager's current lists and
    /// updates each tab's badge. It also clears the dirty flags used by Update.
    /// </summary>
    private void ShowRedIcon()
    {
        SetRedIcon(Singleton<PhraseManager>.GetInstance().GetInitiativePhraseList(), ref mInitiativeMentionSprite, ref mInitiativeMentionLabel);
        SetRedIcon(Singleton<PhraseManager>.GetInstance().GetPassivePhraseList(), ref mPassiveMentionSprite, ref mPassiveMentionLabel);
        SetRedIcon(Singleton<PhraseManager>.GetInstance().GetXpPhraseList(), ref mXPMentionSprite, ref mXPMentionLabel);
        IsMoneyCosted = false;
        IsZhenqiCosted = false;
        IsLevelUp = false;
    }

    /// <summary>
    /// 关闭界面
    /// </summary>
    public override void OnClose()
    {
        // Bar edits are written back first, while mSkillBarList still holds the phrases chosen in
        // this session.
        ReplaceAllSkill();

        // Dropping the show args means the next opening defaults to the initiative tab unless new
        // args are supplied.
        GameUIManager.instance.RemoveShowArgs("PSi_Skill");
        
        if (mRequireYinLiangLabel != null)
        {
            mRequireYinLiangLabel.Clear();
        }

        if (mRequirezhenQiLabel != null)
        {
            mRequirezhenQiLabel.Clear();
        }

        // Only the displayed icons are cleared. The SkillBar objects stay and are reloaded in
        // OnShow.
        for (int index = 0, total = mSkillBarList.Count; index < total; ++index)
        {
            var skillBar = mSkillBarList[index];

            if (skillBar == null || skillBar.skillIcon == null) continue;

            skillBar.skillIcon.ClearItem();
        }

        for (int i = 0, iMax = cloneItemCount; i < iMax; ++i)
        {
            if (mCloneItemList[i] == null) continue;

            mCloneItemList[i].ClearItem();
        }
    }

    /// <summary>
    /// 销毁
    /// </summary>
    public override void OnRemove()
	{	
        // Releases references in roughly the order they were acquired in Awake. The subscriptions
        // made in Awake are removed at the end so that callbacks stop reaching this panel.
        mWindow = null;

        // 字符串工具
        mSB.Length = 0;
        mSB = null;

        // 工具
        mCacheGo = null;
        mCacheLis = null;

        // 界面节点
        mPrefabItem = null;
		mSkillListObj = null;
        mInitiativeTab = null;
        mSkillItemList.Clear();
        mSkillItemList = null;
        mCloneItemList.Clear();
        mCloneItemList = null;
        // LearnOrUpgrade
        mLevelUpButton = null;
        mLevelUpUIButton = null;
        mSelectItem = null;

        // NextLevelInfo;
        mLevelupLabel = null;
        mCurrentSkillDescriptionLabel = null;
        mNextLvlSkillDescriptionLabel = null;
        mNextLvlSkillMPLabel = null;
        mNextLvlSkillCDLabel = null;
        mRequireUserLvlLabel = null;
        mRequireYinLiangLabel = null;
        mRequirezhenQiLabel = null;

        // SkillBar
        mUIGrid = null;
        mUIDragPanel = null;
        mSkillBarList.Clear();
        mSkillBarList = null;
        
        // Tips
        mInitiativeMentionLabel = null;
        mInitiativeMentionSprite = null;
        mPassiveMentionLabel = null;
        mPassiveMentionSprite = null;
        mXPMentionLabel = null;
        mXPMentionSprite = null;

        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GELevelChanged, OnUserLevelChange);
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEZhenQiChanged, OnZhenQiChange);
        InventoriesManager.instance.UnRegisterMoneyDelegate(OnUpdateMoney);
        Singleton<PhraseManager>.GetInstance().OnLearnedSkillReceive = null;
    }

    /// <summary>
    /// 点击学习/升级 按钮
    /// </summary>
    /// <param name="go"></param>
    void OnLevelUpButtonClick(GameObject go)
    {
        // A disabled button ignores clicks. RefreshLevelUpState enables it only when the selected
        // skill is learned and every next-level requirement is met.
        if (mLevelUpUIButton != null && mLevelUpUIButton.disable)
        {
            return;
        }

        if (null != mSelectItem && mSelectItem.mPhrase != null && mSelectItem.mPhrase.GetSkillInfo() != null)
        {
            // Sends the selected phrase's skill ID, narrowed to UInt16, for both learning and
            // upgrading. The server reply reaches OnLearnedSkillReceive through PhraseManager.
            MsgPhrase.SendLearnSkillToServer((UInt16)mSelectItem.mPhrase.GetSkillInfo().ID);
        }
    }

    /// <summary>
    /// 点击某一个技能
    /// </summary>
    /// <param name="go"></param>
    void OnItemClick(GameObject go)
    {
        if (go == null)
        {
            return;
        }

        UISkillItem item = go.GetComponent<UISkillItem>();

        if (item == null)
        {
            return;
        }

        // The selection changes before the panel refresh, because RefreshNextLevelInfo ends in
        // RefreshLevelUpState, which reads mSelectItem.
        mSelectItem = item;
        // 刷新学习/升级相关信息
        RefreshNextLevelInfo(item);

        // Moving the mention icon only happens while one is already shown. The clicked item then
        // carries it, and the flag is cleared so SelectYellowIconItem will not pull the selection
        // back.
        if (mMentionItem == null)
        {
            return;
        }

        mMentionItem.SetSkillIcon(false);
        mIsSetSkilMentionIcon = false;
        mSelectItem.SetSkillIcon(true);
        mMentionItem = mSelectItem;
    }

    /// <summary>
    /// Places the selected skill into the clicked bar slot. It must be a draggable, non-passive
    /// skill that is learned at level 1 or higher and is not the phrase in slot 1.
    /// </summary>
    void OnSkillbarClick(GameObject go)
    {
        if (mSelectItem == null)
        {
            return;
        }

        Phrase ph = mSelectItem.mPhrase;
        if (ph == null || ph.GetSkillInfo() == null)
        {
            return;
        }

        if (!ph.GetSkillInfo().IsDrag)
        {
            return;
        }

        if (ph.GetSkillInfo().IsPassive)
        {
            return;
        }

        // Swaps in the learned instance of the skill, so the slot stores the player's actual
        // phrase and its Slot, which ReplaceAllSkill later sends.
        ph = Singleton<PhraseManager>.GetInstance().GetLearnedPhraseBySkillID(ph.GetSkillInfo().ID);
        if (ph == null)
        {
            return;
        }

        if (ph.GetSkillLevel() <= 0)
        {
            return;
        }

        if (ph==Singleton<PhraseManager>.GetInstance().GetPhraseBySlot(1))
        {
            return;
        }

        SkillBar skillBar = null;
        // Finds the bar whose button was clicked, fills it, then empties any other bar holding the
        // same phrase instance. Example: the skill sits in slot 0 and is clicked into slot 2, so
        // slot 2 gets it and slot 0 is cleared.
        for (int i = 0, total = mSkillBarList.Count; i<total; ++i)
        {
            skillBar = mSkillBarList[i];

            if (skillBar == null || skillBar.Button != go || skillBar.shortcut == null || skillBar.skillIcon == null) continue;

            mCanReplaceShortcut = true;
            skillBar.skillIcon.FlushItemIcon(ph.GetSkillInfo().Atlas, ph.GetSkillInfo().Icon);
            skillBar.phrase = ph;

            for (int index = 0; index < total; ++index)
            {
                var sb = mSkillBarList[index];

                if (index == i || sb == null || sb.skillIcon == null) continue;

                if (ph == sb.phrase)
                {
                    sb.skillIcon.ClearItem();
                    sb.phrase = null;
                }
            }

            // Only one bar can match the clicked button, so the search stops there.
            break;
        }
    }

    /// <summary>
    /// Commits the session's bar edits to ShortcutManager. Each bar with a phrase moves that phrase
    /// from its skill-list slot into the bar's shortcut index, and each empty bar has its shortcut
    /// discarded.
    /// </summary>
    private void ReplaceAllSkill()
    {
        if (!mCanReplaceShortcut)
        {
            return;
        }

        SkillBar skillBar = null;
        for (int index = 0, total = mSkillBarList.Count; index < total; ++index)
        {
            skillBar = mSkillBarList[index];
            
            if (skillBar == null || skillBar.shortcut == null) continue;

            if (skillBar.phrase != null)
            {
                Singleton<ShortcutManager>.GetInstance().OnReplace(TInventory.SkillList, (ushort)(skillBar.phrase.Slot), TInventory.ShortcutList, skillBar.shortcut.ShortcutIndex);
            }
            else
            {
                Singleton<ShortcutManager>.GetInstance().OnDiscard(TInventory.ShortcutList, skillBar.shortcut.ShortcutIndex);
            }
        }
    }

    /// <summary>
    /// 点击角色按钮
    /// </summary>
    void OnCharacterTabClick()
    {
        GameUIManager.instance.ShowWindow("PAT_attribute", true, null);
    }

    /// <summary>
    /// 设置学习/升级 信息
    /// </summary>
    /// <param name="skillitem"></param>
    private void RefreshNextLevelInfo(UISkillItem item)
    {
        if (item == null || item.mPhrase == null || item.mPhrase.GetSkillInfo() == null)
        {
            return;
        }

        if (mCurrentSkillDescriptionLabel != null)
        {
            mCurrentSkillDescriptionLabel.text = item.mPhrase.GetSkillInfo().SkillExplain;
        }

        Phrase nextPhrase = Singleton<PhraseManager>.GetInstance().GetNextLevelSkill(item.mPhrase);

        StringManagerParser strPar = StringManagerParser.instance();

        // The learned check comes first. An unlearned skill takes the learn branch even when
        // GetNextLevelSkill returned a phrase.
        if (Singleton<PhraseManager>.GetInstance().GetLearnedPhraseBySkillID(item.mPhrase.GetSkillInfo().ID) == null)
        {
            //学习技能             
            BrickSheet brickSheet = item.mPhrase.GetSkillInfo();

            if (brickSheet == null)
            {
                return;
            }

            // 设置升级数字
            if (mLevelupLabel != null)
            {
                mLevelupLabel.text = strPar.GetStaticStringVal("LearnInfo") + " : ";
            }

            // 描述
            if (mNextLvlSkillDescriptionLabel != null)
            {
                mNextLvlSkillDescriptionLabel.text = brickSheet.SkillExplain;
            }

            // 消耗
            if (mNextLvlSkillMPLabel != null)
            {
                // The MP cost is read from CostType[1] only when the array has at least two
                // entries. Otherwise the label keeps its previous text.
                if (brickSheet.CostType.Length >= 2)
                {
                    mNextLvlSkillMPLabel.text = brickSheet.CostType[1].ToString();
                }
            }

            // 冷却
            if (mNextLvlSkillCDLabel != null)
            {
                mNextLvlSkillCDLabel.text = brickSheet.CDTime.ToString() + strPar.GetStaticStringVal("Second");
            }

            // 等级
            if (mRequireUserLvlLabel != null)
            {
                mRequireUserLvlLabel.text = brickSheet.LevelLimit.ToString() + strPar.GetStaticStringVal("Lvl");
            }

            // 银两
            if (mRequireYinLiangLabel != null)
            {
                // Learning shows zero silver and zero zhen-qi, using the same inline icon markup
                // as the upgrade branch.
                mRequireYinLiangLabel.text = "0<I=1,30,30>#item_1:tongqian</I>";
            }

            // 真气
            if (mRequirezhenQiLabel != null)
            {
                mRequirezhenQiLabel.text = "0<I=1,30,30>#item_1:zhenqi_s</I>";
            }
        }
        else if (nextPhrase == null)
        {
            //满级
            BrickSheet brickSheet = item.mPhrase.GetSkillInfo();
            if (brickSheet == null)
            {
                return;
            }

            // 设置升级数字
            if (mLevelupLabel != null)
            {
                mLevelupLabel.text = strPar.GetStaticStringVal("LevelMax") + " : ";
            }

            // 描述
            if (mNextLvlSkillDescriptionLabel != null)
            {
                mNextLvlSkillDescriptionLabel.text = brickSheet.SkillExplain;
            }

            // 消耗
            if (mNextLvlSkillMPLabel != null)
            {
                if (brickSheet.CostType.Length >= 2)
                {
                    mNextLvlSkillMPLabel.text = brickSheet.CostType[1].ToString();
                }
            }

            // 冷却
            if (mNextLvlSkillCDLabel != null)
            {
                mNextLvlSkillCDLabel.text = brickSheet.CDTime.ToString() + strPar.GetStaticStringVal("Second");
            }

            // 等级
            if (mRequireUserLvlLabel != null)
            {
                // At max level, every requirement is shown as 0.
                mRequireUserLvlLabel.text = "0";
            }

            // 银两
            if (mRequireYinLiangLabel != null)
            {
                mRequireYinLiangLabel.text = "0<I=1,30,30>#item_1:tongqian</I>";
            }

            // 真气
            if (mRequirezhenQiLabel != null)
            {
                mRequirezhenQiLabel.text = "0<I=1,30,30>#item_1:zhenqi_s</I>";
            }
        }
        else
        {
            //升级           
            BrickSheet brickSheet = nextPhrase.GetSkillInfo();
            if (brickSheet == null)
            {
                return;
            }

            // 设置升级数字
            if (mLevelupLabel != null)
            {
                mLevelupLabel.text = strPar.GetStaticStringVal("LevelupInfo") + " : ";
            }

            // 描述
            if (mNextLvlSkillDescriptionLabel != null)
            {
                mNextLvlSkillDescriptionLabel.text = brickSheet.SkillExplain;
            }

            // 消耗
            if (mNextLvlSkillMPLabel != null)
            {
                if (brickSheet.CostType.Length >= 2)
                {
                    mNextLvlSkillMPLabel.text = brickSheet.CostType[1].ToString();
                }
            }

            // 冷却
            if (mNextLvlSkillCDLabel != null)
            {
                mNextLvlSkillCDLabel.text = brickSheet.CDTime.ToString() + strPar.GetStaticStringVal("Second");
            }

            // 等级
            if (mRequireUserLvlLabel != null)
            {
                mRequireUserLvlLabel.text = brickSheet.LevelLimit.ToString() + strPar.GetStaticStringVal("Lvl");
            }

            // 银两
            if (mRequireYinLiangLabel != null)
            {
                // The cost amount is prefixed to the icon markup. RefreshLevelUpState then colours
                // this label against mUserMoney.
                mRequireYinLiangLabel.text = brickSheet.ReqMoney.ToString() + "<I=1,30,30>#item_1:tongqian</I>";
            }

            // 真气
            if (mRequirezhenQiLabel != null)
            {
                mRequirezhenQiLabel.text = brickSheet.ReqZhenQi.ToString() + "<I=1,30,30>#item_1:zhenqi_s</I>";
            }
        }

        // 刷新是否可升级
        RefreshLevelUpState();
    }

    /// <summary>
    /// 更新升级按钮状态
    /// </summary>
    void RefreshLevelUpState()
    {
        if (mSelectItem == null)
        {
            return;
        }

        Phrase ph = mSelectItem.mPhrase;
        if (ph == null || ph.GetSkillInfo() == null)
        {
            return;
        }

        Phrase upgradePhrase = Singleton<PhraseManager>.GetInstance().GetNextLevelSkill(ph);

        // With no next level the button is disabled and the colours are left unchanged.
        if (upgradePhrase == null || upgradePhrase.GetSkillInfo() == null)
        {
            if (mLevelUpUIButton != null)
            {
                mLevelUpUIButton.disable = true;
            }

            return;
        }

        bool IsQualifyZhenQi = mUserZhenQi >= upgradePhrase.GetSkillInfo().ReqZhenQi;

        if (IsQualifyZhenQi)
        {
            if (mRequirezhenQiLabel != null)
            {
                mRequirezhenQiLabel.color = Color.white;
            }
        }
        else
        {
            if (mRequirezhenQiLabel != null)
            {
                mRequirezhenQiLabel.color = Color.red;
            }
        }

        bool IsQualifyMoney = mUserMoney >= upgradePhrase.GetSkillInfo().ReqMoney;

        if (IsQualifyMoney)
        {
            if (mRequireYinLiangLabel != null)
            {
                mRequireYinLiangLabel.color = Color.white;
            }
        }
        else
        {
            if (mRequireYinLiangLabel != null)
            {
                mRequireYinLiangLabel.color = Color.red;
            }
        }

        bool IsQualifyLvl = mUserLevel >= upgradePhrase.GetSkillInfo().LevelLimit;

        if (IsQualifyLvl)
        {
            if (mRequireUserLvlLabel != null)
            {
                mRequireUserLvlLabel.color = Color.white;
            }
        }
        else
        {
            if (mRequireUserLvlLabel != null)
            {
                mRequireUserLvlLabel.color = Color.red;
            }
        }

        // This check keeps the button disabled for unlearned skills, even when their requirements
        // are met.
        bool IsLearned = Singleton<PhraseManager>.GetInstance().GetLearnedPhraseBySkillID(ph.GetSkillInfo().ID) != null;

        if (IsQualifyLvl && IsQualifyZhenQi && IsQualifyMoney && IsLearned)
        {
            if (mLevelUpUIButton != null)
            {
                mLevelUpUIButton.disable = false;
            }
        }
        else
        {
            if (mLevelUpUIButton != null)
            {
                mLevelUpUIButton.disable = true;
            }
        }
    }

    /// <summary>
    /// 是否满足升级条件
    /// </summary>
    /// <param name="ph"></param>
    /// <returns></returns>
    bool IsQualifyLevelUp(Phrase ph)
    {
        Phrase upgradePhrase = Singleton<PhraseManager>.GetInstance().GetNextLevelSkill(ph);
        if (upgradePhrase == null)
        {
            return false;
        }

        bool IsQualifyMoney = mUserMoney >= upgradePhrase.GetSkillInfo().ReqMoney;
        bool IsQualifyZhenQi = mUserZhenQi >= upgradePhrase.GetSkillInfo().ReqZhenQi;
        bool IsQualifyLvl = mUserLevel >= upgradePhrase.GetSkillInfo().LevelLimit;

        return (IsQualifyMoney && IsQualifyZhenQi && IsQualifyLvl);
    }

    void OnInitiativeBtnClick()
    {
        RefreshPhraseList(Singleton<PhraseManager>.GetInstance().GetInitiativePhraseList());
    }

    void OnPassiveBtnClick()
    {
        RefreshPhraseList(Singleton<PhraseManager>.GetInstance().GetPassivePhraseList());
    }

    void OnXPBtnClick()
    {
        RefreshPhraseList(Singleton<PhraseManager>.GetInstance().GetXpPhraseList());
    }

    /// <summary>
    /// 关闭界面
    /// </summary>
    /// <param name="go"></param>
    void OnClickCloseButton(GameObject go)
    {
        GameUIManager.instance.ShowWindow("PSi_Skill", false, null);
    }

    /// <summary>
    /// 刷新技能列表
    /// </summary>
    /// <param name="phraseList"></param>
    void RefreshPhraseList(List<Phrase> phraseList)
    {
        // The active subset is rebuilt from scratch, so items from the previous tab are not kept.
        mSkillItemList.Clear();
        int MaxCount = phraseList.Count;

        for (int i = 0, iMax = cloneItemCount; i < iMax; ++i)
        {
            if (mCloneItemList[i] == null)
            {
                continue;
            }

            if (i < MaxCount)
            {
                ObjectCommon.SetObjActive(mCloneItemList[i].gameObject, true);
                mCloneItemList[i].SetSkillInfo(phraseList[i]);
                mSkillItemList.Add(mCloneItemList[i]);
            }
            else
            {
                ObjectCommon.SetObjActive(mCloneItemList[i].gameObject, false);
            }
        }

        // 重新设置
        ResetListPosition();
        // 设置小图标
        SetSkillIcon(mSkillItemList);
        // 选中第一个技能
        SelectFirstItem();
        // 选中有黄色提升图标的项
        SelectYellowIconItem();
    }

    /// <summary>
    /// 设置红点提示
    /// </summary>
    void SetRedIcon(List<Phrase> phraseList, ref UISprite sprite, ref UILabel label)
    {
        if (sprite == null || label == null)
        {
            return;
        }

        // Unlearned phrases are skipped because only the learned instance is tested.
        uint count = 0;
        for (int i = 0; i < phraseList.Count; i++)
        {
            Phrase ph = Singleton<PhraseManager>.GetInstance().GetLearnedPhraseBySkillID(phraseList[i].GetSkillID());
            if (ph != null && IsQualifyLevelUp(ph))
            {
                count++;
            }
        }
        
        if (count == 0)
        {
            sprite.gameObject.SetActive(false);
            label.text = string.Empty;
        }
        else
        {
            sprite.gameObject.SetActive(true);
            label.text = count.ToString();
        }
    }

    /// <summary>
    /// 设置技能项小图标
    /// </summary>
    /// <param name="mSkillItemList"></param>
    void SetSkillIcon(QuickList<UISkillItem> mSkillItemList)
    {
        mIsSetSkilMentionIcon = false;
        List<UISkillItem> needUpgradeItemList = new List<UISkillItem>();
        List<UISkillItem> enableLearnItemList = new List<UISkillItem>();
        // The item's own classification decides the category. Types other than Upgrade and
        // EnabelStudy get no mention icon.
        SkillsType skillType = SkillsType.Unknow;
        for (int i = 0; i < mSkillItemList.Count; i++)
        {
            if (mSkillItemList[i] == null)
            {
                continue;
            }

            mSkillItemList[i].SetSkillMentionIcon(false);
            skillType = mSkillItemList[i].GetSkillsType(mSkillItemList[i].mPhrase, mSkillItemList[i]);
            bool IsNeedUpgrade = skillType == SkillsType.Upgrade;
            bool IsEnableLearn = skillType == SkillsType.EnabelStudy;

            if (IsNeedUpgrade)
            {
                needUpgradeItemList.Add(mSkillItemList[i]);
            }
            else if (IsEnableLearn)
            {
                enableLearnItemList.Add(mSkillItemList[i]);
            }
        }

        // 优先显示可学习相关的
        bool isSetOneIcon = false;
        // Learnable skills take priority. Only the first item in list order gets the icon, and the
        // loop breaks immediately.
        foreach (UISkillItem item in enableLearnItemList)
        {
            if (!isSetOneIcon && item != null)
            {
                item.SetSkillMentionIcon(true);
                isSetOneIcon = true;
                mIsSetSkilMentionIcon = true;
                ExUITab iTab = item.GetComponent<ExUITab>();
                if (iTab != null)
                {
                    iTab.pressed = true;
                }

                mMentionItem = item;
                break;
            }
        }

        // 其次显示可升级的
        if (!isSetOneIcon)
        {
            foreach (UISkillItem item in needUpgradeItemList)
            {
                if (!isSetOneIcon && item != null)
                {
                    item.SetSkillMentionIcon(true);
                    isSetOneIcon = true;
                    mIsSetSkilMentionIcon = true;
                    ExUITab iTab = item.GetComponent<ExUITab>();
                    if (iTab != null)
                    {
                        iTab.pressed = true;
                    }

                    mMentionItem = item;
                    break;
                }
            }
        }

    }

    /// <summary>
    /// 选中第一个技能
    /// </summary>
    void SelectFirstItem()
    {
        // This fallback selection is used only when SetSkillIcon found no learnable or upgradeable
        // item.
        if (!mIsSetSkilMentionIcon && mSkillItemList.Count > 0)
        {
            if (mSkillItemList[0] != null)
            {
                ExUITab iTab = mSkillItemList[0].GetComponent<ExUITab>();
                if (iTab != null)
                {
                    iTab.pressed = true;
                }
            }
        }
    }

    /// <summary>
    /// 选择有提升图标的技能项
    /// </summary>
    void SelectYellowIconItem()
    {
        // Requires both a mention item and the static flag. OnItemClick clears the flag, so a
        // manual click is not overridden here.
        if (mMentionItem != null && mIsSetSkilMentionIcon)
        {
            ExUITab iTab = mMentionItem.GetComponent<ExUITab>();
            if (iTab != null)
            {
                iTab.pressed = true;
            }
        }
    }

    /// <summary>
    /// 重新设置技能列表位置
    /// </summary>
    private void ResetListPosition()
    {
        if (mUIGrid != null)
        {
            mUIGrid.Reposition();
        }

        if (mUIDragPanel != null)
        {
            mUIDragPanel.ResetPosition();
        }
    }

    /// <summary>
    /// 清空技能列表
    /// </summary>
    void ClearItemList()
    {
        // Deactivates and destroys each active item's GameObject, then empties the list.
        for (int i = 0; i < mSkillItemList.Count; i++)
        {
            if (mSkillItemList[i] != null)
            {
                mSkillItemList[i].gameObject.SetActive(false);
                Destroy(mSkillItemList[i].gameObject);
            }
        }

        mSkillItemList.Clear();
    }

    /// <summary>
    /// 金钱变动
    /// </summary>
    /// <returns></returns>
    void OnUpdateMoney()
    {
        // The handler reads the unbound money balance again rather than relying on any value
        // passed with the change.
        mUserMoney = Singleton<MoneyManger>.GetInstance().GetMoneyValue(T3MoneyType.UNBOUND_MONEY);
        RefreshLevelUpState();
        // Red dots are recomputed on the next Update, not here.
        IsMoneyCosted = true;
    }

    /// <summary>
    /// 真气变动
    /// </summary>
    /// <returns></returns>
    void OnZhenQiChange(ClientEvent eve)
    {
        // Zhen-qi arrives as a long in event parameter 0.
        long uiZhenqi = 0;
        eve.GetParameter<long>(ref uiZhenqi, 0);
        mUserZhenQi = uiZhenqi;
        RefreshLevelUpState();
        IsZhenqiCosted = true;
    }

    /// <summary>
    /// 等级变动
    /// </summary>
    /// <returns></returns>
    void OnUserLevelChange(ClientEvent eve)
    {
        // The level arrives as a string in parameter 0. Convert.ToInt32 throws on text that is not
        // numeric.
        string level = string.Empty;
        eve.GetParameter<String>(ref level, 0);
        mUserLevel = Convert.ToInt32(level);
        RefreshLevelUpState();
        OpenSkillbar();
    }

    /// <summary>
    /// 学会某个技能后
    /// </summary>
    void OnLearnedSkillReceive(Phrase phrase)
    {
        // Auto-places a newly learned skill onto the bar under the same rules as OnSkillbarClick.
        // The skill must be level 1 or higher, active, draggable, and not the slot-1 phrase. The
        // gameObject check stops this from running once the panel's object is gone.
        if (gameObject && phrase != null && phrase.GetSkillInfo() != null && phrase.GetSkillInfo().Level > 0
            && !phrase.GetSkillInfo().IsPassive && phrase.GetSkillInfo().IsDrag
            && phrase!=Singleton<PhraseManager>.GetInstance().GetPhraseBySlot(1))
        {
            bool found = false;
            int freeIndex = -1;
            // Scans every slot. The search stops if the skill is already present, otherwise it
            // remembers the first empty slot. Example: slots holding A, empty, B, empty with a new
            // skill C put C into slot 1.
            for (int index = 0, total = mSkillBarList.Count; index<total; ++index)
            {
                if (mSkillBarList[index] != null)
                {
                    found = mSkillBarList[index].FindSamePhrase(phrase);

                    if (found) break;

                    if (freeIndex == -1 && mSkillBarList[index].phrase==null)
                    {
                        freeIndex = index;
                    }
                }
            }

            if (!found && freeIndex!=-1)
            {
                // Marks the bar as edited so the new placement is committed on close.
                mCanReplaceShortcut = true;
                mSkillBarList[freeIndex].skillIcon.FlushItemIcon(phrase.GetSkillInfo().Atlas, phrase.GetSkillInfo().Icon);
                mSkillBarList[freeIndex].phrase = phrase;
            }
        }

        if (mSelectItem == null || phrase == null)
        {
            return;
        }

        //刷新下面的学习信息
        mSelectItem.SetSkillInfo(phrase);
        RefreshNextLevelInfo(mSelectItem);

        // When the skill cannot level up again straight away, the mention icon and selection are
        // recomputed over the current tab's items.
        if (!IsQualifyLevelUp(mSelectItem.mPhrase))
        {
            SetSkillIcon(mSkillItemList);
            SelectFirstItem();
            SelectYellowIconItem();
        }


        // Red-dot counts and the GESKILLITEMCHANGE event follow on the next Update.
        IsLevelUp = true;
    }

    void OpenSkillbar()
    {
    }

    /// <summary>
    /// 得到界面上的某个技能的游戏物体 用于技能指引界面使用
    /// </summary>
    /// <param name="param"></param>
    /// <returns></returns>
    public GameObject GetSkillGuideObject(string param)
    {
        int skillId = -1;

        // A string that parses as an integer is used as the skill ID directly and never looked up
        // in the sheets.
        if (!int.TryParse(param, out skillId))
        {

            PhraseSheet skillSheet = SheetManager.GetInstance().GetPhraseSheet(param);

            if (skillSheet == null)
            {
                return null;
            }

            Phrase skillPhrase = new Phrase();
            skillPhrase.BuildPhrase(skillSheet);

            if (skillPhrase.GetSkillInfo() == null)
            {
                return null;
            }

            skillId = skillPhrase.GetSkillInfo().ID;

        }

        // Returns the first active item whose skill ID matches, in list order.
        for (int i = 0, iMax = mSkillItemList.Count; i < iMax; ++i)
        {
            if (mSkillItemList[i] != null)
            {
                Phrase phrase = mSkillItemList[i].mPhrase;
                if (phrase != null && phrase.GetSkillInfo() != null && phrase.GetSkillInfo().ID == skillId)
                {
                    return mSkillItemList[i].gameObject;
                }
            }
        }


        return null;
    }
	
}
