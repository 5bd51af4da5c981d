/*
 * Plays each tutorial script from a fresh or prepared save, pairing the dialog text with
 * localization lines looked up by id and checking the save flags each script sets when it ends.
 * Start, SignIn and Board build sessions; Board writes a save whose module tutorial is done but
 * whose wiki and exam tutorials are not. Item and Line read config, while Dialog, Running and
 * Finger inspect the tutorial layer and the manager's current script. Shoot aims slingshot shots
 * by solving for the drag that sends the ball to a chosen point. OpenPlay3 turns the Play3
 * tutorial switch on, and Dispose sets it back to true after each test.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Miroza.Config;
using Miroza.SaveData;
using Miroza.Tutorial;
using Miroza.UI;
using UnityEngine;
using UnityPlayer;
using Xunit;

// The tutorials the game starts (res/Tutorial/<name>.json), from a fresh save: each shows its lines, the player's commands
// complete its steps, and the game goes on as the code says when it is done.
public class TutorialTests : IDisposable
{
    /// <summary>
    /// The dialog's Next button; each click moves the running script on by one step.
    /// </summary>
    const string Next = "click TutorialUI/Switch/Tutorial/Next";

    public void Dispose()
    {
        // Restores the static Play3 tutorial switch after every test, whatever the test set it to.
        RollercoasterPlay3GameManagerNode.isOpenTutorial = true;
    }

    static Player Start(string dir = null)
    {
        return GameRun.Start(dir);
    }

    static Player SignIn(Player player)
    {
        player.Do("click LoginPage/Continue");
        player.Do("type LoginPanel/Phone 13800000000");
        player.Do("click LoginPanel/Confirm");
        player.Do("click LoginPage/Continue");
        player.Wait(1f);
        return player;
    }

    // The board stands on the step (Ready), the module tutorial behind the player.
    static Player Board(int step, string dir)
    {
        // Same state string as Play3Tests.FromBoard, but only the module tutorial is marked done,
        // so the wiki and exam tutorials can still start.
        string states = string.Join("|", Enumerable.Range(1, step).Select(i => i + "," + (i < step ? 3 : 2)));
        File.WriteAllText(Path.Combine(dir, "ModuleLocalData.json"), "{\"step\":" + step + ",\"stepPointStates\":\"" + states
            + "\",\"finish\":false,\"isFinishTutorial\":true,\"playLevelData\":\"\",\"shareNote\":\"\"}");
        return SignIn(Start(dir));
    }

    static StepPointConfigItem Item(int id)
    {
        return ConfigUtils.GetConfig<StepPointConfig>().Get(id);
    }

    static string Line(int id)
    {
        return LocalizationConfig.Instance.GetStringById(id);
    }

    // The dialog's text, empty when no dialog shows.
    static string Dialog(Player player)
    {
        // Find yields null when the path is absent, and the test then gets an empty string instead
        // of an exception.
        GameObject text = player.Find("TutorialUI/Switch/Tutorial/Text", out string error);
        return text == null ? "" : text.GetComponent<UnityEngine.UI.Text>().text;
    }

    static string Running()
    {
        TutorialScript script = TutorialManager.Instance.GetCurrentScript();
        // Null when no tutorial script is running.
        return script == null ? null : script.Name;
    }

    // A tutorial finger shows on the tutorial's layer.
    static bool Finger()
    {
        // Any child of the tutorial layer whose name starts with Finger counts.
        return TutorialUIManager.Instance.SwitchTransform.Cast<Transform>().Any(t => t.name.StartsWith("Finger"));
    }

    static void Tap(Player player, string xy)
    {
        player.Do("press " + xy);
        player.Do("release");
    }

    [Fact]
    public void TheModuleTutorialTeachesTheSettingsThenGoAndMakesTheFirstMove()
    {
        // On a fresh save the module tutorial starts right after sign-in.
        Player player = SignIn(Start());
        Assert.Equal(Line(90001), Dialog(player));
        // Two Next clicks move past the second line to the third.
        player.Do(Next);
        player.Do(Next);
        Assert.Equal(Line(90003), Dialog(player));
        player.Do("click ModuleOtherNode/Button/Go/Button");
        player.Wait(1f);
        Assert.Equal(1, ModuleLocalData.Instance.Step);
        // While the options panel is open no script runs; closing it brings the next line, 90004.
        player.Do("click ModuleTitleNode/Title/option");
        Assert.Null(Running());
        player.Do("click OptionNode/Close");
        Assert.Equal(Line(90004), Dialog(player));
        Assert.False(ModuleLocalData.Instance.IsFinishTutorial);
        // Only the second Go completes the tutorial; the flag reaches the save file and the dialog
        // is gone after the wait.
        player.Do("click ModuleOtherNode/Button/Go/Button");
        player.Wait(6f);
        Assert.True(ModuleLocalData.Instance.IsFinishTutorial);
        Assert.True(ModuleLocalData.Instance.Step > 1);
        Assert.Contains("\"isFinishTutorial\":true", File.ReadAllText(SaveDataUtils.FilePath(ModuleLocalData.Instance)));
        Assert.Equal("", Dialog(player));
        GameRun.NoExceptions();
    }

    [Fact]
    public void LeavingTheWikiStepAndTheTestStepTeachTheirButtonsWhichThenStay()
    {
        string dir = GameRun.NewSaveDir();
        // On board step 5 the wiki button is not yet in the title bar.
        Player player = Board(5, dir);
        Assert.DoesNotContain("Title/wiki", player.Show("ModuleTitleNode"));
        player.Do("click ModuleOtherNode/Button/Enter/Button");
        player.Do("click BaiKeTopTitleNode/Back");
        Assert.Equal(Line(90011), Dialog(player));
        player.Do(Next);
        player.Do(Next);
        Assert.True(ModuleLocalData.Instance.IsFinishWikiTutorial);
        Assert.Contains("Title/wiki", player.Show("ModuleTitleNode"));

        // Step item 7 is a test step; its param lists the questions, and the exam page is opened
        // directly with it.
        StepPointConfigItem test = Item(7);
        ModuleController.Instance.OpenWikiTestPage(BaiKeExaminationHomePage.BaiKeTestShowUI.CustomQueue, test);
        player.Frames(5);
        // Runs once per question of the test and clicks the correct answer, whose button name is
        // the standard answer index plus one, waiting 1.2 s between questions.
        for (int i = ConfigUtils.GetConfig<ExaminationConfig>().GetRelaTestQuestionConfigItemByIds(test.param).Count; i > 0; i--)
        {
            player.Do("click Index" + (ConfigUtils.GetConfig<ExaminationConfig>().GetNearQuestionTest()._questionStdAnswer + 1));
            player.Wait(1.2f);
        }
        player.Do("click BtnGroup/BtnContinue");
        Assert.Equal(Line(90013), Dialog(player));
        player.Do(Next);
        player.Do(Next);
        Assert.True(ModuleLocalData.Instance.IsFinishExamTutorial);
        Assert.Contains("Title/test", player.Show("ModuleTitleNode"));
        Assert.Null(Running());

        // Starts again on the same save to show that both title buttons are still there and that
        // no tutorial returns.
        player = Start(dir);
        player.Do("click LoginPage/Continue");
        player.Wait(1f);
        string title = player.Show("ModuleTitleNode");
        Assert.Contains("Title/wiki", title);
        Assert.Contains("Title/test", title);
        Assert.Null(Running());
        GameRun.NoExceptions();
    }

    // Once the ball is ready and the cars are in place, drags so that the ball flies 1.1 s to the point above the car.
    static void Shoot(Player player, int car)
    {
        Play1PlayerManager pm = Play1PlayerManager.Instance;
        // Waits for up to 500 frames until the ball is Ready and the first car's parent sits at
        // the rim vertex's x.
        for (int i = 0; i < 500 && (pm.playerState != Play1PlayerManager.PlayerState.Ready || pm.Cars[0].parent.position.x != Play1ConstantData.Instance.RimVertex.x); i++)
            player.Frames(1);
        const float t = 1.1f;
        Vector2 to = (Vector2)pm.Cars[car].position + new Vector2(0f, 0.3f);
        // Solves to = position + 0.1·drag − FireFroceCoefficient·drag·t + ½·g·t² for drag at t =
        // 1.1 s.
        Vector2 drag = (to - (Vector2)pm.transform.position - 0.5f * Physics2D.gravity * t * t) / (0.1f - Play1ConstantData.Instance.FireFroceCoefficient * t);
        // Turns the world-space drag into a screen point, starting from the world point under the
        // press at 960 700, depth 10.
        Vector3 end = Camera.main.WorldToScreenPoint(Camera.main.ScreenToWorldPoint(new Vector3(960f, 700f, 10f)) + (Vector3)drag);
        player.Do("press 960 700");
        player.Do("drag " + (int)end.x + " " + (int)end.y);
        player.Do("release");
        player.Wait(2f);
    }

    [Fact]
    public void TheSlingshotTutorialFollowsTheShotsUntilTheTrainComesBack()
    {
        Player player = Start();
        // Step item 4 loads the slingshot scene.
        ModuleInfo.InitItemData(Item(4));
        LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("Play1", "Play1Page", false, null, null);
        player.Wait(0.5f);
        Assert.Equal(Line(90101), Dialog(player));
        player.Do(Next);
        Assert.Equal(3, TutorialUIManager.Instance.SwitchTransform.Cast<Transform>().Count(a => a.name == "Arrow"));
        player.Do(Next);
        Assert.Equal(Line(90103), Dialog(player));
        // The cars are shot in the order 0, 2, 1; after the first shot two arrows remain.
        Shoot(player, 0);
        Assert.Equal(Line(90106), Dialog(player));
        Assert.Equal(2, TutorialUIManager.Instance.SwitchTransform.Cast<Transform>().Count(a => a.name == "Arrow"));
        Shoot(player, 2);
        Shoot(player, 1);
        player.Wait(2f);
        Assert.Equal(Line(90107), Dialog(player));
        // Here IsFinishTutorial is a number: 0 before the last Next, 1 after it.
        Assert.Equal(0, ModuleLocalData.Instance.GetPlayData[1]["1"].IsFinishTutorial);
        player.Do(Next);
        Assert.Equal(1, ModuleLocalData.Instance.GetPlayData[1]["1"].IsFinishTutorial);
        Assert.Null(Running());
        GameRun.NoExceptions();
    }

    [Fact]
    public void LeavingTheSlingshotByPauseDuringItsTutorialEndsIt()
    {
        // Enters the slingshot from board step 4 so its tutorial is running when Pause is clicked.
        Player player = Board(4, GameRun.NewSaveDir());
        player.Do("click ModuleOtherNode/Button/Enter/Button");
        player.Do("click ModuleGetReadyNode/panel/Enter");
        player.Wait(0.5f);
        Assert.Equal(Line(90101), Dialog(player));
        player.Do("click GameRunning/Pause");
        player.Do("click GamePauseNode/BtnBack");
        player.Wait(1f);
        Assert.IsType<ModulePage>(PageManager.Instance.CurrentPage);
        Assert.Null(Running());
        Assert.Equal("", Dialog(player));
        GameRun.NoExceptions();
    }

    // The slingshot's full-car step shoots when the third car fills, before the train leaves; the full-car and mouse-move
    // steps unhook from the player when they end.
    [Fact]
    public void TheSlingshotFullCarStepShootsOnTheFullCarAndEndedStepsUnhook()
    {
        Player player = Start();
        // Seeds play data for mode 1, checkpoint "1" before the scene loads.
        ModuleLocalData.Instance.UpdatePlayData(1, "1", 0, "0", false, 1);
        ModuleInfo.InitItemData(Item(4));
        LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("Play1", "Play1Page", false, null, null);
        player.Wait(0.5f);
        // Each event is initialised and cancelled at once; both fields on the player manager being
        // null afterwards shows that cancelling unhooks them.
        TutorialEvent mouseMove = new Play1MouseMoveEvent();
        mouseMove.Init(TutorialManager.Instance, e => { });
        mouseMove.Cancel();
        TutorialEvent fullCar = new Play1FullCarEvent();
        fullCar.Init(TutorialManager.Instance, e => { });
        fullCar.Cancel();
        Assert.True(Play1PlayerManager.Instance._mouseMoveEvent == null && Play1PlayerManager.Instance._fullCarEvent == null);
        int progress = -1;
        // progress starts at -1, so reading 0 shows the new full-car event fired and records the
        // task progress at that moment.
        new Play1FullCarEvent().Init(TutorialManager.Instance, e => progress = Play1DataBase.Instance.TaskProgress);
        Shoot(player, 0);
        Shoot(player, 2);
        Shoot(player, 1);
        player.Wait(2f);
        Assert.Equal(0, progress);
        GameRun.NoExceptions();
    }

    [Fact]
    public void TheDownhillTutorialSpeaksAtEachStopAndGoesAwayOnTheTap()
    {
        Player player = Start();
        // Step item 6 loads the downhill scene.
        ModuleInfo.InitItemData(Item(6));
        LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("rollerCoasterPlay2", "Play2UIPage", false, null, null);
        player.Wait(0.5f);
        Assert.Equal(Line(90201), Dialog(player));
        Tap(player, "960 500");
        Assert.Equal(Line(90202), Dialog(player));
        Tap(player, "960 500");
        Assert.StartsWith("Play2/Dialog_", Running());
        // The three arrays are read by the same index: stop distance, tap point and expected line.
        float[] stops = { 16.5f, 60f, 104f };
        string[] taps = { "1500 500", "400 500", "400 500" };
        int[] lines = { 90203, 90204, 90205 };
        for (int i = 0; i < stops.Length; i++)
        {
            // Advances frames, at most 1000, until the shown distance reaches the stop, then waits
            // 0.2 s for the line to appear.
            for (int f = 0; f < 1000 && AppendTracks.instance.GetShowDistance().ToFloat() < stops[i]; f++)
                player.Frames(1);
            player.Wait(0.2f);
            Assert.Equal(Line(lines[i]), Dialog(player));
            Tap(player, taps[i]);
            Assert.Equal("", Dialog(player));
        }
        player.Wait(2f);
        Assert.Equal(Line(90206), Dialog(player));
        Tap(player, "400 500");
        Assert.Null(Running());
        player.Wait(4f);
        // Play data for mode 2, checkpoint "1" is marked finished once the run ends after the last
        // tap.
        Assert.Equal(1, ModuleLocalData.Instance.GetPlayData[2]["1"].IsFinishTutorial);
        GameRun.NoExceptions();
    }

    static string Xy(Vector2 p)
    {
        // Truncates to whole pixels, unlike Play3Tests.Xy, which keeps one decimal.
        return (int)p.x + " " + (int)p.y;
    }

    static Player OpenPlay3(int step)
    {
        Player player = Start();
        ModuleInfo.InitItemData(Item(step));
        // Switched on so that loading the scene starts its tutorial.
        RollercoasterPlay3GameManagerNode.isOpenTutorial = true;
        LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("rollerCoasterPlay3", "RollercoasterPlay3Page", false);
        player.Wait(0.5f);
        return player;
    }

    [Fact]
    public void TheFirstRollercoasterTutorialHasATrackDrawnAndAFailureStartsOver()
    {
        // Step 8 starts the first rollercoaster tutorial, with Go hidden until a track is drawn.
        Player player = OpenPlay3(8);
        RollercoasterPlay3GameManagerNode gm = RollercoasterPlay3GameManagerNode.instance;
        Assert.Equal(Line(90301), Dialog(player));
        Assert.False(gm.btnGo.activeSelf);
        player.Do(Next);
        player.Do(Next);
        Assert.Equal(Line(90303), Dialog(player));
        Vector2 start = RollercoasterPlay3Orbital.instance.allOrbitalAdsorbPoint[0];
        player.Do("press " + Xy(start));
        // Twenty moves of 30 px right and 25 px down each draw a 600 by 500 px stroke from the
        // start.
        for (int s = 1; s <= 20; s++)
            player.Do("drag " + Xy(start + new Vector2(600, -500) * s / 20f));
        player.Do("release");
        Assert.Equal(Line(90304), Dialog(player));
        Assert.True(gm.btnGo.activeSelf);
        player.Do("click BtnGo");
        Assert.Null(Running());
        // Polls for up to 15 s, in 0.1 s waits, until the failure starts the next script.
        for (int i = 0; i < 150 && Running() == null; i++)
            player.Wait(0.1f);
        Assert.Equal(Line(90305), Dialog(player));
        // The tutorial line takes the place of the failure panel.
        Assert.DoesNotContain("GameFailureNode", player.Show());
        player.Do(Next);
        // Next reloads the scene, so the old manager is destroyed and reads as null; the new one
        // shows Go and has no track.
        Assert.True(gm == null);
        gm = RollercoasterPlay3GameManagerNode.instance;
        Assert.True(gm.btnGo.activeSelf);
        Assert.Empty(RollercoasterPlay3Orbital.instance.allRealOrbitalList);
        Assert.Null(Running());
        GameRun.NoExceptions();
    }

    [Fact]
    public void TheSecondRollercoasterTutorialEndsWhenThePropIsPlaced()
    {
        // Step 13 starts the second rollercoaster tutorial, which points at a prop with a finger.
        Player player = OpenPlay3(13);
        Assert.Equal(Line(90306), Dialog(player));
        // Leaving by Back takes the tutorial, its line and its finger, off the screen; it starts again with the checkpoint.
        Assert.True(Finger());
        player.Do("click BtnPause");
        player.Do("click GamePauseNode/BtnBack");
        Assert.IsNotType<RollercoasterPlay3Page>(PageManager.Instance.CurrentPage);
        Assert.Null(Running());
        Assert.Equal("", Dialog(player));
        Assert.False(Finger());
        // Reloads the scene without setting the item again, and the tutorial starts anew.
        LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("rollerCoasterPlay3", "RollercoasterPlay3Page", false);
        player.Wait(0.5f);
        Assert.Equal(Line(90306), Dialog(player));
        // The same moves as Play3Tests.DragProp, dropping prop 3 at 960 300.
        player.Do("press 100 900 PropBar/3");
        player.Do("drag 530 600");
        player.Do("drag 960 300");
        player.Do("drag 960 300");
        player.Do("release");
        Assert.Equal(Line(90307), Dialog(player));
        player.Do(Next);
        Assert.Null(Running());
        GameRun.NoExceptions();
    }

    static ExploreData SavedExplore()
    {
        // Loads from the file rather than from the live instance, so the asserts check what
        // reached disk.
        ExploreData saved = new ExploreData();
        saved.LoadFromJson(File.ReadAllText(SaveDataUtils.FilePath(saved)));
        return saved;
    }

    [Fact]
    public void TheExploreTutorialsFlyTheCameraAndSaveTheirStatusWhenDone()
    {
        Player player = SignIn(Start());
        LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("Explore", "ExplorePage", false);
        player.Wait(0.5f);
        player.Do("click ExploreMainNode/ModeTeach");
        Assert.Equal(Line(90401), Dialog(player));
        Vector3 camera = Camera.main.transform.position;
        player.Do(Next);
        player.Wait(1f);
        Assert.NotEqual(camera, Camera.main.transform.position);
        Assert.Equal(Line(90402), Dialog(player));
        player.Do(Next);
        player.Do(Next);
        Assert.Null(Running());
        Assert.Equal(1, SavedExplore().TeachingTutorialStatus);

        // Sets the in-memory teaching status to 2 before reopening the scene; the challenge
        // tutorial then starts.
        SaveDataUtils.GetSaveData<ExploreData>().TeachingTutorialStatus = 2;
        LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("Explore", "ExplorePage", false);
        player.Wait(0.5f);
        player.Do("click ExploreMainNode/ModeChallenge");
        Assert.Equal(Line(90406), Dialog(player));
        player.Do(Next);
        // Waits for the camera move started by Next before the last Next ends the script.
        player.Wait(1f);
        player.Do(Next);
        Assert.Null(Running());
        Assert.Equal(1, SavedExplore().ChallengeTutorialStatus);
        GameRun.NoExceptions();
    }
}
