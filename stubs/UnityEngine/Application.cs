// Stand-in for UnityEngine.Application (Unity engine): platform, data paths under HeadlessEngine.DataRoot, log callbacks and
// level loading (see LevelLoader).
using System;
using System.Diagnostics;
using System.IO;

namespace UnityEngine
{
    public sealed class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static LogCallback s_LogHandler;
        static readonly object s_LogLock = new object();

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        public static void RegisterLogCallback(LogCallback handler) { s_LogHandler = handler; }
        public static void RegisterLogCallbackThreaded(LogCallback handler) { s_LogHandler = handler; }

        internal static void Emit(string message, LogType type, string stackTrace)
        {
            if (HeadlessEngine.LogToConsole)
            {
                string prefix = type == LogType.Log ? "" : (type == LogType.Warning ? "Warning: " : type + ": ");
                lock (s_LogLock)
                {
                    Console.Error.WriteLine(prefix + message);
                    if (stackTrace != null && (type == LogType.Exception)) Console.Error.WriteLine(stackTrace);
                }
            }
            LogCallback h = s_LogHandler;
            LogCallback e1 = logMessageReceived;
            LogCallback e2 = logMessageReceivedThreaded;
            if (h == null && e1 == null && e2 == null) return;
            if (stackTrace == null) stackTrace = new StackTrace(2, false).ToString();
            if (h != null) h(message, stackTrace, type);
            if (e1 != null) e1(message, stackTrace, type);
            if (e2 != null) e2(message, stackTrace, type);
        }

        public static RuntimePlatform platform { get { return HeadlessEngine.Platform; } }
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static bool isWebPlayer { get { return false; } }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; }
        /// <summary>
        /// These are fixed strings in this stub, where Unity reads them from the running engine and
        /// the build settings.
        /// </summary>
        public static string unityVersion { get { return "4.7.2f1"; } }
        public static string version { get { return "1.0"; } }
        public static string bundleIdentifier { get { return "headless"; } }
        public static string productName { get { return "headless"; } }
        public static string companyName { get { return "headless"; } }
        /// <summary>
        /// This is fixed in this stub; Unity reports the language of the device.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.ChineseSimplified; } }
        public static ThreadPriority backgroundLoadingPriority { get; set; }
        public static bool isLoadingLevel { get { return LevelLoader.IsLoading; } }
        /// <summary>
        /// This always reports the local network here; Unity reports the device's actual
        /// connection.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        /// <summary>DataRoot itself.</summary>
        public static string dataPath { get { return HeadlessEngine.DataRoot; } }

        /// <summary>DataRoot/StreamingAssets.</summary>
        public static string streamingAssetsPath { get { return Path.Combine(HeadlessEngine.DataRoot, "StreamingAssets"); } }

        /// <summary>Env UNITY_PERSISTENT_PATH, else DataRoot/Persistent (created on first use); when that cannot be created,
        /// &lt;temp&gt;/headless-persistent.</summary>
        public static string persistentDataPath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_PATH");
                string p = !string.IsNullOrEmpty(env) ? env : Path.Combine(HeadlessEngine.DataRoot, "Persistent");
                try { Directory.CreateDirectory(p); }
                catch (Exception)
                {
                    p = Path.Combine(Path.GetTempPath(), "headless-persistent");
                    Directory.CreateDirectory(p);
                }
                return p;
            }
        }

        public static string temporaryCachePath
        {
            get
            {
                string p = Path.Combine(persistentDataPath, "Cache");
                try { Directory.CreateDirectory(p); } catch (Exception) { }
                return p;
            }
        }

        // ---- levels ----
        public static string loadedLevelName { get { return LevelLoader.LoadedLevelName; } }
        public static int loadedLevel { get { return LevelLoader.LoadedLevel; } }
        public static int levelCount { get { return LevelLoader.LevelCount; } }

        public static void LoadLevel(string name) { LevelLoader.RequestLoad(name, false, false); }
        public static void LoadLevel(int index) { LevelLoader.RequestLoad(LevelLoader.NameOf(index), false, false); }
        public static AsyncOperation LoadLevelAsync(string levelName) { return LevelLoader.RequestLoad(levelName, false, true); }
        public static AsyncOperation LoadLevelAsync(int index) { return LevelLoader.RequestLoad(LevelLoader.NameOf(index), false, true); }
        public static void LoadLevelAdditive(string name) { LevelLoader.RequestLoad(name, true, false); }
        public static void LoadLevelAdditive(int index) { LevelLoader.RequestLoad(LevelLoader.NameOf(index), true, false); }
        public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return LevelLoader.RequestLoad(levelName, true, true); }
        public static AsyncOperation LoadLevelAdditiveAsync(int index) { return LevelLoader.RequestLoad(LevelLoader.NameOf(index), true, true); }

        public static bool CanStreamedLevelBeLoaded(string levelName) { return true; }
        public static bool CanStreamedLevelBeLoaded(int levelIndex) { return true; }
        public static float GetStreamProgressForLevel(string levelName) { return 1f; }
        public static float GetStreamProgressForLevel(int levelIndex) { return 1f; }

        public static void Quit() { HeadlessEngine.Quit(); }
        /// <summary>
        /// OpenURL only logs the address here, where Unity opens it in the browser; ExternalCall
        /// and ExternalEval do nothing, where Unity runs script in the web player's page.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
        public static void ExternalCall(string functionName, params object[] args) { }
        public static void ExternalEval(string script) { }
        /// <summary>
        /// Both overloads write no file here; Unity saves a PNG of the screen under the given name.
        /// </summary>
        public static void CaptureScreenshot(string filename) { }
        public static void CaptureScreenshot(string filename, int superSize) { }
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8,
        Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17,
        Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26,
        Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34,
        Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41,
        Unknown = 42, Hungarian = 18
    }
}
