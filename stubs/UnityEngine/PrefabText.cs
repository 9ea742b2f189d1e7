// Part of the stand-in for the Unity engine (UnityEngine, internal): reads the plain-text view format used for ".prefab" files
// (Resources, asset-bundle folders, Levels/<name>.prefab) and builds inactive-by-design template GameObjects from it.
//
// FORMAT
//   One GameObject per line; its depth in the tree is given by two-space indentation (a line indented two spaces more than
//   the previous one is its child). Blank lines and lines starting with '#' are ignored. Several top-level lines make several
//   roots (Resources.Load returns the first; a level instantiates all of them).
//
//     Name [Component ...] [Component.member=value ...]
//
//   Name        the object's name; write it in double quotes when it contains spaces ("UI Root"). A leading '-' before
//               the name (-Tip, -"Tip Box") marks the object inactive (activeSelf false).
//   Component   a component class to add, resolved like GameObject.AddComponent(string): any loaded assembly, global
//               namespace or UnityEngine first (e.g. UIButton, BoxCollider, Camera). Listing a class twice adds two.
//   Comp.member=value
//               sets a field or property (public or not) on the last added component of that class (added first if missing)
//               by reflection. "GameObject.layer=5" (or a layer name: GameObject.layer=UI) / "GameObject.tag=MainCamera" set
//               the object itself; "Transform.localPosition=(0,10,0)" its transform. Values: strings in double quotes ("Account", escapes \" \\ \n \t) or bare words;
//               int/float/bool; enums by name (A|B for flags); Vector2/3/4, Quaternion (x,y,z,w), Rect (x,y,w,h), Color
//               as (r,g,b[,a]) or #RRGGBB[AA]; a List of named elements as [a,b] (their names); a GameObject
//               or Component member takes a path below the template's root
//               ("Anchor/Window/ok"; "." is the root itself; empty or null clears it).
//
//   Example:
//     PLo_Login
//       Anchor_Login UIAnchor
//         Window
//           AccountInput UIInput UILabel UILabel.text="Account"
//           ok UIButton BoxCollider BoxCollider.size=(100,40,1)
//           -Tip UILabel
//
//   The templates are never live (no Awake/Update; off the scene roots); Object.Instantiate makes the live copies.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    internal static class PrefabText
    {
        class PendingRef
        {
            public object target;
            public MemberInfo member;
            public Type type;
            public string path;
        }

        internal static List<GameObject> ParseFile(string path, string defaultName)
        {
            return Parse(File.ReadAllText(path, Encoding.UTF8), defaultName);
        }

        internal static List<GameObject> Parse(string text, string sourceName)
        {
            List<GameObject> roots = new List<GameObject>();
            List<GameObject> stack = new List<GameObject>();
            List<PendingRef> refs = new List<PendingRef>();
            HeadlessEngine.s_TemplateDepth++;
            try
            {
                string[] lines = text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
                for (int ln = 0; ln < lines.Length; ln++)
                {
                    string line = lines[ln];
                    string trimmed = line.Trim();
                    if (trimmed.Length == 0 || trimmed.StartsWith("#")) continue;
                    int depth = CountIndent(line) / 2;
                    if (depth > stack.Count) depth = stack.Count;
                    List<string> tokens = Tokenize(trimmed);
                    if (tokens.Count == 0) continue;

                    string nameTok = tokens[0];
                    bool inactive = false;
                    if (nameTok.StartsWith("-") && nameTok.Length > 1) { inactive = true; nameTok = nameTok.Substring(1); }
                    string goName = Unquote(nameTok);

                    GameObject go = new GameObject(goName);
                    if (inactive) go.m_ActiveSelf = false;
                    if (depth == 0) roots.Add(go);
                    else
                    {
                        Transform parent = stack[depth - 1].m_Transform;
                        go.m_Transform.m_Parent = parent;
                        parent.m_Children.Add(go.m_Transform);
                    }
                    while (stack.Count > depth) stack.RemoveAt(stack.Count - 1);
                    stack.Add(go);

                    for (int i = 1; i < tokens.Count; i++)
                    {
                        string tok = tokens[i];
                        int eq = IndexOfUnquoted(tok, '=');
                        if (eq < 0)
                        {
                            Type t = ResolveType(tok, sourceName, ln);
                            if (t != null) HeadlessEngine.AddComponent(go, t, true);
                            continue;
                        }
                        string lhs = tok.Substring(0, eq);
                        string value = tok.Substring(eq + 1);
                        int dot = lhs.LastIndexOf('.');
                        if (dot <= 0)
                        {
                            Debug.LogWarning(sourceName + ":" + (ln + 1) + ": expected Component.member=value, got '" + tok + "'");
                            continue;
                        }
                        string compName = lhs.Substring(0, dot);
                        string memberName = lhs.Substring(dot + 1);
                        object target;
                        if (compName == "GameObject") target = go;
                        else
                        {
                            Type ct = ResolveType(compName, sourceName, ln);
                            if (ct == null) continue;
                            Component found = null;
                            foreach (Component c in go.m_Components) if (ct.IsInstanceOfType(c)) found = c;
                            if ((object)found == null) found = HeadlessEngine.AddComponent(go, ct, true);
                            target = found;
                        }
                        if (target == null) continue;
                        SetMember(target, memberName, value, refs, sourceName, ln);
                    }
                }

                foreach (PendingRef r in refs)
                {
                    GameObject root = roots.Count > 0 ? roots[0] : null;
                    object v = null;
                    if (root != null && r.path.Length > 0 && r.path != "null")
                    {
                        Transform t = r.path == "." ? root.m_Transform : root.m_Transform.Find(r.path);
                        if (t == null) Debug.LogWarning(sourceName + ": no object at path '" + r.path + "'");
                        else if (r.type == typeof(GameObject)) v = t.m_GameObject;
                        else v = t.m_GameObject.GetComponent(r.type);
                    }
                    Assign(r.target, r.member, v);
                }
            }
            finally
            {
                HeadlessEngine.s_TemplateDepth--;
            }
            return roots;
        }

        static int CountIndent(string line)
        {
            int n = 0;
            foreach (char c in line)
            {
                if (c == ' ') n++;
                else if (c == '\t') n += 2;
                else break;
            }
            return n;
        }

        static Type ResolveType(string name, string sourceName, int ln)
        {
            Type t = TypeResolver.FindComponentType(name);
            if (t == null) Debug.LogWarning(sourceName + ":" + (ln + 1) + ": unknown component class '" + name + "'");
            return t;
        }

        /// <summary>Splits on blanks outside double quotes.</summary>
        static List<string> Tokenize(string s)
        {
            List<string> r = new List<string>();
            StringBuilder cur = new StringBuilder();
            bool inQ = false;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (inQ)
                {
                    cur.Append(c);
                    if (c == '\\' && i + 1 < s.Length) { cur.Append(s[++i]); continue; }
                    if (c == '"') inQ = false;
                    continue;
                }
                if (c == '"') { inQ = true; cur.Append(c); continue; }
                if (c == ' ' || c == '\t')
                {
                    if (cur.Length > 0) { r.Add(cur.ToString()); cur.Length = 0; }
                    continue;
                }
                cur.Append(c);
            }
            if (cur.Length > 0) r.Add(cur.ToString());
            return r;
        }

        static int IndexOfUnquoted(string s, char ch)
        {
            bool inQ = false;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '"') inQ = !inQ;
                else if (s[i] == '\\' && inQ) i++;
                else if (!inQ && s[i] == ch) return i;
            }
            return -1;
        }

        static string Unquote(string s)
        {
            if (s.Length < 2 || s[0] != '"' || s[s.Length - 1] != '"') return s;
            StringBuilder b = new StringBuilder();
            for (int i = 1; i < s.Length - 1; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length - 1)
                {
                    char n = s[++i];
                    b.Append(n == 'n' ? '\n' : n == 't' ? '\t' : n);
                }
                else b.Append(c);
            }
            return b.ToString();
        }

        static MemberInfo FindMember(Type type, string name, out Type memberType)
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (int pass = 0; pass < 2; pass++)
            {
                StringComparison cmp = pass == 0 ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (PropertyInfo p in t.GetProperties(flags | BindingFlags.DeclaredOnly))
                        if (string.Equals(p.Name, name, cmp) && p.CanWrite && p.GetIndexParameters().Length == 0) { memberType = p.PropertyType; return p; }
                    foreach (FieldInfo f in t.GetFields(flags | BindingFlags.DeclaredOnly))
                        if (string.Equals(f.Name, name, cmp) && !f.IsLiteral) { memberType = f.FieldType; return f; }
                }
            }
            memberType = null;
            return null;
        }

        static void SetMember(object target, string memberName, string raw, List<PendingRef> refs, string sourceName, int ln)
        {
            Type mt;
            MemberInfo m = FindMember(target.GetType(), memberName, out mt);
            if (m == null)
            {
                Debug.LogWarning(sourceName + ":" + (ln + 1) + ": " + target.GetType().Name + " has no member '" + memberName + "'");
                return;
            }
            if (typeof(GameObject).IsAssignableFrom(mt) || typeof(Component).IsAssignableFrom(mt))
            {
                PendingRef r = new PendingRef();
                r.target = target; r.member = m; r.type = mt; r.path = Unquote(raw);
                refs.Add(r);
                return;
            }
            object v;
            int num;
            try
            {
                string text = Unquote(raw);
                if (target is GameObject && memberName == "layer" && !int.TryParse(text, out num)) v = LayerMask.NameToLayer(text);
                else v = ConvertValue(text, mt);
            }
            catch (Exception e)
            {
                Debug.LogWarning(sourceName + ":" + (ln + 1) + ": bad value '" + raw + "' for " + memberName + " (" + e.Message + ")");
                return;
            }
            Assign(target, m, v);
        }

        static void Assign(object target, MemberInfo m, object v)
        {
            try
            {
                if (m is FieldInfo) ((FieldInfo)m).SetValue(target, v);
                else ((PropertyInfo)m).SetValue(target, v, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        static float[] Floats(string s)
        {
            s = s.Trim().TrimStart('(').TrimEnd(')');
            string[] parts = s.Split(',');
            float[] r = new float[parts.Length];
            for (int i = 0; i < parts.Length; i++) r[i] = float.Parse(parts[i].Trim().TrimEnd('f'), CultureInfo.InvariantCulture);
            return r;
        }

        static float At(float[] a, int i, float def) { return i < a.Length ? a[i] : def; }

        internal static object ConvertValue(string s, Type t)
        {
            if (t == typeof(string)) return s;
            if (t == typeof(bool)) return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
            if (t.IsEnum)
            {
                long acc = 0;
                foreach (string part in s.Split('|'))
                {
                    string p = part.Trim();
                    if (p.Length == 0) continue;
                    acc |= Convert.ToInt64(Enum.Parse(t, p, true));
                }
                return Enum.ToObject(t, acc);
            }
            if (t.IsPrimitive) return Convert.ChangeType(s.TrimEnd('f'), t, CultureInfo.InvariantCulture);
            if (t == typeof(Vector2)) { float[] a = Floats(s); return new Vector2(At(a, 0, 0), At(a, 1, 0)); }
            if (t == typeof(Vector3)) { float[] a = Floats(s); return new Vector3(At(a, 0, 0), At(a, 1, 0), At(a, 2, 0)); }
            if (t == typeof(Vector4)) { float[] a = Floats(s); return new Vector4(At(a, 0, 0), At(a, 1, 0), At(a, 2, 0), At(a, 3, 0)); }
            if (t == typeof(Quaternion)) { float[] a = Floats(s); return new Quaternion(At(a, 0, 0), At(a, 1, 0), At(a, 2, 0), At(a, 3, 1)); }
            if (t == typeof(Rect)) { float[] a = Floats(s); return new Rect(At(a, 0, 0), At(a, 1, 0), At(a, 2, 0), At(a, 3, 0)); }
            if (t == typeof(Color) || t == typeof(Color32))
            {
                Color c;
                if (s.StartsWith("#"))
                {
                    string h = s.Substring(1);
                    uint v = uint.Parse(h, NumberStyles.HexNumber);
                    if (h.Length <= 6) v = (v << 8) | 0xFF;
                    c = new Color(((v >> 24) & 0xFF) / 255f, ((v >> 16) & 0xFF) / 255f, ((v >> 8) & 0xFF) / 255f, (v & 0xFF) / 255f);
                }
                else { float[] a = Floats(s); c = new Color(At(a, 0, 0), At(a, 1, 0), At(a, 2, 0), At(a, 3, 1)); }
                if (t == typeof(Color32)) return (Color32)c;
                return c;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                // A list of named entries as [a,b] (an atlas's sprites): a new element for each name.
                Type et = t.GetGenericArguments()[0];
                System.Collections.IList l = (System.Collections.IList)Activator.CreateInstance(t);
                foreach (string name in s.Trim('[', ']').Split(','))
                {
                    object e = Activator.CreateInstance(et);
                    et.GetField("name").SetValue(e, name.Trim());
                    l.Add(e);
                }
                return l;
            }
            return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        }
    }
}
