// Stand-in for part of NGUI (the NGUI interface kit): UIStretch, scales its object to the screen size.
using UnityEngine;

public class UIStretch : MonoBehaviour
{
	public enum Style
	{
		None,
		Horizontal,
		Vertical,
		Both,
		BasedOnHeight,
	}

	public Camera uiCamera = null;
	public UIWidget widgetContainer = null;
	public UIPanel panelContainer = null;
	public Style style = Style.None;
	public Vector2 relativeSize = Vector2.one;

	Transform mTrans;

	protected virtual void Awake() { mTrans = transform; }

	protected virtual void Update()
	{
		if (mTrans == null) mTrans = transform;
		if (style == Style.None) return;
		float adjustment = 1f;
		UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
		if (root != null) adjustment = root.pixelSizeAdjustment;
		float w = Screen.width * adjustment, h = Screen.height * adjustment;
		Vector3 s = mTrans.localScale;
		if (style == Style.BasedOnHeight)
		{
			s.x = relativeSize.x * h;
			s.y = relativeSize.y * h;
		}
		else
		{
			if (style == Style.Both || style == Style.Horizontal) s.x = relativeSize.x * w;
			if (style == Style.Both || style == Style.Vertical) s.y = relativeSize.y * h;
		}
		if (mTrans.localScale != s) mTrans.localScale = s;
	}
}
