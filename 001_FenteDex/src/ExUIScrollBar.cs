/*
 * Scroll bar of a list: a background between an up and a down button. backSize scales the
 * background; scrollValue (0 at the top, 1 at the bottom) places the thumb along it.
 */
using UnityEngine;

[AddComponentMenu("NGUIEx/UI/ScrollBar")]
public class ExUIScrollBar : MonoBehaviour
{
    public UISprite background;
    public UISprite thumb;
    public ExUIButton upBar;
    public ExUIButton downBar;

    [HideInInspector][SerializeField] private Vector2 mBackSize = new Vector2(16f, 100f);
    private float mScrollValue = 0f;

    public Vector2 backSize
    {
        get { return mBackSize; }
        set
        {
            if (mBackSize != value)
            {
                mBackSize = value;
                if (background != null)
                {
                    background.transform.localScale = new Vector3(mBackSize.x, mBackSize.y, 1f);
                }
                UpdateThumb();
            }
        }
    }

    public float scrollValue
    {
        get { return mScrollValue; }
        set
        {
            mScrollValue = Mathf.Clamp01(value);
            UpdateThumb();
        }
    }

    private void UpdateThumb()
    {
        if (thumb == null || background == null)
        {
            return;
        }

        float thumbHeight = thumb.transform.localScale.y;
        Vector3 pos = thumb.transform.localPosition;
        pos.y = background.transform.localPosition.y - (mBackSize.y - thumbHeight) * mScrollValue;
        thumb.transform.localPosition = pos;
    }
}
