/*
 * Holds the exam question bank parsed from JSON and serves questions for the current session type.
 * Fill loads _items in ascending numeric key order, ResetEnableTests unlocks questions tied to
 * visible wiki entries, and the ResetInit methods snapshot the non-hidden questions into the
 * queue, random and error lists. During a session GetQuestionTestByNo picks from the list chosen
 * by _questionTestType and records the index in _lastNo. CheckAnswer, GetNearQuestionTest and
 * AddToErrorList read _lastNo back, so they must follow a pick. The Today list and the stored
 * error ids live on CompleteBaiKeExamination.Instance.
 */
using System;
using System.Collections.Generic;
using LitJson;
using Miroza.Config;

public class ExaminationConfig : IConfig
{
    /// <summary>
    /// Selects which list the index-based methods read; a type outside the four handled cases makes
    /// them return null, false or 0.
    /// </summary>
    public ExaminationConfigItemType _questionTestType; //当前正在执行的答题类型
    public Dictionary<string, ExaminationConfigItem> _items = new Dictionary<string, ExaminationConfigItem>(); //题库
    public List<ExaminationConfigItem> _errorReviewList = new List<ExaminationConfigItem>(); //错题自选
    public List<ExaminationConfigItem> _randomList = new List<ExaminationConfigItem>(); //随机任务
    public List<ExaminationConfigItem> _queueList = new List<ExaminationConfigItem>(); //顺序答题
    /// <summary>
    /// An index into the current list, not a question id; -1 means nothing picked yet, and in
    /// Random mode it marks the item to drop on the next pick.
    /// </summary>
    public int _lastNo = -1; //单次答题的最近一次编号;事件只会触发1次，开始的时候会初始化一次

    public static ExaminationConfig Instance
    {
        get { return ConfigUtils.GetConfig<ExaminationConfig>();}
    }

    /// <summary>
    /// Builds one item per JSON key, then copies the items into _items sorted by key value, so keys
    /// "10" and "2" end up ordered 2 then 10. Keys must be plain integers: "07" parses to 7, and
    /// the later lookup of "7" in itemsByKey throws. Existing _items entries are overwritten, not
    /// cleared.
    /// </summary>
    public void Fill(string jsonstr)
    {
        JsonData jd = JsonMapper.ToObject(jsonstr);
        Dictionary<string, ExaminationConfigItem> itemsByKey = new Dictionary<string, ExaminationConfigItem>();
        List<int> sortedKeys = new List<int>();
        foreach (var key in jd.Keys)
        {
            var item = jd[key];
            // A missing id, number or stdAnswer falls back to string.Empty, which int.Parse
            // rejects with a FormatException. stdAnswer is stored minus one, so 2 becomes 1, the
            // value CheckAnswer compares against answerNo.
            ExaminationConfigItem eItem = new ExaminationConfigItem()
                {
                    _questionId = int.Parse(item.TryGetString("id", string.Empty)),
                    _questionNo = int.Parse(item.TryGetString("number", string.Empty)),
                    _questionContent = item.TryGetString("content", string.Empty),
                    _questionStdAnswer = int.Parse(item.TryGetString("stdAnswer", string.Empty)) - 1,
                    _questionTip = item.TryGetString("answerTip", string.Empty)
                };
            string allAnswerStr = item.TryGetString("allAnswer", string.Empty);
            string[] temp = allAnswerStr.Split('|');
            eItem._questionAllAnswer = new List<string>(temp);

            //关联词条
            string tryStr = item.TryGetString("relaEntries", string.Empty);
            string[] entryIds = tryStr.Split('|');
            List<int> relaEntries = new List<int>();
            for (int i = 0; i < entryIds.Length; i++)
            {
                // Blank segments from an empty field or a doubled '|' are skipped, so "3||5" gives
                // [3, 5].
                if(string.IsNullOrEmpty(entryIds[i]))continue;
                relaEntries.Add(int.Parse(entryIds[i]));
            }
            eItem._relaEntries = relaEntries;
            sortedKeys.Add(int.Parse(key));
            
            itemsByKey.Add(key, eItem);
        }

        sortedKeys.Sort();

        foreach (var i in sortedKeys)
        {
            _items[i.ToString()] = itemsByKey[i.ToString()];
        }
    }

    /// <summary>
    /// Promotes each Hiding question to Enabled once any related wiki entry is not Hiding.
    /// Questions with no related entries stay Hiding, and other statuses are untouched.
    /// </summary>
    public void ResetEnableTests()
    {
        foreach (var questionItem in _items.Values)
        {
            if (questionItem._questionStatus == ExaminationConfigItemStatus.Hiding)
            {
                foreach (var entry in questionItem._relaEntries)
                {
                    if (ConfigUtils.GetConfig<BaiKeEntryConfig>().Get(entry.ToString())._entryStatus !=
                        BaiKeEntryConfigItemStatus.Hiding)
                    {
                        questionItem._questionStatus = ExaminationConfigItemStatus.Enabled;
                    }
                }
            }
        }
    }

    public void ResetInitTodayList()
    {
    }

    /// <summary>
    /// A snapshot of the non-hidden questions in _items order; rebuild it after statuses change.
    /// </summary>
    public void ResetInitQueueList()
    {
        _queueList.Clear();
        foreach (var etItem in _items.Values)
        {
            if (etItem._questionStatus != ExaminationConfigItemStatus.Hiding)
                _queueList.Add(etItem);
        }
    }

    /// <summary>
    /// Returns false at the first id whose item is not Completed; blank segments are skipped, so an
    /// empty string returns true.
    /// </summary>
    public bool IsQuestionsComplete(string questionIds)
    {
        string[] arr = questionIds.Split('|');
        bool isComplete = true;
        foreach (var s in arr)
        {
            if (string.IsNullOrEmpty(s))continue;
            if (Get(s)._questionStatus != ExaminationConfigItemStatus.Completed)
            {
                isComplete = false;
                break;
            }
        }
        return isComplete;
    }

    public int GetActiveCount()
    {
        int number = 0;
        foreach (var etItem in _items.Values)
        {
            if (etItem._questionStatus != ExaminationConfigItemStatus.Hiding)
                number++;
        }
        return number;
    }

    public int GetCompletedCount()
    {
        int number = 0;
        foreach (var etItem in _items.Values)
        {
            if (etItem._questionStatus == ExaminationConfigItemStatus.Completed)
                number++;
        }
        return number;
    }

    /// <summary>
    /// Filled like the queue list, but GetQuestionTestByNo removes served items, so it needs
    /// rebuilding before each random session.
    /// </summary>
    public void ResetInitRandomList()
    {
        _randomList.Clear();
        foreach (var etItem in _items.Values)
        {
            if (etItem._questionStatus != ExaminationConfigItemStatus.Hiding)
            _randomList.Add(etItem);
        }
    } 

    /// <summary>
    /// Replaces the error list from the stored ids as a side effect, then counts it.
    /// </summary>
    public int GetErrorExamCount()
    {
        ResetInitErrorList();
        return _errorReviewList.Count;
    }

    //重建错题列表
    public void ResetInitErrorList()
    {
        _errorReviewList.Clear();
        // The stored ids are comma-separated, unlike the '|' lists elsewhere; null is treated as
        // empty.
        string errorStr = CompleteBaiKeExamination.Instance._errorTests;
        if (string.IsNullOrEmpty(errorStr))
        {
            errorStr = string.Empty;
        }
        string[] questionStrs = errorStr.Split(',');
        foreach (var s in questionStrs)
        {
            // Each trimmed id is added once, in first-seen order, so "3, 5,3," gives items 3 and
            // 5.
            bool isNew = true;
            if (string.IsNullOrEmpty(s.Trim()))
            {
                isNew = false;
            }
            else
            {
                foreach (var item in _errorReviewList)
                {
                    if (item._questionId == int.Parse(s.Trim()))
                    {
                        isNew = false;
                    }
                }
            }
            if(isNew)_errorReviewList.Add(Get(s.Trim()));
        }
    }

    public ExaminationConfigItem GetQuestionTestByNo(int No)
    {
        ExaminationConfigItem eItem = null;
        switch (_questionTestType)
        {
            case ExaminationConfigItemType.Queue:
                eItem = _queueList[No];
                break;
            case ExaminationConfigItemType.Random:
                // Random ignores No. It removes the question served last, so none repeats, then
                // draws an index in [0, Count). For example, five items with _lastNo 2 drop to
                // four, and the draw falls in 0 to 3.
                if (_lastNo != -1)
                {
                    _randomList.RemoveAt(_lastNo);
                }
                No = UnityEngine.Random.Range(0, _randomList.Count);
                eItem = _randomList[No];
                break;
            case ExaminationConfigItemType.ErrorReview:
                eItem = _errorReviewList[No];
                break;
            case ExaminationConfigItemType.Today:
                eItem = CompleteBaiKeExamination.Instance._todayList[No];
                break;
        }
        _lastNo = No;
        
        return eItem;
    }

    /// <summary>
    /// Random reads _lastNo instead of questionNo, so it must follow GetQuestionTestByNo.
    /// </summary>
    public bool CheckAnswer(int questionNo, int answerNo)
    {
        bool ret = false;
        switch (_questionTestType)
        {
            case ExaminationConfigItemType.Queue:
                ret = _queueList[questionNo]._questionStdAnswer == answerNo;
                break;
            case ExaminationConfigItemType.Random:
                ret = _randomList[_lastNo]._questionStdAnswer == answerNo;
                break;
            case ExaminationConfigItemType.ErrorReview:
                ret = _errorReviewList[questionNo]._questionStdAnswer == answerNo;
                break;
            case ExaminationConfigItemType.Today:
                ret = CompleteBaiKeExamination.Instance._todayList[questionNo]._questionStdAnswer == answerNo;
                break;
        }
        return ret;
    }

    public ExaminationConfigItem GetNearQuestionTest()
    {
        // Returns null when nothing has been picked yet.
        if(_lastNo == -1)return null;
        ExaminationConfigItem eItem = null;
        switch (_questionTestType)
        {
            case ExaminationConfigItemType.Queue:
                eItem = _queueList[_lastNo];
                break;
            case ExaminationConfigItemType.Random:
                eItem = _randomList[_lastNo];
                break;
            case ExaminationConfigItemType.ErrorReview:
                eItem = _errorReviewList[_lastNo];
                break;
            case ExaminationConfigItemType.Today:
                eItem = CompleteBaiKeExamination.Instance._todayList[_lastNo];
                break;
        }
        return eItem;
    }

    public int GetQuestionTestCount()
    {
        int count = 0;
        switch (_questionTestType)
        {
            case ExaminationConfigItemType.Queue:
                count = _queueList.Count;
                break;
            case ExaminationConfigItemType.Random:
                // Uses the total non-hidden count, since _randomList shrinks as questions are
                // served.
                count = GetActiveCount();
                break;
            case ExaminationConfigItemType.ErrorReview:
                count = _errorReviewList.Count;
                break;
            case ExaminationConfigItemType.Today:
                count = CompleteBaiKeExamination.Instance._todayList.Count;
                break;
        }
        return count;
    }

    public List<ExaminationConfigItem> GetRelaTestQuestionConfigItemByIds(string ids)
    {
        List<ExaminationConfigItem> ret = new List<ExaminationConfigItem>();
        string[] itemIds = ids.Split('|');
        foreach (var itemid in itemIds)
        {
            if(string.IsNullOrEmpty(itemid.Trim()))continue;
            ret.Add(Get(itemid));
        }
        return ret;
    }

    /// <summary>
    /// Scans the shared instance's bank and adds an item once per matching related entry, so an
    /// item that lists the same entry twice appears twice.
    /// </summary>
    public List<ExaminationConfigItem> GetRelaTestQuestionConfigItemByEntryId(int entryId)
    {
        List<ExaminationConfigItem> ret = new List<ExaminationConfigItem>();
        foreach (var etItem in ConfigUtils.GetConfig<ExaminationConfig>()._items.Values)
        {
            foreach (var relaEn in etItem._relaEntries)
            {
                if(entryId == relaEn)
                {
                    ret.Add(etItem);
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Adds the last answered question for review unless it already appears after the current
    /// position; outside ErrorReview curNo stays -1, so the whole list is searched. For example, in
    /// ErrorReview with [A, B, C], a miss on A searches B and C, then appends A, giving [A, B, C,
    /// A]. A miss on the last item C adds nothing.
    /// </summary>
    public void AddToErrorList()
    {
        ExaminationConfigItem eItem = GetNearQuestionTest();
        bool shouldAdd = true;
        int curNo = -1;
        if (_questionTestType == ExaminationConfigItemType.ErrorReview)
        {
            curNo = _lastNo;
            if (curNo == _errorReviewList.Count - 1)
            {
                shouldAdd = false;
            }
        }

        if (_errorReviewList.Count - 1 > curNo)
        {
            curNo++;
            List<ExaminationConfigItem> tempList = _errorReviewList.GetRange(curNo, _errorReviewList.Count - curNo);
            foreach (var eci in tempList)
            {
                if (eci._questionId == eItem._questionId)
                {
                    shouldAdd = false;
                    break;
                }
            }
        }

        if (shouldAdd)
        {
            _errorReviewList.Add(eItem);
            CompleteBaiKeExamination.Instance.AddAndFrontErrorTest(eItem);
        }
    }

    /// <summary>
    /// Never returns null: an unknown key gets a new default item that is not stored in _items.
    /// </summary>
    public ExaminationConfigItem Get(string key)
    {
        if (_items.ContainsKey(key))
            return _items[key];
        return new ExaminationConfigItem();
    }
}
