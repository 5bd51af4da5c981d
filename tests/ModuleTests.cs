/*
 * Drives the game through a scripted Player to check the step board hub: booting from fresh, older
 * and advanced saves, walking and entering tiles, tapping tiles by state, the title bar, settings,
 * the get-ready panel, the report card, the leaderboard and the score. Start, Boot and BootAtStep
 * build on each other: each writes state into ModuleLocalData and then restarts the game on the
 * same save directory, so the board is rebuilt from what was saved. Item, State, Shown and Tap are
 * thin lookups; Tap turns a tile number into a screen point. Most tests end with
 * GameRun.NoExceptions, so a logged exception fails them.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Miroza.SaveData;
using Miroza.Config;
using Miroza.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityPlayer;
using Xunit;

// The board (res/Config/StepPointConfig.json): 1 Start, 2 Class, 3 Empty, 4 Play1-1, 5 Wiki, 6 Play2-1, 7 Test, 8 Play3-1,
// 9 Box, 10 Empty, 11-16 Play levels 2 and 3, 17 Explore (terminal). Tile i is at screen (960 + (i - 9) * 100, 540).
public class ModuleTests
{
    // A new start of the game has its statics fresh: the save data kept in a static of its own type are read again.
    static Player Start(string saveDir)
    {
        // Clicks Continue once; only a save without a login phone then needs the phone typed,
        // confirmed and Continue clicked a second time to reach the hub.
        var player = GameRun.Start(saveDir);
        player.Do("click LoginPage/Continue");
        if (PlayerInfo.Instance.LoginPhone == "")
        {
            player.Do("type LoginPanel/Phone 13800000000");
            player.Do("click LoginPanel/Confirm");
            player.Do("click LoginPage/Continue");
        }
        // The one-second wait lets the hub load before NoExceptions checks the log and the caller
        // reads the singletons.
        player.Wait(1f);
        GameRun.NoExceptions();
        return player;
    }

    // At the hub, the first visit's tutorial done.
    static Player Boot(string saveDir = null)
    {
        saveDir = saveDir ?? GameRun.NewSaveDir();
        var player = Start(saveDir);
        // A save whose tutorial is already done is returned as is; otherwise the tutorial is
        // marked finished in the save and the game is started again, so the hub is rebuilt without
        // the tutorial script.
        if (ModuleLocalData.Instance.IsFinishTutorial)
            return player;
        ModuleLocalData.Instance.FinishModuleTutorial();
        return Start(saveDir);
    }

    // The tipball stands on the step (landed there, Ready), the game restarted on that save.
    static Player BootAtStep(int step, string saveDir = null)
    {
        saveDir = saveDir ?? GameRun.NewSaveDir();
        // The first Boot creates the save and clears the tutorial; the state changes below go into
        // that save before the second Boot reloads it.
        Boot(saveDir);
        // MoveStep counts tiles from tile 1, so MoveStep(step - 1) lands on step; for step 8 it
        // moves 7 tiles.
        ModuleLocalData.Instance.MoveStep(step - 1);
        // The landing tile is then forced to Ready, the state M2 expects after a walk, so the
        // board offers Enter on it.
        ModuleLocalData.Instance.ChangeStep(Item(step), StepPointState.Ready);
        return Boot(saveDir);
    }

    static StepPointConfigItem Item(int id)
    {
        return ConfigUtils.GetConfig<StepPointConfig>().Get(id);
    }

    static StepPointState State(int id)
    {
        return ModuleLocalData.Instance.GetStepPointState(id);
    }

    static bool Shown(Player player, string path)
    {
        // Find returns null for a path it cannot find; its error text is ignored, so this only
        // answers whether the object is there.
        return player.Find(path, out string error) != null;
    }

    static void Tap(Player player, int tile)
    {
        // Tile 6 gives 960 + (6 - 9) * 100 = 660 and tile 2 gives 260, both on the 540 line; tile
        // 9 is the screen centre. A press followed by a release is a tap.
        player.Do("press " + (960 + (tile - 9) * 100) + " 540");
        player.Do("release");
    }

    [Fact]
    public void M1_BootBuildsTheBoardFromConfigAndSave()
    {
        string dir = GameRun.NewSaveDir();
        var player = Start(dir);
        Assert.IsType<ModulePage>(PageManager.Instance.CurrentPage);
        Assert.Equal("Hall", AudioManager.Instance.CurrentMusic);
        Assert.True(ModuleInfo.isOpenedApplication);
        // On a fresh save the hub opens with the app tutorial script running.
        Assert.Equal("App/APP", Miroza.Tutorial.TutorialManager.Instance.GetCurrentScript().Name);
        Assert.Equal(17, ModuleController.Instance.GetStepTrans.Count);
        // The ball starts on tile 1 at world x -8; with the -4 checked below after four tiles,
        // this fixes one world unit per tile, x = tile - 9.
        Assert.Equal(-8f, ModuleController.Instance.tipBall.transform.position.x, 3);
        Assert.Contains("Button/Go/Button", player.Show());
        ModuleLocalData.Instance.FinishModuleTutorial();
        // Moving 4 tiles from tile 1 puts the ball on tile 5 in the save; the next Start reloads
        // it.
        ModuleLocalData.Instance.MoveStep(4);
        Start(dir);
        Assert.Null(Miroza.Tutorial.TutorialManager.Instance.GetCurrentScript());
        // Tiles behind the ball are Pass and tiles ahead of it Unpass, and the Unpass state picks
        // the tile's material.
        Assert.Equal(StepPointState.Pass, State(4));
        Assert.Equal(StepPointState.Unpass, State(6));
        Assert.Equal(-4f, ModuleController.Instance.tipBall.transform.position.x, 3);
        Assert.Equal("UnpassTexture", ModuleController.Instance.GetStepTransform(6).Find("Texture").GetComponent<MeshRenderer>().sharedMaterial.name);
        GameRun.NoExceptions();
    }

    [Fact]
    public void M1_BootsFromASaveOfAnOlderBoard()
    {
        // A save from before Play3 level 3 was on the board and before the tiles' states were kept.
        string dir = GameRun.NewSaveDir();
        Boot(dir);
        // Dropping Play3's level 3 and then the saved stepPointStates field imitates the older
        // save described above.
        ModuleLocalData.Instance.GetPlayData[3].Remove("3");
        ModuleLocalData.Instance.Save();
        string file = Path.Combine(dir, "ModuleLocalData.json");
        // The pattern removes the field only when it holds a string and is followed by a comma.
        File.WriteAllText(file, Regex.Replace(File.ReadAllText(file), "\"stepPointStates\":\"[^\"]*\",", ""));
        var player = Boot(dir);
        // Booting must add the missing level back, unfinished, and still build a usable board with
        // Go.
        Assert.False(ModuleLocalData.Instance.GetPlayData[3]["3"].IsFinish);
        Assert.Contains("Button/Go/Button", player.Show());
        GameRun.NoExceptions();
    }

    [Fact]
    public void M1_LeavingTheBoardReleasesIt()
    {
        var player = Boot();
        // Opening the board again while on it is expected to leave a single SetExtraArtCallback
        // handler, not one per load.
        LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("Module", "ModulePage", false, null, null);
        player.Wait(3f);
        Assert.Single(ModuleController.SetExtraArtCallback.GetInvocationList());
        // After switching to another scene the test expects each of the four board singletons to
        // be null.
        LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("SelectScene", "SelectScenePage");
        player.Wait(1f);
        Assert.Null(ModuleController.Instance);
        Assert.Null(ModuleDataBase.Instance);
        Assert.Null(ModulePage.Instance);
        Assert.Null(ModuleCameraAnimation.Instance);
        GameRun.NoExceptions();
    }

    [Fact]
    public void M2_GoWalksPassesTilesAndLandsReady()
    {
        var player = Boot();
        player.Do("click ModuleOtherNode/Button/Go/Button");
        // The landing tile is not fixed, so the checks hold for any tile past 1 that is not Empty:
        // every tile walked over is Pass and the last one Ready.
        player.Wait(6f);
        int step = ModuleLocalData.Instance.Step;
        Assert.True(step > 1);
        Assert.NotEqual(StepPointType.Empty, Item(step).stepPointType);
        for (int i = 2; i < step; i++)
            Assert.Equal(StepPointState.Pass, State(i));
        Assert.Equal(StepPointState.Ready, State(step));
        Assert.Contains("Button/Enter/Button", player.Show());
        Assert.DoesNotContain("Button/Go/Button", player.Show());
        // The save is read from Application.persistentDataPath, which the test takes to be the
        // directory Boot made.
        Assert.Contains("\"step\":" + step, File.ReadAllText(Path.Combine(Application.persistentDataPath, "ModuleLocalData.json")));
        GameRun.NoExceptions();
    }

    [Theory]
    [InlineData(5, "BaiKeExaminationHomePage")]
    [InlineData(7, "BaiKeExaminationHomePage")]
    public void M3_EnterOpensTheStepsPage(int step, string page)
    {
        // Both the Wiki (5) and Test (7) tiles open the same page, and entering records the tile
        // as the current level item.
        var player = BootAtStep(step);
        player.Do("click ModuleOtherNode/Button/Enter/Button");
        player.Wait(0.5f);
        Assert.Equal(page, PageManager.Instance.CurrentPage.GetType().Name);
        Assert.Equal(step, ModuleInfo.GetLevelItem().id);
        GameRun.NoExceptions();
    }

    [Fact]
    public void M3_EnterClassPlaysTheVideoAndFinishes()
    {
        var player = BootAtStep(2);
        player.Do("click ModuleOtherNode/Button/Enter/Button");
        // Entering Class plays video 1 and finishes the tile within the same click, giving touch
        // back to the camera and offering Go for the next walk.
        Assert.Equal("1", VideoPlayManager.Instance.LastVideo);
        Assert.Equal(StepPointState.Finish, State(2));
        Assert.True(ModuleCameraAnimation.Instance.isEnableTouch);
        Assert.Contains("Button/Go/Button", player.Show());
        GameRun.NoExceptions();
    }

    [Fact]
    public void M3_ClassOfflineAsksFirstAndFinishesOnOk()
    {
        var player = BootAtStep(2);
        // The variable is set only around the click and cleared in finally, so later tests run
        // online even if the click throws.
        Environment.SetEnvironmentVariable("GAME_OFFLINE", "1");
        try
        {
            player.Do("click ModuleOtherNode/Button/Enter/Button");
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_OFFLINE", null);
        }
        Assert.Contains(LocalizationConfig.Instance.GetStringById(3073), player.Show("PromptManager/MessageBox"));
        // Offline, the tile stays Ready until the message box is answered with Yes.
        Assert.Equal(StepPointState.Ready, State(2));
        player.Do("click PromptManager/MessageBox/Yes");
        Assert.Equal(StepPointState.Finish, State(2));
        GameRun.NoExceptions();
    }

    [Fact]
    public void M3_M9_LandingOnExploreFinishesTheModule()
    {
        string dir = GameRun.NewSaveDir();
        var player = BootAtStep(16, dir);
        // Finishing tile 16 lets Go walk on; tile 17 is the last, so the walk can only land there.
        ModuleController.Instance.FinishStep(Item(16));
        player.Do("click ModuleOtherNode/Button/Go/Button");
        player.Wait(6f);
        Assert.True(ModuleLocalData.Instance.IsFinish);
        Assert.Equal(StepPointState.Finish, State(17));
        Assert.Equal("Explore", LoadSceneManager.Instance.CurrentScene);
        // After a restart the ball stands on tile 17 at x 17 - 9 = 8 and, with the module
        // finished, only Enter is offered.
        player = Boot(dir);
        Assert.Equal(new Vector3(8, 1, 0), ModuleController.Instance.tipBall.transform.position);
        Assert.DoesNotContain("Button/Go/Button", player.Show());
        Assert.Contains("Button/Enter/Button", player.Show());
        GameRun.NoExceptions();
    }

    [Fact]
    public void M4_TapTilesByState()
    {
        var player = BootAtStep(4);
        // Tile 6 is ahead of the ball on tile 4 and still Unpass, so tapping it only shows a
        // floating tip.
        Tap(player, 6);
        Assert.Contains(LocalizationConfig.Instance.GetStringById(2022), player.Show("PromptManager/FloatingTip"));
        // Tile 2 is behind the ball and tappable: the camera selects it and, being Class, it plays
        // its video and finishes.
        Tap(player, 2);
        player.Wait(0.5f);
        Assert.Equal(2, ModuleCameraAnimation.Instance.CurrentClickItem.id);
        Assert.Equal("1", VideoPlayManager.Instance.LastVideo);
        Assert.Equal(StepPointState.Finish, State(2));
        player.Wait(3f);
        // Tile 4 is still Ready, so once the camera settles the board offers Enter and not Go.
        Assert.True(Shown(player, "ModuleOtherNode/Button/Enter/Button"));
        Assert.False(Shown(player, "ModuleOtherNode/Button/Go/Button"));
        Tap(player, 4);
        player.Wait(0.5f);
        Assert.Contains("Slingshot", player.Show("ModuleGetReadyNode/panel/TargetName"));
        player.Do("click ModuleGetReadyNode/return");
        // Finishing tile 4 directly turns the bottom button back to Go.
        ModuleController.Instance.FinishStep(Item(4));
        Assert.True(Shown(player, "ModuleOtherNode/Button/Go/Button"));
        // A tap at the screen centre, tile 9, is expected to bring up the achievement panel with
        // its score.
        Tap(player, 9);
        Assert.Contains("AchievementNode/panel/Score", player.Show());
        GameRun.NoExceptions();
    }

    [Fact]
    public void M5_TitleBarScoreLikesAndDebugFinishAll()
    {
        string dir = GameRun.NewSaveDir();
        var player = Boot(dir);
        // Without debug the star button leaves tile 5 Unpass.
        player.Do("click ModuleTitleNode/Title/star");
        Assert.Equal(StepPointState.Unpass, State(5));
        // A finished Class tile is expected to show as 100 energy and no likes after a restart.
        ModuleLocalData.Instance.ChangeStep(Item(2), StepPointState.Finish);
        player = Boot(dir);
        player.Wait(3f);
        Assert.Contains("\"100\"", player.Show("ModuleTitleNode/Title/energyBg/energyNumber"));
        Assert.Contains("\"0\"", player.Show("ModuleTitleNode/Title/heart/heartNumber"));
        // A won level, then back to the board as a game goes back: the title shows the score the report card shows.
        ModuleLocalData.Instance.UpdatePlayData(1, "1", 2, "300", true, 1);
        // Reopening the board the way a level's return does must refresh the title's score from
        // the won record.
        LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("Module", "ModulePage", false, null, null);
        player.Wait(3f);
        string title = player.Show("ModuleTitleNode/Title/energyBg/energyNumber");
        Assert.DoesNotContain("\"100\"", title);
        player.Do("click ModuleOtherNode/Button/Achievement/Button");
        // The title text is cut from its first quote, so the score panel must show the same quoted
        // number.
        Assert.Contains(title.Substring(title.IndexOf('"')), player.Show("AchievementNode/panel/Score"));
        player.Do("click AchievementNode/panel/Close");
        player.Do("click ModuleTitleNode/Title/option");
        Assert.Contains("OptionNode/Close", player.Show());
        // Debug is on only for the click and reset in finally; with it, the star finishes every
        // tile up to 16 but leaves the module itself unfinished.
        DebugConfigController.Instance._Debug = true;
        try
        {
            player.Do("click ModuleTitleNode/Title/star");
        }
        finally
        {
            DebugConfigController.Instance._Debug = false;
        }
        Assert.Equal(StepPointState.Finish, State(16));
        Assert.False(ModuleLocalData.Instance.IsFinish);
        GameRun.NoExceptions();
    }

    [Fact]
    public void M6_SettingsTogglesAndNickname()
    {
        var player = Boot();
        player.Do("click ModuleTitleNode/Title/option");
        // One click turns music off and switches the toggle to its No child.
        player.Do("click OptionNode/Music");
        Assert.False(AudioManager.Instance.Music);
        Assert.True(Shown(player, "OptionNode/Music/No"));
        // A name with a space and '!' is expected to be rejected, leaving the nickname empty.
        player.Do("type OptionNode/NickName/Input bad name!");
        player.Do("click OptionNode/NickName/Modify");
        Assert.Equal("", PlayerInfo.Instance.Nickname);
        string url = HttpConnection.Instance.BaseUrl;
        // With the base URL set to GameRun.FreeLoopbackUrl the change is expected to fail, leaving
        // the name empty and showing a tip; the URL is put back right after the click.
        HttpConnection.Instance.BaseUrl = GameRun.FreeLoopbackUrl();
        player.Do("type OptionNode/NickName/Input Tibo");
        player.Do("click OptionNode/NickName/Modify");
        HttpConnection.Instance.BaseUrl = url;
        Assert.Equal("", PlayerInfo.Instance.Nickname);
        Assert.Contains(LocalizationConfig.Instance.GetStringById(3058), player.Show("PromptManager/FloatingTip"));
        player.Wait(2f);
        player.Do("type OptionNode/NickName/Input Tibo");
        player.Do("click OptionNode/NickName/Modify");
        Assert.Equal("Tibo", PlayerInfo.Instance.Nickname);
        Assert.Contains("\"Tibo\"", player.Show("ModuleTitleNode/Title/NameBg/name"));
        Assert.Contains(LocalizationConfig.Instance.GetStringById(2029), player.Show("PromptManager/FloatingTip"));
        player.Do("click OptionNode/Close");
        // Restarting on the same save shows that both the music setting and the nickname were
        // stored.
        player = Boot(Application.persistentDataPath);
        Assert.False(AudioManager.Instance.Music);
        Assert.Equal("Tibo", PlayerInfo.Instance.Nickname);
        GameRun.NoExceptions();
    }

    [Fact]
    public void M7_M8_GetReadyShowsRecordAndEnterStartsTheLevel()
    {
        string dir = GameRun.NewSaveDir();
        BootAtStep(8, dir);
        // A won record for Play3 level 1 is written before the restart, so the tile and the panel
        // both show it.
        ModuleLocalData.Instance.UpdatePlayData(3, "1", 2, "2", true, 1);
        var player = Boot(dir);
        Assert.Equal(StepPointState.Finish, State(8));
        Transform tile = ModuleController.Instance.GetStepTransform(8);
        // For this record the test expects the tile's first star lit and its second dark.
        Assert.True(tile.Find("BlackStar1/YellowStar").gameObject.activeInHierarchy);
        Assert.False(tile.Find("BlackStar2/YellowStar").gameObject.activeInHierarchy);
        Tap(player, 8);
        player.Wait(0.5f);
        string panel = player.Show("ModuleGetReadyNode");
        Assert.Contains("Rollercoaster", panel);
        Assert.Contains(LocalizationConfig.Instance.GetStringById(2002, "2"), panel);
        Assert.True(Shown(player, "ModuleGetReadyNode/panel/Star2"));
        Assert.False(Shown(player, "ModuleGetReadyNode/panel/Star3"));
        // Enter on the panel starts the level: the item for tile 8 becomes the level item and the
        // Play3 scene loads.
        player.Do("click ModuleGetReadyNode/panel/Enter");
        Assert.Equal(8, ModuleInfo.GetLevelItem().id);
        Assert.Equal("rollerCoasterPlay3", LoadSceneManager.Instance.CurrentScene);
        GameRun.NoExceptions();
    }

    [Fact]
    public void M10_ReportCardShowsScoreAndGrade()
    {
        var player = BootAtStep(4);
        player.Do("click ModuleOtherNode/Button/Achievement/Button");
        string card = player.Show("AchievementNode");
        // On a fresh save at tile 4 the card shows a score of 0 and only the first grade.
        Assert.Contains("\"0\"", card);
        Assert.Contains("Level1", card);
        Assert.DoesNotContain("Level2", card);
        player.Do("click AchievementNode/panel/Close");
        GameRun.NoExceptions();
    }

    [Fact]
    public void S2_LeaderboardOfScores()
    {
        // A new server is used so the rank comes from this run; any rank starting with a digit
        // from 1 to 9 passes.
        GameRun.UseNewServer();
        string dir = GameRun.NewSaveDir();
        Boot(dir);
        ModuleLocalData.Instance.ChangeStep(Item(2), StepPointState.Finish);
        var player = Boot(dir);
        player.Do("click ModuleTitleNode/Title/midbg");
        string board = player.Show("LeaderboardNode");
        // The finished Class tile's 100 appears both as the player's score and in the score label.
        Assert.Contains("MyScore/Underline/Number \"100\"", board);
        Assert.Matches("MyRank/Underline/Number \"[1-9]", board);
        Assert.Contains("ScoreLabel/Score \"100\"", board);
        GameRun.NoExceptions();
    }

    [Fact]
    public void X1_BoxStepOpensTheBoxPageAndBack()
    {
        var player = BootAtStep(9);
        // Entering the Box tile opens the box page and finishes the tile at once.
        player.Do("click ModuleOtherNode/Button/Enter/Button");
        Assert.IsType<BoxHomePage>(PageManager.Instance.CurrentPage);
        Assert.Equal(StepPointState.Finish, State(9));
        player.Do("click BoxWorksNode/Works/Content/box_pic_1_10");
        Assert.True(Shown(player, "BoxWorksNode/BigImgMask/BigImg"));
        // Back returns to the board, where the finished tile lets Go be offered.
        player.Do("click BoxTopTitleNode/Back");
        Assert.IsType<ModulePage>(PageManager.Instance.CurrentPage);
        Assert.Contains("Button/Go/Button", player.Show());
        GameRun.NoExceptions();
    }

    [Fact]
    public void ScoreCountsFinishedStepsAndPlayRecords()
    {
        Boot();
        ModuleLocalData.Instance.ChangeStep(Item(2), StepPointState.Finish);
        ModuleLocalData.Instance.UpdatePlayData(1, "1", 0, "300", true);
        ModuleLocalData.Instance.UpdatePlayData(2, "1", 0, "00:10:00||500", true);
        ModuleLocalData.Instance.UpdatePlayData(3, "2", 3, "3", true);
        ModuleLocalData.Instance.UpdatePlayData(3, "3", 1, "1", false);
        // 100 energy + 300 * 1 + (2 * 15 - 10) * 10 + 3 * 50
        Assert.Equal(750, ModuleLocalData.Instance.GetPlaynovateScore().ToInt());
        // The terms are 100 + 300 + 200 + 150 = 750, and the method and the PlaynovateScore
        // property must agree.
        Assert.Equal(750, ModuleLocalData.Instance.PlaynovateScore.ToInt());
    }

    [Fact]
    public void M8_ResultOfALevelOffTheBoardKeepsItsStars()
    {
        Boot();
        // Level 9 has no tile on the board, yet its result is still stored with its rank.
        ModuleLocalData.Instance.UpdatePlayData(3, "9", 2, "2", true);
        Assert.Equal(2, ModuleLocalData.Instance.GetPlayData[3]["9"].Rank);
    }
}
