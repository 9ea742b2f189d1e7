// Stand-in for part of NGUI (the NGUI interface kit): UIButtonColor, tints a target widget on hover and press.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public GameObject tweenTarget;
	public Color hover = new Color(0.6f, 1f, 0.2f, 1f);
	public Color pressed = Color.grey;
	public float duration = 0.2f;

	protected Color mColor;
	protected bool mStarted = false;
	protected bool mHighlighted = false;

	public Color defaultColor { get { Init(); return mColor; } set { Init(); mColor = value; } }

	protected void Init()
	{
		if (mStarted) return;
		mStarted = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget widget = tweenTarget.GetComponent<UIWidget>();
		mColor = (widget != null) ? widget.color : Color.white;
	}

	protected virtual void Start() { Init(); }

	protected virtual void OnDisable()
	{
		if (mStarted && tweenTarget != null)
		{
			TweenColor tc = tweenTarget.GetComponent<TweenColor>();
			if (tc != null) { tc.color = mColor; tc.enabled = false; }
		}
	}

	protected virtual void OnPress(bool isPressed)
	{
		Init();
		if (enabled) TweenColor.Begin(tweenTarget, duration, isPressed ? pressed : (UICamera.IsHighlighted(gameObject) ? hover : mColor));
	}

	protected virtual void OnHover(bool isOver)
	{
		Init();
		if (enabled) TweenColor.Begin(tweenTarget, duration, isOver ? hover : mColor);
		mHighlighted = isOver;
	}
}
