// Stand-in for UnityEngine.Object (Unity engine): base of every engine object; == null after destruction, Destroy/Instantiate/DontDestroyOnLoad.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextInstanceID;

        string m_Name = "";
        int m_InstanceID;
        internal bool m_Destroyed;

        public Object()
        {
            m_InstanceID = System.Threading.Interlocked.Increment(ref s_NextInstanceID);
        }

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return m_Name; }
        internal virtual void SetName(string value) { m_Name = value; }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return m_InstanceID; }

        public override int GetHashCode() { return m_InstanceID; }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null) return false;
            return CompareBaseObjects(this, o);
        }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool IsNullOrDestroyed(Object o) { return (object)o == null || o.m_Destroyed; }

        static bool CompareBaseObjects(Object lhs, Object rhs)
        {
            bool lnull = IsNullOrDestroyed(lhs);
            bool rnull = IsNullOrDestroyed(rhs);
            if (lnull && rnull) return true;
            if (lnull || rnull) return false;
            return ReferenceEquals(lhs, rhs);
        }

        public static bool operator ==(Object x, Object y) { return CompareBaseObjects(x, y); }
        public static bool operator !=(Object x, Object y) { return !CompareBaseObjects(x, y); }
        public static implicit operator bool(Object exists) { return !IsNullOrDestroyed(exists); }

        /// <summary>Copy of a non-GameObject asset (material, texture...): a plain member-wise copy.</summary>
        internal virtual Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_InstanceID = System.Threading.Interlocked.Increment(ref s_NextInstanceID);
            copy.m_Destroyed = false;
            return copy;
        }

        // ---- destruction ----
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNullOrDestroyed(obj)) return;
            HeadlessEngine.ScheduleDestroy(obj, t);
        }
        public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
        public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        /// <summary>
        /// allowDestroyingAssets is ignored and the object is destroyed at once, unlike Unity,
        /// which refuses to destroy assets unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNullOrDestroyed(obj)) return;
            HeadlessEngine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if ((object)go == null)
            {
                Component c = target as Component;
                if ((object)c != null) go = c.gameObject;
            }
            if ((object)go == null) return;
            go.transform.root.gameObject.m_DontDestroyOnLoad = true;
        }

        // ---- cloning ----
        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null, false, Vector3.zero, Quaternion.identity);
        }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Instantiate(original, null, true, position, rotation);
        }
        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.Instantiate(original, parent, false, Vector3.zero, Quaternion.identity);
        }
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, false, Vector3.zero, Quaternion.identity);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, true, position, rotation);
        }
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, false, Vector3.zero, Quaternion.identity);
        }

        // ---- finding ----
        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> result = new List<Object>();
            foreach (GameObject go in HeadlessEngine.AllLiveGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) result.Add(go);
                foreach (Component c in go.m_Components)
                    if (type.IsInstanceOfType(c)) result.Add(c);
            }
            return result.ToArray();
        }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            Object[] all = FindObjectsOfType(typeof(T));
            T[] r = new T[all.Length];
            for (int i = 0; i < all.Length; i++) r[i] = (T)all[i];
            return r;
        }
        public static Object[] FindSceneObjectsOfType(Type type) { return FindObjectsOfType(type); }
        /// <summary>
        /// Same as FindObjectsOfType, so inactive objects and assets are skipped, unlike Unity,
        /// whose FindObjectsOfTypeAll includes them.
        /// </summary>
        public static Object[] FindObjectsOfTypeAll(Type type) { return FindObjectsOfType(type); }
    }
}
