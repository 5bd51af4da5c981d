public enum BaiKeEntryConfigItemStatus
{
    Hiding = 0, //未激活
    /// <summary>
    /// Close has the same value as Hiding, so both names compare equal.
    /// </summary>
    Close = Hiding,
    Enabled = 1, //已激活
    Completed = 2, //关联题目都已答过
}
