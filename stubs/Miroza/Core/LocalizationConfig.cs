// Working replacement of the maker's LocalizationConfig, written from the game's callers: the game's strings by id.
// res/Config/LocalizationConfig.json is an object keyed by id, in the shape of the other configs:
//   { "4001": { "id": 4001, "text": "A new version {0} is out" }, ... }
// (a plain string value, "4001": "text", is read too). {0} {1} ... in a text are filled with the call's arguments.
using System;
using System.Collections.Generic;
using LitJson;
using Miroza.Config;

public class LocalizationConfig : IConfig
{
    readonly Dictionary<int, string> m_Texts = new Dictionary<int, string>();

    public static LocalizationConfig Instance
    {
        get { return ConfigUtils.GetConfig<LocalizationConfig>(); }
    }

    public void Fill(string json)
    {
        JsonData data = JsonMapper.ToObject(json);
        foreach (string key in data.Keys)
        {
            JsonData item = data[key];
            if (item == null)
            {
                continue;
            }
            string text = item.IsObject ? item.TryGetString("text", string.Empty) : item.ToString();
            m_Texts[int.Parse(key)] = text;
        }
    }

    /// <summary>The text of the id with {0} {1} ... filled from args; "#id" when the table has no such id.</summary>
    public string GetStringById(int id, params object[] args)
    {
        string text;
        if (!m_Texts.TryGetValue(id, out text))
        {
            return "#" + id;
        }
        if (args == null || args.Length == 0)
        {
            return text;
        }
        try
        {
            return string.Format(text, args);
        }
        catch (FormatException)
        {
            return text;
        }
    }
}
