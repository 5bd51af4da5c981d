public struct StepPointConfigItem
{
    public int id;
    public int nextId;
    public bool isTerminal;
    public string model;
    public string icon;
    public StepPointType stepPointType;
    /// <summary>
    /// PlayConfig id
    /// </summary>
    public int belong;
    public string param;
    /// <summary>
    /// localization id
    /// </summary>
    public string name;
    public int highestScore;
    /// <summary>
    /// stop chance in percent
    /// </summary>
    public int rate;
    public int score;
    public string wiki;
    public string dialog;
}
