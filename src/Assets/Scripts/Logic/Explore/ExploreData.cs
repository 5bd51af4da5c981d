/*
 * ExploreData holds the player's saved progress for the teach, challenge and free explore modes:
 * level programming strings, component numbers, level indexes, high scores, tutorial states and a
 * list of days on which the daily teach reward was recorded. It implements ISaveData, so SaveTag,
 * SaveAsJson and LoadFromJson move the fields to and from a LitJson object. The live copy is the
 * one SaveDataUtils.GetSaveData returns, exposed as Instance. At runtime load, Init hooks a
 * LoginPage callback, and that callback hands ExploreDataUtils delegates that read Instance on
 * each call.
 */
using System;
using LitJson;
using UnityEngine;
using Miroza.LoadScene;
using Miroza.SaveData;

/// <summary>
/// 拓展数据类
  /// 存储玩家进度等数据
  /// </summary>

public class ExploreData : ISaveData
{
    //教学模式中的关卡编程信息
    public string TeachLevelData { get; set; }
    //教学模式中的关卡组件编号
    public string TeachComponentNumber { get; set; }
    //教学模式当前关卡
    public int TeachCurrentLevel { get; set; }
    //教学模式已完成的最关卡等级
    public int TeachHighestLevel { get; set; }

    //挑战模式关卡编程信息
    public string ChallengeData { get; set; }
    //挑战模式当前关卡
    public int ChallengeCurrentLevel { get; set; }
    //挑战模式当前已完成的最大关卡等级
    public int ChallengeHighestLevel { get; set; }
    //挑战模式的组件信息
    public string ChallengeComponentNumber { get; set; }

    //自由探索模式关卡编程信息
    public string FreeData { get; set; }
    //自由探索模式关卡组件编号
    public string FreeComponentNumber { get; set; }
    
    //当前教学关卡最高总分
    public int TeachHighestPoints { get; set; }

    /// <summary>
    /// Starts as an empty string, so the Split calls in AddTodayPropRecord and CheckCanGetTodayProp
    /// have a value to split before any load sets it.
    /// </summary>
    public string _todayPropsData = string.Empty;
    //[今日获得的道具数据，用于每日领取  20-01-29|20-01-01|]  
    public string TodayPropsData
    {
        get
        {
            return _todayPropsData;
        }
        set
        {
            _todayPropsData = value;
        }
    }
    //教学教程是否已经学习完成
    public int TeachingTutorialStatus { get; set; }
    //自由探索教程
    public int FreeTutorialStatus { get; set; }
    //挑战探索教程
    public int ChallengeTutorialStatus { get; set; }
    //挑战关卡中玩家所得到的最高分
    public int ChallengeHighScore { get; set; }
    //自由关卡中玩家所得到的最高分
    public int FreeHighScore { get; set; }

    //首次到达送奖课程
    public int FreeFirstTimeAddPresent { get; set; }
    /// <summary>
    /// 获取超越过的自由关卡的玩家
    /// </summary>
    public int GetPointExceed()
    {
        // Reads FreeHighScore from the saved instance returned by SaveDataUtils, not from this
        // object, divides it by m_ExceedParam, scales it to a percentage and caps it at 99. The
        // int cast truncates, so 98.7 becomes 98.
        float pointFloat = SaveDataUtils.GetSaveData<ExploreData>().FreeHighScore / ExploreSettings.Instance.m_ExceedParam;
        pointFloat *= 100;
        if (pointFloat > 99f)
        {
            pointFloat = 99f;
        }
        return (int)pointFloat;
    }
    /// <summary>
    /// 获取超越过的自由关卡的玩家
    /// </summary>
    public int GetPointExceed(int score)
    {
        // Uses the same formula as the parameterless overload, applied to a given score instead of
        // the saved FreeHighScore.
        float pointFloat = score / ExploreSettings.Instance.m_ExceedParam;
        pointFloat *= 100;
        if (pointFloat > 99f)
        {
            pointFloat = 99f;
        }
        return (int)pointFloat;
    }

    //存储ID
    public string SaveTag()
    {
        return "ExploreData";
    }

    //数据转JSON
    public string SaveAsJson()
    {
        JsonData data = new JsonData();
        data["teachLevelData"] = string.IsNullOrEmpty(TeachLevelData) ? string.Empty : TeachLevelData;
        // A current teach level of 0 is written as 1, so saves never hold level 0 here. Challenge
        // highest level below gets the same treatment.
        data["teachCurrentLevel"] = TeachCurrentLevel == 0 ? 1 : TeachCurrentLevel;
        data["teachCompletedHighestLevel"] = TeachHighestLevel;
        data["challengeData"] = string.IsNullOrEmpty(ChallengeData) ? string.Empty : ChallengeData;
        // The challenge current level is written as it is, and LoadFromJson defaults it to 0. Only
        // the teach current level and challenge highest level are forced to 1.
        data["challengeCurrentLevel"] = ChallengeCurrentLevel;
        data["challengeHighestLevel"] = ChallengeHighestLevel == 0 ? 1 : ChallengeHighestLevel;
        data["freeData"] = string.IsNullOrEmpty(FreeData) ? string.Empty : FreeData;
        data["teachHighestPoints"] = TeachHighestPoints;
        data["teachComponentNumber"] = TeachComponentNumber;
        data["challengeComponentNumber"] = ChallengeComponentNumber;
        data["freeComponentNumber"] = FreeComponentNumber;
        data["TodayPropsData"] = TodayPropsData;
        data["teachTutorialStatus"] = TeachingTutorialStatus;
        data["freeTutorialStatus"] = FreeTutorialStatus;
        data["challengeTutorialStatus"] = ChallengeTutorialStatus;
        data["challengeHighScore"] = ChallengeHighScore;
        data["freeHighScore"] = FreeHighScore;
        data["freeFirstTimeAddPresent"] = FreeFirstTimeAddPresent;

        return data.ToJson();
    }

    //JSON解析
    public void LoadFromJson(string json)
    {
        // Numeric keys are read as strings. An empty or missing value gives the default, and
        // anything else goes through int.Parse, which throws FormatException on non-numeric text.
        // Each key is looked up twice, once for the empty check and once for the parse.
        JsonData data = JsonMapper.ToObject(json);
        TeachLevelData = data.TryGetString("teachLevelData", string.Empty);
        // Defaults to 1 when absent, which matches SaveAsJson writing 1 in place of 0.
        TeachCurrentLevel = string.IsNullOrEmpty(data.TryGetString("teachCurrentLevel", string.Empty)) ? 1 : int.Parse(data.TryGetString("teachCurrentLevel", string.Empty));
        // The completed-highest teach level also defaults to 1 on load, although SaveAsJson writes
        // it unchanged.
        TeachHighestLevel = string.IsNullOrEmpty(data.TryGetString("teachCompletedHighestLevel", string.Empty)) ? 1 : int.Parse(data.TryGetString("teachCompletedHighestLevel", string.Empty));
        ChallengeData = data.TryGetString("challengeData", string.Empty);
        // Unlike the other level fields, the challenge current level defaults to 0.
        ChallengeCurrentLevel = string.IsNullOrEmpty(data.TryGetString("challengeCurrentLevel", string.Empty)) ? 0 : int.Parse(data.TryGetString("challengeCurrentLevel", string.Empty));
        ChallengeHighestLevel = string.IsNullOrEmpty(data.TryGetString("challengeHighestLevel", string.Empty)) ? 1 : int.Parse(data.TryGetString("challengeHighestLevel", string.Empty));
        FreeData = data.TryGetString("freeData", string.Empty);
        TeachHighestPoints = string.IsNullOrEmpty(data.TryGetString("teachHighestPoints", string.Empty)) ? 0 : int.Parse(data.TryGetString("teachHighestPoints", string.Empty));
        TeachComponentNumber = data.TryGetString("teachComponentNumber", string.Empty);
        ChallengeComponentNumber = data.TryGetString("challengeComponentNumber", string.Empty);
        FreeComponentNumber = data.TryGetString("freeComponentNumber", string.Empty);
        TeachingTutorialStatus = string.IsNullOrEmpty(data.TryGetString("teachTutorialStatus", string.Empty)) ? 0 : int.Parse(data.TryGetString("teachTutorialStatus", string.Empty));
        FreeTutorialStatus = string.IsNullOrEmpty(data.TryGetString("freeTutorialStatus", string.Empty)) ? 0 : int.Parse(data.TryGetString("freeTutorialStatus", string.Empty));
        ChallengeTutorialStatus = string.IsNullOrEmpty(data.TryGetString("challengeTutorialStatus", string.Empty)) ? 0 : int.Parse(data.TryGetString("challengeTutorialStatus", string.Empty));
        TodayPropsData = data.TryGetString("TodayPropsData", string.Empty);
        ChallengeHighScore = string.IsNullOrEmpty(data.TryGetString("challengeHighScore", string.Empty)) ? 0 : int.Parse(data.TryGetString("challengeHighScore", string.Empty));
        FreeHighScore = string.IsNullOrEmpty(data.TryGetString("freeHighScore", string.Empty)) ? 0 : int.Parse(data.TryGetString("freeHighScore", string.Empty));
        FreeFirstTimeAddPresent = string.IsNullOrEmpty(data.TryGetString("freeFirstTimeAddPresent", string.Empty)) ? 0 : int.Parse(data.TryGetString("freeFirstTimeAddPresent", string.Empty));
    }

    /// <summary>
    /// 记录今日获得的道具，今日首次进入教学奖励使用
    /// </summary>
    /// <param name="todayStr">Today string.</param>
    public void AddTodayPropRecord(string todayStr)
    {
        // Entries are dates ending with '|'. For "20-01-29|20-01-01|" the split gives "20-01-29",
        // "20-01-01" and "", so empty pieces are skipped. The comparison only matches when the
        // caller passes the same string form that CheckCanGetTodayProp builds.
        string[] stringArr = TodayPropsData.Split('|');
        bool notRecorded = true;
        foreach (string str in stringArr)
        {
            if (!string.IsNullOrEmpty(str.Trim()))
            {
                if (str.Trim() == todayStr)
                {
                    notRecorded = false;
                    break;
                }
            }
        }
        if (notRecorded)
        {
            // The trailing '|' keeps the list in the form that both split loops expect.
            TodayPropsData += todayStr + "|";
        }
        // Saves even when the date was already present and nothing changed.
        SaveDataUtils.Save<ExploreData>();

    }

    /// <summary>
    /// 检测今天是否已经拿过查看教学奖励
    /// </summary>
    /// <returns><c>true</c>, if have get today prop was checked, <c>false</c> otherwise.</returns>
    public bool CheckCanGetTodayProp()
    {
        // The reward is only offered when the saved teach tutorial status is exactly 2. Any other
        // value returns false without reading the date list.
        if (SaveDataUtils.GetSaveData<ExploreData>().TeachingTutorialStatus == 2)
        {
            // Uses local time formatted as two-digit year, month and day. Entries added by
            // AddTodayPropRecord must use this same format, or today is never found and the reward
            // stays available.
            string DateNowString = System.DateTime.Now.ToString("yy-MM-dd");
            string[] stringArr = TodayPropsData.Split('|');
            bool hasGet = false;
            foreach (string str in stringArr)
            {
                if (!string.IsNullOrEmpty(str.Trim()))
                {
                    if (str.Trim() == DateNowString)
                    {
                        hasGet = true;
                        break;
                    }
                }
            }
            // Returns true only when today's date is absent from the record.
            if (hasGet)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    public static void Init()
    {
        // Because of RuntimeInitializeOnLoadMethod, Unity calls Init automatically when the
        // runtime loads. It only subscribes, so the delegate wiring waits until LoginPage invokes
        // _initExploreDataCallback.
        LoginPage._initExploreDataCallback += InitExploreDataUtils;
    }

    /// <summary>
    /// Passes ExploreDataUtils lambdas instead of values. The free high score, the exceed
    /// percentage and the challenge high score are then read from Instance each time the delegates
    /// run, so they reflect later changes and loads.
    /// </summary>
    public static void InitExploreDataUtils()
    {
        //通过订阅的方式将实时数据传入ExploreDataUtils
        ExploreDataUtils.InitExploreGetDataFunc(() => { return ExploreData.Instance.FreeHighScore; },
                                                () =>
                                                {
                                                    return ExploreData.Instance.GetPointExceed();
                                                }, () => { return ExploreData.Instance.ChallengeHighScore; });
        ExploreDataUtils.InitCanGetTodayPropFunc(() => { return ExploreData.Instance.CheckCanGetTodayProp(); });
        // Plays the "Enter" sound effect after the delegates are registered.
        AudioManager.Instance.PlaySfx("Enter", false, true);
    }
    
    /// <summary>
    /// 拓展数据实例
    /// </summary>
    public static ExploreData Instance
    {
        get
        {
            // The instance is not cached here. Each access goes through SaveDataUtils.GetSaveData,
            // so callers always get whatever object the save system currently holds.
            return SaveDataUtils.GetSaveData<ExploreData>();
        }
    }
}
