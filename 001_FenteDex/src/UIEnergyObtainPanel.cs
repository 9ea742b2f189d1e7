/*
 * Drives the energy panel. It shows the VIP level, the current/max energy bar, the remaining
 * energy purchases and their price, and two countdowns taken from the local clock. Awake resolves
 * every widget by child path, wires the buttons and subscribes five event handlers. OnRemove
 * undoes those subscriptions. OnShow fills all fields from the user entity and restarts the
 * one-second tick. After that, each event handler refreshes only its own fields, and Update moves
 * both countdowns on once per elapsed second. Buying goes through VItemManager.WantConsume, which
 * is given ConfirmBuyEnergy to send the fill-energy request.
 */
using System;
using Common;
using FenteDex;
using GalsaTix;
using UnityEngine;

class UIEnergyObtainPanel : GameUIPanelBase
{
    private UILabel mVipLevelLabel;
    private UILabel mEnergyValueLabel;
    private UILabel mBuyEnergyTimesLabel;

    private ExUIRichLabel mBuyEnergyPriceLabel;
    private ExUIRichLabel mAutoRepondLabel;
    private ExUIRichLabel mAutoFillUpLabel;

    private ExUIProgressBar mEnergyBar;

    private ExUIButton mBuyEnergyBtn;

    /// <summary>
    /// Accumulates frame time so the countdown labels change once per second rather than every
    /// frame.
    /// </summary>
    private float mTotalTime = 0;

    /// <summary>
    /// Seconds left until the next five-minute mark on the clock, set by GetTime and reduced in
    /// UpdateAutoRepond.
    /// </summary>
    private float autoTime;
    /// <summary>
    /// Seconds left until the next 23:00:00 local time, set by GetTime and reduced in
    /// UpdateAutoFillUpLabel.
    /// </summary>
    private float remainTime;

    void Awake()
    {
        GameUIManager.SetUILayer(gameObject, UILayerLevel.Level_1);

        GameObject window = ObjectCommon.GetChild(gameObject, "Anchor/Window");
        ExUIButton closeBtn = ObjectCommon.GetChildComponent<ExUIButton>(window, "lv1/bquit");
        if (closeBtn != null)
            closeBtn.OnButtonClick = OnCloseBtnClick;

        mVipLevelLabel = ObjectCommon.GetChildComponent<UILabel>(window, "lv1/l1");
        mEnergyBar = ObjectCommon.GetChildComponent<ExUIProgressBar>(window, "lv1/pb2");
        mEnergyValueLabel = ObjectCommon.GetChildComponent<UILabel>(window, "lv1/pb2/l1");

        mBuyEnergyTimesLabel = ObjectCommon.GetChildComponent<UILabel>(window, "lv1/l3");

        mBuyEnergyPriceLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(window, "lv2/sv/ExUIGrid/it0/rl1");

        mAutoRepondLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(window, "lv2/sv/ExUIGrid/it3/rl1");
        mAutoFillUpLabel = ObjectCommon.GetChildComponent<ExUIRichLabel>(window, "lv2/sv/ExUIGrid/it4/rl1");

        mBuyEnergyBtn = ObjectCommon.GetChildComponent<ExUIButton>(window, "lv2/sv/ExUIGrid/it0/b1");
        if (mBuyEnergyBtn != null)
            mBuyEnergyBtn.OnButtonClick = BuyUseEnergy;

        //暂时取消该功能
        ExUIButton shareBtn = ObjectCommon.GetChildComponent<ExUIButton>(window, "lv2/sv/ExUIGrid/it1/b1");
        if (shareBtn != null)
            shareBtn.disable = true;

        ExUIButton dailyBtn = ObjectCommon.GetChildComponent<ExUIButton>(window, "lv2/sv/ExUIGrid/it2/b1");
        if (dailyBtn != null)
            dailyBtn.OnButtonClick = OnButtonDailyClicked;

        ClientEventManager.GetInstance().AddProcessFunction(GameEventID.GEEnergyChanged, OnEnergyChanged);
        ClientEventManager.GetInstance().AddProcessFunction(GameEventID.GEVipLevelChanged, OnVipLevelChanged);
        ClientEventManager.GetInstance().AddProcessFunction(GameEventID.GEBugEnergyTimesChanged, OnBugEnergyTimesChanged);
        ClientEventManager.GetInstance().AddProcessFunction(GameEventID.GEBugEnergyPriceChanged, OnBugEnergyPriceChanged);
        ClientEventManager.GetInstance().AddProcessFunction(GameEventID.GEAddEnergy, OnEnergyAdd);
    }

    public override void OnShow()
    {
        UserEntity player = Singleton<EntityManager>.GetInstance().GetUserEntity();
        if (player != null)
        {
            if (mVipLevelLabel != null)
                mVipLevelLabel.text = "VIP" + player.GetVipLevelValue();

            if (mEnergyBar != null)
                mEnergyBar.sliderValue = (float)player.GetEnergy() / player.GetMaxEnergy();

            if (mEnergyValueLabel != null)
                mEnergyValueLabel.text = string.Format("{0}/{1}", player.GetEnergy(), player.GetMaxEnergy());

            if (mBuyEnergyTimesLabel != null)
                mBuyEnergyTimesLabel.text = player.GetBuyEnergyTimes() + " " + StringManagerParser.instance().GetStaticStringVal("Times");

            if (mBuyEnergyPriceLabel != null)
                mBuyEnergyPriceLabel.text = player.GetBuyEnergyPrice() + "<I=1,30,30>#item_1:red</I>";

            // GetTime must run before the two countdown labels below, because they format autoTime
            // and remainTime.
            GetTime();

            if (mAutoRepondLabel != null)
                mAutoRepondLabel.text = string.Format("<S=TextGreen>{0}</S>", Singleton<CountDownManager>.GetInstance().GetSecondMinuteStr(autoTime)) + StringManagerParser.instance().GetStaticStringVal("FiveAuto");
            if (mAutoFillUpLabel != null)
                mAutoFillUpLabel.text = string.Format("<S=TextGreen>{0}</S>", Singleton<CountDownManager>.GetInstance().GetSecondMinuteHourStr(remainTime)) + StringManagerParser.instance().GetStaticStringVal("AutoFillUp");

            // The buy button is only enabled while the remaining purchase count is positive.
            if (player.GetBuyEnergyTimes() <= 0)
            {
                if (mBuyEnergyBtn != null) mBuyEnergyBtn.disable = true;
            }
            else
            {
                if (mBuyEnergyBtn != null) mBuyEnergyBtn.disable = false;
            }

            // Restarting the accumulator makes the first countdown tick come a full second after
            // the panel is shown.
            mTotalTime = 0;
        }
    }

    public override void OnClose()
    {

    }

    void Update()
    {
        mTotalTime += Time.deltaTime;
        if (mTotalTime > 1)
        {
            // Subtracting one instead of zeroing keeps the fractional excess, e.g. 1.03 becomes
            // 0.03, so ticks do not drift.
            mTotalTime -= 1.0f;
            if (mAutoRepondLabel != null)
            {
                UpdateAutoRepond();
                UpdateAutoFillUpLabel();
            }
        }
    }

    /// <summary>
    /// Splits the current "HH:mm:ss" time into fields. Example for autoTime at 10:07:20: 7 % 5 = 2,
    /// so (4 - 2) * 60 + (60 - 20) = 160 s, which is the time to 10:10:00. At an exact five-minute
    /// mark the result is a full 300 s. For remainTime, 82800 is 23 * 3600 and 86400 is a day. At
    /// 22:00:00 (79200) it gives 3600. At 23:30:00 (84600) it gives 1800 + 82800 = 84600, which
    /// counts to 23:00 of the next day.
    /// </summary>
    private void GetTime()
    {
        string strtime = DateTime.Now.ToString("HH:mm:ss");
        string[] h_m_s = strtime.Split(':');
        autoTime = (4 - (int.Parse(h_m_s[1]) % 5)) * 60 + (60 - int.Parse(h_m_s[2]));
        float _time = int.Parse(h_m_s[0]) * 3600 + int.Parse(h_m_s[1]) * 60 + int.Parse(h_m_s[2]);
        if (_time > 82800)
        {
            remainTime = (86400 - _time) + 82800;
        }
        else
        {
            remainTime = 82800 - _time;
        }
    }

    private void UpdateAutoFillUpLabel()
    {
        remainTime--;
        // Once the countdown passes below zero, GetTime resynchronises both countdowns from the
        // clock, not just this one.
        if (remainTime < 0)
        {
            GetTime();
        }
        mAutoFillUpLabel.text = string.Format("<S=TextGreen>{0}</S>", Singleton<CountDownManager>.GetInstance().GetSecondMinuteHourStr(remainTime)) + StringManagerParser.instance().GetStaticStringVal("AutoFillUp");
    }

    private void UpdateAutoRepond()
    {
        autoTime--;
        if (autoTime < 0)
        {
            // Same resync as in UpdateAutoFillUpLabel; calling GetTime here also resets
            // remainTime.
            GetTime();
        }
        mAutoRepondLabel.text = string.Format("<S=TextGreen>{0}</S>", Singleton<CountDownManager>.GetInstance().GetSecondMinuteStr(autoTime)) + StringManagerParser.instance().GetStaticStringVal("FiveAuto");
    }
    public override void OnRemove()
    {
        mVipLevelLabel = null;
        // Removes the same five handlers Awake registered, with the same event ids.
        ClientEventManager.GetInstance().RemoveProcessFunction(GameEventID.GEEnergyChanged, OnEnergyChanged);
        ClientEventManager.GetInstance().RemoveProcessFunction(GameEventID.GEVipLevelChanged, OnVipLevelChanged);
        ClientEventManager.GetInstance().RemoveProcessFunction(GameEventID.GEBugEnergyTimesChanged, OnBugEnergyTimesChanged);
        ClientEventManager.GetInstance().RemoveProcessFunction(GameEventID.GEBugEnergyPriceChanged, OnBugEnergyPriceChanged);
        ClientEventManager.GetInstance().RemoveProcessFunction(GameEventID.GEAddEnergy, OnEnergyAdd);
    }

    private void OnCloseBtnClick()
    {
        GameUIManager.instance.ShowWindow("PGP_GainPower", false);
    }

    /// <summary>
    /// Passed to WantConsume as the callback, so the fill request is sent only through that call's
    /// confirmation path.
    /// </summary>
    private void ConfirmBuyEnergy()
    {
        T3MsgHandle.MsgEntity.FillEnergy();
    }

    private void BuyUseEnergy()
    {
        UserEntity player = Singleton<EntityManager>.GetInstance().GetUserEntity();
        // Does nothing without a user entity. The current purchase price is read at click time,
        // not from the label.
        if (player != null)
            Singleton<VItemManager>.GetInstance().WantConsume(TConsumeFunction.EnergyValue, player.GetBuyEnergyPrice(), ConfirmBuyEnergy);
    }

    private void OnButtonDailyClicked()
    {
        // The activity window opens only when the Daily window check passes. Otherwise the
        // "FUNC_NOTOPEN" message is shown and the method returns.
        if (!Singleton<UIController>.GetInstance().IsWindowOpened(Window.Daily))
        {

            RSingleton<MessageCodeMgr>.GetInstance().ShowMessage("FUNC_NOTOPEN"); return;
        }
        GameUIManager.instance.ShowWindow("PAT_Activity");
    }

    /// <summary>
    /// Refreshes only the energy bar and value label, using the same ratio and "current/max" format
    /// as OnShow.
    /// </summary>
    private void OnEnergyChanged(ClientEvent eve)
    {
        UserEntity player = Singleton<EntityManager>.GetInstance().GetUserEntity();
        if (player != null)
        {
            if (mEnergyBar != null)
                mEnergyBar.sliderValue = (float)player.GetEnergy() / player.GetMaxEnergy();

            if (mEnergyValueLabel != null)
                mEnergyValueLabel.text = string.Format("{0}/{1}", player.GetEnergy(), player.GetMaxEnergy());
        }
    }

    private void OnVipLevelChanged(ClientEvent eve)
    {
        UserEntity player = Singleton<EntityManager>.GetInstance().GetUserEntity();
        if (player != null)
        {
            if (mVipLevelLabel != null)
                mVipLevelLabel.text = "VIP" + player.GetVipLevelValue();
        }
    }

    private void OnBugEnergyTimesChanged(ClientEvent eve)
    {
        UserEntity player = Singleton<EntityManager>.GetInstance().GetUserEntity();
        if (player != null)
        {
            if (mBuyEnergyTimesLabel != null)
                mBuyEnergyTimesLabel.text = player.GetBuyEnergyTimes() + " " + StringManagerParser.instance().GetStaticStringVal("Times");

            // Uses the same enable rule as OnShow, so the button follows the purchase count while
            // the panel is open.
            if (player.GetBuyEnergyTimes() <= 0)
            {
                if (mBuyEnergyBtn != null) mBuyEnergyBtn.disable = true;
            }
            else
            {
                if (mBuyEnergyBtn != null) mBuyEnergyBtn.disable = false;
            }
        }
    }

    private void OnBugEnergyPriceChanged(ClientEvent eve)
    {
        UserEntity player = Singleton<EntityManager>.GetInstance().GetUserEntity();
        if (player != null && mBuyEnergyPriceLabel != null)
        {
            // A price of zero or less replaces the price text with the literal "not Vip".
            if (player.GetBuyEnergyPrice() > 0)
            {
                mBuyEnergyPriceLabel.text = player.GetBuyEnergyPrice() + "<I=1,30,30>#item_1:red</I>";
            }
            else
            {
                mBuyEnergyPriceLabel.text = "not Vip";
            }
        }
    }

    /// <summary>
    /// Ignores a null event. Otherwise it reads a source code from parameter 0.
    /// </summary>
    private void OnEnergyAdd(ClientEvent eve)
    {
        if (eve == null)
            return;

        UInt32 source = 0xFFFFFFFF;
        eve.GetParameter<UInt32>(ref source, 0);
        if (source == 0)
        {
        }
        else if (source == 1)
        {
        }
    }
}
