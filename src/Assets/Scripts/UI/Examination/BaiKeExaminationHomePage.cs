/*
 * Hosts the entry-browsing and examination screens as one page whose child nodes are opened and
 * closed to switch between modes. Open adds every node up front. ShowBaiKeTestUI waits one frame,
 * then closes the nodes the chosen mode doesn't use and records that mode in the static _select.
 * When a question run ends, the static BaiKeTestQuestionBack reads _select and the static
 * _instance to restore the layout. In CustomQueue mode it can instead finish the stored step and
 * return to the previous page.
 */
using System.Collections;
using System.Collections.Generic;
using Miroza.UI;
using UnityEngine;
using UnityEngine.UI;
using Miroza.Config;
using Miroza.Tutorial;

public class BaiKeExaminationHomePage : Page {
    public enum BaiKeTestShowUI {
        BaiKe,
        Test,
        Active,
        CustomQueue,
    }

    /// <summary>
    /// Set in Awake and read by the static callbacks. Those callbacks therefore need a page that
    /// has already awoken.
    /// </summary>
    static BaiKeExaminationHomePage _instance;

    /// <summary>
    /// The mode most recently applied by DelayShowBaiKeTestUI. BaiKeTestQuestionBack switches on
    /// it.
    /// </summary>
    public static BaiKeTestShowUI _select;
    /// <summary>
    /// Kept only for CustomQueue, so that a completed run can finish this step later.
    /// </summary>
    private static StepPointConfigItem _currentStep;
    private static bool _disableNextStep;

    void Awake() {
        _instance = this;
    }

    public static BaiKeExaminationHomePage Instance {
        get { return _instance; }
    }

    /// <summary>
    /// The relation is refreshed before the nodes are filled, so the statistics use current counts.
    /// For example, 12 active of 40 items shows those two numbers.
    /// </summary>
    public override void Open() {
        ConfigUtils.GetConfig<BaiKeEntryConfig>().RefreshEntryQuestionRela();
        base.Open();
        AddNode<BaiKeEntryTopNode>();
        AddNode<BaiKeEntryListNode>();
        AddNode<BaiKeEntryInfoNode>();
        AddNode<BaiKeTopTitleNode>();
        AddNode<ExaminationInfoNode>();
        AddNode<ExaminationTopTitleNode>();
        AddNode<ExaminationSelectNode>();
        AddNode<BaiKeActiveEntryNode>();
        
        GetNode<BaiKeEntryTopNode>().FillEntryStatistics(ConfigUtils.GetConfig<BaiKeEntryConfig>().GetActiveCount(),ConfigUtils.GetConfig<BaiKeEntryConfig>()._items.Count);

    }

    /// <summary>
    /// The coroutine runs on PageManager rather than on this page, and the layout changes one frame
    /// later.
    /// </summary>
    public void ShowBaiKeTestUI(BaiKeTestShowUI select, StepPointConfigItem item) {
        PageManager.Instance.StartCoroutine(DelayShowBaiKeTestUI(select, item));
    }

    IEnumerator DelayShowBaiKeTestUI(BaiKeTestShowUI select, StepPointConfigItem item) {
        // Nothing below runs until the next frame, so _select still holds the previous mode until
        // then.
        yield return null;
        _disableNextStep = true;
        switch (select) {
            case BaiKeTestShowUI.BaiKe:
                GetNode<ExaminationInfoNode>().Close(false);
                GetNode<ExaminationTopTitleNode>().Close(false);
                GetNode<ExaminationSelectNode>().Close(false);
                GetNode<BaiKeEntryInfoNode>().Close(false);
                GetNode<BaiKeActiveEntryNode>().Close(false);

                AudioManager.Instance.PlayMusic("Wiki");
                break;
            case BaiKeTestShowUI.Test:
                GetNode<BaiKeEntryTopNode>().Close(false);
                GetNode<BaiKeEntryListNode>().Close(false);
                GetNode<BaiKeEntryInfoNode>().Close(false);
                GetNode<BaiKeTopTitleNode>().Close(false);
                GetNode<ExaminationInfoNode>().Close(false);
                GetNode<BaiKeActiveEntryNode>().Close(false);

                AudioManager.Instance.PlayMusic("Exam");
                break;
            // Active and CustomQueue read item.param, so item must be non-null for them. The BaiKe
            // and Test cases ignore item.
            case BaiKeTestShowUI.Active:
                GetNode<ExaminationInfoNode>().Close(false);
                GetNode<ExaminationSelectNode>().Close(false);
                GetNode<BaiKeEntryInfoNode>().Close(false);
                GetNode<BaiKeEntryTopNode>().Close(false);
                GetNode<BaiKeEntryListNode>().Close(false);
                GetNode<BaiKeEntryInfoNode>().Close(false);
                GetNode<ExaminationTopTitleNode>().Close(false);
                GetNode<ExaminationInfoNode>().Close(false);
                GetNode<BaiKeTopTitleNode>().Open();
                GetNode<BaiKeActiveEntryNode>().Open();
                GetNode<BaiKeActiveEntryNode>().ShowActives(item.param);
                break;
            case BaiKeTestShowUI.CustomQueue:
                _currentStep = item;
                // _disableNextStep stays true only when every question in the list is Completed,
                // which includes an empty list. Any other status sets it false.
                List<ExaminationConfigItem> list = ConfigUtils.GetConfig<ExaminationConfig>().GetRelaTestQuestionConfigItemByIds(item.param);
                foreach (ExaminationConfigItem test in list) {
                    if (test._questionStatus != ExaminationConfigItemStatus.Completed) {
                        _disableNextStep = false;
                        break;
                    }
                }
                GoToCustomQueueTest(list);

                break;
        }
        // Assigned after the switch, so the callback later sees the mode that was actually laid
        // out.
        _select = select;
    }

    /// <summary>
    /// Shows only the exam title and info nodes. It puts the config into Queue mode with the given
    /// list as its queue, then shows that list's first question.
    /// </summary>
    public void GoToCustomQueueTest(List<ExaminationConfigItem> list) {
        GetNode<BaiKeEntryInfoNode>().Close(false);
        GetNode<BaiKeEntryTopNode>().Close(false);
        GetNode<BaiKeEntryListNode>().Close(false);
        GetNode<BaiKeTopTitleNode>().Close(false);
        GetNode<BaiKeActiveEntryNode>().Close(false);

        GetNode<ExaminationSelectNode>().Close(false);
        GetNode<ExaminationTopTitleNode>().Open();
        GetNode<ExaminationInfoNode>().Open();
        ConfigUtils.GetConfig<ExaminationConfig>()._questionTestType = ExaminationConfigItemType.Queue;
        ConfigUtils.GetConfig<ExaminationConfig>()._queueList.Clear();
        ConfigUtils.GetConfig<ExaminationConfig>()._queueList = list;
        // Index 0 is the first entry of the list just installed in _queueList.
        GetNode<ExaminationInfoNode>().ShowQuestionInfo(0, true);
    }

    /// <summary>
    /// Scores are recorded only when isComplete is true. After that, the relation is refreshed so
    /// the restored nodes reflect the new state.
    /// </summary>
    public static void BaiKeTestQuestionBack(bool isComplete, int score ) {
        if (isComplete) {
            CompleteTestQuestionConfigItems(score);
        }
        ConfigUtils.GetConfig<BaiKeEntryConfig>().RefreshEntryQuestionRela();
        // Active has no case here, so returning from a run in that mode leaves the layout
        // unchanged.
        switch (_select) {
            case BaiKeTestShowUI.BaiKe:
                _instance.GetNode<ExaminationInfoNode>().Close(false);
                _instance.GetNode<ExaminationTopTitleNode>().Close(false);
                _instance.GetNode<ExaminationSelectNode>().Close(false);
                _instance.GetNode<BaiKeEntryInfoNode>().Close(false);
                _instance.GetNode<BaiKeEntryTopNode>().Open();
                _instance.GetNode<BaiKeTopTitleNode>().Open();
                _instance.GetNode<BaiKeEntryListNode>().Close(false);
                _instance.GetNode<BaiKeEntryInfoNode>().Refresh();
                _instance.GetNode<BaiKeEntryInfoNode>().Open();
                break;
            case BaiKeTestShowUI.Test:
                _instance.GetNode<BaiKeEntryTopNode>().Close(false);
                _instance.GetNode<BaiKeEntryListNode>().Close(false);
                _instance.GetNode<BaiKeTopTitleNode>().Close(false);
                _instance.GetNode<BaiKeEntryInfoNode>().Close(false);
                _instance.GetNode<ExaminationInfoNode>().Close(false);
                _instance.GetNode<ExaminationTopTitleNode>().Open();
                _instance.GetNode<ExaminationSelectNode>().Open();
                break;
            // Only this branch doesn't use _instance. It reports the step through ModuleController
            // and reopens the last page.
            case BaiKeTestShowUI.CustomQueue:
                if (isComplete) {
                    ModuleController.Instance.FinishStepByOtherPage(_currentStep);
                }
                PageManager.Instance.OpenLastPage();
                // The tutorial starts only until the local flag says it has finished, with
                // FinishExamTutorial passed to StartTutorial.
                if (!ModuleLocalData.Instance.IsFinishExamTutorial) {
                    ModulePage.Instance.ModuleTitleNode._hasExamActive = true;
                    TutorialManager.Instance.StartTutorial("App/exam", ModuleLocalData.Instance.FinishExamTutorial);
                }
                break;
        }
    }

    /// <summary>
    /// Only the Today type stores a score. Queue, Random and ErrorReview do nothing here.
    /// </summary>
    static void CompleteTestQuestionConfigItems(int score) {
        switch (ConfigUtils.GetConfig<ExaminationConfig>()._questionTestType) {
            case ExaminationConfigItemType.Queue:
                break;
            case ExaminationConfigItemType.Random:
                break;
            case ExaminationConfigItemType.ErrorReview:
                break;
            case ExaminationConfigItemType.Today:
                CompleteBaiKeExamination.Instance.AddCompleteToday(score);
                break;
        }
    }

    public override void Refresh() {
        base.Refresh();
    }

    public override void Close() {
        base.Close();
    }
}
