/*
 * Builds the entry list. Init groups each configured entry by its type into one titled section per
 * type, for types 0 to 5, and creates a section only when its first entry appears. It then sizes
 * each section to fit its two-column grid. Each entry button is recorded in _entryDic by id, and
 * ResetTipInfo walks that dictionary on every Open. Clicking an entry shows a floating tip if the
 * entry is closed, and otherwise opens and fills BaiKeEntryInfoNode. Open also rebinds the title
 * bar's back button so it returns to the previous page.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Miroza.Config;
using Miroza.UI;

public class BaiKeEntryListNode : Node
{
    /// <summary>
    /// Receives one section per entry type; its children are destroyed at the start of each Init.
    /// </summary>
    public Transform _allContentParent;
    /// <summary>
    /// Section template. The code expects a Title/Text child for the heading, an EntryContent child
    /// carrying a GridLayoutGroup, and a LayoutElement on the template root.
    /// </summary>
    public GameObject _entryListUIPrefab;

    /// <summary>
    /// Maps entry id to its spawned button and is filled by GenerateEntryPrefab. It is cleared in
    /// Init so a rebuild does not hit Add's duplicate-key exception.
    /// </summary>
    private Dictionary<int, GameObject> _entryDic = new Dictionary<int, GameObject>();

    public override void Init(params object[] args)
    {
        base.Init(args);
        _entryDic.Clear();
        // Each local starts null and, once its section is created, holds that section's
        // EntryContent child, so a null value means the section has not been made yet.
        Transform _tfOtherContent = null;
        Transform _tfPhysicalContent = null;
        Transform _tfHuaxueContent = null;
        Transform _tfShengWuContent = null;
        Transform _tfTianWenContent = null;
        Transform _tfLiShiContent = null;
        // Old sections are removed first so repeated Init calls don't stack duplicate lists.
        UIUtils.DestroyChildren(_allContentParent);
        foreach (var ei in ConfigUtils.GetConfig<BaiKeEntryConfig>()._items.Values)
        {
            // Types outside 0 to 5 match no case and are left out of the list.
            switch (ei._entryType)
            {
                case 0:
                    if (_tfOtherContent == null)
                    {
                        _tfOtherContent = Instantiate(_entryListUIPrefab).transform;
                        _tfOtherContent.gameObject.SetActive(true);
                        _tfOtherContent.name = "otherEntryContent";
                        _tfOtherContent.SetParent(_allContentParent);
                        // SetParent keeps the world transform by default, which can alter
                        // localScale; resetting it to one makes the section take on the
                        // container's scale.
                        _tfOtherContent.localScale = Vector3.one;
                        _tfOtherContent.FindChild("Title/Text").GetComponent<Text>().text = LocalizationConfig.Instance.GetStringById(3020); 
                        // From here the variable points at the grid, so later entries of this type
                        // go there and the title is not touched again.
                        _tfOtherContent = _tfOtherContent.FindChild("EntryContent");
                    }
                    GenerateEntryPrefab(_tfOtherContent, ei);
                    break;
                case 1:
                    if (_tfPhysicalContent == null)
                    {
                        _tfPhysicalContent = Instantiate(_entryListUIPrefab).transform;
                        _tfPhysicalContent.gameObject.SetActive(true);
                        _tfPhysicalContent.name = "physicsEntryContent";
                        _tfPhysicalContent.SetParent(_allContentParent);
                        _tfPhysicalContent.localScale = Vector3.one;
                        _tfPhysicalContent.FindChild("Title/Text").GetComponent<Text>().text = LocalizationConfig.Instance.GetStringById(3021);
                        _tfPhysicalContent = _tfPhysicalContent.FindChild("EntryContent");
                    }
                    GenerateEntryPrefab(_tfPhysicalContent, ei);
                    break;
                case 2:
                    if (_tfHuaxueContent == null)
                    {
                        _tfHuaxueContent = Instantiate(_entryListUIPrefab).transform;
                        _tfHuaxueContent.gameObject.SetActive(true);
                        _tfHuaxueContent.name = "chemistryEntryContent";
                        _tfHuaxueContent.SetParent(_allContentParent);
                        _tfHuaxueContent.localScale = Vector3.one;
                        _tfHuaxueContent.FindChild("Title/Text").GetComponent<Text>().text = LocalizationConfig.Instance.GetStringById(3022);
                        _tfHuaxueContent = _tfHuaxueContent.FindChild("EntryContent");
                    }
                    GenerateEntryPrefab(_tfHuaxueContent, ei);
                    break;
                case 3:
                    if (_tfShengWuContent == null)
                    {
                        _tfShengWuContent = Instantiate(_entryListUIPrefab).transform;
                        _tfShengWuContent.gameObject.SetActive(true);
                        _tfShengWuContent.name = "biologyEntryContent";
                        _tfShengWuContent.SetParent(_allContentParent);
                        _tfShengWuContent.localScale = Vector3.one;
                        _tfShengWuContent.FindChild("Title/Text").GetComponent<Text>().text = LocalizationConfig.Instance.GetStringById(3023);
                        _tfShengWuContent = _tfShengWuContent.FindChild("EntryContent");
                    }
                    GenerateEntryPrefab(_tfShengWuContent, ei);
                    break;
                case 4:
                    if (_tfTianWenContent == null)
                    {
                        _tfTianWenContent = Instantiate(_entryListUIPrefab).transform;
                        _tfTianWenContent.gameObject.SetActive(true);
                        _tfTianWenContent.name = "universeEntryContent";
                        _tfTianWenContent.SetParent(_allContentParent);
                        _tfTianWenContent.localScale = Vector3.one;
                        _tfTianWenContent.FindChild("Title/Text").GetComponent<Text>().text = LocalizationConfig.Instance.GetStringById(3024);
                        _tfTianWenContent = _tfTianWenContent.FindChild("EntryContent");
                    }
                    GenerateEntryPrefab(_tfTianWenContent, ei);
                    break;
                case 5:
                    if (_tfLiShiContent == null)
                    {
                        _tfLiShiContent = Instantiate(_entryListUIPrefab).transform;
                        _tfLiShiContent.gameObject.SetActive(true);
                        _tfLiShiContent.name = "historyEntryContent";
                        _tfLiShiContent.SetParent(_allContentParent);
                        _tfLiShiContent.localScale = Vector3.one;
                        _tfLiShiContent.FindChild("Title/Text").GetComponent<Text>().text = LocalizationConfig.Instance.GetStringById(3025);
                        _tfLiShiContent = _tfLiShiContent.FindChild("EntryContent");
                    }
                    GenerateEntryPrefab(_tfLiShiContent, ei);
                    break;
            }
        }
        // A section's height is its grid row count times the cell height, plus the grid's vertical
        // offset under the title. Rows are ceil(childCount / 2) because the formula assumes two
        // columns: 5 entries with 200-high cells give (4 / 2 + 1) = 3 rows, or 600, and an offset
        // of 80 makes 680.
        float height = 0;
        if (_tfOtherContent != null)
        {
            height = _tfOtherContent.GetComponent<GridLayoutGroup>().cellSize.y * ((_tfOtherContent.childCount - 1) / 2 + 1);
            height += Mathf.Abs(_tfOtherContent.localPosition.y);
            // The LayoutElement sits on the section root, the grid's parent, so the outer layout
            // reserves this height.
            _tfOtherContent.parent.GetComponent<LayoutElement>().preferredHeight = height;
        }
        if (_tfPhysicalContent != null)
        {
            height = _tfPhysicalContent.GetComponent<GridLayoutGroup>().cellSize.y * ((_tfPhysicalContent.childCount - 1) / 2 + 1);
            height += Mathf.Abs(_tfPhysicalContent.localPosition.y);
            _tfPhysicalContent.parent.GetComponent<LayoutElement>().preferredHeight = height;
        }
        if (_tfHuaxueContent != null)
        {
            height = _tfHuaxueContent.GetComponent<GridLayoutGroup>().cellSize.y * ((_tfHuaxueContent.childCount - 1) / 2 + 1);
            height += Mathf.Abs(_tfHuaxueContent.localPosition.y);
            _tfHuaxueContent.parent.GetComponent<LayoutElement>().preferredHeight = height;
        }
        if (_tfShengWuContent != null)
        {
            height = _tfShengWuContent.GetComponent<GridLayoutGroup>().cellSize.y * ((_tfShengWuContent.childCount - 1) / 2 + 1);
            height += Mathf.Abs(_tfShengWuContent.localPosition.y);
            _tfShengWuContent.parent.GetComponent<LayoutElement>().preferredHeight = height;
        }
        if (_tfTianWenContent != null)
        {
            height = _tfTianWenContent.GetComponent<GridLayoutGroup>().cellSize.y * ((_tfTianWenContent.childCount - 1) / 2 + 1);
            height += Mathf.Abs(_tfTianWenContent.localPosition.y);
            _tfTianWenContent.parent.GetComponent<LayoutElement>().preferredHeight = height;
        }
        if (_tfLiShiContent != null)
        {
            height = _tfLiShiContent.GetComponent<GridLayoutGroup>().cellSize.y * ((_tfLiShiContent.childCount - 1) / 2 + 1);
            height += Mathf.Abs(_tfLiShiContent.localPosition.y);
            _tfLiShiContent.parent.GetComponent<LayoutElement>().preferredHeight = height;
        }

    }
    /// <summary>
    /// Hands every recorded button, together with its config item looked up by the id as a string,
    /// to the config's ResetEntiyTip.
    /// </summary>
    public void ResetTipInfo()
    {
        foreach (int entryId in _entryDic.Keys)
        {
            ConfigUtils.GetConfig<BaiKeEntryConfig>().ResetEntiyTip(_entryDic[entryId], ConfigUtils.GetConfig<BaiKeEntryConfig>().Get(entryId.ToString()));
        }
    }
    public override void Open()
    {
        base.Open();
        if (ParentPage.GetNode<BaiKeTopTitleNode>() != null)
        {
            // Old listeners are removed first; otherwise handlers registered by earlier opens
            // would all run on one click.
            ParentPage.GetNode<BaiKeTopTitleNode>()._backBtn.GetComponent<Button>().onClick.RemoveAllListeners();
            UIUtils.RegisterButton(ParentPage.GetNode<BaiKeTopTitleNode>()._backBtn.name, delegate
            {
                PageManager.Instance.OpenLastPage();
            }, ParentPage.GetNode<BaiKeTopTitleNode>()._backBtn.transform.parent);
        }
        // Tips are refreshed on every open, not only at Init, so the buttons are re-checked
        // against the config each time the list is shown.
        ResetTipInfo();
        AudioManager.Instance.PlayMusic("Wiki");
    }
    /// <summary>
    /// Spawns one entry button under the given grid through the config, records it by id and wires
    /// its click.
    /// </summary>
    private void GenerateEntryPrefab(Transform content, BaiKeEntryConfigItem ei)
    {
        GameObject prefab = ConfigUtils.GetConfig<BaiKeEntryConfig>().InstantiateNewEntry(ei, content);
        // Add throws if two config items share an _entryId.
        _entryDic.Add(ei._entryId, prefab);
        UIUtils.RegisterButton(prefab.name, delegate
        {
            // The status is read at click time, not at build time, so a change to it takes effect
            // without a rebuild.
            if (ei._entryStatus == BaiKeEntryConfigItemStatus.Close)
            {
                PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(3043));
            }
            else
            {
                ParentPage.GetNode<BaiKeEntryInfoNode>().Open();
                ParentPage.GetNode<BaiKeEntryInfoNode>().FillContent(ei);
            }
        }, prefab.transform.parent);
    }
}
