/*
 * Shows the level-complete panel in one of two layouts. The score layout shows a tip ball and
 * score labels, and the star layout shows one to three stars. Either layout can freeze game time
 * while the node is enabled. Init attaches extra art, wires a share button and starts a coroutine
 * that spawns a confetti piece every four frames. SetShareData fills a hidden share card and only
 * then reveals the share button. Close stops the confetti coroutine before the base close runs.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Miroza.UI;

public class GameSuccessNode : Node, IExtraAsset
{
    public Text checkPointText;
    public Text tipText;
    public Text currentScoreText;
    public Text historyScoreText;
    public Text achievementText;
    public GameObject starList;
    public GameObject tipBall;
    public GameObject btnReset;
    public GameObject upArrow;
    public GameObject ColouredRibbonPf;
    public Transform ColouredRibbonList;

    bool isPauseTime;

    public Transform tipBallImage;

    public GameObject shareImage;
    public GameObject play3ShareStar;

    Transform shareBtn;
    
    /// <summary>
    /// Each tuple pairs an asset source path with the child path under this node where
    /// ExtraAssetsUtils places it.
    /// </summary>
    public StructUtils.Tuple<string, string>[] GetExtraAssets()
    {
        return new StructUtils.Tuple<string, string>[]
        {
            new StructUtils.Tuple<string, string>("FrameworkEx/Module/GameProcess/Foreground", "ShareImage/Background/Foreground"),
        };
    }

    public override void Init(params object[] args)
    {
        base.Init(args);
        ExtraAssetsUtils.AddExtraAssets(GetExtraAssets(), transform);

        // The share button stays hidden until SetShareData has filled the share card.
        shareBtn = transform.FindChild("ShareBtn");
        shareBtn.gameObject.SetActive(false);
        shareImage.SetActive(false);
        play3ShareStar.SetActive(false);
        // The button is found by name under its own parent. A click shows the share card for the
        // screenshot, then hides it again in the completion callback.
        UIUtils.RegisterButton(shareBtn.name, () =>
        {
            shareImage.SetActive(true);
            StartCoroutine(ShareNode.GetScreenshotAndOpenShareNode(ParentPage, () =>
            {
                shareImage.gameObject.SetActive(false);
            }));
        }, shareBtn.parent);

        StartCoroutine(CreateColouredRibbon());
    }

    #region Function
    /// <summary>
    /// Runs until the node is destroyed or its coroutines stop. Yielding null waits whole frames
    /// regardless of Time.timeScale, so confetti keeps spawning while the game is paused.
    /// </summary>
    IEnumerator CreateColouredRibbon()
    {
        while (gameObject != null)
        {
            yield return null;
            yield return null;
            yield return null;
            yield return null;
            GameObject go = Instantiate(ColouredRibbonPf);
            go.transform.SetParent(ColouredRibbonList);
            // Puts the piece far off to the left before it is enabled. The piece's own Update then
            // sets its real position.
            go.transform.position = Vector2.left * 1000;
            go.SetActive(true);
        }
    }
    public void ShowRibbon()
    {
        StartCoroutine(CreateColouredRibbon());
    }

    public void SetAction(string targetName, UnityAction ua)
    {
        transform.FindChild(targetName).GetComponent<Button>().onClick.RemoveAllListeners();
        UIUtils.RegisterButton(targetName, ua, transform);
    }

    /// <summary>
    /// Score layout. Every label is overwritten, so an empty default clears the label. The arrow
    /// shows only when isRecordBreak is true.
    /// </summary>
    public void SetAttribute(string checkPointName, bool isDisplayBtnReset, string tipText = "", string currentScore = "", string historyScore = "", bool isRecordBreak = false, string achievement = "", bool isPauseTime = true)
    {
        starList.SetActive(false);
        tipBall.SetActive(true);
        currentScoreText.transform.parent.gameObject.SetActive(true);

        this.isPauseTime = isPauseTime;

        if (isPauseTime)
        {
            Time.timeScale = 0f;
        }
        
        btnReset.SetActive(isDisplayBtnReset);
        achievementText.text = achievement;
        upArrow.SetActive(isRecordBreak);
        this.tipText.text = tipText;
        currentScoreText.text = currentScore;
        historyScoreText.text = historyScore;
        checkPointText.text = checkPointName;
    }
 
    /// <summary>
    /// Star layout, chosen when the third argument is an int. Star 1 is always left as it is, and
    /// its sprite serves as the met look for stars 2 and 3.
    /// </summary>
    public void SetAttribute(string checkPointName, bool isDisplayBtnReset, int starNum,string tipText = "",string achievement = "", bool isPauseTime = true)
    {
        starList.SetActive(true);
        tipBall.SetActive(false);
        currentScoreText.transform.parent.gameObject.SetActive(false);

        this.isPauseTime = isPauseTime;

        if (isPauseTime)
        {
            Time.timeScale = 0f;
        }
        btnReset.SetActive(isDisplayBtnReset);
        achievementText.text = achievement;
        this.tipText.text = tipText;
        // Trace: starNum 1 makes stars 2 and 3 unmet, 2 makes star 3 unmet, and 3 or more makes
        // all met. Zero or below only logs a message and leaves the star sprites unchanged.
        if (starNum > 0)
        {
            Sprite metStarSprite = starList.transform.Find("1").GetComponent<Image>().sprite;
            Image star2Get = starList.transform.Find("2").GetComponent<Image>();
            Image star3Get = starList.transform.Find("3").GetComponent<Image>();
            if (starNum < 3)
            {
                // The unmet look is taken from an "Unmet" child image under each star.
                star3Get.sprite = starList.transform.Find("3/Unmet").GetComponent<Image>().sprite;
            }
            else
            {
                star3Get.sprite = metStarSprite;
            }

            if (starNum < 2)
            {
                star2Get.sprite = starList.transform.Find("2/Unmet").GetComponent<Image>().sprite;
            }
            else
            {
                star2Get.sprite = metStarSprite;
            }
        }
        else
        {
            LogManager.Log("星星数不能为0");
        }
        checkPointText.text = checkPointName;
    }

    private void OnEnable()
    {
        if (isPauseTime)
        {
            Time.timeScale = 0f;
        }

        // Clears confetti left from an earlier showing. Destroy takes effect at the end of the
        // frame, so iterating the children here still visits each one.
        foreach(Transform child in ColouredRibbonList)
        {
            Destroy(child.gameObject);
        }
    }
    public override void Open()
    {
        base.Open();

        for (int i = 0; i < tipBallImage.childCount; i++)
        {
            tipBallImage.GetChild(i).gameObject.SetActive(false);
        }

        // The hat index is used as a child index and must be less than tipBallImage.childCount.
        tipBallImage.GetChild(PlayerInfo.Instance.GetHatIndex()).gameObject.SetActive(true);

        AudioManager.Instance.PlaySfx("Win",false, true);
    }
    private void OnDisable()
    {
        if (isPauseTime)
        {
            Time.timeScale = 1f;
        }
    }
    /// <summary>
    /// Stops the confetti coroutine before the base close runs.
    /// </summary>
    public override void Close(bool destroy = false)
    {
        StopAllCoroutines();
        base.Close(destroy);
    }

    /// <summary>
    /// Call after SetAttribute, because it copies the tip, checkpoint and achievement labels into
    /// the share card.
    /// </summary>
    public void SetShareData(ShareType type, string score)
    {
        shareImage.transform.FindChild("Background/title").GetComponent<Text>().text = tipText.text;
        shareImage.transform.FindChild("Background/Portrait/Name").GetComponent<Text>().text = PlayerInfo.Instance.Nickname;
        // Localized format 3074 receives the checkpoint name wrapped in a Unity rich-text colour
        // tag.
        shareImage.transform.FindChild("Background/name").GetComponent<Text>().text = string.Format(LocalizationConfig.Instance.GetStringById(3074),
            "<color=#E9B72DFF>" + checkPointText.text + "</color>");

        if (string.IsNullOrEmpty(achievementText.text))
            shareImage.transform.FindChild("Background/achievement").GetComponent<Text>().text = string.Empty;
        else
            shareImage.transform.FindChild("Background/achievement").GetComponent<Text>().text = achievementText.text;

        // A ShareType other than the four handled here leaves the score line with its earlier
        // text.
        switch (type)
        {
            case ShareType.Play1:
                shareImage.transform.FindChild("Background/score").GetComponent<Text>().text = string.Format(LocalizationConfig.Instance.GetStringById(3079),
                    "<color=#E9B72DFF>" + score + "</color>");
                break;
            case ShareType.Play2:
                shareImage.transform.FindChild("Background/score").GetComponent<Text>().text = string.Format(LocalizationConfig.Instance.GetStringById(3075),
                    "<color=#E9B72DFF>" + score + "</color>");
                break;
            case ShareType.Play3:
                play3ShareStar.SetActive(true);
                // Play3 shows a star graphic instead of a score, so format 3080 gets an empty
                // argument.
                shareImage.transform.FindChild("Background/score").GetComponent<Text>().text = string.Format(LocalizationConfig.Instance.GetStringById(3080), "");
                break;
            case ShareType.ExploreFree:
                // ExploreFree replaces the checkpoint line written above with string 3081. Its
                // score is not colour-tagged.
                shareImage.transform.FindChild("Background/name").GetComponent<Text>().text = string.Format(LocalizationConfig.Instance.GetStringById(3074),
                    LocalizationConfig.Instance.GetStringById(3081));
                shareImage.transform.FindChild("Background/score").GetComponent<Text>().text = string.Format(LocalizationConfig.Instance.GetStringById(3079), score);
                break;
        }
        shareImage.transform.FindChild("Background/param1").GetComponent<Text>().text = LocalizationConfig.Instance.GetStringById(3077);
        shareImage.transform.FindChild("Background/param2").GetComponent<Text>().text = LocalizationConfig.Instance.GetStringById(3078);
        shareBtn.gameObject.SetActive(true);
    }
    #endregion
}
