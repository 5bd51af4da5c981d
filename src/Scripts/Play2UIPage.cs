/*
 * Page that plays the Play2 music on start, copies the current level item's param into
 * Play2SelectNode._txtName and starts the track; Instance points at the live page from Awake until
 * OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using Miroza.Core;
using Miroza.Framework;
using DG.Tweening;
using Miroza.UI;

public class Play2UIPage : Miroza.UI.Page
{
    private static Play2UIPage _instance = null;

    public static Play2UIPage Instance
    {
        get { return _instance; }
    }

    private void Awake()
    {
        _instance = this;
    }

    void OnDestroy()
    {
        _instance = null;
    }

    private void Start()
    {
        GameStart();
    }

    /// <summary>
    /// 游戏开始
    /// </summary>
    public void GameStart()
    {
        AudioManager.Instance.PlayMusic("Play2");
        Play2SelectNode._txtName = ModuleInfo.GetLevelItem().param;
        // An empty or null param skips Init, so no track starts.
        if (!string.IsNullOrEmpty(Play2SelectNode._txtName))
        {
            AppendTracks.instance.Init();
        }
    }

    public override void Open()
    {
        base.Open();
    }


    public override void Refresh()
    {
        base.Refresh();
    }


    public override void Close()
    {
        base.Close();
    }
}
