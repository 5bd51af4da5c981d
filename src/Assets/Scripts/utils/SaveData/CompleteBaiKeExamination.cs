/*
 * Keeps the player's examination progress as five strings that are saved under one JSON tag and
 * loaded back. Active entries, completed tests and error tests are comma-terminated id lists such
 * as "3,5,". Daily scores are "date,score" pairs joined by "|", and the dictionary mirrors them
 * with the highest score per date. The daily test set is stored as "date|id,id,". Every mutator
 * rewrites its string and saves at once. AddCompleteToday saves only after a server time reply
 * confirms the local date.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Miroza.SaveData;
using Miroza.UI;
using Miroza.Config;

public class CompleteBaiKeExamination : ISaveData {
    public delegate void OneStringCallBack(string timeStr);

    static CompleteBaiKeExamination _instance;

    /// <summary>
    /// Comma-separated entry ids, each followed by a comma.
    /// </summary>
    public string _activeEntries;

    public string _completeTests;

    /// <summary>
    /// Pairs of "date,score" joined by "|", where dates use the "yy-MM-dd" format.
    /// </summary>
    public string _completeTodays;
    
    public string _errorTests;

    /// <summary>
    /// Holds "date|id,id,", which GetTodayList reuses while the date matches.
    /// </summary>
    public string _todayTestInfo;

    /// <summary>
    /// Rebuilt from _completeTodays on load. It has at most one score per date, and that score is
    /// the highest.
    /// </summary>
    public Dictionary<string, int> _completeTodaysDic = new Dictionary<string, int>();

    /// <summary>
    /// Filled by GetTodayList with config items in the stored or freshly drawn order.
    /// </summary>
    public List<ExaminationConfigItem> _todayList = new List<ExaminationConfigItem>();

    /// <summary>
    /// Loaded lazily through SaveDataUtils on first access, then cached.
    /// </summary>
    public static CompleteBaiKeExamination Instance {
        get {
            if (_instance == null) {
                _instance = SaveDataUtils.GetSaveData<CompleteBaiKeExamination>();
            }
            return _instance;
        }
    }

    public string SaveTag() {
        return "CompleteBaiKeExamination";
    }

    public string SaveAsJson() {
        var j = new JsonData();
        j["activeEntries"] = _activeEntries;
        j["completeTests"] = _completeTests;
        j["completeTodays"] = _completeTodays;
        j["errorTests"] = _errorTests;
        j["todayTestInfo"] = _todayTestInfo;
        return j.ToJson();
    }

    /// <summary>
    /// Missing or empty keys become string.Empty, so the Split calls below always get a string.
    /// </summary>
    public void LoadFromJson(string json) {
        var jd = JsonMapper.ToObject(json);
        _activeEntries = jd.TryGetString("activeEntries");
        if (string.IsNullOrEmpty(_activeEntries)) {
            _activeEntries = string.Empty;
        }
        _completeTests = jd.TryGetString("completeTests");
        if (string.IsNullOrEmpty(_completeTests)) {
            _completeTests = string.Empty;
        }
        _completeTodaysDic.Clear();
        _completeTodays = jd.TryGetString("completeTodays");
        if (string.IsNullOrEmpty(_completeTodays)) {
            _completeTodays = string.Empty;
        }
        // Blank pieces are skipped, such as a leading "|". Each other piece needs a comma and an
        // integer score, or the indexing or int.Parse throws. For example, "|A,80|A,90" gives the
        // dictionary A=90.
        string[] arr = _completeTodays.Split('|');
        foreach (string arrItem in arr) {
            if (!string.IsNullOrEmpty(arrItem.Trim())) {
                string[] item = arrItem.Split(',');
                string timeStr = item[0];
                string score = item[1];
                if (_completeTodaysDic.ContainsKey(timeStr)) {
                    if (int.Parse(score) > _completeTodaysDic[timeStr]) {
                        _completeTodaysDic[timeStr] = int.Parse(score);
                    }
                } else {
                    _completeTodaysDic.Add(timeStr, int.Parse(score));
                }
            }
        }
        _errorTests = jd.TryGetString("errorTests");
        if (string.IsNullOrEmpty(_errorTests)) {
            _errorTests = string.Empty;
        }

        _todayTestInfo = jd.TryGetString("todayTestInfo");
        if (string.IsNullOrEmpty(_todayTestInfo)) {
            _todayTestInfo = string.Empty;
        }
    }

    /// <summary>
    /// Appends each list id not already in the string. For example, "3,5," with ids 5 and 7 becomes
    /// "3,5,7,".
    /// </summary>
    public void AddActiveEntry(List<BaiKeEntryConfigItem> list) {
        string result = string.Empty;
        if (string.IsNullOrEmpty(_activeEntries)) {
            _activeEntries = string.Empty;
        }
        string[] sArray = _activeEntries.Split(',');
        foreach (BaiKeEntryConfigItem item in list) {
            bool isNew = true;
            foreach (string entry in sArray) {
                if (!string.IsNullOrEmpty(entry.Trim()) && int.Parse(entry) == item._entryId) {
                    isNew = false;
                    break;
                }
            }
            if (isNew) {
                result = result + item._entryId + ",";
            }
        }
        _activeEntries += result;
        SaveDataUtils.Save<CompleteBaiKeExamination>();
    }

    /// <summary>
    /// Same as AddActiveEntry for one question id. A repeat id changes nothing but still saves.
    /// </summary>
    public void AddCompleteTest(ExaminationConfigItem test) {
        string result = string.Empty;
        if (string.IsNullOrEmpty(_completeTests)) {
            _completeTests = string.Empty;
        }
        string[] sArray = _completeTests.Split(',');
        bool isNew = true;
        foreach (string id in sArray) {
            if (!string.IsNullOrEmpty(id.Trim()) && int.Parse(id) == test._questionId) {
                isNew = false;
                break;
            }
        }
        if (isNew) {
            result = result + test._questionId + ",";
        }
        _completeTests += result;
        SaveDataUtils.Save<CompleteBaiKeExamination>();
    }

    /// <summary>
    /// The result arrives asynchronously in the HTTP callback. The server's time is formatted as
    /// "yy-MM-dd" and must equal the local date, or a tip is shown and nothing is stored.
    /// </summary>
    public void AddCompleteToday(int score) {
        HttpResponse r = new HttpResponse((bool done, bool success, JsonData data, JsonData parameters) => {
            if (success) {
                if (string.IsNullOrEmpty(_completeTodays)) {
                    _completeTodays = string.Empty;
                }
                int time = int.Parse(data.TryGetString("time"));
                string nowStr = DateTime.Now.ToString("yy-MM-dd");
                string timeStr = MiscUtils.GetDateTimeByTimeStamp(time).ToString("yy-MM-dd");
                if (timeStr != nowStr) {
                    PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(3045));
                    return;
                }
                // Only a higher score replaces today's value. The string is then rebuilt from the
                // dictionary. For example, stored A,60 with score 80 becomes "A,80", while score
                // 50 changes nothing and doesn't save.
                if (Instance._completeTodaysDic.ContainsKey(nowStr)) {
                    if (_completeTodaysDic[nowStr] < score) {
                        _completeTodaysDic[nowStr] = score;
                        _completeTodays = string.Empty;
                        int loopCount = 0;
                        foreach (KeyValuePair<string, int> pair in _completeTodaysDic) {
                            if (loopCount == 0) {
                                _completeTodays = _completeTodays + pair.Key + "," + pair.Value;
                            } else {
                                _completeTodays = _completeTodays + "|" + pair.Key + "," + pair.Value;
                            }
                            loopCount++;
                        }
                        SaveDataUtils.Save<CompleteBaiKeExamination>();
                        PageManager.Instance.CurrentPage.GetNode<ExaminationSelectNode>().InitAllData();
                    }
                } else {
                    // Here timeStr equals nowStr. If the string was empty, this leaves a leading
                    // "|", which LoadFromJson skips.
                    _completeTodays = _completeTodays + "|" + timeStr + "," + score;
                    _completeTodaysDic.Add(timeStr, score);
                    SaveDataUtils.Save<CompleteBaiKeExamination>();
                    PageManager.Instance.CurrentPage.GetNode<ExaminationSelectNode>().InitAllData();
                }
            } else {
                PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(3070));
            }
        });
        HttpConnection.Instance.Request(HttpConnection.Instance.Url_GetServerTime, r);
    }

    /// <summary>
    /// Removes the id wherever it sits and puts it first. For example, "4,9,2," with id 9 becomes
    /// "9,4,2,".
    /// </summary>
    public void AddAndFrontErrorTest(ExaminationConfigItem test) {
        if (string.IsNullOrEmpty(_errorTests)) {
            _errorTests = string.Empty;
        }
        string result = string.Empty;
        string[] sArray = _errorTests.Split(',');
        foreach (string id in sArray) {
            if (!string.IsNullOrEmpty(id.Trim()) && int.Parse(id) != test._questionId) {
                result = result + id + ",";
            }
        }
        _errorTests = test._questionId + "," + result;
        SaveDataUtils.Save<CompleteBaiKeExamination>();
    }

    /// <summary>
    /// Keeps every id except this one. For example, "4,9,2," without 9 becomes "4,2,".
    /// </summary>
    public void RemoveErrorTest(ExaminationConfigItem test) {
        if (string.IsNullOrEmpty(_errorTests)) {
            _errorTests = string.Empty;
        }
        string result = string.Empty;
        string[] sArray = _errorTests.Split(',');
        foreach (string id in sArray) {
            if (!string.IsNullOrEmpty(id.Trim()) && int.Parse(id) != test._questionId) {
                result = result + id + ",";
            }
        }
        _errorTests = result;
        SaveDataUtils.Save<CompleteBaiKeExamination>();
    }

    public void GetTodayList(string todayStr) {
        _todayList.Clear();
        if (string.IsNullOrEmpty(_todayTestInfo)) {
            _todayTestInfo = string.Empty;
        }
        string[] arr = _todayTestInfo.Split('|');
        bool isNew = false;
        // The stored set is reused only when it splits into exactly two parts, the first part
        // equals todayStr, and the id part isn't blank.
        if (arr.Length != 2 || todayStr != arr[0] || string.IsNullOrEmpty(arr[1].Trim())) {
            isNew = true;
        }
        string result = string.Empty;
        ConfigUtils.GetConfig<BaiKeEntryConfig>().RefreshEntryQuestionRela();
        Dictionary<string, ExaminationConfigItem> dic = ConfigUtils.GetConfig<ExaminationConfig>()._items;
        if (isNew) {
            int totalCount = 10;
            List<ExaminationConfigItem> validList = new List<ExaminationConfigItem>();
            foreach (ExaminationConfigItem item in dic.Values) {
                if (item._questionStatus != ExaminationConfigItemStatus.Hiding) {
                    validList.Add(item);
                }
            }
            // Draws up to 10 distinct non-Hiding items. Removing each pick prevents repeats, and
            // with fewer than 10 valid items all of them are taken.
            for (int i = 0; i < totalCount && validList.Count > 0; i++) {
                int randomIndex = UnityEngine.Random.Range(0, validList.Count);
                result = result + validList[randomIndex]._questionId + ",";
                _todayList.Add(validList[randomIndex]);
                validList.RemoveAt(randomIndex);
            }
            result = todayStr + "|" + result;
        } else {
            result = _todayTestInfo;
            // Each stored id must still be a key of _items, or the dictionary lookup throws.
            string[] ids = arr[1].Split(',');
            foreach (string s in ids) {
                if (!string.IsNullOrEmpty(s.Trim())) {
                    _todayList.Add(dic[s]);
                }
            }
        }
        // The saved value is written even when it is unchanged.
        _todayTestInfo = result;
        SaveDataUtils.Save<CompleteBaiKeExamination>();
    }

}
