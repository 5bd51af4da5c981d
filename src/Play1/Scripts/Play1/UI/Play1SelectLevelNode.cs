/*
 * Lets the player pick a difficulty: each difficulty button passes its mode to the game manager
 * and then refreshes the page's life display, while Return loads the selection scene and opens its
 * page.
 */
using UnityEngine;
using Miroza.UI;
using UnityEngine.Events;

public class Play1SelectLevelNode : Node {

    public override void Init(params object[] args)
    {
        base.Init(args);
        UIUtils.RegisterButton("Nomal", () =>
        {
            SetMode(Play1Mode.Nomal);
        }, transform);
        UIUtils.RegisterButton("Hard", () =>
        {
            SetMode(Play1Mode.Hard);
        }, transform);
        UIUtils.RegisterButton("Challenge", () =>
        {
            SetMode(Play1Mode.Challenge);
        }, transform);
        UIUtils.RegisterButton("Return", () =>
        {
            LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("SelectScene", "SelectScenePage");
        }, transform);
        Refresh();
    }

    void SetMode(Play1Mode mode)
    {
        Play1GameManager.Instance.SetMode(mode);
        // Life is read after the mode is set, so the page shows the value held at that point.
        Play1Page.Instance.RefreshLife(Play1DataBase.Instance.Life);
    }
}
