// Stand-in for UnityEngine's Resources, TextAsset, JsonUtility and PlayerPrefs (Unity engine), plain:
// prefabs the host registers, data files under <output>/Resources/, JSON through System.Text.Json
// with Unity's field rules, and preferences persisted as JSON in a folder named by PLAYERPREFS_DIR.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        /// <summary>Stand-in extra: a prefab, built on its first Load; it belongs to no scene and never wakes up.</summary>
        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            prefabBuilders[path] = build;
            cache.Remove(path);
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        /// <summary>A registered prefab (its root, or its component of the type), else a data file; null if none.</summary>
        public static Object Load(string path, Type type)
        {
            GameObject prefab = LoadPrefab(path, type);
            if (prefab == null)
            {
                string text = type.IsAssignableFrom(typeof(TextAsset)) ? ReadDataFile(path) : null;
                return text != null ? new TextAsset(text) { name = LastSegment(path) } : null;
            }
            if (type.IsInstanceOfType(prefab))
            {
                return prefab;
            }
            return typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : null;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is unloaded, and the cache is left as it is; the operation comes back
            // already done with progress 1, while Unity frees unused assets and finishes over
            // later frames.
            AsyncOperation done = new AsyncOperation();
            done.progress = 1f;
            done.isDone = true;
            return done;
        }

        /// <summary>
        /// Built once, outside any scene: the registered builder, or for a component type with a data
        /// file, an object named after the file with that component, its fields filled from the file.
        /// </summary>
        private static GameObject LoadPrefab(string path, Type type)
        {
            Object cached;
            if (cache.TryGetValue(path, out cached) && cached)
            {
                return (GameObject)cached;
            }
            Func<GameObject> build;
            if (!prefabBuilders.TryGetValue(path, out build))
            {
                string json = typeof(Component).IsAssignableFrom(type) ? ReadDataFile(path) : null;
                if (json == null)
                {
                    return null;
                }
                build = () =>
                {
                    GameObject go = new GameObject(LastSegment(path));
                    JsonUtility.FromJsonOverwrite(json, go.AddComponent(type));
                    return go;
                };
            }
            GameObject root;
            EngineLoop.noSceneDepth++;
            try
            {
                root = build();
            }
            finally
            {
                EngineLoop.noSceneDepth--;
            }
            cache[path] = root;
            return root;
        }

        private static string ReadDataFile(string path)
        {
            // Only .json and then .txt are tried; Unity's Resources also loads text assets from
            // files such as .bytes, .csv, .xml and .yaml.
            foreach (string extension in new string[] { ".json", ".txt" })
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + extension);
                if (File.Exists(file))
                {
                    return File.ReadAllText(file);
                }
            }
            return null;
        }

        private static string LastSegment(string path)
        {
            return path.Substring(path.LastIndexOf('/') + 1);
        }

        internal static void ClearCache()
        {
            cache.Clear();
        }
    }

    public class TextAsset : Object
    {
        private readonly string content;

        public TextAsset() : this(string.Empty)
        {
        }

        public TextAsset(string text)
        {
            content = text;
        }

        public string text { get { return content; } }
    }

    /// <summary>
    /// Unity's rules on System.Text.Json: fields only (public ones and [SerializeField] ones, not
    /// [NonSerialized], readonly, delegates or UnityEngine.Object references), properties never,
    /// enums as numbers; non-public [Serializable] classes work.
    /// </summary>
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = MakeOptions(false);
        private static readonly JsonSerializerOptions prettyOptions = MakeOptions(true);
        private static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        public static string ToJson(object obj, bool prettyPrint = false)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            return JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? prettyOptions : options);
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            // The type is not checked here, while Unity throws an ArgumentException for a
            // UnityEngine.Object type such as a MonoBehaviour, which only FromJsonOverwrite may
            // fill.
            return JsonSerializer.Deserialize(json, type, options);
        }

        /// <summary>Sets the fields the JSON names on an existing object (a MonoBehaviour too).</summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                foreach (FieldInfo f in SerializedFields(objectToOverwrite.GetType()))
                {
                    JsonElement value;
                    if (document.RootElement.TryGetProperty(f.Name, out value))
                    {
                        f.SetValue(objectToOverwrite, value.Deserialize(f.FieldType, options));
                    }
                }
            }
        }

        private static JsonSerializerOptions MakeOptions(bool indented)
        {
            JsonSerializerOptions o = new JsonSerializerOptions();
            o.WriteIndented = indented;
            o.NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals;
            DefaultJsonTypeInfoResolver resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(FieldsOnly);
            o.TypeInfoResolver = resolver;
            return o;
        }

        private static void FieldsOnly(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object)
            {
                return;
            }
            info.Properties.Clear();
            foreach (FieldInfo f in SerializedFields(info.Type))
            {
                JsonPropertyInfo p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                p.Get = f.GetValue;
                p.Set = f.SetValue;
                info.Properties.Add(p);
            }
            if (info.CreateObject == null && !info.Type.IsAbstract && !info.Type.IsInterface)
            {
                Type type = info.Type;
                info.CreateObject = () => Activator.CreateInstance(type, true);
            }
        }

        private static List<FieldInfo> SerializedFields(Type type)
        {
            List<FieldInfo> fields;
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out fields))
                {
                    return fields;
                }
                fields = new List<FieldInfo>();
                HashSet<string> names = new HashSet<string>();
                foreach (FieldInfo f in Cloner.Fields(type))
                {
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    // Fields whose types Unity does not serialize, such as a Dictionary or a class
                    // lacking [Serializable], pass this filter and are written and read by
                    // System.Text.Json, where Unity leaves them out.
                    if (serialized && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                        && !typeof(Object).IsAssignableFrom(f.FieldType) && names.Add(f.Name))
                    {
                        fields.Add(f);
                    }
                }
                fieldCache[type] = fields;
            }
            return fields;
        }
    }

    /// <summary>Kept in memory and written to &lt;PLAYERPREFS_DIR or ./.playerprefs&gt;/playerprefs.json on every change.</summary>
    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        private static readonly JsonSerializerOptions fileOptions = new JsonSerializerOptions
        {
            WriteIndented = true,
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals
        };

        private static Store store;

        private static string FilePath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("PLAYERPREFS_DIR");
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(Directory.GetCurrentDirectory(), ".playerprefs");
                }
                return Path.Combine(dir, "playerprefs.json");
            }
        }

        private static Store Data
        {
            get
            {
                if (store == null)
                {
                    Reload();
                }
                return store;
            }
        }

        /// <summary>Stand-in extra: reads the file again (a restart, for tests).</summary>
        public static void Reload()
        {
            string file = FilePath;
            store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file), fileOptions) : new Store();
        }

        public static void Save()
        {
            string file = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonSerializer.Serialize(Data, fileOptions));
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return Data.ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            float value;
            return Data.floats.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return Data.strings.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Remove(key);
            Data.ints[key] = value;
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            Remove(key);
            Data.floats[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            Remove(key);
            Data.strings[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            store = new Store();
            Save();
        }

        private static void Remove(string key)
        {
            Data.ints.Remove(key);
            Data.floats.Remove(key);
            Data.strings.Remove(key);
        }
    }
}
