// Stand-in for EasyJoystick (virtual-joystick part of the EasyTouch plug-in for Unity, a locally modified copy):
// the joystick's screen position, whether it is pushed (onVirtualJoystick) and the On_JoystickGUI event (joystick area zone, touch zone) raised when it is drawn
// (each frame: the headless engine calls no OnGUI). The host pushes the stick by setting joystickTouch (offset from the centre).
using UnityEngine;

public class EasyJoystick : MonoBehaviour
{
    public delegate void JoystickGUIHandler(Rect zone, Rect touch);

    public static event JoystickGUIHandler On_JoystickGUI;

    public Vector2 joystickPosition;
    public float zoneRadius = 100f;
    public float touchSize = 30f;
    public Vector2 joystickTouch;

    // True while the virtual joystick is pushed away from its centre.
    public bool onVirtualJoystick()
    {
        return joystickTouch.sqrMagnitude > 0.0001f;
    }

    public static void RaiseJoystickGUI(Rect zone, Rect touch)
    {
        if (On_JoystickGUI != null)
            On_JoystickGUI(zone, touch);
    }

    void Update()
    {
        Rect zone = new Rect(joystickPosition.x - zoneRadius, joystickPosition.y - zoneRadius, zoneRadius * 2f, zoneRadius * 2f);
        Rect touch = new Rect(joystickPosition.x + joystickTouch.x - touchSize, joystickPosition.y + joystickTouch.y - touchSize, touchSize * 2f, touchSize * 2f);
        RaiseJoystickGUI(zone, touch);
    }
}
