/*
 * Drives the bottom button group of the module screen. Init wires three buttons and measures the
 * slide and light-sweep positions, and ResetData picks which buttons show from ModuleLocalData and
 * parks the group at its hidden position. EnterScreen and ExitScreen only record a start and a
 * target; Update then moves the group each frame through ButtonAnimation and also runs the
 * repeating light sweep. Go leads to ModuleController starting the tip ball, Enter to entering the
 * step, and Achievement opens an AchievementNode on the parent page.
 */
using Miroza.Config;
using Miroza.SaveData;
using Miroza.Tutorial;
using Miroza.UI;
using UnityEngine;

public class ModuleOtherNode : Node
{
    private Transform buttons;
    private GameObject goButton;
    private GameObject enterButton;
    private GameObject achievementButton;

    private Vector3 HideButtonPosition;
    private Vector3 ShowButtonPosition;

    private Transform lightEffect;

    private bool buttonAnim;

    private Vector3 buttonTargetPosition;
    private Vector3 buttonOriginPosition;

    private float timer;

    private Vector3 lightEffectBeginX;
    private Vector3 lightEffectEndX;
    private float lightEffectTimer;

    private float lifhtEffectCycle; //循环时间
    private float lifhtEffectSpeed; //速度

    private Animation anim;

    public override void Init(params object[] args)
    {
        // Order matters: lightEffect and the buttons are found before the sweep bounds are
        // measured, and ResetData runs last because it uses goButton, anim and buttons.
        base.Init(args);
        buttons = transform.FindChild("Button");
        anim = buttons.GetComponent<Animation>();
        goButton = buttons.FindChild("Go").gameObject;
        enterButton = buttons.FindChild("Enter").gameObject;
        achievementButton = buttons.FindChild("Achievement").gameObject;
        lightEffect = buttons.FindChild("Effect/light");

        UIUtils.RegisterButton("Button/Go/Button", () =>
            {
                OnGoClick();
            }, transform);
        UIUtils.RegisterButton("Button/Enter/Button", () =>
        {
            OnEnterClick();
        }, transform);
        UIUtils.RegisterButton("Button/Achievement/Button", () =>
        {
            OnAchievementClick();
        }, transform);

        // Half the parent width plus half the light width. With a 400-wide parent and a 100-wide
        // light this is 250, so the sweep starts at x = -250 and ends at x = 350, the end pushed
        // 100 further.
        float lightToAnchor = (lightEffect.parent.GetComponent<RectTransform>().rect.width + lightEffect.GetComponent<RectTransform>().rect.width) * 0.5f;
        lightEffectBeginX = new Vector3(-lightToAnchor, 0, 0);
        lightEffectEndX = new Vector3(lightToAnchor + 100, 0, 0);

        lifhtEffectCycle = ModuleConstantData.Instance.LightEffectTimer;
        lifhtEffectSpeed = ModuleConstantData.Instance.LightEffectSpeed;

        ResetData();
    }

    public void ResetData()
    {
        // Step 1 shows only Go and plays its attention animation. Otherwise a finished module
        // shows Enter and stops the animation, and any other case defers to the state of step
        // point 0. In the finished branch the Achievement button keeps whatever visibility it had.
        if (ModuleLocalData.Instance.Step == 1)
        {
            goButton.SetActive(true);
            enterButton.SetActive(false);
            achievementButton.SetActive(false);
            PlayButtonEffect();
        }
        else
        {
            if (ModuleLocalData.Instance.IsFinish)
            {
                goButton.SetActive(false);
                enterButton.SetActive(true);
                StopButtonEffect();
            }
            else
            {
                StepPointState state = ModuleLocalData.Instance.GetStepPointState(0);
                RefreshState(state);
            }
        }

        Rect parentRect = GetComponent<RectTransform>().rect;
        Rect childRect = buttons.GetComponent<RectTransform>().rect;

        // Both positions share y and differ in x by exactly the group width. Example: a 1080x1920
        // parent and a 400x200 group give hidden (740, -860) and shown (340, -860).
        HideButtonPosition = new Vector3(parentRect.width + childRect.width, childRect.height - parentRect.height, 0) * 0.5f;
        ShowButtonPosition = new Vector3(parentRect.width - childRect.width, childRect.height - parentRect.height, 0) * 0.5f;

        // Starts hidden so the first EnterScreen slides the group in.
        buttons.localPosition = HideButtonPosition;


    }
    public override void Open()
    {
        base.Open();
        // RefreshHet only touches icons whose button is active, so hidden buttons are skipped.
        RefreshHet(goButton.transform.FindChild("icon"));
        RefreshHet(enterButton.transform.FindChild("icon"));
        RefreshHet(achievementButton.transform.FindChild("icon"));
    }

    public void RefreshState(StepPointState state)
    {
        // Go shows for Finish or Pass and Enter only for Ready, then a finished module overrides
        // both. The icons are refreshed after the SetActive calls because RefreshHet skips
        // inactive ones.
        goButton.SetActive(state == StepPointState.Finish || state == StepPointState.Pass);
        enterButton.SetActive(state == StepPointState.Ready);

        if (ModuleLocalData.Instance.IsFinish)
        {
            goButton.SetActive(false);
            enterButton.SetActive(true);
        }

        RefreshHet(goButton.transform.FindChild("icon"));
        RefreshHet(enterButton.transform.FindChild("icon"));
        RefreshHet(achievementButton.transform.FindChild("icon"));
    }

    public void OnGoClick()
    {
        //这个函数要么是第一关教学的时候，点开始访问按钮时触发，要么是其他情况下开始访问按钮充当回到提示球按钮时触发
        if (ModuleLocalData.Instance.IsFinishTutorial)
        {
            int moveNumber = ModuleController.Instance.GetMoveNumber();
            // With the tutorial unfinished, or with no moves left, the click does nothing.
            if (moveNumber <= 0)
            {
                return;
            }
            ModuleController.Instance.BeginTipBallMove();
        }
    }
    void OnEnterClick()
    {
        ModuleController.Instance.ClickEnterStep();
    }
    void OnAchievementClick()
    {
        ParentPage.AddNode<AchievementNode>(true);
    }
    // 界面进入动画
    [ContextMenu("show")]
    public void EnterScreen()
    {
        buttonTargetPosition = ShowButtonPosition;
        // Starts from the current position, so reversing mid-slide continues from where the group
        // is instead of jumping.
        buttonOriginPosition = buttons.localPosition;
        timer = 0;
        buttonAnim = true;
    }

    // 界面离开动画
    [ContextMenu("hide")]
    public void ExitScreen()
    {
        buttonTargetPosition = HideButtonPosition;
        buttonOriginPosition = buttons.localPosition;
        timer = 0;
        buttonAnim = true;
    }

    void ButtonAnimation()
    {
        // timer is normalised by TitleShowTime. With 0.5 seconds at 60 fps it gains about 0.033
        // per frame, so the slide ends after about 30 frames.
        timer += Time.deltaTime / ModuleConstantData.Instance.TitleShowTime;
        buttons.localPosition = Vector3.Lerp(buttonOriginPosition, buttonTargetPosition, timer);
        if (timer >= 1)
        {
            timer = 0;
            buttonAnim = false;
            // Snaps to the target and clears buttonAnim, so Update stops calling this.
            buttons.localPosition = buttonTargetPosition;
        }
    }

    void Update()
    {
        if (buttonAnim)
        {
            ButtonAnimation();
        }

        if (lightEffect != null)
        {
            LightEffect();
        }
    }

    void RefreshHet(Transform het)
    {
        // Inactive icons are left untouched. For active ones every child is hidden and only the
        // child at the index from PlayerInfo.Instance.GetHatIndex() is shown.
        if (het.gameObject.activeInHierarchy)
        {
            for (int i = 0; i < het.childCount; i++)
            {
                het.GetChild(i).gameObject.SetActive(false);
            }
            het.GetChild(PlayerInfo.Instance.GetHatIndex()).gameObject.SetActive(true);
        }
    }

    void LightEffect()
    {
        lightEffectTimer += Time.deltaTime;
        // Every lifhtEffectCycle seconds the light jumps back to its start; between jumps it eases
        // toward the end.
        if (lightEffectTimer > lifhtEffectCycle)
        {
            lightEffectTimer = 0;
            lightEffect.localPosition = lightEffectBeginX;
        }
        if (lightEffect.localPosition.x < lightEffectEndX.x - 1)
        {
            // Each frame covers the fraction deltaTime * lifhtEffectSpeed of the remaining gap, so
            // the light slows near the end. The move stops once the light is within 1 unit, since
            // the easing never fully arrives.
            lightEffect.localPosition = Vector3.Lerp(lightEffect.localPosition, lightEffectEndX, Time.deltaTime * lifhtEffectSpeed);
        }
    }

    public void PlayButtonEffect()
    {
        anim.Play();
    }
    public void StopButtonEffect()
    {
        // Stopping leaves the group at whatever frame the clip reached, so rotation and scale are
        // reset by hand; position is left to the slide.
        anim.Stop();
        buttons.localRotation = Quaternion.identity;
        buttons.localScale = Vector3.one;
    }
}
