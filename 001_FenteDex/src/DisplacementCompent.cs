/*
 * Added to a HUD button whose place changed because another button appeared: the button slides
 * from where it is to its new place over MoveTime seconds, then the component removes itself.
 */
using UnityEngine;

public class DisplacementCompent : MonoBehaviour
{
    public const float MoveTime = 0.4f;

    private Vector3 mFrom;
    private Vector3 mTo;
    private float mTime = 0f;
    private bool mStarted = false;

    public void Init(Vector3 targetPos)
    {
        mFrom = transform.localPosition;
        mTo = targetPos;
        mTime = 0f;
        mStarted = true;
    }

    void Update()
    {
        if (!mStarted)
        {
            return;
        }

        mTime += Time.deltaTime;
        float t = Mathf.Clamp01(mTime / MoveTime);
        transform.localPosition = Vector3.Lerp(mFrom, mTo, t);
        if (t >= 1f)
        {
            mStarted = false;
            Destroy(this);
        }
    }
}
