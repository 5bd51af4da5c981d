/*
 * Loads step-point definitions from a JSON object keyed by step id. It serves lookups by id,
 * lookups of the next step through each entry's next id, and a filtered sum of the entries' energy
 * values.
 */
using LitJson;
using System.Collections.Generic;

public class StepPointConfig : Miroza.Config.IConfig
{
    public Dictionary<int, StepPointConfigItem> _items = new Dictionary<int, StepPointConfigItem>();

    public void Fill(string jsonstr)
    {
        StepPointConfigItem _item;
        JsonData data = JsonMapper.ToObject(jsonstr);
        // Every field is read as a string and numeric ones go through int.Parse, so a missing id,
        // next, type, play, score, rate or energy field (read as empty) makes Fill throw. The
        // dictionary key comes from the outer JSON key, not the id field, and a repeated key
        // replaces the earlier entry.
        foreach (string key in data.Keys)
        {
            JsonData tempdata = data[key];

            _item = new StepPointConfigItem();
            _item.id = int.Parse(tempdata.TryGetString("id", string.Empty));
            _item.nextId = int.Parse(tempdata.TryGetString("next", string.Empty));
            // A next id of -1 marks the last step of a chain.
            _item.isTerminal = _item.nextId == -1;
            _item.model = tempdata.TryGetString("model", string.Empty);
            _item.icon = tempdata.TryGetString("icon", string.Empty);
            _item.stepPointType = (StepPointType)int.Parse(tempdata.TryGetString("type", string.Empty));
            _item.belong = int.Parse(tempdata.TryGetString("play", string.Empty));
            _item.param = tempdata.TryGetString("param", string.Empty);
            _item.name = tempdata.TryGetString("name", string.Empty);
            _item.highestScore = int.Parse(tempdata.TryGetString("score", string.Empty));
            _item.rate = int.Parse(tempdata.TryGetString("rate", string.Empty));
            _item.score = int.Parse(tempdata.TryGetString("energy", string.Empty));
            _item.wiki = tempdata.TryGetString("wiki", string.Empty);
            _item.dialog = tempdata.TryGetString("dialog", string.Empty);
            _items[int.Parse(key)] = _item;
        }
    }

    public StepPointConfigItem Get(int key)
    {
        if (_items.ContainsKey(key)) return _items[key];
        return default(StepPointConfigItem);
    }

    public StepPointConfigItem GetNext(int key)
    {
        StepPointConfigItem item = Get(key);
        // Follows one link: the entry for key, then the entry its nextId names, or default when
        // that id is not loaded.
        if (_items.ContainsKey(item.nextId)) return _items[item.nextId];
        return default(StepPointConfigItem);
    }

    public StepPointConfigItem GetCurrent(int key)
    {
        if (_items.ContainsKey(key)) return _items[key];
        return default(StepPointConfigItem);
    }

    public delegate bool GetScoreDelegate(StepPointConfigItem item);

    public int GetScore(GetScoreDelegate isCounted)
    {
        // Adds each entry's score, read from the "energy" field, wherever the predicate says yes;
        // a null predicate gives 0.
        int score = 0;
        if (isCounted != null)
        {
            foreach (StepPointConfigItem item in _items.Values)
            {
                if (isCounted(item)) score += item.score;
            }
        }
        return score;
    }
}
