/*
 * Shows the pause menu with Back, Reset and Continue buttons. Game time freezes whenever the node
 * is enabled and resumes when it is disabled. CancelPause stops the node from touching time from
 * then on.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Miroza.UI;

public class GamePauseNode : Node
{
    public Text tipText;

    bool isPauseTime = true;

    /// <summary>
    /// Expects at least three UnityAction arguments, in the order Back, Reset, Continue. Fewer
    /// arguments or a different type makes the index or the cast throw.
    /// </summary>
    public override void Init(params object[] args)
    {
        base.Init(args);
        InitLanguage();
        SetAction("BtnBack", (UnityAction)args[0]);
        SetAction("BtnReset", (UnityAction)args[1]);
        SetAction("BtnContinue", (UnityAction)args[2]);
    }

    #region Function
    private void InitLanguage()
    {
    }
    public void SetLanguage(string tipText)
    {
        this.tipText.text = tipText;
    }
    /// <summary>
    /// Removes existing listeners first, so the action replaces earlier ones. AddAction appends
    /// instead.
    /// </summary>
    public void SetAction(string targetName, UnityAction ua)
    {
        UIUtils.RemoveOnClickListeners(targetName, transform);
        AddAction(targetName, ua);
    }
    public void AddAction(string targetName, UnityAction ua)
    {
        UIUtils.RegisterButton(targetName, ua, transform);
    }
    /// <summary>
    /// Clearing the flag means later OnEnable and OnDisable calls leave Time.timeScale untouched.
    /// </summary>
    public void CancelPause()
    {
        isPauseTime = false;
        Time.timeScale = 1f;
    }

    /// <summary>
    /// The flag starts true, so simply showing the node pauses the game.
    /// </summary>
    private void OnEnable()
    {
        if (isPauseTime)
        {
            Time.timeScale = 0f;
        }
    }
    private void OnDisable()
    {
        if (isPauseTime)
        {
            Time.timeScale = 1f;
        }
    }
    #endregion
}
