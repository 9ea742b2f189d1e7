/*
 * Runs a friends window built on NGUI with four lists (pending friend requests, friends, recent
 * chats and invite rewards) plus a search by numeric id. Awake finds each widget by a path under
 * "Anchor/Window", wires the button callbacks, builds the invite reward rows once and subscribes
 * eight client-event handlers, which OnRemove unsubscribes. OnShow destroys and rebuilds the
 * request, friend and recent-chat rows from FriendManager each time the panel opens, picks a tab
 * and refreshes the counters and invite state. After that, event callbacks add or remove single
 * rows, matched by fullId through FriendManager.IsShortIdEqual. Friend rows are paired by index
 * with FriendManager.GetSortFriendList, so row i shows sorted friend i after each
 * RefreshFriendListInfo.
 */
using Common;
using System;
using System.Collections.Generic;
using FenteDex;
using UnityEngine;

//好友面板
public class UIFriendPanel : GameUIPanelBase
{
    //UI相关
    private GameObject mWindow = null;

    //申请好友列表，显示申请信息
    private ExUIGrid mApproveGrid = null;
    /// <summary>
    /// Hidden template row inside the grid; every request row is a clone of it made by
    /// NGUITools.AddChild.
    /// </summary>
    private GameObject mApprovePrefab = null;

    //好友列表
    private ExUIGrid mFriendGrid = null;
    /// <summary>
    /// Template for friend rows, cloned the same way as the request template.
    /// </summary>
    private GameObject mFriendPrefab = null;

    //最近聊天
    private ExUIGrid mLastChatGrid = null;
    /// <summary>
    /// Template for recent-chat rows; clones are shown with the energy button hidden and marked as
    /// non-friend rows.
    /// </summary>
    private GameObject mLastChatPrefab = null;

    //输入查找好友角色id
    private UILabel mFindInputLabel = null;

    //中间变量
    private GameObject mCacheObj = null;

    //当前好友数量/数量上限
    private UILabel mFriendNumLabel = null;

    //tab相关
    private ExUITab mFriendTab = null;
    /// <summary>
    /// Selected in OnShow when at least one friend request is pending; otherwise mFriendTab is
    /// pressed.
    /// </summary>
    private ExUITab mApproveTab = null;
    private ExUITab mInviteTab = null;

    //邀请码
    private ExUIGrid mInviteGrid = null;
    /// <summary>
    /// Template for invite reward rows; these rows are built once in Awake, not on each OnShow.
    /// </summary>
    private GameObject mInvitePrefab = null;

    //领取邀请码按钮
    private ExUIButton mGetGiftBtn = null;

    //生成邀请码按钮
    private ExUIButton mGenCodeBtn = null;

    //分享邀请码
    private ExUIButton mShareBtn = null;

    //输入的邀请码
    private UILabel mInputCodeLbl = null;

    //显示邀请码
    private UILabel mMyCodeLbl = null;

    //过期时间
    private UILabel mExpireLbl = null;

    //查找指定好友结果
    private UIFriendItem mFindFriendItem = null;

    /// <summary>
    /// 好友请求数量显示
    /// </summary>
    private UILabel mApproveUILabel;
    /// <summary>
    /// Badge on the request tab, shown only while mUIApproveItemList holds rows.
    /// </summary>
    private UISprite mApproveUISprite;
    #region variable
    //管理申请好友item
    private List<UIApproveItem> mUIApproveItemList = null;

    //管理好友item：显示彼此好友
    private List<UIFriendItem> mUIFriendItemList = null;

    //管理好友item：显示最近聊天记录添加的item
    private List<UIFriendItem> mUILastChatItemList = null;

    //管理邀请item
    private List<InviteItem> mUIInviteItemList = null;

    #endregion

    #region UI
    /// <summary>
    /// Event handlers are subscribed at the very end, after the lists and widgets they use exist,
    /// so no callback can run against null fields.
    /// </summary>
    private void Awake()
    {
        GameUIManager.SetUILayer(gameObject, Common.UILayerLevel.Level_1);

        // All later lookups use paths relative to this object, so a renamed child in the prefab
        // leaves that field null.
        mWindow = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);

        //获取AddFriendGrid及Prefab
        mApproveGrid = ObjectCommon.GetChildComponent<ExUIGrid>(mWindow, "examin/sv2/ExUIGrid");
        mApprovePrefab = ObjectCommon.GetChild(mWindow, "examin/sv2/ExUIGrid/it0", true);
        // The template is hidden so it is not laid out as an empty row; each clone is activated on
        // its own after its values are set.
        ObjectCommon.SetObjActive(mApprovePrefab, false);

        //获取Grid及Prefab
        mFriendGrid = ObjectCommon.GetChildComponent<ExUIGrid>(mWindow, "list/sv1/ExUIGrid");
        mFriendPrefab = ObjectCommon.GetChild(mWindow, "list/sv1/ExUIGrid/it0", true);
        ObjectCommon.SetObjActive(mFriendPrefab, false);

        //获取LastChatGrid及Prefab
        mLastChatGrid = ObjectCommon.GetChildComponent<ExUIGrid>(mWindow, "recent/sv1/ExUIGrid");
        mLastChatPrefab = ObjectCommon.GetChild(mWindow, "recent/sv1/ExUIGrid/it0", true);
        ObjectCommon.SetObjActive(mLastChatPrefab, false);

        //获取好友数量标签
        mFriendNumLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv0/l3");

        //获取输入框及其控件
        mFindInputLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "seek/Nameinput/l1");

        //关闭按钮
        ExUIButton uiButton = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "lv0/bquit");
        if (uiButton != null)
        {
            // Assigning replaces any earlier handler rather than adding to it.
            uiButton.OnButtonClick = new TmUiEvent(OnCloseClick);
        }

        //批准操作
        uiButton = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "examin/b_accept");
        if (uiButton != null)
        {
            uiButton.OnButtonClick = new TmUiEvent(OnApproveAddFriendClick);
        }

        //拒绝操作
        uiButton = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "examin/b_refuse");
        if (uiButton != null)
        {
            uiButton.OnButtonClick = new TmUiEvent(OnRefuseAddFriendClick);
        }

        //查询好友按钮事件
        uiButton = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "seek/b_make");
        if (uiButton != null)
        {
            uiButton.OnButtonClick = new TmUiEvent(OnFindClick);
        }

        //查找按钮初始化
        ExUITab uiTab = ObjectCommon.GetChildComponent<ExUITab>(mWindow,"lv0/tabs/t_seek");
        // The search result row is set up only when the search tab exists; otherwise
        // mFindFriendItem stays null and OnFindFriend and OnFindApplyForFriend do nothing.
        if (uiTab != null)
        {
            mFindFriendItem = new UIFriendItem();
            mFindFriendItem.InitItem(ObjectCommon.GetChild(mWindow,"seek/it0",true));
            // Hidden until a search answer arrives in OnFindFriend.
            ObjectCommon.SetObjActive(mFindFriendItem.parentObj, false);

            //查找好友的item申请添加为好友
            uiButton = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "seek/it0/b_power");
            if (uiButton != null)
            {
                // InitItem above already wired this same b_power button to the energy callback;
                // this assignment replaces it, so on the search row the button sends a friend
                // request instead.
                uiButton.OnButtonClick = new TmUiEvent(OnFindApplyForFriend);
            }     
        }
  
        //获取tab并添加响应
        mFriendTab = ObjectCommon.GetChildComponent<ExUITab>(mWindow, "lv0/tabs/t_list");
        mApproveTab = ObjectCommon.GetChildComponent<ExUITab>(mWindow, "lv0/tabs/t_examin");
        mApproveUILabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv0/tabs/l1");
        if (mApproveUILabel != null)
        {
            // Cleared until FlushRedIcon sets it from the request count.
            mApproveUILabel.text = string.Empty;
        }
        mApproveUISprite = ObjectCommon.GetChildComponent<UISprite>(mWindow, "lv0/tabs/t_examin/s1");
        if (mApproveUISprite!=null)
        {
            mApproveUISprite.gameObject.SetActive(false);
        }

        //初始化
        mUIApproveItemList = new List<UIApproveItem>();
        mUIFriendItemList = new List<UIFriendItem>();
        mUILastChatItemList = new List<UIFriendItem>();      
        mUIInviteItemList = new List<InviteItem>();

        mInviteTab = ObjectCommon.GetChildComponent<ExUITab>(mWindow, "lv0/tabs/t_invite");

        //显示提示
        ExUIRichLabel uiTips = ObjectCommon.GetChildComponent<ExUIRichLabel>(mWindow, "invite/b2/$l1");
        if(uiTips != null)
        {
            // Text comes from the static string table by key.
            uiTips.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("libaotitle_tip");
        }

        //邀请规则
        ExUIButton uiRuleButton = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "invite/b1");
        if(uiRuleButton != null)
        {
            uiRuleButton.OnButtonClick = new TmUiEvent(OnInviteRuleClick);
        }

        //获取邀请GRID
        mInviteGrid = ObjectCommon.GetChildComponent<ExUIGrid>(mWindow, "invite/sv4/ExUIGrid");
        mInvitePrefab = ObjectCommon.GetChild(mWindow, "invite/sv4/ExUIGrid/it0",true);
        ObjectCommon.SetObjActive(mInvitePrefab, false);

        //获取领取奖励按钮
        mGetGiftBtn = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "invite/get/b_getaward");
        if(null != mGetGiftBtn)
        {
            mGetGiftBtn.OnButtonClick = new TmUiEvent(OnClickGetGift);
        }

        //生成邀请码按钮
        mGenCodeBtn = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "invite/get/b_make");
        if(null != mGenCodeBtn)
        {
            mGenCodeBtn.OnButtonClick = new TmUiEvent(OnClickGenCode);
        }

        //分享邀请码
        mShareBtn = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "invite/b_share");
        if(null != mShareBtn)
        {
            mShareBtn.OnButtonClick = new TmUiEvent(OnClickShare);
        }

        //输入我的邀请码
        mInputCodeLbl = ObjectCommon.GetChildComponent<UILabel>(mWindow, "invite/get/l7");
        if(null != mInputCodeLbl)
        {
            mInputCodeLbl.text = string.Empty;
        }

        //显示我的邀请码
        mMyCodeLbl = ObjectCommon.GetChildComponent<UILabel>(mWindow, "invite/get/l1");
        if (null != mMyCodeLbl)
        {
            mMyCodeLbl.text = string.Empty;
        }

        //过期时间
        mExpireLbl = ObjectCommon.GetChildComponent<UILabel>(mWindow, "invite/get/l5");
        if (null != mExpireLbl)
        {
            mExpireLbl.text = string.Empty;
        }

        //添加礼品
        List<invite_reward> giftList = InviteManager.GetInstance().GetGiftList();
        if(mUIInviteItemList != null && null != mInviteGrid && giftList != null)
        {
            for(int i = 0,count = giftList.Count;i < count;i ++)
            {
                invite_reward info = giftList[i];
                // mCacheObj is a shared scratch field reused by every method that clones a row;
                // its value is only meaningful right after this call.
                mCacheObj = NGUITools.AddChild(mInviteGrid.gameObject, mInvitePrefab);
                // A null entry leaves its clone inactive, as the template was, and untracked in
                // mUIInviteItemList.
                if(null != mCacheObj && info != null)
                {
                    mCacheObj.SetActive(true);

                    InviteItem item = new InviteItem();
                    item.InitItem(mCacheObj);
                    item.SetValue(info);
                    mUIInviteItemList.Add(item);
                }
            }

            if(mInviteGrid != null)
            {
                // One layout pass after all rows are added, instead of one per row.
                mInviteGrid.Reposition();
            }
        }

        // Each handler registered here has a matching RemoveProcessFunction in OnRemove; adding
        // one means adding both.
        ClientEventManager.GetInstance().AddProcessFunction(GameEventID.GEFriendAdd, OnFriendAdd);
        ClientEventManager.GetInstance().AddProcessFunction(GameEventID.GELastChatAdd, OnLastChatAdd);
        ClientEventManager.GetInstance().AddProcessFunction(GameEventID.GEFriendDelete, OnFriendDelete);
        ClientEventManager.GetInstance().AddProcessFunction(GameEventID.GEFindFriendAns, OnFindFriend);
        ClientEventManager.GetInstance().AddProcessFunction(GameEventID.GEFriendOnlineStateChange, OnFriendOnlineStateChange);
        ClientEventManager.GetInstance().AddProcessFunction(GameEventID.GEFriendEnergyStateChange, OnFriendEnergyStateChange);
        ClientEventManager.GetInstance().AddProcessFunction(GameEventID.GEFriendUpperLimitChange, OnFriendUpperLimitChange);
        ClientEventManager.GetInstance().AddProcessFunction(GameEventID.GEInviteCodeChange, OnInviteInfoOk);
    }

    /// <summary>
    /// Each show rebuilds three lists from manager data, so rows reflect FriendManager as of this
    /// moment, not whatever events arrived while hidden.
    /// </summary>
    public override void OnShow()
    {
        //清理Item
        for (int i = 0, count = mUIApproveItemList.Count; i < count; i++)
        {
            UIApproveItem item = mUIApproveItemList[i];
            if (item != null)
            {
                ObjectCommon.SetObjActive(item.parentObj, false);
                UnityEngine.Object.Destroy(item.parentObj);
            }
        }
        // Cleared after the loop, not inside it, so indexes stay valid while destroying.
        mUIApproveItemList.Clear();

        for (int i = 0, count = mUIFriendItemList.Count; i < count; i++)
        {
            UIFriendItem item = mUIFriendItemList[i];
            if (item != null)
            {
                ObjectCommon.SetObjActive(item.parentObj, false);
                UnityEngine.Object.Destroy(item.parentObj);
            }
        }
        mUIFriendItemList.Clear();

        for (int i = 0, count = mUILastChatItemList.Count; i < count; i++)
        {
            UIFriendItem item = mUILastChatItemList[i];
            if (item != null)
            {
                ObjectCommon.SetObjActive(item.parentObj, false);
                UnityEngine.Object.Destroy(item.parentObj);
            }
        }
        mUILastChatItemList.Clear();

        //初始化数据
        List<FriendInfo> approveList = FriendManager.GetInstance().ApproveList;
        // With for example two pending requests the request tab opens; with none the friend list
        // opens.
        if (approveList.Count > 0)
        {
            if (mApproveTab != null)
            {
                mApproveTab.pressed = true;
            }
        }
        else
        {
            if (mFriendTab != null)
            {
                mFriendTab.pressed = true;
            }
        }

        int count1 = approveList.Count;
        for (int i = 0; i < count1; i++)
        {
            // Passing false skips the per-row layout; with ten requests this gives one Reposition
            // below instead of ten.
            AddApproveItem(approveList[i], false);
        }
        if (mApproveGrid != null)
        {
            mApproveGrid.Reposition();
        }

        // The sorted order set here is the order RefreshFriendListInfo later relies on when it
        // pairs rows and data by index.
        List<FriendInfo> friendList = FriendManager.GetInstance().GetSortFriendList();
        int count2 = friendList.Count;
        for (int i = 0; i < count2; i++)
        {
            AddFriendItem(friendList[i], false);
        }
        if (mFriendGrid != null)
        {
            mFriendGrid.Reposition();
        }

        // Unlike the other two lists, this one is null-checked, so a null list just leaves the
        // recent-chat grid empty.
        List<FriendInfo> lastChatList = FriendManager.GetInstance().mLastChatList;
        if (lastChatList != null)
        {
            int count3 = lastChatList.Count;
            for (int i = 0; i < count3; i++)
            {
                AddLastChatItem(lastChatList[i], false);
            }
            if (mLastChatGrid != null)
            {
                mLastChatGrid.Reposition();
            }
        }

        //刷新好友数
        RefreshFriendNumber();

        // When there are no chat entries, a GEStopFriendPrompt event is pushed.
        if (FriendChatManager.GetInstance().GetChatInfoListCount() == 0)
        {
            ClientEvent newEvent = ClientEventManager.GetInstance().CreateEvent();
            if (newEvent != null)
            {
                newEvent.SetID(GameEventID.GEStopFriendPrompt);
                ClientEventManager.GetInstance().PushEvent(newEvent);
            }
        }

        //刷新邀请信息
        RefreshInviteInfo();

        // Must run after the request rows are rebuilt, because the badge reads
        // mUIApproveItemList.Count.
        FlushRedIcon();
    }

    public override void OnClose()
    { 
    }

    void Update()
    {
        //目前无需轮询
    }
    
    /// <summary>
    /// Removes exactly the eight handlers added in Awake.
    /// </summary>
    public override void OnRemove()
    {
        ClientEventManager.GetInstance().RemoveProcessFunction(GameEventID.GEFriendAdd, OnFriendAdd);
        ClientEventManager.GetInstance().RemoveProcessFunction(GameEventID.GELastChatAdd, OnLastChatAdd);
        ClientEventManager.GetInstance().RemoveProcessFunction(GameEventID.GEFriendDelete, OnFriendDelete);
        ClientEventManager.GetInstance().RemoveProcessFunction(GameEventID.GEFindFriendAns, OnFindFriend);
        ClientEventManager.GetInstance().RemoveProcessFunction(GameEventID.GEFriendOnlineStateChange, OnFriendOnlineStateChange);
        ClientEventManager.GetInstance().RemoveProcessFunction(GameEventID.GEFriendEnergyStateChange, OnFriendEnergyStateChange);
        ClientEventManager.GetInstance().RemoveProcessFunction(GameEventID.GEFriendUpperLimitChange, OnFriendUpperLimitChange);
        ClientEventManager.GetInstance().RemoveProcessFunction(GameEventID.GEInviteCodeChange, OnInviteInfoOk);
    }

    //关闭好友界面
    private void OnCloseClick()
    {
        // Hides this window by its registered name through GameUIManager.
        GameUIManager.instance.ShowWindow("PFR_Frinends", false, null);
    }

    //批准好友申请：选中的人
    private void OnApproveAddFriendClick()
    {
        // Sends one approve request per checked row; rows are not removed here but only when
        // OnFriendDelete handles an Approve deletion or OnShow rebuilds the list.
        UIApproveItem approveItem = null;

        for (int i = 0, count = mUIApproveItemList.Count; i < count; i++)
        {
            approveItem = mUIApproveItemList[i];
            if (approveItem == null)
            {
                continue;
            }

            //点击指定的
            if (approveItem.uiCheckBox != null && approveItem.uiCheckBox.isChecked)
            {
                T3MsgHandle.MsgFriend.ApproveAddFriend(approveItem.fullId);
            }
        }
    }
    //拒绝加为好友：选中的人
    private void OnRefuseAddFriendClick()
    {
        // Same walk as approval, sending one refuse request for each checked row; rows stay until
        // a delete event or the next OnShow.
        UIApproveItem approveItem = null;

        for (int i = 0, count = mUIApproveItemList.Count; i < count; i++)
        {
            approveItem = mUIApproveItemList[i];
            if (approveItem == null)
            {
                continue;
            }

            //点击指定的
            if (approveItem.uiCheckBox != null && approveItem.uiCheckBox.isChecked)
            {
                T3MsgHandle.MsgFriend.RefuseAddFriend(approveItem.fullId);
            }
        } 
    }

    //发送查询好友请求
    private void OnFindClick()
    {
        // TryParse rejects empty text, signs, letters and values above UInt64.MaxValue, so input
        // such as "abc" or "-5" shows the format error instead of sending a request.
        UInt64 id = 0;
        if (mFindInputLabel != null && UInt64.TryParse(mFindInputLabel.text, out id))
        {
            T3MsgHandle.MsgFriend.FindFriend(id);
        }
        else
        {
            MessageCodeMgr.GetInstance().ShowMessage("FRIEND_FIND_FORMAT_ERROR");
        }
    }

    //申请加为好友：直接的
    private void OnFindApplyForFriend()
    {
        // The request is skipped for an existing friend or the player's own id, but the result row
        // is hidden in every case once a result is present.
        if(mFindFriendItem != null && mFindFriendItem.GetInfo() != null)
        {
            //判断是否可以添加，不是自己/不是好友
            if(!FriendManager.GetInstance().IsFriend(mFindFriendItem.GetInfo().fullID) &&
               !FriendManager.GetInstance().IsMySelf(mFindFriendItem.GetInfo().fullID))
            {
                //发送请求申请加为好友
                T3MsgHandle.MsgFriend.ApplyForFriend(mFindFriendItem.GetInfo().fullID);
            }
            
            ObjectCommon.SetObjActive(mFindFriendItem.parentObj, false);
        }
    }

    //添加申请好友item
    private void AddApproveItem(FriendInfo info, bool isReposition = true)
    {
        // Without the grid no clone is made at all.
        if (mApproveGrid == null)
        {
            return;
        }

        // The clone is created before info is checked; for null info it stays inactive and
        // untracked.
        mCacheObj = NGUITools.AddChild(mApproveGrid.gameObject, mApprovePrefab);
        if (mCacheObj != null && info != null)
        {
            UIApproveItem item = new UIApproveItem();
            item.InitItem(mCacheObj);
            item.SetValue(info);
            mUIApproveItemList.Add(item);
            mCacheObj.SetActive(true);

            // Callers building many rows pass false and lay out once themselves; single additions
            // from events use the default true.
            if (mApproveGrid != null && isReposition)
            {
                mApproveGrid.Reposition();
            }
        }
    }

    //刷新好友请求数量提示
    private void FlushRedIcon()
    {
        // With 3 request rows the label reads "3" and the badge shows; with 0 the label is emptied
        // and the badge hidden.
        if (mUIApproveItemList.Count > 0)
        {
            if (mApproveUILabel != null)
            {
                mApproveUILabel.text = mUIApproveItemList.Count.ToString();
            }

            if (mApproveUISprite != null)
            {
                mApproveUISprite.gameObject.SetActive(true);
            }
        }
        else
        {
            if (mApproveUILabel != null)
            {
                mApproveUILabel.text = string.Empty;
            }

            if (mApproveUISprite != null)
            {
                mApproveUISprite.gameObject.SetActive(false);
            }
        }
    }

    //刷新好友数量/上限
    private void RefreshFriendNumber()
    {
        if (mFriendNumLabel != null)
        {
            // Shows current count over limit, for example "12/50" from FriendManager's friend
            // count and VipManager's upper limit.
            mFriendNumLabel.text = string.Format("{0}/{1}", FriendManager.GetInstance().GetFriendNum(), VipManager.GetInstance().GetFriendUpperLimitValue());
        }
    }

    //删除申请好友item
    private void DeleteApproveItem(UInt64 fullId)
    {
        UIApproveItem item = null;
        // Matches through IsShortIdEqual rather than ==, removes only the first match, and breaks
        // right after RemoveAt so the cached count and index are not used on the shortened list.
        for (int i = 0, count = mUIApproveItemList.Count; i < count; i++)
        {
            item = mUIApproveItemList[i];
            if (item != null && FriendManager.IsShortIdEqual(item.fullId, fullId))
            {
                ObjectCommon.SetObjActive(item.parentObj, false);
                UnityEngine.Object.Destroy(item.parentObj);
                mUIApproveItemList.RemoveAt(i);

                if (mApproveGrid != null)
                {
                    mApproveGrid.Reposition();
                }
                break;
            }
        }
    }

    //添加好友item
    private void AddFriendItem(FriendInfo info, bool isReposition = true)
    {
        if (mFriendGrid == null)
        {
            return;
        }

        mCacheObj = NGUITools.AddChild(mFriendGrid.gameObject, mFriendPrefab);
        if (mCacheObj != null && info != null)
        {
            UIFriendItem item = new UIFriendItem();
            item.InitItem(mCacheObj);
            item.SetValue(info);
            mUIFriendItemList.Add(item);
            mCacheObj.SetActive(true);

            if (mFriendGrid != null && isReposition)
            {
                mFriendGrid.Reposition();
            }
        }
    }

    //删除好友item
    private void DeleteFriendItem(UInt64 fullId)
    {
        UIFriendItem item = null;
        // Same removal scheme as DeleteApproveItem, matching on the row's stored FriendInfo; rows
        // without info are passed over.
        for (int i = 0, count = mUIFriendItemList.Count; i < count; i++)
        {
            item = mUIFriendItemList[i];
            if (item != null && item.GetInfo() != null && FriendManager.IsShortIdEqual(item.GetInfo().fullID, fullId))
            {
                ObjectCommon.SetObjActive(item.parentObj, false);
                UnityEngine.Object.Destroy(item.parentObj);
                mUIFriendItemList.RemoveAt(i);

                if (mFriendGrid != null)
                {
                    mFriendGrid.Reposition();
                }
                break;
            }
        }
    }

    //添加最近聊天item
    private void AddLastChatItem(FriendInfo info, bool isReposition = true)
    {
        // Here info is checked before cloning, so a null entry creates no object at all.
        if (mLastChatGrid == null || info == null)
        {
            return;
        }

        mCacheObj = NGUITools.AddChild(mLastChatGrid.gameObject, mLastChatPrefab);
        if (mCacheObj != null)
        {
            UIFriendItem item = new UIFriendItem();
            // true hides the energy button, and false in SetValue marks the row as non-friend so a
            // click opens private chat and the energy label is left alone.
            item.InitItem(mCacheObj, true);
            item.SetValue(info, false);
            mUILastChatItemList.Add(item);
            mCacheObj.SetActive(true);

            if (isReposition)
            {
                mLastChatGrid.Reposition();
            }
        }
    }

    #endregion

    #region CallBack&Function
    //CallBack
    private void OnFriendAdd(ClientEvent eve)
    {
        if (eve == null)
        {
            return;
        }

        // Parameter 0 holds the list type and parameter 1 the FriendInfo; any other type is
        // ignored.
        FriendListType type = FriendListType.Unknow;
        eve.GetParameter<FriendListType>(ref type, 0);
        FriendInfo info = eve.GetParameter<FriendInfo>(1);

        if (type == FriendListType.Friend)
        {
            // The new row is appended at the end, then RefreshFriendListInfo rewrites all rows by
            // index: rows A,C plus appended B become A,C,B, and the rewrite from the sorted list
            // A,B,C puts B in the middle.
            AddFriendItem(info);

            RefreshFriendListInfo();

            //刷新列表数显示
            RefreshFriendNumber();
        }
        else if (type == FriendListType.Approve)
        {
            // Request rows keep arrival order; the badge is updated right after.
            AddApproveItem(info);

            FlushRedIcon();
        }

    }

    //CallBack
    private void OnLastChatAdd(ClientEvent eve)
    {
        if (eve == null)
        {
            return;
        }

        // Parameter 0 holds the FriendInfo for the new recent-chat row.
        FriendInfo info = eve.GetParameter<FriendInfo>(0);
        if (info == null)
        {
            return;
        }

        AddLastChatItem(info);
    }

    //CallBack
    private void OnFriendDelete(ClientEvent eve)
    {
        if (eve == null)
        {
            return;
        }

        // Parameter 0 holds the list type and parameter 1 the UInt64 id of the entry to remove.
        FriendListType type = FriendListType.Unknow;
        eve.GetParameter<FriendListType>(ref type, 0);

        UInt64 fullId = 0;
        eve.GetParameter<UInt64>(ref fullId, 1);

        if (type == FriendListType.Friend)
        {
            DeleteFriendItem(fullId);

            //刷新列表数显示
            RefreshFriendNumber();
        }
        else if (type == FriendListType.Approve)
        {
            DeleteApproveItem(fullId);

            FlushRedIcon();
        }
    }

    //CallBack
    private void OnFindFriend(ClientEvent eve)
    {
        // Shows the result row, then writes the info with isFriendItem false so a click on it
        // opens private chat; a null info leaves the row visible with its earlier values.
        FriendInfo info = eve.GetParameter<FriendInfo>(0);

        if (mFindFriendItem != null)
        {
            //显示查找item
            ObjectCommon.SetObjActive(mFindFriendItem.parentObj, true);         
            mFindFriendItem.SetValue(info,false);
        }
    }

    //CallBack
    private void OnFriendOnlineStateChange(ClientEvent eve)
    {
        // Any online change rewrites every friend row from the sorted list, since the sort order
        // may shift.
        RefreshFriendListInfo();
    }

    //CallBack
    private void OnFriendEnergyStateChange(ClientEvent eve)
    {
        if(eve == null)
        {
            return;
        }

        // Parameter 0 holds the friend's id; only the first matching row has its energy text
        // recomputed.
        UInt64 fullId = 0;
        eve.GetParameter<UInt64>(ref fullId, 0);

        UIFriendItem item = null;
        for(int i = 0,count = mUIFriendItemList.Count;i < count;i ++)
        {
            item = mUIFriendItemList[i];

            if(item == null || item.GetInfo() == null)
            {
                continue;
            }

            if(FriendManager.IsShortIdEqual(item.GetInfo().fullID,fullId))
            {
                item.SetEnergyLabel();
                break;
            }
        }
    }

    //CallBack
    private void OnFriendUpperLimitChange(ClientEvent eve)
    {
        RefreshFriendNumber();
    }

    //按排序后的好友列表刷新好友item
    private void RefreshFriendListInfo()
    {
        // Row i shows friend i only while both counts agree; on a mismatch it logs and writes
        // nothing, leaving rows as they were.
        List<FriendInfo> friendList = FriendManager.GetInstance().GetSortFriendList();
        int infoCount = friendList.Count;
        int itemCount = mUIFriendItemList.Count;
        if (infoCount != itemCount)
        {
            Debug.Log("itemCount != infoCount");
            return;
        }

        FriendInfo info = null;
        UIFriendItem item = null;
        for (int i = 0; i < infoCount; i++)
        {
            info = friendList[i];
            item = mUIFriendItemList[i];
            if (info == null || item == null)
            {
                continue;
            }

            // Default isFriendItem true, so every rewritten row keeps its energy label and menu
            // click.
            item.SetValue(info);
        }
    }

    //刷新邀请信息
    private void RefreshInviteInfo()
    {
        // The button state is set twice: first by whether a code exists, then overridden by the
        // expiry test below when ExpireTime parses.
        if (null != mExpireLbl)
        {
            mExpireLbl.text = InviteManager.GetInstance().ExpireTime;
        }

        if (string.IsNullOrEmpty(InviteManager.GetInstance().InviteCode))
        {
            if (null != mGenCodeBtn)
            {
                mGenCodeBtn.disable = false;
            }

            if (null != mMyCodeLbl)
            {
                mMyCodeLbl.text = string.Empty;
            }
        }
        else
        {
            if (null != mGenCodeBtn)
            {
                mGenCodeBtn.disable = true;
            }

            if (null != mMyCodeLbl)
            {
                mMyCodeLbl.text = InviteManager.GetInstance().InviteCode;
            }
        }

        // Re-evaluates claimed state of every reward row against the current invite count.
        if (mUIInviteItemList != null)
        {
            for (int i = 0, count = mUIInviteItemList.Count; i < count; i++)
            {
                InviteItem item = mUIInviteItemList[i];
                if (item == null)
                {
                    continue;
                }

                item.SetInviteState();
            }
        }

        //邀请码未过期时不能重新生成
        DateTime expireTime;
        // A code expiring in the future disables regeneration; a past or current time re-enables
        // it and clears the code and expiry labels; an unparseable time only logs and keeps the
        // earlier button state.
        if (DateTime.TryParse(InviteManager.GetInstance().ExpireTime, out expireTime))
        {
            // CompareTo above zero means expireTime lies after local DateTime.Now.
            if (expireTime.CompareTo(DateTime.Now) > 0)
            {
                if (mGenCodeBtn != null)
                {
                    mGenCodeBtn.disable = true;
                }
            }
            else
            {
                if (mGenCodeBtn != null)
                {
                    mGenCodeBtn.disable = false;
                }

                if (mMyCodeLbl != null)
                {
                    mMyCodeLbl.text = string.Empty;
                }

                if (mExpireLbl != null)
                {
                    mExpireLbl.text = string.Empty;
                }
            }
        }
        else
        {
            Debug.LogWarning("###### parse error");
        }
    }

    //CallBack
    private void OnInviteInfoOk(ClientEvent eve)
    {
        // Any invite code change redraws the whole invite area.
        RefreshInviteInfo();
    }

    //显示邀请规则
    private void OnInviteRuleClick()
    {
        // Opens the rules window by pushing GEShowWindow with the window name as its parameter.
        ClientEvent newEvent = ClientEventManager.GetInstance().CreateEvent();
        if (newEvent != null)
        {
            newEvent.SetID(GameEventID.GEShowWindow);
            newEvent.AddParameter("PIR_InviteRule");
            ClientEventManager.Instance.PushEvent(newEvent);
        }
    }

    //领取邀请奖励
    private void OnClickGetGift()
    {
        // A null label or empty text shows the enter-code message and sends nothing.
        if (mInputCodeLbl == null || mInputCodeLbl.text == string.Empty)
        {
            MessageCodeMgr.GetInstance().ShowMessage("INVITE_ENTER_CODE");
            return;
        }

        InviteManager.GetInstance().RequestInvitedGift(mInputCodeLbl.text);
    }

    //生成邀请码
    private void OnClickGenCode()
    {
        // No local check here; the button's disabled state from RefreshInviteInfo is the only
        // guard in this panel.
        InviteManager.GetInstance().RequestGenCode();
    }

    //分享邀请码
    private void OnClickShare()
    {
        // Shares whatever code InviteManager holds, which may be empty if none was generated.
        ShareManager.GetInstance().ShareText(InviteManager.GetInstance().InviteCode);
    }

    /// <summary>
    /// One request row; fullId is copied from the FriendInfo and is the key used by approve, refuse
    /// and DeleteApproveItem.
    /// </summary>
    private class UIApproveItem
    {
        public GameObject parentObj;
        public UILabel nameLabel;
        public UILabel idLabel;
        public UILabel levelLabel;
        public UILabel roleLabel;
        public UILabel pvpLabel;
        public UILabel battleLabel;
        public ExUICheckbox uiCheckBox;
        public UInt64 fullId;

        /// <summary>
        /// Child names l1 to l6 map in order to name, role id, level, role, PVP score and battle
        /// score.
        /// </summary>
        public void InitItem(GameObject parent)
        {
            parentObj = parent;
            nameLabel = ObjectCommon.GetChildComponent<UILabel>(parent, "l1");
            idLabel = ObjectCommon.GetChildComponent<UILabel>(parent, "l2");
            levelLabel = ObjectCommon.GetChildComponent<UILabel>(parent, "l3");
            roleLabel = ObjectCommon.GetChildComponent<UILabel>(parent, "l4");
            pvpLabel = ObjectCommon.GetChildComponent<UILabel>(parent, "l5");
            battleLabel = ObjectCommon.GetChildComponent<UILabel>(parent, "l6");
            uiCheckBox = ObjectCommon.GetChildComponent<ExUICheckbox>(parent, "fuxuankuang");
        }

        /// <summary>
        /// A null info returns early, leaving labels and fullId from any earlier value.
        /// </summary>
        public void SetValue(FriendInfo info)
        {
            if (info == null)
            {
                return;
            }

            if (nameLabel != null)
            {
                nameLabel.text = info.name;
            }

            if (idLabel != null)
            {
                idLabel.text = info.roleID.ToString();
            }

            if (levelLabel != null)
            {
                levelLabel.text = info.level.ToString();
            }

            if (roleLabel != null)
            {
                // The role value is turned into a string and used as a key into the static string
                // table.
                roleLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal(info.role.ToString());
            }

            if (pvpLabel != null)
            {

                pvpLabel.text = info.pvpScore.ToString();
            }

            if (battleLabel != null)
            {
                battleLabel.text = info.battleScore.ToString();
            }

            fullId = info.fullID;

            // Colors are applied last, after all texts are written.
            SetOnlineState(info.isOnline);
        }

        public void SetOnlineState(bool isOnline)
        {
            if (isOnline)
            {
                if (nameLabel != null)
                {
                    nameLabel.color = Color.white;
                }

                if (idLabel != null)
                {
                    idLabel.color = Color.white;
                }

                if (levelLabel != null)
                {
                    levelLabel.color = Color.white;
                }

                if (roleLabel != null)
                {
                    roleLabel.color = Color.white;
                }

                if (pvpLabel != null)
                {
                    pvpLabel.color = Color.white;
                }

                if (battleLabel != null)
                {
                    battleLabel.color = Color.white;
                }

            }
            else
            {
                // Each channel is 135/255, about 0.53, giving a mid gray for offline entries.
                Color gray = new Color(135.0f / 255, 135.0f / 255, 135.0f / 255);

                if (nameLabel != null)
                {
                    nameLabel.color = gray;
                }

                if (idLabel != null)
                {
                    idLabel.color = gray;
                }

                if (levelLabel != null)
                {
                    levelLabel.color = gray;
                }

                if (roleLabel != null)
                {
                    roleLabel.color = gray;
                }

                if (pvpLabel != null)
                {
                    pvpLabel.color = gray;
                }

                if (battleLabel != null)
                {
                    battleLabel.color = gray;
                }
            }
        }
    }

    /// <summary>
    /// One friend, recent-chat or search result row; which behaviour it has depends on the
    /// isFriendItem flag passed to SetValue.
    /// </summary>
    private class UIFriendItem
    {
        public GameObject parentObj;

        public UILabel nameLabel;
        public UILabel idLabel;
        public UILabel levelLabel;
        public UILabel roleLabel;
        public UILabel pvpLabel;
        public UILabel battleLabel;
        public ExUIRichLabel energyLabel;
        /// <summary>
        /// Last info written by SetValue; every callback and label update reads from it.
        /// </summary>
        private FriendInfo mInfo = null;
        private SimpleIcon mHeadIcon;
        public FriendInfo GetInfo()
        {
            return mInfo;
        }

        //是否是朋友栏目显示
        private bool mIsFriendItem = true;

        /// <summary>
        /// With hideEnergyBtn true the b_power button is deactivated and no energy callback is
        /// wired.
        /// </summary>
        public void InitItem(GameObject parent, bool hideEnergyBtn = false)
        {
            parentObj = parent;
            nameLabel = ObjectCommon.GetChildComponent<UILabel>(parent,"l1");
            idLabel = ObjectCommon.GetChildComponent<UILabel>(parent, "l2");
            levelLabel = ObjectCommon.GetChildComponent<UILabel>(parent, "l3");
            roleLabel = ObjectCommon.GetChildComponent<UILabel>(parent, "l4");
            pvpLabel = ObjectCommon.GetChildComponent<UILabel>(parent, "l5");
            battleLabel = ObjectCommon.GetChildComponent<UILabel>(parent, "l6");

            ExUIButton uiButton = ObjectCommon.GetChildComponent<ExUIButton>(parent, "it1/b1");
            if (uiButton != null)
            {
                uiButton.OnButtonClick = new TmUiEvent(OnItemClick);
            }

            uiButton = ObjectCommon.GetChildComponent<ExUIButton>(parent, "b_power");
            if(uiButton != null)
            {
                if(hideEnergyBtn)
                {
                    uiButton.gameObject.SetActive(false);
                }
                else
                {
                    uiButton.OnButtonClick = new TmUiEvent(OnObtainEnergyClick);
                }
            }
            energyLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(parent,"b_power/$l1");
            // A SimpleIcon is attached at runtime and given the sliced sprite on the same child to
            // draw into.
            mHeadIcon = ObjectCommon.AddChildComponent<SimpleIcon>(parent, "it1/ss3");
            mHeadIcon.mSprite = ObjectCommon.GetChildComponent<UISlicedSprite>(parent, "it1/ss3");
        }

        /// <summary>
        /// A null info returns early, keeping the previous mInfo and flag.
        /// </summary>
        public void SetValue(FriendInfo info, bool isFriendItem = true)
        {
            if (info == null)
            {
                return;
            }

            mInfo = info;
            mIsFriendItem = isFriendItem;

            if (nameLabel != null)
            {
                nameLabel.text = info.name;
            }

            if (idLabel != null)
            {
                idLabel.text = info.roleID.ToString();
            }

            if (levelLabel != null)
            {
                levelLabel.text = info.level.ToString();
            }

            if (roleLabel != null)
            {
                roleLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal(info.role.ToString());
            }

            if (pvpLabel != null)
            {

                pvpLabel.text = info.pvpScore.ToString();
            }

            if (battleLabel != null)
            {
                battleLabel.text = info.battleScore.ToString();
            }

            // Non-friend rows pass false, which leaves their energy text untouched.
            SetEnergyLabel(isFriendItem);

            SetOnlineState(mInfo.isOnline);
            if (mHeadIcon != null)
            {
                string headIcon = string.Empty, headIconBg = string.Empty;
                // The head icon and its background are chosen from role and sex.
                PlayerHeadIconConf.GetInstance().GetIcon(info.role,info.sex, out headIcon, out headIconBg);
                mHeadIcon.SetIcon(headIcon, headIconBg);
            }
        }

        //设置赠送体力显示
        public void SetEnergyLabel(bool isFriendItem = true)
        {
            if (mInfo == null || !isFriendItem)
            {
                return;
            }

            if (mInfo.friendGiveEnergyTimes > 0)
            {
                if (energyLabel != null)
                {
                    energyLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("get_energy");
                }
            }
            else if (mInfo.giveEnergyToFriendTimes > 0)
            {
                if (energyLabel != null)
                {
                    energyLabel.text = string.Empty;
                }
            }
            else
            {
                if (energyLabel != null)
                {
                    energyLabel.text = GalsaTix.StringManagerParser.instance().GetStaticStringVal("give_energy");
                }
            }
        }

        /// <summary>
        /// Writes isOnline back into mInfo before coloring, and does nothing if no info was set
        /// yet.
        /// </summary>
        public void SetOnlineState(bool isOnline)
        {
            if (mInfo == null)
            {
                return;
            }

            mInfo.isOnline = isOnline;

            if (isOnline)
            {
                if (nameLabel != null)
                {
                    nameLabel.color = Color.white;
                }

                if (idLabel != null)
                {
                    idLabel.color = Color.white;
                }

                if (levelLabel != null)
                {
                    levelLabel.color = Color.white;
                }

                if (roleLabel != null)
                {
                    roleLabel.color = Color.white;
                }

                if (pvpLabel != null)
                {
                    pvpLabel.color = Color.white;
                }

                if (battleLabel != null)
                {
                    battleLabel.color = Color.white;
                }
            }
            else
            {
                // Same 135/255 gray as the request rows use for offline players.
                Color gray = new Color(135.0f / 255, 135.0f / 255, 135.0f / 255);

                if (nameLabel != null)
                {
                    nameLabel.color = gray;
                }

                if (idLabel != null)
                {
                    idLabel.color = gray;
                }

                if (levelLabel != null)
                {
                    levelLabel.color = gray;
                }

                if (roleLabel != null)
                {
                    roleLabel.color = gray;
                }

                if (pvpLabel != null)
                {
                    pvpLabel.color = gray;
                }

                if (battleLabel != null)
                {
                    battleLabel.color = gray;
                }
            }
        }

        //CallBack
        private void OnItemClick()
        {
            //弹出菜单栏目：查看信息 删除 私聊
            if (mInfo == null)
            {
                return;
            }

            // Non-friend rows open private chat with id and name; friend rows open the function
            // menu with a list of id then name.
            if(!mIsFriendItem)
            {
                FriendChatManager.GetInstance().ShowFriendChatPanel(FriendChatOpenType.PrivateBtnClick,mInfo.fullID,mInfo.name);
            }
            else
            {
                List<string> list = new List<string>();
                list.Add(mInfo.fullID.ToString());

                if (nameLabel != null)
                {
                    list.Add(nameLabel.text);
                }

                GameUIManager.instance.ShowWindow("FM_FunctionMenu", true, list);
            }   
        }

        //CallBack
        private void OnObtainEnergyClick()
        {
            if (mInfo == null)
            {
                return;
            }

            // The power list window gets the id, then times given to the friend, then times
            // received, in that order.
            List<string> list = new List<string>();
            list.Add(mInfo.fullID.ToString());
            list.Add(mInfo.giveEnergyToFriendTimes.ToString());
            list.Add(mInfo.friendGiveEnergyTimes.ToString());
            GameUIManager.instance.ShowWindow("PPL_PowerList", true, list);
        }
    }

    //邀请item
    private class InviteItem
    {
        public GameObject mParentObj = null;
        public UILabel mTitle = null;
        public UILabel mDesc = null;
        public UISheetItem mUISheetItem = null;
        public UISprite mStateSprite = null;
        private invite_reward mInfo = null;

        private UISprite mSpriteInviteYes = null;
        private UISprite mSpriteInviteNo = null;

        /// <summary>
        /// A null parent returns early, leaving every field null, which SetValue and SetInviteState
        /// tolerate.
        /// </summary>
        public void InitItem(GameObject parent)
        {
            if(null == parent)
            {
                return;
            }

            mTitle = ObjectCommon.GetChildComponent<UILabel>(parent, "l1");
            mDesc = ObjectCommon.GetChildComponent<UILabel>(parent, "l2");


            mSpriteInviteYes = ObjectCommon.GetChildComponent<UISprite>(parent, "yifafang");
            mSpriteInviteNo = ObjectCommon.GetChildComponent<UISprite>(parent, "weifafang");

            GameObject uiIcon = ObjectCommon.GetChild(parent, "icon",true);
            if(uiIcon != null)
            {
                // UISheetItem is added at runtime, and its click target is the icon's b1 child.
                mUISheetItem = uiIcon.AddComponent<UISheetItem>();
            }

            if(mUISheetItem != null)
            {
                mUISheetItem.SetClickDelegate(ObjectCommon.GetChild(parent, "icon/b1", true));
            }

            mParentObj = parent;
        }


        public void SetValue(invite_reward info)
        {
            if(info == null)
            {
                return;
            }

            mInfo = info;

            if(null != mTitle)
            {
                // The table string is used as a format pattern with info.number filling its first
                // placeholder.
                string valueString = string.Format(GalsaTix.StringManagerParser.instance().GetStaticStringVal("invite_number_title"), info.number);
                mTitle.text = valueString;
            }

            if(null != mDesc)
            {
                mDesc.text = info.desc;
            }

            SetInviteState();

            if(mUISheetItem != null)
            {
                // The reward's item entry is looked up in the item sheet by info.item.
                mUISheetItem.ResetItemInfo(SheetManager.GetInstance().GetItemSheet(info.item));
            }
        }

        public void SetInviteState()
        {
            if(mInfo == null)
            {
                return;
            }
            
            // With CurInviteNum 3 and number 5 the "no" sprite shows; once it reaches 5 the "yes"
            // sprite shows instead.
            if(/*真实值*/InviteManager.GetInstance().CurInviteNum >= /*期望值*/mInfo.number)     //增加领取状态
            {
                if(mSpriteInviteYes != null)
                {
                    mSpriteInviteYes.gameObject.SetActive(true);
                }

                if(mSpriteInviteNo != null)
                {
                    mSpriteInviteNo.gameObject.SetActive(false);
                }
            }
            else
            {
                if(mSpriteInviteYes != null)
                {
                    mSpriteInviteYes.gameObject.SetActive(false);
                }

                if(mSpriteInviteNo != null)
                {
                    mSpriteInviteNo.gameObject.SetActive(true);
                }
            }
        }
    }
    #endregion  
}
