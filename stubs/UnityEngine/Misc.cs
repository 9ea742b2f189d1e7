// Stand-in for small Unity engine services (UnityEngine): SystemInfo, QualitySettings, Handheld, GUI, GUIStyle, GUIContent,
// GUILayout, GUIUtility, Event, Gizmos, Caching, TouchScreenKeyboard, ScriptableObject, Profiler. Fixed answers, no drawing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

    public sealed class SystemInfo
    {
        public static string deviceName { get { return Environment.MachineName; } }
        public static string deviceModel { get { return "Headless"; } }
        /// <summary>
        /// Built from the machine name, unlike Unity, which returns a hardware-derived identifier.
        /// </summary>
        public static string deviceUniqueIdentifier { get { return "headless-" + Environment.MachineName; } }
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static string processorType { get { return "headless"; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        /// <summary>
        /// Fixed at 4096 MB, unlike Unity, which reports the machine's actual memory;
        /// graphicsMemorySize below is likewise fixed.
        /// </summary>
        public static int systemMemorySize { get { return 4096; } }
        public static int graphicsMemorySize { get { return 1024; } }
        public static string graphicsDeviceName { get { return "Headless"; } }
        public static string graphicsDeviceVendor { get { return "Headless"; } }
        public static string graphicsDeviceVersion { get { return "Headless"; } }
        public static int graphicsDeviceID { get { return 0; } }
        public static int graphicsShaderLevel { get { return 30; } }
        public static bool supportsImageEffects { get { return true; } }
        public static bool supportsRenderTextures { get { return true; } }
        public static bool supportsShadows { get { return true; } }
        public static bool supportsVibration { get { return false; } }
        public static bool supportsAccelerometer { get { return false; } }
        public static bool supportsGyroscope { get { return false; } }
        public static bool supportsLocationService { get { return false; } }
        public static int maxTextureSize { get { return 4096; } }
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return true; }
    }

    public sealed class QualitySettings
    {
        static int s_Level = 2;
        /// <summary>
        /// Always the six default level names, unlike Unity, which returns the levels set up in the
        /// project.
        /// </summary>
        public static string[] names { get { return new string[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
        public static int GetQualityLevel() { return s_Level; }
        public static void SetQualityLevel(int index) { s_Level = index; }
        /// <summary>
        /// applyExpensiveChanges is ignored, and neither overload checks the index against the six
        /// names.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_Level = index; }
        public static void IncreaseLevel() { s_Level++; }
        public static void DecreaseLevel() { if (s_Level > 0) s_Level--; }
        public static int pixelLightCount { get; set; }
        public static int antiAliasing { get; set; }
        public static int vSyncCount { get; set; }
        public static int masterTextureLimit { get; set; }
        public static int maxQueuedFrames { get; set; }
        public static float shadowDistance { get; set; }
        public static float lodBias { get; set; }
        public static int maximumLODLevel { get; set; }
        public static bool softVegetation { get; set; }
    }

    public sealed class Handheld
    {
        /// <summary>
        /// Plays nothing and reports success, unlike Unity, which shows the movie on handheld
        /// devices.
        /// </summary>
        public static bool PlayFullScreenMovie(string path) { return true; }
        public static bool PlayFullScreenMovie(string path, Color bgColor) { return true; }
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) { return true; }
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) { return true; }
        public static void Vibrate() { }
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
        public static bool use32BitDisplayBuffer { get; set; }
    }

    public class GUIContent
    {
        public string text = "";
        public Texture image;
        public string tooltip = "";
        public static GUIContent none { get { return new GUIContent(); } }
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(Texture image) { this.image = image; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
    }

    public sealed class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = Color.black;
    }

    public sealed class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }
    }

    public sealed class GUIStyle
    {
        public string name = "";
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool wordWrap;
        public bool richText;
        public bool stretchWidth;
        public bool stretchHeight;
        public float fixedWidth, fixedHeight;
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyleState hover = new GUIStyleState();
        public GUIStyleState active = new GUIStyleState();
        public GUIStyleState focused = new GUIStyleState();
        public RectOffset border = new RectOffset();
        public RectOffset margin = new RectOffset();
        public RectOffset padding = new RectOffset();
        public static GUIStyle none { get { return new GUIStyle(); } }
        public GUIStyle() { }
        /// <summary>
        /// Copies only name, font, fontSize, alignment and wordWrap, unlike Unity, which copies the
        /// whole style, so colors, offsets and other flags keep their defaults.
        /// </summary>
        public GUIStyle(GUIStyle other) { if (other != null) { name = other.name; font = other.font; fontSize = other.fontSize; alignment = other.alignment; wordWrap = other.wordWrap; } }
        /// <summary>
        /// Measures 8 units per character and 16 high instead of using the font, so "abc" gives
        /// (24, 16) and null content gives (0, 16).
        /// </summary>
        public Vector2 CalcSize(GUIContent content) { return new Vector2((content != null && content.text != null ? content.text.Length : 0) * 8f, 16f); }
        public float CalcHeight(GUIContent content, float width) { return 16f; }
        public float lineHeight { get { return 16f; } }
    }

    public sealed class GUISkin : Object
    {
        public Font font;
        public GUIStyle box = new GUIStyle(), label = new GUIStyle(), textField = new GUIStyle(), textArea = new GUIStyle(), button = new GUIStyle(), toggle = new GUIStyle(), window = new GUIStyle();
        /// <summary>
        /// Returns a fresh default style for any name, unlike Unity, which looks the name up in the
        /// skin.
        /// </summary>
        public GUIStyle GetStyle(string styleName) { return new GUIStyle(); }
    }

    public sealed class GUI
    {
        public static Color color = Color.white;
        public static Color backgroundColor = Color.white;
        public static Color contentColor = Color.white;
        public static bool enabled = true;
        public static bool changed;
        public static int depth;
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static GUISkin skin = new GUISkin();
        public static string tooltip = "";

        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void Label(Rect position, Texture image) { }
        public static void Label(Rect position, GUIContent content) { }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { }
        public static void Box(Rect position, string text) { }
        public static void Box(Rect position, string text, GUIStyle style) { }
        public static void Box(Rect position, Texture image) { }
        public static void Box(Rect position, GUIContent content) { }
        /// <summary>
        /// Never reports a click, unlike Unity, which returns true when the button is pressed; the
        /// text, toggle and slider methods below likewise hand back their input unchanged.
        /// </summary>
        public static bool Button(Rect position, string text) { return false; }
        public static bool Button(Rect position, string text, GUIStyle style) { return false; }
        public static bool Button(Rect position, Texture image) { return false; }
        public static bool Button(Rect position, GUIContent content) { return false; }
        public static bool Button(Rect position, GUIContent content, GUIStyle style) { return false; }
        public static bool RepeatButton(Rect position, string text) { return false; }
        public static string TextField(Rect position, string text) { return text; }
        public static string TextField(Rect position, string text, int maxLength) { return text; }
        public static string TextField(Rect position, string text, GUIStyle style) { return text; }
        public static string PasswordField(Rect position, string password, char maskChar) { return password; }
        public static string TextArea(Rect position, string text) { return text; }
        public static string TextArea(Rect position, string text, int maxLength) { return text; }
        public static string TextArea(Rect position, string text, GUIStyle style) { return text; }
        public static bool Toggle(Rect position, bool value, string text) { return value; }
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return value; }
        public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue) { return value; }
        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) { }
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { }
        public static void BeginGroup(Rect position) { }
        public static void EndGroup() { }
        public static void FocusControl(string name) { }
        public static void SetNextControlName(string name) { }
        public static string GetNameOfFocusedControl() { return ""; }
        /// <summary>
        /// The window function is never called, unlike Unity, which calls it to draw the window
        /// contents.
        /// </summary>
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { return clientRect; }
        public static void DragWindow() { }
        public static void DragWindow(Rect position) { }
        public delegate void WindowFunction(int id);
    }

    public enum ScaleMode { StretchToFill = 0, ScaleAndCrop = 1, ScaleToFit = 2 }

    public sealed class GUILayoutOption { }

    public sealed class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(Texture image, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) { return false; }
        public static string TextField(string text, params GUILayoutOption[] options) { return text; }
        public static string TextArea(string text, params GUILayoutOption[] options) { return text; }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
        public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption(); }
        public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption(); }
        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
        public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(); }
    }

    public sealed class GUIUtility
    {
        public static int hotControl { get; set; }
        public static int keyboardControl { get; set; }
        public static string systemCopyBuffer { get; set; }
        public static int GetControlID(FocusType focus) { return 0; }
        public static Vector2 GUIToScreenPoint(Vector2 guiPoint) { return guiPoint; }
        public static Vector2 ScreenToGUIPoint(Vector2 screenPoint) { return screenPoint; }
    }

    public enum FocusType { Native = 0, Keyboard = 1, Passive = 2 }

    public sealed class Event
    {
        public EventType type;
        public KeyCode keyCode;
        public char character;
        public EventModifiers modifiers;
        public Vector2 mousePosition;
        public Vector2 delta;
        public int button;
        public int clickCount;
        public string commandName = "";

        /// <summary>No GUI events are produced here.</summary>
        public static Event current { get; set; }

        public bool shift { get { return (modifiers & EventModifiers.Shift) != 0; } }
        public bool control { get { return (modifiers & EventModifiers.Control) != 0; } }
        public bool alt { get { return (modifiers & EventModifiers.Alt) != 0; } }
        public bool command { get { return (modifiers & EventModifiers.Command) != 0; } }
        public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
        public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag; } }
        public void Use() { type = EventType.Used; }
        /// <summary>
        /// The key string is ignored and only the type is set, unlike Unity, which parses it into
        /// keyCode and modifiers.
        /// </summary>
        public static Event KeyboardEvent(string key) { Event e = new Event(); e.type = EventType.KeyDown; return e; }
    }

    public sealed class TextEditor
    {
        public string content = "";
        public string text { get { return content; } set { content = value; } }
        public void SelectAll() { }
        /// <summary>
        /// Copies the whole content rather than a selection, and Paste replaces all of it, unlike
        /// Unity, which works on the selected text.
        /// </summary>
        public void Copy() { GUIUtility.systemCopyBuffer = content; }
        public void Paste() { content = GUIUtility.systemCopyBuffer ?? ""; }
    }

    public sealed class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawRay(Ray r) { }
        public static void DrawIcon(Vector3 center, string name) { }
    }

    public sealed class Caching
    {
        public static bool enabled { get { return true; } set { } }
        public static long maximumAvailableDiskSpace { get; set; }
        /// <summary>
        /// A fixed 2^32 bytes free and nothing occupied, unlike Unity, which reports the real
        /// cache.
        /// </summary>
        public static long spaceFree { get { return 1L << 32; } }
        public static long spaceOccupied { get { return 0; } }
        public static int expirationDelay { get; set; }
        public static bool ready { get { return true; } }
        public static bool CleanCache() { return true; }
        public static bool IsVersionCached(string url, int version) { return false; }
    }

    public sealed class TouchScreenKeyboard
    {
        public string text = "";
        public bool active;
        /// <summary>
        /// Reads as finished and not canceled at once, unlike Unity, where done turns true when the
        /// user closes the keyboard.
        /// </summary>
        public bool done { get { return true; } }
        public bool wasCanceled { get { return false; } }
        public static bool hideInput { get; set; }
        public static bool visible { get { return false; } }
        public static bool isSupported { get { return false; } }
        public static Rect area { get { return new Rect(); } }
        public static TouchScreenKeyboard Open(string text) { TouchScreenKeyboard k = new TouchScreenKeyboard(); k.text = text ?? ""; return k; }
        /// <summary>
        /// Every overload ignores all arguments but text, and no keyboard is shown.
        /// </summary>
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType) { return Open(text); }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection) { return Open(text); }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline) { return Open(text); }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure) { return Open(text); }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert) { return Open(text); }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder) { return Open(text); }
    }

    public class ScriptableObject : Object
    {
        public ScriptableObject() { }

        public static ScriptableObject CreateInstance(string className)
        {
            foreach (System.Reflection.Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type t in types)
                    if (t != null && t.Name == className && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
            }
            return null;
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject o = (ScriptableObject)Activator.CreateInstance(type, true);
            MessageInvoker.Call(o, "Awake", null, false);
            MessageInvoker.Call(o, "OnEnable", null, false);
            return o;
        }

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public void SetDirty() { }
    }

    public sealed class Profiler
    {
        public static bool enabled { get; set; }
        public static void BeginSample(string name) { }
        public static void BeginSample(string name, Object targetObject) { }
        public static void EndSample() { }
        /// <summary>
        /// Both this and GetMonoHeapSize return the GC's current total truncated to uint, unlike
        /// Unity, where heap size also counts reserved space.
        /// </summary>
        public static uint GetMonoUsedSize() { return (uint)GC.GetTotalMemory(false); }
        public static uint GetMonoHeapSize() { return (uint)GC.GetTotalMemory(false); }
        public static uint usedHeapSize { get { return (uint)GC.GetTotalMemory(false); } }
    }
}
