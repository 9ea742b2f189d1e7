/*
 * Plays an entry tween each time its object is enabled. The target snaps to an offset pose built
 * from the original local pose recorded in Awake, then NGUI tweens it to a second pose over
 * duration seconds. Both poses are always derived from that recorded original, so repeated enables
 * never compound. OnDisable leaves the target wherever the tween stopped.
 */
using UnityEngine;


[AddComponentMenu("NGUIEx/Tween/ShowEffect")]
public class ExUITweenShowEffect : MonoBehaviour
{
    public enum EffectType
    {
        Effect_Position,
        Effect_Scale,
        Effect_Rotation,
    }

    public ExUITweenShowEffect.EffectType effectType;
    public Transform tweenTarget;       // 特效的 tranform
    public float duration = 0.4f;       // 特效持续时间
    /// <summary>
    /// With the default of one on every axis, a scale effect changes nothing. Position and rotation
    /// effects sit offset by one unit or one degree per axis.
    /// </summary>
    public Vector3 from = Vector3.one;  // from位置处理
    public Vector3 to = Vector3.one;    // to 位置处理

    private Vector3 mStartScale;        // 原始的Scale
    private Vector3 mStartPosition;     // 原始的位置
    private Quaternion mStartRotation;  // 原始的旋转

    /// <summary>
    /// Unity calls OnEnable before Start on first activation. This flag skips that call, so the
    /// first play comes from Start, and every later enable plays again.
    /// </summary>
    private bool mStarted = false;

    void Awake()
    {
        if (Application.isPlaying)
        {
            if ( tweenTarget == null )
            {
                tweenTarget = transform;
            }
            mStartPosition = tweenTarget.localPosition;
            mStartScale = tweenTarget.localScale;
            mStartRotation = tweenTarget.localRotation;
        }
    }

    void Start()
    {
        mStarted = true;
        OnEnable();
    }

    // 启动Engine
    void OnEnable()
    {
        if (!mStarted)
        {
            return;
        }

        if (tweenTarget == null)
        {
            tweenTarget = transform;
        }

        switch (effectType)
        {
            case EffectType.Effect_Position:
                // Position offsets are added in local units, and the move is linear.
                tweenTarget.localPosition = mStartPosition + from;
               TweenPosition.Begin(this.tweenTarget.gameObject, duration, mStartPosition + to).method = UITweener.Method.Linear; 
                break;
            case EffectType.Effect_Scale:
                // Scale multiplies per axis: an original of (2, 2, 1) with from (0, 0, 1) and to
                // (1, 1, 1) grows from (0, 0, 1) back to (2, 2, 1).
                tweenTarget.localScale = Vector3.Scale(mStartScale, from);
                TweenScale.Begin(this.tweenTarget.gameObject, duration, Vector3.Scale(mStartScale, to)).method = UITweener.Method.EaseInOut;
                break;
            case EffectType.Effect_Rotation:
                // from and to are Euler angles in degrees, applied after the original rotation.
                tweenTarget.localRotation = mStartRotation * Quaternion.Euler(from);
                TweenRotation.Begin(this.tweenTarget.gameObject, duration, mStartRotation * Quaternion.Euler(to)).method = UITweener.Method.EaseInOut;
                break;
        }
    }

    // 关闭Engine
    void OnDisable()
    {
        switch (effectType)
        {
            case EffectType.Effect_Position:
                break;
            case EffectType.Effect_Scale:
                break;
            case EffectType.Effect_Rotation:
                break;
        }
        
    }
}
