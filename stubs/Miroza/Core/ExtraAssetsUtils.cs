// Working replacement of the maker's extra assets, written from the game's callers: a node lists prefabs
// (resource path, slot path under the node) that are put into its view at run time.
using UnityEngine;

public interface IExtraAsset
{
    /// <summary>Pairs of (Resources path of a prefab, path of the slot under the node that receives it).</summary>
    StructUtils.Tuple<string, string>[] GetExtraAssets();
}

public static class ExtraAssetsUtils
{
    public static void AddExtraAssets(StructUtils.Tuple<string, string>[] assets, Transform root)
    {
        if (assets == null)
        {
            return;
        }
        foreach (StructUtils.Tuple<string, string> asset in assets)
        {
            AddExtraAsset(asset, root);
        }
    }

    /// <summary>
    /// Puts the prefab at asset.Item1 under root/asset.Item2, named as the prefab. A slot shows one extra asset:
    /// the ones added there before are hidden; one of the same name is shown again instead of a new copy.
    /// </summary>
    public static GameObject AddExtraAsset(StructUtils.Tuple<string, string> asset, Transform root)
    {
        Transform slot = string.IsNullOrEmpty(asset.Item2) ? root : root.Find(asset.Item2);
        if (slot == null)
        {
            Debug.LogWarning("ExtraAssetsUtils: no slot " + asset.Item2 + " under " + root.name);
            return null;
        }
        string name = asset.Item1.Substring(asset.Item1.LastIndexOf('/') + 1);
        GameObject shown = null;
        for (int i = 0; i < slot.childCount; i++)
        {
            Transform child = slot.GetChild(i);
            if (child.GetComponent<ExtraAssetMark>() == null)
            {
                continue;
            }
            bool same = child.name == name;
            child.gameObject.SetActive(same);
            if (same)
            {
                shown = child.gameObject;
            }
        }
        if (shown != null)
        {
            return shown;
        }
        GameObject prefab = Resources.Load<GameObject>(asset.Item1);
        if (prefab == null)
        {
            Debug.LogWarning("ExtraAssetsUtils: no prefab " + asset.Item1);
            return null;
        }
        GameObject added = Object.Instantiate(prefab, slot);
        added.name = name;
        added.AddComponent<ExtraAssetMark>();
        return added;
    }
}

/// <summary>Marks an object that ExtraAssetsUtils put into a slot.</summary>
internal sealed class ExtraAssetMark : MonoBehaviour
{
}
