// Stand-in for part of NGUI (the NGUI interface kit): UIDraggablePanel, a clipped panel whose contents move when dragged
// (moves the panel and shifts its clip range the opposite way, as NGUI does; no momentum).
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	public enum DragEffect
	{
		None,
		Momentum,
		MomentumAndSpring,
	}

	public enum ShowCondition
	{
		Always,
		OnlyIfNeeded,
		WhenDragging,
	}

	public delegate void OnDragFinished();

	public bool restrictWithinPanel = true;
	public bool disableDragIfFits = false;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public Vector3 scale = Vector3.one;
	public float scrollWheelFactor = 0f;
	public float momentumAmount = 35f;
	public Vector2 relativePositionOnReset = Vector2.zero;
	public bool repositionClipping = false;
	public UIScrollBar horizontalScrollBar;
	public UIScrollBar verticalScrollBar;
	public ShowCondition showScrollBars = ShowCondition.OnlyIfNeeded;
	public OnDragFinished onDragFinished;

	Transform mTrans;
	UIPanel mPanel;
	bool mPressed = false;

	public UIPanel panel { get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; } }

	public Bounds bounds { get { if (mTrans == null) mTrans = transform; return NGUIMath.CalculateRelativeWidgetBounds(mTrans, mTrans); } }

	public bool shouldMoveHorizontally { get { return scale.x != 0f; } }

	public bool shouldMoveVertically { get { return scale.y != 0f; } }

	protected virtual void Awake() { mTrans = transform; mPanel = GetComponent<UIPanel>(); }

	/// <summary>Moves the contents by relative (panel units), keeping the clip window over the same screen area.</summary>
	public void MoveRelative(Vector3 relative)
	{
		if (mTrans == null) mTrans = transform;
		mTrans.localPosition += relative;
		UIPanel p = panel;
		if (p != null)
		{
			Vector4 cr = p.clipRange;
			cr.x -= relative.x;
			cr.y -= relative.y;
			p.clipRange = cr;
		}
		UpdateScrollbars(false);
	}

	public void MoveAbsolute(Vector3 absolute)
	{
		if (mTrans == null) mTrans = transform;
		Vector3 a = mTrans.InverseTransformPoint(absolute);
		Vector3 b = mTrans.InverseTransformPoint(Vector3.zero);
		MoveRelative(a - b);
	}

	/// <summary>Scrolls so the contents' top-left (relativePositionOnReset) shows.</summary>
	public void ResetPosition()
	{
		SetDragAmount(relativePositionOnReset.x, relativePositionOnReset.y, false);
	}

	/// <summary>Scrolls to x, y (0..1 of the overflow, 0 = left / top).</summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		UIPanel p = panel;
		if (p == null || p.clipping == UIDrawCall.Clipping.None) return;
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y) return;
		Vector4 cr = p.clipRange;
		float hx = cr.z * 0.5f, hy = cr.w * 0.5f;
		float left = b.min.x + hx, right = b.max.x - hx;
		float bottom = b.min.y + hy, top = b.max.y - hy;
		if (left > right) { left = right = (left + right) * 0.5f; }
		if (bottom > top) { bottom = top = (bottom + top) * 0.5f; }
		float cx = Mathf.Lerp(left, right, x);
		float cy = Mathf.Lerp(top, bottom, y);
		Vector3 pos = mTrans.localPosition;
		if (shouldMoveHorizontally) pos.x += cr.x - cx;
		if (shouldMoveVertically) pos.y += cr.y - cy;
		mTrans.localPosition = pos;
		if (shouldMoveHorizontally) cr.x = cx;
		if (shouldMoveVertically) cr.y = cy;
		p.clipRange = cr;
		if (updateScrollbars) UpdateScrollbars(false);
	}

	/// <summary>Scroll bars show how much of the contents the clip window covers and where.</summary>
	public void UpdateScrollbars(bool recalculateBounds)
	{
		UIPanel p = panel;
		if (p == null || p.clipping == UIDrawCall.Clipping.None) return;
		Bounds b = bounds;
		Vector4 cr = p.clipRange;
		if (horizontalScrollBar != null && b.size.x > 0f)
		{
			float overflow = b.size.x - cr.z;
			horizontalScrollBar.barSize = Mathf.Clamp01(cr.z / b.size.x);
			horizontalScrollBar.scrollValue = (overflow > 0f) ? Mathf.Clamp01((cr.x - cr.z * 0.5f - b.min.x) / overflow) : 0f;
		}
		if (verticalScrollBar != null && b.size.y > 0f)
		{
			float overflow = b.size.y - cr.w;
			verticalScrollBar.barSize = Mathf.Clamp01(cr.w / b.size.y);
			verticalScrollBar.scrollValue = (overflow > 0f) ? Mathf.Clamp01((b.max.y - (cr.y + cr.w * 0.5f)) / overflow) : 0f;
		}
	}

	public void Press(bool pressed)
	{
		mPressed = pressed;
		if (!pressed && onDragFinished != null) onDragFinished();
	}

	/// <summary>Drags the contents by the screen delta (scaled by 'scale').</summary>
	public void Drag(Vector2 delta)
	{
		Vector3 offset = new Vector3(delta.x * scale.x, delta.y * scale.y, 0f);
		if (offset != Vector3.zero) MoveRelative(offset);
	}

	public void Scroll(float delta)
	{
		if (scrollWheelFactor != 0f) Drag(new Vector2(0f, -delta * scrollWheelFactor));
	}

	public bool isPressed { get { return mPressed; } }
}
