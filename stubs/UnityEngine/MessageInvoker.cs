// Part of the stand-in for the Unity engine (UnityEngine, internal): calls script messages by name through reflection, as the
// engine does (private methods too, most derived class first), and finds component classes by name in every loaded assembly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class MessageInvoker
    {
        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        /// <summary>Methods named name with at most one parameter, from the most derived class that declares one.</summary>
        static MethodInfo[] Find(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            lock (s_Cache)
            {
                if (!s_Cache.TryGetValue(type, out byName)) { byName = new Dictionary<string, MethodInfo[]>(); s_Cache[type] = byName; }
                MethodInfo[] found;
                if (byName.TryGetValue(name, out found)) return found;
                found = new MethodInfo[0];
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                {
                    List<MethodInfo> list = new List<MethodInfo>();
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) list.Add(m);
                    if (list.Count > 0) { found = list.ToArray(); break; }
                }
                byName[name] = found;
                return found;
            }
        }

        static MethodInfo Choose(MethodInfo[] methods, object arg, bool hasArg)
        {
            MethodInfo zero = null, one = null;
            foreach (MethodInfo m in methods)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) { if (zero == null) zero = m; }
                else if (arg == null ? !ps[0].ParameterType.IsValueType || hasArg : ps[0].ParameterType.IsInstanceOfType(arg))
                {
                    if (one == null) one = m;
                }
            }
            if (hasArg && one != null) return one;
            if (zero != null) return zero;
            if (one != null) return one;
            return methods.Length > 0 ? methods[0] : null;
        }

        /// <summary>Calls the message on one script; false when it has no such method. Exceptions are logged, not thrown.</summary>
        internal static bool TryCall(Object target, string name, object arg, bool hasArg, out object result)
        {
            result = null;
            MethodInfo m = Choose(Find(target.GetType(), name), arg, hasArg);
            if (m == null) return false;
            ParameterInfo[] ps = m.GetParameters();
            object[] args;
            if (ps.Length == 0) args = null;
            else
            {
                object a = arg;
                Type pt = ps[0].ParameterType;
                if (a == null && pt.IsValueType) a = Activator.CreateInstance(pt);
                else if (a != null && !pt.IsInstanceOfType(a))
                {
                    try { a = Convert.ChangeType(a, pt); } catch (Exception) { }
                }
                args = new object[] { a };
            }
            try
            {
                result = m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        internal static object Call(Object target, string name, object arg, bool hasArg)
        {
            object r;
            TryCall(target, name, arg, hasArg, out r);
            return r;
        }

        internal static bool HasMethod(Type type, string name) { return Find(type, name).Length > 0; }

        /// <summary>SendMessage on one GameObject: every script that has the method receives it.</summary>
        internal static bool SendToObject(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb == null || mb.m_Destroyed) continue;
                object ignored;
                if (TryCall(mb, name, value, value != null, out ignored)) received = true;
            }
            return received;
        }

        internal static IEnumerator CallForEnumerator(MonoBehaviour mb, string name, object value)
        {
            object r;
            if (!TryCall(mb, name, value, value != null, out r)) return null;
            return r as IEnumerator;
        }
    }

    internal static class TypeResolver
    {
        static readonly Dictionary<string, Type> s_Found = new Dictionary<string, Type>();
        static Dictionary<string, List<Type>> s_ByShortName;
        static int s_IndexedAssemblies;

        /// <summary>Index of every Component class by short name (rebuilt when more assemblies are loaded).</summary>
        static void EnsureIndex()
        {
            Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies();
            if (s_ByShortName != null && asms.Length == s_IndexedAssemblies) return;
            Dictionary<string, List<Type>> index = new Dictionary<string, List<Type>>();
            foreach (Assembly asm in asms)
            {
                if (asm.IsDynamic) continue;
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types; }
                catch (Exception) { continue; }
                foreach (Type c in types)
                {
                    if (c == null || !typeof(Component).IsAssignableFrom(c)) continue;
                    List<Type> list;
                    if (!index.TryGetValue(c.Name, out list)) { list = new List<Type>(); index[c.Name] = list; }
                    list.Add(c);
                }
            }
            s_ByShortName = index;
            s_IndexedAssemblies = asms.Length;
        }

        /// <summary>A Component class by name: full name, then global namespace or UnityEngine, then any namespace.</summary>
        internal static Type FindComponentType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (s_Found)
            {
                Type t;
                if (s_Found.TryGetValue(name, out t)) return t;
                EnsureIndex();
                int dot = name.LastIndexOf('.');
                string shortName = dot >= 0 ? name.Substring(dot + 1) : name;
                List<Type> list;
                if (s_ByShortName.TryGetValue(shortName, out list))
                {
                    foreach (Type c in list) if (c.FullName == name) { t = c; break; }
                    if (t == null && dot < 0)
                    {
                        foreach (Type c in list) if (!c.IsNested && (c.Namespace == null || c.Namespace == "UnityEngine")) { t = c; break; }
                        if (t == null) foreach (Type c in list) if (!c.IsNested) { t = c; break; }
                    }
                }
                if (t != null) s_Found[name] = t;
                return t;
            }
        }
    }
}
