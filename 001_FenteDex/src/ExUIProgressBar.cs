/*
 * Progress bar: the foreground sprite is stretched along the bar to sliderValue (0 to 1) of its
 * full size, which is read from the sprite in Awake. The bar can carry a label in its centre, on
 * its right and above it; callers write their text directly.
 */
using UnityEngine;

[AddComponentMenu("NGUIEx/UI/ProgressBar")]
public class ExUIProgressBar : MonoBehaviour
{
    public enum Direction
    {
        Horizontal,
        Vertical,
    }

    public UISprite foreground;
    public UILabel centerLabel;
    public UILabel rightLabel;
    public UILabel topLabel;
    public Direction direction = Direction.Horizontal;

    [HideInInspector][SerializeField] private float mValue = 1f;
    private Vector3 mFullSize = Vector3.one;
    private bool mInit = false;

    public float sliderValue
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (mValue != v || !mInit)
            {
                mValue = v;
                UpdateBar();
            }
        }
    }

    void Awake()
    {
        Init();
    }

    private void Init()
    {
        if (mInit)
        {
            return;
        }
        mInit = true;

        if (foreground == null)
        {
            Transform fg = transform.Find("fg");
            foreground = fg != null ? fg.GetComponent<UISprite>() : gameObject.GetComponentInChildren<UISprite>();
        }
        if (foreground != null)
        {
            mFullSize = foreground.transform.localScale;
        }

        if (centerLabel == null)
        {
            centerLabel = ObjectCommon.GetChildComponent<UILabel>(gameObject, "center");
        }
        if (rightLabel == null)
        {
            rightLabel = ObjectCommon.GetChildComponent<UILabel>(gameObject, "right");
        }
        if (topLabel == null)
        {
            topLabel = ObjectCommon.GetChildComponent<UILabel>(gameObject, "top");
        }
    }

    private void UpdateBar()
    {
        Init();
        if (foreground == null)
        {
            return;
        }

        Vector3 scale = mFullSize;
        if (direction == Direction.Horizontal)
        {
            scale.x = mFullSize.x * mValue;
        }
        else
        {
            scale.y = mFullSize.y * mValue;
        }
        foreground.transform.localScale = scale;
        foreground.enabled = mValue > 0f;
    }
}
