using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using LitJson;
using Miroza.Config;
using Miroza.SaveData;
using Miroza.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityPlayer;
using Xunit;

public class ExploreTests
{
    /// <summary>
    /// Build prepends this prefix to any button name without a '/'. A name with a '/' is taken as a
    /// full path, as the scroll-list pieces need.
    /// </summary>
    const string Controls = "ExplorePage/ExploreBuildingNode/ControlButtons/";

    // Signs in and opens Explore as the Module hub's Explore step does (ModuleController: scene "Explore", "ExplorePage"),
    // from the Login scene.
    // returning: the tutorials of the three modes are behind the player (the saves of a mode wait for its tutorial).
    static Player Enter(bool returning = false)
    {
        Player player = GameRun.Start();
        player.Do("click LoginPage/Continue");
        player.Do("type LoginPanel/Phone 13800000000");
        player.Do("click LoginPanel/Confirm");
        // The flags go on the in-memory save data before Explore opens, so the page reads them on
        // entry. 2 for teaching is the value the game itself saves once teaching is done (see the
        // teaching-goal test).
        if (returning)
        {
            ExploreData data = SaveDataUtils.GetSaveData<ExploreData>();
            data.TeachingTutorialStatus = 2;
            data.FreeTutorialStatus = 1;
            data.ChallengeTutorialStatus = 2;
        }
        // Loads Explore directly, without walking the board; the 0.5 s wait covers the async load.
        LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("Explore", "ExplorePage", false);
        player.Wait(0.5f);
        Assert.IsType<ExplorePage>(PageManager.Instance.CurrentPage);
        return player;
    }

    // The board's last tile (17) is the Explore step: the tipball stands on it, the player enters it from the hub.
    static Player EnterFromTheHub()
    {
        // The same folder is started twice: the second start must read the moved tipball back from
        // the save.
        string dir = GameRun.NewSaveDir();
        Player player = GameRun.Start(dir);
        player.Do("click LoginPage/Continue");
        player.Do("type LoginPanel/Phone 13800000000");
        player.Do("click LoginPanel/Confirm");
        player.Do("click LoginPage/Continue");
        player.Wait(1f);
        // Stands the ball on tile 17 as a landing would: moved to 16, then 17 set Ready.
        ModuleLocalData.Instance.MoveStep(16);
        ModuleLocalData.Instance.ChangeStep(ConfigUtils.GetConfig<StepPointConfig>().Get(17), StepPointState.Ready);
        // Restart so the hub builds the board from the save rather than from the running instance.
        player = GameRun.Start(dir);
        // The phone is already kept on this save, so one Continue goes straight to the hub without
        // the sign-in panel.
        player.Do("click LoginPage/Continue");
        player.Wait(1f);
        player.Do("click ModuleOtherNode/Button/Enter/Button");
        player.Wait(0.5f);
        Assert.IsType<ExplorePage>(PageManager.Instance.CurrentPage);
        Assert.Equal("Explore", AudioManager.Instance.CurrentMusic);
        return player;
    }

    static void Build(Player player, params string[] buttons)
    {
        foreach (string button in buttons)
            player.Do("click " + (button.Contains("/") ? button : Controls + button));
    }

    static GameObject Obj(Player player, string path)
    {
        string error;
        // The player's error text becomes the assertion message when the path is not found.
        GameObject go = player.Find(path, out error);
        Assert.True(go != null, error);
        return go;
    }

    static string Tips(Player player)
    {
        return player.Show("PromptManager");
    }

    static ExploreData Saved()
    {
        // A fresh object read from the file on disk, not the static instance, so the asserts prove
        // the data was written out.
        ExploreData saved = new ExploreData();
        saved.LoadFromJson(File.ReadAllText(SaveDataUtils.FilePath(saved)));
        return saved;
    }

    static ExploreCreateRail Rail
    {
        get { return ExploreManager.Instance.CreateRail; }
    }

    // What the server keeps for this player, asked through the game's own connection.
    static JsonData Ask(Player player, string url, params string[] args)
    {
        // Stays null if no answer arrives within 200 frames; the callback only stores the data.
        JsonData answer = null;
        HttpConnection.Instance.Request(url, (done, success, data, parameters) => answer = data, args);
        for (int i = 0; i < 200 && answer == null; i++)
            player.Frames(1);
        return answer;
    }

    [Fact]
    public void HubShowsRecordsAndLocksFreeAndChallengeUntilTeachingIsDone()
    {
        Player player = EnterFromTheHub();
        // On a fresh save the hub shows empty records, and Free is drawn with the grey background
        // until teaching is done.
        Assert.Contains("\"0/4\"", player.Show("ExploreMainNode/ModeChallenge/StarNumber"));
        Assert.Contains("\"0\"", player.Show("ExploreMainNode/Record/Score"));
        Assert.Contains("Better than 0% of players", player.Show("ExploreMainNode/Record/Excceed"));
        Assert.Equal("GrayBg", Obj(player, "ExploreMainNode/ModeFree").GetComponent<Image>().sprite.name);
        player.Do("click ExploreMainNode/ModeFree");
        player.Do("click ExploreMainNode/ModeChallenge");
        Assert.Contains("Finish the teaching levels first", Tips(player));
        // Clicking the locked modes must not load a level, so no ExploreManager exists.
        Assert.Null(ExploreManager.Instance);
        player.Do("click ExploreBackNode/Back");
        player.Wait(1f);
        Assert.Equal("Module", SceneManager.GetActiveScene().name);
        Assert.IsType<ModulePage>(PageManager.Instance.CurrentPage);
        GameRun.NoExceptions();
    }

    [Fact]
    public void DailyGiftAddsSixPiecesOnceADay()
    {
        Player player = Enter();
        player.Do("click ExploreMainNode/GetProps");
        player.Wait(0.5f);
        Assert.Equal(6, Obj(player, "ExplorePage/ExploreBonusNode/LayoutGroup").transform.childCount);
        Assert.True(Obj(player, "ExplorePage/ExploreBonusNode/info").activeSelf);
        ExploreData saved = Saved();
        Assert.Contains(DateTime.Now.ToString("yy-MM-dd"), saved.TodayPropsData);
        // The list is "id;count|" entries with a trailing pipe, so the last split is empty and
        // filtered out. "8020008;4|8020003;1|" sums to 4 + 1 = 5.
        Assert.Equal(6, saved.FreeComponentNumber.Split('|').Where(s => s.Length > 0).Sum(s => int.Parse(s.Split(';')[1])));
        player.Do("click ExploreBonusNode/ConfirmBtn");
        player.Do("click ExploreMainNode/GetProps");
        player.Wait(0.5f);
        Assert.Contains("You have already taken today's gift", Tips(player));
        // The second click must add nothing: the total stays 6.
        Assert.Equal(6, Saved().FreeComponentNumber.Split('|').Where(s => s.Length > 0).Sum(s => int.Parse(s.Split(';')[1])));
        GameRun.NoExceptions();
    }

    [Fact]
    public void BuildingPlacesSlopesSpecialsAndDeletesPieces()
    {
        Player player = Enter();
        player.Do("click ExploreMainNode/ModeTeach");
        Build(player, "GoUp");
        Assert.Equal(ExploreCreateRail.RailStatus.Up30, Rail.m_RailStatus);
        // Resistance is not in ControlButtons, so it goes by its full scroll-list path.
        Build(player, "GoDown", "Straight", "ExplorePage/ExploreBuildingNode/Scroll View/Viewport/Content/Resistance");
        Assert.Equal(new[] { ExploreComponent.ComponentType.Small_Up_Hill, ExploreComponent.ComponentType.Small_Down_Hill, ExploreComponent.ComponentType.Straight_Line, ExploreComponent.ComponentType.Resistance }, Rail.ComponentList.Select(c => c.Type));
        // An up slope followed by a down slope leaves the track end pointing along world forward
        // again, within 0.001.
        Assert.True((Rail.CurrentRailEndPos.forward - Vector3.forward).magnitude < 0.001f);
        // Placing the last Resistance leaves a count of 0, and its button turns inactive.
        Assert.Equal(0, Rail.ComponentLeftNumber["8020009"].ToInt());
        Assert.StartsWith("inactive", player.Show("Content/Resistance"));
        // Delete removes the last piece and gives its count back: the button shows 1 again.
        Build(player, "Delete");
        Assert.Equal(3, Rail.ComponentNumber);
        Assert.Contains("\"1\"", player.Show("Content/Resistance/Number"));
        // Holding Delete keeps deleting. 2.4 s takes the track from 3 pieces to 1.
        player.Do("press 0 0 " + Controls + "Delete");
        player.Wait(2.4f);
        player.Do("release");
        Assert.Equal(1, Rail.ComponentNumber);
        // With the big radius set, GoUp is refused with a tip and the piece count stays 1.
        Build(player, "ChangeRadius", "GoUp");
        Assert.Equal("BigRadius", Obj(player, Controls + "ChangeRadius/Image").GetComponent<Image>().sprite.name);
        Assert.Contains("This rail can't be used here", Tips(player));
        Assert.Equal(1, Rail.ComponentNumber);
        GameRun.NoExceptions();
    }

    [Fact]
    public void RunningFollowsTheTrackWithViewsSpeedUpAndStop()
    {
        Player player = Enter();
        player.Do("click ExploreMainNode/ModeTeach");
        Build(player, "Run");
        // Run on an empty track only shows a tip. Stop is still clicked to get back to building.
        Assert.Contains("Build some rails first", Tips(player));
        player.Do("click ExploreRunningNode/Stop");
        Build(player, "Straight", "Straight", "Run");
        Transform car = ExploreManager.Instance.CarMotion.Player.transform;
        // For 15 frames the car holds x 15 and y 5 exactly, so it moves along z only.
        for (int i = 0; i < 15; i++)
        {
            player.Frames(1);
            Assert.True(Mathf.Abs(car.position.x - 15f) < 0.001f && Mathf.Abs(car.position.y - 5f) < 0.001f, car.position.ToString());
        }
        Transform rig = Camera.main.transform.parent;
        Assert.Equal(ExploreManager.ExploreStatus.Running, ExploreManager.Instance.m_Status);
        Assert.True(car.position.z > 5f && Mathf.Abs(car.position.x - 15f) < 0.01f);
        // The default view keeps the camera rig about one car-up above the car. ThirdPerson moves
        // the rig onto the car.
        Assert.True((rig.position - (car.position + car.up)).magnitude < 0.5f);
        player.Do("click ExploreRunningNode/ThirdPerson");
        Assert.True((rig.position - car.position).magnitude < 0.5f);
        // PowerUp doubles the speed only while held; release sets it back to 1.
        player.Do("press 0 0 ExplorePage/ExploreRunningNode/PowerUp");
        Assert.Equal(2f, ExploreManager.Instance.CarMotion.PowerUpSpeed);
        player.Do("release");
        Assert.Equal(1f, ExploreManager.Instance.CarMotion.PowerUpSpeed);
        player.Do("click ExploreRunningNode/Stop");
        Assert.Equal(ExploreManager.ExploreStatus.Building, ExploreManager.Instance.m_Status);
        // Stop puts the car back at the origin and shows the building controls again.
        Assert.Equal(Vector3.zero, car.position);
        Assert.Contains(Controls + "Straight", player.Show("ExploreBuildingNode"));
        GameRun.NoExceptions();
    }

    // Free mode rides: lifts raise the car, big hills speed it up, and it flies off the curve after them.
    // Gives the types of the pieces the car finished and its longest move in one frame.
    static float Ride(List<ExploreComponent.ComponentType> finished, params string[] buttons)
    {
        // Free mode needs teaching done, so the returning flags are set. The piece counts are set
        // before Free opens so the level reads them.
        Player player = Enter(true);
        SaveDataUtils.GetSaveData<ExploreData>().FreeComponentNumber = "8020008;4|8020003;1|";
        player.Do("click ExploreMainNode/ModeFree");
        Build(player, buttons);
        ExploreCarMotion motion = ExploreManager.Instance.CarMotion;
        // Subscribed before Run so no finished piece is missed.
        motion.m_ComponentCompleted += (type, speed, height) => finished.Add(type);
        Build(player, "Run");
        Vector3 last = motion.Player.transform.position;
        float longest = 0;
        // 800 frames cover the whole ride. The longest single-frame move shows any jump in
        // position.
        for (int i = 0; i < 800; i++)
        {
            player.Frames(1);
            longest = Mathf.Max(longest, (motion.Player.transform.position - last).magnitude);
            last = motion.Player.transform.position;
        }
        GameRun.NoExceptions();
        return longest;
    }

    [Fact]
    public void DerailedCarFliesOnAndRerailsAsThePieceItLandsOn()
    {
        string lift = "ExplorePage/ExploreBuildingNode/Scroll View/Viewport/Content/Small_Power_Up_Hill";
        string helix = "ExplorePage/ExploreBuildingNode/Scroll View/Viewport/Content/Small_Horizontal_Helix";
        List<ExploreComponent.ComponentType> finished = new List<ExploreComponent.ComponentType>();
        Ride(finished, lift, lift, lift, "ChangeRadius", "GoDown", "GoUp", "ChangeRadius", "Straight", helix, "Straight", "Straight", "Straight");
        // The car leaves the rail before the helix, so the helix is never finished. It rerails on
        // a straight, the last piece it finishes.
        Assert.DoesNotContain(ExploreComponent.ComponentType.Small_Horizontal_Helix, finished);
        Assert.Equal(ExploreComponent.ComponentType.Straight_Line, finished[finished.Count - 1]);
        // The same list keeps growing; only the returned step is checked here. A landing without a
        // jump keeps every frame's move under 2 units.
        Assert.True(Ride(finished, lift, lift, lift, lift, "ChangeRadius", "GoDown", "GoUp", "GoDown", "GoUp", "ChangeRadius", "TurnRight", "Straight", "Straight") < 2f);
    }

    [Fact]
    public void ChallengeCountsNoStarsForALevelWithoutStars()
    {
        Player player = Enter(true);
        // Changes the config loaded for this run only: the next start unloads every config and
        // reads it again.
        ConfigUtils.GetConfig<ExploreConfig>().Get(1).m_Stars = null;
        player.Do("click ExploreMainNode/ModeChallenge");
        Assert.Contains("\"0/0\"", player.Show("ExploreTipNode/Stars/StarNumber"));
        GameRun.NoExceptions();
    }

    [Fact]
    public void ConfigsReadDecimalPointsAndTrailingPipesInACommaCulture()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // de-DE uses a comma as decimal separator, so "15.5" must still read as 15.5 and "0.33" as
        // 0.33.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            // The trailing '|' in the components must not add an entry: only the id with count 2.
            string row = "{\"1\": {\"areas\": \"0\", \"start\": \"15.5;5;5;0\", \"end\": \"15;5;25;0\", \"mission\": \"1\", \"components\": \"8020009;2|\", \"camera\": \"15;5;15|0;0;0;1|0.33|40\"}}";
            ExploreConfig config = new ExploreConfig();
            config.Fill(row);
            ExploreHelperConfig helper = new ExploreHelperConfig();
            helper.Fill(row);
            Assert.Equal(15.5f, config.Get(1).m_StartPos.x);
            Assert.Equal(0.33f, config.Get(1).m_CameraPitchAngle);
            Assert.Equal(2, config.Get(1).m_UseableComponents["8020009"]);
            Assert.Equal(15.5f, helper.Get(1).m_StartPos.x);
            Assert.Equal(2, helper.Get(1).m_UseableComponents["8020009"]);
        }
        finally
        {
            // Restored in finally so later tests do not parse under the German culture.
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void ShareBackClosesTheShareScreenAndShowsBackAgain()
    {
        Player player = Enter();
        player.Do("click ExploreMainNode/ModeTeach");
        ((ExplorePage)PageManager.Instance.CurrentPage).ShowShare();
        player.Do("click ExploreShareNode/Back");
        Assert.StartsWith("inactive", player.Show("ExploreShareNode"));
        Assert.Contains("ExploreBackNode/Back", player.Show("ExploreBackNode"));
        GameRun.NoExceptions();
    }

    [Fact]
    public void RewardButtonWithoutACallbackCloses()
    {
        Player player = GameRun.Start();
        // A null callback: the reward button must still close the node.
        ReceiveRewardNode.CreateReceiveRewardNode(PageManager.Instance.CurrentPage, null, ReceiveRewardNode.RewardType.ExploreGift);
        player.Do("click ReceiveRewardNode/BtnReward");
        Assert.Null(PageManager.Instance.CurrentPage.GetNode<ReceiveRewardNode>());
        GameRun.NoExceptions();
    }

    [Fact]
    public void TeachingGoalOpensOtherModesAndLevelUpShowsMaskThenBonusPad()
    {
        Player player = Enter();
        SaveDataUtils.GetSaveData<ExploreData>().TeachComponentNumber = "8020009;1|8020003;1|";
        player.Do("click ExploreMainNode/ModeTeach");
        Assert.Contains("\"2\"", player.Show("Content/Resistance/Number"));
        // Four straights reach the teaching goal; 3 s covers the run.
        Build(player, "Straight", "Straight", "Straight", "Straight", "Run");
        player.Wait(3f);
        Assert.Contains("Free and Challenge modes are open", player.Show("GameSuccessNode"));
        // Reaching the goal saves 2, which opens Free and Challenge.
        Assert.Equal(2, Saved().TeachingTutorialStatus);
        player.Do("click GameSuccessNode/BtnGroup/BtnContinue");
        // Continue plays the level-up animation behind the mask, with building hidden. After 3.5 s
        // the mask and animation objects are gone and the bonus pad shows one piece.
        Assert.Equal(ExploreManager.ExploreStatus.LevelUpAnimation, ExploreManager.Instance.m_Status);
        Assert.Contains("ExploreMaskNode", player.Show("ExploreMaskNode"));
        Assert.StartsWith("inactive", player.Show("ExploreBuildingNode"));
        Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<ExploreLevelUpAnimationEvent>());
        player.Wait(3.5f);
        Assert.StartsWith("inactive", player.Show("ExploreMaskNode"));
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<ExploreLevelUpAnimationEvent>());
        Assert.Equal(1, Obj(player, "ExplorePage/ExploreBonusNode/LayoutGroup").transform.childCount);
        player.Do("click ExploreBonusNode/ConfirmBtn");
        Assert.Equal(2, ExploreManager.Instance.CurrentLevelID);
        Assert.Contains("Content/Small_Horizontal_Helix/Number \"2\"", player.Show("ExploreBuildingNode"));
        Build(player, "TurnRight", "Straight", "Straight", "Straight", "Straight", "Run");
        // The second level's track is longer, so the run gets 8 s.
        player.Wait(8f);
        Assert.Contains("Teaching level complete", player.Show("GameSuccessNode"));
        GameRun.NoExceptions();
    }

    [Fact]
    public void ChallengeCollectsStarsLevelsUpAndSavesTheBest()
    {
        Player player = Enter(true);
        SaveDataUtils.GetSaveData<ExploreData>().ChallengeComponentNumber = "8020006;2|";
        player.Do("click ExploreMainNode/ModeChallenge");
        Assert.Contains("Mission: collect 1 stars", player.Show("ExploreTipNode/MissionPad"));
        Build(player, "Straight", "Straight", "Straight", "Straight", "Run");
        player.Wait(3f);
        Assert.Contains("\"1/1\"", player.Show("ExploreTipNode/Stars/StarNumber"));
        Assert.Contains("You reached the goal! Go on to the next level?", Tips(player));
        // No keeps the level going: building continues, so the fifth straight is placed.
        player.Do("click PromptManager/MessageBox/No");
        Build(player, "Straight");
        Assert.Equal(5, Rail.ComponentNumber);
        // Deleting the fifth piece restores the track that reached the goal, so it succeeds again.
        Build(player, "Delete", "Run");
        player.Wait(3f);
        Assert.Contains("\"1/1\"", player.Show("ExploreTipNode/Stars/StarNumber"));
        player.Do("click PromptManager/MessageBox/Yes");
        Assert.Contains("Stars: 1, points: 50", player.Show("GameSuccessNode"));
        player.Do("click GameSuccessNode/BtnGroup/BtnContinue");
        player.Wait(3.5f);
        player.Do("click ExploreBonusNode/ConfirmBtn");
        Assert.Equal(2, ExploreManager.Instance.CurrentLevelID);
        Assert.Contains("\"2\"", player.Show("ExploreTipNode/Level/Text"));
        Assert.Equal(2, GameObject.FindObjectsOfType<ExploreStarRotate>().Length);
        Assert.Contains("\"3\"", player.Show("Content/Small_Vertical_Helix/Number"));
        ExploreData saved = Saved();
        // The challenge best is saved as 1 while the panel shows 50 points. The highest level is 2
        // after the level-up.
        Assert.Equal(1, saved.ChallengeHighScore);
        Assert.Equal(2, saved.ChallengeHighestLevel);
        GameRun.NoExceptions();
    }

    [Fact]
    public void FreeRunScoresEachPieceAndSendsANewRecord()
    {
        Player player = Enter(true);
        player.Do("click ExploreMainNode/ModeFree");
        Assert.Contains("Content/Small_Power_Up_Hill", player.Show("ExploreBuildingNode"));
        Build(player, "Straight", "Straight", "Straight", "Straight", "Run");
        player.Wait(3f);
        string panel = player.Show("GameSuccessNode");
        Assert.Contains("New record!", panel);
        // Four straights score 4 × 100 = 400.
        Assert.Contains("Points: 400", panel);
        Assert.Contains("Better than 8% of players", panel);
        Assert.Equal(400, Saved().FreeHighScore);
        // The new record is also sent: the server returns 400 for this player.
        Assert.Equal("400", Ask(player, HttpConnection.Instance.Url_Explore_UpdateScore, "0").TryGetString("score"));
        player.Do("click GameSuccessNode/BtnGroup/BtnContinue");
        // An equal score on the same track is shown as the best, but not as a new record.
        Build(player, "Run");
        player.Wait(3f);
        Assert.Contains("Best: 400", player.Show("GameSuccessNode"));
        Assert.DoesNotContain("New record!", player.Show("GameSuccessNode"));
        GameRun.NoExceptions();
    }

    [Fact]
    public void BackAsksFirstThenUploadsTheFreeTrackAndReturnsToTheMenu()
    {
        Player player = Enter(true);
        player.Do("click ExploreMainNode/ModeFree");
        Build(player, "Straight", "TurnLeft");
        player.Do("click ExploreBackNode/Back");
        // Back asks first. No leaves the level and its manager in place.
        Assert.Contains("Leave this level? Your track is kept.", Tips(player));
        player.Do("click PromptManager/MessageBox/No");
        Assert.NotNull(ExploreManager.Instance);
        player.Do("click ExploreBackNode/Back");
        player.Do("click PromptManager/MessageBox/Yes");
        player.Wait(0.2f);
        // Yes tears the level down: no manager and no rail pieces remain after 0.2 s.
        Assert.Null(ExploreManager.Instance);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<ExploreComponent>());
        Assert.Contains("ExploreMainNode/ModeFree", player.Show());
        // The Free track was uploaded on leaving, so the server holds it.
        Assert.Equal("0|2|", Ask(player, HttpConnection.Instance.Url_Explore_GetPlayerData, PlayerInfo.Instance.Uuid).TryGetString("data"));
        player.Do("click ExploreMainNode/ModeFree");
        // Reopening Free rebuilds the kept track of 2 pieces.
        Assert.Equal(2, Rail.ComponentNumber);
        GameRun.NoExceptions();
    }

    [Fact]
    public void OverlappingRailsWarnAndBlockBuildingUntilTheyAreDeleted()
    {
        Player player = Enter();
        player.Do("click ExploreMainNode/ModeTeach");
        // Four right turns bring the track round so the next straight runs into it.
        Build(player, "TurnRight", "TurnRight", "TurnRight", "TurnRight", "Straight");
        player.Wait(0.1f);
        Assert.Contains("The rails run into each other", Tips(player));
        // While rails overlap, new pieces are refused: the count stays 5.
        Build(player, "Straight");
        Assert.Equal(5, Rail.ComponentNumber);
        Build(player, "Delete");
        Assert.Contains("The rails are clear again", Tips(player));
        // After the overlap is deleted (4 pieces), building works again: 5.
        Build(player, "TurnLeft");
        Assert.Equal(5, Rail.ComponentNumber);
        GameRun.NoExceptions();
    }

    [Fact]
    public void RailsMustStayAboveTheMinimumHeightAndOnlyTurnWhenFlat()
    {
        Player player = Enter(true);
        player.Do("click ExploreMainNode/ModeFree");
        // A big-radius down slope from the start goes below the minimum height and is refused.
        Build(player, "ChangeRadius", "GoDown");
        Assert.Equal(0, Rail.ComponentNumber);
        Assert.Contains("This rail can't be used here", Tips(player));
        // With the small radius one GoDown fits. TurnRight on a slope is refused, and a second
        // GoDown would go too low.
        Build(player, "ChangeRadius", "GoDown", "TurnRight", "GoDown");
        Assert.Equal(1, Rail.ComponentNumber);
        Assert.Equal(ExploreCreateRail.RailStatus.Down30, Rail.m_RailStatus);
        // GoUp levels the track out, so the turn is then allowed: 3 pieces.
        Build(player, "GoUp", "TurnRight");
        Assert.Equal(3, Rail.ComponentNumber);
        Assert.Equal(ExploreCreateRail.RailStatus.Straight, Rail.m_RailStatus);
        GameRun.NoExceptions();
    }
}
