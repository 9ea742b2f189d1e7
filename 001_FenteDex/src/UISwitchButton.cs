/*
 * Turns ExUIButton into an on/off toggle. Each click flips PressDown, which swaps switchTarget
 * between downSprite and upSprite, makes it pixel-perfect and raises OnPressDown with the new
 * state. Setting PressDown directly does the same, but nothing changes while disable is set or
 * when the value is unchanged.
 */
using UnityEngine;

[AddComponentMenu("NGUIEx/UI/SwitchButton")]
[ExecuteInEditMode]
public class UISwitchButton : ExUIButton 
{
	
    public delegate void PressStateEvent(bool pressed);

    public PressStateEvent OnPressDown;

    public UISprite switchTarget;

	[HideInInspector][SerializeField]
	private Vector2 mSwitchSize;

    public string downSprite;
    public string upSprite;

    private bool isPressDown;

    /// <summary>
    /// The size is applied as the target's local scale, and only when it differs from the stored
    /// value. mSwitchSize is serialized but hidden in the inspector.
    /// </summary>
    public Vector2 SwitchSize
    {
        get { return mSwitchSize; }
        set
        {
            if (mSwitchSize != value)
            {
                mSwitchSize = value;

                if (switchTarget != null)
                {
                    switchTarget.transform.localScale = mSwitchSize;
                }

            }
        }
    }

    public bool PressDown
    {
        get { return isPressDown; }
        set
        {
            if(value != isPressDown && !disable)
            {
                isPressDown = value;
                SetButtonState();
            }
        }
    }

    void SetButtonState()
    {
        // OnPressDown fires only when switchTarget is set, so without a target the state flips
        // silently.
        if(switchTarget != null)
        {
            switchTarget.spriteName = isPressDown ? downSprite : upSprite;
            switchTarget.MakePixelPerfect();
            if (OnPressDown != null)
                OnPressDown(isPressDown);
        }
    }

    void OnClick()
    {
        if (disable)
            return;

        PressDown = !isPressDown;
    }
}
