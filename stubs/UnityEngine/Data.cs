// Stand-in for Unity's PlayerPrefs and JsonUtility (headless, for this project).
// PlayerPrefs: one JSON file <GAME_DATA_DIR or ~/.game-data>/playerprefs.json, read on first use, written by Save.
// JsonUtility: public and [SerializeField] fields of [Serializable] classes, through System.Text.Json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> s_values;

        /// <summary>The save file's path.</summary>
        public static string FilePath
        {
            get
            {
                string l_dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(l_dir))
                    l_dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
                return Path.Combine(l_dir, "playerprefs.json");
            }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_values != null) return s_values;
                s_values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                {
                    using (JsonDocument l_doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
                    {
                        foreach (JsonProperty p in l_doc.RootElement.EnumerateObject())
                        {
                            if (p.Value.ValueKind == JsonValueKind.String) s_values[p.Name] = p.Value.GetString();
                            else s_values[p.Name] = p.Value.GetInt32();
                        }
                    }
                }
                return s_values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value; }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true }));
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions s_options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { OnlySerializedFields } },
        };

        public static string ToJson(object obj) { return obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), s_options); }

        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, s_options); }

        // The engine's rules: public fields and [SerializeField] ones, not properties, through the base classes.
        static void OnlySerializedFields(JsonTypeInfo info)
        {
            // Lists, dictionaries and other non-object kinds keep System.Text.Json's default
            // handling, so a dictionary field is written out. Unity's JsonUtility skips
            // dictionaries.
            if (info.Kind != JsonTypeInfoKind.Object) return;
            info.Properties.Clear();
            for (Type t = info.Type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // A field is kept even when its class type lacks [Serializable] or the field
                    // is readonly. Unity's serializer skips both.
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                    JsonPropertyInfo p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                    p.Get = f.GetValue;
                    p.Set = f.SetValue;
                    info.Properties.Add(p);
                }
            }
        }
    }
}
