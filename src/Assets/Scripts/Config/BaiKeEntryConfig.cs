/*
 * Loads encyclopedia entries from JSON and derives each entry's status from the saved progress and
 * the quiz questions in ExaminationConfig. Fill parses every entry, stores them in ascending
 * numeric id order, then calls RefreshEntryQuestionRela. That method unlocks entries and marks
 * answered questions from the save, enables hidden questions that have an unlocked related entry,
 * and marks an unlocked entry Completed once all its related questions are completed. The other
 * methods read that status to count or check entries, and build entry buttons from a prefab with
 * their lock and tip markers.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Miroza.Config;

public class BaiKeEntryConfig : IConfig
{
    public static string EntryPrefabPath = "FrameworkEx/Module/BaiKe/BaiKeEntry";

    /// <summary>
    /// Keyed by the entry id as a string; new items start as Hiding because that is the enum's zero
    /// value.
    /// </summary>
    public Dictionary<string, BaiKeEntryConfigItem> _items = new Dictionary<string, BaiKeEntryConfigItem>(); //词条

    public void Fill(string jsonstr)
    {
        JsonData jd = JsonMapper.ToObject(jsonstr);
        Dictionary<string, BaiKeEntryConfigItem> itemsByKey = new Dictionary<string, BaiKeEntryConfigItem>();
        List<int> sortedKeys = new List<int>();
        foreach (var key in jd.Keys)
        {
            var item = jd[key];
            // Every field is read as a string and parsed. The name is a localization id that is
            // resolved at once, and the type defaults to 0 when it is absent.
            BaiKeEntryConfigItem eItem = new BaiKeEntryConfigItem()
                {
                    _entryId = int.Parse(item.TryGetString("id", string.Empty)),
                    _entryNo = int.Parse(item.TryGetString("number", string.Empty)),
                    _entryName = LocalizationConfig.Instance.GetStringById(int.Parse(item.TryGetString("name", string.Empty))),
                    _entryType = int.Parse(item.TryGetString("type", "0")),
                    _entryContent = item.TryGetString("content", string.Empty)
                };
            //关联词条
            foreach (var s in item.TryGetString("relaEntries", string.Empty).Split('|'))
            {
                // An empty relaEntries splits into one empty piece, which is skipped here, so an
                // entry may have no related entries.
                if (string.IsNullOrEmpty(s)) continue;
                eItem._entryRelaEntries.Add(int.Parse(s));
            }
            sortedKeys.Add(int.Parse(key));
            itemsByKey.Add(key, eItem);
        }

        // Keys are sorted as numbers, not as strings: "10" and "2" go in as 2 and then 10.
        sortedKeys.Sort();

        foreach (var i in sortedKeys)
        {
            // Indexer assignment replaces an item with the same id left from an earlier Fill
            // instead of throwing.
            _items[i.ToString()] = itemsByKey[i.ToString()];
        }
        RefreshEntryQuestionRela();
    }

    //从存档恢复词条与题目的状态,并按关联关系刷新
    public void RefreshEntryQuestionRela()
    {
        CompleteBaiKeExamination save = CompleteBaiKeExamination.Instance;
        ExaminationConfig exam = ConfigUtils.GetConfig<ExaminationConfig>();
        // Saved ids are comma separated and trimmed, and unknown or blank ids are skipped. An
        // entry is only raised from Hiding, never lowered.
        foreach (var s in (save._activeEntries ?? string.Empty).Split(','))
        {
            if (string.IsNullOrEmpty(s.Trim()) || !_items.ContainsKey(s.Trim())) continue;
            if (_items[s.Trim()]._entryStatus == BaiKeEntryConfigItemStatus.Hiding)
                _items[s.Trim()]._entryStatus = BaiKeEntryConfigItemStatus.Enabled;
        }
        foreach (var s in (save._completeTests ?? string.Empty).Split(','))
        {
            if (string.IsNullOrEmpty(s.Trim()) || !exam._items.ContainsKey(s.Trim())) continue;
            exam._items[s.Trim()]._questionStatus = ExaminationConfigItemStatus.Completed;
        }
        //激活词条关联的题目
        foreach (var question in exam._items.Values)
        {
            // A hidden question becomes Enabled if any related entry is unlocked. Ids missing from
            // _items come back from Get as a new Hiding item and enable nothing.
            if (question._questionStatus != ExaminationConfigItemStatus.Hiding) continue;
            foreach (var entry in question._relaEntries)
            {
                if (Get(entry.ToString())._entryStatus != BaiKeEntryConfigItemStatus.Hiding)
                    question._questionStatus = ExaminationConfigItemStatus.Enabled;
            }
        }
        //关联题目都答过的词条为完成
        foreach (var ei in _items.Values)
        {
            if (ei._entryStatus == BaiKeEntryConfigItemStatus.Hiding) continue;
            // An unlocked entry with no related questions keeps completed true and becomes
            // Completed; a single unanswered question keeps it Enabled.
            bool completed = true;
            foreach (var question in exam.GetRelaTestQuestionConfigItemByEntryId(ei._entryId))
            {
                if (question._questionStatus != ExaminationConfigItemStatus.Completed)
                    completed = false;
            }
            ei._entryStatus = completed ? BaiKeEntryConfigItemStatus.Completed : BaiKeEntryConfigItemStatus.Enabled;
        }
    }

    public int GetActiveCount()
    {
        int number = 0;
        foreach (var ei in _items.Values)
        {
            if (ei._entryStatus != BaiKeEntryConfigItemStatus.Hiding)
                number++;
        }
        return number;
    }

    public bool IsEntriesActive(string entryIds)
    {
        // entryIds is separated by '|'. An id not in the table reads as hidden through Get, which
        // makes the result false.
        foreach (var s in entryIds.Split('|'))
        {
            if (string.IsNullOrEmpty(s)) continue;
            if (Get(s)._entryStatus == BaiKeEntryConfigItemStatus.Hiding)
                return false;
        }
        return true;
    }

    public bool HasAllComplete()
    {
        // Returns true when no entry is Enabled, so hidden entries don't block it and an empty
        // table also gives true.
        foreach (var ei in _items.Values)
        {
            if (ei._entryStatus == BaiKeEntryConfigItemStatus.Enabled)
                return false;
        }
        return true;
    }

    //词条按钮:Type/Label类别,Label名称
    public GameObject InstantiateNewEntry(BaiKeEntryConfigItem ei, Transform parent)
    {
        GameObject go = Object.Instantiate(ResourceLoadUtils.Load<GameObject>(EntryPrefabPath), parent);
        go.name = "Entry" + ei._entryId;
        go.transform.localScale = Vector3.one;
        // The type label uses localization id 3020 plus the type; for example, type 2 reads id
        // 3022.
        go.transform.FindChild("Type/Label").GetComponent<Text>().text = LocalizationConfig.Instance.GetStringById(3020 + ei._entryType);
        go.transform.FindChild("Label").GetComponent<Text>().text = ei._entryName;
        go.SetActive(true);
        ResetEntiyTip(go, ei);
        return go;
    }

    //未激活显示锁,已激活但关联题目未答完显示提示
    public void ResetEntiyTip(GameObject go, BaiKeEntryConfigItem ei)
    {
        go.transform.FindChild("Lock").gameObject.SetActive(ei._entryStatus == BaiKeEntryConfigItemStatus.Hiding);
        go.transform.FindChild("Tip").gameObject.SetActive(ei._entryStatus == BaiKeEntryConfigItemStatus.Enabled);
    }

    public BaiKeEntryConfigItem Get(string id)
    {
        if (_items.ContainsKey(id))
            return _items[id];
        // A missing id gets a fresh item with id 0 and Hiding status instead of null, and that
        // item is not added to _items.
        return new BaiKeEntryConfigItem();
    }
}
