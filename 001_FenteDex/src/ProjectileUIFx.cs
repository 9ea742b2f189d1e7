/*
 * A particle effect that flies from a point in the scene to a node of a UI window, for example
 * experience flying to the experience bar. Create starts the effect FXName at StartPos. Each
 * OnUpdate moves it FlySpeed of the remaining way per second towards the node (the node's screen
 * point brought into the scene at the effect's depth, plus EndOffset). On arrival the effect
 * stops, HitFxName plays there for HitFxTimeOutDate seconds, and the flight is finished.
 */
using UnityEngine;
using FenteDex;

public class ProjectileUIFx
{
    public const float ArriveDistance = 0.05f;
    public const float FlyTimeOut = 10f;

    public Vector3 StartPos;
    public string FXName = string.Empty;
    public string EndWindowName = string.Empty;
    public string EndUINodeName = string.Empty;
    public float FlySpeed = 1f;
    public Vector3 EndOffset = Vector3.zero;
    public string HitFxName = string.Empty;
    public double HitFxTimeOutDate = 0.0;

    private ParticleInstance mFx;
    private Vector3 mPos;
    private float mFlyTime = 0f;
    private bool mFinished = false;

    public bool IsFinished
    {
        get { return mFinished; }
    }

    public void Create()
    {
        mPos = StartPos;
        mFlyTime = 0f;
        mFinished = false;
        mFx = Singleton<FxManager>.GetInstance().InstantFx(FXName, StartPos, FlyTimeOut);
        if (mFx != null)
        {
            mFx.Play();
        }
    }

    private bool GetTargetPos(ref Vector3 target)
    {
        GameUIPanelBase window = GameUIManager.instance.GetWindow(EndWindowName);
        if (window == null || GameUICursor.instance == null || GameUICursor.instance.uiCamera == null || Camera.main == null)
        {
            return false;
        }

        GameObject node = ObjectCommon.GetChild(window.gameObject, EndUINodeName);
        if (node == null)
        {
            return false;
        }

        Vector3 screen = GameUICursor.instance.uiCamera.WorldToScreenPoint(node.transform.position);
        Vector3 current = Camera.main.WorldToScreenPoint(mPos);
        screen.z = current.z;
        target = Camera.main.ScreenToWorldPoint(screen) + EndOffset;
        return true;
    }

    public void OnUpdate()
    {
        if (mFinished)
        {
            return;
        }

        mFlyTime += Time.deltaTime;
        Vector3 target = mPos;
        if (!GetTargetPos(ref target) || mFlyTime > FlyTimeOut)
        {
            Finish(false);
            return;
        }

        mPos = Vector3.Lerp(mPos, target, Mathf.Clamp01(FlySpeed * Time.deltaTime));
        if (mFx != null)
        {
            mFx.Pos = mPos;
        }

        if (Vector3.Distance(mPos, target) <= ArriveDistance)
        {
            Finish(true);
        }
    }

    private void Finish(bool arrived)
    {
        mFinished = true;
        if (mFx != null)
        {
            mFx.Stop();
            mFx = null;
        }
        if (arrived && !string.IsNullOrEmpty(HitFxName))
        {
            ParticleInstance hit = Singleton<FxManager>.GetInstance().InstantFx(HitFxName, mPos, (float)HitFxTimeOutDate);
            if (hit != null)
            {
                hit.Play();
            }
        }
    }
}
