// Stand-in for part of NGUI (the NGUI interface kit): UIButtonOffset, shifts a target on hover and press.
using UnityEngine;

public class UIButtonOffset : MonoBehaviour
{
	public Transform tweenTarget;
	public Vector3 hover = Vector3.zero;
	public Vector3 pressed = new Vector3(2f, -2f);
	public float duration = 0.2f;

	Vector3 mPos;
	bool mStarted = false;

	void Init()
	{
		if (mStarted) return;
		mStarted = true;
		if (tweenTarget == null) tweenTarget = transform;
		mPos = tweenTarget.localPosition;
	}

	protected virtual void Start() { Init(); }

	void OnPress(bool isPressed)
	{
		Init();
		if (enabled) TweenPosition.Begin(tweenTarget.gameObject, duration, isPressed ? mPos + pressed : (UICamera.IsHighlighted(gameObject) ? mPos + hover : mPos)).method = UITweener.Method.EaseInOut;
	}

	void OnHover(bool isOver)
	{
		Init();
		if (enabled) TweenPosition.Begin(tweenTarget.gameObject, duration, isOver ? mPos + hover : mPos).method = UITweener.Method.EaseInOut;
	}
}
