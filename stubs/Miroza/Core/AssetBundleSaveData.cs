// Working replacement of the maker's AssetBundleSaveData, written from the game's callers: the save data of the
// downloaded asset bundles. The game only fetches it (LoginPage) and this replacement loads no bundles, so it holds nothing.
using Miroza.SaveData;

namespace Miroza.Bundle
{
    public class AssetBundleSaveData : ISaveData
    {
        public string SaveTag()
        {
            return "AssetBundleSaveData";
        }

        /// <summary>
        /// This stub always writes an empty object, and LoadFromJson drops its input, so no bundle
        /// data survives.
        /// </summary>
        public string SaveAsJson()
        {
            return "{}";
        }

        public void LoadFromJson(string json)
        {
        }
    }
}
