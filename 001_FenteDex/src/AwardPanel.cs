/*
 * Hosts the award window's tabbed pages: login/daily missions, achievements, presents, grow-up
 * missions, recharge missions and an offline gift page. Awake finds every page, tab, badge label
 * and sprite under 'Anchor/Window', hides the pages, binds tab handlers and subscribes to the
 * client events that recount badges. OnShow presses one tab, chosen from show args or from which
 * manager has pending work, then refreshes all badges. Each tab handler shows its page and creates
 * the page component on first use. OnRemove reverses Awake's bindings and subscriptions, so the
 * two must stay paired.
 */
using UnityEngine;
using System.Collections.Generic;
using FenteDex;
using Common;
using T3MsgHandle;
internal class AwardPanel : GameUIPanelBase
{
    /// <summary>
    /// Values are matched against the first show argument parsed as an integer in OnShow, so their
    /// order fixes the codes: LoginMission is 0 and Recharge is 5, while UnKnown or any unlisted
    /// number falls to the daily tab.
    /// </summary>
    public enum AwardViewType
    {
        LoginMission,
        Achievement,
        Gift,
        GrowUpMission,
        OfflineGift,
        Recharge,
        UnKnown,
    }
    //记录各个界面
    private GameObject mAchieveObj;
    private GameObject mDailyObj;
    private GameObject mPresentObj;
    private GameObject mGrowUpObj;
    private GameObject mRechargeObj;

    ////记录各个按钮
    private ExUITab tabDaily;
    private ExUITab tabTarget;
    private ExUITab tabPresent;
    private ExUITab tabGrowUp;
    private ExUITab tabRecharge;
    private ExUITab tabOfflineGift;
    private ExUIButton mButtonQuit;

    ////各个界面实现对象
    public UIAchievementPanel mUIAchievementPanel;
    private LoginMissionPanel mUILoginMissonPanel;
    public GrowUpMissionPanel mUIGrowUpMissionPanel;
    private RechargeMissionPanel mUIRechargeMissionPanel;
    private UIPresent mUIPresent;
    private UIOfflineGiftPanel mUIOfflineGiftPanel;
    /// <summary>
    /// Set only at the end of Awake, after the window was found and events were subscribed;
    /// OnRemove checks it so it undoes only what Awake actually bound.
    /// </summary>
    private bool mInitLized = false;

    //每日和目标的label和sprite
    private UILabel mDailyLabel, mTargetLabel, mCompensateLabel, mGrowUpLabel, mRechargeLabel, mOfflineGiftStateLabel;
    private UISprite mDailySprite, mTargetSprite, mCompensateSprite, mGrowUpSprite, mRechargeSprite, mOfflineGigtSprite;

    /// <summary>
    /// If 'Anchor/Window' is missing it returns before binding anything, leaving mInitLized false.
    /// </summary>
    void Awake()
    {
        GameUIManager.SetUILayer(this.gameObject, UILayerLevel.Level_1);
        GameObject window = ObjectCommon.GetChild(this.gameObject, "Anchor/Window");
        if (null == window)
        {
            return;
        }

        // Every page starts hidden; OnShow then reveals one by pressing a tab.
        mDailyObj = ObjectCommon.GetChild(window, "dailyaward");
        if (null != mDailyObj)
        {
            mDailyObj.SetActive(false);
        }

        mAchieveObj = ObjectCommon.GetChild(window, "target");
        if (mAchieveObj != null)
        {
            mAchieveObj.SetActive(false);
        }

        mPresentObj = ObjectCommon.GetChild(window, "compensate");
        if (mPresentObj != null)
        {
            mPresentObj.SetActive(false);
        }

        mGrowUpObj = ObjectCommon.GetChild(window, "growup");
        if (mGrowUpObj != null)
        {
            mGrowUpObj.SetActive(false);
        }

        mRechargeObj = ObjectCommon.GetChild(window, "recharge");
        if (mRechargeObj != null)
        {
            mRechargeObj.SetActive(false);
        }

        tabDaily = ObjectCommon.GetChildComponent<ExUITab>(window, "lv1/t_daily");
        if (tabDaily != null)
        {
            tabDaily.OnClickHandler = OnTabDailyClicked;
        }

        tabTarget = ObjectCommon.GetChildComponent<ExUITab>(window, "lv1/t_target");
        if (tabTarget != null)
        {
            tabTarget.OnClickHandler = OnTabTargetClicked;
        }

        tabPresent = ObjectCommon.GetChildComponent<ExUITab>(window, "lv1/t_compensate");
        if (tabPresent != null)
        {
            tabPresent.OnClickHandler = OnTabPresentClicked;
        }

        tabGrowUp = ObjectCommon.GetChildComponent<ExUITab>(window, "lv1/t_growup");
        if (tabGrowUp != null)
        {
            tabGrowUp.OnClickHandler = OnTabGrowUpClicked;
        }

        tabRecharge = ObjectCommon.GetChildComponent<ExUITab>(window, "lv1/t_recharge");
        if (tabRecharge != null)
        {
            tabRecharge.OnClickHandler = OnTabRechargeClicked;
        }

        // The offline gift tab gets no click handler; it is tied to the 'offlineaward' object
        // through relateObject, and that object's UIOfflineGiftPanel is fetched or added right
        // here rather than on first click.
        tabOfflineGift = ObjectCommon.GetChildComponent<ExUITab>(window, "lv1/t_offine");
        if (tabOfflineGift != null)
        {
            GameObject giftPanel = ObjectCommon.GetChild(window, "offlineaward");
            if (giftPanel != null)
            {
                tabOfflineGift.relateObject = giftPanel;
                mUIOfflineGiftPanel = giftPanel.GetComponent<UIOfflineGiftPanel>();
                if (mUIOfflineGiftPanel == null)
                {
                    mUIOfflineGiftPanel = giftPanel.AddComponent<UIOfflineGiftPanel>();
                }
            }
        }

        //// 按钮

        mButtonQuit = ObjectCommon.GetChildComponent<ExUIButton>(window, "lv1/b_quit");
        if (null != mButtonQuit)
        {
            mButtonQuit.OnButtonClick = this.OnButtonQuitClicked;
        }

        //每日和目标的label和sprite
        mDailyLabel = ObjectCommon.GetChildComponent<UILabel>(window, "lv1/l1");
        if (mDailyLabel != null)
        {
            mDailyLabel.text = string.Empty;
        }

        mTargetLabel = ObjectCommon.GetChildComponent<UILabel>(window, "lv1/l2");
        if (mTargetLabel != null)
        {
            mTargetLabel.text = string.Empty;
        }

        mCompensateLabel = ObjectCommon.GetChildComponent<UILabel>(window, "lv1/l3");
        if (mCompensateLabel != null)
        {
            mCompensateLabel.text = string.Empty;
        }

        mGrowUpLabel = ObjectCommon.GetChildComponent<UILabel>(window, "lv1/l4");
        if (mGrowUpLabel != null)
        {
            mGrowUpLabel.text = string.Empty;
        }

        mRechargeLabel = ObjectCommon.GetChildComponent<UILabel>(window, "lv1/l6");
        if (mRechargeLabel != null)
        {
            mRechargeLabel.text = string.Empty;
        }

        mOfflineGiftStateLabel = ObjectCommon.GetChildComponent<UILabel>(window, "lv1/l5");
        if (mOfflineGiftStateLabel != null)
        {
            mOfflineGiftStateLabel.text = string.Empty;
        }


        mDailySprite = ObjectCommon.GetChildComponent<UISprite>(window, "lv1/t_daily/s1");
        if (mDailySprite != null)
        {
            mDailySprite.gameObject.SetActive(false);
        }

        mTargetSprite = ObjectCommon.GetChildComponent<UISprite>(window, "lv1/t_target/s1");
        if (mTargetSprite != null)
        {
            mTargetSprite.gameObject.SetActive(false);
        }


        mCompensateSprite = ObjectCommon.GetChildComponent<UISprite>(window, "lv1/t_compensate/s1");
        if (mCompensateSprite != null)
        {
            mCompensateSprite.gameObject.SetActive(false);
        }
        

        mGrowUpSprite = ObjectCommon.GetChildComponent<UISprite>(window, "lv1/t_growup/s1");
        if (mGrowUpSprite != null)
        {
            mGrowUpSprite.gameObject.SetActive(false);
        }

        mRechargeSprite = ObjectCommon.GetChildComponent<UISprite>(window, "lv1/t_recharge/s1");
        if (mRechargeSprite != null)
        {
            mRechargeSprite.gameObject.SetActive(false);
        }

        mOfflineGigtSprite = ObjectCommon.GetChildComponent<UISprite>(window, "lv1/t_offine/s1");
        if (mOfflineGigtSprite != null)
        {
            mOfflineGigtSprite.gameObject.SetActive(false);
        }


        // Every subscription below has a matching RemoveProcessFunction in OnRemove; leaving one
        // out there would keep this panel's handler registered after removal.
        mInitLized = true;

        //注册成就状态改变
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEAhievementStateChange, FlushRedIcon);
        //注册赠品状态改变
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEGiftStateChange, FlushRedIcon);
        //成长任务红点
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GEGrowUpMissionStateChange, FlushRedIcon);
        //充值任务红点
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GERechargeMissionStateChange, FlushRedIcon);
        //注册离线好友点变化
        RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(GameEventID.GERichesChanged, OnRichesChanged);
    }

    /// <summary>
    /// Returns the cached offline gift component, which is null when the tab or its page was not
    /// found in Awake.
    /// </summary>
    UIOfflineGiftPanel getOfflineGiftPanel()
    {
        return mUIOfflineGiftPanel;
    }
    #region 处理事件
    /// <summary>
    /// 成就改变，相应改变界面
    /// </summary>
    /// <param name="eve"></param>
    private void FlushRedIcon(ClientEvent eve)
    {
        SetRedIcon();
    }

    /// <summary>
    /// Reads the riches type from parameter 0 and refreshes badges only for OfflineFriendPoint, the
    /// one riches value SetRedIcon reads.
    /// </summary>
    private void OnRichesChanged(ClientEvent eve)
    {
        TRichesType nValue = TRichesType.TRichesCount;
        eve.GetParameter<TRichesType>(ref nValue, 0);
        if (nValue != TRichesType.OfflineFriendPoint)
        {
            return;
        }
        SetRedIcon();
    }
    #endregion
    /// <summary>
    /// Presses one tab, then recounts all badges; show args stored under 'PAw_Award' override the
    /// automatic choice.
    /// </summary>
    public override void OnShow()
    {
        //解析参数
        List<string> showArgs = GameUIManager.instance.GetShowArgs("PAw_Award");
        // Without show args the first tab with pending work wins, in this order: login mission,
        // achievements, presents, grow-up, recharge, else daily. For example, with no login
        // mission, zero achievements and two presents, the present tab is pressed.
        if (showArgs == null)
        {
            //检测是否有每日任务可显示
            if (Singleton<LoginMissionManager>.Instance.HasLoginMission())
            {
                if (tabDaily != null)
                {
                    tabDaily.pressed = true;
                }
            }
            else if (Singleton<AchievementManager>.Instance.GetAchievedCount() > 0)
            {
                // 有成就可以显示
                if (tabTarget != null)
                {
                    tabTarget.pressed = true;
                }
            }
            else if (Singleton<PresentManager>.Instance.GetPresentListCount() > 0)
            {
                //有可领取的礼物
                if (tabPresent != null)
                {
                    tabPresent.pressed = true;
                }
            }
            else if (GrowUpMissionManager.GetInstance().GetCanCommitMissionAcount() > 0)
            {
                //成长任务
                if (tabGrowUp != null)
                {
                    tabGrowUp.pressed = true;
                }
            }
            else if (RechargeMissionManager.GetInstance().GetCanCommitMissionAcount() > 0)
            {
                //充值任务
                if (tabRecharge != null)
                {
                    tabRecharge.pressed = true;
                }
            }
            else
            {
                // 否则显示每日
                if (tabDaily != null)
                {
                    tabDaily.pressed = true;
                }
            }
        }
        else
        {
            // 指定显示某个面板
            if (showArgs.Count >= 1)
            {
                switch (System.Convert.ToInt32(showArgs[0]))
                {
                    case (int)AwardViewType.LoginMission:
                        {
                            if (tabDaily != null)
                            {
                                tabDaily.pressed = true;
                            }
                            break;
                        }
                    case (int)AwardViewType.Achievement:
                        {
                            if (tabTarget != null)
                            {
                                tabTarget.pressed = true;
                            }
                            break;
                        }
                    case (int)AwardViewType.Gift:
                        {
                            if (tabPresent != null)
                            {
                                tabPresent.pressed = true;
                            }
                            break;
                        }
                    case (int)AwardViewType.GrowUpMission:
                        {
                            if (tabGrowUp != null)
                            {
                                tabGrowUp.pressed = true;
                            }
                            break;
                        }
                    case (int)AwardViewType.Recharge:
                        {
                            if (tabRecharge != null)
                            {
                                tabRecharge.pressed = true;
                            }
                            break;
                        }
                    case (int)AwardViewType.OfflineGift:
                        {
                            // 离线好东西
                            if (tabOfflineGift != null)
                            {
                                tabOfflineGift.pressed = true;
                            }
                            break;
                        }
                    default:
                        {
                            tabDaily.pressed = true;
                        }
                        break;
                }
            }
            // Args are consumed so the next open without new args falls back to the priority order
            // above.
            GameUIManager.instance.RemoveShowArgs("PAw_Award");
        }
        SetRedIcon();
    }

    /// <summary>
    /// 根据赠品总数，成就总数改变红点值
    /// </summary>
    private void SetRedIcon()
    {
        // Each badge is recomputed from its own manager's count on every call; nothing is cached
        // between calls.
        ShowRedIcon(Singleton<LoginMissionManager>.Instance.GetLoginMissionAcount(), ref mDailyLabel, ref mDailySprite);
        ShowRedIcon(Singleton<AchievementManager>.Instance.GetAchievedCount(), ref mTargetLabel, ref mTargetSprite);
        ShowRedIcon((uint)Singleton<PresentManager>.Instance.GetPresentListCount(), ref mCompensateLabel, ref mCompensateSprite);
        ShowRedIcon(GrowUpMissionManager.GetInstance().GetCanCommitMissionAcount(), ref mGrowUpLabel, ref mGrowUpSprite);
        ShowRedIcon(RechargeMissionManager.GetInstance().GetCanCommitMissionAcount(), ref mRechargeLabel, ref mRechargeSprite);
        // The offline gift badge is a flag: any nonzero OfflineFriendPoint amount shows '1',
        // whatever the actual amount.
        uint offlineGiftAcount = 0;
        if (Riches.GetInstance().GetRiches(TRichesType.OfflineFriendPoint) != 0)
        {
            offlineGiftAcount = 1;
        }
        ShowRedIcon(offlineGiftAcount, ref mOfflineGiftStateLabel, ref mOfflineGigtSprite);
    }

    /// <summary>
    /// A count of 0 blanks the label and hides the sprite; any other count, for example 3, sets the
    /// label to '3' and shows the sprite.
    /// </summary>
    private void ShowRedIcon(uint numbersOfAcievement, ref UILabel uiLabel, ref UISprite uiSprite)
    {
        if (uiLabel == null)
        {
            return;
        }
        if (uiSprite == null)
        {
            return;
        }

        if (numbersOfAcievement == 0)
        {
            uiLabel.text = string.Empty;
            uiSprite.gameObject.SetActive(false);
        }
        else
        {
            uiLabel.text = numbersOfAcievement.ToString();
            uiSprite.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Clears the quit and tab handlers, lets the present page clean up and unsubscribes every
    /// event added in Awake; skipped entirely when Awake returned early.
    /// </summary>
    public override void OnRemove()
    {
        if (!mInitLized)
        {
            return;
        }

        if (null != mButtonQuit)
        {
            mButtonQuit.OnButtonClick = null;
        }

        if (tabDaily != null)
        {
            tabDaily.OnClickHandler = null;
        }

        if (tabPresent != null)
        {
            tabPresent.OnClickHandler = null;
        }

        if (tabTarget != null)
        {
            tabTarget.OnClickHandler = null;
        }

        if (tabGrowUp != null)
        {
            tabGrowUp.OnClickHandler = null;
        }

        if (tabRecharge != null)
        {
            tabRecharge.OnClickHandler = null;
        }

        if (mUIPresent != null)
        {
            mUIPresent.OnRemove();
        }


        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEAhievementStateChange, FlushRedIcon);
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEGiftStateChange, FlushRedIcon);
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GEGrowUpMissionStateChange, FlushRedIcon);
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GERechargeMissionStateChange, FlushRedIcon);
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(GameEventID.GERichesChanged, OnRichesChanged);
    }

    /// <summary>
    /// Only the present page is forwarded the close; the other pages receive no call here.
    /// </summary>
    public override void OnClose()
    {
        if (mUIPresent != null)
        {
            mUIPresent.OnClose();
        }
    }

    #region 界面相应

    /// <summary>
    /// Hides this panel through the UI manager under the same 'PAw_Award' name used for show args.
    /// </summary>
    private void OnButtonQuitClicked()
    {
        GameUIManager.instance.ShowWindow("PAw_Award", false);
    }

    /// <summary>
    /// Each tab handler hides the other pages, activates its own, adds its component on first use
    /// and calls OnShow, so the page refills every time it opens.
    /// </summary>
    void OnTabDailyClicked()
    {
        if (mRechargeObj != null)
        {
            mRechargeObj.SetActive(false);
        }

        if (mAchieveObj != null)
        {
            mAchieveObj.SetActive(false);
        }


        if (mGrowUpObj != null)
        {
            mGrowUpObj.SetActive(false);
        }

        if (mPresentObj != null)
        {
            mPresentObj.SetActive(false);
        }

        // Activating before AddComponent makes the new component's Awake run during AddComponent,
        // so it is set up before OnShow.
        if (mDailyObj != null)
        {
            mDailyObj.SetActive(true);

            if (mUILoginMissonPanel == null)
            {
                mUILoginMissonPanel = mDailyObj.AddComponent<LoginMissionPanel>();
            }

            if (mUILoginMissonPanel != null)
            {
                mUILoginMissonPanel.OnShow();
            }
        }
    }

    void OnTabTargetClicked()
    {
        if (mRechargeObj != null)
        {
            mRechargeObj.SetActive(false);
        }

        if (mDailyObj != null)
        {
            mDailyObj.SetActive(false);
        }

        if (mGrowUpObj != null)
        {
            mGrowUpObj.SetActive(false);
        }

        if (mPresentObj != null)
        {
            mPresentObj.SetActive(false);
        }

        // The achievement page is only activated and given its component; no OnShow is called for
        // it here.
        if (mAchieveObj != null)
        {
            mAchieveObj.SetActive(true);
            if (mUIAchievementPanel == null)
            {
                mUIAchievementPanel = mAchieveObj.AddComponent<UIAchievementPanel>();
            }
        }
    }

    void OnTabPresentClicked()
    {
        if (mRechargeObj != null)
        {
            mRechargeObj.SetActive(false);
        }

        if (mAchieveObj != null)
        {
            mAchieveObj.SetActive(false);
        }


        if (mGrowUpObj != null)
        {
            mGrowUpObj.SetActive(false);
        }

        if (mDailyObj != null)
        {
            mDailyObj.SetActive(false);
        }

        if (mPresentObj != null)
        {
            mPresentObj.SetActive(true);

            if (mUIPresent == null)
            {
                mUIPresent = mPresentObj.AddComponent<UIPresent>();
            }

            if (mUIPresent != null)
            {
                mUIPresent.OnShow();
            }
        }
    }

    void OnTabGrowUpClicked()
    {
        if (mRechargeObj != null)
        {
            mRechargeObj.SetActive(false);
        }

        if (mAchieveObj != null)
        {
            mAchieveObj.SetActive(false);
        }


        if (mDailyObj != null)
        {
            mDailyObj.SetActive(false);
        }

        if (mPresentObj != null)
        {
            mPresentObj.SetActive(false);
        }

        // GrowUpMissionPanel.OnShow starts a coroutine, which needs an active object, so the page
        // is activated first.
        if (mGrowUpObj != null)
        {
            mGrowUpObj.SetActive(true);

            if (mUIGrowUpMissionPanel == null)
            {
                mUIGrowUpMissionPanel = mGrowUpObj.AddComponent<GrowUpMissionPanel>();
            }
            if (mUIGrowUpMissionPanel != null)
            {
                mUIGrowUpMissionPanel.OnShow();
            }

        }
    }

    void OnTabRechargeClicked()
    {
        // Unlike the other handlers this returns before hiding anything when its page is missing,
        // so the page already shown stays visible.
        if (mRechargeObj == null)
        {
            return;
        }

        if (mDailyObj != null)
        {
            mDailyObj.SetActive(false);
        }

        if (mAchieveObj != null)
        {
            mAchieveObj.SetActive(false);
        }

        if (mPresentObj != null)
        {
            mPresentObj.SetActive(false);
        }

        if (mGrowUpObj != null)
        {
            mGrowUpObj.SetActive(false);
        }

        // The component is added while the page may still be inactive; activation follows right
        // before OnShow, which runs its Awake first.
        if (mUIRechargeMissionPanel == null)
        {
            mUIRechargeMissionPanel = mRechargeObj.AddComponent<RechargeMissionPanel>();
        }

        if (mUIRechargeMissionPanel != null)
        {
            mRechargeObj.SetActive(true);
            mUIRechargeMissionPanel.OnShow();
        }
    }
    #endregion

}
