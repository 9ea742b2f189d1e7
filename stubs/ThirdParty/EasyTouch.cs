// Stand-in for EasyTouch (touch-input plug-in for Unity, a locally modified copy): static gesture events that the UI
// subscribes to, plus the members the joystick wrapper calls. The host (or a test) raises the events with Raise*.
using UnityEngine;

/// <summary>
/// Nothing here reads touch or mouse input, unlike EasyTouch, which detects the gestures itself
/// each frame; a handler runs only when a Raise method is called, and only while GetEnabled is
/// true.
/// </summary>
public class EasyTouch : MonoBehaviour
{
    public delegate void TouchDownHandler(Gesture gesture);
    public delegate void SlippageStartHandler(Gesture gesture);
    public delegate void SlippageHandler(Gesture gesture);
    public delegate void SlippageEndHandler(Gesture gesture);
    public delegate void SlippageSpringUpHandler(Gesture gesture);
    public delegate void SlippageSpringDownHandler(Gesture gesture);
    public delegate void LongTapStartHandler(Gesture gesture);
    public delegate void LongTapHandler(Gesture gesture);
    public delegate void LongTapEndHandler(Gesture gesture);

    public static event TouchDownHandler On_TouchDown;
    public static event SlippageStartHandler On_SlippageStart;
    public static event SlippageHandler On_Slippage;
    public static event SlippageEndHandler On_SlippageEnd;
    public static event SlippageSpringUpHandler On_SlippageSpring_Up;
    public static event SlippageSpringDownHandler On_SlippageSpring_Down;
    public static event LongTapStartHandler On_LongTapStart;
    public static event LongTapHandler On_LongTap;
    public static event LongTapEndHandler On_LongTapEnd;

    public static EasyTouch instance;

    public bool enable = true;
    public Camera mainCamera;

    void Awake()
    {
        instance = this;
    }

    public void SetMainCamera(Camera cam)
    {
        mainCamera = cam;
    }

    public static void SetEnabled(bool enable)
    {
        if (instance != null)
            instance.enable = enable;
    }

    public static bool GetEnabled()
    {
        return instance == null || instance.enable;
    }

    public static void RaiseTouchDown(Gesture gesture)
    {
        if (GetEnabled() && On_TouchDown != null)
            On_TouchDown(gesture);
    }

    public static void RaiseSlippageStart(Gesture gesture)
    {
        if (GetEnabled() && On_SlippageStart != null)
            On_SlippageStart(gesture);
    }

    public static void RaiseSlippage(Gesture gesture)
    {
        if (GetEnabled() && On_Slippage != null)
            On_Slippage(gesture);
    }

    public static void RaiseSlippageEnd(Gesture gesture)
    {
        if (GetEnabled() && On_SlippageEnd != null)
            On_SlippageEnd(gesture);
    }

    public static void RaiseSlippageSpringUp(Gesture gesture)
    {
        if (GetEnabled() && On_SlippageSpring_Up != null)
            On_SlippageSpring_Up(gesture);
    }

    public static void RaiseSlippageSpringDown(Gesture gesture)
    {
        if (GetEnabled() && On_SlippageSpring_Down != null)
            On_SlippageSpring_Down(gesture);
    }

    public static void RaiseLongTapStart(Gesture gesture)
    {
        if (GetEnabled() && On_LongTapStart != null)
            On_LongTapStart(gesture);
    }

    public static void RaiseLongTap(Gesture gesture)
    {
        if (GetEnabled() && On_LongTap != null)
            On_LongTap(gesture);
    }

    public static void RaiseLongTapEnd(Gesture gesture)
    {
        if (GetEnabled() && On_LongTapEnd != null)
            On_LongTapEnd(gesture);
    }
}
