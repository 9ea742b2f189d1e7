// Stand-in for part of NGUI (the NGUI interface kit): UIAnchor, places its object at a side or corner of the camera's view.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public enum Side
	{
		BottomLeft,
		Left,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		Center,
	}

	public Camera uiCamera = null;
	public UIWidget widgetContainer = null;
	public UIPanel panelContainer = null;
	public Side side = Side.Center;
	public bool halfPixelOffset = true;
	public bool runOnlyOnce = false;
	public Vector2 relativeOffset = Vector2.zero;

	Transform mTrans;

	protected virtual void Awake() { mTrans = transform; }

	protected virtual void Start()
	{
		if (uiCamera == null) uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		Update();
	}

	/// <summary>Moves the object to its side of the screen (in the camera's world space).</summary>
	protected virtual void Update()
	{
		if (mTrans == null) mTrans = transform;
		if (uiCamera == null) return;
		float w = Screen.width, h = Screen.height;
		Vector3 v = new Vector3(w * 0.5f, h * 0.5f, 0f);
		if (side == Side.Right || side == Side.TopRight || side == Side.BottomRight) v.x = w;
		else if (side == Side.Left || side == Side.TopLeft || side == Side.BottomLeft) v.x = 0f;
		if (side == Side.Top || side == Side.TopRight || side == Side.TopLeft) v.y = h;
		else if (side == Side.Bottom || side == Side.BottomRight || side == Side.BottomLeft) v.y = 0f;
		v.x += relativeOffset.x * w;
		v.y += relativeOffset.y * h;
		v.z = uiCamera.WorldToScreenPoint(mTrans.position).z;
		v = uiCamera.ScreenToWorldPoint(v);
		if (mTrans.position != v) mTrans.position = v;
		if (runOnlyOnce && Application.isPlaying) enabled = false;
	}
}
