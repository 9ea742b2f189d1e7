/*
 * Shows the dungeon result screen: clear time, damage, experience lines, two rows of up to five
 * star sprites and one of five overall star-rank groups. Awake caches the labels and sprites under
 * Anchor/Window and hooks the reward button's click and hover. OnShow reads DungeonStatistics from
 * DungeonManager, fills the widgets, restarts their tween animations, and hides the main,
 * equipment-suggestion and statistics windows. If no dungeon is running, it instead posts a
 * GEShowWindow event for "PCC_Calculate". Clicking the reward button hides "PCC_Calculate" and
 * shows "PRW_Reward". An exception while filling is logged as a warning, and the rest of OnShow is
 * skipped.
 */
using System;
using System.Text;
using UnityEngine;

class DungeonScorePanel : GameUIPanelBase
{
    private const int UI_LABLE_NUM = 10;

    private UILabel mUsedTime;
    private UILabel mDamage;

    /// <summary>
    /// Six experience labels, x2/l1 to x2/l6. OnShow writes only indexes 0 and 5.
    /// </summary>
    private UILabel[] mExp = new UILabel[6];
    private UILabel mTotalExp;
    /// <summary>
    /// Star sprites by row and column. Awake fills only rows 0 and 1, and OnShow reads only those
    /// two rows.
    /// </summary>
    private UISlicedSprite[,] mStarLevel = new UISlicedSprite[3, 5];
    /// <summary>
    /// One object per overall star rank, xx1 to xx5. OnShow activates only the one matching
    /// StarLevel.
    /// </summary>
    private GameObject[] mStartShow = new GameObject[5];

    private GameObject mRewardBtn;
    private GameObject mBtnHoverAnim;
    private GameObject mBtnNormalIcon;
    private GameObject mWindow;

    private StringBuilder mSB = new StringBuilder();

    public override void OnRemove()
    {
        mUsedTime       = null;
        mDamage         = null;
        mExp            = null;
        mTotalExp       = null;
        mStarLevel      = null;
        mStartShow      = null;
        mRewardBtn      = null;
        mBtnHoverAnim   = null;
        mBtnNormalIcon  = null;
        mSB.Length      = 0;
        mSB             = null;
        mWindow         = null;
    }

    public void Awake()
    {
        mWindow = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);

        mUsedTime = ObjectCommon.GetChildComponent<UILabel>(mWindow, "l2");

        mDamage = ObjectCommon.GetChildComponent<UILabel>(mWindow, "l1");

        mExp[0] = ObjectCommon.GetChildComponent<UILabel>(mWindow, "x2/l1");
        mExp[1] = ObjectCommon.GetChildComponent<UILabel>(mWindow, "x2/l2");
        mExp[2] = ObjectCommon.GetChildComponent<UILabel>(mWindow, "x2/l3");
        mExp[3] = ObjectCommon.GetChildComponent<UILabel>(mWindow, "x2/l4");
        mExp[4] = ObjectCommon.GetChildComponent<UILabel>(mWindow, "x2/l5");
        mExp[5] = ObjectCommon.GetChildComponent<UILabel>(mWindow, "x2/l6");

        mTotalExp = ObjectCommon.GetChildComponent<UILabel>(mWindow, "x2/l7");

        for (int i = 0; i < 2; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                // Row i, column j maps to child x1/ss(i*5+j+1), so row 0 uses ss1 to ss5 and row 1
                // uses ss6 to ss10. For example, i=1 and j=2 gives ss8.
                int index = i * 5 + j + 1;

                mSB.Length = 0;
                mSB.AppendFormat("x1/ss{0}", index);

                mStarLevel[i, j] = ObjectCommon.GetChildComponent<UISlicedSprite>(mWindow, mSB.ToString());
            }
        }

        mStartShow[0] = ObjectCommon.GetChild(mWindow, "xx1", true);
        mStartShow[1] = ObjectCommon.GetChild(mWindow, "xx2", true);
        mStartShow[2] = ObjectCommon.GetChild(mWindow, "xx3", true);
        mStartShow[3] = ObjectCommon.GetChild(mWindow, "xx4", true);
        mStartShow[4] = ObjectCommon.GetChild(mWindow, "xx5", true);

        mRewardBtn = ObjectCommon.GetChild(mWindow, "b1", true);
        UIEventListener uiListener = UIEventListener.Get(mRewardBtn);
        uiListener.onClick = OnRewardBtnClick;
        // Hover swaps the button between its ss2 animation child and its ss1 icon child.
        uiListener.onHover = OnRewardBtnHover;

        mBtnHoverAnim = ObjectCommon.GetChild(mRewardBtn, "ss2", true);
        mBtnNormalIcon = ObjectCommon.GetChild(mRewardBtn, "ss1", true);
    }

    public override void OnClose()
    {

    }

    public override void OnShow()
    {
        try
        {
            // Outside a running dungeon, the panel fills nothing. It posts an event asking for
            // "PCC_Calculate" to be shown instead.
            if (!FenteDex.Singleton<FenteDex.DungeonManager>.GetInstance().DungeonPlaying())
            {
                ClientEvent evt = FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().CreateEvent();
                if (evt != null)
                {
                    evt.SetID(Common.GameEventID.GEShowWindow);
                    evt.AddParameter("PCC_Calculate");
                    FenteDex.RealSingleton<FenteDex.ClientEventManager>.Instance.PushEvent(evt);
                }

                return;
            }

            FenteDex.DungeonStatistics statistics = FenteDex.Singleton<FenteDex.DungeonManager>.GetInstance().GetStatistics();

            #region 副本通关时间
            float usedSeconds = statistics.GetUsedSeconds();

            int sMin = 0;
            int sSec = 0;

            // GetSecondMinute splits the seconds into minutes and seconds through its ref
            // arguments. D2 pads each to two digits, so 2 minutes 5 seconds shows as 02:05.
            FenteDex.Singleton<CountDownManager>.GetInstance().GetSecondMinute(usedSeconds, ref sSec, ref sMin);

            mUsedTime.text = string.Format("{0:D2}:{1:D2}", sMin, sSec);
            #endregion


            #region 伤害更新

            mDamage.text = statistics.GetDamage();

            #endregion

            mExp[0].text = statistics.ExpGained.ToString();
            // The last experience line always shows +0.
            mExp[5].text = "+0";

            mTotalExp.text = statistics.TotalRewardExp.ToString();

            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    // Row i shows its first StarLevels[i] sprites. With 3 stars, columns 0 to 2
                    // are active and 3 to 4 hidden; 0 hides them all, and 5 or more shows them
                    // all.
                    if (j < statistics.StarLevels[i])
                    {
                        mStarLevel[i, j].gameObject.SetActive(true);
                    }
                    else
                    {
                        mStarLevel[i, j].gameObject.SetActive(false);
                    }
                }
            }

            for (int i = 0; i < 5; i++)
            {
                // StarLevel 1 to 5 activates xx1 to xx5. Any other value leaves all five hidden.
                if (i == statistics.StarLevel - 1)
                {
                    mStartShow[i].SetActive(true);
                }
                else
                {
                    mStartShow[i].SetActive(false);
                }
            }

            // Runs after the stars are toggled, because BeginAnim only restarts tweens on objects
            // that are active.
            BeginAnim();

            // Starts in the non-hover state, so the normal icon is showing.
            HoverButton(false);
            GameUIManager.instance.ShowMainWindow(false);
            GameUIManager.instance.ShowWindow("PES_EquipSuggestion", false, null);
            GameUIManager.instance.ShowWindow("PFT_FubenStatistics", false, null);
        }
        catch (Exception ex)
        {
            Debug.LogWarning(ex.Message);
        }
    }

    private void OnRewardBtnClick(GameObject go)
    {
        GameUIManager.instance.ShowWindow("PCC_Calculate", false, null);
        GameUIManager.instance.ShowWindow("PRW_Reward", true, null);
    }

    private void OnRewardBtnHover(GameObject go, bool isOver)
    {
        HoverButton(isOver);
    }

    private void HoverButton(bool isHover)
    {
        mBtnHoverAnim.SetActive(isHover);
        mBtnNormalIcon.SetActive(!isHover);
    }

    /// <summary>
    /// Restarts the scale and colour tweens of the active x1/ss sprites, and the position and
    /// rotation tweens of the active stars in each xx group. Calling Reset before enabling replays
    /// each tween from its start.
    /// </summary>
    private void BeginAnim()
    {
        StringBuilder tempSB = new StringBuilder();

        GameObject childGo = null;
        TweenScale ts = null;
        TweenColor tc = null;
        ExTweenRotation tr = null;
        TweenPosition tp = null;

        // Looks up the names x1/ss1 to x1/ss30. Any lookup that returns null is skipped by the
        // check below.
        for (int count = 1; count <= 30; count++)
        {
            tempSB.Length = 0;
            tempSB.AppendFormat("x1/ss{0}", count);

            childGo = ObjectCommon.GetChild(mWindow, tempSB.ToString(), true);
            if (null != childGo && childGo.activeSelf)
            {
                ts = childGo.GetComponent<TweenScale>();
                if (null != ts)
                {
                    ts.Reset();
                    ts.enabled = true;
                }

                tc = childGo.GetComponent<TweenColor>();
                if (null != tc)
                {
                    tc.Reset();
                    tc.enabled = true;
                }
            }
        }

        for (int i = 1; i <= 5; i++)
        {
            // Group xx{i} holds i stars, so ss1 to ss{i} are looked up; xx3 checks ss1, ss2 and
            // ss3. That makes 15 lookups in all.
            for (int j = 1; j <= i; j++)
            {
                tempSB.Length = 0;
                tempSB.AppendFormat("xx{0}/ss{1}", i, j);

                childGo = ObjectCommon.GetChild(mWindow, tempSB.ToString(), true);
                if (null != childGo && childGo.activeSelf)
                {
                    tp = childGo.GetComponent<TweenPosition>();
                    if (null != tp)
                    {
                        tp.Reset();
                        tp.enabled = true;
                    }

                    tr = childGo.GetComponent<ExTweenRotation>();
                    if (null != tr)
                    {
                        tr.Reset();
                        tr.enabled = true;
                    }
                }
            }
        }
    }
}
