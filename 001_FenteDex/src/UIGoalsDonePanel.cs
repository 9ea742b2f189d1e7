/*
 * Plays a two-stage move-and-fade animation for the target-complete window and shows the icon
 * named in UIGoalsDoneManager. Awake adds its own TweenPosition and TweenColor to the "ss2" sprite
 * and finds template tweens on "stage1" and "stage2". OnShow copies the stage one settings and
 * starts the tweens. When the position tween finishes, OnChangeStage sets mChangeStage. Update
 * then waits mStopTime seconds, copies the stage two settings and restarts the tweens, and the new
 * finish callback closes "PTC_TargetComplete".
 */
using UnityEngine;
using Common;
using FenteDex;

public class UIGoalsDonePanel : GameUIPanelBase
{
    private GameObject mSpriteObj;
    private TweenPosition mStageOnePos;
    private TweenPosition mStageTwoPos;
    private TweenColor mStageOneCol;
    private TweenColor mStageTwoCol;
    private TweenPosition mTP;
    private TweenColor mTC;
    private bool mChangeStage = false;
    /// <summary>
    /// Pause in seconds between the end of stage one and the start of stage two. OnRemove restores
    /// it to 0.6.
    /// </summary>
    private float mStopTime = 0.6f;
    private float mTotalTime = 0.0f;

    private SimpleIcon mSimpleIcon = null;

    void Awake()
    {
        GameUIManager.SetUILayer(gameObject, UILayerLevel.Level_10);

        GameObject parentobj = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);

        UISprite uisprite = ObjectCommon.GetChildComponent<UISprite>(parentobj, "ss1");
        if (uisprite != null)
        {
            // Clearing the atlas and adding SimpleIcon lets OnShow set the image by atlas and icon
            // name at runtime.
            uisprite.atlas = null;
            mSimpleIcon = uisprite.gameObject.AddComponent<SimpleIcon>();
        }

        mSpriteObj = ObjectCommon.GetChild(parentobj, "ss2", true);

        if (mSpriteObj != null)
        {
            mTP = mSpriteObj.AddComponent<TweenPosition>();
            mTC = mSpriteObj.AddComponent<TweenColor>();
        }
        if (mTP != null)
        {
            // With this receiver set, the method named in callWhenFinished is sent to this
            // GameObject, which reaches OnChangeStage and OnQuestCompletePanelClose.
            mTP.eventReceiver = gameObject;
        }
        if (mTC != null)
        {
            mTC.eventReceiver = gameObject;
        }

        GameObject stageone = ObjectCommon.GetChild(parentobj, "stage1", true);
        if (stageone != null)
        {
            // The stage tweens act only as settings templates; their method, style, duration and
            // endpoints are copied into mTP and mTC.
            mStageOnePos = stageone.GetComponent<TweenPosition>();
            mStageOneCol = stageone.GetComponent<TweenColor>();
        }
        GameObject stagetwo = ObjectCommon.GetChild(parentobj, "stage2", true);
        if (stagetwo != null)
        {
            mStageTwoPos = stagetwo.GetComponent<TweenPosition>();
            mStageTwoCol = stagetwo.GetComponent<TweenColor>();
        }
    }

    public override void OnRemove()
    {
        mSpriteObj = null;
        mStageOnePos = null;
        mStageTwoPos = null;
        mStageOneCol = null;
        mStageTwoCol = null;
        mTP = null;
        mTC = null;
        mChangeStage = false;

        mStopTime = 0.6f;

        mTotalTime = 0.0f;

        mSimpleIcon = null;
    }

    public override void OnShow()
    {
        if (null != mStageOnePos && mSpriteObj != null)
        {
            // Snapping the sprite to the stage one start makes every show replay from the same
            // position.
            mSpriteObj.transform.localPosition = mStageOnePos.from;
            mTP.method = mStageOnePos.method;
            mTP.style = mStageOnePos.style;
            mTP.duration = mStageOnePos.duration;
            mTP.from = mStageOnePos.from;
            mTP.to = mStageOnePos.to;
        }
        // Stage one's finish only raises mChangeStage; stage two waits for the pause in Update.
        mTP.callWhenFinished = "OnChangeStage";
        if (null != mSpriteObj && null != mStageOneCol)
        {
            // The position tween starts only when the stage one color template also exists,
            // because both are started inside this check.
            TweenPosition.BeginEx(mSpriteObj, mTP.duration, mTP.to);
            mTC.method = mStageOneCol.method;
            mTC.style = mStageOneCol.style;
            mTC.duration = mStageOneCol.duration;
            mTC.from = mStageOneCol.from;
            mTC.to = mStageOneCol.to;
            TweenColor.Begin(mSpriteObj, mTC.duration, mTC.to);
        }

        if (mSimpleIcon != null)
        {
            mSimpleIcon.ClearIcon();
            mSimpleIcon.SetIcon(
                Singleton<UIGoalsDoneManager>.GetInstance().atlasName,
                Singleton<UIGoalsDoneManager>.GetInstance().IconName);
        }
    } 

    public override void OnClose()
    {

    }

    void Update()
    {
        if (mChangeStage == true)
        {
            // Example: at 60 frames per second, deltaTime is about 0.0167, so 0.6 seconds takes
            // about 36 frames.
            mTotalTime += Time.deltaTime;

            if (mTotalTime > mStopTime)
            {
                // Resetting both values makes stage two start only once for each stage one finish.
                mTotalTime = 0.0f;
                mChangeStage = false;

                if (null != mStageTwoPos)
                {

                    mTP.method = mStageTwoPos.method;
                    mTP.style = mStageTwoPos.style;
                    mTP.duration = mStageTwoPos.duration;
                    mTP.from = mStageTwoPos.from;
                    mTP.to = mStageTwoPos.to;
                }
                // The callback name is swapped so that finishing stage two closes the window
                // instead of starting the pause again.
                mTP.callWhenFinished = "OnQuestCompletePanelClose";
                if (null != mSpriteObj && null != mStageTwoCol)
                {
                    TweenPosition.BeginEx(mSpriteObj, mTP.duration, mTP.to);
                    mTC.method = mStageTwoCol.method;
                    mTC.style = mStageTwoCol.style;
                    mTC.duration = mStageTwoCol.duration;
                    mTC.from = mStageTwoCol.from;
                    mTC.to = mStageTwoCol.to;
                    TweenColor.Begin(mSpriteObj, mTC.duration, mTC.to);
                }
            }
        }
    }

    void OnChangeStage()
    {
        mChangeStage = true;
    }

    void OnQuestCompletePanelClose()
    {
        // Hides the window. The next time it is shown, OnShow restarts the animation from stage
        // one.
        GameUIManager.instance.ShowWindow("PTC_TargetComplete", false);
    }
	

}
