/*
 * Checks the slingshot level, Play1, through a scripted Player. StartFromBoard sets a board tile
 * as the level item before loading the Play1 scene, while StartFromSelectScenePage goes through
 * the scene select page, which clears that item, so the level opens on its mode select node. Shoot
 * waits for the ball and cars to settle, solves the drag for a chosen flight and plays it as
 * press, drag and release. Tests chain shots to check score, combo, lives, task progress and the
 * success, failure and pause panels; Db is a short path to the level's data singleton.
 */
using Miroza.Config;
using Miroza.Tutorial;
using Miroza.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityPlayer;
using Xunit;

public class Play1Tests
{
    // Starts Play1 as the board's get-ready Enter does: the step's item in ModuleInfo, then the level's scene and page.
    static Player StartFromBoard(int step)
    {
        Player player = GameRun.Start();
        ModuleLocalData.Instance.UpdatePlayData(1, "1", 0, "0", false, 1); // the level-1 tutorial (TutorialTests) is behind the player
        // Tile 4 is Play1-1 on the board; tile 11 is one of its later levels and opens in Hard
        // mode.
        ModuleInfo.InitItemData(ConfigUtils.GetConfig<StepPointConfig>().Get(step));
        LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("Play1", "Play1Page", false, null, null);
        player.Wait(0.5f);
        return player;
    }

    // Starts Play1 without a level as the program does (the settings' Cheat in debug, Play1's select Return): SelectScenePage
    // clears the level item that the board left and loads the game's scene and page.
    static Player StartFromSelectScenePage()
    {
        Player player = GameRun.Start();
        // Tile 11 is set first so the test also shows the select page clearing a level item the
        // board left.
        ModuleInfo.InitItemData(ConfigUtils.GetConfig<StepPointConfig>().Get(11));
        LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("SelectScene", "SelectScenePage");
        player.Wait(0.5f);
        player.Do("click SelectScenePage/Play1");
        player.Wait(0.5f);
        return player;
    }

    // Once the ball is ready and the cars are in place, drags from the screen's middle so that the ball, launched as the
    // game launches it, flies for t seconds to the point above the car (or to target when given), and releases.
    static void Shoot(Player player, int car, float t = 1.1f, Vector2? target = null)
    {
        Play1PlayerManager pm = Play1PlayerManager.Instance;
        Transform rim = pm.Cars[0].parent;
        // Waits up to 500 frames for the Ready state and for the cars' parent to reach the rim
        // vertex's x; after that it shoots anyway.
        for (int i = 0; i < 500 && (pm.playerState != Play1PlayerManager.PlayerState.Ready || rim.position.x != Play1ConstantData.Instance.RimVertex.x); i++)
            player.Frames(1);
        // By default the aim is 0.3 above the chosen car.
        Vector2 to = target ?? (Vector2)pm.Cars[car].position + new Vector2(0f, 0.3f);
        // Solves to = ball + 0.5 * g * t² + drag * (0.1 - FireFroceCoefficient * t) for drag, the
        // flight this helper takes such a drag to give; the denominator must not be zero for the
        // chosen t.
        Vector2 drag = (to - (Vector2)pm.transform.position - 0.5f * Physics2D.gravity * t * t) / (0.1f - Play1ConstantData.Instance.FireFroceCoefficient * t);
        Vector3 press = new Vector3(960f, 700f, 10f);
        // The world-space drag is added to the press point's world position and mapped back to the
        // screen, so the drag end is in pixels; z 10 is the depth ScreenToWorldPoint uses.
        Vector3 end = Camera.main.WorldToScreenPoint(Camera.main.ScreenToWorldPoint(press) + (Vector3)drag);
        player.Do("press 960 700");
        player.Do("drag " + (int)end.x + " " + (int)end.y);
        player.Do("release");
        // Two seconds let the flight and its scoring finish before the caller checks.
        player.Wait(2f);
    }

    static Play1DataBase Db
    {
        get { return Play1DataBase.Instance; }
    }

    [Fact]
    public void StartFromTheBoardPlaysTheStepsMode()
    {
        Player player = StartFromBoard(11);
        // Tile 11 selects Hard, which starts straight in Play with a four-car task, five lives and
        // no select node.
        Assert.Equal(Play1Mode.Hard, Db.Mode);
        Assert.Equal(Play1GameState.Play, Play1GameManager.Instance.GameState);
        Assert.Equal(Play1PlayerManager.PlayerState.Ready, Play1PlayerManager.Instance.playerState);
        Assert.Equal("Play1", AudioManager.Instance.CurrentMusic);
        string ui = player.Show();
        Assert.Contains("Task/Progress \"0 / 4\"", ui);
        Assert.Contains("LifeIcon/Count \"×5\"", ui);
        Assert.DoesNotContain("SelectLevel", ui);
        GameRun.NoExceptions();
    }

    [Fact]
    public void WithoutALevelTheModeIsChosenOnTheSelectNode()
    {
        Player player = StartFromSelectScenePage();
        Assert.Equal(Play1GameState.Select, Play1GameManager.Instance.GameState);
        player.Do("click SelectLevel/Challenge");
        Assert.Equal(Play1Mode.Challenge, Db.Mode);
        Assert.Equal(Play1GameState.Play, Play1GameManager.Instance.GameState);
        // Once a mode is chosen the select node's buttons are inactive, which Execute reports
        // instead of failing.
        Assert.StartsWith("inactive", player.Execute("click SelectLevel/Nomal"));
        GameRun.NoExceptions();
    }

    [Fact]
    public void DraggingAimsWithPowerAndReleaseFires()
    {
        Player player = StartFromBoard(4);
        Rigidbody2D ball = Play1PlayerManager.Instance.GetComponent<Rigidbody2D>();
        player.Do("press 960 700");
        // Dragging down and left from the press point is expected to give a low power, with the
        // first light lit and the ninth dark, and to draw the guide line.
        player.Do("drag 500 150");
        Transform power = Play1Page.Instance.GameRunningNode.transform.Find("PowerLight");
        Assert.True(power.Find("1").gameObject.activeSelf && !power.Find("9").gameObject.activeSelf);
        Assert.True(Play1PlayerManager.Instance.transform.parent.Find("GuideLineParent").childCount > 0);
        player.Do("release");
        // Release launches the ball to the right, opposite to the drag, under full gravity.
        Assert.Equal(Play1PlayerManager.PlayerState.Firing, Play1PlayerManager.Instance.playerState);
        Assert.True(ball.velocity.x > 0f && ball.gravityScale == 1f);
        GameRun.NoExceptions();
    }

    [Fact]
    public void AShotThatDoesNotRiseIsGivenBack()
    {
        Player player = StartFromBoard(4);
        Vector3 start = Play1PlayerManager.Instance.transform.position;
        player.Do("press 960 700");
        // A 20-pixel drag is expected to put the ball back where it was, Ready, without costing a
        // life.
        player.Do("drag 940 690");
        player.Do("release");
        Assert.Equal(Play1PlayerManager.PlayerState.Ready, Play1PlayerManager.Instance.playerState);
        Assert.Equal(start, Play1PlayerManager.Instance.transform.position);
        Assert.Equal(5, Db.Life);
        GameRun.NoExceptions();
    }

    [Fact]
    public void HitsScoreWithComboMissesCostALifeAndThreeCarsLeave()
    {
        Player player = StartFromBoard(4);
        // A first hit scores 10.
        Shoot(player, 0);
        Assert.Equal(10f, Db.TotalScore.ToFloat());
        Assert.Contains("TotleScore/Text \"10\"", player.Show());
        // A second hit on the same car plays the Ouch voice.
        Shoot(player, 0);
        Assert.Contains("Voice_Ouch", AudioManager.Instance.PlayedSfx);
        Shoot(player, 1);
        // Three hits in a row total 33 with a combo of 3, and the second tip ball shows.
        Assert.Equal(33f, Db.TotalScore.ToFloat());
        Assert.Equal(3, Db.Combo);
        Assert.True(Play1PlayerManager.Instance.TipBalls[1].gameObject.activeSelf);
        // Aiming at (0.2, 0) instead of above a car misses: one life is lost and the combo reset.
        Shoot(player, 0, 1.1f, new Vector2(0.2f, 0f));
        Assert.Equal(4, Db.Life);
        Assert.Equal(0, Db.Combo);
        Shoot(player, 2);
        player.Wait(2f);
        // Hitting car 2 after cars 0 and 1 completes one of the three tasks, and the first tip
        // ball is hidden.
        Assert.Equal(1, Db.TaskProgress);
        Assert.Contains("Task/Progress \"1 / 3\"", player.Show());
        Assert.False(Play1PlayerManager.Instance.TipBalls[0].gameObject.activeSelf);
        GameRun.NoExceptions();
    }

    [Fact]
    public void CompletingTheTaskShowsTheSuccessPanelAndReturnSavesTheRecord()
    {
        Player player = StartFromBoard(4);
        // i % 3 hits cars 0, 1 and 2 in turn; nine shots are three rounds, filling the task of 3,
        // for 135 points.
        for (int i = 0; i < 9; i++)
            Shoot(player, i % 3);
        player.Wait(2f);
        string ui = player.Show();
        Assert.Contains("GameSuccessNode/Score/Current \"Score: 135\"", ui);
        Assert.Contains("GameSuccessNode/Tip \"New record!\"", ui);
        // The end panels stop time.
        Assert.Equal(0f, Time.timeScale);
        PlayLevelData saved = ModuleLocalData.Instance.GetPlayData[1]["1"];
        Assert.True(saved.IsFinish);
        Assert.Equal("135", saved.RecordData);
        Assert.True(PageManager.Instance.CurrentPage.GetNode<GameSuccessNode>().ColouredRibbonList.childCount > 0);
        GameRun.NoExceptions();
        // Continue returns to the board and leaves the saved record unchanged.
        player.Do("click GameSuccessNode/BtnGroup/BtnContinue");
        player.Wait(1f);
        Assert.Equal("Module", SceneManager.GetActiveScene().name);
        Assert.Equal("135", ModuleLocalData.Instance.GetPlayData[1]["1"].RecordData);
    }

    [Fact]
    public void LosingEveryLifeShowsTheFailurePanelAndRetryStartsAgain()
    {
        Player player = StartFromBoard(4);
        // Six misses run through the five lives and end the level with a score of 0.
        for (int i = 0; i < 6; i++)
            Shoot(player, 0, 1.1f, new Vector2(0.2f, 0f));
        string ui = player.Show();
        Assert.Contains("GameFailureNode/Score/Current \"Score: 0\"", ui);
        Assert.Contains("GameFailureNode/Tip", ui);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("Lose", AudioManager.Instance.PlayedSfx[AudioManager.Instance.PlayedSfx.Count - 1]);
        // Retry restores the lives, the time and the Ready ball and hides its own button.
        player.Do("click GameFailureNode/BtnReset");
        Assert.Equal(5, Db.Life);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(Play1PlayerManager.PlayerState.Ready, Play1PlayerManager.Instance.playerState);
        Assert.StartsWith("inactive", player.Execute("click GameFailureNode/BtnReset"));
        GameRun.NoExceptions();
    }

    [Fact]
    public void PauseStopsTimeAndItsButtonsContinueRetryAndGoBack()
    {
        Player player = StartFromBoard(4);
        Shoot(player, 0);
        // Two rounds check that pausing works again after a continue and that Continue is inactive
        // once used; the score of 10 survives both.
        for (int round = 0; round < 2; round++)
        {
            player.Do("click GameRunning/Pause");
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(Play1GameState.Pause, Play1GameManager.Instance.GameState);
            player.Do("click GamePauseNode/BtnContinue");
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(Play1GameState.Play, Play1GameManager.Instance.GameState);
            Assert.StartsWith("inactive", player.Execute("click GamePauseNode/BtnContinue"));
        }
        Assert.Equal(10f, Db.TotalScore.ToFloat());
        player.Do("click GameRunning/Pause");
        // Reset clears the score and restarts time.
        player.Do("click GamePauseNode/BtnReset");
        Assert.Equal(0f, Db.TotalScore.ToFloat());
        Assert.Equal(1f, Time.timeScale);
        player.Do("click GameRunning/Pause");
        player.Do("click GamePauseNode/BtnBack");
        player.Wait(1f);
        Assert.Equal("Module", SceneManager.GetActiveScene().name);
        // Leaving through Back must null all four Play1 singletons.
        Assert.True(Play1GameManager.Instance is null && Play1Page.Instance is null && Play1DataBase.Instance is null && Play1PlayerManager.Instance is null);
    }

    [Fact]
    public void OnTheSelectPathTheFinishedTutorialStaysDoneAndGameOverNeedsNoLevel()
    {
        Player player = StartFromSelectScenePage();
        // The tutorial is finished and its UI hidden before a mode is chosen; the test expects
        // choosing Hard not to show it again.
        Play1GameManager.Instance.FinishTutorial();
        TutorialUIManager.Instance.Hide();
        player.Do("click SelectLevel/Hard");
        Assert.False(TutorialUIManager.Instance.SwitchTransform.gameObject.activeSelf);
        // Twelve shots are four rounds over the three cars, the Hard task.
        for (int i = 0; i < 12; i++)
            Shoot(player, i % 3);
        player.Wait(2f);
        string ui = player.Show();
        // Without a level item the panel shows '-' as the title and 0% beaten.
        Assert.Contains("GameSuccessNode/Title \"-\"", ui);
        Assert.Contains("GameSuccessNode/Achievement \"Better than 0% of players\"", ui);
        // Continue goes back to the mode select node, and Return twice leads back to the board.
        player.Do("click GameSuccessNode/BtnGroup/BtnContinue");
        Assert.Contains("SelectLevel/Nomal", player.Show());
        player.Do("click SelectLevel/Return");
        player.Wait(0.5f);
        Assert.IsType<SelectScenePage>(PageManager.Instance.CurrentPage);
        player.Do("click SelectScenePage/Return");
        player.Wait(1f);
        Assert.IsType<ModulePage>(PageManager.Instance.CurrentPage);
        GameRun.NoExceptions();
    }
}
