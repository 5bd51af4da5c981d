// Working replacement of the maker's FileCacheUtils, written from the game's callers: files the game keeps
// (its screenshots), under the save folder's FileCache/ (UnityEngine.Application.persistentDataPath).
using System.IO;
using UnityEngine;

public static class FileCacheUtils
{
    public static void Store(string name, byte[] bytes)
    {
        string file = FilePath(name);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllBytes(file, bytes ?? new byte[0]);
    }

    public static void Delete(string name)
    {
        string file = FilePath(name);
        if (File.Exists(file))
        {
            File.Delete(file);
        }
    }

    /// <summary>The file of a cached name: &lt;persistentDataPath&gt;/FileCache/&lt;name&gt; (the name's folders are dropped).</summary>
    public static string FilePath(string name)
    {
        return Path.Combine(Application.persistentDataPath, "FileCache", Path.GetFileName(name));
    }
}
