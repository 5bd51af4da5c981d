/*
 * Persists the module's progress as one JSON save entry: the furthest step reached, per-step
 * states, completion and tutorial flags, per-play level results and share counts. Instance
 * resolves through SaveDataUtils, and LoadFromJson and SaveAsJson map fields to JSON keys, packing
 * most collections into delimited strings through paired to-string and from-string helpers.
 * LoadFromJson also reads separate play1, play2 and play3 keys, and GetPlayData builds PlayDatas
 * from PlayConfig and StepPointConfig. It fills entries for play groups 1 to 3 from those keys
 * when the play1 string was non-empty, and uses defaults otherwise. Most mutating methods call
 * SaveDataUtils.Save straight after changing state.
 */
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine;
using Miroza.SaveData;
using Miroza.Config;
using Miroza.UI;
using LitJson;

public class ModuleLocalData : ISaveData
{
    /// <summary>
    /// Parsed from '|'-separated entries of the form "Id,IsFinish,Record,IsFinishTutorial".
    /// SaveAsJson never writes a play1 key, so this data is only read.
    /// </summary>
    public struct Play1LevelData
    {
        public string Id;
        public bool IsFinish;
        public int Record;
        public int IsFinishTutorial;
    }

    /// <summary>
    /// Parsed from entries "key,IsFinish-RecordDis-RecordTime-IsFinishTutorial". The parser keeps
    /// the id only as the dictionary key and does not fill Id.
    /// </summary>
    public struct Play2LevelData
    {
        public string Id;
        public bool IsFinish;
        public string RecordTime;
        public string RecordDis;
        public int IsFinishTutorial;
    }

    /// <summary>
    /// Parsed from entries "key,Rank-Record-IsFinishTutorial". Id is set from the key.
    /// </summary>
    public struct Play3LevelData
    {
        public string Id;
        public int Rank;
        public int Record;
        public int IsFinishTutorial;
    }

    /// <summary>
    /// 计算出Playnovate分数的委托
    /// </summary>
    public delegate Int CalcScoreDelegate();

    /// <summary>
    /// Every access goes through SaveDataUtils.GetSaveData; nothing is cached in this class.
    /// </summary>
    public static ModuleLocalData Instance
    {
        get { return SaveDataUtils.GetSaveData<ModuleLocalData>(); }
    }

    /// <summary>
    /// Playnovate分数
    /// </summary>
    Int playnovateScore = new Int(0);

    bool isFinish;
    bool isFinishTutorial;
    bool isFinishWikiTutorial;
    bool isFinishExamTutorial;

    /// <summary>
    /// These are the values of StepPointConfigItem.belong that GetPlayData maps to Play1LevelDatas,
    /// Play2LevelDatas and Play3LevelDatas.
    /// </summary>
    const int OldPlay1Index = 1;
    const int OldPlay2Index = 2;
    const int OldPlay3Index = 3;

    /// <summary>
    /// Holds the raw play1LevelData string from the last load. GetPlayData uses it being empty or
    /// not to choose between default entries and entries built from the per-play data.
    /// </summary>
    private string OldPlay1DataString;

    /// <summary>
    /// 专门用来计算Playnovate的委托
    /// </summary>
    public CalcScoreDelegate CalcScoreAction;

    /// <summary>
    /// The score only rises: the setter ignores any value not greater than the current one. For
    /// example, with 5 stored, setting 3 changes nothing, while setting 8 stores 8 and sends its
    /// ToString text to Url_UpdateScore. SaveAsJson does not include this value.
    /// </summary>
    public Int PlaynovateScore
    {
        get { return playnovateScore; }
        set
        {
            if (value > playnovateScore)
            {
                playnovateScore = value;
                if(!playnovateScore.Equals(0))
                    HttpConnection.Instance.Request(HttpConnection.Instance.Url_UpdateScore,null, playnovateScore.ToString());
            }
            
        }
    }

    /// <summary>
    /// 当前所在步骤
    /// </summary>
    int step = 1;

    /// <summary>
    /// This is the furthest step reached. Refresh only raises it, MoveStep increments it, and
    /// LoadFromJson replaces it.
    /// </summary>
    public int Step
    {
        get { return step; }
    }

    /// <summary>
    /// 获取当前Item
    /// </summary>
    /// <returns></returns>
    public StepPointConfigItem GetCurrentItem()
    {
        // Looks up the StepPointConfig entry for the current Step, so the result follows every
        // change to step.
        return ConfigUtils.GetConfig<StepPointConfig>().GetCurrent(Step);
    }

    /// <summary>
    /// 判断模块是否完成
    /// </summary>
    public bool IsFinish
    {
        // The setter does not save; FinishModule sets the flag and saves it.
        get { return this.isFinish; }
        set { this.isFinish = value; }
    }

    public bool IsFinishTutorial
    {
        get {return this.isFinishTutorial;}
    }
    public bool IsFinishWikiTutorial
    {
        get { return this.isFinishWikiTutorial; }
    }
    /// <summary>
    /// 判断是否完成第一个自由探测关卡的教学动画
    /// </summary>
    public bool IsFinishExamTutorial
    {
        get { return this.isFinishExamTutorial; }
    }

    /// <summary>
    /// play0关卡词典
    /// </summary>
    public Dictionary<int, StepPointState> StepPointStates = new Dictionary<int, StepPointState>();

    /// <summary>
    /// play1关卡数组
    /// </summary>
    public Play1LevelData[] Play1LevelDatas = new Play1LevelData[4];

    /// <summary>
    /// play2关卡数组
    /// </summary>
    public Dictionary<string, Play2LevelData> Play2LevelDatas = new Dictionary<string, Play2LevelData>();

    /// <summary>
    /// play3关卡数组
    /// </summary>
    public Dictionary<string, Play3LevelData> Play3LevelDatas = new Dictionary<string, Play3LevelData>();

    /// <summary>
    /// play关卡数组
    /// </summary>
    public Dictionary<int, Dictionary<string, PlayLevelData>> PlayDatas = new Dictionary<int, Dictionary<string, PlayLevelData>>();

    /// <summary>
    /// Split always returns at least one element, so an empty input gives [""] and returns four
    /// default entries. Otherwise entry i fills slot i. For example, "a,True,12,1|b,False,0,0"
    /// fills slots 0 and 1 and leaves slots 2 and 3 default. A fifth entry throws
    /// IndexOutOfRangeException, and a malformed field throws from Parse.
    /// </summary>
    private Play1LevelData[] StringtoPlay1Data(string play1Datas)
    {
        string[] play1s = play1Datas.Split('|');
        Play1LevelData[] result = new Play1LevelData[4];
        if (string.IsNullOrEmpty(play1s[0]))
        {
            return result;
        }
        for (int i = 0; i < play1s.Length; i++)
        {
            Play1LevelData data = new Play1LevelData();
            string[] singleData = play1s[i].Split(',');
            data.Id = singleData[0];
            data.IsFinish = bool.Parse(singleData[1]);
            data.Record = int.Parse(singleData[2]);
            data.IsFinishTutorial = int.Parse(singleData[3]);
            result[i] = data;
        }
        return result;
    }

    /// <summary>
    /// The text before the comma is the key and the rest is split on '-'. For example,
    /// "7,True-15-1:02:33-1" gives key "7", finished, RecordDis "15", RecordTime "1:02:33" and
    /// tutorial flag 1. A duplicate key throws from Add.
    /// </summary>
    private Dictionary<string, Play2LevelData> StringtoPlay2Data(string play2Datas)
    {
        string[] play2s = play2Datas.Split('|');
        Dictionary<string, Play2LevelData> result = new Dictionary<string, Play2LevelData>();
        if (string.IsNullOrEmpty(play2s[0]))
        {
            return result;
        }
        for (int i = 0; i < play2s.Length; i++)
        {
            string[] ss0 = play2s[i].Split(',');
            string[] ss = ss0[1].Split('-');
            Play2LevelData data = new Play2LevelData();
            data.IsFinish = bool.Parse(ss[0]);
            data.RecordDis = ss[1];
            data.RecordTime = ss[2];
            data.IsFinishTutorial = int.Parse(ss[3]);
            result.Add(play2s[i].Split(',')[0], data);
        }
        return result;
    }

    /// <summary>
    /// Same layout as play2, with Rank, Record and the tutorial flag after the comma. For example,
    /// "9,3-120-1" gives Id "9", rank 3, record 120 and tutorial flag 1. A duplicate key throws.
    /// </summary>
    private Dictionary<string, Play3LevelData> StringtoPlay3Data(string play3Datas)
    {
        string[] play3s = play3Datas.Split('|');
        Dictionary<string, Play3LevelData> result = new Dictionary<string, Play3LevelData>();
        if (string.IsNullOrEmpty(play3s[0]))
        {
            return result;
        }
        for (int i = 0; i < play3s.Length; i++)
        {
            string[] ss0 = play3s[i].Split(',');
            string[] ss = ss0[1].Split('-');
            Play3LevelData data = new Play3LevelData();
            data.Id = play3s[i].Split(',')[0];
            data.Rank = int.Parse(ss[0]);
            data.Record = int.Parse(ss[1]);
            data.IsFinishTutorial = int.Parse(ss[2]);
            result.Add(play3s[i].Split(',')[0], data);
        }
        return result;
    }

    // <summary>
    /// 对象转储
    /// </summary>
    public Dictionary<int, Dictionary<string, PlayLevelData>> GetPlayData
    {
        // Every read tops up PlayDatas. It adds an empty inner dictionary for each PlayConfig id,
        // then one entry for each Play step point not yet present. Existing entries are never
        // overwritten, so loaded or updated results survive, and repeated reads just scan the
        // configs again. A Play step point whose belong is not a PlayConfig id throws
        // KeyNotFoundException at the PlayDatas index.
        get
        {
            #region 初始化游戏数据
            {
                //初始化Play字典
                foreach (var item in ConfigUtils.GetConfig<PlayConfig>()._items)
                {
                    // A fresh dictionary is allocated on each pass but kept only when the id is
                    // new.
                    Dictionary<string, PlayLevelData> dic = new Dictionary<string, PlayLevelData>();

                    if (!PlayDatas.ContainsKey(item.Value.id))
                    {
                        PlayDatas.Add(item.Value.id, dic);
                    }
                }

                // With no play1 string, every Play step point gets the defaults: Id = param,
                // unfinished, rank 0 and record "0".
                if (string.IsNullOrEmpty(OldPlay1DataString))
                {
                    //初始化Play数据
                    foreach (var item in ConfigUtils.GetConfig<StepPointConfig>()._items)
                    {
                        if (item.Value.stepPointType == StepPointType.Play)
                        {
                            PlayLevelData data = new PlayLevelData();
                            data.Id = item.Value.param;
                            data.IsFinish = false;
                            data.IsFinishTutorial = 0;
                            data.Rank = 0;
                            data.RecordData = "0";

                            if (!PlayDatas[item.Value.belong].ContainsKey(item.Value.param))
                            {
                                PlayDatas[item.Value.belong].Add(item.Value.param, data);
                            }
                        }
                    }
                }
                else
                {
                    //初始化Play数据
                    foreach (var item in ConfigUtils.GetConfig<StepPointConfig>()._items)
                    {
                        if (item.Value.stepPointType == StepPointType.Play)
                        {
                            PlayLevelData data = new PlayLevelData();
                            // Group 1 indexes Play1LevelDatas by param parsed as an int, so param
                            // must be 0 to 3. Groups 2 and 3 look param up as a key and fall back
                            // to the defaults when it is missing.
                            switch (item.Value.belong)
                            {
                                case OldPlay1Index:
                                    data.Id = Play1LevelDatas[int.Parse(item.Value.param)].Id;
                                    data.IsFinish = Play1LevelDatas[int.Parse(item.Value.param)].IsFinish;
                                    data.IsFinishTutorial = Play1LevelDatas[int.Parse(item.Value.param)].IsFinishTutorial;
                                    data.Rank = 0;
                                    data.RecordData = Play1LevelDatas[int.Parse(item.Value.param)].Record.ToString();
                                    break;
                                case OldPlay2Index:
                                    if(Play2LevelDatas.ContainsKey(item.Value.param))
                                    {
                                        data.Id = item.Value.param;
                                        data.IsFinish = Play2LevelDatas[item.Value.param].IsFinish;
                                        data.IsFinishTutorial = Play2LevelDatas[item.Value.param].IsFinishTutorial;
                                        data.Rank = 0;
                                        // The time and distance are joined with "||". For example,
                                        // RecordTime "1:02:33" and RecordDis "15" give
                                        // "1:02:33||15".
                                        data.RecordData = Play2LevelDatas[item.Value.param].RecordTime +"||" + Play2LevelDatas[item.Value.param].RecordDis;
                                    }
                                    else
                                    {
                                        data.Id = item.Value.param;
                                        data.IsFinish = false;
                                        data.IsFinishTutorial = 0;
                                        data.Rank = 0;
                                        data.RecordData = "0";
                                    }
                                    break;
                                case OldPlay3Index:
                                    if (Play3LevelDatas.ContainsKey(item.Value.param))
                                    {
                                        data.Id = item.Value.param;
                                        // Any stored play3 entry counts as finished, because its
                                        // format carries no finish flag.
                                        data.IsFinish = true;
                                        data.IsFinishTutorial = Play3LevelDatas[item.Value.param].IsFinishTutorial;
                                        data.Rank = Play3LevelDatas[item.Value.param].Rank;
                                        data.RecordData = Play3LevelDatas[item.Value.param].Record.ToString();
                                    }
                                    else
                                    {
                                        data.Id = item.Value.param;
                                        data.IsFinish = false;
                                        data.IsFinishTutorial = 0;
                                        data.Rank = 0;
                                        data.RecordData = "0";
                                    }
                                    break;
                                // Other belong values keep what new PlayLevelData() gives, and
                                // that data is still added below when the param is missing.
                                default:
                                    break;
                            }

                            if (!PlayDatas[item.Value.belong].ContainsKey(item.Value.param))
                            {
                                PlayDatas[item.Value.belong].Add(item.Value.param, data);
                            }
                        }
                    }
                }
            }
            #endregion
            return PlayDatas;
        }
    }

    /// <summary>
    /// Returns the fixed tag for this ISaveData entry.
    /// </summary>
    public string SaveTag()
    {
        return "ModuleLocalData";
    }

    /// <summary>
    /// Writes the step, the states, the four flags, the play data and the share notes. The play1,
    /// play2 and play3 keys and the score are not written. PlayDataToString reads GetPlayData, so
    /// saving also runs the config top-up.
    /// </summary>
    public string SaveAsJson()
    {
        var json = new JsonData();

        json["step"] = step;
        json["stepPointStates"] = DicToString(StepPointStates);
        json["finish"] = IsFinish;
        json["isFinishTutorial"] = IsFinishTutorial;
        json["isFinishWikiTutorial"] = IsFinishWikiTutorial;
        json["isFinishExamTutorial"] = IsFinishExamTutorial;
        json["playLevelData"] = PlayDataToString();
        json["shareNote"] = ShareNotesToString();

        return json.ToJson();
    }

    public void LoadFromJson(string json)
    {
        var data = JsonMapper.ToObject(json);
        // A missing step falls back to "1", the same as the field's initial value.
        step = int.Parse(data.TryGetString("step", "1"));
        StepPointStates = StringToDic(data.TryGetString("stepPointStates", string.Empty));
        // "finish" and "isFinishTutorial" are parsed with no presence check, so if either is
        // missing, bool.Parse("") throws FormatException. The wiki and exam flags are checked
        // first and keep their current value when absent.
        IsFinish = bool.Parse(data.TryGetString("finish", string.Empty));
        isFinishTutorial = bool.Parse(data.TryGetString("isFinishTutorial", string.Empty));
        if(!string.IsNullOrEmpty(data.TryGetString("isFinishWikiTutorial", string.Empty)))
        {
            isFinishWikiTutorial = bool.Parse(data.TryGetString("isFinishWikiTutorial", string.Empty));
        }
        if (!string.IsNullOrEmpty(data.TryGetString("isFinishExamTutorial", string.Empty)))
        {
            isFinishExamTutorial = bool.Parse(data.TryGetString("isFinishExamTutorial", string.Empty));
        }
        Play1LevelDatas = StringtoPlay1Data(data.TryGetString("play1LevelData", string.Empty));
        Play2LevelDatas = StringtoPlay2Data(data.TryGetString("play2LevelData", string.Empty));
        Play3LevelDatas = StringtoPlay3Data(data.TryGetString("play3LevelData", string.Empty));
        // An empty playLevelData gives an empty dictionary, which GetPlayData then refills from
        // the configs.
        PlayDatas = StringToPlayData(data.TryGetString("playLevelData", string.Empty));
        // This is read after the parsing above and consulted later, whenever GetPlayData runs.
        OldPlay1DataString = data.TryGetString("play1LevelData", string.Empty);
        ShareNotes = StringToShareNotes(data.TryGetString("shareNote", string.Empty));
    }

    /// <summary>
    /// 刷新step
    /// </summary>
    public void Refresh(int _step, StepPointState state)
    {
        // Step only moves forward, but the state for _step is always added or replaced, so
        // isChange always ends true and every call saves. For example, with Step 5, Refresh(3,
        // state) keeps Step at 5, stores the state under 3 and saves.
        bool isChange = false;
        if (_step > Step)
        {
            step = _step;
            isChange = true;
        }
        if (!StepPointStates.ContainsKey(_step))
        {
            StepPointStates.Add(_step, state);
            isChange = true;
        }
        else
        {
            StepPointStates[_step] = state;
            isChange = true;
        }

        if (isChange)
        {
            SaveDataUtils.Save<ModuleLocalData>();
        }
    }

    /// <summary>
    /// 保存
    /// </summary>
    public void Save()
    {
        SaveDataUtils.Save<ModuleLocalData>();
    }

    /// <summary>
    /// The format is "belong$id,IsFinish,Rank,RecordData,IsFinishTutorial*id,...&amp;&amp;" for
    /// each group. For example, group 1 with one level "a" gives "1$a,True,2,30,1&amp;&amp;". Order
    /// follows dictionary enumeration.
    /// </summary>
    string PlayDataToString()
    {
        StringBuilder sb = new StringBuilder();
        foreach (var item in GetPlayData)
        {
            List<string> keys = new List<string>(item.Value.Keys);
            sb.Append(item.Key+"$");
            for (int i = 0; i < keys.Count; i++)
            {
                if (i == 0)
                {
                    sb.Append(item.Value[keys[i]].Id);
                }
                else
                {
                    sb.Append("*" + item.Value[keys[i]].Id);
                }
                sb.Append("," + item.Value[keys[i]].IsFinish);
                sb.Append("," + item.Value[keys[i]].Rank);
                sb.Append("," + item.Value[keys[i]].RecordData);
                sb.Append("," + item.Value[keys[i]].IsFinishTutorial);
            }
            // The terminator follows every group, including the last; StringToPlayData drops the
            // trailing empty piece.
            sb.Append("&&");
        }
        return sb.ToString();
    }

    /// <summary>
    /// 反序列化Play
    /// </summary>
    Dictionary<int, Dictionary<string, PlayLevelData>> StringToPlayData(string data)
    {
        Dictionary<int, Dictionary<string, PlayLevelData>> result = new Dictionary<int, Dictionary<string, PlayLevelData>>();

        // RemoveEmptyEntries drops the piece after the final "&&", and an empty input yields an
        // empty result.
        string[] plays = data.Split(new string[] { "&&" }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < plays.Length; i++)
        {
            string[] playParts = plays[i].Split('$');

            Dictionary<string, PlayLevelData> dic = new Dictionary<string, PlayLevelData>();
            // A group with no levels, such as "3$", still gets an empty inner dictionary.
            string[] levels = playParts[1].Split(new char[] {'*'}, StringSplitOptions.RemoveEmptyEntries);
            for (int j = 0; j < levels.Length; j++)
            {
                PlayLevelData play = new PlayLevelData();

                // The fields are positional, so a RecordData containing ',' would shift the later
                // fields when read back.
                string[] fields = levels[j].Split(new char[]{ ','},StringSplitOptions.None);
                play.Id = fields[0];
                play.IsFinish = bool.Parse(fields[1]);
                play.Rank = int.Parse(fields[2]);
                play.RecordData = fields[3];
                play.IsFinishTutorial = int.Parse(fields[4]);
                dic.Add(play.Id, play);
            }

            // A duplicate group number or level id throws from Add.
            result.Add(int.Parse(playParts[0]), dic);

        }
        return result;
    }

    /// <summary>
    /// 更新Play数据
    /// </summary>
    public void UpdatePlayData(int playIndex, string currentId, int rank, string record, bool isFinish, int isFinishTutorial = 0)
    {
        // Builds a new entry from the arguments. Rank keeps the higher of the stored and new
        // values, while IsFinish, RecordData and the tutorial flag take the new values. For
        // example, with rank 2 stored, a call with rank 1 and isFinish false keeps rank 2 and sets
        // IsFinish to false. The data is saved afterwards.
        PlayLevelData data = new PlayLevelData();
        data.Id = currentId;
        data.RecordData = record;
        data.IsFinishTutorial = isFinishTutorial;
        data.IsFinish = isFinish;
        // Each GetPlayData access reruns the config top-up. A playIndex that is not a PlayConfig
        // id throws KeyNotFoundException.
        if (!GetPlayData[playIndex].ContainsKey(currentId))
        {
            data.Rank = rank;
            GetPlayData[playIndex].Add(currentId, data);
        }
        else
        {
            if (GetPlayData[playIndex][currentId].Rank < rank)
            {
                data.Rank = rank;
            }
            else
            {
                data.Rank = GetPlayData[playIndex][currentId].Rank;
            }
            GetPlayData[playIndex][currentId] = data;
        }
        SaveDataUtils.Save<ModuleLocalData>();
    }

    /// <summary>
    /// 根据item查看是否通过
    /// </summary>
    public bool IsItemFinish(StepPointConfigItem item)
    {
        // After the top-up, every Play step point has an entry; an item whose belong and param
        // pair has no entry throws KeyNotFoundException.
        return GetPlayData[item.belong][item.param].IsFinish;
    }

    /// <summary>
    /// 反序列化play0字典
    /// </summary>
    Dictionary<int, StepPointState> StringToDic(string str)
    {
        // Reads "step,state|..." with each state stored as its enum integer. An empty string
        // returns an empty dictionary through the ss[0] check.
        Dictionary<int, StepPointState> dic = new Dictionary<int, StepPointState>();
        var ss = str.Split('|');
        if (string.IsNullOrEmpty(ss[0]))
        {
            return dic;
        }
        for (int i = 0; i < ss.Length; i++)
        {
            var ss0=ss[i].Split(',');
            dic.Add(int.Parse(ss0[0]), (StepPointState)int.Parse(ss0[1]));
        }
        return dic;
    }

    /// <summary>
    /// This is the inverse of StringToDic: pairs joined by '|', with no separator before the first
    /// one.
    /// </summary>
    string DicToString(Dictionary<int, StepPointState> dic)
    {
        string str = string.Empty;

        int index = 0;
        foreach (var item in dic)
        {
            if (index == 0)
            {
                str = str + item.Key + "," + (int)item.Value;
            }
            else
            {
                str = str + "|" + item.Key + "," + (int)item.Value;
            }
            index++;
        }

        return str;
    }

    /// <summary>
    /// Reads "target,count|..." pairs. An empty string returns an empty dictionary, and a duplicate
    /// target throws from Add.
    /// </summary>
    Dictionary<string,int> StringToShareNotes(string str)
    {
        var ss = str.Split('|');
        Dictionary<string, int> dic = new Dictionary<string, int>();
        if (string.IsNullOrEmpty(ss[0]))
        {
            return dic;
        }
        for (int i = 0; i < ss.Length; i++)
        {
            var ss0 = ss[i].Split(',');
            dic.Add(ss0[0], int.Parse(ss0[1]));
        }
        return dic;
    }

    /// <summary>
    /// This is the inverse of StringToShareNotes; a target containing ',' or '|' would not read
    /// back as the same key.
    /// </summary>
    string ShareNotesToString()
    {
        string str = string.Empty;

        int index = 0;
        foreach (var item in ShareNotes)
        {
            if (index == 0)
            {
                str = str + item.Key + "," + item.Value;
            }
            else
            {
                str = str + "|" + item.Key + "," + item.Value;
            }
            index++;
        }

        return str;
    }

    /// <summary>
    /// 分享的内容词典
    /// </summary>
    public Dictionary<string,int> ShareNotes=new Dictionary<string,int>();

    /// <summary>
    /// 更新分享内容
    /// </summary>
    public void UpdateShareNotes(string target)
    {
        // A null or empty target is ignored and nothing is saved.
        if(string.IsNullOrEmpty(target))
        {
            return;
        }
        if(ShareNotes.ContainsKey(target))
        {
            ShareNotes[target]++;
        }
        else
        {
            ShareNotes.Add(target, 1);
        }
        SaveDataUtils.Save<ModuleLocalData>();
    }

    /// <summary>
    /// Id 1 always returns Pass. Id 0, the default, means the current Step and returns its stored
    /// state, or Pass when none is stored. Any other id returns its stored state, or Unpass when
    /// none is stored. For example, with Step 4 and no entry for 4, GetStepPointState() returns
    /// Pass but GetStepPointState(4) returns Unpass.
    /// </summary>
    public StepPointState GetStepPointState(int id =0)
    {
        if (id.Equals(1))
        {
            return StepPointState.Pass;
        }
        if (id.Equals(0))
        {
            if (StepPointStates.ContainsKey(Step))
            {
                return StepPointStates[Step];
            }
            else
            {
                return StepPointState.Pass;
            }
        }
        else
        {
            if (StepPointStates.ContainsKey(id))
            {
                return StepPointStates[id];
            }
            else
            {
                return StepPointState.Unpass;
            }
        }
    }

    public void FinishModule()
    {
        IsFinish = true;
        SaveDataUtils.Save<ModuleLocalData>();
    }

    public void AddEnergy(int addend)
    {
        SaveDataUtils.Save<ModuleLocalData>();
    }

    /// <summary>
    /// Computes a score through CalcScoreAction, or returns zero when no delegate is assigned.
    /// PlaynovateScore is not updated.
    /// </summary>
    public Int GetPlaynovateScore()
    {
        if (CalcScoreAction != null)
        {
            return CalcScoreAction();
        }
        else
        {
            return new Int(0);
        }
        
    }

    /// <summary>
    /// step is raised first, so inside Refresh the raise branch does not fire, but the Pass state
    /// is still stored and saved.
    /// </summary>
    public void MoveStep()
    {
        step++;
        Refresh(step, StepPointState.Pass);
    }

    /// <summary>
    /// 移动推进步骤,跨度可指定
    /// </summary>
    public void MoveStep(int span)
    {
        // Every iteration saves, so a span of 3 saves three times, and a span of zero or less does
        // nothing.
        for (int i = 0; i < span; i++)
        {
            MoveStep();
        }
    }

    /// <summary>
    /// Refresh may raise Step to item.id. A nextId of -1 marks the last item and finishes the
    /// module.
    /// </summary>
    public void ChangeStep(StepPointConfigItem item, StepPointState state)
    {
        Refresh(item.id, state);

        if (item.nextId == -1)
        {
            FinishModule();
        }
    }

    public void FinishModuleTutorial()
    {
        // The tutorial flags are only ever set to true here; apart from loading, nothing clears
        // them.
        isFinishTutorial = true;
        Save();
    }

    public void FinishWikiTutorial()
    {
        isFinishWikiTutorial = true;
        Save();
    }

    public void FinishExamTutorial()
    {
        isFinishExamTutorial = true;
        Save();
    }

}
