// Stand-in for the Unity engine's assets and storage: Resources.Load reading the plain files in
// Resources/ beside the built game (prefabs in the plain text form that DESIGN.md gives, PNG
// textures, WAV clips, text), Instantiate cloning a hierarchy with its components' fields,
// PlayerPrefs kept in a file in the save folder, and Application.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        public static string root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static Object Load(string path)
        {
            Object found;
            if (s_cache.TryGetValue(path, out found))
            {
                return found;
            }
            string dir = Path.GetDirectoryName(Path.Combine(root, path));
            string name = Path.GetFileName(path);
            if (Directory.Exists(dir))
            {
                foreach (string file in Directory.GetFiles(dir, name + ".*"))
                {
                    if (Path.GetFileNameWithoutExtension(file) == name)
                    {
                        found = LoadFile(file, name);
                        break;
                    }
                }
            }
            s_cache[path] = found;
            return found;
        }

        static Object LoadFile(string file, string name)
        {
            byte[] bytes = File.ReadAllBytes(file);
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".prefab":
                    return Prefabs.Parse(name, File.ReadAllLines(file));
                case ".png":
                case ".jpg":
                    return Texture2D.FromImageBytes(name, bytes);
                case ".wav":
                    return AudioClip.FromWav(name, bytes);
                default:
                    return TextAsset.FromBytes(name, bytes);
            }
        }

        /// <summary>
        /// This returns at once and frees nothing, since the Load cache keeps every asset, missed
        /// paths included; Unity unloads the assets that nothing references any more.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }
    }

    internal static class Prefabs
    {
        internal static bool s_buildingAsset;
        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

        /// <summary>
        /// One GameObject a line, two spaces of indent a level: name, component type names,
        /// `inactive`, tag=, pos=, rot=, scale=, children= (copies of the root's children of
        /// another prefab in Resources, as Unity nests prefabs) and any component's public field
        /// as key=value.
        /// </summary>
        internal static GameObject Parse(string name, string[] lines)
        {
            bool outer = s_buildingAsset;
            s_buildingAsset = true;
            try
            {
                List<GameObject> levels = new List<GameObject>();
                GameObject rootObj = null;
                bool ui = false;
                foreach (string raw in lines)
                {
                    string line = raw.TrimEnd();
                    string text = line.TrimStart();
                    if (text.Length == 0 || text.StartsWith("#"))
                    {
                        continue;
                    }
                    int level = (line.Length - text.Length) / 2;
                    string[] tokens = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    string objName = tokens[0].TrimEnd(':');
                    if (rootObj == null)
                    {
                        ui = Array.IndexOf(tokens, "RectTransform") > 0;
                        objName = name;
                    }
                    GameObject go = new GameObject(objName, ui ? new[] { typeof(RectTransform) } : new Type[0]);
                    if (level > 0)
                    {
                        go.m_transform.SetParent(levels[level - 1].m_transform, false);
                    }
                    else
                    {
                        rootObj = go;
                    }
                    if (levels.Count > level)
                    {
                        levels.RemoveRange(level, levels.Count - level);
                    }
                    levels.Add(go);
                    List<string> fields = new List<string>();
                    for (int i = 1; i < tokens.Length; i++)
                    {
                        string token = tokens[i];
                        if (token.Contains("="))
                        {
                            fields.Add(token);
                        }
                        else if (token == "inactive")
                        {
                            go.m_activeSelf = false;
                        }
                        else if (token != "RectTransform")
                        {
                            go.AddComponent(ComponentType(token));
                        }
                    }
                    foreach (string field in fields)
                    {
                        Apply(go, field);
                    }
                }
                return rootObj;
            }
            finally
            {
                s_buildingAsset = outer;
            }
        }

        static Type ComponentType(string typeName)
        {
            Type found;
            if (!s_types.TryGetValue(typeName, out found))
            {
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    foreach (Type t in a.GetTypes())
                    {
                        if (t.Name == typeName && typeof(Component).IsAssignableFrom(t))
                        {
                            found = t;
                        }
                    }
                }
                if (found == null)
                {
                    throw new InvalidDataException("prefab: no component type " + typeName);
                }
                s_types[typeName] = found;
            }
            return found;
        }

        static void Apply(GameObject go, string field)
        {
            int eq = field.IndexOf('=');
            string key = field.Substring(0, eq);
            string value = field.Substring(eq + 1);
            switch (key)
            {
                case "tag":
                    go.tag = value;
                    return;
                case "pos":
                    go.m_transform.localPosition = (Vector3)Convert(value, typeof(Vector3));
                    return;
                case "rot":
                    go.m_transform.localEulerAngles = (Vector3)Convert(value, typeof(Vector3));
                    return;
                case "scale":
                    go.m_transform.localScale = (Vector3)Convert(value, typeof(Vector3));
                    return;
                case "children":
                    GameObject nested = (GameObject)Resources.Load(value);
                    if (nested == null)
                    {
                        throw new InvalidDataException("prefab: no prefab " + value + " for " + go.name);
                    }
                    foreach (Transform child in nested.m_transform.m_children)
                    {
                        Clone(child.m_gameObject, new Dictionary<Object, Object>()).m_transform.SetParent(go.m_transform, false);
                    }
                    return;
            }
            foreach (Component c in go.m_components)
            {
                FieldInfo f = c.GetType().GetField(key, BindingFlags.Public | BindingFlags.Instance);
                if (f != null)
                {
                    f.SetValue(c, Convert(value, f.FieldType));
                    return;
                }
                PropertyInfo p = c.GetType().GetProperty(key, BindingFlags.Public | BindingFlags.Instance);
                if (p != null && p.CanWrite)
                {
                    p.SetValue(c, Convert(value, p.PropertyType));
                    return;
                }
            }
            throw new InvalidDataException("prefab: no field " + key + " on " + go.name);
        }

        static object Convert(string value, Type type)
        {
            string[] parts = value.Split(',');
            Func<int, float> f = i => float.Parse(parts[i], CultureInfo.InvariantCulture);
            if (type == typeof(Vector3))
            {
                return new Vector3(f(0), f(1), f(2));
            }
            if (type == typeof(Vector2))
            {
                return new Vector2(f(0), f(1));
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, value);
            }
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        internal static Object Instantiate(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            Component comp = original as Component;
            GameObject source = comp != null ? comp.m_gameObject : original as GameObject;
            if (source == null)
            {
                throw new ArgumentException("Instantiate: the object to clone is null");
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = Clone(source, map);
            clone.name = source.name + "(Clone)";
            List<GameObject> all = new List<GameObject>();
            clone.Collect(all);
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_components)
                {
                    Remap(c, map);
                }
            }
            if (parent != null)
            {
                clone.m_transform.SetParent(parent, false);
            }
            if (placed)
            {
                clone.m_transform.position = position;
                clone.m_transform.rotation = rotation;
            }
            foreach (GameObject g in all)
            {
                PlayerLoop.Register(g);
                foreach (Component c in g.m_components)
                {
                    if (c is MonoBehaviour)
                    {
                        PlayerLoop.Register((MonoBehaviour)c);
                    }
                }
            }
            foreach (GameObject g in all)
            {
                if (g.activeInHierarchy)
                {
                    g.ActiveChanged(true);
                }
            }
            return comp != null ? map[comp] : clone;
        }

        static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            Transform t = source.m_transform is RectTransform ? new RectTransform() : new Transform();
            t.CopyFrom(source.m_transform);
            GameObject go = new GameObject(source.name, t, false);
            go.tag = source.tag;
            go.layer = source.layer;
            go.m_activeSelf = source.m_activeSelf;
            map[source] = go;
            map[source.m_transform] = t;
            foreach (Component c in source.m_components)
            {
                if (c is Transform || c.m_destroyed)
                {
                    continue;
                }
                Component copy = c.CloneFor(go);
                go.m_components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.m_transform.m_children)
            {
                GameObject childCopy = Clone(child.m_gameObject, map);
                childCopy.m_transform.m_parent = t;
                t.m_children.Add(childCopy.m_transform);
            }
            return go;
        }

        // References into the cloned hierarchy point at the clones, as the engine does; events
        // start without the runtime listeners, and lists are copied.
        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            if (c is Transform)
            {
                return;
            }
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(c);
                    Object o = v as Object;
                    Object mapped;
                    if (o != null && map.TryGetValue(o, out mapped))
                    {
                        f.SetValue(c, mapped);
                    }
                    else if (v is Events.UnityEventBase)
                    {
                        f.SetValue(c, Activator.CreateInstance(v.GetType()));
                    }
                    else if (v is IList && !(v is Array) && v.GetType().IsGenericType)
                    {
                        IList copy = (IList)Activator.CreateInstance(v.GetType());
                        foreach (object item in (IList)v)
                        {
                            Object io = item as Object;
                            copy.Add(io != null && map.TryGetValue(io, out mapped) ? mapped : item);
                        }
                        f.SetValue(c, copy);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Values sit in a JSON file and are read once, on first use; Unity keeps them in the
    /// platform's own store, such as the registry on Windows or shared preferences on Android.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_values;

        static string file
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        static Dictionary<string, object> values
        {
            get
            {
                if (s_values == null)
                {
                    s_values = new Dictionary<string, object>();
                    if (File.Exists(file))
                    {
                        using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
                        {
                            foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                            {
                                JsonElement v = p.Value;
                                int i;
                                if (v.ValueKind == JsonValueKind.String)
                                {
                                    s_values[p.Name] = v.GetString();
                                }
                                else if (v.TryGetInt32(out i))
                                {
                                    s_values[p.Name] = i;
                                }
                                else
                                {
                                    s_values[p.Name] = v.GetSingle();
                                }
                            }
                        }
                    }
                }
                return s_values;
            }
        }

        /// <summary>
        /// Every set rewrites the whole file at once, whereas Unity keeps changes in memory and
        /// writes them on Save or when the application quits.
        /// </summary>
        static void Set(string key, object value)
        {
            values[key] = value;
            Save();
        }

        public static void Save()
        {
            File.WriteAllText(file, JsonSerializer.Serialize(values));
        }

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object v;
            return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            object v;
            return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }
    }

    public enum RuntimePlatform
    {
        WindowsEditor,
        Android,
        IPhonePlayer
    }

    public static class Application
    {
        static string s_path;

        public static int targetFrameRate;

        public static bool isPlaying
        {
            // This is fixed at true here; Unity gives true in a built player but false in the
            // editor outside play mode.
            get { return true; }
        }

        /// <summary>
        /// The save folder: the setting SMALLPUSHER_SAVE, else "save" in the working folder.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                // Unity picks a folder for each platform from the project's company and product
                // names; here it is one folder, worked out and created on first use and then
                // reused.
                if (s_path == null)
                {
                    string setting = Environment.GetEnvironmentVariable("SMALLPUSHER_SAVE");
                    s_path = Path.GetFullPath(string.IsNullOrEmpty(setting) ? "save" : setting);
                    Directory.CreateDirectory(s_path);
                }
                return s_path;
            }
        }

        // The game is made for Android phones, and the device stand-in is one.
        public static RuntimePlatform platform
        {
            // This is fixed whatever the host is; Unity reports the platform the game is actually
            // running on.
            get { return RuntimePlatform.Android; }
        }

        public static void Quit()
        {
            Console.WriteLine("[quit]");
            PlayerLoop.Quit();
        }
    }
}
