// Stand-in for UnityEngine.AssetBundle (Unity engine): a bundle on disk is a plain folder (e.g. AllConfig.ab/ holding
// config.txt, msg.bytes, PLo_Login.prefab...); a downloaded bundle is a zip of such a folder. Assets are found by file name
// without extension (case-insensitive), or by relative path; see AssetFiles for what each extension becomes.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        class Entry
        {
            public string path;       // relative, '/' separated
            public Func<byte[]> read;
        }

        /// <summary>NOT a Unity API. What a text file of a bundle becomes when loaded without a type (or as Object): the
        /// project's own text asset type, which its bundles hold (a built bundle keeps the project's serialized objects).
        /// The project registers it (name without extension, text); unset, text files load as TextAsset.</summary>
        public static Func<string, string, Object> TextHolder;

        readonly List<Entry> m_Entries = new List<Entry>();
        readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        bool m_Unloaded;

        AssetBundle() { }

        /// <summary>Opens a bundle folder, or a zip file of one.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            if (Directory.Exists(path)) return FromFolder(path);
            if (File.Exists(path)) return FromZip(File.ReadAllBytes(path), Path.GetFileName(path));
            Debug.LogError("Unable to open archive file: " + path);
            return null;
        }

        /// <summary>
        /// The crc and offset are ignored here; Unity rejects a bundle whose checksum does not
        /// match and reads the bundle from that position in the file.
        /// </summary>
        public static AssetBundle LoadFromFile(string path, uint crc) { return LoadFromFile(path); }
        public static AssetBundle LoadFromFile(string path, uint crc, ulong offset) { return LoadFromFile(path); }
        public static AssetBundle CreateFromFile(string path) { return LoadFromFile(path); }
        /// <summary>
        /// The bytes must be a zip of a bundle folder in this stub, where Unity expects the bytes
        /// of a built bundle.
        /// </summary>
        public static AssetBundle LoadFromMemory(byte[] binary) { return FromZip(binary, "memory"); }
        public static AssetBundle CreateFromMemoryImmediate(byte[] binary) { return FromZip(binary, "memory"); }
        /// <summary>
        /// The bundle is opened before the request is returned, where Unity loads it in the
        /// background over later frames.
        /// </summary>
        public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
        {
            AssetBundleCreateRequest r = new AssetBundleCreateRequest();
            r.m_AssetBundle = FromZip(binary, "memory");
            r.Complete();
            return r;
        }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            AssetBundleCreateRequest r = new AssetBundleCreateRequest();
            r.m_AssetBundle = LoadFromFile(path);
            r.Complete();
            return r;
        }
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) { return CreateFromMemory(binary); }

        internal static AssetBundle FromFolder(string folder)
        {
            AssetBundle b = new AssetBundle();
            b.name = Path.GetFileName(folder.TrimEnd('/', '\\'));
            string root = Path.GetFullPath(folder);
            foreach (string f in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
            {
                Entry e = new Entry();
                e.path = Path.GetRelativePath(root, f).Replace('\\', '/');
                string file = f;
                e.read = () => File.ReadAllBytes(file);
                b.m_Entries.Add(e);
            }
            b.m_Entries.Sort((x, y) => string.CompareOrdinal(x.path, y.path));
            return b;
        }

        internal static AssetBundle FromZip(byte[] zip, string name)
        {
            AssetBundle b = new AssetBundle();
            b.name = name;
            try
            {
                using (ZipArchive archive = new ZipArchive(new MemoryStream(zip), ZipArchiveMode.Read))
                {
                    List<ZipArchiveEntry> files = new List<ZipArchiveEntry>();
                    foreach (ZipArchiveEntry z in archive.Entries) if (!z.FullName.EndsWith("/")) files.Add(z);
                    // a zip of a folder: drop the common top folder when every entry sits under it
                    string prefix = null;
                    foreach (ZipArchiveEntry z in files)
                    {
                        int slash = z.FullName.IndexOf('/');
                        string top = slash > 0 ? z.FullName.Substring(0, slash + 1) : "";
                        if (prefix == null) prefix = top;
                        else if (prefix != top) prefix = "";
                    }
                    if (prefix == null) prefix = "";
                    foreach (ZipArchiveEntry z in files)
                    {
                        MemoryStream ms = new MemoryStream();
                        using (Stream s = z.Open()) s.CopyTo(ms);
                        byte[] data = ms.ToArray();
                        Entry e = new Entry();
                        e.path = z.FullName.Substring(prefix.Length);
                        e.read = () => data;
                        b.m_Entries.Add(e);
                    }
                    if (prefix.Length > 0) b.name = prefix.TrimEnd('/');
                }
            }
            catch (InvalidDataException)
            {
                Debug.LogError("AssetBundle: data is not a zip of a bundle folder (" + name + ")");
                return null;
            }
            b.m_Entries.Sort((x, y) => string.CompareOrdinal(x.path, y.path));
            return b;
        }

        Entry FindEntry(string name, Type type)
        {
            if (name == null) return null;
            string n = name.Replace('\\', '/');
            foreach (int pass in new int[] { 0, 1, 2 })
            {
                foreach (Entry e in m_Entries)
                {
                    string key = pass == 0 ? e.path : pass == 1 ? Path.GetFileName(e.path) : Path.GetFileNameWithoutExtension(e.path);
                    if (pass == 2 && n.IndexOf('/') >= 0)
                    {
                        string p = e.path;
                        int dot = p.LastIndexOf('.');
                        key = dot > 0 ? p.Substring(0, dot) : p;
                    }
                    if (!string.Equals(key, n, StringComparison.OrdinalIgnoreCase)) continue;
                    if (!AssetFiles.Fits(AssetFiles.KindOf(Path.GetExtension(e.path)), type)) continue;
                    return e;
                }
            }
            return null;
        }

        Object LoadEntry(Entry e, Type type)
        {
            Object asset;
            bool holder = TextHolder != null && (type == null || type == typeof(Object))
                && AssetFiles.KindOf(Path.GetExtension(e.path)) == typeof(TextAsset);
            string key = holder ? e.path + "|holder" : e.path;
            if (!m_Loaded.TryGetValue(key, out asset) || asset.m_Destroyed)
            {
                asset = AssetFiles.Build(Path.GetFileName(e.path), e.read, type);
                TextAsset ta = asset as TextAsset;
                if ((object)ta != null && (type == null || type == typeof(Object)) && ta.text.StartsWith(ScriptableAssetText.Mark))
                    asset = ScriptableAssetText.Build(ta.text, asset.name, this) ?? asset;
                else if (holder) asset = TextHolder(asset.name, ((TextAsset)asset).text);
                m_Loaded[key] = asset;
            }
            return AssetFiles.Narrow(asset, type);
        }

        /// <summary>
        /// This is fixed to false here; Unity gives true for a bundle built from scenes.
        /// </summary>
        public bool isStreamedSceneAssetBundle { get { return false; } }

        /// <summary>The entry named "main.*", else the only entry, else the one named like the bundle.</summary>
        public Object mainAsset
        {
            get
            {
                if (m_Unloaded) return null;
                Entry e = FindEntry("main", null);
                if (e == null && m_Entries.Count == 1) e = m_Entries[0];
                if (e == null)
                {
                    string n = name;
                    int dot = n.LastIndexOf('.');
                    if (dot > 0) n = n.Substring(0, dot);
                    e = FindEntry(n, null);
                }
                return e != null ? LoadEntry(e, null) : null;
            }
        }

        public bool Contains(string name) { return !m_Unloaded && FindEntry(name, null) != null; }

        public Object Load(string name) { return Load(name, null); }
        public Object Load(string name, Type type)
        {
            if (m_Unloaded) return null;
            Entry e = FindEntry(name, type);
            return e != null ? LoadEntry(e, type) : null;
        }
        public T Load<T>(string name) where T : Object { return Load(name, typeof(T)) as T; }
        public Object LoadAsset(string name) { return Load(name, null); }
        public Object LoadAsset(string name, Type type) { return Load(name, type); }
        public T LoadAsset<T>(string name) where T : Object { return Load(name, typeof(T)) as T; }

        /// <summary>
        /// The asset is loaded at once, before the request is returned, where Unity loads it in the
        /// background.
        /// </summary>
        public AssetBundleRequest LoadAsync(string name, Type type)
        {
            AssetBundleRequest r = new AssetBundleRequest();
            r.m_Asset = Load(name, type);
            r.m_AllAssets = (object)r.m_Asset != null ? new Object[] { r.m_Asset } : new Object[0];
            r.Complete();
            return r;
        }
        public AssetBundleRequest LoadAssetAsync(string name) { return LoadAsync(name, null); }
        public AssetBundleRequest LoadAssetAsync(string name, Type type) { return LoadAsync(name, type); }
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return LoadAsync(name, typeof(T)); }

        public Object[] LoadAll() { return LoadAll(null); }
        public Object[] LoadAll(Type type)
        {
            List<Object> r = new List<Object>();
            if (m_Unloaded) return r.ToArray();
            foreach (Entry e in m_Entries)
            {
                if (!AssetFiles.Fits(AssetFiles.KindOf(Path.GetExtension(e.path)), type)) continue;
                Object o = LoadEntry(e, type);
                if ((object)o != null) r.Add(o);
            }
            return r.ToArray();
        }
        public Object[] LoadAllAssets() { return LoadAll(null); }
        public Object[] LoadAllAssets(Type type) { return LoadAll(type); }
        public T[] LoadAllAssets<T>() where T : Object
        {
            Object[] all = LoadAll(typeof(T));
            T[] r = new T[all.Length];
            for (int i = 0; i < all.Length; i++) r[i] = all[i] as T;
            return r;
        }

        /// <summary>
        /// This gives the bundle-relative file paths in lower case, while Unity gives the
        /// lower-case project paths the assets were built from.
        /// </summary>
        public string[] GetAllAssetNames()
        {
            string[] r = new string[m_Entries.Count];
            for (int i = 0; i < r.Length; i++) r[i] = m_Entries[i].path.ToLowerInvariant();
            return r;
        }

        /// <summary>Frees the bundle; with true also destroys the assets loaded from it.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object o in m_Loaded.Values) HeadlessEngine.DestroyNow(o);
            }
            m_Loaded.Clear();
            m_Unloaded = true;
        }
    }
}
