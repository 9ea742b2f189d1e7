/*
 * Guide panel that switches between an "up" and a "down" hint object every 2.7 seconds and, each
 * frame, moves them to the skill bar's guide objects.
 */
using UnityEngine;

class FingerPanel : GameUIPanelBase
{
    const float mCycle = 2.7f;

    GameObject mDownObj;
    GameObject mUpObj;
    float mLastUpdateTime = 0f;
    bool upState = false;
    GameObject mWinObj;
    private Vector3 tempVector3 = new Vector3();
    void Awake()
    {
        mWinObj = ObjectCommon.GetChild(gameObject, "Anchor/Window", true);
        mUpObj = ObjectCommon.GetChild(mWinObj, "up", true);
        mDownObj = ObjectCommon.GetChild(mWinObj, "down", true);
    }

    public override void OnClose()
    {
    }

    public override void OnRemove()
    {
    }

    /// <summary>
    /// Starts in whichever state was shown last, not always in the up state.
    /// </summary>
    public override void OnShow()
    {
        SetState(upState);
    }

    void Update()
    {
        if (UISkillBar.mUpGuideObj != null && mUpObj != null && mDownObj != null)
        {
            mUpObj.transform.position = UISkillBar.mUpGuideObj.transform.position;
            mDownObj.transform.position = UISkillBar.mDownGuideObj.transform.position;
        }

        // SetState stamps mLastUpdateTime, so each switch restarts the 2.7-second wait.
        if (Time.time - mLastUpdateTime > mCycle)
        {
            SetState(!upState);
        }
    }
    void SetState(bool state)
    {
        if (mUpObj != null)
        {
            mUpObj.SetActive(state);
        }
        if (mDownObj != null)
        {
            mDownObj.SetActive(!state);
        }

        mLastUpdateTime = Time.time;
        upState = state;
    }
}
