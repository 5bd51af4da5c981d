/*
 * When the page opens, it sends a version check to the server, wires the "Continue" button and
 * plays the login music. Continue reads the saved player info. If no phone is stored, it shows the
 * login panel. Otherwise it loads the "Module" scene with "ModulePage" and runs a static one-shot
 * callback once. The version check prompts only when the server reports a newer version than the
 * local one.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Miroza;
using Miroza.UI;
using Miroza.SaveData;
using Miroza.Resource;
using Miroza.Bundle;
using Steer2D;
using Steer2D.DataManager.Epsolike;
using Steer2D.DataManager;

public class LoginPage : Page
{
    /// <summary>
    /// One-shot hook that runs on the next Continue press with a saved phone, then is cleared.
    /// </summary>
    public static System.Action _initExploreDataCallback = null;

    public LoginPage()
    {
    }

    public override void Open()
    {
        base.Open();
        VersionVerification();

        UIUtils.RegisterButton("Continue", () =>
        {
            PlayerInfo playerInfo = SaveDataUtils.GetSaveData<PlayerInfo>();
            // An empty stored phone counts as not logged in, so the login panel is shown instead
            // of loading the scene.
            if (playerInfo.LoginPhone == string.Empty)
            {
                LoginPanel.Instance.show();
            }
            else
            {
                LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("Module", "ModulePage", false);
                if (_initExploreDataCallback != null)
                {
                    _initExploreDataCallback.Invoke();
                    // Clearing it after invoking keeps a later Continue press from running it
                    // again.
                    _initExploreDataCallback = null;
                }
            }
        }, transform);

        AudioManager.Instance.PlayMusic("Login");
    }

    void VersionVerification()
    {
        HttpResponse response = new HttpResponse((done, success, data, parameters) =>
        {
            if (success)
            {
                AssetBundleSaveData saveData = SaveDataUtils.GetSaveData<AssetBundleSaveData>();
                // Example: server "1.2.0" against local "1.1.5" gives CompareTo 1, so a prompt
                // appears; an equal or newer local version shows nothing.
                if (new System.Version(data["latest"].ToString()).CompareTo(new System.Version(MiscUtils.GetVersion())) > 0)
                {
                    // With "latest_url", choosing Yes opens that address; without it, message 4001
                    // is shown and Yes does nothing.
                    if (data.Keys.Contains("latest_url"))
                    {
                        PromptManager.Instance.MessageBox(PromptManager.Type.CheckTip, LocalizationConfig.Instance.GetStringById(4002, data["latest"]), (PromptManager.Result result) =>
                        {
                            if (result == PromptManager.Result.Yes)
                            {
                                Application.OpenURL(data["latest_url"].ToString());
                            }
                        });
                    }
                    else
                    {
                        PromptManager.Instance.MessageBox(PromptManager.Type.CheckTip, LocalizationConfig.Instance.GetStringById(4001, data["latest"]), (PromptManager.Result result) =>
                        {
                            if (result == PromptManager.Result.Yes)
                            {
                            }
                        });
                    }
                }
            }
        });
        // The response callback above does nothing when the request fails.
        HttpConnection.Instance.Request(HttpConnection.Instance.Url_CheckVersion, response);
    }
}
