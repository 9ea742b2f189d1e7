// Stand-in for the engine's renderer: the screen as text. Each active window (the active children of GUI/UI Root and
// of GUI) is printed by name, then, one a line, its inputs, buttons (with their checked state for check boxes) and
// labels with their text, each with its path from the UI Root (or GUI), ready for `click <path>`. The entities near the
// player follow (WorldInput), then the native windows (message boxes, activity indicator), on top.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using HeadlessNative;
using UnityEngine;

namespace HeadlessPlayer
{
    public static class ScreenText
    {
        static readonly Regex s_ColorCodes = new Regex(@"\[[0-9a-fA-F]{6}\]|\[-\]");

        /// <summary>The screen as text.</summary>
        public static string Render()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject window in Windows())
            {
                sb.Append("[window] ").Append(window.name).Append('\n');
                Transform t = window.transform;
                for (int i = 0; i < t.childCount; i++) Describe(t.GetChild(i).gameObject, window.name, sb);
            }
            sb.Append(WorldInput.DescribeEntities());
            sb.Append(WebViewObject.Describe());
            sb.Append(NativeLayer.Describe());
            return sb.ToString();
        }

        /// <summary>The active windows: active children of GUI/UI Root (but its Camera), then of GUI (but UI Root).</summary>
        public static List<GameObject> Windows()
        {
            List<GameObject> list = new List<GameObject>();
            GameObject gui = FindRoot("GUI");
            if (gui == null) return list;
            Transform uiRoot = gui.transform.Find("UI Root");
            if (uiRoot != null)
            {
                for (int i = 0; i < uiRoot.childCount; i++)
                {
                    GameObject go = uiRoot.GetChild(i).gameObject;
                    if (go.name != "Camera" && go.activeInHierarchy) list.Add(go);
                }
            }
            for (int i = 0; i < gui.transform.childCount; i++)
            {
                GameObject go = gui.transform.GetChild(i).gameObject;
                if (go.name != "UI Root" && go.activeInHierarchy) list.Add(go);
            }
            return list;
        }

        public static GameObject FindRoot(string name)
        {
            foreach (GameObject go in HeadlessEngine.Roots)
                if (go.name == name) return go;
            return null;
        }

        static void Describe(GameObject go, string parentPath, StringBuilder sb)
        {
            if (!go.activeSelf) return;
            string path = parentPath + "/" + go.name;

            UIInput input = go.GetComponent<UIInput>();
            if (input != null)
            {
                string text = Safe(() => input.text);
                sb.Append("  input ").Append(path).Append(" \"").Append(Clean(text)).Append('"');
                if (string.IsNullOrEmpty(text) && input.label != null && !string.IsNullOrEmpty(input.label.text))
                    sb.Append(" (hint \"").Append(Clean(input.label.text)).Append("\")");
                sb.Append('\n');
                return;
            }

            if (IsButton(go))
            {
                sb.Append("  button ").Append(path);
                bool? check = CheckedState(go);
                if (check.HasValue) sb.Append(check.Value ? " [x]" : " [ ]");
                sb.Append(" \"").Append(Clean(ButtonText(go))).Append("\"\n");
                return;
            }

            string own = OwnText(go);
            if (!string.IsNullOrEmpty(own)) sb.Append("  label ").Append(path).Append(" \"").Append(Clean(own)).Append("\"\n");

            Transform t = go.transform;
            for (int i = 0; i < t.childCount; i++) Describe(t.GetChild(i).gameObject, path, sb);
        }

        /// <summary>A touch reaches it: it has a collider, or an NGUI/own button, event listener or check box.</summary>
        public static bool IsButton(GameObject go)
        {
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c == null) continue;
                if (c is Collider || c is UIEventListener) return true;
                string n = c.GetType().Name;
                if (n.Contains("Button") || n.Contains("Checkbox")) return true;
            }
            return false;
        }

        static bool? CheckedState(GameObject go)
        {
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c == null || !c.GetType().Name.Contains("Checkbox")) continue;
                PropertyInfo p = c.GetType().GetProperty("isChecked", BindingFlags.Public | BindingFlags.Instance);
                if (p != null && p.PropertyType == typeof(bool)) return Safe(() => (bool)p.GetValue(c));
            }
            return null;
        }

        /// <summary>The button's own text, else the text of the active labels below it, joined by " / ".</summary>
        static string ButtonText(GameObject go)
        {
            string own = OwnText(go);
            if (!string.IsNullOrEmpty(own)) return own;
            List<string> parts = new List<string>();
            Transform t = go.transform;
            for (int i = 0; i < t.childCount; i++) CollectTexts(t.GetChild(i).gameObject, parts);
            return string.Join(" / ", parts);
        }

        static void CollectTexts(GameObject go, List<string> parts)
        {
            if (!go.activeSelf) return;
            string own = OwnText(go);
            if (!string.IsNullOrEmpty(own))
            {
                parts.Add(own);   // the labels below a text (a rich label's parts) are that text again
                return;
            }
            Transform t = go.transform;
            for (int i = 0; i < t.childCount; i++) CollectTexts(t.GetChild(i).gameObject, parts);
        }

        /// <summary>The text of the object's first enabled component with a public string "text" (UILabel, rich labels,
        /// own buttons), or null.</summary>
        public static string OwnText(GameObject go)
        {
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c == null || c is UIInput) continue;
                Behaviour b = c as Behaviour;
                if (b != null && !b.enabled) continue;
                PropertyInfo p = TextProperty(c.GetType());
                if (p == null) continue;
                string text = Safe(() => (string)p.GetValue(c));
                if (!string.IsNullOrEmpty(text)) return text;
            }
            return null;
        }

        static PropertyInfo TextProperty(Type type)
        {
            foreach (PropertyInfo p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                if (p.Name == "text" && p.PropertyType == typeof(string) && p.CanRead && p.GetIndexParameters().Length == 0) return p;
            return null;
        }

        /// <summary>Text without NGUI color codes, on one line.</summary>
        public static string Clean(string text)
        {
            if (text == null) return "";
            return s_ColorCodes.Replace(text, "").Replace("\r", "").Replace("\n", "\\n");
        }

        static T Safe<T>(Func<T> get)
        {
            try { return get(); }
            catch (Exception) { return default(T); }
        }
    }
}
