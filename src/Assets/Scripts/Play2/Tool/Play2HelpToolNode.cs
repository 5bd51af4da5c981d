/*
 * Lets a user build a road layout from buttons and keeps it saved. Each section is stored in
 * PlayHelpToolDic as a type and a scope, keyed by a 1-based position. Every edit changes that
 * dictionary, saves it with SaveDataUtils, and calls Reset. Reset clears the AppendTracks track
 * and loads the save data again. LoadFromJson appends one road section to AppendTracks for each
 * entry it reads. _curIndex is kept at the entry count plus one, so new sections go at the end and
 * "current" means the last one.
 */
using UnityEngine;
using Miroza.UI;
using Miroza.SaveData;

/// <summary>
/// 2关的道路构建小工具;
/// </summary>
public class Play2HelpToolNode : Node
{
    public class PlayHelpToolDic : ISaveData
    {
        public class PlayHelpToolData
        {
            public AppendTracks.RoadSectionType _type;

            public float _scope;
        }

        /// <summary>
        /// Keys are section positions starting at 1. LoadFromJson renumbers them in stored order.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, PlayHelpToolData> _dataDic = new System.Collections.Generic.Dictionary<int, PlayHelpToolData>();

        public void PrintRoadInfo()
        {
            string tempStr = string.Empty;
            foreach (PlayHelpToolData temp in _dataDic.Values)
            {
                tempStr += temp._type + "," + temp._scope + "\n";
            }

            Debug.Log(tempStr);
        }

        #region 接口实现
        public string SaveTag()
        {
            return "PlayHelpToolDic";
        }

        /// <summary>
        /// Each entry becomes its own JSON string, the strings are joined with '|', and the result
        /// is stored as one string field "dic". An empty dictionary stores an empty string.
        /// </summary>
        public string SaveAsJson()
        {
            LitJson.JsonData json = new LitJson.JsonData();
            string tempStr = string.Empty;
            foreach (PlayHelpToolData temp in _dataDic.Values)
            {
                LitJson.JsonData temj = new LitJson.JsonData();
                temj["type"] = temp._type.ToString();
                temj["scope"] = temp._scope;
                tempStr += temj.ToJson() + "|";
            }
            if (tempStr.Length > 0)
                tempStr = tempStr.Substring(0, tempStr.Length - 1);

            json["dic"] = tempStr;
            return json.ToJson();
        }

        public void LoadFromJson(string json)
        {
            // Clearing first means the loaded entries replace the previous contents instead of
            // adding to them.
            _dataDic.Clear();
            LitJson.JsonData tempJson = LitJson.JsonMapper.ToObject(json);
            string totalStr = tempJson.TryGetString("dic", string.Empty);
            string[] strArray = totalStr.Split('|');
            int i = 1;
            foreach (string tempStr in strArray)
            {
                // Empty pieces, such as the one Split returns from an empty "dic", are skipped
                // without using a key. An unknown type name makes Enum.Parse throw.
                if (!string.IsNullOrEmpty(tempStr))
                {
                    PlayHelpToolData tnode = new PlayHelpToolData();
                    LitJson.JsonData tj = LitJson.JsonMapper.ToObject(tempStr);
                    tnode._type = (AppendTracks.RoadSectionType)System.Enum.Parse(typeof(AppendTracks.RoadSectionType), tj.TryGetString("type", string.Empty));
                    tnode._scope = float.Parse(tj.TryGetString("scope", string.Empty));

                    AppendTracks.RoadSection section = new AppendTracks.RoadSection();
                    // AppendTracks takes a 0-based position, so key i goes in as i - 1.
                    AppendTracks.instance.AppendRoadSection(ref section, tnode._type, tnode._scope, new string[0], i - 1);

                    _dataDic.Add(i++, tnode);
                }
            }
        }
        #endregion
    }

    public UnityEngine.UI.ScrollRect _btnScroll;

    public UnityEngine.UI.InputField _indexInput;
    public UnityEngine.UI.InputField _scopeInput;

    public GameObject _chgIndex;
    public GameObject _chgCurrent;
    public GameObject _showInfoBtn;
    public GameObject _delCurrentBtn;

    /// <summary>
    /// The key the next added section will get, which is one more than the key of the current last
    /// section.
    /// </summary>
    int _curIndex = 1;

    public override void Init(params object[] args)
    {
        base.Init(args);

        Reset();
        RegisterBtnAction();
    }

    void Start()
    {
        Init();
    }
    /// <summary>
    /// 注册按钮回调
    /// </summary>
    void RegisterBtnAction()
    {
        // Each button is named exactly after a RoadSectionType member. Enum.Parse in the callback
        // throws for any other name.
        for (int i = 0; i < _btnScroll.content.childCount; i++)
        {
            Transform objT = _btnScroll.content.GetChild(i);
            string btnName = objT.name;
            UIUtils.RegisterButton(btnName, () =>
            {
                AddSection((AppendTracks.RoadSectionType)System.Enum.Parse(typeof(AppendTracks.RoadSectionType), btnName));
            },
            objT.parent);
        }

        UIUtils.RegisterButton(_chgIndex.name, () =>
        {
            if (!string.IsNullOrEmpty(_indexInput.text) && !string.IsNullOrEmpty(_scopeInput.text))
            {
                // Non-numeric text makes int.Parse or float.Parse throw inside the callback.
                int key = int.Parse(_indexInput.text);

                ChgSectionScope(key, float.Parse(_scopeInput.text));
            }
        }, _chgIndex.transform.parent);

        UIUtils.RegisterButton(_chgCurrent.name, () =>
        {
            if (!string.IsNullOrEmpty(_scopeInput.text))
            {
                ChgCurSectionScope(float.Parse(_scopeInput.text));
            }
        }, _chgCurrent.transform.parent);

        UIUtils.RegisterButton(_showInfoBtn.name, () =>
        {
            SaveDataUtils.GetSaveData<PlayHelpToolDic>().PrintRoadInfo();
        }, _showInfoBtn.transform.parent);

        UIUtils.RegisterButton(_delCurrentBtn.name, () =>
        {
            DeleteCurrentSection();
        }, _delCurrentBtn.transform.parent);
    }

    /// <summary>
    /// 重置;
    /// </summary>
    void Reset()
    {
        // The old track is destroyed and re-initialised before the data is loaded, so the sections
        // are appended from a fresh origin.
        UIUtils.DestroyChildren(AppendTracks.instance.transform);
        AppendTracks.instance.Clear();
        AppendTracks.instance.InitOrginNode();

        SaveDataUtils.Load<PlayHelpToolDic>();
        // This assumes keys run 1..Count, which holds after a load renumbers them.
        _curIndex = SaveDataUtils.GetSaveData<PlayHelpToolDic>()._dataDic.Count + 1;
    }

    /// <summary>
    /// 添加新一节
    /// </summary>
    void AddSection(AppendTracks.RoadSectionType sectionType)
    {
        PlayHelpToolDic.PlayHelpToolData data = new PlayHelpToolDic.PlayHelpToolData();
        data._type = sectionType;
        data._scope = 0;

        // Dictionary.Add throws if _curIndex is already a key, so _curIndex must stay in step with
        // the count.
        SaveDataUtils.GetSaveData<PlayHelpToolDic>()._dataDic.Add(_curIndex, data);
        SaveDataUtils.Save<PlayHelpToolDic>();

        Reset();
    }
    /// <summary>
    /// 删除当前节
    /// </summary>
    void DeleteCurrentSection()
    {
        // This removes the last section. With no sections, key 0 is absent, Remove does nothing,
        // and the save and reset still run.
        SaveDataUtils.GetSaveData<PlayHelpToolDic>()._dataDic.Remove(_curIndex - 1);
        SaveDataUtils.Save<PlayHelpToolDic>();

        Reset();
    }
    /// <summary>
    /// 更改当前节
    /// </summary>
    void ChgCurSectionScope(float scope)
    {
        if (SaveDataUtils.GetSaveData<PlayHelpToolDic>()._dataDic.Count > 0)
        {
            ChgSectionScope(_curIndex - 1, scope);
        }
    }

    /// <summary>
    /// 更改某一节;
    /// </summary>
    void ChgSectionScope(int index, float scope)
    {
        // An unknown key returns before anything is saved or rebuilt.
        if (!SaveDataUtils.GetSaveData<PlayHelpToolDic>()._dataDic.ContainsKey(index))
        {
            return;
        }
        SaveDataUtils.GetSaveData<PlayHelpToolDic>()._dataDic[index]._scope = scope;
        SaveDataUtils.Save<PlayHelpToolDic>();

        Reset();
    }
}
