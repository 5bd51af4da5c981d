/*
 * Runs the top title bar of the module screen: it slides the bar in and out, shows the player
 * name, score and like count, and guards its buttons while the camera focuses the tip ball. Init
 * finds the children, registers the buttons, parks the bar at its hidden position and requests the
 * like count from the server. Refresh compares the saved score with ModuleInfo.OldPlaynovateScore.
 * When the score rose, it runs FlyStarAnimation, which flies a star to the bar, updates the number
 * and then chains the scale pulse. Update drives both the slide and the spin of the flying star.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Miroza.Config;
using Miroza.UI;
using LitJson;
using Miroza.SaveData;
using UnityEngine;
using UnityEngine.UI;

public class ModuleTitleNode : Node
{
    private Transform title;
    private GameObject wikiButton;
    private GameObject optionButton;
    private GameObject testButton;
    private GameObject returnButton;
    private Text energyNumber;
    private Text nameText;
    private Vector3 HideTitlePosition;
    private Vector3 ShowTitlePosition;

    private Animation starEffect;
    private Transform flyStar;

    /// <summary>
    /// Read once in Init from the tutorial flags; Refresh uses them to decide whether the wiki and
    /// test buttons show.
    /// </summary>
    public bool _hasEntryActive = false;
    public bool _hasExamActive = false;
    private Text totalLikeCount;

    /// <summary>
    /// Added to or taken from the number's scale once per frame; z stays 0, so only x and y pulse.
    /// </summary>
    private Vector3 PlaynovateScoreAnimationSpeed = new Vector3(0.1f, 0.1f, 0);

    public override void Init(params object[] args)
    {
        base.Init(args);
        title = transform.FindChild("Title");
        wikiButton = title.FindChild("wiki").gameObject;
        optionButton = title.FindChild("option").gameObject;
        testButton = title.FindChild("test").gameObject;
        returnButton = title.FindChild("return").gameObject;
        energyNumber = title.FindChild("energyBg/energyNumber").GetComponent<Text>();
        nameText = title.FindChild("NameBg/name").GetComponent<Text>();
        starEffect = title.FindChild("star/Star").GetComponent<Animation>();
        flyStar = title.FindChild("star/FlyStar");
        flyStar.gameObject.SetActive(false);
        totalLikeCount = title.FindChild("heart/heartNumber").GetComponent<Text>();
        DefaultStartBeginPosition = title.FindChild("DefaultStartBeginPosition");

        // Most buttons are ignored while CanTouchButon is false; return and star respond in every
        // camera state.
        UIUtils.RegisterButton("Title/midbg", () =>
        {
            if (CanTouchButon())
            {
                LeaderboardNode.RequestAndOpenLeaderboard(ParentPage);
            }
        }, transform);
        UIUtils.RegisterButton("Title/wiki", () =>
        {
            if (CanTouchButon())
            {
                OnWikiButtonClick();
            }
        }, transform);
        UIUtils.RegisterButton("Title/Avatar/bg", () =>
        {
            if (CanTouchButon())
            {
                OnOptionButtonClick();
            }
        }, transform);
        UIUtils.RegisterButton("Title/option", () =>
        {
            if (CanTouchButon())
            {
                OnOptionButtonClick();
            }
        }, transform);
        UIUtils.RegisterButton("Title/test", () =>
        {
            if (CanTouchButon())
            {
                OnTestButtonClick();
            }
        }, transform);
        UIUtils.RegisterButton("Title/return", () =>
        {
            OnReturnButtonClick();
        }, transform);
        UIUtils.RegisterButton("Title/star", () =>
        {
            // Plays the star effect and asks ModuleController to finish all steps, with no camera
            // guard.
            starEffect.Play();
            ModuleController.Instance.FinishAllStep();
        }, transform);
        UIUtils.RegisterButton("Title/NameBg/name", () =>
        {
            if (CanTouchButon())
            {
                OnOptionButtonClick();
            }
        }, transform);

        float titleHeight = GetComponent<RectTransform>().rect.height;
        float titleButtonHeight = title.GetComponent<RectTransform>().rect.height;

        // x is always 0. With a 1920-high node and a 200-high bar the hidden y is 1060 and the
        // shown y is 860, so the two differ by the bar height.
        HideTitlePosition = new Vector3(0, titleHeight + titleButtonHeight, 0) * 0.5f;
        ShowTitlePosition = new Vector3(0, titleHeight - titleButtonHeight, 0) * 0.5f;

        title.localPosition = HideTitlePosition;
        // Shows the last acknowledged score; Refresh animates up from it when the saved score is
        // higher.
        energyNumber.text = ModuleInfo.OldPlaynovateScore.ToString();
        // Refresh later replaces the wiki and test visibility with the tutorial flags.
        SetButtonActive(true);

        _hasEntryActive = ModuleLocalData.Instance.IsFinishWikiTutorial;
        _hasExamActive = ModuleLocalData.Instance.IsFinishExamTutorial;

        RequestGetLikeCount();
    }

    public override void Open()
    {
        base.Open();
        Refresh();
    }

    public override void Refresh()
    {
        base.Refresh();
        int score = ModuleLocalData.Instance.GetPlaynovateScore();
        if (score > ModuleInfo.OldPlaynovateScore)
        {
            // OldPlaynovateScore is raised at once, so another Refresh during the flight does not
            // start a second star, while the text keeps the old value until the star lands.
            // Example: with old 12 and saved 15, OldPlaynovateScore becomes 15 now and the text
            // changes from 12 to 15 in the callback.
            ModuleInfo.OldPlaynovateScore = score;
            StartCoroutine(FlyStarAnimation(() =>
            {
                energyNumber.text = score.ToString();
            }));

        }
        nameText.text = PlayerInfo.Instance.Nickname;
        // Tip signs show on test when the wrong-exam count is above zero, and on wiki while not
        // every entry is complete.
        testButton.transform.FindChild("TipSign").gameObject.SetActive(ConfigUtils.GetConfig<ExaminationConfig>().GetErrorExamCount() > 0);
        wikiButton.transform.FindChild("TipSign").gameObject.SetActive( !ConfigUtils.GetConfig<BaiKeEntryConfig>().HasAllComplete());
        // These override the visibility SetButtonActive gave, so wiki and test follow the tutorial
        // flags after each Refresh.
        wikiButton.SetActive(_hasEntryActive);
        testButton.SetActive(_hasExamActive);
    }

    void SetButtonActive(bool b)
    {
        // true gives the overall layout with test, wiki and option shown and return hidden; false
        // gives the focusing layout with only return.
        testButton.SetActive(b);
        wikiButton.SetActive(b);
        optionButton.SetActive(b);
        returnButton.SetActive(!b);
    }

    void OnWikiButtonClick()
    {
        PageManager.Instance.OpenPage<BaiKeExaminationHomePage>();
        BaiKeExaminationHomePage.Instance.ShowBaiKeTestUI(BaiKeExaminationHomePage.BaiKeTestShowUI.BaiKe, new StepPointConfigItem());
    }
    void OnOptionButtonClick()
    {
        ParentPage.AddNode<OptionNode>(true);
    }
    void OnTestButtonClick()
    {
        PageManager.Instance.OpenPage<BaiKeExaminationHomePage>();
        BaiKeExaminationHomePage.Instance.ShowBaiKeTestUI(BaiKeExaminationHomePage.BaiKeTestShowUI.Test, new StepPointConfigItem());
    }
    void OnReturnButtonClick()
    {
        // Restores the button layout and camera state here, while the camera move itself is
        // started separately.
        ModulePage.Instance.OverallState();
        ModuleCameraAnimation.Instance.MoveToOverall();
    }
    bool CanTouchButon()
    {
        // 当第一次进入提示球环绕轨道视角里时，不能点这个按钮
        return !(ModuleCameraAnimation.cameraState == ModuleCameraAnimation.CameraState.FocusingTipBall);
    }

    public void FocusingState()
    {
        SetButtonActive(false);
    }
    public void OverallState()
    {
        SetButtonActive(true);
        // Setting Overall here also lifts the CanTouchButon block.
        ModuleCameraAnimation.cameraState = ModuleCameraAnimation.CameraState.Overall;
    }

    // 界面进入动画
    [ContextMenu("show")]
    public void EnterScreen()
    {
        titleTargetPosition = ShowTitlePosition;
        titleOriginPosition = title.localPosition;
        timer = 0;
        titleAnim = true;
    }

    // 界面离开动画
    [ContextMenu("hide")]
    public void ExitScreen()
    {
        titleTargetPosition = HideTitlePosition;
        titleOriginPosition = title.localPosition;
        timer = 0;
        titleAnim = true;
    }

    bool titleAnim;

    Vector3 titleTargetPosition;
    Vector3 titleOriginPosition;

    Transform DefaultStartBeginPosition;
    float timer;
    void TitleAnimation()
    {
        // Same timing as the bottom buttons: both divide by TitleShowTime, so they slide in step
        // when started together.
        timer += Time.deltaTime / ModuleConstantData.Instance.TitleShowTime;
        title.localPosition = Vector3.Lerp(titleOriginPosition, titleTargetPosition, timer);
        if (timer >= 1)
        {
            timer = 0;
            titleAnim = false;
            title.localPosition = titleTargetPosition;
        }
    }

    IEnumerator FlyStarAnimation(Action refreshEnegyNumber)
    {
        yield return new WaitForSeconds(0.3f);
        // Looks up the step just played before the item data is reset; with no step transform the
        // star starts from DefaultStartBeginPosition.
        Transform tf = ModuleController.Instance.GetStepTransform(ModuleInfo.GetLevelItem().id);
        ModuleInfo.ResetItemData();
        if (tf == null)
        {
            flyStar.position = DefaultStartBeginPosition.position;
        }
        else
        {
            // Converts the step's world position to screen coordinates for the UI star.
            flyStar.position = Camera.main.WorldToScreenPoint(tf.position);
        }

        flyStar.gameObject.SetActive(true);
        // Each frame closes the fraction deltaTime * 5 of the gap. At 60 fps from x = 300 that is
        // 1/12 per frame, about 39 frames until both axes are within 10, after which the star
        // snaps to zero.
        while (Mathf.Abs(flyStar.localPosition.x) > 10 || Mathf.Abs(flyStar.localPosition.y) > 10)
        {
            flyStar.localPosition = Vector3.Lerp(flyStar.localPosition, Vector3.zero, Time.deltaTime * 5);
            yield return null;
        }

        flyStar.localPosition = Vector3.zero;
        starEffect.Play();

        flyStar.gameObject.SetActive(false);

        // The number updates only once the star has landed.
        if (refreshEnegyNumber != null)
        {
            refreshEnegyNumber.Invoke();
        }

        StartCoroutine(PlaynovateScoreAnimation());
    }

    IEnumerator PlaynovateScoreAnimation()
    {
        Vector3 maxScale = new Vector3(2, 2, 1);
        // Grows by 0.1 per frame from 1 to 2, about 10 frames, then shrinks back; the final
        // assignment removes any float drift.
        while (energyNumber.transform.localScale.x < maxScale.x)
        {
            energyNumber.transform.localScale += PlaynovateScoreAnimationSpeed;
            yield return null;
        }

        while (energyNumber.transform.localScale.x > 1)
        {
            energyNumber.transform.localScale -= PlaynovateScoreAnimationSpeed;
            yield return null;
        }

        energyNumber.transform.localScale = Vector3.one;
    }

    private void RequestGetLikeCount()
    {
        HttpResponse response = new HttpResponse((done, success, data, parameters) =>
        {
            // Three outcomes: when not done it shows the locally saved total; on success it stores
            // the server's like_count and saves it before showing it; on a server error it only
            // logs, leaving the text as it was.
            if (!done)
            {
                LogManager.Log("GetLikeCount链接超时");
                UserData likeData = LikeSaveData.Load(0);
                totalLikeCount.text = likeData.TotalLikes.ToString();
            }
            else if (success)
            {
                UserData likeData = LikeSaveData.Load(0);
                likeData.TotalLikes = int.Parse(data.TryGetString("like_count", string.Empty));
                LikeSaveData.Save();
                totalLikeCount.text = likeData.TotalLikes.ToString();
            }
            else
            {
                LogManager.Log("GetLikeCount服务器错误");
            }
        });
        HttpConnection.Instance.Request(HttpConnection.Instance.Url_Explore_GetLikeCount, response);
    }


    void Update()
    {
        if (titleAnim)
        {
            TitleAnimation();

        }
        if (flyStar.gameObject.activeSelf)
        {
            // Spins 20 degrees per frame, so the speed depends on the frame rate.
            flyStar.Rotate(0, 0, 20);
        }
    }
}
