/*
 * Shows cards for wiki entries that were just unlocked. ShowActives marks the listed entries
 * Enabled, builds one card per entry and reports them to CompleteBaiKeExamination. Tapping a card
 * opens BaiKeEntryInfoNode at level 4 and removes that card. When that view's back button reopens
 * this node, Open returns to the previous page once no cards remain.
 */
using DG.Tweening;
using Prototype.UnityPaint;
using UnityEngine;
using UnityEngine.UI;
using Miroza.Config;
using Miroza.Module.Palette;
using Miroza.Tutorial;
using Miroza.UI;
using Miroza.Util;
using System.Collections.Generic;

public class BaiKeActiveEntryNode : Node
{
    public ScrollRect _scrollRect;
    public GameObject _displayPrefab;
    public Sprite[] _spriteAry;
    private List<BaiKeEntryConfigItem> _activeList = new List<BaiKeEntryConfigItem>();
    private bool autoBackAble = false; //自动返回的选项，当出现更新列表并加入到百科中立马返回上一级界面，一旦没有新加入的词条，则停留在当前页面

    public override void Init(params object[] args)
    {
        base.Init(args);
    }

    public override void Open()
    {
        base.Open();
        
        ParentPage.GetNode<BaiKeTopTitleNode>()._backBtn.GetComponent<Button>().onClick.RemoveAllListeners();
        // Replaces the shared back button's action: going back also starts the wiki tutorial if it
        // is unfinished.
        UIUtils.RegisterButton(ParentPage.GetNode<BaiKeTopTitleNode>()._backBtn.name, delegate
        {
            PageManager.Instance.OpenLastPage();
            if (!ModuleLocalData.Instance.IsFinishWikiTutorial)
            {
                ModulePage.Instance.ModuleTitleNode._hasEntryActive = true;
                TutorialManager.Instance.StartTutorial("App/baike", ModuleLocalData.Instance.FinishWikiTutorial);
            }
        }, ParentPage.GetNode<BaiKeTopTitleNode>()._backBtn.transform.parent);

        if (autoBackAble)//没有激活词条时会自动返回，以保证玩家不会停留在空空的百科页面
        {
            // autoBackAble is true only after a card was tapped, so a freshly shown empty list
            // does not bounce back.
            if (_scrollRect.content.childCount == 0)
            {
                PageManager.Instance.OpenLastPage();
                if (!ModuleLocalData.Instance.IsFinishWikiTutorial)
                {
                    ModulePage.Instance.ModuleTitleNode._hasEntryActive = true;
                    TutorialManager.Instance.StartTutorial("App/baike", ModuleLocalData.Instance.FinishWikiTutorial);
                }
            }
        }
    }

    public override void Close(bool destroy = false)
    {
        base.Close(destroy);
        // The card handler sets autoBackAble only after calling Close, because this line resets
        // it.
        autoBackAble = false;
    }

    /// <summary>
    /// Ids are '|'-separated and blanks are skipped; each entry is set Enabled before its card is
    /// built.
    /// </summary>
    public void ShowActives(string idStr)
    {
        autoBackAble = false;
        _activeList.Clear();
        string[] arr = idStr.Split('|');
        foreach (var s in arr)
        {
            if (string.IsNullOrEmpty(s.Trim()))continue;
            _activeList.Add(ConfigUtils.GetConfig<BaiKeEntryConfig>().Get(s));
            ConfigUtils.GetConfig<BaiKeEntryConfig>().Get(s)._entryStatus = BaiKeEntryConfigItemStatus.Enabled;
        }
        RefreshNewActive();
        CompleteBaiKeExamination.Instance.AddActiveEntry(_activeList);
    }

    private void RefreshNewActive()
    {
        UIUtils.DestroyChildren(_scrollRect.content);
        for (int i = 0; i < _activeList.Count; i++)
        {
            BaiKeEntryConfigItem ei = _activeList[i];
            GameObject go = Instantiate(_displayPrefab);
            // The card is named by its entry id, the name its button is registered under. Entry 7
            // shows "No.007", and _entryType indexes _spriteAry, so that array must cover every
            // type.
            go.name = ei._entryId.ToString();
            go.transform.FindChild("Title/No").GetComponent<Text>().text = "No."+ei._entryNo.ToString("000");
            go.transform.FindChild("EntryContent").GetComponent<Image>().sprite = _spriteAry[ei._entryType];//这里是关键
            
            go.transform.FindChild("EntryContent/Text").GetComponent<Text>().text = ei._entryName;
            go.transform.SetParent(_scrollRect.content);
            go.transform.localScale = Vector3.one;
            go.SetActive(true);
            
            // ei and go are per-iteration locals, so each handler acts on its own card.
            UIUtils.RegisterButton(go.name, delegate
            {
                BaiKeEntryInfoNode.level = 4;
                ParentPage.GetNode<BaiKeEntryInfoNode>().Open();
                Close(false);
                ParentPage.GetNode<BaiKeEntryInfoNode>().FillContent(ei);
                Destroy(go);
                autoBackAble = true;
            }, go.transform.parent);
        }
    }
}
