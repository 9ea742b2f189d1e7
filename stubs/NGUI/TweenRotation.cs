// Stand-in for part of NGUI (the NGUI interface kit): TweenRotation, tweens the local rotation between two sets of Euler
// angles.
using UnityEngine;

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	Transform mTrans;

	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

	public Quaternion rotation
	{
		get { return cachedTransform.localRotation; }
		set { cachedTransform.localRotation = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		cachedTransform.localRotation = Quaternion.Slerp(Quaternion.Euler(from), Quaternion.Euler(to), factor);
	}

	/// <summary>Tweens go from its rotation to rot over duration seconds.</summary>
	public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
	{
		TweenRotation comp = UITweener.Begin<TweenRotation>(go, duration);
		comp.from = comp.rotation.eulerAngles;
		comp.to = rot.eulerAngles;
		comp.FinishIfInstant();
		return comp;
	}
}
