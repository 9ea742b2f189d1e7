/*
 * Rotation tween that moves the Euler angles themselves from "from" to "to", so a turn of 360
 * degrees or more spins all the way round instead of taking the shortest way.
 */
using UnityEngine;

[AddComponentMenu("NGUIEx/Tween/Rotation")]
public class ExTweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    private Transform mTrans;

    public Transform cachedTransform
    {
        get
        {
            if (mTrans == null)
            {
                mTrans = transform;
            }
            return mTrans;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        cachedTransform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, factor));
    }
}
