// Stand-in for UnityEngine (Unity engine API): PlayerPrefs, kept in EngineHost.PrefsFolder/playerprefs.json.
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public sealed class PlayerPrefs
    {
        static JObject values = new JObject();

        public static bool HasKey(string key) { return values[key] != null; }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            JToken v = values[key];
            return v != null && v.Type == JTokenType.Integer ? (int)v : defaultValue;
        }

        public static float GetFloat(string key)
        {
            JToken v = values[key];
            return v != null && v.Type == JTokenType.Float ? (float)v : 0f;
        }

        public static string GetString(string key) { return GetString(key, ""); }

        public static string GetString(string key, string defaultValue)
        {
            JToken v = values[key];
            return v != null && v.Type == JTokenType.String ? (string)v : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, new JValue(value)); }

        public static void SetFloat(string key, float value) { Set(key, new JValue((double)value)); }

        public static void SetString(string key, string value) { Set(key, new JValue(value ?? "")); }

        public static void DeleteKey(string key)
        {
            values.Remove(key);
            Write();
        }

        // Every change is already on disk.
        public static void Save() { }

        static void Set(string key, JValue value)
        {
            values[key] = value;
            Write();
        }

        static string FilePath
        {
            get { return EngineHost.PrefsFolder == null ? null : Path.Combine(EngineHost.PrefsFolder, "playerprefs.json"); }
        }

        static void Write()
        {
            // With no EngineHost.PrefsFolder the values stay in memory and are lost when the
            // process ends, unlike Unity, which keeps them between runs.
            if (FilePath == null) return;
            Directory.CreateDirectory(EngineHost.PrefsFolder);
            File.WriteAllText(FilePath, values.ToString());
        }

        internal static void Load()
        {
            values = FilePath != null && File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject();
        }
    }
}
