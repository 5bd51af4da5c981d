/*
 * Plays the third rollercoaster mode through a scripted Player that sends pointer and click
 * commands and reads the UI tree back as text. Open and FromBoard load a checkpoint, either
 * straight from its config row or through a prepared save and the board. Draw and DragProp turn
 * points into press, drag and release commands. StartPoint, EndPoint, Strokes and RunToResult read
 * the track and car from the two scene singletons. Each test must open a checkpoint before it
 * draws or clicks Go. Both openers clear the game's static tutorial switch, and Dispose sets it
 * back to true once each test ends.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Miroza.Config;
using Miroza.UI;
using UnityEngine;
using UnityPlayer;
using Xunit;

// Play3: draw a rollercoaster track between the platforms, place props, run the car for the stars.
// Tutorial steps (issue 10's, "APP/Game_P3_*") are kept out of the way with the game's own switch, restored after each test.
public class Play3Tests : System.IDisposable
{
    /// <summary>
    /// xUnit calls this after every test, so the static tutorial switch that Open and FromBoard
    /// clear is back on for whatever runs next.
    /// </summary>
    public void Dispose()
    {
        RollercoasterPlay3GameManagerNode.isOpenTutorial = true;
    }

    /// <summary>
    /// Reads the singleton on each access instead of caching it, because reloading the scene
    /// replaces the instance.
    /// </summary>
    static RollercoasterPlay3GameManagerNode Gm
    {
        get { return RollercoasterPlay3GameManagerNode.instance; }
    }

    /// <summary>
    /// Read afresh on each access for the same reason as Gm: a scene reload brings a new orbital
    /// instance.
    /// </summary>
    static RollercoasterPlay3Orbital Orb
    {
        get { return RollercoasterPlay3Orbital.instance; }
    }

    // Opens a checkpoint as the board's Play step does (ModuleController.EnterPlay): the step item in ModuleInfo, then
    // the scene and page of PlayConfig 3.
    static Player Open(int checkpoint)
    {
        Player player = GameRun.Start();
        // Matches the Play step of mode 3 whose param is the checkpoint number as text, so Open(2)
        // needs a row with param "2"; First throws when no row matches.
        StepPointConfigItem item = ConfigUtils.GetConfig<StepPointConfig>()._items.Values
            .First(i => i.stepPointType == StepPointType.Play && i.belong == 3 && i.param == checkpoint.ToString());
        ModuleInfo.InitItemData(item);
        // Cleared after the item is set and before the scene loads, so the page starts without its
        // tutorial script.
        RollercoasterPlay3GameManagerNode.isOpenTutorial = false;
        LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("rollerCoasterPlay3", "RollercoasterPlay3Page", false);
        // The half-second wait lets the asynchronous scene load and page open finish before the
        // caller inspects Gm or Orb.
        player.Wait(0.5f);
        return player;
    }

    static string Xy(Vector2 p)
    {
        // Uses at most one decimal and a dot separator whatever the machine culture is, e.g.
        // (12.34, 7) gives "12.3 7".
        return p.x.ToString("0.#", CultureInfo.InvariantCulture) + " " + p.y.ToString("0.#", CultureInfo.InvariantCulture);
    }

    // A stroke with the pointer through the points, moving at most 40 px a step.
    static void Draw(Player player, params Vector2[] points)
    {
        player.Do("press " + Xy(points[0]));
        for (int i = 1; i < points.Length; i++)
        {
            // Splits each segment into ceil(length / 40) moves, e.g. a 100 px segment gives 3
            // drags at 1/3, 2/3 and 1 of the way, each about 33 px; a zero-length segment adds no
            // drag.
            int steps = Mathf.CeilToInt(Vector2.Distance(points[i - 1], points[i]) / 40f);
            for (int s = 1; s <= steps; s++)
                player.Do("drag " + Xy(Vector2.Lerp(points[i - 1], points[i], (float)s / steps)));
        }
        player.Do("release");
    }

    // A prop dragged from the bar and dropped at the point (the last move is held a moment, as a finger does).
    static void DragProp(Player player, string id, Vector2 to)
    {
        // The fourth token names the object pressed, here the bar slot for the prop id; the press
        // point itself stays fixed at 100 900.
        player.Do("press 100 900 PropBar/" + id);
        // One intermediate move halfway to the target, then the target twice, so the drop point is
        // held for a frame before release.
        player.Do("drag " + Xy(Vector2.Lerp(new Vector2(100, 900), to, 0.5f)));
        player.Do("drag " + Xy(to));
        player.Do("drag " + Xy(to));
        player.Do("release");
    }

    static Vector2 StartPoint
    {
        // In this file, index 0 is the start platform's snap point and index 1 the end platform's;
        // the tests use index 3 as the end of the latest stroke.
        get { return Orb.allOrbitalAdsorbPoint[0]; }
    }

    static Vector2 EndPoint
    {
        get { return Orb.allOrbitalAdsorbPoint[1]; }
    }

    static List<Transform> Strokes()
    {
        // Only children named orbitalGroup count as strokes; props sit in the same container and
        // are told apart by their tags instead.
        return Orb.realOrbitalListGb.Cast<Transform>().Where(t => t.name == "orbitalGroup").ToList();
    }

    // Runs until a result panel stops the time, at most the given seconds; returns the car's largest turn in one frame.
    static float RunToResult(Player player, float seconds)
    {
        // z starts at the car's current angle, so the first frame's turn is measured against the
        // angle it had before the run.
        float turn = 0, z = Gm.carImage.transform.localEulerAngles.z;
        // Stops early once the time scale drops to 0; t advances by frameTime per frame, so 4 s at
        // 0.05 s a frame is at most 80 frames.
        for (float t = 0; t < seconds && Time.timeScale > 0; t += Time.frameTime)
        {
            player.Frames(1);
            float was = z;
            z = Gm.carImage.transform.localEulerAngles.z;
            // DeltaAngle wraps the difference, so a turn from 359 to 1 degree counts as 2 degrees,
            // not 358.
            turn = Mathf.Max(turn, Mathf.Abs(Mathf.DeltaAngle(was, z)));
        }
        return turn;
    }

    // Signs in on a save whose board stands on the given Play3 step, ready to enter, and enters it from the board.
    static Player FromBoard(int step)
    {
        string dir = GameRun.NewSaveDir();
        // Every earlier step gets state 3 and the given step state 2, e.g. step 3 gives
        // "1,3|2,3|3,2".
        string states = string.Join("|", Enumerable.Range(1, step).Select(i => i + "," + (i < step ? 3 : 2)));
        // Written before GameRun.Start so the game loads this save; all three tutorial flags are
        // set, so no module, wiki or exam tutorial gets in the way of the board.
        System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "ModuleLocalData.json"), "{\"step\":" + step + ",\"stepPointStates\":\"" + states
            + "\",\"finish\":false,\"isFinishTutorial\":true,\"isFinishWikiTutorial\":true,\"isFinishExamTutorial\":true,\"playLevelData\":\"\",\"shareNote\":\"\"}");
        Player player = GameRun.Start(dir);
        RollercoasterPlay3GameManagerNode.isOpenTutorial = false;
        // The same sign-in sequence as TutorialTests.SignIn, with a longer wait so the board is
        // ready before Enter is clicked.
        player.Do("click LoginPage/Continue");
        player.Do("type LoginPanel/Phone 13800000000");
        player.Do("click LoginPanel/Confirm");
        player.Do("click LoginPage/Continue");
        player.Wait(3f);
        player.Do("click ModuleOtherNode/Button/Enter/Button");
        // Checks that the ready panel names the Rollercoaster target before entering, so a wrong
        // step fails here rather than later.
        Assert.Contains("panel/TargetName \"Rollercoaster\"", player.Show("ModuleGetReadyNode"));
        player.Do("click ModuleGetReadyNode/panel/Enter");
        player.Wait(1f);
        return player;
    }

    [Fact]
    public void EnteringFromTheBoardBuildsTheCheckpointFromTheConfig()
    {
        // Board step 8 opens checkpoint 1, as the next asserts show; platform heights, star count
        // and start force must all match that checkpoint's config row.
        Player player = FromBoard(8);
        Assert.IsType<RollercoasterPlay3Page>(PageManager.Instance.CurrentPage);
        Assert.Equal(1, RollercoasterPlay3GameManagerNode.currentCheckpointId);
        Assert.Equal("Play3", AudioManager.Instance.CurrentMusic);
        RollerCoasterPlay3CheckpointItem level = ConfigUtils.GetConfig<RollerCoasterPlay3CheckpointConfig>().GetById(1);
        Assert.Equal(level.startHeight, ((RectTransform)Gm.gameStartPoint.transform).anchoredPosition.y);
        Assert.Equal(level.endHeight, ((RectTransform)Gm.gameEndPoint.transform).anchoredPosition.y);
        Assert.Equal(level.starInfo.Length, Gm.starList.childCount);
        Assert.Equal(level.startForce, Gm.startForce);
        string ui = player.Show();
        Assert.Contains("PropBar/1/Name \"Steady track\"", ui);
        Assert.Contains("PropBar/1/Number \"1\"", ui);
        // The bar shows only the slots this checkpoint grants, so prop 3 is absent here.
        Assert.DoesNotContain("PropBar/3", ui);
        Assert.Contains("StarProgress/3/Num \"3\"", ui);
    }

    [Fact]
    public void DrawPlacePropEraseUndoAndHideTheBar()
    {
        Player player = Open(2);
        Vector2 mid = Vector2.Lerp(StartPoint, EndPoint, 0.5f);
        // The stroke starts 5 px off the platform; the next assert shows its first piece still
        // lands exactly on the start snap point.
        Draw(player, StartPoint + new Vector2(5, 5), mid);
        Transform stroke = Strokes().Single();
        Assert.Equal(StartPoint, (Vector2)stroke.GetChild(0).position);
        Assert.True(Orb.allRealOrbitalList.Count > 10);
        Assert.NotEmpty(Orb.allBracketList);

        // A steady track from the bar snaps its start to the end of the stroke.
        Vector2 strokeEnd = Orb.allOrbitalAdsorbPoint[3];
        DragProp(player, "1", strokeEnd + new Vector2(70, 10));
        // Single throws unless exactly one object carries the prop tag, so the drop placed one
        // prop.
        GameObject prop = Orb.realOrbitalListGb.Cast<Transform>().Single(t => t.tag == "Play3_prop").gameObject;
        // Dropped about 70 px away from the stroke end, the prop's snap point 1 still ends up
        // within 0.01 of it.
        Assert.True((RollercoasterPlay3Prop.GetPropAdsorbPoint(prop, 1) - strokeEnd).magnitude < 0.01f);
        Assert.Contains("PropBar/1/Number \"0\"", player.Show());

        // The eraser takes a prop it touches, and gives it back to the bar.
        player.Do("click BtnEraser");
        // The press names the prop under the pointer as its target, which is how the eraser picks
        // which object to take.
        player.Do("press " + Xy(prop.transform.position) + " RealOrbitalList/" + prop.name);
        player.Do("release");
        // Unity's overloaded == reports a destroyed object as null, so this shows the prop was
        // destroyed.
        Assert.True(prop == null);
        Assert.Contains("PropBar/1/Number \"1\"", player.Show());

        // It takes the segments under the pointer and cuts the stroke in two; undo takes the last piece.
        int before = Orb.allRealOrbitalList.Count;
        // The cut sits 30% of the way from the start to the stroke's end, so there is track on
        // both sides of it.
        Vector2 cut = Vector2.Lerp(StartPoint, mid, 0.3f);
        player.Do("press " + Xy(cut));
        player.Do("drag " + Xy(cut + Vector2.right));
        player.Do("release");
        Assert.True(Orb.allRealOrbitalList.Count < before);
        // Strokes emptied by the cut are ignored; exactly two groups still holding pieces mean the
        // stroke was split.
        Assert.Equal(2, Strokes().Count(s => s.childCount > 0));
        player.Do("click BtnBackspace");
        Assert.Single(Strokes());

        player.Do("click BtnHidePropBar");
        player.Wait(0.5f);
        RectTransform bar = (RectTransform)Gm.propBar;
        // The bar ends one full width to the left, compared to one decimal place after the
        // half-second slide.
        Assert.Equal(-bar.rect.width, bar.anchoredPosition.x, 1);
        GameRun.NoExceptions();
    }

    [Fact]
    public void EachStrokeKeepsToItsOwnPieces()
    {
        Player player = Open(2);
        // A horizontal stroke at y 700, well away from the second stroke drawn below.
        Draw(player, new Vector2(600, 700), new Vector2(900, 700));
        // A tap on the stroke's end joins nothing; the next stroke, from right to left elsewhere, is not joined to it.
        player.Do("press " + Xy(Orb.allOrbitalAdsorbPoint[3]));
        player.Do("release");
        // Drawn from right to left at y 300 to 400; every piece staying below y 450 shows none was
        // joined onto the first stroke at y 700.
        Draw(player, new Vector2(1400, 300), new Vector2(1000, 400));
        Assert.All(Strokes().Last().Cast<Transform>(), t => Assert.True(t.position.y < 450, t.name));

        // In the editor (its switch on, as Start then draws into the preset list) a stroke leaves only the pieces it keeps.
        Gm.isEditor = true;
        // Points the preview at the preset container so the editor's pieces land where this test
        // counts them.
        Orb.previewOrbitalListGb = Orb.presetOrbitalListGb;
        int before = Orb.presetOrbitalListGb.childCount;
        Draw(player, new Vector2(600, 200), new Vector2(800, 200));
        // Only the children added by this stroke are summed; their widths total the 200 px drawn,
        // to one decimal place.
        Assert.Equal(200, Orb.presetOrbitalListGb.Cast<Transform>().Skip(before).Sum(t => ((RectTransform)t).rect.width), 1);
        GameRun.NoExceptions();
    }

    [Fact]
    public void GoRunsTheCarAlongTheTrackForTheStarsAndStopPutsItBack()
    {
        Player player = Open(2);
        // One stroke straight from the start platform to the end platform.
        Draw(player, StartPoint, EndPoint);
        Vector3 carStart = Gm.rollercoasterCar.transform.position;
        player.Do("click BtnGo");
        // Go puts the manager in playing state 3; the second Go click below brings it back to 1.
        Assert.Equal(3, Gm.playingStatu);
        Assert.Contains("TestRunUI/EnergyConversion/KineticEnergy/Text \"Kinetic energy\"", player.Show());
        player.Wait(1.5f);
        // After 1.5 s the car has rolled more than 200 px past the start.
        Assert.True(Gm.rollercoasterCar.transform.position.x > StartPoint.x + 200);
        // The kinetic energy bar follows the average of the last speeds (none of them 0 while the car rolls).
        Assert.InRange(Gm.GetCurrentAverageSpeed() - Gm.carSpeedHistory.Average(), -0.01, 0.01);
        Assert.Equal(1, Gm.starNum);
        Assert.Contains("Star", AudioManager.Instance.PlayedSfx);

        // The second Go stops the run: the car returns to within 0.01 of its start, the star count
        // goes back to 0 and every star object is shown again.
        player.Do("click BtnGo");
        Assert.Equal(1, Gm.playingStatu);
        Assert.True((carStart - Gm.rollercoasterCar.transform.position).magnitude < 0.01f);
        Assert.Equal(0, Gm.starNum);
        Assert.All(Gm.starList.Cast<Transform>(), s => Assert.True(s.gameObject.activeSelf));
        GameRun.NoExceptions();
    }

    [Fact]
    public void ReachingTheEndWithTheStarsSucceedsSavesTheRankAndShowsOnTheBoard()
    {
        // Board step 13 opens checkpoint 2, which is why the title and the saved entry below use
        // "2".
        Player player = FromBoard(13);
        // An earlier run took all three stars: this run's two keep the best rank and record.
        ModuleLocalData.Instance.UpdatePlayData(3, "2", 3, "3", true);
        Draw(player, StartPoint, EndPoint);
        player.Do("click BtnGo");
        // From the slope onto the level end platform the car turns a few degrees a frame, from its own angle.
        Assert.InRange(RunToResult(player, 6f), 0f, 10f);
        string ui = player.Show();
        Assert.Contains("GameSuccessNode/Title \"Rollercoaster-2\"", ui);
        Assert.Contains("GameSuccessNode/Tip \"The car reached the end!\"", ui);
        Assert.Contains("Voice_Yeah", AudioManager.Instance.PlayedSfx);
        // Play data is keyed by mode 3, then checkpoint "2"; rank and record stay at the seeded 3
        // though this run got 2 stars.
        PlayLevelData saved = ModuleLocalData.Instance.GetPlayData[3]["2"];
        Assert.True(saved.IsFinish);
        Assert.Equal(2, Gm.starNum);
        Assert.Equal(3, saved.Rank);
        Assert.Equal("3", saved.RecordData);
        // Reads the file from disk, so this checks the save was written and not only held in
        // memory.
        Assert.Contains("*2,True,3,3,0*", System.IO.File.ReadAllText(System.IO.Path.Combine(Application.persistentDataPath, "ModuleLocalData.json")));

        // Continue goes back to the board, where step 13 is now Finish.
        player.Do("click GameSuccessNode/BtnGroup/BtnContinue");
        player.Wait(3f);
        Assert.IsType<ModulePage>(PageManager.Instance.CurrentPage);
        Assert.Equal(StepPointState.Finish, ModuleLocalData.Instance.GetStepPointState(13));
    }

    [Fact]
    public void FailuresTellTheReasonAndTheSecondShowsTheSolution()
    {
        Player player = Open(2);
        // No track is drawn, so the car cannot reach the end.
        player.Do("click BtnGo");
        RunToResult(player, 4f);
        Assert.Contains("GameFailureNode/Describe \"The car did not reach the end\"", player.Show());
        // The first failure offers no preset button; it only appears after the second failure
        // below.
        Assert.DoesNotContain("BtnDisplayPreset", player.Show());
        player.Do("click GameFailureNode/BtnReset");
        // RunToResult stopped when the failure panel froze time; Reset must restore the scale to
        // 1.
        Assert.Equal(1f, Time.timeScale);

        player.Do("click BtnGo");
        RunToResult(player, 4f);
        player.Do("click GameFailureNode/BtnReset");
        // Showing the preset enters state 5, hides the player's track and fades the preset in;
        // after a second it has faded out and state 1 returns with Go visible.
        player.Do("click BtnDisplayPreset");
        Assert.Equal(5, Gm.playingStatu);
        Assert.False(Orb.realOrbitalListGb.gameObject.activeSelf);
        Assert.True(Gm.presetOrbitalList.GetComponent<CanvasGroup>().alpha > 0);
        player.Wait(1f);
        Assert.Equal(0f, Gm.presetOrbitalList.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(1, Gm.playingStatu);
        Assert.True(Gm.btnGo.activeSelf);
        GameRun.NoExceptions();
    }

    [Fact]
    public void TooFewStarsAtTheEndIsAFailure()
    {
        Player player = Open(3);
        // On checkpoint 3 a straight stroke reaches the end but collects fewer stars than the
        // checkpoint needs.
        Draw(player, StartPoint, EndPoint);
        player.Do("click BtnGo");
        RunToResult(player, 6f);
        Assert.Contains("GameFailureNode/Describe \"The car reached the end, but it needs more stars\"", player.Show());
        Assert.False(ModuleLocalData.Instance.GetPlayData[3]["3"].IsFinish);
        GameRun.NoExceptions();
    }

    [Fact]
    public void ABrakeTrackStopsTheCarAndTooSlowIsAFailure()
    {
        Player player = Open(2);
        // A slower device: 20 frames a second, two or three physics steps in each.
        Time.frameTime = 0.05f;
        // Prop 3 is dropped 60 px right of the start, on the car's path.
        DragProp(player, "3", StartPoint + new Vector2(60, 0));
        player.Do("click BtnGo");
        RunToResult(player, 4f);
        Assert.Contains("GameFailureNode/Describe \"The car was too slow and stopped\"", player.Show());
        Assert.DoesNotContain("BtnDisplayPreset", player.Show());
        // The car stopped within 100 px of the start, so the brake, not the end of the track,
        // ended the run.
        Assert.InRange(Gm.rollercoasterCar.transform.position.x, StartPoint.x, StartPoint.x + 100);
        GameRun.NoExceptions();
    }

    [Fact]
    public void TheCarGoesRoundALoopAndLeavesItAtTheFarSide()
    {
        Player player = Open(3);
        // Where the first stroke ends and the loop is meant to snap in.
        Vector2 loopIn = new Vector2(900, 450);
        Draw(player, StartPoint, loopIn);
        // The loop prop is dropped near the stroke end; the next lines check that its snap point 1
        // lands on loopIn and that its child 3 is showing.
        DragProp(player, "4", new Vector2(1080, 555));
        Transform loop = Orb.realOrbitalListGb.Cast<Transform>().Single(t => t.tag == "Play3_roundOrbital");
        Assert.True((loopIn - RollercoasterPlay3Prop.GetRoundOrbitalAdsorbPoint(loop.gameObject, 1)).magnitude < 0.01f);
        Assert.True(loop.GetChild(3).gameObject.activeSelf);
        // The second stroke starts at the loop's snap point 2, so the track runs start, loop, end.
        Draw(player, RollercoasterPlay3Prop.GetRoundOrbitalAdsorbPoint(loop.gameObject, 2), EndPoint);

        player.Do("click BtnGo");
        float highest = 0;
        // Steps one frame at a time for at most 250 frames, or until the car is 200 px past the
        // loop's centre.
        for (int i = 0; i < 250 && Gm.rollercoasterCar.transform.position.x < loop.position.x + 200; i++)
        {
            player.Frames(1);
            highest = Mathf.Max(highest, Gm.rollercoasterCar.transform.position.y);
        }
        Assert.True(highest > loop.position.y + 50, "the car went over the top of the loop");
        // While running, loop child 1 shows and child 2 is hidden; stopping with Go swaps them
        // back.
        Assert.True(loop.GetChild(1).gameObject.activeSelf);
        Assert.False(loop.GetChild(2).gameObject.activeSelf);
        // The car stays above 150 px below the loop centre after leaving it, so it did not drop
        // off the far side.
        Assert.True(Gm.rollercoasterCar.transform.position.y > loop.position.y - 150);

        player.Do("click BtnGo");
        Assert.False(loop.GetChild(1).gameObject.activeSelf);
        Assert.True(loop.GetChild(2).gameObject.activeSelf);
        GameRun.NoExceptions();
    }

    [Fact]
    public void PauseStopsTimeAndContinuesResetsOrGoesBack()
    {
        Player player = Open(2);
        Draw(player, StartPoint, EndPoint);
        player.Do("click BtnGo");
        // Lets the car roll for half a second so that pausing has motion to freeze.
        player.Wait(0.5f);
        player.Do("click BtnPause");
        Assert.Equal(0f, Time.timeScale);
        Vector3 at = Gm.rollercoasterCar.transform.position;
        // With the time scale at 0, waiting does not move the car.
        player.Wait(0.5f);
        Assert.Equal(at, Gm.rollercoasterCar.transform.position);
        player.Do("click GamePauseNode/BtnContinue");
        Assert.Equal(1f, Time.timeScale);
        Assert.NotEqual(at, Gm.rollercoasterCar.transform.position);

        player.Do("click BtnPause");
        // Reset in the pause panel clears every stroke, brings time back to 1 and closes the
        // panel, which Show reports as missing.
        player.Do("click GamePauseNode/BtnReset");
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(Strokes());
        Assert.StartsWith("missing", player.Show("GamePauseNode"));

        player.Do("click BtnPause");
        // Back leaves the Play3 page and also restores the time scale that Pause set to 0.
        player.Do("click GamePauseNode/BtnBack");
        player.Wait(0.5f);
        Assert.IsNotType<RollercoasterPlay3Page>(PageManager.Instance.CurrentPage);
        Assert.Equal(1f, Time.timeScale);
        GameRun.NoExceptions();
    }
}
