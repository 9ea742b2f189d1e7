/*
 * Added to a HUD button that has just been opened up: the button flies from the centre of its
 * panel to its place, growing from half size, over FlyTime seconds, then the component removes
 * itself.
 */
using UnityEngine;

public class FlyCompent : MonoBehaviour
{
    public const float FlyTime = 0.6f;

    private Vector3 mFrom;
    private Vector3 mTo;
    private Vector3 mScale = Vector3.one;
    private float mTime = 0f;
    private bool mStarted = false;

    public void Init(Vector3 targetPos)
    {
        mTo = targetPos;
        mFrom = new Vector3(0f, 0f, targetPos.z);
        mScale = transform.localScale;
        mTime = 0f;
        mStarted = true;
        transform.localPosition = mFrom;
        transform.localScale = mScale * 0.5f;
    }

    void Update()
    {
        if (!mStarted)
        {
            return;
        }

        mTime += Time.deltaTime;
        float t = Mathf.Clamp01(mTime / FlyTime);
        transform.localPosition = Vector3.Lerp(mFrom, mTo, t);
        transform.localScale = Vector3.Lerp(mScale * 0.5f, mScale, t);
        if (t >= 1f)
        {
            mStarted = false;
            Destroy(this);
        }
    }
}
