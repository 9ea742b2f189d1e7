/*
 * Plays the same two-stage move-and-fade animation as the target-complete panel, without an icon,
 * then hides "PRs_Resuscitate". Awake adds a TweenPosition and TweenColor to "ss2" and reads
 * templates from "stage1" and "stage2". OnShow runs stage one, OnChangeStage and Update add a
 * mStopTime pause, and stage two's finish closes the window.
 */
using UnityEngine;
using Common;
using FenteDex;

public class UIPayRespawnSuccessPanel : GameUIPanelBase
{
    private GameObject mSpriteObj;
    private TweenPosition mStageOnePos;
    private TweenPosition mStageTwoPos;
    private TweenColor mStageOneCol;
    private TweenColor mStageTwoCol;
    private TweenPosition mTP;
    private TweenColor mTC;
    private bool mChangeStage = false;
    private float mStopTime = 0.6f;
    private float mTotalTime = 0.0f;


    void Awake()
    {
        GameUIManager.SetUILayer(gameObject, UILayerLevel.Level_10);

        mSpriteObj = ObjectCommon.GetChild(gameObject, "ss2", true);

        // These lookups are used without null checks, so "ss2", "stage1" and "stage2" must exist
        // with the needed tweens.
        mStageOnePos = ObjectCommon.GetChild(gameObject, "stage1", true).GetComponent<TweenPosition>();
        mStageTwoPos = ObjectCommon.GetChild(gameObject, "stage2", true).GetComponent<TweenPosition>();

        mStageOneCol = ObjectCommon.GetChild(gameObject, "stage1", true).GetComponent<TweenColor>();
        mStageTwoCol = ObjectCommon.GetChild(gameObject, "stage2", true).GetComponent<TweenColor>();

        mTP = mSpriteObj.AddComponent<TweenPosition>();
        mTC = mSpriteObj.AddComponent<TweenColor>();
        // The finish callbacks named in OnShow and Update are sent to this GameObject.
        mTP.eventReceiver = gameObject;
        mTC.eventReceiver = gameObject;
    }

    public override void OnClose()
    {

    }

    /// <summary>
    /// Nothing is released here, so the stage flag and timer keep their values across removal.
    /// </summary>
    public override void OnRemove()
    {

    }

    public override void OnShow()
    {

        // Starting from the stage one origin makes each show replay the same path.
        mSpriteObj.transform.localPosition = mStageOnePos.from;
        mTP.method = mStageOnePos.method;
        mTP.style = mStageOnePos.style;
        mTP.duration = mStageOnePos.duration;
        mTP.from = mStageOnePos.from;
        mTP.to = mStageOnePos.to;
        // The end of stage one only raises mChangeStage; Update then adds the pause.
        mTP.callWhenFinished = "OnChangeStage";
        TweenPosition.BeginEx(mSpriteObj, mTP.duration, mTP.to);


        mTC.method = mStageOneCol.method;
        mTC.style = mStageOneCol.style;
        mTC.duration = mStageOneCol.duration;
        mTC.from = mStageOneCol.from;
        mTC.to = mStageOneCol.to;
        TweenColor.Begin(mSpriteObj, mTC.duration, mTC.to);


    }

    void Update()
    {
        if (mChangeStage == true)
        {
            // Seconds build up frame by frame until they pass mStopTime (0.6, about 36 frames at
            // 60 frames per second).
            mTotalTime += Time.deltaTime;

            if (mTotalTime > mStopTime)
            {
                mTotalTime = 0.0f;
                mChangeStage = false;

                mTP.method = mStageTwoPos.method;
                mTP.style = mStageTwoPos.style;
                mTP.duration = mStageTwoPos.duration;
                mTP.from = mStageTwoPos.from;
                mTP.to = mStageTwoPos.to;
                // The swapped callback makes the end of stage two hide the window rather than loop
                // back into the pause.
                mTP.callWhenFinished = "OnQuestCompletePanelClose";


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

    void OnChangeStage()
    {
        mChangeStage = true;
    }

    void OnQuestCompletePanelClose()
    {
        GameUIManager.instance.ShowWindow("PRs_Resuscitate", false);
    }



}
