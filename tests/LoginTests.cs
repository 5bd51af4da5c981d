/*
 * Checks the game's start and sign-in through GameRun: the login scene, page and music, the update
 * prompt raised when GAME_LATEST_VERSION is newer than Application.version, and Continue asking
 * for a phone sign-in before it loads the module hub.
 */
using System;
using Miroza.SaveData;
using Miroza.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LoginTests
{
    [Fact]
    public void StartOpensLoginPageWithItsMusic()
    {
        GameRun.Start();
        Assert.Equal("Login", SceneManager.GetActiveScene().name);
        Assert.IsType<LoginPage>(PageManager.Instance.CurrentPage);
        Assert.Equal("Login", AudioManager.Instance.CurrentMusic);
        GameRun.NoExceptions();
    }

    [Fact]
    public void NewerVersionOnTheServerShowsTheUpdatePrompt()
    {
        // The variable is cleared in finally so a failed assert cannot leak it; the next start
        // without it shows no message box.
        Environment.SetEnvironmentVariable("GAME_LATEST_VERSION", "9.0.0");
        try
        {
            var player = GameRun.Start();
            Assert.Contains("9.0.0", player.Show("PromptManager/MessageBox"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_LATEST_VERSION", null);
        }
        var same = GameRun.Start();
        Assert.StartsWith("missing", same.Show("PromptManager/MessageBox"));
        // Versions compare by number: 1.10.0 is newer than 1.9.0.
        string installed = Application.version;
        // The installed version is restored in finally so later tests see the real one.
        Application.version = "1.9.0";
        Environment.SetEnvironmentVariable("GAME_LATEST_VERSION", "1.10.0");
        try
        {
            Assert.Contains("1.10.0", GameRun.Start().Show("PromptManager/MessageBox"));
        }
        finally
        {
            Application.version = installed;
            Environment.SetEnvironmentVariable("GAME_LATEST_VERSION", null);
        }
    }

    [Fact]
    public void ContinueSignsInFirstThenLoadsTheModuleHub()
    {
        var player = GameRun.Start();
        player.Do("click LoginPage/Continue");
        // The first Continue opens the login panel instead of leaving the page; the stored phone
        // and a second Continue then load the Module scene.
        Assert.Contains("LoginPanel/Confirm", player.Show());
        player.Do("type LoginPanel/Phone 13800000000");
        player.Do("click LoginPanel/Confirm");
        Assert.Equal("13800000000", PlayerInfo.Instance.LoginPhone);
        player.Do("click LoginPage/Continue");
        player.Wait(1f);
        Assert.Equal("Module", SceneManager.GetActiveScene().name);
        Assert.IsType<ModulePage>(PageManager.Instance.CurrentPage);
        GameRun.NoExceptions();
    }
}
