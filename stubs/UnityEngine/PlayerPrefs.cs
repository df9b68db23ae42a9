// Stand-in of the Unity engine's PlayerPrefs. Preferences are kept in memory and written to
// PlayerPrefs.json under Application.persistentDataPath on Save and on quit, as Unity writes them;
// the file is read on first use.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;

        /// <summary>
        /// Unity keeps preferences in a platform store, such as the Windows registry, not in this
        /// file.
        /// </summary>
        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath), new JsonSerializerSettings { FloatParseHandling = FloatParseHandling.Double })
                        : new Dictionary<string, object>();
                    Application.quitting += Save;
                }
                return values;
            }
        }

        public static void SetInt(string key, int value) { Values[key] = (long)value; }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) && v is long l ? (int)l : defaultValue; }
        public static void SetFloat(string key, float value) { Values[key] = (double)value; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out var v) && v is double d ? (float)d : defaultValue; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
        }
    }
}
