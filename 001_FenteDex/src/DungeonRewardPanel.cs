/*
 * Runs the pick-a-reward box step. Four boxes are highlighted in turn every NextFrameTime seconds
 * while a countdown of mPanelShowTime seconds runs. The player picks by clicking a box, clicking
 * the confirm button, or pressing Space or Return; if the countdown runs out first, the box
 * highlighted at that moment is taken. ObtainPrize does the selecting: it stops the cycling,
 * blocks further picks through mCanSlap, tells DungeonManager a reward was selected and plays a
 * fly-to-bag effect. mDelayTime seconds later, PanelCountDown hides this window and shows the main
 * window and the statistics window.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

class DungeonRewardPanel : GameUIPanelBase
{
    /// <summary>
    /// Pairs a box's clickable object and sprite with its zero-based position in mBoxList.
    /// </summary>
    public class BoxElement
    {
        public int Index;
        public GameObject Button;
        public UISlicedSprite Sprite;
    }



    /// <summary>
    /// Seconds each box stays highlighted before the highlight moves on. OnRemove resets it to
    /// 0.45.
    /// </summary>
    public float NextFrameTime = 0.45f;

    private const int BoxCount = 4;

    private GameObject mWindow;
    private GameObject mEnsureButton;
    private StringBuilder mSB;
    private List<BoxElement> mBoxList;

    private float mFrameTotalTime;
    private int mCurFrameIndex;
    private bool mStopMove;
    /// <summary>
    /// mCanSlap and mStopMove change together through StopMove, always as opposites.
    /// </summary>
    private bool mCanSlap = true;
    private float mPanelShowTime = 10;

    /// <summary>
    /// Seconds left in the selection countdown. While mEnterDelayTime is set, the countdown is
    /// paused and the post-pick delay runs instead.
    /// </summary>
    private float mSurplusTime;
    private float mDelayTime = 2f;
    private float mTotalDelayTime;
    private bool mEnterDelayTime;

    private UILabel mSurplusTimeLabel;
    private UILabel mSlapCountLabel;

    void Awake()
    {
        mSB = new StringBuilder();
        mBoxList = new List<BoxElement>();

        mWindow = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);

        mSlapCountLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv2/l3");
        mSurplusTimeLabel = ObjectCommon.GetChildComponent<UILabel>(mWindow, "lv2/l4");
        mEnsureButton = ObjectCommon.GetChild(mWindow, "lv2/b1", true);


        GameObject go = null;
        UIEventListener uiListener = null;

        for (int i = 1; i <= BoxCount; i++)
        {
            BoxElement be = new BoxElement();
            be.Index = i - 1;

            mSB.Length = 0;
            // Box i uses child lv1/it{i}/b1 as its click target and lv1/it{i}/ss1 as its sprite,
            // with i from 1 to 4.
            mSB.AppendFormat("lv1/it{0}/b1", i);
            go = ObjectCommon.GetChild(mWindow, mSB.ToString(), true);
            if (null != go)
            {
                be.Button = go;
                uiListener = UIEventListener.Get(go);
                uiListener.onClick = OnClickBox;
            }

            mSB.Length = 0;
            mSB.AppendFormat("lv1/it{0}/ss1", i);
            go = ObjectCommon.GetChild(mWindow, mSB.ToString(), true);
            if (null != go)
            {
                be.Sprite = go.GetComponent<UISlicedSprite>();
            }

            mBoxList.Add(be);
        }

        if (null != mEnsureButton)
        {
            uiListener = UIEventListener.Get(mEnsureButton);
            uiListener.onClick = OnEnsureButtonClick;
        }
    }

    void Update()
    {
        PanelCountDown();

        // Keyboard picks also go through ObtainPrize, so they are ignored once a pick has
        // happened.
        if (Input.GetKeyUp(KeyCode.Space) || Input.GetKeyUp(KeyCode.Return))
        {
            ObtainPrize();
        }

        BoxFrameMove();
    }

    public override void OnClose()
    {

    }

    public override void OnRemove()
    {
        mWindow = null;
        mEnsureButton = null;
        mSB = null;
        mBoxList = null;

        NextFrameTime = 0.45f;
        mFrameTotalTime = 0;
        mCurFrameIndex = 0;
        mStopMove = false;
        mCanSlap = true;
        mPanelShowTime = 10;

        mDelayTime = 2f;
        mSurplusTime = 0;
        mTotalDelayTime = 0;
        mEnterDelayTime = false;

        mSurplusTimeLabel = null;
        mSlapCountLabel = null;
    }

    public override void OnShow()
    {
        mSurplusTime = mPanelShowTime;
        mEnterDelayTime = false;

        if (null != mSlapCountLabel)
        {
            mSlapCountLabel.text = "1";
        }

        ResetBoxIcon();
        StopMove(false);
    }

    private void BoxFrameMove()
    {
        if (mStopMove)
        {
            return;
        }

        mFrameTotalTime += Time.deltaTime;

        // Example: with NextFrameTime 0.45 at 60 frames per second, about 28 frames pass before
        // the highlight steps. After box 3, the index wraps back to 0.
        if (mFrameTotalTime > NextFrameTime)
        {
            // Resetting to zero instead of subtracting drops the overshoot, so each step lasts at
            // least NextFrameTime.
            mFrameTotalTime = 0;

            mBoxList[mCurFrameIndex].Sprite.spriteName = "button_box_n";

            if (++mCurFrameIndex >= BoxCount)
            {
                mCurFrameIndex = 0;
            }

            mBoxList[mCurFrameIndex].Sprite.spriteName = "box_move";
        }
    }

    private void PanelCountDown()
    {
        if (!mEnterDelayTime)
        {
            mSurplusTime -= Time.deltaTime;

            // When time runs out, the highlighted box is picked and this frame's label update is
            // skipped.
            if (mSurplusTime < 0)
            {
                mSurplusTime = mPanelShowTime;
                mEnterDelayTime = true;
                ObtainPrize();
                return;
            }

            if (null != mSurplusTimeLabel)
            {
                // The shown value rounds up: 9.3 seconds left truncates to 9 and displays as 10.
                mSurplusTimeLabel.text = ((int)mSurplusTime + 1).ToString();
            }
        }

        if (mEnterDelayTime)
        {
            mTotalDelayTime += Time.deltaTime;

            // Once a pick has been made, the window switch happens after mDelayTime seconds, and
            // the countdown is reset for the next showing.
            if (mTotalDelayTime > mDelayTime)
            {
                mEnterDelayTime = false;
                mTotalDelayTime = 0;
                mSurplusTime = mPanelShowTime;

                GameUIManager.instance.ShowWindow("PRW_Reward", false, null);
                GameUIManager.instance.ShowMainWindow(true);
                GameUIManager.instance.ShowWindow("PFT_FubenStatistics", true, null);
            }
        }
    }

    private void OnClickBox(GameObject go)
    {
        if (!mCanSlap)
        {
            return;
        }

        BoxElement be = null;

        for (int i = 0; i < BoxCount; i++)
        {
            if (go == mBoxList[i].Button)
            {
                be = mBoxList[i];
                break;
            }
        }

        // A clicked box becomes the current one: the old highlight is cleared and the index is
        // moved, so ObtainPrize marks the clicked box and starts the effect from it.
        mFrameTotalTime = 0;

        mBoxList[mCurFrameIndex].Sprite.spriteName = "button_box_n";
        mCurFrameIndex = be.Index;

        ObtainPrize();
    }

    private void OnEnsureButtonClick(GameObject go)
    {
        ObtainPrize();
    }

    private void ObtainPrize()
    {
        if (!mCanSlap)
        {
            return;
        }

        // Setting mEnterDelayTime makes PanelCountDown stop the countdown and start the close
        // delay.
        mEnterDelayTime = true;
        StopMove(true);

        if (null != mSlapCountLabel)
        {
            mSlapCountLabel.text = "0";
        }

        mBoxList[mCurFrameIndex].Sprite.spriteName = "button_box_p";

        FenteDex.Singleton<FenteDex.DungeonManager>.GetInstance().RewardSelected();

        Vector3 startPos = GameUICursor.instance.uiCamera.WorldToScreenPoint(mBoxList[mCurFrameIndex].Sprite.gameObject.transform.position);
        startPos.z = 0;
        // The fly effect starts at the chosen box's screen position with z cleared. It shows the
        // first candidate item from DungeonManager's reward info.
        PanelFxManager.GetInstance().PlayPickToBagFx(FenteDex.Singleton<FenteDex.DungeonManager>.GetInstance().GetRewardItemInfo().CandidateItems[0], startPos);
    }

    /// <summary>
    /// Called from OnShow, so each showing starts with every box in the normal sprite and the
    /// highlight index at 0.
    /// </summary>
    private void ResetBoxIcon()
    {
        mCurFrameIndex = 0;

        for (int i = 0; i < BoxCount; i++)
        {
            mBoxList[i].Sprite.spriteName = "button_box_n";
        }
    }

    /// <summary>
    /// Passing true freezes the cycling and blocks picks; passing false re-enables both.
    /// </summary>
    public void StopMove(bool stopMove)
    {
        mStopMove = stopMove;
        mCanSlap = !stopMove;
    }

}
