// Working replacement of the maker's config loader (Miroza.Config), written from the game's callers:
// a config class reads res/Config/<ClassName>.json in its own Fill(json); one loaded instance per class.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Miroza.Config
{
    public interface IConfig
    {
        void Fill(string json);
    }

    public static class ConfigUtils
    {
        static readonly Dictionary<Type, IConfig> s_Configs = new Dictionary<Type, IConfig>();

        /// <summary>Creates the config, fills it from res/Config/&lt;ClassName&gt;.json and keeps it; a loaded config is left as it is.</summary>
        public static void LoadConfig(Type type)
        {
            if (s_Configs.ContainsKey(type))
            {
                return;
            }
            IConfig config = (IConfig)Activator.CreateInstance(type, true);
            string file = Resources.FilePath("Config/" + type.Name, ".json");
            if (file == null)
            {
                Debug.LogWarning("ConfigUtils: no res/Config/" + type.Name + ".json, the config stays empty");
            }
            else
            {
                config.Fill(File.ReadAllText(file));
            }
            s_Configs[type] = config;
        }

        /// <summary>The loaded config of the class, loaded now if it is not yet.</summary>
        public static T GetConfig<T>() where T : class, IConfig
        {
            LoadConfig(typeof(T));
            return (T)s_Configs[typeof(T)];
        }

        /// <summary>Forgets the loaded config; the next GetConfig reads the file again.</summary>
        public static void UnloadConfig(Type type)
        {
            s_Configs.Remove(type);
        }
    }
}
