// Stand-in for UnityEngine.PlayerPrefs (Unity engine): key/value settings kept in a text file. Path: env UNITY_PLAYERPREFS,
// else Application.persistentDataPath/PlayerPrefs.txt. Read on first use; Save() (and HeadlessEngine.Quit) writes it.
// File format: one entry per line, "<i|f|s>\t<key>\t<value>", with \\ \t \n escaped.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public sealed class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        static readonly object s_Lock = new object();

        static string FilePath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
                return !string.IsNullOrEmpty(env) ? env : Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
            }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null) s_Values = ReadFile();
                return s_Values;
            }
        }

        /// <summary>
        /// Reload drops the cached values without saving, so the next call rereads the file;
        /// Unity's PlayerPrefs has no such member.
        /// </summary>
        internal static void Reload() { lock (s_Lock) s_Values = null; }

        static Dictionary<string, object> ReadFile()
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            string path = FilePath;
            if (!File.Exists(path)) return d;
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3) continue;
                string key = Unescape(parts[1]);
                string val = Unescape(parts[2]);
                switch (parts[0])
                {
                    case "i": d[key] = int.Parse(val, CultureInfo.InvariantCulture); break;
                    case "f": d[key] = float.Parse(val, CultureInfo.InvariantCulture); break;
                    default: d[key] = val; break;
                }
            }
            return d;
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        static string Unescape(string s)
        {
            StringBuilder b = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    b.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else b.Append(s[i]);
            }
            return b.ToString();
        }

        public static void Save()
        {
            lock (s_Lock)
            {
                if (s_Values == null) return;
                StringBuilder b = new StringBuilder();
                foreach (KeyValuePair<string, object> kv in s_Values)
                {
                    string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                    string val = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                    b.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(val)).Append('\n');
                }
                string path = FilePath;
                string dir = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                File.WriteAllText(path, b.ToString(), new UTF8Encoding(false));
            }
        }

        public static void SetInt(string key, int value) { lock (s_Lock) Values[key] = value; }
        public static void SetFloat(string key, float value) { lock (s_Lock) Values[key] = value; }
        public static void SetString(string key, string value) { lock (s_Lock) Values[key] = value ?? ""; }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            lock (s_Lock) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
        }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            lock (s_Lock) { object v; return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
        }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            lock (s_Lock) { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
        }

        public static bool HasKey(string key) { lock (s_Lock) return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (s_Lock) Values.Remove(key); }
        public static void DeleteAll() { lock (s_Lock) Values.Clear(); }
    }
}
