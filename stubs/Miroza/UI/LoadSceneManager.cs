// Working replacement of the maker's scene loader: closes the pages, loads res/Scenes/<scene>.layout and opens the page.
// Written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;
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
    string m_CurrentPage;
    // The scenes left for another one, each with the page it was loaded with: PageManager.OpenLastPage goes back to them.
    readonly List<KeyValuePair<string, string>> m_Previous = new List<KeyValuePair<string, string>>();

    /// <summary>Loads the scene at the start of the next frame, then opens the page once the scene's objects have started.</summary>
    public void LoadSceneAsyncAndOpenPage(string scene, string page, bool keepCurrent = false, object[] args = null, Action onLoaded = null)
    {
        PageManager.Instance.StartCoroutine(Load(scene, page, args, onLoaded, true));
    }

    /// <summary>Loads the scene that was left for the current one, with its page; false when there is none.</summary>
    public bool LoadLastScene()
    {
        if (m_Previous.Count == 0)
            return false;
        KeyValuePair<string, string> last = m_Previous[m_Previous.Count - 1];
        m_Previous.RemoveAt(m_Previous.Count - 1);
        PageManager.Instance.StartCoroutine(Load(last.Key, last.Value, null, null, false));
        return true;
    }

    IEnumerator Load(string scene, string page, object[] args, Action onLoaded, bool remember)
    {
        yield return null;
        PageManager.Instance.CloseAllPages();
        if (remember && CurrentScene != null && CurrentScene != scene)
            m_Previous.Add(new KeyValuePair<string, string>(CurrentScene, m_CurrentPage));
        CurrentScene = scene;
        m_CurrentPage = page;
        SceneManager.LoadScene(scene);
        // the scene's objects start in the next frame, before the page opens; what they build in their Start starts after
        yield return null;
        PageManager.Instance.OpenPage(page, false, args, false);
        if (onLoaded != null)
            onLoaded();
    }

    /// <summary>Drops the objects kept for the next scene (nothing is preloaded here).</summary>
    public void DeletePreLoadObject()
    {
    }
}
