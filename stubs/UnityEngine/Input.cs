// Stand-in for UnityEngine.Input, Touch, Screen and Resolution (Unity engine): no device here; keys and buttons read as up,
// no touches, the mouse where it was last put (Input.mousePosition can be set by the host through HeadlessEngine tests);
// a tap's end (UICamera.Click) reads as mouse button 0 released during that frame, as a touch does on the device.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public sealed class Input
    {
        static Vector3 s_MousePosition;
        static int s_MouseUpFrame = -1;

        internal static void ResetState() { s_MousePosition = Vector3.zero; s_MouseUpFrame = -1; }
        internal static void TapEnded() { s_MouseUpFrame = Time.frameCount; }

        public static Vector3 mousePosition { get { return s_MousePosition; } set { s_MousePosition = value; } }
        public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }
        public static bool mousePresent { get { return true; } }
        public static bool anyKey { get { return false; } }
        public static bool anyKeyDown { get { return false; } }
        public static string inputString { get { return ""; } }
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static bool multiTouchEnabled { get; set; }
        public static bool simulateMouseWithTouches { get; set; }
        public static bool touchSupported { get { return false; } }
        public static Vector3 acceleration { get { return Vector3.zero; } }
        public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.Unknown; } }
        public static IMECompositionMode imeCompositionMode { get; set; }
        public static string compositionString { get { return ""; } }
        public static Vector2 compositionCursorPos { get; set; }
        public static bool imeIsSelected { get { return false; } }

        public static Touch GetTouch(int index) { throw new ArgumentOutOfRangeException("index", "Index out of bounds."); }
        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKey(string name) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyDown(string name) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetKeyUp(string name) { return false; }
        /// <summary>
        /// Held and down never read true, even in a tap's frame, so a tap shows only as a release;
        /// on Unity a button's release follows frames where it read as pressed.
        /// </summary>
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_MouseUpFrame == Time.frameCount; }
        public static bool GetButton(string buttonName) { return false; }
        public static bool GetButtonDown(string buttonName) { return false; }
        public static bool GetButtonUp(string buttonName) { return false; }
        public static float GetAxis(string axisName) { return 0f; }
        public static float GetAxisRaw(string axisName) { return 0f; }
        public static void ResetInputAxes() { }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public sealed class Screen
    {
        static int s_Width = 1280, s_Height = 720;

        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }
        /// <summary>
        /// Fixed at 96, whereas Unity gives the device's density, or 0 when it is unknown.
        /// </summary>
        public static float dpi { get { return 96f; } }
        public static bool showCursor { get; set; }
        public static bool lockCursor { get; set; }
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; }
        public static ScreenOrientation orientation { get; set; }
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static Resolution currentResolution { get { Resolution r = new Resolution(); r.width = s_Width; r.height = s_Height; r.refreshRate = 60; return r; } }
        public static Resolution[] resolutions { get { return new Resolution[] { currentResolution }; } }

        /// <summary>
        /// Width and height change at once here; Unity applies a resolution switch only when the
        /// current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { s_Width = width; s_Height = height; fullScreen = fullscreen; }
        /// <summary>
        /// The refresh rate argument is ignored; currentResolution always reports 60.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) { SetResolution(width, height, fullscreen); }
    }
}
