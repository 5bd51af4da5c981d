/*
 * Runs a question-by-question test. ShowQuestionInfo builds a question and its answer buttons from
 * ExaminationConfig, and an answer click calls ShowResult. ShowResult updates the counters and
 * either counts down to the next question through GoToNext or, after the last question, shows
 * GameSuccessNode with Reset and Continue actions. _currentNo, _correctCount, _currentCorrect and
 * _nextCountDown carry progress between these calls, and answerScrollRect holds the current answer
 * area. Init must run before ShowQuestionInfo because it caches the question content.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Miroza.Config;
using Miroza.UI;

public class ExaminationInfoNode : Node
{
    public Text _title;
    public Text _No;
    public ScrollRect _questionScrollRect;
    public GameObject _answerScrollPrefab;
    public Transform _relaEntriesContent;

    public Text _answerAllCount;
    public Text _answerCorrectCount;
    public Text _score;
    public Text _percent;
    public Transform _tipballImg;

    /// <summary>
    /// Points per question counted correct; the score is _correctCount times this, so 7 gives 70.
    /// </summary>
    private int _oneTestScore = 10;

    private CombineTextAndImgToContent _questionContent;
    private CombineTextAndImgToContent _answerContent;
    private GameObject answerScrollRect;

    /// <summary>
    /// Rises only when a question is answered correctly and also serves as the index of the next
    /// question to show.
    /// </summary>
    private int _currentNo;
    private int _correctCount;
    /// <summary>
    /// Stays true only if no wrong answer was given for the current question.
    /// </summary>
    private bool _currentCorrect = false;
    /// <summary>
    /// Remaining seconds before moving to the next question; zero when none is pending.
    /// </summary>
    private int _nextCountDown;

    public override void Init(params object[] args)
    {
        base.Init(args);
        _questionContent = _questionScrollRect.content.GetComponent<CombineTextAndImgToContent>();
    }
    public override void Open()
    {
        base.Open();
        if (ParentPage.GetNode<ExaminationTopTitleNode>() != null)
        {
            // Clearing old listeners leaves one back handler. The handler zeroes the countdown so
            // a later Open does not resume it.
            ParentPage.GetNode<ExaminationTopTitleNode>()._backBtn.GetComponent<Button>().onClick.RemoveAllListeners();
            UIUtils.RegisterButton(ParentPage.GetNode<ExaminationTopTitleNode>()._backBtn.name, delegate
            {
                _nextCountDown = 0;
                BaiKeExaminationHomePage.BaiKeTestQuestionBack(false, 0);
            }, ParentPage.GetNode<ExaminationTopTitleNode>()._backBtn.transform.parent);
        }

        // Unity ends coroutines when their object is deactivated, so a countdown left with seconds
        // remaining is restarted here from the stored value.
        if (answerScrollRect != null && _nextCountDown != 0)
        {
            StartCoroutine(GoToNext(_nextCountDown));
        }
        for (int i = 0; i < _tipballImg.childCount; i++)
        {
            _tipballImg.GetChild(i).gameObject.SetActive(false);
        }
        _tipballImg.GetChild(PlayerInfo.Instance.GetHatIndex()).gameObject.SetActive(true);
    }

    private void ResetAnswerInfo()
    {
        int goalCount = ConfigUtils.GetConfig<ExaminationConfig>().GetQuestionTestCount();
        // The goal is raised to the answered count so the label never shows more answered than the
        // goal.
        if (_currentNo > goalCount)
        {
            goalCount = _currentNo;
        }
        _answerAllCount.text = new Int(_currentNo) + "/" + new Int(goalCount);
        _answerCorrectCount.text = _correctCount.ToString();
        _score.text = (new Int(_correctCount) * new Int(_oneTestScore)).ToString();
        // Percent correct among answered, e.g. 7 of 10 gives 70%. With none answered, 0/0 gives
        // NaN, which the next line replaces with 0%.
        float percent = (float)_correctCount / (float)_currentNo * 100f;
        _percent.text = new Float(percent).ToString("F0") + "%";
        if (_currentNo == 0)
            _percent.text = "0%";
        // The score is shown only in Test mode with the Today question type; every other case
        // shows the percentage.
        if (BaiKeExaminationHomePage._select == BaiKeExaminationHomePage.BaiKeTestShowUI.Test && ConfigUtils.GetConfig<ExaminationConfig>()._questionTestType ==
            ExaminationConfigItemType.Today)
        {
            _score.transform.parent.gameObject.SetActive(true);
            _percent.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            _score.transform.parent.gameObject.SetActive(false);
            _percent.transform.parent.gameObject.SetActive(true);
        }
    }

    private IEnumerator GoToNext(int delaySec)
    {
        // Counts down from delaySec to 1, writing each value to the feedback label before a
        // one-second wait. It then shows question _currentNo, which ShowResult has already
        // advanced.
        for (int i = delaySec; i > 0; i--)
        {
            _nextCountDown = i;
            answerScrollRect.transform.FindChild("Feedback/Correct/NextExam").GetComponent<Text>().text =
                string.Format("{0}秒后进入下一题", _nextCountDown);
            yield return new WaitForSeconds(1.0f);
        }
        HideResult();
        ShowQuestionInfo(_currentNo);
    }

    public void ShowQuestionInfo(int No, bool clear = false)
    {
        _nextCountDown = 0;
        if (clear)
        {
            _currentNo = 0;
            _correctCount = 0;
            _currentCorrect = false;
        }
        // Each new question starts as a first try, so a correct answer counts unless a wrong one
        // comes first.
        _currentCorrect = true;
        ResetAnswerInfo();

        // The title number is one-based, and the No label pads to three digits, so question 7
        // reads No.007.
        _title.text = LocalizationConfig.Instance.GetStringById(3014) + (_currentNo + 1);
        ExaminationConfigItem ei = ConfigUtils.GetConfig<ExaminationConfig>().GetQuestionTestByNo(No);
        _No.text = "No." + ei._questionNo.ToString("000");
        _questionContent.Clear();
        _questionContent.FillContent("Q" + ei._questionId, ei._questionContent, null, false);

        // The answer area is a fresh instance placed inside the question content, with both
        // feedback panels hidden until an answer is chosen.
        answerScrollRect = Instantiate(_answerScrollPrefab);
        answerScrollRect.transform.SetParent(_questionContent.transform);
        answerScrollRect.transform.localScale = Vector3.one;
        answerScrollRect.transform.FindChild("Feedback/Correct").gameObject.SetActive(false);
        answerScrollRect.transform.FindChild("Feedback/Wrong").gameObject.SetActive(false);
        GameObject againBtn = answerScrollRect.transform.FindChild("Feedback/Wrong/AgainBtn").gameObject;
        // The retry button only hides the feedback, leaving the same answers clickable.
        UIUtils.RegisterButton(againBtn.name, delegate
        {
            HideResult();
        }, againBtn.transform.parent);

        _answerContent = answerScrollRect.GetComponent<ScrollRect>().content.GetComponent<CombineTextAndImgToContent>();
        for (int i = 0; i < ei._questionAllAnswer.Count; i++)
        {
            string strAnswer = ei._questionAllAnswer[i];
            // The loop index is copied so each click closure checks its own answer, not the final
            // value of i.
            int answerNo = i;
            _answerContent.FillContent(
                "Answer" + i, strAnswer,
                delegate
                {
                    ShowResult(ConfigUtils.GetConfig<ExaminationConfig>().CheckAnswer(No, answerNo));
                }, true);
        }
        answerScrollRect.SetActive(true);

        // Width is fixed here; the height waits a frame in ResetAnswerArea until the layout has
        // sized the content.
        answerScrollRect.GetComponent<LayoutElement>().preferredWidth = 1300;
        StartCoroutine(ResetAnswerArea());

        // Related entries are rebuilt, and the section stays hidden unless at least one listed id
        // exists in the entry config.
        UIUtils.DestroyChildren(_relaEntriesContent);
        transform.FindChild("RightArea/RelaEntry").gameObject.SetActive(false);
        for (int i = 0; i < ei._relaEntries.Count; i++)
        {
            int entryId = ei._relaEntries[i];
            if (!ConfigUtils.GetConfig<BaiKeEntryConfig>()._items.ContainsKey(entryId.ToString()))
            {
                continue;
            }
            BaiKeEntryConfigItem newEI = ConfigUtils.GetConfig<BaiKeEntryConfig>().Get(entryId.ToString());
            transform.FindChild("RightArea/RelaEntry").gameObject.SetActive(true);
            GameObject prefab = ConfigUtils.GetConfig<BaiKeEntryConfig>().InstantiateNewEntry(newEI, _relaEntriesContent);
            prefab.transform.FindChild("Type/Label").GetComponent<Text>().fontSize = 60;
            prefab.transform.FindChild("Label").GetComponent<Text>().fontSize = 60;
            string originContent = prefab.transform.FindChild("Label").GetComponent<Text>().text;
            // Labels longer than four characters are cut to their first four plus an ellipsis.
            prefab.transform.FindChild("Label").GetComponent<Text>().text = originContent.Length > 4 ?
                originContent.Substring(0, 4) + "..." : originContent;
            UIUtils.RegisterButton(prefab.name, delegate
            {
                // Closed entries show a floating tip; open ones set the info node's level to 3,
                // then open it filled with this entry.
                if (newEI._entryStatus == BaiKeEntryConfigItemStatus.Close)
                {
                    PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(3043));
                }
                else
                {
                    BaiKeEntryInfoNode.level = 3;
                    ParentPage.GetNode<BaiKeEntryInfoNode>().Open();
                    ParentPage.GetNode<BaiKeEntryInfoNode>().FillContent(newEI);
                }
            }, prefab.transform.parent);
        }
    }
    private IEnumerator ResetAnswerArea()
    {
        // Waiting one frame lets the layout size the content first. For example, content 380 high
        // becomes 430, and the 500 floor then applies.
        yield return null;
        float height = answerScrollRect.GetComponent<ScrollRect>().content.sizeDelta.y + 50; //加上间距
        if (height < 500)
        {
            height = 500;   //最小高度
        }
        answerScrollRect.GetComponent<LayoutElement>().preferredHeight = height;
    }

    private void ShowResult(bool isCorrect)
    {
        HideResult();
        // The checked question comes from GetNearQuestionTest, not from the No that
        // ShowQuestionInfo received.
        var ei = ConfigUtils.GetConfig<ExaminationConfig>().GetNearQuestionTest();
        if (isCorrect)
        {
            // Removing the Button components stops further clicks on this question's answers.
            foreach (var btn in answerScrollRect.GetComponent<ScrollRect>().content.GetComponentsInChildren<Button>())
            {
                Destroy(btn);
            }
            // Answer children are named from Index1, so the zero-based standard answer is shifted
            // by one: answer 0 maps to Index1.
            Transform answerTransform = answerScrollRect.GetComponent<ScrollRect>().content.FindChild("Index" + (ei._questionStdAnswer + 1));
            answerTransform.GetComponent<Image>().color = new Color(88f / 255, 190f / 255, 32f / 255);
            answerTransform.FindChild("Text").gameObject.SetActive(false);
            answerTransform.FindChild("Img").gameObject.SetActive(true);

            _currentNo++;
            // Only a first-try correct answer adds to the correct count and removes the question
            // from the error tests.
            if (_currentCorrect)
            {
                _correctCount++;
                CompleteBaiKeExamination.Instance.RemoveErrorTest(ei);
            }
            // Once the answered count reaches the configured total, the run ends with the result
            // dialog instead of a countdown.
            if (_currentNo == ConfigUtils.GetConfig<ExaminationConfig>().GetQuestionTestCount())
            {
                ParentPage.AddNode<GameSuccessNode>(true);

                string resultText = BaiKeExaminationHomePage._select == BaiKeExaminationHomePage.BaiKeTestShowUI.Test && ConfigUtils.GetConfig<ExaminationConfig>()._questionTestType ==
                    ExaminationConfigItemType.Today ? LocalizationConfig.Instance.GetStringById(3017) + " " + _correctCount * _oneTestScore :
                    LocalizationConfig.Instance.GetStringById(3018) + " " + ((float)_correctCount / (float)_currentNo * 100f).ToString("F0") + "%";
                ParentPage.GetNode<GameSuccessNode>().SetAttribute(LocalizationConfig.Instance.GetStringById(3012),
                    BaiKeExaminationHomePage._select != BaiKeExaminationHomePage.BaiKeTestShowUI.BaiKe, LocalizationConfig.Instance.GetStringById(3038), LocalizationConfig.Instance.GetStringById(3015) +
                    "<color=\"" + "90ed23" + "\">" + _currentNo + "</color>", LocalizationConfig.Instance.GetStringById(3016) +
                    "<color=\"" + "2bdef5" + "\">" + _correctCount + "</color>", false, resultText, true);
                // Reset sets _lastNo to -1, reshuffles the question order and restarts at question
                // 0 with cleared progress.
                ParentPage.GetNode<GameSuccessNode>().SetAction("BtnGroup/BtnReset", delegate
                {
                    ParentPage.GetNode<GameSuccessNode>().Close(false);
                    ConfigUtils.GetConfig<ExaminationConfig>()._lastNo = -1;
                    ConfigUtils.GetConfig<ExaminationConfig>().ResetInitRandomList();
                    ShowQuestionInfo(0, true);
                });
                ParentPage.GetNode<GameSuccessNode>().SetAction("BtnGroup/BtnContinue", delegate
                {
                    ParentPage.GetNode<GameSuccessNode>().Close(false);
                    // Continue passes true and the score back to the home page, where the back
                    // button passes false and 0.
                    BaiKeExaminationHomePage.BaiKeTestQuestionBack(true, _correctCount * _oneTestScore);
                });
            }
            else
            {
                answerScrollRect.transform.FindChild("Feedback/Correct").gameObject.SetActive(true);
                StartCoroutine(GoToNext(1));
            }
        }
        else
        {
            // A wrong answer leaves _currentNo unchanged, so the same question stays up but no
            // longer counts as correct.
            _currentCorrect = false;
            answerScrollRect.transform.FindChild("Feedback/Wrong").gameObject.SetActive(true);
            // The hint is a localized string whose id is parsed from _questionTip; int.Parse
            // throws if it is not numeric.
            answerScrollRect.transform.FindChild("Feedback/Wrong/Value").GetComponent<Text>().text =
                LocalizationConfig.Instance.GetStringById(3049, LocalizationConfig.Instance.GetStringById(int.Parse(ei._questionTip))); //参考知识点
            ConfigUtils.GetConfig<ExaminationConfig>().AddToErrorList();
        }
        // Both outcomes record the question as completed and refresh the counters.
        CompleteBaiKeExamination.Instance.AddCompleteTest(ei);
        ei._questionStatus = ExaminationConfigItemStatus.Completed;
        ResetAnswerInfo();
    }

    private void HideResult()
    {
        // Needs answerScrollRect, which exists only after ShowQuestionInfo has run.
        answerScrollRect.transform.FindChild("Feedback/Correct").gameObject.SetActive(false);
        answerScrollRect.transform.FindChild("Feedback/Wrong").gameObject.SetActive(false);
    }
}
