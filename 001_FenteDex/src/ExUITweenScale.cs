/*
 * Scale tween of a widget object between the scales "from" and "to".
 */
using UnityEngine;

[AddComponentMenu("NGUIEx/Tween/Scale")]
public class ExUITweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        transform.localScale = Vector3.Lerp(from, to, factor);
    }
}
