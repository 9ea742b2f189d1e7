using UnityEngine;

/// <summary>
/// 帧率显示: counts frames and, every half second, passes the frame rate text to onFPSRefresh.
/// </summary>
public class ShowFPS : MonoBehaviour
{
    public delegate void FPSRefreshDelegate(string fps);

    public FPSRefreshDelegate onFPSRefresh;

    public float mUpdateInterval = 0.5f;

    private float mLastInterval;
    private int mFrames = 0;

    void Start()
    {
        mLastInterval = Time.realtimeSinceStartup;
        mFrames = 0;
    }

    void Update()
    {
        ++mFrames;
        float timeNow = Time.realtimeSinceStartup;
        if (timeNow < mLastInterval + mUpdateInterval)
            return;

        float fps = mFrames / (timeNow - mLastInterval);
        mFrames = 0;
        mLastInterval = timeNow;

        if (onFPSRefresh != null)
            onFPSRefresh(string.Format("FPS:{0:F1}", fps));
    }
}
