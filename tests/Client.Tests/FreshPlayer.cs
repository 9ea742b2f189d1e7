using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using System.Text.RegularExpressions;

/// <summary>A start of the client as in a process of its own: the engine stand-in, the client, the native layer and the
/// player are loaded afresh (their statics hold the game's state), then the first scene is laid out and the first frame
/// runs. Driven through the player's commands (PlayerSession.Execute / RunUntil); the engine log is kept for reports.</summary>
public sealed class FreshPlayer : IDisposable
{
    sealed class Context : AssemblyLoadContext
    {
        static readonly string[] Own = { "Client", "Stubs", "Player", "Native", "LitJSON" };

        public Context() : base("client start") { }

        protected override Assembly Load(AssemblyName name)
        {
            if (Array.IndexOf(Own, name.Name) < 0) return null;
            return LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
        }
    }

    /// <summary>A copy of the data folder in a temp folder (Root) whose server list URL is the test server's (its login
    /// address), with an empty persistent folder (Root/Device) given to the engine through the environment. Dispose puts
    /// the environment back and deletes the copy.</summary>
    public sealed class DataCopy : IDisposable
    {
        readonly string mPersistentEnv = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_PATH");
        readonly string mPrefsEnv = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
        public readonly string Root;

        public DataCopy(string prefix, string loginAddress)
        {
            Root = Path.Combine(Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N"));
            foreach (string f in Directory.GetFiles(Data.Root, "*", SearchOption.AllDirectories))
            {
                string rel = Path.GetRelativePath(Data.Root, f);
                if (rel.StartsWith("Persistent")) continue;
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Root, rel)));
                File.Copy(f, Path.Combine(Root, rel));
            }
            string url = Path.Combine(Root, "Resources", "srvlist_url.xml");
            File.WriteAllText(url, Regex.Replace(File.ReadAllText(url), @"127\.0\.0\.1:\d+", loginAddress));
            string config = Path.Combine(Root, "Raw", "DataIOS", "config.ab", "config", "client_config.xml");
            File.WriteAllText(config, Regex.Replace(File.ReadAllText(config), @"127\.0\.0\.1:\d+", loginAddress));
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_PATH", Path.Combine(Root, "Device"));
            Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", Path.Combine(Root, "Device", "PlayerPrefs.txt"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_PATH", mPersistentEnv);
            Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", mPrefsEnv);
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }

    readonly Context mContext = new Context();
    readonly Assembly mPlayer;
    readonly object mSession;
    readonly StringWriter mOut = new StringWriter();
    readonly StringWriter mLog = new StringWriter();
    readonly TextWriter mStderr = Console.Error;

    public FreshPlayer(string dataRoot)
    {
        Console.SetError(mLog);
        mPlayer = mContext.LoadFromAssemblyName(new AssemblyName("Player"));
        Assembly client = mContext.LoadFromAssemblyName(new AssemblyName("Client"));
        Type engine = mContext.LoadFromAssemblyName(new AssemblyName("Stubs")).GetType("UnityEngine.HeadlessEngine", true);
        engine.GetProperty("DataRoot").SetValue(null, dataRoot);
        mContext.LoadFromAssemblyName(new AssemblyName("Native")).GetType("HeadlessNative.NativeLayer", true)
            .GetMethod("Install").Invoke(null, new object[] { client });
        mPlayer.GetType("HeadlessPlayer.HeadlessScene", true).GetMethod("Build").Invoke(null, null);
        mSession = Activator.CreateInstance(mPlayer.GetType("HeadlessPlayer.PlayerSession", true), mOut);
        Call("RunFrames", 1);
    }

    object Call(string method, params object[] args)
    {
        try { return mSession.GetType().GetMethod(method).Invoke(mSession, args); }
        catch (TargetInvocationException e) { throw e.InnerException; }
    }

    int Failures { get { return (int)mSession.GetType().GetField("Failures").GetValue(mSession); } }

    /// <summary>Runs frames until the screen shows text (at most seconds).</summary>
    public bool Until(string text, float seconds) { return (bool)Call("RunUntil", text, seconds); }

    /// <summary>Carries out a player command; false when it failed.</summary>
    public bool Do(string command)
    {
        int failures = Failures;
        Call("Execute", command);
        return Failures == failures;
    }

    /// <summary>The screen as text (ScreenText).</summary>
    public string Screen { get { return (string)mPlayer.GetType("HeadlessPlayer.ScreenText", true).GetMethod("Render").Invoke(null, null); } }

    public string Report() { return "screen:\n" + Screen + "\nplayer:\n" + mOut + "\nlog:\n" + mLog; }

    public void Dispose()
    {
        Call("Execute", "quit");
        Console.SetError(mStderr);
    }
}
