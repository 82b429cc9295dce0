// Stand-in for UnityEngine.PlayerPrefs: ints, floats and strings kept in a JSON file whose path
// comes from the environment variable PLAYERPREFS_FILE (default: ~/.playerprefs.json), so saved
// values survive a restart of the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") is string p && p.Length > 0
            ? p
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".playerprefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return values;
                using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath));
                foreach (JsonProperty kind in doc.RootElement.EnumerateObject())
                {
                    foreach (JsonProperty entry in kind.Value.EnumerateObject())
                    {
                        values[entry.Name] = kind.Name switch
                        {
                            "int" => entry.Value.GetInt32(),
                            "float" => entry.Value.GetSingle(),
                            _ => (object)entry.Value.GetString(),
                        };
                    }
                }
                return values;
            }
        }

        internal static void Reload() => values = null;

        /// <summary>Every key with its value, sorted by key (the host's prefs command).</summary>
        public static IEnumerable<KeyValuePair<string, object>> All => Values.OrderBy(v => v.Key, StringComparer.Ordinal);

        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value;
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteAll() => Values.Clear();

        /// <summary>
        /// Unity also writes the values when the application quits; this stub writes the file only
        /// when Save is called.
        /// </summary>
        public static void Save()
        {
            var kinds = new Dictionary<string, Dictionary<string, object>>
            {
                ["int"] = Values.Where(v => v.Value is int).ToDictionary(v => v.Key, v => v.Value),
                ["float"] = Values.Where(v => v.Value is float).ToDictionary(v => v.Key, v => v.Value),
                ["string"] = Values.Where(v => v.Value is string).ToDictionary(v => v.Key, v => v.Value),
            };
            string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
            Directory.CreateDirectory(dir);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(kinds));
        }
    }
}
