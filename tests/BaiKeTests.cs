/*
 * Drives the game's wiki and quiz page in-process through a Player: each test starts the game on a
 * save folder, optionally seeded with save JSON, clicks UI paths and checks texts, prompts, music
 * and the JSON written back. Start writes the seed before the game starts so the game loads it.
 * Open and Module then bring the player to the wiki/quiz page or to the module hub. The expected
 * numbers come from the shipped configs: for example, entries 1 and 2 unlocked give "2/6" and
 * three unlocked questions. Each test ends with GameRun.NoExceptions so an exception logged by the
 * game fails it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Miroza.Config;
using Miroza.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityPlayer;
using Xunit;
using Mode = BaiKeExaminationHomePage.BaiKeTestShowUI;

public class BaiKeTests
{
    /// <summary>
    /// Same "yy-MM-dd" form as the day keys in the save's completeTodays and in _todayTestInfo; it
    /// is read once, when the class is first used.
    /// </summary>
    static readonly string Today = DateTime.Now.ToString("yy-MM-dd");

    /// <summary>
    /// The seed must be on disk before GameRun.Start, which resets the game's statics and starts it
    /// on dir. With save null nothing is written, so a reused folder keeps what an earlier run
    /// saved (B9 relies on this).
    /// </summary>
    static Player Start(string dir, string save = null)
    {
        if (save != null)
            File.WriteAllText(Path.Combine(dir, "CompleteBaiKeExamination.json"), save);
        return GameRun.Start(dir);
    }

    /// <summary>
    /// A null dir gives a fresh folder. The page is shown in the given mode with a step carrying
    /// only param, and five frames let its UI build before anything is asserted.
    /// </summary>
    static Player Open(Mode mode, string save = null, string param = null, string dir = null)
    {
        Player p = Start(dir ?? GameRun.NewSaveDir(), save);
        PageManager.Instance.OpenPage<BaiKeExaminationHomePage>();
        BaiKeExaminationHomePage.Instance.ShowBaiKeTestUI(mode, new StepPointConfigItem { param = param });
        p.Frames(5);
        return p;
    }

    /// <summary>
    /// The first Continue only opens the login panel; after the phone is confirmed, the second
    /// Continue loads the Module scene, and the 3 s wait covers that load.
    /// </summary>
    static Player Module(string dir)
    {
        Player p = Start(dir);
        p.Do("click LoginPage/Continue");
        p.Do("type LoginPanel/Phone 13800000000");
        p.Do("click LoginPanel/Confirm");
        p.Do("click LoginPage/Continue");
        p.Wait(3f);
        Assert.IsType<ModulePage>(PageManager.Instance.CurrentPage);
        return p;
    }

    /// <summary>
    /// Asserting first turns a missing path into a failure carrying the player's own error text
    /// rather than a NullReferenceException on GetComponent.
    /// </summary>
    static string Text(Player p, string path)
    {
        GameObject go = p.Find(path, out string error);
        Assert.True(go != null, error);
        return go.GetComponent<Text>().text;
    }

    /// <summary>
    /// Only checks that Find returns an object; the reason for a miss is dropped, so it also serves
    /// for asserting absence.
    /// </summary>
    static bool Shown(Player p, string path)
    {
        return p.Find(path, out string error) != null;
    }

    static string Saved(string dir)
    {
        return File.ReadAllText(Path.Combine(dir, "CompleteBaiKeExamination.json"));
    }

    /// <summary>
    /// The 1.2 s wait outlasts the one-second move to the next question after a right answer, so
    /// each click lands on a new question. It only scores as right where option 1 is the answer, as
    /// it is for the questions these seeds unlock.
    /// </summary>
    static void AnswerAllFirst(Player p, int count)
    {
        for (int i = 0; i < count; i++)
        {
            p.Do("click Index1");
            p.Wait(1.2f);
        }
    }

    [Fact]
    public void B1_WikiHomeShowsProgressCategoriesAndSaysALockedEntryIsLocked()
    {
        // activeEntries is a comma-terminated id list; two of the six entries unlocked gives
        // "2/6".
        Player p = Open(Mode.BaiKe, "{\"activeEntries\":\"1,2,\"}");
        Assert.Equal("2/6", Text(p, "BaiKeEntryTopNode/Count"));
        Assert.Equal("Physics", Text(p, "physicsEntryContent/Title/Text"));
        Assert.Equal("Other", Text(p, "otherEntryContent/Title/Text"));
        Assert.True(Shown(p, "chemistryEntryContent/EntryContent/Entry3/Lock"));
        // A locked entry only raises a prompt: no detail node opens.
        p.Do("click chemistryEntryContent/EntryContent/Entry3");
        Assert.Equal("This entry is not unlocked yet", PromptManager.Instance.LastMessage);
        Assert.False(Shown(p, "BaiKeEntryInfoNode"));
        Assert.Equal("Wiki", AudioManager.Instance.CurrentMusic);
        GameRun.NoExceptions();
    }

    [Fact]
    public void B2_EntryDetailShowsContentRelatedEntriesAndTestAndGoesBackByLevel()
    {
        // Opening entry 1 fills the left area with its number, text and image and lists related
        // entries and a related test.
        Player p = Open(Mode.BaiKe, "{\"activeEntries\":\"1,2,\"}");
        p.Do("click physicsEntryContent/EntryContent/Entry1");
        Assert.Equal("Inertia", Text(p, "LeftArea/Name"));
        Assert.Equal("No.001", Text(p, "LeftArea/No"));
        Assert.StartsWith("Things keep moving", Text(p, "LeftArea/Scroll/Content/TextEntry1"));
        Assert.True(Shown(p, "LeftArea/Scroll/Content/ImgEntry1"));
        // The related-entry label is shortened ("Grav...") while the detail of the same entry
        // shows the full name.
        Assert.Equal("Grav...", Text(p, "RelaEntry/Content/Entry2/Label"));
        Assert.True(Shown(p, "RelaTest/Test/Tip"));
        p.Do("click RelaEntry/Content/Entry2");
        Assert.Equal("Gravity", Text(p, "LeftArea/Name"));
        // Back goes up one level at a time: Gravity back to Inertia, the test back to Inertia,
        // then Inertia back to the entry list.
        p.Do("click BaiKeTopTitleNode/Back");
        Assert.Equal("Inertia", Text(p, "LeftArea/Name"));
        p.Do("click RelaTest/Test");
        Assert.Equal("No.001", Text(p, "ExaminationInfoNode/No"));
        p.Do("click ExaminationTopTitleNode/Back");
        Assert.Equal("Inertia", Text(p, "LeftArea/Name"));
        p.Do("click BaiKeTopTitleNode/Back");
        Assert.True(Shown(p, "physicsEntryContent/EntryContent/Entry1"));
        Assert.False(Shown(p, "BaiKeEntryInfoNode"));
        GameRun.NoExceptions();
    }

    [Fact]
    public void B3_WikiStepUnlocksAndSavesItsEntriesAsCardsAndLeavesWhenTheyAreRead()
    {
        string dir = GameRun.NewSaveDir();
        Player p = Module(dir);
        // Param "1|6" is pipe-separated, while the save stores the same ids comma-terminated as
        // "1,6,".
        ModuleController.Instance.OpenWikiTestPage(Mode.Active, new StepPointConfigItem { param = "1|6" });
        p.Frames(5);
        Assert.Contains("\"activeEntries\":\"1,6,\"", Saved(dir));
        Assert.Equal("No.006", Text(p, "Scroll/Content/6/Title/No"));
        Assert.Equal("Roller coaster", Text(p, "Scroll/Content/6/EntryContent/Text"));
        // The card's background sprite name ends in "Type0".
        Assert.EndsWith("Type0", p.Find("Scroll/Content/6/EntryContent", out _).GetComponent<Image>().sprite.name);
        p.Do("click Scroll/Content/1");
        Assert.Equal("Inertia", Text(p, "LeftArea/Name"));
        // An entry opened from a step card shows no right area (no related entries or test).
        Assert.False(Shown(p, "BaiKeEntryInfoNode/RightArea"));
        p.Do("click BaiKeTopTitleNode/Back");
        // A read card leaves the list on the way back; once the last one is read, back returns to
        // the module hub with the new-entry flag set.
        Assert.False(Shown(p, "Scroll/Content/1"));
        p.Do("click Scroll/Content/6");
        p.Do("click BaiKeTopTitleNode/Back");
        Assert.IsType<ModulePage>(PageManager.Instance.CurrentPage);
        Assert.True(ModulePage.Instance.ModuleTitleNode._hasEntryActive);
        GameRun.NoExceptions();
    }

    [Fact]
    public void B4_ExamHomeShowsDailyScoresExceedAndErrorBadge()
    {
        string yesterday = DateTime.Now.AddDays(-1).ToString("yy-MM-dd");
        // completeTodays holds "day,score" pairs, each ended by "|"; today's 70 fills both Today
        // and Energy and yesterday's 40 fills Yesterday. errorTests "2," gives a badge of 1.
        Player p = Open(Mode.Test, "{\"activeEntries\":\"1,2,\",\"errorTests\":\"2,\",\"completeTodays\":\"" + yesterday + ",40|" + Today + ",70|\"}");
        Assert.Equal("Quiz", Text(p, "ExaminationTopTitleNode/Title"));
        Assert.Equal("Questions unlocked: 3", Text(p, "ExaminationSelectNode/QuestionCount"));
        Assert.Equal("70", Text(p, "ExaminationSelectNode/Energy"));
        Assert.Equal("Better than 7% of players", Text(p, "ExaminationSelectNode/Exceed"));
        Assert.Equal("70", Text(p, "ExaminationSelectNode/Today"));
        Assert.Equal("40", Text(p, "ExaminationSelectNode/Yesterday"));
        Assert.Equal("1", Text(p, "ErrorReview/Tip/Value"));
        Assert.Equal("Exam", AudioManager.Instance.CurrentMusic);
        GameRun.NoExceptions();
    }

    [Fact]
    public void B5_QuizModesStartOrSayWhyNot()
    {
        // With no save, nothing is unlocked: in-order quiz has no questions, and the daily test
        // also needs the board finished (ModuleLocalData.IsFinish).
        Player p = Open(Mode.Test);
        p.Do("click Modes/Queue");
        Assert.Equal("No questions here yet", PromptManager.Instance.LastMessage);
        p.Do("click Modes/Today");
        Assert.Equal("Finish the board to unlock the daily test", PromptManager.Instance.LastMessage);
        Assert.False(Shown(p, "ExaminationInfoNode"));

        p = Open(Mode.Test, "{\"activeEntries\":\"1,2,\",\"errorTests\":\"2,\"}");
        p.Do("click Modes/ErrorReview");
        Assert.Equal("Mistakes review", Text(p, "ExaminationTopTitleNode/Title"));
        Assert.Equal("No.002", Text(p, "ExaminationInfoNode/No"));
        p.Do("click ExaminationTopTitleNode/Back");
        p.Do("click Modes/Random");
        Assert.Equal("Random", Text(p, "ExaminationTopTitleNode/Title"));
        // Random asks all three unlocked questions, starting at 0 answered.
        Assert.Equal("0/3", Text(p, "Stats/All"));
        ModuleLocalData.Instance.IsFinish = true;
        p.Do("click ExaminationTopTitleNode/Back");
        p.Do("click Modes/Today");
        Assert.Equal("Daily test", Text(p, "ExaminationTopTitleNode/Title"));
        // _todayTestInfo is "day|ids", with a comma-terminated id list.
        string todayInfo = CompleteBaiKeExamination.Instance._todayTestInfo;
        Assert.StartsWith(Today + "|", todayInfo);
        // RemoveEmptyEntries drops the empty piece after the trailing comma, so "1,2,3," counts 3.
        Assert.Equal(3, todayInfo.Split('|')[1].Split(',', StringSplitOptions.RemoveEmptyEntries).Length);
        p.Do("click ExaminationTopTitleNode/Back");
        p.Do("click Modes/Today");
        // Reopening the daily test the same day keeps the stored string, so the day's questions
        // are chosen only once.
        Assert.Equal(todayInfo, CompleteBaiKeExamination.Instance._todayTestInfo);
        GameRun.NoExceptions();
    }

    [Fact]
    public void B6_WrongAnswerHintsAndIsSavedRightAnswerMovesOnAfterASecond()
    {
        string dir = GameRun.NewSaveDir();
        Player p = Open(Mode.Test, "{\"activeEntries\":\"1,2,\"}", dir: dir);
        p.Do("click Modes/Queue");
        Assert.Equal("In order", Text(p, "ExaminationTopTitleNode/Title"));
        // A wrong first answer on question 1 names its entry as a hint and adds the question to
        // errorTests at once.
        p.Do("click Index2");
        Assert.Equal("Not quite. Think about: Inertia", Text(p, "Feedback/Wrong/Value"));
        Assert.Contains("\"errorTests\":\"1,\"", Saved(dir));
        p.Do("click Feedback/Wrong/AgainBtn");
        Assert.False(Shown(p, "Feedback/Wrong"));
        // AgainBtn only hides the hint; the same question stays open for a retry.
        p.Do("click Index1");
        Assert.True(Shown(p, "Index1/Img"));
        Assert.Equal("1秒后进入下一题", Text(p, "Feedback/Correct/NextExam"));
        // After a right answer the question stays for about a second before the next one shows.
        Assert.Equal("No.001", Text(p, "ExaminationInfoNode/No"));
        p.Wait(1.2f);
        Assert.Equal("No.002", Text(p, "ExaminationInfoNode/No"));
        p.Do("click Index1");
        // Only answers right at the first try count as correct: question 1 was missed first and
        // question 2 was not, so 1 of 2 answered gives 50%, while both are saved in completeTests.
        Assert.Equal("2/3", Text(p, "Stats/All"));
        Assert.Equal("1", Text(p, "Stats/Correct"));
        Assert.Equal("50%", Text(p, "Stats/Percent/Value"));
        Assert.Contains("\"completeTests\":\"1,2,\"", Saved(dir));
        // Left within the second after a right answer: the next quiz waits for an answer and ends in its result dialog.
        p.Do("click ExaminationTopTitleNode/Back");
        p.Do("click Modes/Random");
        string first = Text(p, "ExaminationInfoNode/No");
        p.Wait(1.2f);
        Assert.Equal(first, Text(p, "ExaminationInfoNode/No"));
        // Three first-option answers on a random quiz that did not move on by itself give 100% in
        // the result dialog.
        AnswerAllFirst(p, 3);
        Assert.Equal("Accuracy: 100%", Text(p, "GameSuccessNode/Achievement"));
        GameRun.NoExceptions();
    }

    [Fact]
    public void B6_ErrorReviewAsksEachSavedMistakeAndSavesAWrongAnswerOnce()
    {
        string dir = GameRun.NewSaveDir();
        // The stored list has a space after a comma and must still read as questions 2 and 3.
        Player p = Open(Mode.Test, "{\"activeEntries\":\"1,2,\",\"errorTests\":\"2, 3,\"}", dir: dir);
        p.Do("click Modes/ErrorReview");
        p.Do("click Index2");
        // Missing a question already in errorTests leaves the saved list unchanged.
        Assert.Contains("\"errorTests\":\"2, 3,\"", Saved(dir));
        p.Do("click Feedback/Wrong/AgainBtn");
        p.Do("click Index1");
        p.Wait(1.2f);
        Assert.Equal("No.003", Text(p, "ExaminationInfoNode/No"));
        GameRun.NoExceptions();
    }

    [Fact]
    public void B7_ResultDialogContinueSavesTheFirstDailyScoreAndShowsIt()
    {
        string dir = GameRun.NewSaveDir();
        Player p = Open(Mode.Test, "{\"activeEntries\":\"1,2,\"}", dir: dir);
        // Marks the board finished, which the daily test needs.
        ModuleLocalData.Instance.IsFinish = true;
        p.Do("click Modes/Today");
        AnswerAllFirst(p, 3);
        Assert.Equal("Quiz", Text(p, "GameSuccessNode/Title"));
        Assert.Equal("Score: 30", Text(p, "GameSuccessNode/Achievement"));
        Assert.True(Shown(p, "BtnGroup/BtnReset"));
        // The result dialog stops game time; Continue sets it back to 1 before the home page shows
        // the new score.
        Assert.Equal(0f, Time.timeScale);
        p.Do("click BtnGroup/BtnContinue");
        p.Wait(1f);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("30", Text(p, "ExaminationSelectNode/Today"));
        Assert.Equal("30", Text(p, "ExaminationSelectNode/Energy"));
        // Three right answers give 30, saved under today's key.
        Assert.Contains(Today + ",30", Saved(dir));
        GameRun.NoExceptions();
    }

    [Fact]
    public void B7_RestartAfterARandomQuizAsksAllQuestionsAgain()
    {
        Player p = Open(Mode.Test, "{\"activeEntries\":\"1,2,\"}");
        p.Do("click Modes/Random");
        AnswerAllFirst(p, 3);
        // Restart asks the same three questions again from 0 answered.
        p.Do("click BtnGroup/BtnReset");
        Assert.Equal("0/3", Text(p, "Stats/All"));
        AnswerAllFirst(p, 3);
        Assert.Equal("Accuracy: 100%", Text(p, "GameSuccessNode/Achievement"));
        GameRun.NoExceptions();
    }

    [Fact]
    public void B8_TestStepQuizFinishesTheStep()
    {
        string dir = GameRun.NewSaveDir();
        Player p = Module(dir);
        // Takes the first Test-type step in the config; its param lists the related questions,
        // whose count bounds the answer loop.
        StepPointConfigItem step = ConfigUtils.GetConfig<StepPointConfig>()._items.Values.First(i => i.stepPointType == StepPointType.Test);
        int count = ConfigUtils.GetConfig<ExaminationConfig>().GetRelaTestQuestionConfigItemByIds(step.param).Count;
        // Standing on it, its questions answered before, through the entries' related tests in the wiki.
        ModuleLocalData.Instance.MoveStep(step.id - 1);
        ModuleLocalData.Instance.ChangeStep(step, StepPointState.Ready);
        LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("Module", "ModulePage", false);
        p.Wait(3f);
        Assert.True(Shown(p, "ModuleOtherNode/Button/Enter/Button"));
        foreach (ExaminationConfigItem q in ConfigUtils.GetConfig<ExaminationConfig>().GetRelaTestQuestionConfigItemByIds(step.param))
            q._questionStatus = ExaminationConfigItemStatus.Completed;
        ModuleController.Instance.OpenWikiTestPage(Mode.CustomQueue, step);
        p.Frames(5);
        for (int i = 0; i < count; i++)
        {
            ExaminationConfigItem q = ConfigUtils.GetConfig<ExaminationConfig>().GetNearQuestionTest();
            // Answers are 0-based and the option buttons 1-based: a standard answer of 0 means
            // clicking Index1.
            p.Do("click Index" + (q._questionStdAnswer + 1));
            p.Wait(1.2f);
        }
        // Continue on the result finishes the step and returns to the hub, which after a second
        // offers the Go button.
        p.Do("click BtnGroup/BtnContinue");
        Assert.IsType<ModulePage>(PageManager.Instance.CurrentPage);
        Assert.Equal(StepPointState.Finish, ModuleLocalData.Instance.GetStepPointState(step.id));
        Assert.True(ConfigUtils.GetConfig<ExaminationConfig>().IsQuestionsComplete(step.param));
        p.Wait(1f);
        Assert.True(Shown(p, "ModuleOtherNode/Button/Go/Button"));
        GameRun.NoExceptions();
    }

    [Fact]
    public void B9_UnlockedEntriesAndAnsweredQuestionsSurviveARestart()
    {
        string dir = GameRun.NewSaveDir();
        // Active mode with "1|2" unlocks and saves entries 1 and 2; then only question 1 is
        // answered, and the wait lets it be recorded.
        Player p = Open(Mode.Active, param: "1|2", dir: dir);
        BaiKeExaminationHomePage.Instance.GoToCustomQueueTest(ConfigUtils.GetConfig<ExaminationConfig>().GetRelaTestQuestionConfigItemByIds("1"));
        p.Do("click Index1");
        p.Wait(1.2f);

        // A restart on the same folder with no seed, so everything checked next must come from
        // what was saved.
        p = Start(dir);
        Assert.True(ConfigUtils.GetConfig<BaiKeEntryConfig>().IsEntriesActive("1|2"));
        Assert.False(ConfigUtils.GetConfig<BaiKeEntryConfig>().IsEntriesActive("3"));
        Assert.True(ConfigUtils.GetConfig<ExaminationConfig>().IsQuestionsComplete("1"));
        Assert.False(ConfigUtils.GetConfig<ExaminationConfig>().IsQuestionsComplete("2"));
        PageManager.Instance.OpenPage<BaiKeExaminationHomePage>();
        BaiKeExaminationHomePage.Instance.ShowBaiKeTestUI(Mode.BaiKe, new StepPointConfigItem());
        p.Frames(5);
        Assert.Equal("2/6", Text(p, "BaiKeEntryTopNode/Count"));
        // Entry 1's question is answered, so it shows no tip; entry 2's is not, so its tip shows.
        Assert.False(Shown(p, "EntryContent/Entry1/Tip"));
        Assert.True(Shown(p, "EntryContent/Entry2/Tip"));
        GameRun.NoExceptions();
    }
}
