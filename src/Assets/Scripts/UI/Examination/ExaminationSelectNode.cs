/*
 * Drives the exam mode selection screen. On Open it rebinds the shared top title's back button to
 * return to the previous page, then fills in the question count, the wrong-answer badge and the
 * player's hat icon, and starts a coroutine that reads today's and yesterday's energy from a
 * dictionary keyed by date. Each of the four mode buttons sets the test type on the shared
 * ExaminationConfig and builds or checks that mode's question list. If the list is empty it shows
 * a floating tip; otherwise it retitles the page, opens ExaminationInfoNode at question 0 and
 * closes this node.
 */
using System;
using System.Collections;
using Miroza.UI;
using UnityEngine;
using UnityEngine.UI;
using Miroza.Config;

public class ExaminationSelectNode : Node {

    public GameObject _queueTestBtn;
    public GameObject _randomTestBtn;
    public GameObject _errorReviewBtn;
    public GameObject _todayTestBtn;

    public Text _questionCount;
    public Text _yesterdayValue;
    public Text _todayValue;
    public Text _allEnergy;
    public Text _excceedValue;
    public Transform _tipBallImage;

    public override void Init(params object[] args) {
        base.Init(args);
    }

    public override void Open() {
        base.Open();
        InitAllData();

        if (ParentPage.GetNode<ExaminationTopTitleNode>() != null) {
            // Existing click handlers on the back button are removed before registering, so
            // repeated opens of this or other nodes do not leave earlier back actions attached.
            ParentPage.GetNode<ExaminationTopTitleNode>()._backBtn.GetComponent<Button>().onClick.RemoveAllListeners();
            UIUtils.RegisterButton(ParentPage.GetNode<ExaminationTopTitleNode>()._backBtn.name, () => {
                PageManager.Instance.OpenLastPage();
            },ParentPage.GetNode<ExaminationTopTitleNode>()._backBtn.transform.parent);
            ParentPage.GetNode<ExaminationTopTitleNode>()._title.text = LocalizationConfig.Instance.GetStringById(3012);
        }

        AudioManager.Instance.PlayMusic("Exam");
    }
    public void InitAllData() {
        _questionCount.text = LocalizationConfig.Instance.GetStringById(3005, ConfigUtils.GetConfig<ExaminationConfig>().GetActiveCount());
        StartCoroutine(SetScoreVal());
        //SetErrorReviewCount
        ConfigUtils.GetConfig<ExaminationConfig>().ResetInitErrorList();
        int errorCount = ConfigUtils.GetConfig<ExaminationConfig>()._errorReviewList.Count;
        if (errorCount == 0) {
            _errorReviewBtn.transform.FindChild("Tip").gameObject.SetActive(false);
        } else {
            _errorReviewBtn.transform.FindChild("Tip").gameObject.SetActive(true);
            _errorReviewBtn.transform.FindChild("Tip/Value").GetComponent<Text>().text = errorCount + "";
        }
        //SetUserHead
        for (int i = 0; i < _tipBallImage.childCount; i++) {
            _tipBallImage.GetChild(i).gameObject.SetActive(false);
        }
        // The hat index picks one child to show after all have been hidden; it must be below
        // _tipBallImage.childCount or GetChild throws.
        _tipBallImage.GetChild(PlayerInfo.Instance.GetHatIndex()).gameObject.SetActive(true);
        SetClkFunc();
    }
    IEnumerator SetScoreVal() {
        // Waits one frame, so the reads below run after Open has returned.
        yield return null;
        string todayStr = DateTime.Now.ToString("yy-MM-dd");
        string yestodayStr = DateTime.Now.AddDays(-1).ToString("yy-MM-dd");
        // A missing key for today counts as zero energy.
        int allEnergy = CompleteBaiKeExamination.Instance._completeTodaysDic.ContainsKey(todayStr) ? CompleteBaiKeExamination.Instance._completeTodaysDic[todayStr] : 0;
        _allEnergy.text = allEnergy + string.Empty;
        float percent = allEnergy / 1000f;
        percent = Mathf.Clamp(percent, 0, 0.99f);
        // The clamped ratio is formatted with two decimals and the two digits after the separator
        // are taken as a whole percentage. For example, 450 gives 0.45 and then 45; 2000 clamps to
        // 0.99 and gives 99; 0 gives "0.00" and then 0.
        _excceedValue.text = LocalizationConfig.Instance.GetStringById(2003, int.Parse(percent.ToString("F2").Substring(2)));
        if (CompleteBaiKeExamination.Instance._completeTodaysDic.ContainsKey(todayStr)) {
            _todayValue.text = CompleteBaiKeExamination.Instance._completeTodaysDic[todayStr] + string.Empty;
        } else {
            // A day with no entry shows localized text instead of a number.
            _todayValue.text = LocalizationConfig.Instance.GetStringById(3011);
        }
        if (CompleteBaiKeExamination.Instance._completeTodaysDic.ContainsKey(yestodayStr)) {
            _yesterdayValue.text = CompleteBaiKeExamination.Instance._completeTodaysDic[yestodayStr] + string.Empty;
        } else {
            _yesterdayValue.text = LocalizationConfig.Instance.GetStringById(3011);
        }
    }

    void SetClkFunc() {
        UIUtils.RegisterButton(_queueTestBtn.name, () => {
            ConfigUtils.GetConfig<ExaminationConfig>()._questionTestType = ExaminationConfigItemType.Queue;
            // The queue list is rebuilt on every click, so questions are counted at click time
            // rather than at open.
            ConfigUtils.GetConfig<ExaminationConfig>().ResetInitQueueList();
            if (ConfigUtils.GetConfig<ExaminationConfig>()._queueList.Count == 0) {
                PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(3044));
                return;
            }
            ParentPage.GetNode<ExaminationTopTitleNode>()._title.text = LocalizationConfig.Instance.GetStringById(3001);
            ParentPage.GetNode<ExaminationInfoNode>().Open();
            ParentPage.GetNode<ExaminationInfoNode>().ShowQuestionInfo(0, true);
            // The info node is opened and shown question 0 before this node is closed.
            Close(false);
        },_queueTestBtn.transform.parent);
        UIUtils.RegisterButton(_randomTestBtn.name, () => {
            ConfigUtils.GetConfig<ExaminationConfig>()._questionTestType = ExaminationConfigItemType.Random;
            // _lastNo is reset to -1 before the random list is rebuilt.
            ConfigUtils.GetConfig<ExaminationConfig>()._lastNo = - 1;
            ConfigUtils.GetConfig<ExaminationConfig>().ResetInitRandomList();
            if (ConfigUtils.GetConfig<ExaminationConfig>()._randomList.Count == 0) {
                PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(3044));
                return;
            }
            ParentPage.GetNode<ExaminationTopTitleNode>()._title.text = LocalizationConfig.Instance.GetStringById(3002);
            ParentPage.GetNode<ExaminationInfoNode>().Open();
            ParentPage.GetNode<ExaminationInfoNode>().ShowQuestionInfo(0, true);
            Close(false);
        },_randomTestBtn.transform.parent);
        UIUtils.RegisterButton(_errorReviewBtn.name, () => {
            ConfigUtils.GetConfig<ExaminationConfig>()._questionTestType = ExaminationConfigItemType.ErrorReview;
            if (ConfigUtils.GetConfig<ExaminationConfig>()._errorReviewList.Count == 0) {
                PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(3044));
                return;
            }
            ParentPage.GetNode<ExaminationTopTitleNode>()._title.text = LocalizationConfig.Instance.GetStringById(3003);
            ParentPage.GetNode<ExaminationInfoNode>().Open();
            ParentPage.GetNode<ExaminationInfoNode>().ShowQuestionInfo(0, true);
            Close(false);
        },_errorReviewBtn.transform.parent);
        // This button's handlers are cleared before registering so that only the handler below
        // stays attached.
        _todayTestBtn.GetComponent<Button>().onClick.RemoveAllListeners();
        UIUtils.RegisterButton(_todayTestBtn.name, () => {
            // The today test is refused with tip 3063 until ModuleLocalData reports IsFinish.
            if (!ModuleLocalData.Instance.IsFinish) {// if unlock
                PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(3063));
                return;
            }
            string todayStr = DateTime.Now.ToString("yy-MM-dd");
            // Fills _todayList for today's date key, which is checked below. The title and test
            // type are set before that check, so they remain changed when the list turns out
            // empty.
            CompleteBaiKeExamination.Instance.GetTodayList(todayStr);
            ParentPage.GetNode<ExaminationTopTitleNode>()._title.text = LocalizationConfig.Instance.GetStringById(3004);
            ConfigUtils.GetConfig<ExaminationConfig>()._questionTestType = ExaminationConfigItemType.Today;
            if (CompleteBaiKeExamination.Instance._todayList.Count == 0) {
                PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(3044));
                return;
            }
            ParentPage.GetNode<ExaminationInfoNode>().Open();
            ParentPage.GetNode<ExaminationInfoNode>().ShowQuestionInfo(0, true);
            Close(false);
        },_todayTestBtn.transform.parent);
    }
}
