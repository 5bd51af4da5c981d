/*
 * Reads cached work images from local files and downloads remote ones into the cache. Downloaded
 * files are named by HttpTexture2DName, and LoadTexture2DFromWWW relies on that pattern to hand
 * the two indices back to its callback.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// 点赞作品图片: 本地缓存(FileCacheUtils)的读取, 网络图片下载到缓存
/// </summary>
public static class ExploreLikeUtils {

    public enum TextureType {
        Large,
        Small,
    }

    /// <summary>
    /// 下载图片的缓存文件名, 含列表中的两个序号
    /// </summary>
    public static string HttpTexture2DName(int index0, int index1, TextureType type) {
        // For example, (3, 7, Small) gives http_3_7_Small.jpg.
        return string.Format("http_{0}_{1}_{2}.jpg", index0, index1, type);
    }

    public static bool HaveLocalTexture(string name) {
        return !string.IsNullOrEmpty(name) && File.Exists(FileCacheUtils.FilePath(name));
    }

    public static T LoadTextureFromLocal<T>(string name) where T : UnityEngine.Object {
        if (!HaveLocalTexture(name)) {
            return null;
        }
        // The 2x2 size is a placeholder; LoadImage resizes the texture to the image.
        var texture = new Texture2D(2, 2);
        texture.LoadImage(File.ReadAllBytes(FileCacheUtils.FilePath(name)));
        texture.name = name;
        if (typeof(T) == typeof(Sprite)) {
            // For Sprite, the whole texture is wrapped with a centered pivot. For any other T the
            // texture is cast, which gives null if it isn't that type.
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)) as T;
        }
        return texture as T;
    }

    /// <summary>
    /// 下载图片存为fileName, 完成后回调文件名中的两个序号
    /// </summary>
    public static IEnumerator LoadTexture2DFromWWW(string url, string fileName, Action<int, int> finish) {
        var www = new WWW(url);
        yield return www;
        // On error nothing is stored and finish isn't called.
        if (!string.IsNullOrEmpty(www.error)) {
            LogManager.Log("下载图片失败: " + url + " " + www.error);
            www.Dispose();
            yield break;
        }
        FileCacheUtils.Store(fileName, www.bytes);
        www.Dispose();
        // Parts 1 and 2 of the name are the indices, so a name outside the http_a_b pattern makes
        // int.Parse fail.
        var parts = fileName.Split('_');
        if (finish != null) {
            finish(int.Parse(parts[1]), int.Parse(parts[2]));
        }
    }
}
