/*
 * Shows one wiki entry's text, its related entries and a shortcut to its related exam questions.
 * The static level records where the view was entered from. It decides the layout, either a narrow
 * text area beside the related panel or a wide text area alone, and where the shared back button
 * leads. FillContent redraws everything for an entry and stores it in _lastEi, which Refresh
 * redraws and the level-2 back action returns to. Tapping a related entry sets level 2 and calls
 * FillContent again.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using Prototype.UnityPaint;
using Pvr_UnitySDKAPI;
using UnityEngine;
using UnityEngine.UI;
using Miroza.Config;
using Miroza.Module.Palette;
using Miroza.Tutorial;
using Miroza.UI;
using Miroza.Util;
public class BaiKeEntryInfoNode : Node
{
    public ScrollRect _scrollRect;
    public Text _Name;
    public Text _No;
    public Transform _relaContent;
    public GameObject _relaQuestionBtn;
    public GameObject _relaQuestionTip;
    public Transform _tipballImg;
    /// <summary>
    /// Captured in Init and restored by the default layout after the wide layouts have zeroed the
    /// position.
    /// </summary>
    private static Vector2 _orginAnchorPosition;
    private BaiKeEntryConfigItem _lastEi; //page跳转使用
    //level : 1是百科，2是从其他词条进入的，3是从考试进入的，4是从激活界面进入的
    public static int level = 1;

    public override void Init(params object[] args)
    {
        base.Init(args);
        _orginAnchorPosition = transform.FindChild("LeftArea").GetComponent<RectTransform>().anchoredPosition;
        level = 1;
    }

    public override void Refresh()
    {
        base.Refresh();
        // An entry id of 0 counts as no entry shown yet.
        if (_lastEi != null && _lastEi._entryId != 0)
        {
            FillContent(_lastEi);
        }
    }

    public override void Open()
    {
        base.Open();
        for (int i = 0; i < _tipballImg.childCount; i++)
        {
            _tipballImg.GetChild(i).gameObject.SetActive(false);
        }
        // Only the tip ball at the player's hat index stays visible, so that index must be below
        // the child count.
        _tipballImg.GetChild(PlayerInfo.Instance.GetHatIndex()).gameObject.SetActive(true);
    }

    public void FillContent(BaiKeEntryConfigItem ei)
    {
        // Closes the exam and list nodes and leaves the wiki title bar open with this view.
        ParentPage.GetNode<ExaminationInfoNode>().Close(false);
        ParentPage.GetNode<ExaminationTopTitleNode>().Close(false);
        ParentPage.GetNode<BaiKeTopTitleNode>().Open();
        ParentPage.GetNode<BaiKeEntryListNode>().Close(false);
        ParentPage.GetNode<BaiKeEntryTopNode>().Close(false);
        Transform scrollContent = _scrollRect.content;
        // Clears the earlier entry's handler, so the button does nothing when this entry has no
        // related questions.
        _relaQuestionBtn.GetComponent<Button>().onClick.RemoveAllListeners();
        _Name.text = ei._entryName;
        _No.text = "No."+ei._entryNo.ToString("000");
        // Levels 2 to 4 share the wide layout, with the text area spanning 10% to 90% and no right
        // panel. They differ only in where back leads.
        if (level == 4)//从激活界面进入
        {
            transform.FindChild("RightArea").gameObject.SetActive(false);
            transform.FindChild("LeftArea").GetComponent<RectTransform>().anchorMin = new Vector2(.1f, 0f);
            transform.FindChild("LeftArea").GetComponent<RectTransform>().anchorMax = new Vector2(.9f, 1f);
            transform.FindChild("LeftArea").GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            ParentPage.GetNode<BaiKeTopTitleNode>()._backBtn.GetComponent<Button>().onClick.RemoveAllListeners();
            // Back reopens the unlocked-entries list, whose Open may itself go back if no cards
            // remain.
            UIUtils.RegisterButton(ParentPage.GetNode<BaiKeTopTitleNode>()._backBtn.name, delegate
            {
                level = 1;
                ParentPage.GetNode<BaiKeTopTitleNode>().Open();
                ParentPage.GetNode<BaiKeEntryInfoNode>().Close(false);
                ParentPage.GetNode<BaiKeActiveEntryNode>().Open();
            }, ParentPage.GetNode<BaiKeTopTitleNode>()._backBtn.transform.parent);
        }
        else if (level == 3)//从考试进入
        {
            transform.FindChild("RightArea").gameObject.SetActive(false);
            transform.FindChild("LeftArea").GetComponent<RectTransform>().anchorMin = new Vector2(.1f,0f);
            transform.FindChild("LeftArea").GetComponent<RectTransform>().anchorMax = new Vector2(.9f,1f);
            transform.FindChild("LeftArea").GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            ParentPage.GetNode<BaiKeTopTitleNode>()._backBtn.GetComponent<Button>().onClick.RemoveAllListeners();
            // Back closes the wiki nodes and reopens the exam info view.
            UIUtils.RegisterButton(ParentPage.GetNode<BaiKeTopTitleNode>()._backBtn.name, delegate
            {
                level = 1;
                ParentPage.GetNode<BaiKeEntryTopNode>().Close(false);
                ParentPage.GetNode<BaiKeEntryListNode>().Close(false);
                ParentPage.GetNode<BaiKeTopTitleNode>().Close(false);
                ParentPage.GetNode<BaiKeEntryInfoNode>().Close(false);
                ParentPage.GetNode<ExaminationSelectNode>().Close(false);
                ParentPage.GetNode<ExaminationTopTitleNode>().Open();
                ParentPage.GetNode<ExaminationInfoNode>().Open();
            }, ParentPage.GetNode<BaiKeTopTitleNode>()._backBtn.transform.parent);
        }
        else if(level == 2)//从其他词条进入
        {
            transform.FindChild("RightArea").gameObject.SetActive(false);
            transform.FindChild("LeftArea").GetComponent<RectTransform>().anchorMin = new Vector2(.1f, 0f);
            transform.FindChild("LeftArea").GetComponent<RectTransform>().anchorMax = new Vector2(.9f, 1f);
            transform.FindChild("LeftArea").GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            // Captured before _lastEi is overwritten at the end, so back shows the entry viewed
            // before this one. Level 1 gives that entry the default layout, so only one step is
            // undone.
            BaiKeEntryConfigItem tempEI = _lastEi;
            ParentPage.GetNode<BaiKeTopTitleNode>()._backBtn.GetComponent<Button>().onClick.RemoveAllListeners();
            UIUtils.RegisterButton(ParentPage.GetNode<BaiKeTopTitleNode>()._backBtn.name, delegate
            {
                level = 1;
                FillContent(tempEI);
            }, ParentPage.GetNode<BaiKeTopTitleNode>()._backBtn.transform.parent);
        }
        else//点条目进来的
        {
            // Default layout: text area from 5% to 70% at its original position, related panel on
            // the right; back returns to the entry list.
            transform.FindChild("RightArea").gameObject.SetActive(true);
            transform.FindChild("LeftArea").GetComponent<RectTransform>().anchorMin = new Vector2(.05f, 0f);
            transform.FindChild("LeftArea").GetComponent<RectTransform>().anchorMax = new Vector2(.7f, 1f);
            transform.FindChild("LeftArea").GetComponent<RectTransform>().anchoredPosition = _orginAnchorPosition;
            ParentPage.GetNode<BaiKeTopTitleNode>()._backBtn.GetComponent<Button>().onClick.RemoveAllListeners();
            UIUtils.RegisterButton(ParentPage.GetNode<BaiKeTopTitleNode>()._backBtn.name, delegate
            {
                ParentPage.GetNode<ExaminationInfoNode>().Close(false);
                ParentPage.GetNode<ExaminationTopTitleNode>().Close(false);
                ParentPage.GetNode<ExaminationSelectNode>().Close(false);
                ParentPage.GetNode<BaiKeEntryInfoNode>().Close(false);
                ParentPage.GetNode<BaiKeEntryTopNode>().Open();
                ParentPage.GetNode<BaiKeTopTitleNode>().Open();
                ParentPage.GetNode<BaiKeEntryListNode>().Open();
            }, ParentPage.GetNode<BaiKeTopTitleNode>()._backBtn.transform.parent);
        }

        _relaQuestionTip.SetActive(false);
        transform.FindChild("RightArea/RelaTest").gameObject.SetActive(true);
        // The related-test section is hidden when no question lists this entry; otherwise a tip
        // shows until the entry is Completed.
        if (ConfigUtils.GetConfig<ExaminationConfig>().GetRelaTestQuestionConfigItemByEntryId(ei._entryId).Count==0)
        {
            transform.FindChild("RightArea/RelaTest").gameObject.SetActive(false);
        }
        else
        {
            if (ei._entryStatus != BaiKeEntryConfigItemStatus.Completed)
            {
                _relaQuestionTip.SetActive(true);
            }
            int eID = ei._entryId;
            UIUtils.RegisterButton(_relaQuestionBtn.name, delegate
            {
                // The question list is looked up again at tap time from the captured id.
                BaiKeExaminationHomePage.Instance.GoToCustomQueueTest(ConfigUtils.GetConfig<ExaminationConfig>().GetRelaTestQuestionConfigItemByEntryId(eID));
            }, _relaQuestionBtn.transform.parent);
        }

        CombineTextAndImgToContent content = scrollContent.GetComponent<CombineTextAndImgToContent>();
        UIUtils.DestroyChildren(content.transform);
        content.FillContent("Entry"+ei._entryId.ToString(), ei._entryContent, null, false);
        
        UIUtils.DestroyChildren(_relaContent);
        transform.FindChild("RightArea/RelaEntry").gameObject.SetActive(false);
        for (int i = 0; i < ei._entryRelaEntries.Count; i++)
        {
            int eID = ei._entryRelaEntries[i];
            BaiKeEntryConfigItem newEI = null;
            // Ids missing from BaiKeEntryConfig are skipped, and the section header shows only
            // once a card is built.
            if (!ConfigUtils.GetConfig<BaiKeEntryConfig>()._items.ContainsKey(eID.ToString()))continue;
            newEI = ConfigUtils.GetConfig<BaiKeEntryConfig>().Get(eID.ToString()); 
            
            transform.FindChild("RightArea/RelaEntry").gameObject.SetActive(true);
            GameObject go = ConfigUtils.GetConfig<BaiKeEntryConfig>().InstantiateNewEntry(newEI, _relaContent);
            go.transform.FindChild("Type/Label").GetComponent<Text>().fontSize = 60;
            go.transform.FindChild("Label").GetComponent<Text>().fontSize = 60;
            string tempContentStr = go.transform.FindChild("Label").GetComponent<Text>().text;
            // Labels longer than four characters are cut to four characters plus "...", so a
            // six-character name loses its last two characters.
            go.transform.FindChild("Label").GetComponent<Text>().text = tempContentStr.Length>4 ? tempContentStr.Substring(0, 4)+"..." : tempContentStr;

            UIUtils.RegisterButton(go.name, delegate
            {
                // A hidden entry only shows a floating tip; any other entry reopens this view at
                // level 2.
                if (newEI._entryStatus == BaiKeEntryConfigItemStatus.Hiding)
                {
                    PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip,
                        LocalizationConfig.Instance.GetStringById(3043), null);
                }
                else
                {
                    level = 2;
                    FillContent(newEI);
                }
            }, go.transform.parent);
        }

        // When neither section has content, the wide layout is forced, even at level 1.
        if (!transform.FindChild("RightArea/RelaEntry").gameObject.activeSelf && !transform.FindChild("RightArea/RelaTest").gameObject.activeSelf)
        {
            transform.FindChild("RightArea").gameObject.SetActive(false);
            transform.FindChild("LeftArea").GetComponent<RectTransform>().anchorMin = new Vector2(.1f, 0f);
            transform.FindChild("LeftArea").GetComponent<RectTransform>().anchorMax = new Vector2(.9f, 1f);
            transform.FindChild("LeftArea").GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        }

        // Must come last, because the level-2 back action above captured the previous value.
        _lastEi = ei;
    }
}
