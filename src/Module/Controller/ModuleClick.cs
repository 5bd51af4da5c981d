/*
 * Turns a short tap on the module scene into a click on the 3D object under it, then acts on the
 * step point that object belongs to. Update filters taps by page, tutorial, UI and camera state
 * before raycasting. OnClickObject finds the step from the parent object's name and routes it to
 * the controller, and any static listener is told which object was hit.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using Miroza.Config;
using Miroza.Tutorial;
using Miroza.UI;

/// <summary>
/// 用于监听相机点击函数的类
/// </summary>
public class ModuleClick : MonoBehaviour
{
    public static System.Action<GameObject> m_ClickObjCallback;

    private Vector2 m_PressPos;
    public StepPointConfigItem CurrentClickItem;
    void Update()
    {
        // Taps are ignored unless the module page is current and no tutorial script is running.
        if (PageManager.Instance.CurrentPage as ModulePage == null || TutorialManager.Instance.GetCurrentScript() != null)
        {
            return;
        }

        if (InputUtils.OnPressed(0))
        {
            m_PressPos = InputUtils.GetTouchPosition(0);
        }
        if (InputUtils.OnReleased(0))
        {
            // A release within 0.1 of the press position counts as a tap; larger movement is
            // treated as a drag.
            if ((InputUtils.GetTouchPosition(0) - m_PressPos).magnitude < 0.1f)
            {
                if (ModuleCameraAnimation.Instance.isEnableTouch && !UIUtils.IsClickUI()&&
                    ModuleCameraAnimation.cameraState != ModuleCameraAnimation.CameraState.FocusingTipBall &&
                   ModuleCameraAnimation.cameraState != ModuleCameraAnimation.CameraState.PlayingAnimation)
                {
                    //射线检测是否碰撞到
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;
                    if (Physics.Raycast(ray, out hit))
                    {
                        OnClickObject(hit.collider.gameObject);

                        if (m_ClickObjCallback != null)
                        {
                            m_ClickObjCallback(hit.collider.gameObject);
                        }
                    }
                }
            }
        }
    }

    #region 摄像机拉近
    private void OnClickObject(GameObject obj)
    {

        // The step id is the hit collider's parent name, so a collider needs a parent named with
        // an integer id, or named Box for the achievement node.
        string objName = obj.transform.parent.name;
        int stepId = 0;
        if (int.TryParse(objName, out stepId))
        {
            StepPointConfigItem item = ConfigUtils.GetConfig<StepPointConfig>().Get(stepId);
            // While a group close-up is shown, only steps whose belong value matches the current
            // animation index respond.
            if (ModuleCameraAnimation.cameraState == ModuleCameraAnimation.CameraState.FocusingSpecialObj
                && ModuleCameraAnimation.CurrentCameraAnimationIndex != item.belong)
            {
                return;
            }
            // Pass and Ready/Finish both shake the step and then open it through the controller,
            // and Pass also stores the item in ModuleInfo first. Unpass only shakes the step and
            // shows a floating tip.
            switch (ModuleLocalData.Instance.GetStepPointState(item.id))
            {
                case StepPointState.Pass:
                    ModuleCameraAnimation.Instance.CurrentClickItem = item;
                    ModuleInfo.InitItemData(item);
                    ModuleController.Instance.ClickStepShock(obj.transform.parent, delegate()
                    {
                        ModuleController.Instance.ClickPassStep(item);
                    });
                    break;
                case StepPointState.Ready:
                case StepPointState.Finish:
                    ModuleCameraAnimation.Instance.CurrentClickItem = item;
                    ModuleController.Instance.ClickStepShock(obj.transform.parent, delegate()
                    {
                        ModuleController.Instance.ClickFinishStep(item);
                    });
                    break;
                case StepPointState.Unpass:
                    ModuleController.Instance.ClickStepShock(obj.transform.parent);
                    PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(2022));
                    break;
            }
        }
        else if (objName == "Box")
        {
            PageManager.Instance.CurrentPage.AddNode<AchievementNode>(true);
        }
    }

    /// <summary>
    /// 判断是否点击到了UI
    /// </summary>
    /// <param name="screenPosition"></param>
    /// <returns></returns>
    public static bool IsPointerOverUIObject(Vector2 screenPosition)
    {
        // Any child under the prompt manager counts as a UI hit. Otherwise a GraphicRaycaster pass
        // on the page canvas is run at the given screen point.
        if(PromptManager.Instance.transform.childCount > 0)
        {
            return true;
        }

        if (EventSystem.current == null)
        {
            return false;
        }
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = screenPosition;
        Canvas uiCanvas = PageManager.Instance.GetComponent<Canvas>();
        GraphicRaycaster uiRaycaster = uiCanvas.gameObject.GetComponent<GraphicRaycaster>();
        List<RaycastResult> results = new List<RaycastResult>();
        uiRaycaster.Raycast(eventDataCurrentPosition, results);
        return results.Count > 0;
    }
    #endregion
}
