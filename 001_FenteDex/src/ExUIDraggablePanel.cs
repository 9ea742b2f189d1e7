/*
 * Clipped panel whose contents scroll when dragged. Dragging moves the panel object and shifts
 * its clip range the opposite way, so the visible window stays put while the contents move;
 * only the axes whose scale is not zero move. When the press ends, the contents are pulled back
 * so that they cover the window (or, when they are smaller, sit at its top-left) and
 * onDragFinished is raised. mEnableDrag switches dragging off, for example while an icon inside
 * is being dragged. ResetPosition returns to where the panel started.
 */
using UnityEngine;

[AddComponentMenu("NGUIEx/UI/DraggablePanel")]
public class ExUIDraggablePanel : MonoBehaviour
{
    public delegate void OnDragFinished();

    public Vector3 scale = new Vector3(0f, 1f, 0f);
    public float scrollWheelFactor = 20f;
    public bool mEnableDrag = true;
    public ExUIScrollBar verticalScrollBar;
    public OnDragFinished onDragFinished;

    private UIPanel mPanel;
    private Transform mTrans;
    private Vector3 mStartPos;
    private Vector4 mStartClip;
    private bool mStarted = false;
    private bool mPressed = false;

    public UIPanel panel
    {
        get
        {
            if (mPanel == null)
            {
                mPanel = GetComponent<UIPanel>();
            }
            return mPanel;
        }
    }

    public bool isPressed
    {
        get { return mPressed; }
    }

    void Awake()
    {
        RecordStart();
    }

    private void RecordStart()
    {
        if (mStarted)
        {
            return;
        }
        mStarted = true;
        mTrans = transform;
        mStartPos = mTrans.localPosition;
        if (panel != null)
        {
            mStartClip = panel.clipRange;
        }
    }

    public void MoveRelative(Vector3 relative)
    {
        RecordStart();
        relative.x *= scale.x;
        relative.y *= scale.y;
        relative.z = 0f;
        if (relative == Vector3.zero)
        {
            return;
        }

        mTrans.localPosition += relative;
        if (panel != null)
        {
            Vector4 cr = panel.clipRange;
            cr.x -= relative.x;
            cr.y -= relative.y;
            panel.clipRange = cr;
        }
        UpdateScrollBar();
    }

    public void ResetPosition()
    {
        RecordStart();
        mTrans.localPosition = mStartPos;
        if (panel != null)
        {
            panel.clipRange = mStartClip;
        }
        UpdateScrollBar();
    }

    public void Press(bool pressed)
    {
        if (!mEnableDrag && pressed)
        {
            return;
        }

        mPressed = pressed;
        if (!pressed)
        {
            RestrictWithinBounds();
            if (onDragFinished != null)
            {
                onDragFinished();
            }
        }
    }

    public void Drag(Vector2 delta)
    {
        if (!mEnableDrag || !mPressed)
        {
            return;
        }
        MoveRelative(new Vector3(delta.x, delta.y, 0f));
    }

    public void Scroll(float delta)
    {
        if (!mEnableDrag)
        {
            return;
        }
        MoveRelative(new Vector3(0f, -delta * scrollWheelFactor, 0f));
        RestrictWithinBounds();
    }

    /// <summary>
    /// Works in the panel's own space, where the contents stay still and the clip window moves.
    /// </summary>
    public void RestrictWithinBounds()
    {
        if (panel == null)
        {
            return;
        }

        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(mTrans, mTrans);
        Vector4 cr = panel.clipRange;
        float clipMinX = cr.x - cr.z / 2f;
        float clipMaxX = cr.x + cr.z / 2f;
        float clipMinY = cr.y - cr.w / 2f;
        float clipMaxY = cr.y + cr.w / 2f;

        Vector3 offset = Vector3.zero;
        if (b.size.x <= cr.z || clipMinX < b.min.x)
        {
            offset.x = clipMinX - b.min.x;
        }
        else if (clipMaxX > b.max.x)
        {
            offset.x = clipMaxX - b.max.x;
        }

        if (b.size.y <= cr.w || clipMaxY > b.max.y)
        {
            offset.y = clipMaxY - b.max.y;
        }
        else if (clipMinY < b.min.y)
        {
            offset.y = clipMinY - b.min.y;
        }

        MoveRelative(offset);
    }

    private void UpdateScrollBar()
    {
        if (verticalScrollBar == null || panel == null)
        {
            return;
        }

        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(mTrans, mTrans);
        Vector4 cr = panel.clipRange;
        float overflow = b.size.y - cr.w;
        if (overflow <= 0f)
        {
            verticalScrollBar.scrollValue = 0f;
            return;
        }
        verticalScrollBar.scrollValue = (b.max.y - (cr.y + cr.w / 2f)) / overflow;
    }

    void OnDestroy()
    {
        onDragFinished = null;
        verticalScrollBar = null;
    }
}
