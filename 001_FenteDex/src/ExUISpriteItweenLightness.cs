/*
 * Makes a sprite pulse in brightness. Its start and end brightness and the cycle time are shared
 * with the ExUIPanelLightnessControl above it, which it joins on Start and which then calls
 * SetLightScale every frame; the sprite's colour is its original colour with red, green and blue
 * multiplied by the scale.
 */
using UnityEngine;

[AddComponentMenu("NGUIEx/Tween/SpriteLightness")]
public class ExUISpriteItweenLightness : MonoBehaviour
{
    public float start = 1f;
    public float end = 1f;
    public float cycleTime = 0.2f;

    private UIWidget mWidget;
    private Color mBaseColor = Color.white;

    void Awake()
    {
        mWidget = GetComponent<UIWidget>();
        if (mWidget != null)
        {
            mBaseColor = mWidget.color;
        }
    }

    void Start()
    {
        ExUIPanelLightnessControl control = NGUITools.FindInParents<ExUIPanelLightnessControl>(gameObject);
        if (control != null)
        {
            control.Add(this);
        }
    }

    public void SetLightScale(float scale)
    {
        if (mWidget == null)
        {
            return;
        }

        Color c = mBaseColor;
        c.r = Mathf.Clamp01(c.r * scale);
        c.g = Mathf.Clamp01(c.g * scale);
        c.b = Mathf.Clamp01(c.b * scale);
        mWidget.color = c;
    }
}
