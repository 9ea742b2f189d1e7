/*
 * Draws the on-screen joystick by following EasyJoystick's GUI callback, moving the area and touch
 * sprites to the reported screen rectangles converted through the UI camera. A touch start shows
 * it at full alpha, and a touch up starts a linear fade over mTime seconds. When the fade ends the
 * panel is marked hidden and the joystick is reset through CustomManager. Awake subscribes the
 * callback and OnRemove removes it.
 */
using UnityEngine;
using FenteDex;

/// <summary>
/// UI摇杆表现
/// </summary>
public class UIJoyStickPanel : GameUIPanelBase
{ 
    private Transform joystickAreaZone;
    private Transform joystickDeadZone;
    private Transform joystickTouchZone;

    private Vector3 tempPos = Vector3.zero;
    /// <summary>
    /// mAutoAlpha is true while fading, mCurTime is the time the fade started, and mTime is its
    /// length in seconds.
    /// </summary>
    private bool mAutoAlpha = false;
    private float mCurTime = 0.0f;
    private float mTime = 1.0f;
    private bool mHide = false;
    private bool mFirst = false;
    /// <summary>
    /// Last area rectangle applied, used to skip moves when its corner has not changed.
    /// </summary>
    private Rect mZone;

    private void Awake()
    {
        GameObject objCover = ObjectCommon.GetChild(gameObject, "Window");

        GameObject joystickTouchZoneNode = ObjectCommon.GetChild(objCover, "touch");
        if (joystickTouchZoneNode != null)
        {
            joystickTouchZone = joystickTouchZoneNode.transform;
        }

        GameObject joystickAreaZoneNode = ObjectCommon.GetChild(objCover, "ss1");
        if (joystickAreaZoneNode != null)
        {
            joystickAreaZone = joystickAreaZoneNode.transform;
        }

        // This is a static event, so OnRemove must unsubscribe to stop callbacks reaching a
        // removed panel.
        EasyJoystick.On_JoystickGUI += OnJoystickGUI;
        // Hidden until the first touch.
        mHide = true;
    }

    public void OnJoystickTouchUp()
    {
        if (mHide)
            return;
        if (mAutoAlpha)      // 已经在淡出，不用再设置了
            return;

        // The fade counts from now; Update lowers alpha from here.
        mAutoAlpha = true;
        mCurTime = Time.time;
    }

    public void OnJoystickTouchStart()
    {
        mAutoAlpha = false;
        SetAlpha(1.0f);
        mHide = false;
    }

    public override void OnShow()
    {
        if (Singleton<CustomManager>.GetInstance().CustomJoystickInput != null)
        {
            Singleton<CustomManager>.GetInstance().CustomJoystickInput.ResetJoystickPos();
        }
    }

    /// <summary>
    /// On close both sprites are put back at the joystick's own screen position, converted to world
    /// space through the UI camera.
    /// </summary>
    public override void OnClose()
    {
        if (joystickAreaZone != null)
        {
            //调整鼠标操纵杆位置
            if (Singleton<CustomManager>.GetInstance().CustomJoystickInput != null && Singleton<CustomManager>.GetInstance().CustomJoystickInput.easyJoystick != null)
            {
                tempPos.Set(Singleton<CustomManager>.GetInstance().CustomJoystickInput.easyJoystick.joystickPosition.x
                    , Singleton<CustomManager>.GetInstance().CustomJoystickInput.easyJoystick.joystickPosition.y, 0.0f);
                joystickAreaZone.position = UICamera.currentCamera.ScreenToWorldPoint(tempPos);
            }
        }
        if (joystickTouchZone != null)
        {
            //调整鼠标操纵杆位置
            if (Singleton<CustomManager>.GetInstance().CustomJoystickInput != null && Singleton<CustomManager>.GetInstance().CustomJoystickInput.easyJoystick != null)
            {
                tempPos.Set(Singleton<CustomManager>.GetInstance().CustomJoystickInput.easyJoystick.joystickPosition.x
                    , Singleton<CustomManager>.GetInstance().CustomJoystickInput.easyJoystick.joystickPosition.y, 0.0f);
                joystickTouchZone.position = UICamera.currentCamera.ScreenToWorldPoint(tempPos);
            }
        }
    }

    public override void OnRemove()
    {
        EasyJoystick.On_JoystickGUI -= OnJoystickGUI;
    }

    private void Update()
    {
        if (mAutoAlpha)
        {
            // Linear fade: with mTime 1, alpha is 0.75 at 0.25 s after touch up, and reaches zero
            // at 1 s.
            float fAlpha = 1.0f - (Time.time - mCurTime) / mTime;
            if (fAlpha > 0.0f)
            {
                SetAlpha(fAlpha);
            }
            else
            {
                // At the end alpha returns to 1 while mHide marks the joystick hidden, and
                // ResetJoystickPos is called.
                mAutoAlpha = false;
                mHide = true;
                SetAlpha(1.0f);
                Singleton<CustomManager>.GetInstance().CustomJoystickInput.ResetJoystickPos();
            }
        }
    }

    public void OnJoystickGUI(Rect zone, Rect touch)
    {
        if (!gameObject.activeSelf)
            return;

        if (mHide && mFirst)
            return;
        mFirst = false;

        if (joystickAreaZone != null)
        {
            // The area sprite moves only when the zone's minimum corner changes.
            if (mZone.xMin != zone.xMin || mZone.yMin != zone.yMin)
            {
                tempPos.Set(zone.xMin, zone.yMin, 0.0f);
                joystickAreaZone.position = UICamera.currentCamera.ScreenToWorldPoint(tempPos);
                mZone = zone;
            }
        }

        if (joystickTouchZone != null)
        {
            // The touch sprite follows the touch rectangle on every callback.
            tempPos.Set(touch.xMin, touch.yMin, 0.0f);
            joystickTouchZone.position = UICamera.currentCamera.ScreenToWorldPoint(tempPos);
        }
    }
}
