/// <summary>
/// 特殊轨道组件配置的一行（ExploreTrackConfig）
/// </summary>
public class ExploreTrackConfigItem
{
    public int id;
    public string icon;
    public string name;
    // 1 为重要组件，每日奖励必给两个
    public int type;
}
