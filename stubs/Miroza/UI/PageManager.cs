// Working replacement of the maker's page manager (Miroza.UI): the UI root "UIRoot", which opens pages, keeps their history
// for OpenLastPage, and knows the current page. Written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Miroza.UI
{
    public class PageManager : MonoBehaviour
    {
        static PageManager s_Instance;
        readonly List<Page> m_History = new List<Page>();

        public Page CurrentPage { get; private set; }

        public static PageManager Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    GameObject root = new GameObject("UIRoot");
                    root.AddComponent<Canvas>();
                    root.AddComponent<CanvasScaler>();
                    root.AddComponent<GraphicRaycaster>();
                    s_Instance = root.AddComponent<PageManager>();
                    DontDestroyOnLoad(root);
                }
                return s_Instance;
            }
        }

        public T OpenPage<T>(bool keepCurrent = true, params object[] args) where T : Page
        {
            return (T)OpenPage(typeof(T).Name, keepCurrent, args);
        }

        /// <summary>Opens the page from res/UI/<name>.layout. The current page is kept, hidden, for OpenLastPage when keepCurrent is set, else closed for good.
        /// When the page is already current it is closed and opened again, as it stands now, unless reopen is false.</summary>
        public Page OpenPage(string name, bool keepCurrent = true, object[] args = null, bool reopen = true)
        {
            if (CurrentPage != null && CurrentPage.GetType().Name == name)
            {
                if (reopen)
                {
                    CurrentPage.Close();
                    CurrentPage.Open();
                }
                return CurrentPage;
            }
            if (CurrentPage != null)
            {
                if (keepCurrent)
                {
                    m_History.Add(CurrentPage);
                    CurrentPage.Close();
                }
                else
                    DestroyPage(CurrentPage);
            }
            GameObject go = UIFactory.Create(name, Layout.FindType(name), transform);
            Page page = go.GetComponent<Page>();
            CurrentPage = page;
            page.Init(args ?? new object[0]);
            page.Open();
            return page;
        }

        /// <summary>Closes the current page and shows the one it was opened from again; with none in this scene, goes back
        /// to the scene that was left for this one (LoadSceneManager).</summary>
        public Page OpenLastPage()
        {
            m_History.RemoveAll(p => p == null);
            if (m_History.Count == 0)
            {
                LoadSceneManager.Instance.LoadLastScene();
                return CurrentPage;
            }
            Page last = m_History[m_History.Count - 1];
            m_History.RemoveAt(m_History.Count - 1);
            if (CurrentPage != null)
                DestroyPage(CurrentPage);
            CurrentPage = last;
            last.gameObject.SetActive(true);
            StartCoroutine(OpenNextFrame(last));
            return last;
        }

        // The page shown again opens in the next frame, after what its caller sets on it right after going back.
        IEnumerator OpenNextFrame(Page page)
        {
            yield return null;
            if (page != null && page == CurrentPage)
                page.Open();
        }

        void DestroyPage(Page page)
        {
            page.Close();
            DestroyImmediate(page.gameObject);
        }

        /// <summary>Closes every page, as a scene change does.</summary>
        public void CloseAllPages()
        {
            foreach (Page page in m_History)
            {
                if (page != null)
                    DestroyImmediate(page.gameObject);
            }
            m_History.Clear();
            if (CurrentPage != null)
                DestroyPage(CurrentPage);
            CurrentPage = null;
        }

        void OnDestroy()
        {
            if (s_Instance == this)
                s_Instance = null;
        }
    }
}
