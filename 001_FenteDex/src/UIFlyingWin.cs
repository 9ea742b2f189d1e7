/*
 * Moves its transform by mPosPerSec each frame until it would pass mToPos on an axis where mOffset
 * is non-zero, then calls OnFlyingStop and destroys mWindow.
 */
using UnityEngine;
using Common;

public class UIFlyingWin : MonoBehaviour
{
    public delegate void StopFlying();

    public StopFlying OnFlyingStop;
    public GameObject mWindow;
    public Transform mTrans;
    public Vector3 mOffset;
    public Vector3 mToPos;
    public Vector3 mCurPos;
    public Vector3 mPosPerSec;
    public bool mCanFly;

    void Awake()
    {
    }

    void Update()
    {
        if (mCanFly)
        {
            Vector3 toPos = mTrans.position;
            toPos += Time.deltaTime * mPosPerSec;
            // The sign of the offset on each axis picks the direction of the overshoot test. With
            // offset.x > 0, for example, it stops once x would exceed the target. The overshooting
            // step is never applied.
            if ((mOffset.x < 0 && toPos.x < mToPos.x)
                || (mOffset.x > 0 && toPos.x > mToPos.x)
                || (mOffset.y < 0 && toPos.y < mToPos.y)
                || (mOffset.y > 0 && toPos.y > mToPos.y))
            {
                mCanFly = false;
                if (null != OnFlyingStop)
                {
                    OnFlyingStop();
                }
                DestroyImmediate(mWindow);
                return;
            }

            mTrans.position = toPos;
            // Local z is reset to -200 after each world-space move.
            toPos = mTrans.localPosition;
            toPos.z = -200;
            mTrans.localPosition = toPos;
        }
    }
}
