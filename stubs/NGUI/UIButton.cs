// Stand-in for part of NGUI (the NGUI interface kit): UIButton, a colour button that can be disabled (its collider off,
// its target shown in disabledColor).
using UnityEngine;

public class UIButton : UIButtonColor
{
	public Color disabledColor = Color.grey;

	public bool isEnabled
	{
		get { Collider col = GetComponent<Collider>(); return col != null && col.enabled; }
		set
		{
			Collider col = GetComponent<Collider>();
			if (col == null || col.enabled == value) return;
			col.enabled = value;
			UpdateColor(value, false);
		}
	}

	protected override void OnPress(bool isPressed) { if (isEnabled) base.OnPress(isPressed); }

	protected override void OnHover(bool isOver) { if (isEnabled) base.OnHover(isOver); }

	public void UpdateColor(bool shouldBeEnabled, bool immediate)
	{
		if (tweenTarget == null) return;
		Init();
		Color c = shouldBeEnabled ? defaultColor : disabledColor;
		TweenColor tc = TweenColor.Begin(tweenTarget, 0.15f, c);
		if (immediate) { tc.color = c; tc.enabled = false; }
	}
}
