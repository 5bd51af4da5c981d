// Stand-in for UnityEngine.Resources, TextAsset and ScriptableObject: loads from the res/ folder
// (layouts for GameObjects, text and JSON files, blank placeholders for art). Plain stand-in of the Unity engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string m_Text;

        public TextAsset()
        {
            m_Text = string.Empty;
        }

        public TextAsset(string text)
        {
            m_Text = text;
        }

        public string text
        {
            get { return m_Text; }
        }

        public byte[] bytes
        {
            get { return System.Text.Encoding.UTF8.GetBytes(m_Text); }
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            Messages.Call(so, "Awake", null);
            Messages.Call(so, "OnEnable", null);
            return so;
        }
    }

    public static class Resources
    {
        static string s_Root;
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        /// <summary>The res/ folder: setting UNITY_RES_DIR, else the nearest res/ above the program or the working folder.</summary>
        public static string root
        {
            get
            {
                if (s_Root == null)
                    s_Root = Environment.GetEnvironmentVariable("UNITY_RES_DIR") ?? FindRoot();
                return s_Root;
            }
            set { s_Root = value; s_Cache.Clear(); }
        }

        static string FindRoot()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    string candidate = Path.Combine(d.FullName, "res");
                    if (Directory.Exists(candidate))
                        return candidate;
                }
            }
            return Path.GetFullPath("res");
        }

        public static string FilePath(string path, params string[] extensions)
        {
            foreach (string ext in extensions)
            {
                string file = Path.Combine(root, path + ext);
                if (File.Exists(file))
                    return file;
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        /// <summary>
        /// Assumes a GameObject, unlike Unity, whose Resources.Load without a type loads whatever
        /// asset is at the path.
        /// </summary>
        public static Object Load(string path)
        {
            return Load(path, typeof(GameObject));
        }

        public static Object Load(string path, Type type)
        {
            string key = type.FullName + ":" + path;
            if (s_Cache.TryGetValue(key, out Object cached) && cached)
                return cached;
            Object loaded = LoadUncached(path, type);
            if (loaded != null)
            {
                if (loaded.name.Length == 0)
                    loaded.name = Path.GetFileName(path);
                s_Cache[key] = loaded;
            }
            return loaded;
        }

        static Object LoadUncached(string path, Type type)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                string file = FilePath(path, ".layout");
                if (file == null)
                    return null;
                GameObject go = Layout.Build(File.ReadAllText(file), path)[0];
                return type == typeof(GameObject) ? (Object)go : go.GetComponent(type);
            }
            if (type == typeof(TextAsset))
            {
                string file = FilePath(path, ".txt", ".json", ".bytes", "");
                return file == null ? null : new TextAsset(File.ReadAllText(file));
            }
            // A new instance with the class's defaults is returned even when no JSON file exists,
            // unlike Unity, which returns null when no asset is at the path.
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                string file = FilePath(path, ".json");
                if (file != null)
                    FillFromJson(so, File.ReadAllText(file));
                return so;
            }
            // Any other concrete type yields a new blank instance whether or not a file exists,
            // unlike Unity, which returns null when nothing is at the path.
            if (type == typeof(Object) || type.IsAbstract)
                return null;
            // Art, audio and the like: a blank placeholder named after the path.
            Object placeholder = (Object)Activator.CreateInstance(type, true);
            placeholder.name = Path.GetFileName(path);
            return placeholder;
        }

        /// <summary>Sets an object's public and [SerializeField] fields from a JSON object (the values over the class's defaults).</summary>
        public static void FillFromJson(object target, string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
            {
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                {
                    FieldInfo f = Layout.FindField(target.GetType(), p.Name);
                    if (f != null)
                        f.SetValue(target, JsonSerializer.Deserialize(p.Value.GetRawText(), f.FieldType, new JsonSerializerOptions { IncludeFields = true }));
                }
            }
        }
    }
}
