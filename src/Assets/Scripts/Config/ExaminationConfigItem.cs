/*
 * Holds one quiz question: localized text ids, a zero-based correct answer index, the answer
 * choices, related entries and an int status.
 */
using System.Collections.Generic;

public class ExaminationConfigItem
{
    public int _questionId;
    public int _questionNo;
    public string _questionContent; //题目,本地化id以|分隔
    public int _questionStdAnswer; //标准答案,从0开始
    public string _questionTip; //答错提示的本地化id
    public List<string> _questionAllAnswer = new List<string>();
    public List<int> _relaEntries = new List<int>(); //关联词条
    public int _questionStatus; //ExaminationConfigItemStatus
}
