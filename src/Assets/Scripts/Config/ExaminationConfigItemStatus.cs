//题目状态,以int保存在ExaminationConfigItem._questionStatus
public static class ExaminationConfigItemStatus
{
    /// <summary>
    /// Hiding is 0, so an int status that was never set reads as hidden.
    /// </summary>
    public const int Hiding = 0; //未激活
    public const int Enabled = 1; //已激活
    public const int Completed = 2; //已答过
}
