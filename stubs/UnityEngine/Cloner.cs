// Part of the stand-in for the Unity engine (UnityEngine, internal): Object.Instantiate. A GameObject is copied with its whole
// hierarchy and components; script fields are copied like the engine's serializer does (public or [SerializeField], not
// [NonSerialized]; values, strings, enums, engine structs, arrays/List<> and [Serializable] classes deep-copied), and
// references to objects inside the copied hierarchy point to their copies. Engine components copy all their fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        class RefComparer : IEqualityComparer<Object>
        {
            public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(Object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
        }

        internal static Object Instantiate(Object original, Transform parent, bool setPose, Vector3 position, Quaternion rotation)
        {
            if ((object)original == null || original.m_Destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject srcGo = original as GameObject;
            Component srcComp = original as Component;
            if ((object)srcGo == null && (object)srcComp != null) srcGo = srcComp.gameObject;
            if ((object)srcGo == null)
            {
                Object copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map;
            GameObject clone = CloneHierarchy(srcGo, out map);
            clone.name = srcGo.name + "(Clone)";
            if (setPose)
            {
                clone.m_Transform.m_LocalPosition = position;
                clone.m_Transform.m_LocalRotation = rotation;
            }
            GoLive(clone, parent);
            if ((object)srcComp != null)
            {
                Object mapped;
                return map.TryGetValue(srcComp, out mapped) ? mapped : null;
            }
            return clone;
        }

        /// <summary>Live copy of a template keeping its name (used for levels).</summary>
        internal static GameObject InstantiateKeepName(GameObject template)
        {
            Dictionary<Object, Object> map;
            GameObject clone = CloneHierarchy(template, out map);
            GoLive(clone, null);
            return clone;
        }

        /// <summary>Copies the hierarchy as a template (no messages yet).</summary>
        static GameObject CloneHierarchy(GameObject src, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>(new RefComparer());
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root;
            HeadlessEngine.s_TemplateDepth++;
            try
            {
                root = CloneGo(src, null, map, pairs);
            }
            finally
            {
                HeadlessEngine.s_TemplateDepth--;
            }
            foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
            return root;
        }

        static void GoLive(GameObject clone, Transform parent)
        {
            List<GameObject> all = new List<GameObject>();
            HeadlessEngine.CollectSubtree(clone, all);
            foreach (GameObject g in all)
            {
                g.m_IsTemplate = false;
                g.m_ActiveCache = false;
            }
            if (parent != null) HeadlessEngine.Reparent(clone.m_Transform, parent);
            else HeadlessEngine.s_Roots.Add(clone);
            HeadlessEngine.RefreshTree(clone);
        }

        static GameObject CloneGo(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject go = new GameObject(src.name);
            go.layer = src.layer;
            go.tag = src.tag;
            go.isStatic = src.isStatic;
            go.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = go;
            Transform st = src.m_Transform, dt = go.m_Transform;
            map[st] = dt;
            dt.m_LocalPosition = st.m_LocalPosition;
            dt.m_LocalRotation = st.m_LocalRotation;
            dt.m_LocalScale = st.m_LocalScale;
            if (parent != null)
            {
                dt.m_Parent = parent;
                parent.m_Children.Add(dt);
            }
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component d = HeadlessEngine.AddComponent(go, c.GetType(), false);
                if ((object)d == null) continue;
                map[c] = d;
                pairs.Add(new KeyValuePair<Component, Component>(c, d));
            }
            foreach (Transform child in st.m_Children)
                CloneGo(child.m_GameObject, dt, map, pairs);
            return go;
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            Behaviour sb = src as Behaviour;
            if ((object)sb != null) ((Behaviour)dst).m_Enabled = sb.m_Enabled;
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly && t.Namespace == "UnityEngine";
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsLiteral) continue;
                    object v = f.GetValue(src);
                    if (engineType)
                    {
                        f.SetValue(dst, CopyShallow(v, map));
                        continue;
                    }
                    if (!IsSerialized(f)) continue;
                    object copy;
                    if (CopySerialized(v, f.FieldType, map, 0, out copy)) f.SetValue(dst, copy);
                }
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsNotSerialized) return false;
            if (f.IsPublic) return true;
            return f.IsDefined(typeof(SerializeField), false);
        }

        static object Remap(Object o, Dictionary<Object, Object> map)
        {
            Object m;
            if ((object)o != null && map.TryGetValue(o, out m)) return m;
            return o;
        }

        static object CopyShallow(object v, Dictionary<Object, Object> map)
        {
            if (v == null) return null;
            if (v is Object) return Remap((Object)v, map);
            Array arr = v as Array;
            if (arr != null)
            {
                Array a = (Array)arr.Clone();
                if (typeof(Object).IsAssignableFrom(arr.GetType().GetElementType()))
                    for (int i = 0; i < a.Length; i++) a.SetValue(Remap((Object)a.GetValue(i), map), i);
                return a;
            }
            return v;
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        /// <summary>Copy of a serialized value; false when the engine would not serialize it (the field keeps its default).</summary>
        static bool CopySerialized(object v, Type declared, Dictionary<Object, Object> map, int depth, out object copy)
        {
            copy = null;
            if (depth > 7) return false;
            if (typeof(Delegate).IsAssignableFrom(declared)) return false;
            if (typeof(Object).IsAssignableFrom(declared)) { copy = Remap((Object)v, map); return true; }
            if (declared.IsPrimitive || declared.IsEnum || declared == typeof(string) || declared == typeof(decimal)) { copy = v; return true; }
            if (declared.IsValueType) { copy = v; return true; }
            if (declared.IsArray)
            {
                if (declared.GetArrayRank() != 1) return false;
                if (v == null) { copy = Array.CreateInstance(declared.GetElementType(), 0); return true; }
                Array src = (Array)v;
                Type et = declared.GetElementType();
                Array a = Array.CreateInstance(et, src.Length);
                for (int i = 0; i < src.Length; i++)
                {
                    object e;
                    if (CopySerialized(src.GetValue(i), et, map, depth + 1, out e)) a.SetValue(e, i);
                }
                copy = a;
                return true;
            }
            if (IsList(declared))
            {
                Type et = declared.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(declared);
                if (v != null)
                {
                    foreach (object item in (IList)v)
                    {
                        object e;
                        list.Add(CopySerialized(item, et, map, depth + 1, out e) ? e : (et.IsValueType ? Activator.CreateInstance(et) : null));
                    }
                }
                copy = list;
                return true;
            }
            if (declared.IsClass && declared.IsDefined(typeof(SerializableAttribute), false) && !declared.IsAbstract)
            {
                // A null value leaves the destination field as its constructor set it, whereas
                // Unity's serializer keeps no null for such a field and gives the copy a new
                // instance.
                if (v == null) return false;
                object inst;
                // The copy takes the value's runtime type, so a subclass keeps its own fields,
                // whereas Unity's serializer stores a plain serialized field by its declared type
                // and drops the subclass.
                try { inst = Activator.CreateInstance(v.GetType(), true); }
                catch (Exception) { return false; }
                for (Type t = v.GetType(); t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsLiteral || !IsSerialized(f)) continue;
                        object e;
                        if (CopySerialized(f.GetValue(v), f.FieldType, map, depth + 1, out e)) f.SetValue(inst, e);
                    }
                }
                copy = inst;
                return true;
            }
            return false;
        }
    }
}
