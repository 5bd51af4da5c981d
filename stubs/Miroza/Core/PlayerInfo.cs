// Working replacement of the maker's PlayerInfo, written from the game's callers: the player's saved identity
// (sign-in phone, nickname, a Guid made on first creation, the tipball's hat), kept through SaveDataUtils.
using System;
using LitJson;
using Miroza.SaveData;

public class PlayerInfo : ISaveData
{
    public string LoginPhone = string.Empty;
    public string Nickname = string.Empty;
    public string Uuid;
    /// <summary>Which hat the tipball wears: the child index among the hat icons (0 = the first).</summary>
    public int HatIndex;

    [NonSerialized]
    bool m_Unsaved;

    public PlayerInfo()
    {
        Uuid = Guid.NewGuid().ToString("N");
        m_Unsaved = true;
    }

    /// <summary>The saved player; a new player's Uuid is written the first time it is read.</summary>
    public static PlayerInfo Instance
    {
        get
        {
            PlayerInfo info = SaveDataUtils.GetSaveData<PlayerInfo>();
            if (info.m_Unsaved)
            {
                SaveDataUtils.Save<PlayerInfo>();
            }
            return info;
        }
    }

    public int GetHatIndex()
    {
        return HatIndex < 0 ? 0 : HatIndex;
    }

    public string SaveTag()
    {
        return "PlayerInfo";
    }

    public string SaveAsJson()
    {
        JsonData json = new JsonData();
        json["loginPhone"] = LoginPhone ?? string.Empty;
        json["nickname"] = Nickname ?? string.Empty;
        json["uuid"] = Uuid;
        json["hatIndex"] = HatIndex;
        m_Unsaved = false;
        return json.ToJson();
    }

    public void LoadFromJson(string json)
    {
        JsonData data = JsonMapper.ToObject(json);
        LoginPhone = data.TryGetString("loginPhone", string.Empty);
        Nickname = data.TryGetString("nickname", string.Empty);
        string uuid = data.TryGetString("uuid", string.Empty);
        if (uuid.Length > 0)
        {
            Uuid = uuid;
            m_Unsaved = false;
        }
        int hat;
        HatIndex = int.TryParse(data.TryGetString("hatIndex", "0"), out hat) ? hat : 0;
    }
}
