/*
 * Turns a JSON object of records, keyed by integer strings, into PlayConfigItem entries held in a
 * dictionary, and answers lookups by that integer key. Fill must run before Get can find anything.
 */
using LitJson;
using System.Collections.Generic;

public class PlayConfig : Miroza.Config.IConfig
{
    public Dictionary<int, PlayConfigItem> _items = new Dictionary<int, PlayConfigItem>();

    public void Fill(string jsonstr)
    {
        PlayConfigItem _item;
        JsonData data = JsonMapper.ToObject(jsonstr);
        foreach (string key in data.Keys)
        {
            JsonData tempdata = data[key];

            _item = new PlayConfigItem();
            _item.id = int.Parse(tempdata.TryGetString("id", string.Empty));
            _item.name = tempdata.TryGetString("name", string.Empty);
            _item.res = tempdata.TryGetString("res", string.Empty);
            _item.count = int.Parse(tempdata.TryGetString("count", string.Empty));
            // Any nonzero showStar value counts as true.
            _item.showStar = int.Parse(tempdata.TryGetString("showStar", string.Empty)) == 0 ? false : true;
            // Entries are keyed by the JSON key, not the parsed id field; a repeated key
            // overwrites the earlier entry.
            _items[int.Parse(key)] = _item;
        }
    }

    public PlayConfigItem Get(int key)
    {
        if (_items.ContainsKey(key)) return _items[key];
        return default(PlayConfigItem);
    }
}
