// Working replacement of the maker's save data (Miroza.SaveData), written from the game's callers:
// one cached instance per class, kept as <SaveTag>.json (the callers' tags are their class names) in the save folder,
// UnityEngine.Application.persistentDataPath. Each class writes and reads its own JSON (SaveAsJson / LoadFromJson).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Miroza.SaveData
{
    public interface ISaveData
    {
        string SaveTag();
        string SaveAsJson();
        void LoadFromJson(string json);
    }

    public static class SaveDataUtils
    {
        static readonly Dictionary<Type, ISaveData> s_Data = new Dictionary<Type, ISaveData>();

        /// <summary>The one instance of the class: read from its file the first time, or a new one when there is no file.</summary>
        public static T GetSaveData<T>() where T : class, ISaveData
        {
            ISaveData data;
            if (!s_Data.TryGetValue(typeof(T), out data))
            {
                data = (ISaveData)Activator.CreateInstance(typeof(T), true);
                s_Data[typeof(T)] = data;
                ReadFile(data);
            }
            return (T)data;
        }

        /// <summary>Reads the file again into the instance (the instance stays as it is when there is no file).</summary>
        public static T Load<T>() where T : class, ISaveData
        {
            ISaveData data;
            if (!s_Data.TryGetValue(typeof(T), out data))
            {
                return GetSaveData<T>();
            }
            ReadFile(data);
            return (T)data;
        }

        /// <summary>Writes the instance's JSON to its file.</summary>
        public static void Save<T>() where T : class, ISaveData
        {
            ISaveData data = GetSaveData<T>();
            string file = FilePath(data);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, data.SaveAsJson());
        }

        /// <summary>Forgets the cached instances (the files stay), for a fresh start (the player and tests).</summary>
        public static void Clear()
        {
            s_Data.Clear();
        }

        /// <summary>The file of a save data: &lt;persistentDataPath&gt;/&lt;SaveTag&gt;.json, or the class name when the tag is empty.</summary>
        public static string FilePath(ISaveData data)
        {
            string tag = data.SaveTag();
            if (string.IsNullOrEmpty(tag))
            {
                tag = data.GetType().Name;
            }
            return Path.Combine(Application.persistentDataPath, tag + ".json");
        }

        static void ReadFile(ISaveData data)
        {
            string file = FilePath(data);
            if (File.Exists(file))
            {
                data.LoadFromJson(File.ReadAllText(file));
            }
        }
    }
}
