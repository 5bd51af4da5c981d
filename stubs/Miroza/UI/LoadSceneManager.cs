// Working replacement of the maker's scene loader: closes the pages, loads res/Scenes/<scene>.layout and opens the page.
// Written from the game's callers.
using System;
using System.Collections;
using Miroza.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadSceneManager
{
    static LoadSceneManager s_Instance;

    public static LoadSceneManager Instance
    {
        get { return s_Instance ?? (s_Instance = new LoadSceneManager()); }
    }

    public string CurrentScene { get; private set; }

    /// <summary>Loads the scene at the start of the next frame, then opens the page once the scene's objects have started.</summary>
    public void LoadSceneAsyncAndOpenPage(string scene, string page, bool keepCurrent = false, object[] args = null, Action onLoaded = null)
    {
        PageManager.Instance.StartCoroutine(Load(scene, page, args, onLoaded));
    }

    IEnumerator Load(string scene, string page, object[] args, Action onLoaded)
    {
        yield return null;
        PageManager.Instance.CloseAllPages();
        CurrentScene = scene;
        SceneManager.LoadScene(scene);
        yield return null;
        yield return null;
        PageManager.Instance.OpenPage(page, false, args);
        if (onLoaded != null)
            onLoaded();
    }

    /// <summary>Drops the objects kept for the next scene (nothing is preloaded here).</summary>
    public void DeletePreLoadObject()
    {
    }
}
