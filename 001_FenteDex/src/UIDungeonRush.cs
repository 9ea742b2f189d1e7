/*
 * Drives the dungeon sweep panel, switching between a settings view (run count and the time,
 * energy and money it will cost) and an in-progress view (log, run counter, totals gained and a
 * remaining-time label), chosen by asking the DungeonRushManager singleton whether a sweep is
 * running. Awake finds the child widgets by path, wires the buttons and registers seven manager
 * callbacks, which OnRemove unregisters. Button handlers only send a message or ask the manager to
 * change the count; the views are redrawn when the manager calls back. A client-side countdown is
 * registered with CountDownManager from the run's start time and cost time, cancelled before each
 * new registration and on stop or close, and feeds FlushCountDown.
 */
using UnityEngine;
using System.Text;
using FenteDex;
using T3Sheets;
using Common;
using GalsaTix;

public class UIDungeonRush : GameUIPanelBase
{
    /// <summary>
    /// Reused for log text: OnDunRushStart and OnDunRushFinish set Length to 0 before building, so
    /// nothing carries over between entries.
    /// </summary>
    StringBuilder mStrBuilder = new StringBuilder(1024);

    //静态变量
    private static string mStaticStrDunBegin = null;
    /// <summary>
    /// These and the begin-log format above are static, so every instance shares them; each is read
    /// from the string table on first use and read again while it is null or empty.
    /// </summary>
    private static string mStaticStrDunFinish = null;
    private static string mStaticStrDunStop = null;

    //基础显示GameObject
    
    private GameObject mParentRushingPanel = null;              //进行显示父节点
    private GameObject mParentSettingPabel = null;              //设置显示父节点
    
    //基础控件
    private ExUIButton mBtnClose = null;                        //关闭按钮
    //设置部分UI
    private ExUIButton mBtnAddRushTimes = null;                 //加扫荡按钮
    private ExUIButton mBtnDecRushTimes = null;                 //减扫荡按钮
    private ExUIButton mBtnStartRush = null;                    //开始扫荡按钮
    //正常进行中部分UI
    private ExUIButton mBtnAccess = null;                       //强烈推荐按钮
    private ExUIButton mBtnStop = null;                         //停止按钮

    //设置使用的UI控件
    
    private UILabel mLabWantRushTime= null;                 //扫荡设置
    private UILabel mLabCostTime = null;                        //消耗时间
    private UILabel mLabCostEnergy = null;                      //消耗体力设置
    private ExUIRichLabel mLabCostMoney = null;                  //消耗金钱设置
    //进行中使用到的UI控件
    private ExUIRichLabel mLabRushLog = null;                    //日志
    private UILabel mLabRushedTimes = null;                     //进行次数
    private UILabel mLabRemainTime = null;                      //剩余时间
    private ExUIRichLabel mLabObtainMoney = null;                //获得金钱
    private ExUIRichLabel mLabObtainZq = null;                   //获得真气
    private ExUIRichLabel mLabObtainExp = null;                  //获得经验
    //添加一个标题
    string titleHead = null;
    /// <summary>
    /// titleHead holds this label's text as found in Awake, so OnShow can rebuild the title from
    /// that base each time instead of adding the dungeon name onto a previous title.
    /// </summary>
    UILabel mLabTitle   = null;

    /// <summary>
    /// Handle of the running client countdown, or null. Every path that registers one cancels the
    /// old handle first, so at most one countdown drives FlushCountDown.
    /// </summary>
    CountDownManager.CountDonwRegisterInfo mClinetCountDownInfo = null;
    

    /// <summary>
    /// If "Anchor/Window" is missing this returns before any button is wired or callback
    /// registered, so the panel then receives no manager events.
    /// </summary>
    private void Awake()
    {
        GameUIManager.SetUILayer(this.gameObject, Common.UILayerLevel.Level_2);
        GameObject parentTransform = ObjectCommon.GetChild(this.gameObject, "Anchor/Window", true);
        if (null == parentTransform)
        {
            return;
        }
        
        mLabTitle = ObjectCommon.GetChildComponent<UILabel>(parentTransform, "lv0/$l1");
        if (null!=mLabTitle)
        {
            titleHead = mLabTitle.text;
        }

        mParentRushingPanel = ObjectCommon.GetChild(parentTransform, "jinxing", true);
        mParentSettingPabel = ObjectCommon.GetChild(parentTransform, "kaishi", true);

        mBtnClose = ObjectCommon.GetChildComponent<ExUIButton>(parentTransform, "bquit");
        if ( null != mBtnClose)
        {
            mBtnClose.OnButtonClick = OnBtnCloseClicked;
        }

        mBtnAddRushTimes = ObjectCommon.GetChildComponent<ExUIButton>(mParentSettingPabel, "lv3/b+");
        if (null != mBtnAddRushTimes)
        {
            mBtnAddRushTimes.OnButtonClick = OnBtnIncRushTimeClicked;
        }

        mBtnDecRushTimes = ObjectCommon.GetChildComponent<ExUIButton>(mParentSettingPabel, "lv3/b-");
        if (null != mBtnDecRushTimes)
        {
            mBtnDecRushTimes.OnButtonClick = OnBtnDecRushTimeClicked;
        }

        mBtnStartRush = ObjectCommon.GetChildComponent<ExUIButton>(mParentSettingPabel, "lv3/b1");
        if (null != mBtnStartRush)
        {
            mBtnStartRush.OnButtonClick = OnBtnStartClicked;
        }

        mBtnAccess = ObjectCommon.GetChildComponent<ExUIButton>(mParentRushingPanel, "b2");
        if ( null != mBtnAccess)
        {
            mBtnAccess.disable = true;
            mBtnAccess.OnButtonClick = OnBtnAccessClicked;
        }

        mBtnStop = ObjectCommon.GetChildComponent<ExUIButton>(mParentRushingPanel, "b1");
        if (null != mBtnStop)
        {
            mBtnStop.OnButtonClick = OnBtnStopClicked;
        }

        mLabWantRushTime = ObjectCommon.GetChildComponent<UILabel>(mParentSettingPabel, "lv3/l2");
        mLabCostTime = ObjectCommon.GetChildComponent<UILabel>(mParentSettingPabel, "lv3/l3");
        mLabCostEnergy = ObjectCommon.GetChildComponent<UILabel>(mParentSettingPabel, "lv3/l4");
        mLabCostMoney = ObjectCommon.GetChildComponent<ExUIRichLabel>(mParentSettingPabel, "lv3/l5");

        mLabRushedTimes = ObjectCommon.GetChildComponent<UILabel>(mParentRushingPanel, "l1");
        mLabRemainTime = ObjectCommon.GetChildComponent<UILabel>(mParentRushingPanel, "l2");
        mLabRushLog = ObjectCommon.GetChildComponent<ExUIRichLabel>(mParentRushingPanel, "rl1");
		mLabObtainExp = ObjectCommon.GetChildComponent<ExUIRichLabel>(mParentRushingPanel, "rl2");
		mLabObtainMoney = ObjectCommon.GetChildComponent<ExUIRichLabel>(mParentRushingPanel, "rl3");
        mLabObtainZq= ObjectCommon.GetChildComponent<ExUIRichLabel>(mParentRushingPanel, "rl4");

        // Each registration here has a matching UnRegister in OnRemove; adding or removing an
        // event means changing both places.
        Singleton<DungeonRushManager>.GetInstance().RegisterDunRushSetting(OnDunRushSetting);
        Singleton<DungeonRushManager>.GetInstance().RegisterDunRushBegin(OnDunBegin);
        Singleton<DungeonRushManager>.GetInstance().RegisterDunRushStart(OnDunRushStart);
        Singleton<DungeonRushManager>.GetInstance().RegisterDunRushFinish(OnDunRushFinish);
        Singleton<DungeonRushManager>.GetInstance().RegisterDunRushEnd(OnDunRushEnd);
        Singleton<DungeonRushManager>.GetInstance().RegisterDunRushOrderConfirm(OnDunRushOrderConfirm);
        Singleton<DungeonRushManager>.GetInstance().RegisterDunRushStop(OnDunRushStop);
    }

    //关闭打开UI清理UI
    public override void OnClose()
    {
        //取消客户端时间预显示
        if (null != mClinetCountDownInfo)
        {
            // Cancels the countdown and writes a zero remaining time; FlushCountDown skips that
            // write if the rushing panel is already hidden.
            Singleton<CountDownManager>.GetInstance().CancleCountDown(ref mClinetCountDownInfo);
            mClinetCountDownInfo = null;
            FlushCountDown(0.0f);
        }

        //扫荡结束后释放任务
        if (!Singleton<DungeonRushManager>.GetInstance().IsRushing()
            && Singleton<DungeonRushManager>.GetInstance().GetTotalTaskCount() > 0)
        {
            //此种情况下需要释放掉副本扫荡状态，让下次进入界面不会第一时间请求扫荡，也不会取到上一次的记录
            Singleton<DungeonRushManager>.GetInstance().WantClearDunRushTask();
        }
    }

    /// <summary>
    /// Reuses OnDunRushSetting to pick the view, then rebuilds the title from titleHead plus the
    /// rushing dungeon's name between the LeftSB and RightSB strings, or titleHead alone when no
    /// dungeon is returned.
    /// </summary>
    public override void OnShow()
    {
        OnDunRushSetting();
        if (null != mLabTitle)
        {
            DungeonSheet runningSheet = Singleton<DungeonRushManager>.GetInstance().GetRushingDungeon();
            if (null != runningSheet)
            {
                mLabTitle.text = string.Format("{0}{1}{2}{3}",titleHead, StringManagerParser.instance().GetStaticStringVal("LeftSB"),runningSheet.Name,StringManagerParser.instance().GetStaticStringVal("RightSB"));
            }
            else
            {
                mLabTitle.text = titleHead;
            }
        }
    }

    /// <summary>
    /// Undoes every registration made in Awake.
    /// </summary>
    public override void OnRemove()
    {
        Singleton<DungeonRushManager>.GetInstance().UnRegisterDunRushSetting(OnDunRushSetting);
        Singleton<DungeonRushManager>.GetInstance().UnRegisterDunRushBegin(OnDunBegin);
        Singleton<DungeonRushManager>.GetInstance().UnRegisterDunRushStart(OnDunRushStart);
        Singleton<DungeonRushManager>.GetInstance().UnRegisterDunRushFinish(OnDunRushFinish);
        Singleton<DungeonRushManager>.GetInstance().UnRegisterDunRushEnd(OnDunRushEnd);
        Singleton<DungeonRushManager>.GetInstance().UnRegisterDunRushOrderConfirm(OnDunRushOrderConfirm);
        Singleton<DungeonRushManager>.GetInstance().UnRegisterDunRushStop(OnDunRushStop);
    }

    //强制停止
    private void OnBtnStopClicked()
    {
        // Nothing in the panel changes here; the log line and countdown reset come from
        // OnDunRushStop when the manager reports the stop.
        T3MsgHandle.MsgDungeon.SendDungeonRushForceStop();
    }

    //强烈推荐
    private void OnBtnAccessClicked()
    {

    }

    //开始扫荡
    private void OnBtnStartClicked()
    {
        // Only sends the start request; the view switches when the manager calls OnDunBegin or
        // OnDunRushSetting.
        T3MsgHandle.MsgDungeon.SendDungeonRushStart();
    }

    //关闭界面（保留次数）  通过关闭扫荡返回上一界面
    private void OnBtnCloseClicked()
    {
        GameUIManager.instance.ShowWindow("PSe_Sweep", false, null);
    }

    //按钮加扫荡次数
    private void OnBtnIncRushTimeClicked()
    {
        // Only asks the manager to change the count; the labels are redrawn by FlushTotalTask when
        // the order-confirm callback arrives.
        Singleton<DungeonRushManager>.GetInstance().WantIncCurTask();
    }

    //按钮减扫荡次数
    private void OnBtnDecRushTimeClicked()
    {
        Singleton<DungeonRushManager>.GetInstance().WantDecCutTask();
    }

    //显示扫荡设置
    private void ShowSetting()
    {
        // The rushing panel is hidden first, so later countdown ticks fall into FlushCountDown's
        // inactive-panel check and write nothing.
        if (null != mParentRushingPanel)
        {
            mParentRushingPanel.SetActive(false);
        }
        
        if (null == mParentSettingPabel)
        {
            return;
        }

        if (!mParentSettingPabel.activeSelf)
        {
            mParentSettingPabel.SetActive(true);
        }

        // Costs are recomputed on every show, since the count or the player's money may have
        // changed while hidden.
        FlushTotalTask();
    }

    //显示进行中窗口
    private void ShowRushing()
    {
        if (null != mParentSettingPabel)
        {
            mParentSettingPabel.SetActive(false);
        }

        if (null == mParentRushingPanel )
        {
            return;
        }

        if (!mParentRushingPanel.activeSelf)
        {
            mParentRushingPanel.SetActive(true);
        }

        // Refills the totals and restarts the countdown, so reopening the panel mid-run shows
        // current values.
        ResumeRusingInfo();
    }

    //恢复进行中显示信息
    private void ResumeRusingInfo()
    {
        if (null != mLabObtainMoney)
        {
            // The number is followed by rich-label icon markup; the same suffixes are used in
            // OnDunRushFinish and FlushTotalTask.
            mLabObtainMoney.text = Singleton<DungeonRushManager>.GetInstance().GetObtainedUnBoundMoney().ToString()+"<I=1,30,30>#item_1:tongqian</I>";
        }
        if ( null!=mLabObtainZq)
        {
            mLabObtainZq.text = Singleton<DungeonRushManager>.GetInstance().GetObtainedZq().ToString() + "<I=1,30,30>#item_1:zhenqi_s</I>";
        }

        if ( null != mLabObtainExp)
        {
            mLabObtainExp.text = Singleton<DungeonRushManager>.GetInstance().GetObtainedExp().ToString();
        }

        //客户端时间预显示取消
        if (null != mClinetCountDownInfo)
        {
            // Dropping the old countdown first keeps a second one from writing to the same label.
            Singleton<CountDownManager>.GetInstance().CancleCountDown(ref mClinetCountDownInfo);
            mClinetCountDownInfo = null;
        }
        //客户端时间预显示注册
        DungeonRushManager.SDunRushStart rushStart = Singleton<DungeonRushManager>.GetInstance().GetDunRushStart();
        // With no cost time no countdown is started and the remaining-time label keeps its
        // previous text.
        if (rushStart.costTime <= 0)
        {
            return;
        }
        // Remaining = cost time minus time elapsed since the run's start. Example: start at 100 s,
        // cost 60 s, now 130 s gives 60 - 30 = 30 s. If more than the cost time has passed, the
        // negative value is passed on unchanged.
        float spaceTime = Time.realtimeSinceStartup - rushStart.mcStartTime;
        spaceTime = rushStart.costTime - spaceTime;
        mClinetCountDownInfo = Singleton<CountDownManager>.GetInstance().RegisterCountDown(spaceTime, FlushCountDown,
            null, CountDownManager.TimeChangeType.Second, 0f, CountDownManager.TimeType.GameClientTime);
    }

    /// <summary>
    /// Entry point for the setting callback and OnShow; the manager's IsRushing alone decides which
    /// view is shown.
    /// </summary>
    private void OnDunRushSetting()
    {
        bool bRushing = Singleton<DungeonRushManager>.GetInstance().IsRushing();
        if (bRushing)
        {
            ShowRushing();
        }
        else
        {
            ShowSetting();
        }
    }

    //收到副本开始消息，界面状态显示
    private void OnDunBegin()
    {
        // A new sweep wipes the previous log before the rushing view is shown.
        if (null != mLabRushLog)
        {
            mLabRushLog.text = string.Empty;
        }
        ShowRushing();
    }

    private void OnDunRushStart()
    {
        if (null != mLabRushLog)
        {
            if (string.IsNullOrEmpty(mStaticStrDunBegin))
            {
                mStaticStrDunBegin = StringManagerParser.instance().GetStaticStringVal("dun_rushing_log");
            }
            mStrBuilder.Length = 0;
            // The log names the run about to start, so it uses the finished count plus one: with 2
            // runs done the entry is formatted with 3.
            int curTimes = Singleton<DungeonRushManager>.GetInstance().GetRushedTimes();
            curTimes += 1;
            mStrBuilder.AppendFormat(mStaticStrDunBegin,curTimes);
            mLabRushLog.AddText(mStrBuilder.ToString());
            mLabRushLog.Move2End();
        }

        if (null != mLabRushedTimes)
        {
            int totalCount = Singleton<DungeonRushManager>.GetInstance().GetTotalTaskCount();
            int nRushedTimes = Singleton<DungeonRushManager>.GetInstance().GetRushedTimes();
            // Updated only when a total exists and is not exceeded, e.g. 5 of 10 shows "5/10";
            // otherwise the label keeps its last text.
            if (totalCount >= nRushedTimes && totalCount > 0)
            {
                mLabRushedTimes.text = string.Format("{0}/{1}", nRushedTimes, totalCount);
            }
        }

        //客户端时间预显示取消
        if (null != mClinetCountDownInfo)
        {
            Singleton<CountDownManager>.GetInstance().CancleCountDown(ref mClinetCountDownInfo);
            mClinetCountDownInfo = null;
        }
        //客户端时间预显示注册
        DungeonRushManager.SDunRushStart rushStart = Singleton<DungeonRushManager>.GetInstance().GetDunRushStart();
        if (rushStart.costTime <= 0)
        {
            return;
        }
        float spaceTime = Time.realtimeSinceStartup - rushStart.mcStartTime;
        spaceTime = rushStart.costTime - spaceTime;
	   // Same countdown restart as in ResumeRusingInfo, now for the run that just started.
	   mClinetCountDownInfo = Singleton<CountDownManager>.GetInstance().RegisterCountDown(spaceTime,FlushCountDown,
            null, CountDownManager.TimeChangeType.Second, 0f, CountDownManager.TimeType.GameClientTime);

    }

    private void OnDunRushFinish()
    {
        if (null != mLabRushedTimes)
        {            
            int totalCount = Singleton<DungeonRushManager>.GetInstance().GetTotalTaskCount();
            int nRushedTimes = Singleton<DungeonRushManager>.GetInstance().GetRushedTimes();
            // Without a total only the finished count is shown, e.g. "4"; with a total of 10 it is
            // "4/10".
            mLabRushedTimes.text = totalCount > 0 ? string.Format("{0}/{1}", nRushedTimes, totalCount) : nRushedTimes.ToString();
        }
        DungeonRushManager.SDunRushFinish rushFinish = Singleton<DungeonRushManager>.GetInstance().GetDunRushFinish();
        if (null != mLabRushLog)
        {
            mStrBuilder.Length = 0;
            // At most 20 loot entries are written even if lootCount is larger; entries with no
            // item sheet or a quality of zero or less are skipped.
            for (int index = 0; index < rushFinish.lootCount && index < 20; index++)
            {
                DungeonRushManager.SLootItem lootItem = rushFinish.curLootList[index];
                if (null == lootItem.itemSheet || lootItem.quality <= 0)
                {
                    continue;
                }
                // Each item goes on its own line as markup built from the sheet ID, a TipNameLv
                // style chosen by itemClassValue, the name between the LeftMB and RightMB strings,
                // and "×" followed by quality.
                mStrBuilder.AppendFormat("\n<A=0><E=43, {0}><S=TipNameLv{1}>{2}{3}{4}</S></E>×{5}</A> ",
                                        lootItem.itemSheet.sheetID.GetSheetID(),
                                        lootItem.itemSheet.itemClassValue,
                                        StringManagerParser.instance().GetStaticStringVal("LeftMB"),
                                        lootItem.itemSheet.m_Name,
                                        StringManagerParser.instance().GetStaticStringVal("RightMB"),
                                        lootItem.quality);
            }

            if (string.IsNullOrEmpty(mStaticStrDunFinish))
            {
                mStaticStrDunFinish = StringManagerParser.instance().GetStaticStringVal("dun_finish");
            }

            // The finish line, formatted with the finished count, follows the loot lines and the
            // whole block is added as one AddText call.
            mStrBuilder.AppendFormat(mStaticStrDunFinish, Singleton<DungeonRushManager>.GetInstance().GetRushedTimes());
            mLabRushLog.AddText(mStrBuilder.ToString());
            mLabRushLog.Move2End();
        }

        if (null != mLabObtainMoney)
        {
            mLabObtainMoney.text = Singleton<DungeonRushManager>.GetInstance().GetObtainedUnBoundMoney().ToString() + "<I=1,30,30>#item_1:tongqian</I>";
        }
        if (null != mLabObtainZq)
        {
            mLabObtainZq.text = Singleton<DungeonRushManager>.GetInstance().GetObtainedZq().ToString() + "<I=1,30,30>#item_1:zhenqi_s</I>";
        }
        if (null != mLabObtainExp)
        {
            mLabObtainExp.text = Singleton<DungeonRushManager>.GetInstance().GetObtainedExp().ToString();
        }
    }

    private void OnDunRushEnd()
    {
        // Only writes a zero remaining time; the countdown handle is left as it is.
        FlushCountDown(0.0f);
    }

    private void OnDunRushStop()
    {
        //取消客户端时间预显示
        if (null != mClinetCountDownInfo)
        {
            Singleton<CountDownManager>.GetInstance().CancleCountDown(ref mClinetCountDownInfo);
            mClinetCountDownInfo = null;
        }

        if (null != mLabRushLog)
        {
            if (string.IsNullOrEmpty(mStaticStrDunStop))
            {
                mStaticStrDunStop = StringManagerParser.instance().GetStaticStringVal("dun_stop");
            }
            // The stop text is appended to the label's text directly rather than through AddText.
            mLabRushLog.text += "\n";
            mLabRushLog.text += mStaticStrDunStop;
            // A nonzero code adds a second line looked up by key "dun_stop_code" plus the code,
            // e.g. code 3 reads "dun_stop_code3", shown in the TextDecrease style.
            if (Singleton<DungeonRushManager>.GetInstance().GetDunRushStop().mStopCode != 0)
            {
                mLabRushLog.text += "\n";
                string codeString = StringManagerParser.instance().GetStaticStringVal("dun_stop_code" + Singleton<DungeonRushManager>.GetInstance().GetDunRushStop().mStopCode.ToString());
                mLabRushLog.text += string.Format("<S=TextDecrease>{0}</S>", codeString);
            }
            mLabRushLog.Move2End();
        }
		FlushCountDown (0.0f);
    }

    private void OnDunRushOrderConfirm()
    {
        // A confirmed change to the count only needs the settings figures redrawn.
        FlushTotalTask();
    }

    //刷新总任务显示
    private void FlushTotalTask()
    {
        // Every cost is a per-run value from the manager's setting multiplied by the run count.
        int totalTaskCount = Singleton<DungeonRushManager>.GetInstance().GetTotalTaskCount();
        DungeonRushManager.SDunRushSetting rushSetting = Singleton<DungeonRushManager>.GetInstance().GetDunRushSetting();
        if (null != mLabWantRushTime)
        {
            mLabWantRushTime.text = totalTaskCount.ToString();
        }
        if (null != mLabCostMoney)
        {

            // Example: 50 money per run with 4 runs shows 200.
            int costMoney = rushSetting.costMoney*totalTaskCount;
            mLabCostMoney.text = costMoney.ToString()+ "<I=1,30,30>#item_1:tongqian</I>";
            // White is set on every call, so the label goes back from red once the player has
            // enough money again.
            mLabCostMoney.color = Color.white;
            int currUnboundMoney = Singleton<MoneyManger>.GetInstance().GetMoneyValue(T3MoneyType.UNBOUND_MONEY);
            // Compared against unbound money only; less than the total cost turns the label red.
            if (currUnboundMoney < costMoney)
            {
                //提示钱不够
                mLabCostMoney.color = Color.red;
            }
        }
        if (null != mLabCostTime)
        {
            // Per-run seconds times count, formatted by CountDownManager's second/minute/hour
            // helper.
            mLabCostTime.text = Singleton<CountDownManager>.GetInstance().GetSecondMinuteHourStr(rushSetting.costTime* totalTaskCount);
        }
        if (null != mLabCostEnergy)
        {
            mLabCostEnergy.text = (rushSetting.costEnergy * totalTaskCount).ToString();
        }
    }

    private void FlushCountDown(float remainTime)
    {
        // Ticks or zero writes that arrive while the rushing panel is missing or hidden are
        // ignored.
        if (null == mParentRushingPanel || !mParentRushingPanel.activeSelf)
        {
            return;
        }

        if (null == mLabRemainTime)
        {
            return;
        }
        mLabRemainTime.text = Singleton<CountDownManager>.GetInstance().GetSecondMinuteHourStr(remainTime);
    }
}
