// Stand-in for the PreviewLabs PlayerPrefs asset (outside code): a typed key-value store kept in memory, loaded on
// first use from previewlabs-prefs.txt under Application.persistentDataPath and written back there by Flush. A value
// read as another type than it was set with gives the default. ForgetLoaded drops the in-memory state (unflushed
// changes too), so the next access loads again from the current persistentDataPath (for the tests).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace PreviewLabs
{
    /// <summary>
    /// Unlike the PreviewLabs class, which also offers HasKey and DeleteAll as
    /// UnityEngine.PlayerPrefs does, this stub has neither.
    /// </summary>
    public static class PlayerPrefs
    {
        public const string FileName = "previewlabs-prefs.txt";

        static Dictionary<string, object> s_Values;
        static bool s_Dirty;

        public static string FilePath
        {
            get { return Path.Combine(UnityEngine.Application.persistentDataPath, FileName); }
        }

        public static void ForgetLoaded()
        {
            s_Values = null;
            s_Dirty = false;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Get(key, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Get(key, defaultValue);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, defaultValue);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? "");
        }

        public static bool GetBool(string key, bool defaultValue = false)
        {
            return Get(key, defaultValue);
        }

        public static void SetBool(string key, bool value)
        {
            Set(key, value);
        }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
            {
                s_Dirty = true;
            }
        }

        public static void Flush()
        {
            if (!s_Dirty)
            {
                return;
            }
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, object> entry in Values)
            {
                text.Append(TypeName(entry.Value)).Append('\t').Append(UnityEngine.PlayerPrefs.Escape(entry.Key))
                    .Append('\t').Append(UnityEngine.PlayerPrefs.Escape(Format(entry.Value))).Append('\n');
            }
            Directory.CreateDirectory(UnityEngine.Application.persistentDataPath);
            File.WriteAllText(FilePath, text.ToString());
            s_Dirty = false;
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = Load();
                    s_Dirty = false;
                }
                return s_Values;
            }
        }

        static T Get<T>(string key, T defaultValue)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
            s_Dirty = true;
        }

        static Dictionary<string, object> Load()
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            if (!File.Exists(FilePath))
            {
                return values;
            }
            foreach (string line in File.ReadAllText(FilePath).Split('\n'))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3)
                {
                    continue;
                }
                object value = Parse(parts[0], UnityEngine.PlayerPrefs.Unescape(parts[2]));
                if (value != null)
                {
                    values[UnityEngine.PlayerPrefs.Unescape(parts[1])] = value;
                }
            }
            return values;
        }

        static string TypeName(object value)
        {
            if (value is int)
            {
                return "int";
            }
            if (value is float)
            {
                return "float";
            }
            if (value is bool)
            {
                return "bool";
            }
            return "string";
        }

        static string Format(object value)
        {
            if (value is float)
            {
                return ((float)value).ToString("R", CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        static object Parse(string type, string text)
        {
            int i;
            float f;
            bool b;
            switch (type)
            {
                case "int":
                    return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? (object)i : null;
                case "float":
                    return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? (object)f : null;
                case "bool":
                    return bool.TryParse(text, out b) ? (object)b : null;
                case "string":
                    return text;
            }
            return null;
        }
    }
}
