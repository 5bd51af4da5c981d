/*
 * Shows the level-failed panel. One SetAttribute overload shows current and best scores, and the
 * other shows a description with a default tip. Either overload can freeze game time. OnEnable and
 * OnDisable reapply the freeze and undo it, but only if the last SetAttribute call asked for the
 * pause. Open shows the tip-ball child that matches the player's hat and plays the losing sound.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Miroza.UI;

public class GameFailureNode : Node
{
    public Text checkPointText;
    public Text describeText;
    public Text tipText;
    public Text currentScoreText;
    public Text historyScoreText;

    public Transform tipball;

    private bool isPauseTime;

    /// <summary>
    /// Clears every listener on the named child button before registering the new action, so
    /// calling this again replaces the handler instead of adding a second one.
    /// </summary>
    public void SetAction(string targetName, UnityAction ua)
    {
        transform.FindChild(targetName).GetComponent<Button>().onClick.RemoveAllListeners();
        UIUtils.RegisterButton(targetName, ua, transform);
    }
    /// <summary>
    /// Score layout. This overload needs four strings, so a call with only two or three strings
    /// resolves to the description overload below.
    /// </summary>
    public void SetAttribute(string checkPointName, string currentScore, string historyScore, string tip, bool isPauseTime = true)
    {
        describeText.gameObject.SetActive(false);
        currentScoreText.transform.parent.gameObject.SetActive(true);

        this.isPauseTime = isPauseTime;

        if (isPauseTime)
        {
            Time.timeScale = 0f;
        }
        tipText.text = tip;
        // Both scores must be non-empty to be written. If either one is missing, both labels keep
        // whatever text they had before.
        if (string.IsNullOrEmpty(currentScore) == false && string.IsNullOrEmpty(historyScore) == false)
        {
            currentScoreText.text = currentScore;
            historyScoreText.text = historyScore;
        }

        checkPointText.text = checkPointName;
    }
    /// <summary>
    /// Description layout. It hides the score group that the other overload shows.
    /// </summary>
    public void SetAttribute(string checkPointName, string describe, string tip = null, bool isPauseTime = true)
    {
        describeText.gameObject.SetActive(true);
        currentScoreText.transform.parent.gameObject.SetActive(false);

        this.isPauseTime = isPauseTime;

        if (isPauseTime)
        {
            Time.timeScale = 0f;
        }
        // A null or empty tip falls back to localized string 30007.
        if (string.IsNullOrEmpty(tip))
        {
            tipText.text = LocalizationConfig.Instance.GetStringById(30007);
        }
        else
        {
            tipText.text = tip;
        }
        // An empty description leaves the previous description text in place, even though the
        // label is shown.
        if (string.IsNullOrEmpty(describe) == false)
        {
            describeText.text = describe;
        }
        checkPointText.text = checkPointName;
    }

    public override void Open()
    {
        base.Open();

        for (int i = 0; i < tipball.childCount; i++)
        {
            tipball.GetChild(i).gameObject.SetActive(false);
        }

        // The hat index is used directly as a child index, so it must be less than
        // tipball.childCount.
        tipball.GetChild(PlayerInfo.Instance.GetHatIndex()).gameObject.SetActive(true);
        AudioManager.Instance.PlaySfx("Lose",false, true);
    }

    private void OnEnable()
    {
        if (isPauseTime)
        {
            Time.timeScale = 0f;
        }
    }
    /// <summary>
    /// Restores normal time only when this node was told to pause it. With isPauseTime false, a
    /// timeScale set elsewhere is left alone.
    /// </summary>
    private void OnDisable()
    {
        if (isPauseTime)
        {
            Time.timeScale = 1f;
        }
    }
}
