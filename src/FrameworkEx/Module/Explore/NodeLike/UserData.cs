/*
 * One player's like entry: identity, record text, like counts, ranking and two WorkData lists.
 * CompareTo orders by Ranking, so sorting puts the lowest ranking number first.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 一个玩家的点赞数据: 作品, 被点赞数, 排名, 轨道记录
/// </summary>
public class UserData : IComparable<UserData> {

    public string UUID;
    public string Name;
    public string RecordData;
    public int TotalLikes;
    public int Ranking;
    public int UserLikeCount;
    public bool IsLikedUser;
    public List<WorkData> WorkDatas = new List<WorkData>();
    public List<WorkData> WaitDelete = new List<WorkData>();

    // 按排名
    public int CompareTo(UserData other) {
        return Ranking.CompareTo(other.Ranking);
    }
}
