/// <summary>
/// Config row for one step point: the next point by nextId, its type, display assets, the play id
/// it belongs to, scores, stay rate and text keys.
/// </summary>
public struct StepPointConfigItem
{
    public int id;
    public int nextId;
    public bool isTerminal;
    public string model;
    public string icon;
    public StepPointType stepPointType;
    /// <summary>
    /// 所属的PlayConfig id
    /// </summary>
    public int belong;
    public string param;
    /// <summary>
    /// 名称的本地化id
    /// </summary>
    public string name;
    public int highestScore;
    /// <summary>
    /// 停留概率(百分比)
    /// </summary>
    public int rate;
    public int score;
    public string wiki;
    public string dialog;
}
