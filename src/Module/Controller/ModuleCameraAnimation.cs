/*
 * Drives the scene camera between an entry animation, an overall view and per-object close-ups by
 * setting an Animator integer. It moves between the overall view and a tip-ball close-up by
 * changing the transform directly. The instance is reached through a static singleton, and
 * cameraState is static so other scripts, such as the click handler, can read whether the camera
 * is busy. SetCameraState is the one path that writes the Animator parameter and the current
 * index. The tip-ball pair turns the Animator off while it moves the transform and turns it back
 * on after the return. Static and per-call callbacks let other code react to the start, the end of
 * the entry animation and each tip-ball move.
 */
using System.Collections;
using UnityEngine;

public class ModuleCameraAnimation : MonoBehaviour
{
    private static ModuleCameraAnimation _instance;

    public static System.Action m_StartCameraCallback;

    //相机动作状态
    public enum CameraState
    {
        None,
        Overall,
        FocusingTipBall,
        PlayingAnimation,
        FocusingSpecialObj
    }

    /// <summary>
    /// Read by the click handler: taps are ignored while this is FocusingTipBall or
    /// PlayingAnimation.
    /// </summary>
    public static CameraState cameraState;

    //摄像机当前点击的书
    public StepPointConfigItem CurrentClickItem;

    private Animator anim;
    
    //0为总览下标，正数为对象下标
    private const int StartAnimationIndex = -2;
    private const int EnterAnimationIndex = -1;
    private const int OverAllAnimationIndex = 0;

    public static System.Action m_EndEnterAnimationCallback;
    /// <summary>
    /// Last value sent to the Animator; SetCameraState skips requests equal to it.
    /// </summary>
    public static int CurrentCameraAnimationIndex;

    [HideInInspector]
    private System.Action _callback;

    //摄像机总览位置
    private Transform CameraOverallTransform;
    //是否响应点击事件
    public bool isEnableTouch = true;
    //描边
    private float focusTipBallOutlineSize = 0.001f;
    private float tipBallOutlineSize = 0.003f;
    public static ModuleCameraAnimation Instance
    {
        get { return _instance; }
    }

    void Awake()
    {
        _instance = this;
    }

    void OnDestroy()
    {
        _instance = null;
    }

    // Use this for initialization
    void Start()
    {
        anim = GetComponent<Animator>();
        //说明相机有动画可播
        bool isHasAnimationClip = false;
        // Only a clip named CameraEnter decides whether the camera is animated or placed at the
        // overall transform directly.
        foreach (AnimationClip clip in anim.runtimeAnimatorController.animationClips)
        {
            if (clip.name == "CameraEnter")
            {
                isHasAnimationClip = true;
                break;
            }
        }

        if (isHasAnimationClip)
        {
            cameraState = CameraState.PlayingAnimation;
            // Seeding -2 keeps the next SetCameraState call from returning early. After the first
            // open the overall view (0) is requested, otherwise the entry animation (-1).
            CurrentCameraAnimationIndex = StartAnimationIndex;
            //根据是否是第一次进出
            if (ModuleInfo.isOpenedApplication)
            {
                SetCameraState(OverAllAnimationIndex);
            }
            else
            {
                SetCameraState(EnterAnimationIndex);
            }
            CameraOverallTransform = GameObject.Find("CameraOverallTransform").transform;
        }
        else
        {
            cameraState = CameraState.Overall;

            // Both branches fetch this transform because MoveBackFromTipBall returns the camera to
            // it.
            CameraOverallTransform = GameObject.Find("CameraOverallTransform").transform;
            transform.position = CameraOverallTransform.position;
            transform.eulerAngles = CameraOverallTransform.eulerAngles;

            ModuleLocalData.Instance.FinishModuleTutorial();
            LoadUI();
        }
        if (m_StartCameraCallback != null)
        {
            m_StartCameraCallback();
        }
    }

    public void LoadUI()
    {
        ModulePage.Instance.ShowUI();
    }

    public void HideUI()
    {
        ModulePage.Instance.HideUI();
    }

    public void PlayExtraAnimation()
    {
        cameraState = CameraState.PlayingAnimation;
    }
    public void EndExtraAnimation()
    {
        cameraState = CameraState.Overall;
    }

    /// <summary>
    /// 结束进出动画的接口
    /// </summary>
    public void EndEnterAnimation()
    {
        ModuleInfo.isOpenedApplication = true;
        //摄像机动画结束
        cameraState = CameraState.Overall;
        ModuleController.Instance.CameraAnimatorEnd();
        // The current index is -1 here, so this call sends 0 and the Animator leaves the entry
        // state.
        SetCameraState(OverAllAnimationIndex);
        if (m_EndEnterAnimationCallback != null)
        {
            m_EndEnterAnimationCallback();
        }
    }

    /// <summary>
    /// 让摄像机动画到特写的画面
    /// </summary>
    void MoveToFocus(int animationIndex)
    {
        if (anim == null)
        {
            Debug.LogError("CameraAnimatior is Null!");
            return;
        }
        anim.SetInteger("CameraState", animationIndex);
    }

    /// <summary>
    /// 让摄像机镜头回到总览状态的接口
    /// </summary>
    public void MoveToOverall()
    {
        cameraState = CameraState.Overall;
        SetCameraState(OverAllAnimationIndex);
    }

    /// <summary>
    /// 让摄像机镜头移动到客户端可控制镜头范围内的某一个对象的特写
    /// </summary>
    /// <param name="animationIndex"></param>
    public void SetCameraState(int animationIndex)
    {
        if (CurrentCameraAnimationIndex == animationIndex)
        {
            return;
        }
        // Only index 0 gives Overall. -2 and -1 stay PlayingAnimation, and any other index also
        // stays PlayingAnimation and tells the page to switch to its focusing state.
        cameraState = CameraState.PlayingAnimation;
        switch (animationIndex)
        {
            case OverAllAnimationIndex:
                cameraState = CameraState.Overall;
                break;
            case StartAnimationIndex:
            case EnterAnimationIndex:
                break;
            default:
                ModulePage.Instance.FocusingState();
                break;
        }
        CurrentCameraAnimationIndex = animationIndex;
        MoveToFocus(animationIndex);
    }

    /// <summary>
    /// 让摄像机镜头Focus在提宝的接口
    /// </summary>
    /// <param name="callback">回调函数</param>
    public void FocusTipBall(System.Action callback = null)
    {
        _callback = callback;
        cameraState = CameraState.FocusingTipBall;
        //UI控制退出屏幕
        ModulePage.Instance.ModuleOtherNode.ExitScreen();
        //控制摄像机运动
        GetComponent<Animator>().enabled = false;
        // The Animator is off during this move so it cannot overwrite the position set each frame.
        StartCoroutine(MoveToFocusTipBall(ModuleController.Instance.FocusTipBallCameraPoint.position));
    }

    /// <summary>
    /// 让摄像机镜头退出Focus提宝的接口
    /// </summary>
    /// <param name="callback">回调函数</param>
    public void UnFocusTipBall(System.Action callback = null)
    {
        _callback = callback;
        ModulePage.Instance.ModuleOtherNode.EnterScreen();
        StartCoroutine(MoveBackFromTipBall());
    }

    private IEnumerator MoveToFocusTipBall(Vector3 target)
    {
        float tempSize = tipBallOutlineSize;
        Vector3 tipballPosition = ModuleController.Instance.tipBall.transform.position;
        tipballPosition.y += ModuleConstantData.Instance.CameraLookAtTipBallHeight;
        while (Vector3.Distance(this.transform.position, target) > 0.01f)
        {
            // Each frame closes a fixed share of the remaining gap: at 60 fps, Time.deltaTime × 10
            // ≈ 0.17, so about a sixth. Once within 0.01 the loop ends and the position snaps to
            // the target.
            this.transform.position = Vector3.Lerp(this.transform.position, target, Time.deltaTime * 10);
            this.transform.LookAt(tipballPosition);
            tempSize = Mathf.Lerp(tempSize, focusTipBallOutlineSize, Time.deltaTime * 10);
            yield return null;
        }
        this.transform.position = target;
        this.transform.LookAt(tipballPosition);
        // The callback runs once and is cleared so a later move does not repeat it.
        if (_callback != null)
        {
            _callback();
            _callback = null;
        }
    }
    private IEnumerator MoveBackFromTipBall()
    {
        yield return new WaitForEndOfFrame();
        float tempSize = focusTipBallOutlineSize;
        // Position approaches at rate 5 and rotation at rate 15, so the view turns back faster
        // than it travels. cameraState is left unchanged during the loop and returns to Overall
        // only after the Animator is turned back on and the callback runs.
        while (Vector3.Distance(this.transform.position, CameraOverallTransform.position) > 0.01f)
        {
            this.transform.position = Vector3.Lerp(this.transform.position, CameraOverallTransform.position, Time.deltaTime * 5);
            transform.rotation = Quaternion.Slerp(transform.rotation, CameraOverallTransform.rotation, Time.deltaTime * 15);
            //描边变化
            tempSize = Mathf.Lerp(tempSize, tipBallOutlineSize, Time.deltaTime * 10);
            yield return null;
        }
        this.GetComponent<Animator>().enabled = true;
        if (_callback != null)
        {
            _callback();
            _callback = null;
        }
        cameraState = CameraState.Overall;
    }
}
