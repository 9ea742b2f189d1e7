/*
 * Shows live dungeon stats, with a layout chosen by the platform setting. On K7, Awake binds the
 * kill count, the time and four party name and damage rows, wires the leave button, and subscribes
 * to stat-changed and dynamic-time-clear events; FlushData rewrites the rows on each stat change.
 * On other platforms, Awake binds only a remaining-time label, a dynamic-time label and an extra
 * object. Update refreshes the bound time labels once per second from DungeonStatistics and turns
 * them red when little time is left. OnRemove drops the event subscriptions.
 */
using System.Text;
using UnityEngine;
using FenteDex;


class DungeonStatPanel : GameUIPanelBase
{
    private UILabel mStatCreatureKilled;
    private UILabel mStatTime;
    private UILabel mStatTimeDyn;
    private ExUIButton mRightTopButton;
    private GameObject mWindow;
    private GameObject mHideObj;

    private UILabel[] mStatName = new UILabel[4];
    private UILabel[] mStatDamage = new UILabel[4];
    private UILabel[] mStatDamagePercent = new UILabel[4];

    /// <summary>
    /// Seconds gathered since the last time-label refresh. OnShow and each refresh reset it.
    /// </summary>
    private float mSecTime = 0;
    private StringBuilder mStrbuilder = new StringBuilder(32);
    /// <summary>
    /// Label colours read in Awake and restored once the time is no longer low. On K7 they are not
    /// read and stay white.
    /// </summary>
    private Color mOriginalColor = Color.white;
    private Color mOriginalColorDyn = Color.white;

    public void Awake()
    {
        if (xyjClient.Setting.Platform == xyj.PlatformType.K7)
        {
            mWindow = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);

            mStatCreatureKilled = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv1/l7");
            mStatTime = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv1/l8");

            mStatName[0] = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv1/l2");
            mStatName[1] = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv1/l3");
            mStatName[2] = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv1/l4");
            mStatName[3] = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv1/l5");

            mStatDamage[0] = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv1/l10");
            mStatDamage[1] = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv1/l11");
            mStatDamage[2] = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv1/l12");
            mStatDamage[3] = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv1/l13");

            mStatDamagePercent[0] = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv1/l14");
            mStatDamagePercent[1] = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv1/l15");
            mStatDamagePercent[2] = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv1/l16");
            mStatDamagePercent[3] = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv1/l17");

            ExUIButton uiBtn = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "lv0");
            uiBtn.OnButtonClick = OnLeaveDungeon;

            uiBtn = ObjectCommon.GetChildComponent<ExUIButton>(mWindow, "lv2");
            if (null != uiBtn)
            {
                // The lv2 button stays visible but disabled.
                uiBtn.disable = true;
            }

            // These subscriptions are made only in the K7 branch, while OnRemove removes both on
            // every platform.
            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEUIDungeonStatChanged, OnStatInfoChaneged);

            RealSingleton<ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.GEFBTimeDyn_Clear, OnFBTimeDyn_Clear);
        }
        else
        {
            mStatTime = ObjectCommon.GetChildComponent<UILabel>(gameObject, "Anchor/Window/l8");
            if (mStatTime != null)
                mOriginalColor = mStatTime.color;

            mHideObj = ObjectCommon.GetChild(gameObject, "Anchor/Window/not", true);

            mStatTimeDyn = ObjectCommon.GetChildComponent<UILabel>(gameObject, "Anchor/Window/l8test");
            if (mStatTimeDyn != null)
                mOriginalColorDyn = mStatTimeDyn.color;
        }
    }

    void OnStatInfoChaneged(ClientEvent eve)
    {
        FlushData();
    }

    void OnFBTimeDyn_Clear(ClientEvent eve)
    {
        if (eve == null)
            return;

        if (mStatTimeDyn != null)
            mStatTimeDyn.text = string.Empty;
    }

    void FlushData()
    {
        // Nothing is refreshed outside a running dungeon, so the rows keep their previous text.
        if (!FenteDex.Singleton<FenteDex.DungeonManager>.GetInstance().DungeonPlaying())
        {
            return;
        }

        FenteDex.DungeonStatistics statistics = FenteDex.Singleton<FenteDex.DungeonManager>.GetInstance().GetStatistics();

        mStatCreatureKilled.text = statistics.GetKilledDesc();

        string strCharName = null;
        string strCharPostion = null;
        string strCharJob = null;

        // For each of the four rows, the name, position and job are joined into the name label.
        // The damage and percentage labels are blanked every time.
        for (uint i = 0; i < 4; ++i)
        {
            statistics.GetDamageDesc(out strCharName, out strCharPostion, out strCharJob, i);
            mStatName[i].text = strCharName + strCharPostion + strCharJob;
            mStatDamage[i].text = string.Empty;
            mStatDamagePercent[i].text = string.Empty;
        }
    }

    void OnLeaveDungeon()
    {
        FenteDex.Singleton<FenteDex.DungeonManager>.Instance.ShowLeaveDungeonTip();
    }

    public override void OnShow()
    {
        if (!FenteDex.Singleton<FenteDex.DungeonManager>.GetInstance().DungeonPlaying())
        {
            return;
        }

        // K7 fills the stat rows. Other platforms hide the extra object and blank both time labels
        // before the first refresh below.
        if (xyjClient.Setting.Platform == xyj.PlatformType.K7)
        {
            FlushData();
        }
        else
        {
            if(mHideObj != null)
            {
                mHideObj.SetActive(false);
            }

            if (mStatTime != null)
            {
                mStatTime.text = string.Empty;
            }

            if (mStatTimeDyn != null)
            {
                mStatTimeDyn.text = string.Empty;
            }
        }

        // Restarting the second counter and refreshing here shows the time at once, instead of up
        // to a second later.
        mSecTime = 0.0f;

        if (mStatTime != null)
        {
            this.UpdateLabelTime();
        }

        if (mStatTimeDyn != null)
        {
            this.UpdateLabelTimeDyn();
        }
    }

    public override void OnClose()
    {

    }

    public override void OnRemove()
    {
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GEUIDungeonStatChanged, OnStatInfoChaneged);
        RealSingleton<ClientEventManager>.GetInstance().RemoveProcessFunction(Common.GameEventID.GEFBTimeDyn_Clear, OnFBTimeDyn_Clear);

        mStrbuilder.Length = 0;
        mStrbuilder = null;
        mStatTime = null;
        mHideObj = null;
        mStatTimeDyn = null;
    }

    void Update()
    {
        mSecTime += Time.deltaTime;

        // Resetting to zero instead of subtracting one drops the excess, so refreshes fall
        // slightly after whole seconds.
        if (mSecTime >= 1.0f)
        {
            mSecTime = 0.0f;

            this.UpdateLabelTime();
            this.UpdateLabelTimeDyn();
        }
    }

    private void UpdateLabelTime()
    {
        if (mStatTime != null)
        {
            // Rounding up means 59.2 seconds left shows as 60, which already counts as low (60 or
            // less) and turns the label red.
            float usedSeconds = Mathf.Ceil(FenteDex.Singleton<FenteDex.DungeonManager>.GetInstance().GetStatistics().GetTimeRemaining());
            if (usedSeconds <= 60.0f)
            {
                mStatTime.color = Color.red;
            }
            else
            {
                mStatTime.color = this.mOriginalColor;
            }
            mStatTime.text = FenteDex.Singleton<CountDownManager>.GetInstance().GetSecondMinuteStr(usedSeconds);
        }
    }

    private void UpdateLabelTimeDyn()
    {
        if (mStatTimeDyn != null)
        {
            float usedSeconds = Mathf.Ceil(FenteDex.Singleton<FenteDex.DungeonManager>.GetInstance().GetStatistics().GetTimeDynRemaining());
            // The dynamic timer turns red at ten seconds or less after rounding up.
            if (usedSeconds <= 10.0f)
            {
                mStatTimeDyn.color = Color.red;
            }
            else
            {
                mStatTimeDyn.color = this.mOriginalColorDyn;
            }
            mStatTimeDyn.text = FenteDex.Singleton<CountDownManager>.GetInstance().GetSecondMinuteStr(usedSeconds);

            // At zero or below, the label object is deactivated. It is reactivated on the first
            // refresh that finds time left again.
            if (usedSeconds <= 0.0f)
            {
                mStatTimeDyn.gameObject.SetActive(false);
            }
            else
            {
                mStatTimeDyn.gameObject.SetActive(true);
            }
        }
    }
}
