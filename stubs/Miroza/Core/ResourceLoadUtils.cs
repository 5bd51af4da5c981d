// Working replacement of the maker's ResourceLoadUtils, written from the game's callers: loads through UnityEngine.Resources.
using UnityEngine;

public static class ResourceLoadUtils
{
    /// <summary>The asset at the Resources path, or null when there is none (logged unless warnIfMissing is false).</summary>
    public static T Load<T>(string path, bool warnIfMissing = true) where T : Object
    {
        T asset = Resources.Load<T>(path);
        if (asset == null && warnIfMissing)
        {
            Debug.LogWarning("ResourceLoadUtils: no " + typeof(T).Name + " at " + path);
        }
        return asset;
    }
}
