// Stand-in for part of NGUI (the NGUI interface kit): TweenPosition, tweens the local position from 'from' to 'to'.
using UnityEngine;

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	Transform mTrans;

	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

	public Vector3 position
	{
		get { return cachedTransform.localPosition; }
		set { cachedTransform.localPosition = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { cachedTransform.localPosition = from * (1f - factor) + to * factor; }

	/// <summary>Tweens go from where it is to pos over duration seconds.</summary>
	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = UITweener.Begin<TweenPosition>(go, duration);
		comp.from = comp.position;
		comp.to = pos;
		comp.FinishIfInstant();
		return comp;
	}

	/// <summary>Like Begin but keeps method, style and the finish callbacks set on the component (this project's variant).</summary>
	public static TweenPosition BeginEx(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = UITweener.BeginEx<TweenPosition>(go, duration);
		comp.from = comp.position;
		comp.to = pos;
		comp.FinishIfInstant();
		return comp;
	}
}
