// Stand-in for the Unity engine's PlayerPrefs (outside code): a real key-value store of ints, floats and strings,
// kept in the file "unity-prefs.txt" under Application.persistentDataPath. It is read from there on first use and
// written back on every change (and on Save), so values survive a restart of the player. Like Unity, a key read as
// another type than it was stored with answers the default.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string FileName = "unity-prefs.txt";

        static Dictionary<string, object> s_Values;
        static string s_Path;

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null)
                {
                    Load();
                }
                return s_Values;
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is string s ? s : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? "");
        }

        public static void Save()
        {
            if (s_Values == null)
            {
                return;
            }
            var text = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in s_Values)
            {
                string type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                string value = pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                text.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
            }
            Directory.CreateDirectory(Path.GetDirectoryName(s_Path));
            File.WriteAllText(s_Path, text.ToString());
        }

        // Forgets what is in memory: the next access reads the file under the current persistentDataPath.
        internal static void Forget()
        {
            s_Values = null;
            s_Path = null;
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        static void Load()
        {
            s_Values = new Dictionary<string, object>();
            s_Path = Path.GetFullPath(Path.Combine(Application.persistentDataPath, FileName));
            if (!File.Exists(s_Path))
            {
                return;
            }
            foreach (string line in File.ReadAllText(s_Path).Split('\n'))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3)
                {
                    continue;
                }
                string key = Unescape(parts[1]), value = Unescape(parts[2]);
                switch (parts[0])
                {
                    case "i":
                        int i;
                        if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                        {
                            s_Values[key] = i;
                        }
                        break;
                    case "f":
                        float f;
                        if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
                        {
                            s_Values[key] = f;
                        }
                        break;
                    case "s":
                        s_Values[key] = value;
                        break;
                }
            }
        }

        // Also the escaping of the PreviewLabs stand-in's file.
        internal static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        internal static string Unescape(string s)
        {
            var result = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    result.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }
    }
}
