/*
 * Checks the downhill roller-coaster level, Play2, through a scripted Player. StartFromBoard sets
 * a board tile as the level item, optionally signing in first, and loads the rollerCoasterPlay2
 * scene; RunTo steps frames until the shown distance reaches a goal, and Lane reads the car's
 * private sideways offset by reflection. RaceLevel2 drives level 2 by keys along a lane plan that
 * reaches the finish. The tests cover track building, lane changes, the clock, records, failures,
 * the first-level tutorial, a comma decimal culture and rebuilding the track.
 */
using System.Collections.Generic;
using System.Globalization;
using Miroza.Config;
using Miroza.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityPlayer;
using Xunit;

public class Play2Tests
{
    // Starts Play2 as the board's get-ready Enter does (from the board when signed in): the step's item in ModuleInfo,
    // then the level's scene and page.
    static Player StartFromBoard(int step, bool signIn = false)
    {
        Player player = GameRun.Start();
        // Signing in goes through the login page as a new player does; the record test uses it
        // before a record is saved.
        if (signIn)
        {
            player.Do("click LoginPage/Continue");
            player.Do("type LoginPanel/Phone 13800000000");
            player.Do("click LoginPanel/Confirm");
            player.Do("click LoginPage/Continue");
            player.Wait(1f);
        }
        ModuleInfo.InitItemData(ConfigUtils.GetConfig<StepPointConfig>().Get(step));
        LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("rollerCoasterPlay2", "Play2UIPage", false, null, null);
        player.Wait(0.5f);
        return player;
    }

    static float ShownDistance
    {
        get { return AppendTracks.instance.GetShowDistance().ToFloat(); }
    }

    // Runs frames until the car has come this far (in the distance the game shows) or has stopped.
    static void RunTo(Player player, float distance)
    {
        // Stops after 1000 frames, so a car that stalls short of the goal does not hang the test.
        for (int i = 0; i < 1000 && ShownDistance < distance; i++)
            player.Frames(1);
    }

    static float Lane
    {
        // horizontalDis is private; the tests read it as the lane: 0 in the centre, 0.5 one lane
        // to the right.
        get { return (float)typeof(AppendTracks).GetField("horizontalDis", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(AppendTracks.instance); }
    }

    // Level 2: the centre lane has water from the sixth section; the right lane is ice there and water later on.
    static void RaceLevel2(Player player)
    {
        // UpArrow starts the run; after 1.6 s D moves right, and after distance 30 A moves back to
        // the centre.
        player.Do("key UpArrow");
        player.Wait(1.6f);
        player.Do("key D");
        RunTo(player, 30f);
        player.Do("key A");
        player.Wait(4f);
    }

    [Fact]
    public void StartFromTheBoardBuildsTheStepsLevel()
    {
        Player player = StartFromBoard(15);
        // Tile 15 holds level 3, which builds 28 track children with the end object shown and no
        // select list.
        Assert.Equal("3", Play2SelectNode._txtName);
        Assert.Equal(28, AppendTracks.instance.transform.childCount);
        Assert.True(AppendTracks.instance.endObj.activeSelf);
        Assert.Equal("Play2", AudioManager.Instance.CurrentMusic);
        Assert.DoesNotContain("Select/Content", player.Show());
        GameRun.NoExceptions();
    }

    [Fact]
    public void WithoutALevelOneIsPickedAndBecomesTheLevelItem()
    {
        Player player = GameRun.Start();
        ModuleInfo.InitItemData(ConfigUtils.GetConfig<StepPointConfig>().Get(15)); // the board's last level, cleared by the page
        LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("SelectScene", "SelectScenePage");
        player.Wait(0.5f);
        player.Do("click SelectScenePage/Play2");
        player.Wait(0.5f);
        // Picking level 2 makes it the level item, with param "2" and belong 2.
        player.Do("click Select/Content/2");
        Assert.Equal("2", ModuleInfo.GetLevelItem().param);
        Assert.Equal(2, ModuleInfo.GetLevelItem().belong);
        Assert.True(AppendTracks.instance.endObj.activeSelf);
        RaceLevel2(player);
        Assert.Contains("GameSuccessNode/Title \"Downhill race-2\"", player.Show());
        GameRun.NoExceptions();
    }

    [Fact]
    public void TheRunStartsByKeyChangesLanesAndShowsSpeedAndTime()
    {
        Player player = StartFromBoard(12);
        player.Do("key UpArrow");
        // The speed is still 0 right after the key; the run gets going during the wait.
        Assert.Equal(0f, AppendTracks.instance.CurRunSpeed);
        player.Wait(1.6f);
        player.Do("key D");
        // Frame by frame the clock only goes on, through each whole second too (00:00:98, 00:01:00).
        string clock = "";
        // The time is fixed-width and zero-padded, so ordinal order is time order; the empty
        // starting value compares below any text.
        for (int i = 0; i < 75; i++)
        {
            player.Frames(1);
            string shown = player.Find("ShowInfo/Time", out string error).GetComponent<UnityEngine.UI.Text>().text;
            Assert.True(string.CompareOrdinal(shown, clock) >= 0, clock + " then " + shown);
            clock = shown;
        }
        // After D the car sits about one lane, 0.5, to the right.
        Assert.Equal(0.5f, Lane, 2);
        Assert.InRange(Lane, 0.5f, 0.5025f); // slowing into the lane, it stops near it
        Assert.True(AppendTracks.instance.CurRunSpeed > 1f);
        string ui = player.Show();
        Assert.Matches("ShowInfo/Speed \"[1-9][0-9]*km/h\"", ui);
        Assert.Matches("ShowInfo/Time \"00:0[1-9]:[0-9]{2}\"", ui);
        player.Do("key A");
        player.Wait(1.5f);
        // A moves it back to the centre.
        Assert.Equal(0f, Lane, 2);
        GameRun.NoExceptions();
    }

    [Fact]
    public void AFinishedRaceSavesTheRecordAndAFailureShowsIt()
    {
        Player player = StartFromBoard(12, true);
        RaceLevel2(player);
        // The record's time is the part before the first '|'.
        string record = ModuleLocalData.Instance.GetPlayData[2]["2"].RecordData.Split('|')[0];
        Assert.Matches("00:0[0-9]:[0-9]{2}", record);
        string ui = player.Show();
        Assert.Contains("GameSuccessNode/Score/Current \"Time: <color=\"90ed23\">" + record + "</color>\"", ui);
        Assert.Contains("No record yet", ui);
        // The beaten percent comes from the level's par time, inside its range.
        int beaten = (int)((ModuleInfo.GetLevelItem().highestScore - AppendTracks.instance.GetUseTimef().ToFloat()) * 0.2f * 100);
        Assert.InRange(beaten, 23, 98);
        Assert.Contains("GameSuccessNode/Achievement \"Better than " + beaten + "% of players\"", ui);
        Assert.Equal(0f, Time.timeScale);
        // Reset restarts time and the distance from 0; without a lane change the car then fails
        // short of 40, and the failure panel shows the saved best.
        player.Do("click GameSuccessNode/BtnGroup/BtnReset");
        player.Wait(1f);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0f, ShownDistance);
        player.Do("key UpArrow");
        player.Wait(8f);
        Assert.Contains("GameFailureNode/Score/History \"Best:  " + record + "\"", player.Show());
        Assert.True(ShownDistance < 40f);
        GameRun.NoExceptions();
        player.Do("click GameFailureNode/BtnBack");
        player.Wait(1f);
        Assert.Equal("Module", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void StayingOnSandStallsTheCar()
    {
        Player player = GameRun.Start();
        // The trailing 1 marks the first level's tutorial as done, as Play1Tests does, so tile 6
        // starts without it.
        ModuleLocalData.Instance.UpdatePlayData(2, "1", 0, "0", false, 1);
        ModuleInfo.InitItemData(ConfigUtils.GetConfig<StepPointConfig>().Get(6));
        LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("rollerCoasterPlay2", "Play2UIPage", false, null, null);
        player.Wait(0.5f);
        // Without a lane change the car stays on the sand and is expected to stop between 30 and
        // 45.
        player.Do("key UpArrow");
        player.Wait(8f);
        Assert.Contains("GameFailureNode/Tip \"The car stopped. Pick a faster lane!\"", player.Show());
        Assert.InRange(ShownDistance, 30f, 45f);
        Assert.Contains("Voice_Yeah", AudioManager.Instance.PlayedSfx);
        GameRun.NoExceptions();
    }

    [Fact]
    public void TheFirstLevelTeachesLanesByTapsAndSavesTheTutorialDone()
    {
        Player player = StartFromBoard(6);
        // The two centre taps move the tutorial on before the car runs.
        foreach (string tap in new[] { "960 500", "960 500" })
        {
            player.Do("press " + tap);
            player.Do("release");
            player.Wait(0.2f);
        }
        // During the tutorial the D key is expected not to move the car.
        player.Do("key D");
        Assert.Equal(0f, Lane);
        float[] stops = { 16.5f, 60f, 104f };
        string[] taps = { "1500 500", "400 500", "400 500" };
        // At each stop the car waits, its distance unchanged after half a second, until the tap
        // shown (right, then left twice) lets it go on.
        for (int i = 0; i < stops.Length; i++)
        {
            RunTo(player, stops[i]);
            float stoppedAt = ShownDistance;
            player.Wait(0.5f);
            Assert.Equal(stoppedAt, ShownDistance);
            player.Do("press " + taps[i]);
            player.Do("release");
        }
        player.Wait(2f);
        // A last left tap and four seconds bring the finish, and the tutorial is saved as done.
        player.Do("press 400 500");
        player.Do("release");
        player.Wait(4f);
        Assert.Contains("GameSuccessNode", player.Show());
        Assert.Equal(1, ModuleLocalData.Instance.GetPlayData[2]["1"].IsFinishTutorial);
        GameRun.NoExceptions();
    }

    [Fact]
    public void TheClockRunsUnderACommaDecimalCulture()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // A clone of the invariant culture with ',' as the decimal separator; the old culture is
        // restored in finally so later tests are unaffected.
        CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        CultureInfo.CurrentCulture = comma;
        try
        {
            Player player = StartFromBoard(12);
            player.Do("key UpArrow");
            player.Wait(2.5f);
            Assert.Matches("ShowInfo/Time \"00:0[1-9]:[0-9]{2}\"", player.Show());
            GameRun.NoExceptions();
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void AFirstClearWithoutARecordEntrySavesTheTime()
    {
        Player player = StartFromBoard(12);
        // Removing level 2's entry makes this a first clear with no record to compare; the race
        // must create the entry.
        ModuleLocalData.Instance.GetPlayData[2].Remove("2");
        RaceLevel2(player);
        Assert.Contains("Last best: <color=\"2bdef5\">No record yet</color>", player.Show());
        Assert.Matches("00:0[0-9]:[0-9]{2}", ModuleLocalData.Instance.GetPlayData[2]["2"].RecordData);
        GameRun.NoExceptions();
    }

    [Fact]
    public void ALevelFileWithAnEmptyEntryBuildsAllSectionsAndLikeCurvesShareAMesh()
    {
        // Resources' private s_Cache is read by reflection so that a TextAsset can stand in for
        // the level 2 data file.
        Dictionary<string, Object> cache = (Dictionary<string, Object>)typeof(Resources).GetField("s_Cache", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
        // Six ';'-separated entries with the third one empty; the test expects six track children,
        // so the empty entry still gets a section, and children 2 and 3 share each Sign mesh.
        cache["UnityEngine.TextAsset:Play2/data/2"] = new TextAsset("0,0,1|1|1;1,0,1|1|1;;1,0,1|1|1;1,0,1|1|1;0,0,1|1|1");
        try
        {
            StartFromBoard(12);
            Transform track = AppendTracks.instance.transform;
            Assert.Equal(6, track.childCount);
            Assert.True(AppendTracks.instance.endObj.activeSelf);
            for (int j = 0; j < 3; j++)
                Assert.Same(track.GetChild(2).Find("Sign").GetChild(j).GetComponent<MeshFilter>().sharedMesh, track.GetChild(3).Find("Sign").GetChild(j).GetComponent<MeshFilter>().sharedMesh);
            GameRun.NoExceptions();
        }
        finally
        {
            Resources.root = Resources.root; // setting the root clears the resource cache
        }
    }

    [Fact]
    public void LoadingAnotherLevelReplacesTheTrack()
    {
        Player player = StartFromBoard(12);
        Play2SelectNode._txtName = "3";
        // Init with the name set to 3 must replace level 2's track with level 3's 28 children, not
        // add to it.
        AppendTracks.instance.Init();
        player.Frames(1);
        Assert.Equal(28, AppendTracks.instance.transform.childCount);
        GameRun.NoExceptions();
    }
}
