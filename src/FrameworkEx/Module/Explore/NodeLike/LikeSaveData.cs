/*
 * Saved like data: Users, whose slot 0 is the player's own entry, and a cached OtherUsers list
 * with the ticks when it was stamped. Every static member reaches the object through Data, which
 * calls SaveDataUtils.GetSaveData each time. Save and SaveList change fields, then save it. The
 * three ISaveData methods convert it to and from LitJson text under one tag.
 */
using System;
using System.Collections.Generic;
using LitJson;
using Miroza.SaveData;

/// <summary>
/// 本地保存的点赞数据: 自己的数据(第0个)和最近一次获取的其他玩家列表及其获取时间
/// </summary>
public class LikeSaveData : ISaveData {

    public List<UserData> Users = new List<UserData>();
    public List<UserData> OtherUsers = new List<UserData>();
    public long OtherUsersTicks;

    private static LikeSaveData Data {
        get { return SaveDataUtils.GetSaveData<LikeSaveData>(); }
    }

    public static UserData Load(int index) {
        // Pads the list with empty entries, e.g. Load(2) on an empty list adds three.
        while (Data.Users.Count <= index) {
            Data.Users.Add(new UserData());
        }
        return Data.Users[index];
    }

    /// <summary>
    /// 其他玩家列表, 超过期限(分钟)则为空
    /// </summary>
    public static List<UserData> LoadList(int maxMinute) {
        // With 30 minutes, a list stamped 31 minutes ago returns empty, yet stays saved.
        if (DateTime.Now.Ticks - Data.OtherUsersTicks > TimeSpan.FromMinutes(maxMinute).Ticks) {
            return new List<UserData>();
        }
        return Data.OtherUsers;
    }

    public static void Save(UserData myData = null) {
        if (myData != null) {
            Load(0);
            Data.Users[0] = myData;
        }
        SaveDataUtils.Save<LikeSaveData>();
    }

    public static void SaveList(List<UserData> list = null, bool refreshTime = false) {
        if (list != null) {
            Data.OtherUsers = list;
        }
        if (refreshTime) {
            Data.OtherUsersTicks = DateTime.Now.Ticks;
        }
        SaveDataUtils.Save<LikeSaveData>();
    }

    public string SaveTag() {
        return "LikeSaveData";
    }

    public string SaveAsJson() {
        return JsonMapper.ToJson(this);
    }

    public void LoadFromJson(string json) {
        LikeSaveData saved = JsonMapper.ToObject<LikeSaveData>(json);
        Users = saved.Users ?? new List<UserData>();
        OtherUsers = saved.OtherUsers ?? new List<UserData>();
        OtherUsersTicks = saved.OtherUsersTicks;
    }
}
