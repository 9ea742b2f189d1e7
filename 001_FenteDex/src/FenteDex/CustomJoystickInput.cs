/*
 * Touch and joystick input of the world view, on the "CustomJoystick" object that CustomManager
 * creates with the EasyTouch and EasyJoystick components. While the virtual joystick is pushed it
 * reports the move direction every frame; a touch outside the joystick reports a touch-down at the
 * screen point; EasyTouch's long tap (start, held and moved, end) is reported as the long-tap events.
 */
using UnityEngine;

namespace FenteDex
{
    /// <summary>
    /// Components are obtained in Awake and gestures are subscribed while the object is enabled.
    /// Joystick movement is polled only when OnUpdate is called, which CustomManager.OnUpdate does
    /// each frame.
    /// </summary>
    public class CustomJoystickInput : MonoBehaviour
    {
        public delegate void MoveDirectionHandler(Vector3 dir);
        public delegate void TouchDownHandler(Vector3 pos);
        public delegate void LongTapStartHandler(Vector3 pos);
        public delegate void LongTapMoveHandler(Vector3 pos, Vector3 startPos);
        public delegate void LongTapEndHandler(Vector3 pos, bool isOver);

        public event MoveDirectionHandler OnMoveDirectionEvent;
        public event TouchDownHandler OnTouchDownEvent;
        public event LongTapStartHandler OnLongTapStartEvent;
        public event LongTapMoveHandler OnLongTapMoveEvent;
        public event LongTapEndHandler OnLongTapEndEvent;

        public EasyTouch easyTouch;
        public EasyJoystick easyJoystick;

        // default joystick centre, in screen pixels from the lower-left corner
        public Vector2 mDefaultJoystickPos = new Vector2(120f, 120f);

        /// <summary>
        /// Reuses the EasyTouch and EasyJoystick components already on the object, adds any that
        /// are missing, and then centres the joystick at mDefaultJoystickPos.
        /// </summary>
        void Awake()
        {
            easyTouch = gameObject.GetComponent<EasyTouch>();
            if (easyTouch == null)
                easyTouch = gameObject.AddComponent<EasyTouch>();
            easyJoystick = gameObject.GetComponent<EasyJoystick>();
            if (easyJoystick == null)
                easyJoystick = gameObject.AddComponent<EasyJoystick>();
            ResetJoystickPos();
        }

        /// <summary>
        /// EasyTouch's gesture events are static, so subscribing here and unsubscribing in
        /// OnDisable keeps a disabled or destroyed instance from being called.
        /// </summary>
        void OnEnable()
        {
            EasyTouch.On_TouchDown += OnEasyTouchDown;
            EasyTouch.On_LongTapStart += OnEasyLongTapStart;
            EasyTouch.On_LongTap += OnEasyLongTap;
            EasyTouch.On_LongTapEnd += OnEasyLongTapEnd;
        }

        void OnDisable()
        {
            EasyTouch.On_TouchDown -= OnEasyTouchDown;
            EasyTouch.On_LongTapStart -= OnEasyLongTapStart;
            EasyTouch.On_LongTap -= OnEasyLongTap;
            EasyTouch.On_LongTapEnd -= OnEasyLongTapEnd;
        }

        public void OnUpdate()
        {
            if (easyJoystick == null || !EasyTouch.GetEnabled())
                return;

            // The threshold of 0.0001 on the squared length means a deflection shorter than 0.01
            // reports nothing.
            Vector2 touch = easyJoystick.joystickTouch;
            if (touch.sqrMagnitude > 0.0001f && OnMoveDirectionEvent != null)
            {
                // Screen x and y of the stick map to world x and z. Normalizing keeps only the
                // direction, so a half push and a full push report the same vector.
                Vector3 dir = new Vector3(touch.x, 0.0f, touch.y);
                OnMoveDirectionEvent(dir.normalized);
            }
        }

        private void OnEasyTouchDown(Gesture gesture)
        {
            // A touch that starts inside the joystick circle is left to the joystick and is not
            // reported as a world touch.
            if (gesture == null || screenPointInUI(gesture.position))
                return;
            if (OnTouchDownEvent != null)
                OnTouchDownEvent(new Vector3(gesture.position.x, gesture.position.y, 0.0f));
        }

        private void OnEasyLongTapStart(Gesture gesture)
        {
            if (gesture != null && OnLongTapStartEvent != null)
                OnLongTapStartEvent(new Vector3(gesture.position.x, gesture.position.y, 0.0f));
        }

        private void OnEasyLongTap(Gesture gesture)
        {
            if (gesture != null && OnLongTapMoveEvent != null)
                OnLongTapMoveEvent(new Vector3(gesture.position.x, gesture.position.y, 0.0f), new Vector3(gesture.startPosition.x, gesture.startPosition.y, 0.0f));
        }

        private void OnEasyLongTapEnd(Gesture gesture)
        {
            // isOver is true when the long tap is released over the joystick area.
            if (gesture != null && OnLongTapEndEvent != null)
                OnLongTapEndEvent(new Vector3(gesture.position.x, gesture.position.y, 0.0f), screenPointInUI(gesture.position));
        }

        /// <summary>
        /// True when the screen point lies on the joystick area.
        /// </summary>
        public bool screenPointInUI(Vector2 pos)
        {
            if (easyJoystick == null)
                return false;
            // Squared distance is compared with the squared radius to avoid a square root. With
            // the centre at (120, 120) and a zone radius of 80, the point (180, 170) gives 3600 +
            // 2500 = 6100 ≤ 6400, so it counts as inside.
            float dx = pos.x - easyJoystick.joystickPosition.x;
            float dy = pos.y - easyJoystick.joystickPosition.y;
            return dx * dx + dy * dy <= easyJoystick.zoneRadius * easyJoystick.zoneRadius;
        }

        public void ResetJoystickPos()
        {
            if (easyJoystick == null)
                return;
            easyJoystick.joystickPosition = mDefaultJoystickPos;
            // Zeroing the touch makes OnUpdate stop reporting a direction.
            easyJoystick.joystickTouch = Vector2.zero;
        }

        public void EnableEasyTouch(bool enable)
        {
            // EasyTouch.SetEnabled is a static switch for all of EasyTouch; disabling also
            // recentres the joystick so no leftover direction remains when input comes back.
            EasyTouch.SetEnabled(enable);
            if (!enable)
                ResetJoystickPos();
        }
    }
}
