// Stand-in for UnityEngine.Debug (Unity engine): log lines go to stderr (HeadlessEngine.LogToConsole) and to the callbacks
// registered with Application.RegisterLogCallback / Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public sealed class Debug
    {
        public static bool isDebugBuild { get { return HeadlessEngine.IsDebugBuild; } }
        public static bool developerConsoleVisible { get; set; }

        public static void Log(object message) { Application.Emit(ToText(message), LogType.Log, null); }
        /// <summary>
        /// The context object is ignored here and in every overload that takes one, while Unity
        /// uses it to highlight that object in the editor.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogFormat(Object context, string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Application.Emit(ToText(message), LogType.Warning, null); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogWarningFormat(Object context, string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogError(object message) { Application.Emit(ToText(message), LogType.Error, null); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogErrorFormat(Object context, string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception exception)
        {
            Application.Emit(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace ?? "");
        }
        public static void LogException(Exception exception, Object context) { LogException(exception); }

        public static void Assert(bool condition) { if (!condition) Application.Emit("Assertion failed", LogType.Assert, null); }
        public static void Assert(bool condition, string message) { if (!condition) Application.Emit(message, LogType.Assert, null); }
        public static void Assert(bool condition, object message) { if (!condition) Application.Emit(ToText(message), LogType.Assert, null); }

        /// <summary>
        /// Break, ClearDeveloperConsole and the DrawLine and DrawRay overloads do nothing in this
        /// stub, while Unity pauses the editor, clears the console and draws lines in the Scene
        /// view.
        /// </summary>
        public static void Break() { }
        public static void ClearDeveloperConsole() { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }

        static string ToText(object message) { return message == null ? "Null" : message.ToString(); }
    }
}
