// Stand-in for UnityEngine.Resources and UnityEngine.TextAsset (Unity engine): Resources.Load reads
// DataRoot/Resources/<path>.<ext> (see AssetFiles for the extensions); TextAsset holds a file's text and bytes.
using System;

namespace UnityEngine
{
    public sealed class Resources
    {
        public static Object Load(string path) { return AssetFiles.LoadResource(path, null); }
        public static Object Load(string path, Type systemTypeInstance) { return AssetFiles.LoadResource(path, systemTypeInstance); }
        public static T Load<T>(string path) where T : Object { return AssetFiles.LoadResource(path, typeof(T)) as T; }
        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        /// <summary>
        /// Loads at once and marks the request done before returning, unlike Unity, where the
        /// request can still be pending and finishes on a later frame.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest r = new ResourceRequest();
            r.m_Asset = Load(path, type);
            r.Complete();
            return r;
        }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static Object[] LoadAll(string path) { return AssetFiles.LoadAllResources(path, null); }
        public static Object[] LoadAll(string path, Type systemTypeInstance) { return AssetFiles.LoadAllResources(path, systemTypeInstance); }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            Object[] all = AssetFiles.LoadAllResources(path, typeof(T));
            T[] r = new T[all.Length];
            for (int i = 0; i < all.Length; i++) r[i] = all[i] as T;
            return r;
        }
        public static Object LoadAssetAtPath(string assetPath, Type type) { return null; }
        /// <summary>
        /// Does nothing here, unlike Unity, which unloads the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }
        public static Object[] FindObjectsOfTypeAll(Type type) { return Object.FindObjectsOfType(type); }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Object.FindObjectsOfType<T>(); }
    }

    public class TextAsset : Object
    {
        internal byte[] m_Bytes;
        string m_Text;

        public TextAsset() { }
        public TextAsset(string text) { m_Text = text; m_Bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }

        public string text
        {
            get
            {
                if (m_Text == null) m_Text = AssetFiles.DecodeText(m_Bytes);
                return m_Text;
            }
        }

        public byte[] bytes { get { return m_Bytes ?? new byte[0]; } }

        public override string ToString() { return text; }
    }
}
