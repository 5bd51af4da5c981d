// Explore social (E10-E13): two players, each with its own save folder, against one server stand-in of their own.
using System;
using System.Linq;
using Miroza.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityPlayer;
using Xunit;

/// <summary>
/// xUnit makes a new instance for each test, so the constructor and Dispose give every test its own
/// server, with no players from other tests.
/// </summary>
public class ExploreSocialTests : IDisposable
{
    readonly GameServer.Server _server = new GameServer.Server(null);

    public ExploreSocialTests()
    {
        // FreeLoopbackUrl picks a port that is free at that moment.
        _server.Start(GameRun.FreeLoopbackUrl());
    }

    public void Dispose()
    {
        _server.Stop();
    }

    // a player in the Explore hub, as the board's Explore step opens it, past the teaching levels and the tutorials
    Player Explore(string saveDir, string nickname)
    {
        // Each call starts the game anew, resetting its statics. A test switches players by
        // calling this again, and passing an earlier save folder brings that player's saved works
        // back.
        Player player = GameRun.Start(saveDir);
        // GameRun.Start points the game at GameRun's shared server through GAME_SERVER_URL;
        // setting BaseUrl afterwards sends this player's requests to the per-test server instead.
        HttpConnection.Instance.BaseUrl = _server.Url;
        PlayerInfo.Instance.Nickname = nickname;
        ExploreData.Instance.TeachingTutorialStatus = 2;
        ExploreData.Instance.FreeTutorialStatus = 1;
        LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("Explore", "ExplorePage", false);
        player.Wait(1f);
        // Execute rather than Do: this back click is not asserted, so it may be refused without
        // failing.
        player.Execute("click ExploreWorkShowNode/BtnBack");
        return player;
    }

    // a free track run to the end; the success panel's share button, keep the picture as one of my works, which the
    // hub, hidden under the building controls, uploads when online
    static void SaveWork(Player player)
    {
        player.Do("click ExploreMainNode/ModeFree");
        // Three straight pieces and then Run; the three pieces are what the learned track is later
        // checked to rebuild.
        foreach (string piece in new[] { "Straight", "Straight", "Straight", "Run" })
            player.Do("click ExploreBuildingNode/ControlButtons/" + piece);
        // Three seconds let the run end and the success panel show.
        player.Wait(3f);
        player.Do("click GameSuccessNode/ShareBtn");
        player.Do("click ShareNode/BtnSaveWork");
        player.Do("click ShareNode/BtnBack");
        player.Do("click GameSuccessNode/BtnGroup/BtnContinue");
        // This wait gives the hub time to upload the saved picture.
        player.Wait(3.5f);
    }

    // a work saved and uploaded; leaving free mode sends the track
    static void ShareWork(Player player)
    {
        SaveWork(player);
        // The upload has finished once the save's last work is marked Done.
        Assert.Equal(WorkData.HttpTextureState.Done, LikeSaveData.Load(0).WorkDatas.Last().TextureState);
        player.Do("click ExploreBackNode/Back");
        // Yes confirms leaving free mode, which sends the track; the wait lets that finish.
        player.Do("click PromptManager/MessageBox/Yes");
        player.Wait(3.5f);
    }

    static void OpenOtherPlayer(Player player, string search)
    {
        // Searches use lowercase and partial names ("ann"), which must still list Anna before her
        // entry is opened.
        player.Do("click OtherShow/BtnMask");
        player.Do("type Search/InputField " + search);
        player.Do("click Search/BtnSearch");
        Assert.Contains("Content/BtnTemp(Clone)/Name \"Anna\"", player.Show("WorkView"));
        player.Do("click WorkView/Viewport/Content/BtnTemp(Clone)");
    }

    static string Text(Player player, string path)
    {
        // Unlike the wiki tests' Text, a missing path ends in a NullReferenceException rather than
        // the player's error text.
        return player.Find(path, out string error).GetComponent<Text>().text;
    }

    [Fact]
    public void LikesHubUploadsMyWorkAndShowsItToAnotherPlayer()
    {
        ShareWork(Explore(null, "Anna"));

        var ben = Explore(null, "Ben");
        var hub = PageManager.Instance.CurrentPage.GetNode<ExploreLikeNode>();
        Assert.Equal("Anna", hub.UserDatasList.Single().Name);
        // Anna's picture shows in the hub's other-players mask once downloaded, matched by the
        // sprite name the download gives it.
        Assert.Contains(hub.transform.Find("OtherShow/Mask").GetComponentsInChildren<Image>(), i => i.sprite != null && i.sprite.name == "http_0_0_Small.jpg");
        // Polls up to three times, two seconds apart, until Anna's name appears in Ben's hub.
        for (int i = 0; i < 3 && !ben.Show("ExploreLikeNode").Contains("OtherShow/Name \"Anna\""); i++)
            ben.Wait(2f);
        Assert.Contains("OtherShow/Name \"Anna\"", ben.Show("ExploreLikeNode"));
        ben.Do("click OtherShow/BtnMask");
        Assert.Contains("BtnTemp(Clone)/Name \"Anna\"", ben.Show("ExploreWorkShowNode"));
        GameRun.NoExceptions();
    }

    [Fact]
    public void MyWorkWaitsForTheNetworkToUpload()
    {
        var anna = Explore(null, "Anna");
        // Offline while saving, the work stays in the Upload state.
        Environment.SetEnvironmentVariable("GAME_OFFLINE", "1");
        try
        {
            SaveWork(anna);
            Assert.Equal(WorkData.HttpTextureState.Upload, LikeSaveData.Load(0).WorkDatas.Last().TextureState);
        }
        finally
        {
            // Cleared in finally so later steps and tests are online even if an assert fails;
            // online again, the hub uploads the work within 3.5 s.
            Environment.SetEnvironmentVariable("GAME_OFFLINE", null);
        }
        anna.Wait(3.5f);
        Assert.Equal(WorkData.HttpTextureState.Done, LikeSaveData.Load(0).WorkDatas.Last().TextureState);
        GameRun.NoExceptions();
    }

    [Fact]
    public void GalleryFindsAnotherPlayerByNicknameAndLikesTheWorkOnce()
    {
        ShareWork(Explore(null, "Anna"));
        var ben = Explore(null, "Ben");
        OpenOtherPlayer(ben, "ann");
        Assert.Equal("Anna", Text(ben, "OtherPanel/User/Name"));
        ben.Do("click LargeTexture/BtnLike");
        // A second like is refused with a tip, and both the work's and the player's like counts
        // stay at 1.
        ben.Do("click LargeTexture/BtnLike");
        Assert.Contains("FloatingTip/Text \"You have already liked this\"", ben.Show("PromptManager"));
        Assert.Equal("1", Text(ben, "OtherPanel/LargeTexture/Count"));
        Assert.Equal("1", Text(ben, "OtherPanel/User/Like/Count"));
        ben.Do("click ExploreWorkShowNode/BtnBack");
        // An unknown name gives a prompt; an emptied search field lists Anna again.
        ben.Do("type Search/InputField zed");
        ben.Do("click Search/BtnSearch");
        Assert.Contains("No player called \"zed\"", ben.Show("PromptManager"));
        ben.Do("click Search/BtnClear");
        ben.Do("click Search/BtnSearch");
        Assert.Contains("BtnTemp(Clone)/Name \"Anna\"", ben.Show("WorkView"));
        GameRun.NoExceptions();
    }

    [Fact]
    public void MyWorksShowTheirLikesAndADeletedWorkLeavesTheServer()
    {
        // Anna's folder is kept so that, started again, she sees Ben's like stored in her save as
        // LikeNames.
        string annaDir = GameRun.NewSaveDir();
        ShareWork(Explore(annaDir, "Anna"));
        var ben = Explore(null, "Ben");
        OpenOtherPlayer(ben, "anna");
        ben.Do("click LargeTexture/BtnLike");

        var anna = Explore(annaDir, "Anna");
        anna.Do("click MyShow/BtnShow");
        Assert.Equal("1", Text(anna, "WorkView/Viewport/Content/BtnTemp(Clone)/Count"));
        Assert.Equal(new[] { "Ben" }, LikeSaveData.Load(0).WorkDatas.Single().LikeNames);
        anna.Do("click WorkView/Viewport/Content/BtnTemp(Clone)");
        Assert.Equal("1", Text(anna, "MyPanel/Count"));
        anna.Do("click MyPanel/BtnShare");
        // Sharing an already saved work leaves the save-work button inactive, and no picture
        // remains once the share panel is closed.
        Assert.StartsWith("inactive", anna.Execute("click ShareNode/BtnSaveWork"));
        Texture shared = anna.Find("ShareNode/RawImage", out string error).GetComponent<RawImage>().texture;
        anna.Do("click ShareNode/BtnBack");
        Assert.True(shared == null);
        anna.Do("click MyPanel/BtnDelete");
        anna.Do("click PromptManager/MessageBox/Yes");
        // Deleting with the server reachable clears both the works and the pending-delete list.
        Assert.Empty(LikeSaveData.Load(0).WorkDatas);
        Assert.Empty(LikeSaveData.Load(0).WaitDelete);

        var cleo = Explore(null, "Cleo");
        cleo.Do("click OtherShow/BtnMask");
        // With Anna's only work deleted, Cleo's gallery request ends in a network-error tip.
        Assert.Contains("FloatingTip/Text \"Network error", cleo.Show("PromptManager"));
        GameRun.NoExceptions();
    }

    [Fact]
    public void LikesLeaderboardRanksPlayersByTheirStoredLikes()
    {
        ShareWork(Explore(null, "Anna"));
        var ben = Explore(null, "Ben");
        OpenOtherPlayer(ben, "anna");
        ben.Do("click LargeTexture/BtnLike");
        ben.Do("click User/Like/BtnLikeRank");
        Assert.Equal("My likes", Text(ben, "Title/MyScore/Label"));
        // Ben, with no likes, ranks 2 behind Anna's 1, and no second panel exists.
        Assert.Equal("2", Text(ben, "Title/MyRank/Underline/Number"));
        Assert.Equal("0", Text(ben, "Title/MyScore/Underline/Number"));
        Assert.Equal("Anna", Text(ben, "Content/Panel01/Name"));
        Assert.Equal("1", Text(ben, "Content/Panel01/ScoreLabel/Score"));
        Assert.StartsWith("missing", ben.Execute("show Content/Panel02"));
        // BtnScore switches to the score board, which lists Ben.
        ben.Do("click LeaderboardNode/Background/BtnScore");
        Assert.Equal("My score", Text(ben, "Title/MyScore/Label"));
        Assert.Contains("Name \"Ben\"", ben.Show("LeaderboardNode"));
        ben.Do("click LeaderboardNode/Background/Close/Button");
        Assert.StartsWith("missing", ben.Execute("show LeaderboardNode"));
        GameRun.NoExceptions();
    }

    [Fact]
    public void ADeleteMadeWhileTheServerIsAwayIsSentByTheHubLater()
    {
        var anna = Explore(null, "Anna");
        ShareWork(anna);
        anna.Do("click MyShow/BtnShow");
        anna.Do("click WorkView/Viewport/Content/BtnTemp(Clone)");
        // A free port that nothing listens on makes the delete request fail, so the work waits in
        // WaitDelete.
        HttpConnection.Instance.BaseUrl = GameRun.FreeLoopbackUrl();
        anna.Do("click MyPanel/BtnDelete");
        anna.Do("click PromptManager/MessageBox/Yes");
        Assert.Equal(WorkData.HttpTextureState.WaitDelete, LikeSaveData.Load(0).WaitDelete.Single().TextureState);
        HttpConnection.Instance.BaseUrl = _server.Url;
        // With the server URL restored, the hub sends the pending delete within 3.5 s, and Ben
        // then sees no players.
        anna.Wait(3.5f);
        Assert.Empty(LikeSaveData.Load(0).WaitDelete);
        var ben = Explore(null, "Ben");
        Assert.Empty(PageManager.Instance.CurrentPage.GetNode<ExploreLikeNode>().UserDatasList);
        GameRun.NoExceptions();
    }

    [Fact]
    public void PullingDownTheOtherPlayersFetchesThemAgainOutsideTheCooldown()
    {
        ShareWork(Explore(null, "Anna"));
        string benDir = GameRun.NewSaveDir();
        Explore(benDir, "Ben");
        ShareWork(Explore(null, "Cleo"));
        var ben = Explore(benDir, "Ben");
        ben.Do("click OtherShow/BtnMask");
        // The gallery shows one other player before the refresh.
        Assert.Single(PageManager.Instance.CurrentPage.GetNode<ExploreLikeNode>().UserDatasList);
        // Waiting 10 s puts the next pull outside the refresh cooldown.
        ben.Wait(10f);
        // A 300-pixel pull down on the work view arms the refresh; release fetches both Anna and
        // Cleo.
        ben.Do("press 500 500 ExploreWorkShowNode/WorkView");
        ben.Do("drag 500 200");
        Assert.Equal("Release to refresh", Text(ben, "WorkView/Viewport/TipText"));
        ben.Do("release");
        Assert.Equal(2, PageManager.Instance.CurrentPage.GetNode<ExploreLikeNode>().UserDatasList.Count);
        ben.Do("press 500 500 ExploreWorkShowNode/WorkView");
        ben.Do("drag 500 200");
        // An immediate second pull falls inside the cooldown and shows the wait text instead.
        Assert.StartsWith("You can refresh again in", Text(ben, "WorkView/Viewport/TipText"));
        ben.Do("release");
        GameRun.NoExceptions();
    }

    [Fact]
    public void TheRefreshCooldownRunsItsFullTimeWhenTheHubOpensAgain()
    {
        ShareWork(Explore(null, "Anna"));
        var ben = Explore(null, "Ben");
        ben.Do("click ExploreMainNode/ModeFree");
        ben.Do("click ExploreBackNode/Back");
        ben.Do("click PromptManager/MessageBox/Yes");
        // Five seconds after the hub reopens is still within a cooldown counted in full from that
        // reopening.
        ben.Wait(5f);
        ben.Do("click OtherShow/BtnMask");
        ben.Do("press 500 500 ExploreWorkShowNode/WorkView");
        ben.Do("drag 500 200");
        Assert.StartsWith("You can refresh again in", Text(ben, "WorkView/Viewport/TipText"));
        ben.Do("release");
        GameRun.NoExceptions();
    }

    [Fact]
    public void LearningAnotherPlayersTrackBuildsAndRunsItAndLikesIt()
    {
        string annaDir = GameRun.NewSaveDir();
        ShareWork(Explore(annaDir, "Anna"));

        var ben = Explore(null, "Ben");
        OpenOtherPlayer(ben, "anna");
        // Learning swaps the manager for one that rebuilds Anna's track: the three straight pieces
        // she placed.
        ben.Do("click Right/BtnLearn");
        Assert.IsType<ExploreShowOtherManager>(ExploreManager.Instance);
        Assert.Equal(3, ExploreManager.Instance.CreateRail.ComponentList.Count);
        ben.Do("click ExploreGoButtonNode/Go");
        // Polls up to ten times, two seconds apart, until the end node stops being inactive.
        for (int i = 0; i < 10 && ben.Execute("show ExploreShowEndNode").StartsWith("inactive"); i++)
            ben.Wait(2f);
        ben.Do("click BtnGroup/Like");
        ben.Do("click BtnGroup/BtnContinue");
        Assert.Equal("Anna", Text(ben, "OtherPanel/User/Name"));
        Assert.Equal("1", Text(ben, "OtherPanel/Right/Count"));

        var anna = Explore(annaDir, "Anna");
        // Anna, started again on her folder, sees Ben's like counted.
        Assert.Equal("1", Text(anna, "PlayerLike/PlayerLike/Text"));
        GameRun.NoExceptions();
    }
}
