// Part of the stand-in for the Unity engine (UnityEngine, internal): a serialized ScriptableObject kept in a bundle, in plain
// text. A bundle's text file whose first line is "%ScriptableObject <ClassName>" loads as an instance of that class (as a
// built bundle keeps the project's serialized objects); each further line "member=value" sets a field: a list/array of
// strings as [a,b]; a member of an engine object type takes the name of another asset of the same bundle; else as PrefabText.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class ScriptableAssetText
    {
        internal const string Mark = "%ScriptableObject ";

        internal static Object Build(string text, string name, AssetBundle bundle)
        {
            string[] lines = text.Replace("\r", "").Split('\n');
            ScriptableObject o = ScriptableObject.CreateInstance(lines[0].Substring(Mark.Length).Trim());
            if ((object)o == null) { Debug.LogError("ScriptableObject class not found: " + lines[0]); return null; }
            o.name = name;
            for (int i = 1; i < lines.Length; i++)
            {
                int eq = lines[i].IndexOf('=');
                if (eq <= 0) continue;
                string member = lines[i].Substring(0, eq).Trim(), raw = lines[i].Substring(eq + 1).Trim();
                FieldInfo f = o.GetType().GetField(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f == null) { Debug.LogWarning(name + ": no member " + member); continue; }
                object v;
                if (f.FieldType == typeof(List<string>) || f.FieldType == typeof(string[]))
                {
                    List<string> l = new List<string>();
                    foreach (string s in raw.TrimStart('[').TrimEnd(']').Split(',')) if (s.Trim().Length > 0) l.Add(s.Trim());
                    v = f.FieldType == typeof(string[]) ? l.ToArray() : l;
                }
                else if (typeof(Object).IsAssignableFrom(f.FieldType)) v = bundle.Load(raw, f.FieldType == typeof(Object) ? null : f.FieldType);
                else v = PrefabText.ConvertValue(raw, f.FieldType);
                f.SetValue(o, v);
            }
            return o;
        }
    }
}
