// Stand-in for part of NGUI (the NGUI interface kit): TweenScale, tweens the local scale from 'from' to 'to'.
using UnityEngine;

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	Transform mTrans;

	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

	public Vector3 scale
	{
		get { return cachedTransform.localScale; }
		set { cachedTransform.localScale = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { cachedTransform.localScale = from * (1f - factor) + to * factor; }

	/// <summary>Tweens go from its scale to scale over duration seconds.</summary>
	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = UITweener.Begin<TweenScale>(go, duration);
		comp.from = comp.scale;
		comp.to = scale;
		comp.FinishIfInstant();
		return comp;
	}

	/// <summary>Like Begin but keeps method, style and the finish callbacks set on the component (this project's variant).</summary>
	public static TweenScale BeginEx(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = UITweener.BeginEx<TweenScale>(go, duration);
		comp.from = comp.scale;
		comp.to = scale;
		comp.FinishIfInstant();
		return comp;
	}
}
