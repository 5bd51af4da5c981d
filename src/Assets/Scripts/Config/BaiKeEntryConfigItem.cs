using System.Collections.Generic;

public class BaiKeEntryConfigItem
{
    public int _entryId;
    public int _entryNo;
    public string _entryName;
    public int _entryType; //0其他 1物理 2化学 3生物 4天文 5历史
    public string _entryContent; //内容,本地化id以|分隔
    /// <summary>
    /// Filled from the pipe-separated relaEntries field; stays empty when that field is blank.
    /// </summary>
    public List<int> _entryRelaEntries = new List<int>(); //关联词条
    public BaiKeEntryConfigItemStatus _entryStatus;
}
