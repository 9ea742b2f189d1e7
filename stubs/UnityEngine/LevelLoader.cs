// Part of the stand-in for the Unity engine (UnityEngine, internal): Application.LoadLevel*. A level load runs at the end of a
// frame (an async one at the end of the next frame): the roots not marked DontDestroyOnLoad are destroyed (unless additive),
// DataRoot/Levels/<name>.prefab, if present, is instantiated (names kept), then OnLevelWasLoaded(index) is sent.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    internal static class LevelLoader
    {
        class Request
        {
            public string name;
            public bool additive;
            public bool async;
            public int frame;
            public AsyncOperation op;
        }

        static readonly List<Request> s_Pending = new List<Request>();
        static readonly List<string> s_Names = new List<string>();
        internal static string LoadedLevelName = "";
        internal static int LoadedLevel;

        internal static bool IsLoading { get { return s_Pending.Count > 0; } }
        internal static int LevelCount { get { return s_Names.Count; } }

        internal static void Clear()
        {
            s_Pending.Clear();
            LoadedLevelName = "";
            LoadedLevel = 0;
        }

        internal static string NameOf(int index)
        {
            if (index >= 0 && index < s_Names.Count) return s_Names[index];
            return index.ToString();
        }

        static int IndexOf(string name)
        {
            int i = s_Names.IndexOf(name);
            if (i < 0) { s_Names.Add(name); i = s_Names.Count - 1; }
            return i;
        }

        internal static AsyncOperation RequestLoad(string name, bool additive, bool async)
        {
            Request r = new Request();
            r.name = name;
            r.additive = additive;
            r.async = async;
            r.frame = Time.frameCount;
            r.op = new AsyncOperation();
            s_Pending.Add(r);
            return async ? r.op : null;
        }

        internal static void RunPending()
        {
            foreach (Request r in s_Pending.ToArray())
            {
                if (r.async && Time.frameCount <= r.frame)
                {
                    r.op.m_Progress = 0.9f;
                    continue;
                }
                s_Pending.Remove(r);
                Load(r);
            }
        }

        static void Load(Request r)
        {
            // Roots go before the file is checked, so a name with no level file still empties the
            // scene and counts as loaded; Unity logs an error and loads nothing for a level not in
            // the build settings.
            if (!r.additive)
            {
                foreach (GameObject root in HeadlessEngine.s_Roots.ToArray())
                    if (!root.m_DontDestroyOnLoad) HeadlessEngine.DestroyNow(root);
            }
            string file = Path.Combine(Path.Combine(HeadlessEngine.DataRoot, "Levels"), r.name + ".prefab");
            if (File.Exists(file))
            {
                List<GameObject> templates = PrefabText.ParseFile(file, r.name + ".prefab");
                foreach (GameObject t in templates)
                {
                    GameObject live = Cloner.InstantiateKeepName(t);
                    if (!r.additive) live.m_DontDestroyOnLoad = false;
                }
                foreach (GameObject t in templates) HeadlessEngine.DestroyNow(t);
            }
            LoadedLevelName = r.name;
            // Indices count names in the order they were first loaded, not the build-settings
            // order Unity uses.
            LoadedLevel = IndexOf(r.name);
            Time.LevelLoaded();
            HeadlessEngine.SendToAllActive("OnLevelWasLoaded", LoadedLevel, true);
            r.op.Complete();
        }
    }
}
