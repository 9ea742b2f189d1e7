/*
 * Drives the HUD strip that shows the last few chat lines and a row of shortcut buttons for game
 * windows, each with an optional red badge. Awake finds the child widgets, subscribes handlers on
 * ClientEventManager and ChatManager, and records each button's starting position; OnRemove
 * unsubscribes the same set. A button is visible only while its mapped Window is opened in
 * UIController, and the visible buttons are packed into the recorded positions, at once in OnShow
 * or animated on GEWindowStateChange. The button group slides in and out on a TweenPosition, and
 * inside a dungeon it slides back out about five seconds after being shown unless guiding is
 * active. Badge counts come from RedIconManger and are refreshed per type by item, skill, quest,
 * friend and group events.
 */
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using Common;
using FenteDex;

internal class UIHudChatPanel : GameUIPanelBase
{
    /// <summary>
    /// Slot numbers shared by mObjArray, mDefaultPos and mMap, with Count sizing those arrays.
    /// UpdatePos hands out positions in this enum order, so reordering members changes which
    /// visible button takes the lowest-x slot.
    /// </summary>
    private enum Buttons : int
    {
        Character = 0,
        bag = 1,
        Polish,
        Skill,
        Quest,
        Friend,
        Consignment,
        Group,
        Count
    }
    /// <summary>
    /// Static, so it holds the window object of whichever instance ran Awake last; it is shown or
    /// hidden as a whole depending on the dungeon map.
    /// </summary>
    public static GameObject windowObj = null;
    /// <summary>
    /// Number of badge slots; slot n is paired with (RedIconType)n, and ShowRedIconByType casts a
    /// type straight back to its slot index.
    /// </summary>
    private const byte mRedIconCount = 5;
    /// <summary>
    /// Upper bound on chat lines kept in mShowInfos; the oldest line is dropped first.
    /// </summary>
    private const byte mMaxShowInfoCount = 4;
    private GameObject[] mObjArray = new GameObject[(byte)Buttons.Count];
    /// <summary>
    /// Layout slots: the buttons' starting local positions captured in Awake and re-sorted by
    /// ascending x in OnShow. Slot k goes to the k-th visible button, not to button k.
    /// </summary>
    private Vector3[] mDefaultPos = new Vector3[(byte)Buttons.Count];
    /// <summary>
    /// The Window whose open state controls each button's visibility; OnWindowStateChanged searches
    /// this array to find the button for a changed window.
    /// </summary>
    private Window[] mMap = new Window[(byte)Buttons.Count];
    private ExUIRichLabel mShowWindow = null;
    /// <summary>
    /// Mall shortcut under Anchor1, outside the button group, so it is never sorted or
    /// repositioned; OnShow only toggles it.
    /// </summary>
    private GameObject mMallObject = null;
    /// <summary>
    /// Slides windowObj. Awake copies its from and to into mHidePosition and mShowPosition, and
    /// ShowButtonGroup writes them back in either direction, overwriting the tween's own endpoints
    /// on each use.
    /// </summary>
    private TweenPosition mWinTweenPosition;
    private Vector3 mHidePosition;
    private Vector3 mShowPosition;
    /// <summary>
    /// While true, Update counts mAutoHideButtonsTime down; it is set when a dungeon run starts and
    /// by OnShowAnimaFinish during a dungeon.
    /// </summary>
    private bool mCanAutoHideButtons = false;
    /// <summary>
    /// Public static flag that this class only reads in Update: while it is set, an expired
    /// auto-hide timer waits instead of hiding the buttons.
    /// </summary>
    public static bool mGuiding = false;
    private float mAutoHideButtonsTime = 0;
    /// <summary>
    /// Badge label and sprite per slot, as assigned in Awake: 0 bag, 1 skill, 2 quest, 3 friend, 4
    /// group. Labels 3 and 4 never receive a number, only the sprite is shown.
    /// </summary>
    private UILabel[] mRedIconLabel = new UILabel[mRedIconCount];
    private UISprite[] mRedIconSprite = new UISprite[mRedIconCount];
    private GameObject mButtonGroup;
    /// <summary>
    /// Friend-tab effect, turned on by FriendMessagePrompt and off by GEStopFriendPrompt.
    /// </summary>
    private GameObject mFriendEffect = null;
    private List<string> mShowInfos = new List<string>();
    /// <summary>
    /// Reused for every chat rebuild; its Length is reset to 0 before each one instead of
    /// allocating a new builder.
    /// </summary>
    private StringBuilder mStrBuilder = new StringBuilder(32);
    void Awake()
    {
        // Every handler registered here has a matching RemoveProcessFunction in OnRemove; add or
        // drop them in pairs so a removed panel stops receiving events.
        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(GameEventID.GEShowChannelChanged, OnChatContentChanged);
        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(GameEventID.GEMainMenuAnimaStart, OnPositionAnimaStart);
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEUIDungeonRunChanged, OnDungeonRunChanged);
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEWindowStateChange, OnWindowStateChanged);
		
		RealSingleton<ClientEventManager>.Instance.AddProcessFunction(GameEventID.GEFriendChatChange, OnFriendChatChanged);
        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(GameEventID.GEFriendAdd, OnFriendAdd);
        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(GameEventID.GEStopFriendPrompt, OnStopFriendPrompt);

        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(GameEventID.GEDRAGBAGITEMCHANGE, DragBagItemsChanged);
        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(GameEventID.GEOnItemChanged, DragBagItemsAdded);
        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(GameEventID.GESKILLITEMCHANGE, SkillItemsChanged);
        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(GameEventID.GEAcceptedQuestUpdate, QuestItemsChanged);
        // GEFriendAdd has two handlers: OnFriendAdd lights the friend effect for approvals, and
        // this one refreshes the friend badge.
        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(GameEventID.GEFriendAdd, FriendItemAdd);
        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(GameEventID.GEFriendDelete, FriendItemDelete);
        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(GameEventID.GEZhenQiChanged, ZhenQiChangedCheckSkill);
        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(GameEventID.GEMoneyChanged, MoneyChangeCheckSkill);
        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(GameEventID.GELevelChanged, LevelChangeCheckSkill);
        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(GameEventID.GEAddTalkMsgMention, FriendTalkAdd);
        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(GameEventID.GEDelTalkMsgMention, FriendTalkDel);

        // The approve-count and group-chat-count events both refresh the group badge.
        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(GameEventID.GEAPPROVECOUNTCHANGED, ApproveCountChanged);
        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(GameEventID.GEGROUPCHATCOUNTCHANGE, ApproveCountChanged);

        // ChatManager can wipe the chat strip through this delegate; OnRemove detaches it.
        Singleton<ChatManager>.GetInstance().mUIClear += Clear;

        UIEventListener evtListener = null;
        // Most lookups below are null-checked, so a missing child only leaves that slot unwired.
        windowObj = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);
        mShowWindow = ObjectCommon.GetChildComponent<ExUIRichLabel>(windowObj, "r1");
        if (null != mShowWindow)
        {
            mShowWindow.text = string.Empty;
        }
        // The b2 button toggles the full chat window.
        ExUIButton exButton =  ObjectCommon.GetChildComponent<ExUIButton>(windowObj, "b2");
        if (exButton != null)
        {
            exButton.OnButtonClick += OnShowClicked;
        }

        mButtonGroup = ObjectCommon.GetChild(windowObj, "group", true);
        
        // Each tab follows one pattern: store its GameObject in its slot, hook clicks through
        // UIEventListener, set its Window in mMap and, for tabs with a badge, fetch the l2 label
        // and s1 sprite, starting blank and hidden.
        mObjArray[(byte)Buttons.Character] = ObjectCommon.GetChild(mButtonGroup, "t_player", true);
        if (null != mObjArray[(byte)Buttons.Character])
        {
            evtListener = UIEventListener.Get(mObjArray[(byte)Buttons.Character]);
            evtListener.onClick = OnCharacterTabButtonClick;
        }
        mMap[(byte)Buttons.Character] = Window.Character;

        mObjArray[(byte)Buttons.bag] = ObjectCommon.GetChild(mButtonGroup, "t_things", true);
        if (null != mObjArray[(byte)Buttons.bag])
        {
            evtListener = UIEventListener.Get(mObjArray[(byte)Buttons.bag]);
            evtListener.onClick = OnBagButtonClick;
        }
        mMap[(byte)Buttons.bag] = Window.Bag;
        // Badge slot 0 belongs to the bag tab.
        mRedIconLabel[0] = ObjectCommon.GetChildComponent<UILabel>(mObjArray[(byte)Buttons.bag], "l2");
        if (mRedIconLabel[0] != null)
            mRedIconLabel[0].text = string.Empty;
        mRedIconSprite[0] = ObjectCommon.GetChildComponent<UISprite>(mObjArray[(byte)Buttons.bag], "s1");
        if (mRedIconSprite[0] != null)
            mRedIconSprite[0].gameObject.SetActive(false);

        mObjArray[(byte)Buttons.Polish] = ObjectCommon.GetChild(mButtonGroup, "t_process", true);

        if (mObjArray[(byte)Buttons.Polish] != null)
        {
            evtListener = UIEventListener.Get(mObjArray[(byte)Buttons.Polish]);
            evtListener.onClick = OnPolishTabClicked;
        }
        mMap[(byte)Buttons.Polish] =  Window.DaZhao;

        // The mall button sits under Anchor1 rather than in the button group, so it is wired with
        // ExUIButton and takes no layout slot.
        ExUIButton button = ObjectCommon.GetChildComponent<ExUIButton>(gameObject, "Anchor1/" + "Window/" + "it8/" + "t_mall");
        if (button != null)
        {
            button.OnButtonClick = OnShopClicked;
        }
        mMallObject = ObjectCommon.GetChild(gameObject, "Anchor1/Window/it8", true);
        
        mObjArray[(byte)Buttons.Skill] = ObjectCommon.GetChild(mButtonGroup, "t_skill", true);
        if (null != mObjArray[(byte)Buttons.Skill])
        {
            evtListener = UIEventListener.Get(mObjArray[(byte)Buttons.Skill]);
            evtListener.onClick = OnSkillButtonClick;
        }
        mMap[(byte)Buttons.Skill] = Window.Skill;
        // Badge slot 1 belongs to the skill tab.
        mRedIconLabel[1] = ObjectCommon.GetChildComponent<UILabel>(mObjArray[(byte)Buttons.Skill], "l2");
        if (mRedIconLabel[1] != null)
            mRedIconLabel[1].text = string.Empty;
        mRedIconSprite[1] = ObjectCommon.GetChildComponent<UISprite>(mObjArray[(byte)Buttons.Skill], "s1");
        if (mRedIconSprite[1] != null)
            mRedIconSprite[1].gameObject.SetActive(false);

        mObjArray[(byte)Buttons.Quest] = ObjectCommon.GetChild(mButtonGroup, "t_quest", true);
        if (null != mObjArray[(byte)Buttons.Quest])
        {
            evtListener = UIEventListener.Get(mObjArray[(byte)Buttons.Quest]);
            evtListener.onClick = OnQuestTabClicked;
        }
        mMap[(byte)Buttons.Quest] = Window.Mission;
        // Badge slot 2 belongs to the quest tab.
        mRedIconLabel[2] = ObjectCommon.GetChildComponent<UILabel>(mObjArray[(byte)Buttons.Quest], "l2");
        if (mRedIconLabel[2] != null)
            mRedIconLabel[2].text = string.Empty;
        mRedIconSprite[2] = ObjectCommon.GetChildComponent<UISprite>(mObjArray[(byte)Buttons.Quest], "s1");
        if (mRedIconSprite[2] != null)
            mRedIconSprite[2].gameObject.SetActive(false);

        mObjArray[(byte)Buttons.Consignment] = ObjectCommon.GetChild(mButtonGroup, "t_jishou", true);
        if (null != mObjArray[(byte)Buttons.Consignment])
        {
            evtListener = UIEventListener.Get(mObjArray[(byte)Buttons.Consignment]);
            evtListener.onClick = OnCardTabClicked;
        }
        mMap[(byte)Buttons.Consignment] = Window.Consign;

        mObjArray[(byte)Buttons.Group] = ObjectCommon.GetChild(mButtonGroup, "t_xianmeng", true);
        if (null != mObjArray[(byte)Buttons.Group])
        {
            evtListener = UIEventListener.Get(mObjArray[(byte)Buttons.Group]);
            evtListener.onClick = OnGroupClicked;
        }
        mMap[(byte)Buttons.Group] = Window.XianMeng;
        // Slot 4 is filled before slot 3; the slot numbers, not the order of these blocks, decide
        // which RedIconType each badge shows.
        mRedIconLabel[4] = ObjectCommon.GetChildComponent<UILabel>(mObjArray[(byte)Buttons.Group], "l2");
        if (mRedIconLabel[4] != null)
            mRedIconLabel[4].text = string.Empty;
        mRedIconSprite[4] = ObjectCommon.GetChildComponent<UISprite>(mObjArray[(byte)Buttons.Group], "s1");
        if (mRedIconSprite[4] != null)
            mRedIconSprite[4].gameObject.SetActive(false);
		
        // The effect starts hidden and is only shown when a friend prompt arrives.
        mFriendEffect = ObjectCommon.GetChild(mButtonGroup, "t_friend/effect", true);
        ObjectCommon.SetObjActive(mFriendEffect, false);

        // The friend tab takes clicks through ExUIButton instead of UIEventListener, but it still
        // occupies slot Buttons.Friend, so layout treats it like the other buttons.
        mObjArray[(byte)Buttons.Friend] = ObjectCommon.GetChild(mButtonGroup, "t_friend", true);
        ExUIButton exButton2 = ObjectCommon.GetChildComponent<ExUIButton>(mButtonGroup, "t_friend");
        if (exButton2 != null)
        {
            exButton2.OnButtonClick = OnFriendClick;
        }

        mMap[(byte)Buttons.Friend] = Window.Friend;
        mRedIconLabel[3] = ObjectCommon.GetChildComponent<UILabel>(mObjArray[(byte)Buttons.Friend], "l2");
        if (mRedIconLabel[3] != null)
            mRedIconLabel[3].text = string.Empty;
        mRedIconSprite[3] = ObjectCommon.GetChildComponent<UISprite>(mObjArray[(byte)Buttons.Friend], "s1");
        if (mRedIconSprite[3] != null)
            mRedIconSprite[3].gameObject.SetActive(false);

        // Start collapsed: the group is inactive and the window sits at the tween's from point,
        // which becomes the hide position; the first ShowButtonGroup(true) slides it to the to
        // point.
        if (null != windowObj)
        {
            mButtonGroup.SetActive(false);
            mWinTweenPosition = windowObj.GetComponent<TweenPosition>();
            if (null != mWinTweenPosition)
            {
                // Finish callbacks go to this GameObject unless a receiver was already set, and
                // OnShowAnimaFinish and OnHideAnimaFinish depend on receiving them.
                if(null == mWinTweenPosition.eventReceiver)
                    mWinTweenPosition.eventReceiver = gameObject;
                mWinTweenPosition.enabled = false;
                windowObj.transform.localPosition = mWinTweenPosition.from;
                mHidePosition = mWinTweenPosition.from;
                mShowPosition = mWinTweenPosition.to;
            }
        }
        //记录默认顺序
        for (int idx = 0; idx < (byte)Buttons.Count; ++idx)
        {
            // A slot whose button was not found keeps Vector3.zero.
            if (mObjArray[idx] != null)
            {
                // Captured once, before OnShow rearranges anything, so these are the positions the
                // buttons had when the panel loaded.
                mDefaultPos[idx] = mObjArray[idx].transform.localPosition;
            }
        }

    }
	
    /// <summary>
    /// Nothing is undone on close; subscriptions stay live until OnRemove.
    /// </summary>
    public override void OnClose()
    {
    }

    public override void OnShow()
    {
        // Visibility is synced with UIController first, because UpdatePos below only places active
        // buttons.
        for (int idx = 0; idx < (byte)Buttons.Count; ++idx)
        {
            if (null != mObjArray[idx])
            {
                mObjArray[idx].SetActive(Singleton<UIController>.GetInstance().IsWindowOpened(mMap[idx]));
            }
        }

        //排序
        for (int idx1 = (byte)Buttons.Count - 1; idx1 > 0; --idx1)
        {
            // Bubble sort on x, leaving mDefaultPos[0] with the smallest x. For example, x values
            // 200, 0, 100 become 0, 200, 100, then 0, 100, 200 on the first pass, and the second
            // pass changes nothing.
            for (int idx = 0; idx < idx1; ++idx)
            {
                Vector3 lhs = mDefaultPos[idx];
                Vector3 rhs = mDefaultPos[idx+1];
                if (lhs.x > rhs.x)
                {
                    mDefaultPos[idx] = rhs;
                    mDefaultPos[idx + 1] = lhs;
                }
            }
        }

        // Snaps buttons into place without animation.
        UpdatePos();

        if (null != mShowWindow)
        {
            // Scrolls the chat label so its last line is in view.
            int lineCount = mShowWindow.GetRichLineList().GetLineCount();
            if (lineCount > 0)
            {
                mShowWindow.MoveAtLineIndex(lineCount - 1);
            }
        }

        // Recounts all five badges, since counts may have changed while the panel was hidden.
        ShowRedIcon();

        //宠物副本中不显示元宝按钮
        if (Singleton<DungeonManager>.Instance.GetDunType() == TDungeonType.PetHouse)
        {
            if(mMallObject != null)
                mMallObject.gameObject.SetActive(false);
        }
        else
        {
            if(mMallObject != null)
                mMallObject.gameObject.SetActive(true);
        }

        // On map 15 during a running dungeon the whole window, chat line included, is hidden;
        // OnDungeonRunChanged applies the same rule when a run starts.
        if (Singleton<DungeonManager>.Instance.DungeonPlaying() && Singleton<GameClient>.GetInstance().MapID == 15)
        {
            if (null != windowObj)
                windowObj.SetActive(false);
        }
        else
        {
            if (null != windowObj)
                windowObj.SetActive(true);
        }
    }

    /// <summary>
    /// Refreshes every badge by casting the slot index to RedIconType. A positive count shows the
    /// sprite and, except in slots 3 and 4, writes the number; zero clears the label and hides the
    /// sprite. Example: count 7 in slot 1 shows "7" with the dot, while count 7 in slot 3 shows
    /// only the dot.
    /// </summary>
    void ShowRedIcon()
    {
        uint count = 0;
        for (byte idx = 0; idx < mRedIconCount; ++idx)
        {
            count = Singleton<RedIconManger>.GetInstance().GetCountOfItems((RedIconType)idx);
            if (0 < count)
            {
                if (mRedIconLabel[idx] != null && idx != 3 && idx != 4)
                    mRedIconLabel[idx].text = System.Convert.ToString(count);
                if (mRedIconSprite[idx] != null)
                    mRedIconSprite[idx].gameObject.SetActive(true);
            }
            else
            {
                if (mRedIconLabel[idx] != null)
                    mRedIconLabel[idx].text = string.Empty;
                if (mRedIconSprite[idx] != null)
                    mRedIconSprite[idx].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Single-slot version of ShowRedIcon used by the event handlers. The type's numeric value
    /// indexes the arrays directly, so it must be below mRedIconCount or the array access throws.
    /// </summary>
    void ShowRedIconByType(RedIconType type)
    {
        uint count = Singleton<RedIconManger>.GetInstance().GetCountOfItems(type);
        byte idx = (byte)type;
        if (0 < count)
        {
            if (mRedIconLabel[idx] != null && idx != 3 && idx != 4)
                mRedIconLabel[idx].text = System.Convert.ToString(count);
            if (mRedIconSprite[idx] != null)
                mRedIconSprite[idx].gameObject.SetActive(true);
        }
        else
        {
            if (mRedIconLabel[idx] != null)
                mRedIconLabel[idx].text = string.Empty;
            if (mRedIconSprite[idx] != null)
                mRedIconSprite[idx].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Packs visible buttons into the sorted slots in enum order without animation, skipping
    /// missing and inactive ones. Example: if only Character, Skill and Group are active, they take
    /// slots 0, 1 and 2. Inactive buttons keep their current positions.
    /// </summary>
    void UpdatePos()
    {
        int index = 0;
        for (int idx = 0; idx < (byte)Buttons.Count; ++idx)
        {
            if (mObjArray[idx] == null)
            {
                continue;
            }
            if (mObjArray[idx].activeSelf)
            {
                mObjArray[idx].transform.localPosition = mDefaultPos[index];
                ++index;
            }
        }
    }
    /// <summary>
    /// Animated form, called when the button at index changes state. Visible buttons take slots in
    /// enum order as in UpdatePos(). The changed button, if it is now visible, gets a FlyCompent
    /// aimed at its slot; each visible button after it gets a DisplacementCompent aimed at its new
    /// slot; buttons before it keep their slots and are not touched. Example: with Character, bag
    /// and Quest visible and Skill opening, Skill flies to slot 2 and Quest moves to slot 3.
    /// </summary>
    void UpdatePos(int index , bool isFirstUpdate = false)
    {
        // On the first update nothing moves, and the buttons keep their current positions until
        // the next OnShow.
        if (isFirstUpdate)
        {
            return;
        }
        int uiIndex = 0;
        for (int idx = 0; idx < (byte)Buttons.Count; ++idx)
        {
            if (mObjArray[idx] == null)
            {
                continue;
            }
            if (mObjArray[idx].activeSelf)
            {
                if (idx == index)
                {
                    // A new component is added on every call and is given only the target
                    // position.
                    mObjArray[idx].AddComponent<FlyCompent>().Init(mDefaultPos[uiIndex]);
                }
                else if (idx >= index)
                {
                    mObjArray[idx].AddComponent<DisplacementCompent>().Init(mDefaultPos[uiIndex]);

                }
                ++uiIndex;
            }
        }
    }

    /// <summary>
    /// Called through ChatManager.mUIClear. It empties both the stored lines and the label, so the
    /// next message starts a new list.
    /// </summary>
    void Clear()
    {
        if (mShowInfos != null)
        {
            mShowInfos.Clear();
        }
        if (null != mShowWindow)
        {
            mShowWindow.text = string.Empty;
        }
    }

    void OnShowClicked()
    {
        ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (null == clientEvent)
        {
            return;
        }

        // Works as a toggle: an open PC2_Chat panel is closed, otherwise ChatManager opens chat on
        // the universe channel.
        if (GameUIManager.instance.IsPanelVisible("PC2_Chat"))
        {
            GameUIManager.instance.ShowWindow("PC2_Chat", false, null);
        }
        else
        {
            Singleton<ChatManager>.GetInstance().ShowChatWindow(TChatChannel.universe, null);
        }
    }

    void OnChatContentChanged(ClientEvent eve)
    {
        // After OnRemove sets mShowWindow to null, late chat events stop here.
        if (mShowWindow == null)
        {
            return;
        }
        
        string content = string.Empty;
        eve.GetParameter<string>(ref content, 0);

        mShowInfos.Add(content);
        if (mShowInfos.Count > mMaxShowInfoCount)
        {
            mShowInfos.RemoveAt(0);
        }

        mStrBuilder.Length = 0;
        for (int idx = 0; idx < mShowInfos.Count; ++idx )
        {
            mStrBuilder.AppendFormat("\n{0}", mShowInfos[idx]);
        }

        mShowWindow.text = (mStrBuilder.ToString());

        // Scrolls to the newest line after the rebuild.
        int lineCount = mShowWindow.GetRichLineList().GetLineCount();
        if (lineCount > 0)
        {
            mShowWindow.MoveAtLineIndex(lineCount - 1);
        }

    }

    public void Update()
    {
        if (mCanAutoHideButtons)
        {
            mAutoHideButtonsTime -= Time.deltaTime;
            if (mAutoHideButtonsTime < 0)
            {
                // Returns without clearing mCanAutoHideButtons, so the timer stays expired and the
                // hide is retried every frame until guiding ends.
                if (mGuiding)
                {
                    return;
                }
                
                // OnPositionAnimaStart toggles, and it is only called while the group is active,
                // so here it always hides. Outside a dungeon the timer is dropped without hiding.
                if (mButtonGroup.activeSelf && Singleton<DungeonManager>.Instance.DungeonPlaying())
                {
                    OnPositionAnimaStart(null);
                }
                // Cleared after a single attempt, so each arming of the timer leads to at most one
                // hide.
                mCanAutoHideButtons = false;
            }
        }
    }

    /// <summary>
    /// Mirrors Awake's subscriptions, including both GEFriendAdd handlers and both
    /// ApproveCountChanged registrations.
    /// </summary>
    public override void OnRemove()
    {
        RealSingleton<ClientEventManager>.Instance.RemoveProcessFunction(GameEventID.GEShowChannelChanged, OnChatContentChanged);
        RealSingleton<ClientEventManager>.Instance.RemoveProcessFunction(GameEventID.GEMainMenuAnimaStart, OnPositionAnimaStart);
        RealSingleton<ClientEventManager>.Instance.RemoveProcessFunction(GameEventID.GEUIDungeonRunChanged, OnDungeonRunChanged);
        RealSingleton<ClientEventManager>.Instance.RemoveProcessFunction(GameEventID.GEWindowStateChange, OnWindowStateChanged);
        RealSingleton<ClientEventManager>.Instance.RemoveProcessFunction(GameEventID.GEFriendChatChange, OnFriendChatChanged);
        RealSingleton<ClientEventManager>.Instance.RemoveProcessFunction(GameEventID.GEFriendAdd, OnFriendAdd);
        RealSingleton<ClientEventManager>.Instance.RemoveProcessFunction(GameEventID.GEStopFriendPrompt, OnStopFriendPrompt);

        RealSingleton<ClientEventManager>.Instance.RemoveProcessFunction(GameEventID.GEDRAGBAGITEMCHANGE, DragBagItemsChanged);
        RealSingleton<ClientEventManager>.Instance.RemoveProcessFunction(GameEventID.GEOnItemChanged, DragBagItemsAdded);
        RealSingleton<ClientEventManager>.Instance.RemoveProcessFunction(GameEventID.GESKILLITEMCHANGE, SkillItemsChanged);
        RealSingleton<ClientEventManager>.Instance.RemoveProcessFunction(GameEventID.GEAcceptedQuestUpdate, QuestItemsChanged);
        RealSingleton<ClientEventManager>.Instance.RemoveProcessFunction(GameEventID.GEFriendAdd, FriendItemAdd);
        RealSingleton<ClientEventManager>.Instance.RemoveProcessFunction(GameEventID.GEFriendDelete, FriendItemDelete);
        RealSingleton<ClientEventManager>.Instance.RemoveProcessFunction(GameEventID.GEZhenQiChanged, ZhenQiChangedCheckSkill);
        RealSingleton<ClientEventManager>.Instance.RemoveProcessFunction(GameEventID.GEMoneyChanged, MoneyChangeCheckSkill);
        RealSingleton<ClientEventManager>.Instance.RemoveProcessFunction(GameEventID.GELevelChanged, LevelChangeCheckSkill);
        RealSingleton<ClientEventManager>.Instance.RemoveProcessFunction(GameEventID.GEAddTalkMsgMention, FriendTalkAdd);
        RealSingleton<ClientEventManager>.Instance.RemoveProcessFunction(GameEventID.GEDelTalkMsgMention, FriendTalkDel);

        RealSingleton<ClientEventManager>.Instance.RemoveProcessFunction(GameEventID.GEAPPROVECOUNTCHANGED, ApproveCountChanged);
        RealSingleton<ClientEventManager>.Instance.RemoveProcessFunction(GameEventID.GEGROUPCHATCOUNTCHANGE, ApproveCountChanged);

        Singleton<ChatManager>.GetInstance().mUIClear -= Clear;

        mShowWindow = null;
    } 
    /// <summary>
    /// Blanks every badge label and hides every badge sprite without consulting RedIconManger; the
    /// next ShowRedIcon or per-type event restores them.
    /// </summary>
    public override void OnClear()
    {
        if (mRedIconLabel != null)
        {
            for (int idx = 0, length = mRedIconLabel.Length; idx < length; ++idx)
            {
                if (mRedIconLabel[idx] != null)
                {
                    mRedIconLabel[idx].text = string.Empty;
                }
            }
        }

        if (mRedIconSprite != null)
        {
            for (int idx = 0, length = mRedIconSprite.Length; idx < length; ++idx)
            {
                if (mRedIconSprite[idx] != null)
                {
                    mRedIconSprite[idx].gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Tab clicks do not open windows themselves; they push GEShowWindow with a panel name as the
    /// only parameter, and each tab handler below follows this pattern with its own name.
    /// </summary>
    void OnCharacterTabButtonClick(GameObject go)
    {
        ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (null == clientEvent)
        {
            return;
        }

        clientEvent.SetID(GameEventID.GEShowWindow);
        clientEvent.AddParameter("PAT_attribute");

        RealSingleton<ClientEventManager>.Instance.PushEvent(clientEvent);
    }

    void OnBagButtonClick(GameObject go)
    {
        ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (null == clientEvent)
        {
            return;
        }

        clientEvent.SetID(GameEventID.GEShowWindow);
        clientEvent.AddParameter("PEQ_Equip");

        RealSingleton<ClientEventManager>.Instance.PushEvent(clientEvent);
    }

    void OnPolishTabClicked(GameObject go)
    {
        ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (null == clientEvent)
        {
            return;
        }

        clientEvent.SetID(GameEventID.GEShowWindow);
        clientEvent.AddParameter("PEP_EquipPolish");

        RealSingleton<ClientEventManager>.Instance.PushEvent(clientEvent);
    }

    /// <summary>
    /// The mall button is wired through ExUIButton, so this handler takes no GameObject.
    /// </summary>
    void OnShopClicked()
    {

        ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (null == clientEvent)
        {
            return;
        }

        clientEvent.SetID(GameEventID.GEShowWindow);
        clientEvent.AddParameter("PMl_Mall");

        RealSingleton<ClientEventManager>.Instance.PushEvent(clientEvent);
    }

    void OnSkillButtonClick(GameObject go)
    {
        ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (null == clientEvent)
        {
            return;
        }

        clientEvent.SetID(GameEventID.GEShowWindow);
        clientEvent.AddParameter("PSi_Skill");

        RealSingleton<ClientEventManager>.Instance.PushEvent(clientEvent);
    }

    void OnQuestTabClicked(GameObject go)
    {
        ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (null == clientEvent)
        {
            return;
        }

        clientEvent.SetID(GameEventID.GEShowWindow);
        clientEvent.AddParameter("PTa_Task");

        RealSingleton<ClientEventManager>.Instance.PushEvent(clientEvent);
    }

    void OnCardTabClicked(GameObject go)
    {
        ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
        if (null == clientEvent)
        {
            return;
        }

        clientEvent.SetID(GameEventID.GEShowWindow);
        clientEvent.AddParameter("PCn_Consignment");

        RealSingleton<ClientEventManager>.Instance.PushEvent(clientEvent);
    }

    /// <summary>
    /// Unless the configured game id is "530", only shows the SERVICE_NOT_OPEN message. Otherwise
    /// it closes PGR_Group or PGL_GroupList if either is visible, checking PGR_Group first, and
    /// calls T3MsgHandle.MsgGroup.GetIuStatus only when neither is open.
    /// </summary>
    void OnGroupClicked(GameObject go)
    {
        if (xyjClient.mADIDConfg.GameID != "530")
        {
            RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("SERVICE_NOT_OPEN");
            return;
        }
        if (GameUIManager.instance.IsPanelVisible("PGR_Group"))
        {
            GameUIManager.instance.ShowWindow("PGR_Group", false, null);
            return;
        }
        
        if (GameUIManager.instance.IsPanelVisible("PGL_GroupList"))
        {
            GameUIManager.instance.ShowWindow("PGL_GroupList", false, null);
            return;
        }
        T3MsgHandle.MsgGroup.GetIuStatus();
    }

    /// <summary>
    /// Consumes one pending friend message, if there is one, by decrementing FriendMsgCount and
    /// pushing GEDelTalkMsgMention, which this panel receives in FriendTalkDel to refresh the
    /// friend badge. FriendChatManager opens the friend view whether or not a message was pending.
    /// </summary>
    void OnFriendClick()
    {
        // The guard keeps the count from going below zero.
        if (Singleton<RedIconManger>.Instance.FriendMsgCount > 0)
        {
            Singleton<RedIconManger>.Instance.FriendMsgCount--;

            ClientEvent clientEvent = RealSingleton<ClientEventManager>.GetInstance().CreateEvent();
            if (clientEvent != null)
            {
                clientEvent.SetID(GameEventID.GEDelTalkMsgMention);
                RealSingleton<ClientEventManager>.GetInstance().PushEvent(clientEvent);
            }
        }
        Singleton<FriendChatManager>.GetInstance().ClickFriendButtonShow();
    }

    /// <summary>
    /// Toggle driven by GEMainMenuAnimaStart and by the auto-hide in Update: an active group is
    /// hidden and an inactive one is shown. It does nothing if Awake found no window or tween.
    /// </summary>
    void OnPositionAnimaStart(ClientEvent eve)
    {
        if (windowObj == null || mWinTweenPosition == null)
        {
            return;
        }
        if (mButtonGroup.activeSelf)
        {
            ShowButtonGroup(false);
        }
        else
        {
            ShowButtonGroup(true);
        }
    }

    /// <summary>
    /// Showing activates the group before the slide, so it is visible while moving; hiding leaves
    /// it active until OnHideAnimaFinish. callWhenFinished names the method the tween calls on the
    /// eventReceiver set in Awake, and Reset followed by enabling replays the tween from the start
    /// with the new endpoints.
    /// </summary>
    void ShowButtonGroup(bool show)
    {
        if (show)
        {
            mButtonGroup.SetActive(true);
            mWinTweenPosition.callWhenFinished = "OnShowAnimaFinish";
            mWinTweenPosition.from = mHidePosition;
            mWinTweenPosition.to = mShowPosition;
            mWinTweenPosition.Reset();
            mWinTweenPosition.enabled = true;
        }
        else
        {
            mWinTweenPosition.callWhenFinished = "OnHideAnimaFinish";
            mWinTweenPosition.from = mShowPosition;
            mWinTweenPosition.to = mHidePosition;
            mWinTweenPosition.Reset();
            mWinTweenPosition.enabled = true;
        }
    }

    void OnDungeonRunChanged(ClientEvent eve)
    {
        if (Singleton<DungeonManager>.Instance.DungeonPlaying())
        {
            // Arms the same five-second timer that OnShowAnimaFinish uses, so a group reopened
            // during the run is slid away again by Update.
            mAutoHideButtonsTime = 5;
            mCanAutoHideButtons = true;
            ShowButtonGroup(false);

            // Map 15 hides the whole window during a run, matching the check in OnShow.
            if (Singleton<GameClient>.GetInstance().MapID == 15)
            {
                if (null != windowObj)
                    windowObj.SetActive(false);
            }
            else
            {
                if (null != windowObj)
                    windowObj.SetActive(true);
            }
        }
        else
        {
            // Leaving a dungeon cancels any pending auto-hide and brings back both the group and
            // the window.
            mCanAutoHideButtons = false;
            ShowButtonGroup(true);
            if (null != windowObj)
                windowObj.SetActive(true);
        }
    }

    /// <summary>
    /// Parameter 0 is the Window whose state changed (the variable starts as Window.WindowCount),
    /// and parameter 1 is the first-update flag. Only the first button mapped to that window is
    /// updated; if none maps to it, nothing happens. Visibility is re-read from UIController rather
    /// than taken from the event, then UpdatePos animates the shift.
    /// </summary>
    void OnWindowStateChanged(ClientEvent eve)
    {
        Window window = Window.WindowCount;
        eve.GetParameter<Window>(ref window, 0);

        bool isFirstUpdate = false;
        eve.GetParameter<bool>(ref isFirstUpdate, 1);
        for (int idx = 0; idx < (byte)Buttons.Count; ++idx)
        {
            if (mMap[(byte)idx] == window)
            {
                if (null != mObjArray[(byte)idx])
                {
                    mObjArray[(byte)idx].SetActive(Singleton<UIController>.GetInstance().IsWindowOpened(window));
                }
                
                UpdatePos(idx,isFirstUpdate);
                break;
            }
        }
    }

    void OnFriendChatChanged(ClientEvent eve)
    {
        FriendMessagePrompt();
    }

    /// <summary>
    /// Only additions to the approve list light the friend effect; a null event is ignored, and the
    /// type variable starts as Unknow.
    /// </summary>
    void OnFriendAdd(ClientEvent eve)
    {
        if (eve == null)
        {
            return;
        }

        FriendListType friendType = FriendListType.Unknow;
        eve.GetParameter<FriendListType>(ref friendType, 0);

        if (friendType == FriendListType.Approve)
        {
            FriendMessagePrompt();
        }
    }

    void OnStopFriendPrompt(ClientEvent eve)
    {
        ObjectCommon.SetObjActive(mFriendEffect, false);
    }

    void FriendMessagePrompt()
    {
        ObjectCommon.SetObjActive(mFriendEffect, true);
    }

    /// <summary>
    /// Called by the tween by name through callWhenFinished. Inside a dungeon it arms the
    /// five-second auto-hide, so an opened group slides back out by itself.
    /// </summary>
    void OnShowAnimaFinish()
    {
        if (Singleton<DungeonManager>.Instance.DungeonPlaying())
        {
            mAutoHideButtonsTime = 5;
            mCanAutoHideButtons = true;
        }
    }

    /// <summary>
    /// The group is deactivated only after the slide out, so it stays visible while it moves.
    /// </summary>
    void OnHideAnimaFinish()
    {
        mButtonGroup.SetActive(false);
    }

    /// <summary>
    /// The bag badge is recounted on both drag changes and item changes.
    /// </summary>
    void DragBagItemsChanged(ClientEvent eve)
    {
        ShowRedIconByType(RedIconType.THINGS);
    }
    void DragBagItemsAdded(ClientEvent eve)
    {
        ShowRedIconByType(RedIconType.THINGS);
    }

    void SkillItemsChanged(ClientEvent eve)
    {
        ShowRedIconByType(RedIconType.SKILL);
    }
    /// <summary>
    /// Besides skill item changes, ZhenQi, money and level changes also trigger a recount of the
    /// skill badge.
    /// </summary>
    void ZhenQiChangedCheckSkill(ClientEvent eve)
    {
        ShowRedIconByType(RedIconType.SKILL);
    }
    void MoneyChangeCheckSkill(ClientEvent eve)
    {
        ShowRedIconByType(RedIconType.SKILL);
    }
    void LevelChangeCheckSkill(ClientEvent eve)
    {
        ShowRedIconByType(RedIconType.SKILL);
    }

    void QuestItemsChanged(ClientEvent eve)
    {
        ShowRedIconByType(RedIconType.QUEST);
    }

    /// <summary>
    /// The friend badge is recounted on friend add, friend delete, and both talk-mention events,
    /// including the one OnFriendClick pushes.
    /// </summary>
    void FriendItemAdd(ClientEvent eve)
    {
        ShowRedIconByType(RedIconType.FRIEND);
    }

    void FriendItemDelete(ClientEvent eve)
    {
        ShowRedIconByType(RedIconType.FRIEND);
    }

    void FriendTalkAdd(ClientEvent eve)
    {
        ShowRedIconByType(RedIconType.FRIEND);
    }

    void FriendTalkDel(ClientEvent eve)
    {
        ShowRedIconByType(RedIconType.FRIEND);
    }

    /// <summary>
    /// Shared by the approve-count and group-chat-count events; both recount the group badge.
    /// </summary>
    void ApproveCountChanged(ClientEvent eve)
    {
        ShowRedIconByType(RedIconType.GROUP);
    }
}
