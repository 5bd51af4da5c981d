/*
 * Tutorial step that shows a finger moving from "GameUI/StartPointTutorial" to the centre of the
 * target at _targetPath, inviting the player to drag a prop there. The finger's movement and the
 * completion check both run on TutorialMove's LoopCallBack. The step becomes shootable when a
 * touch is released and the watched prop button's count has reached zero. Cancel destroys the
 * finger and its mover.
 */
using UnityEngine;
using Miroza.Tutorial;
using Miroza.UI;

public class Play3DragPropTutorialEvent : TutorialEvent
{
    [Json("node", "", "节点名(类名)")]
    public string _nodeName = string.Empty;
    [Json("trgt", "", "对象路径(相对节点)")]
    public string _targetPath = string.Empty;

    private UnityEngine.RectTransform startPointTf, endPointTf, propRtf;
    private Miroza.Tutorial.TutorialMove _tutorialMove;
    private Vector2 _startPoint = default(Vector2);
    private Vector2 _targetPoint = default(Vector2);
    private float _speed = 0.4f;
    /// <summary>
    /// Only _isToTarget is set to true here. _isPingPong stays false, so by default the finger
    /// moves one way and then restarts.
    /// </summary>
    private bool _isPingPong, _isToTarget = true;
    private RollercoasterPlay3GameManagerNode nodeInstance;
    private GameObject finger;
    private float _progress;

    public override void Init(TutorialManager manager, System.Action<TutorialEvent> shootEvent)
    {
        base.Init(manager, shootEvent);
        if (PageManager.Instance.CurrentPage != null)
        {
            nodeInstance = (RollercoasterPlay3GameManagerNode)PageManager.Instance.CurrentPage.GetNode(System.Type.GetType(_nodeName));
            if (nodeInstance)
            {
                nodeInstance.playingStatu = GameState.edit;
                // Later matches overwrite earlier ones, so the last active prop or round-orbital
                // button in the bar is the one watched.
                foreach (Transform item in nodeInstance.propBar)
                {
                    if (item.tag == RollercoasterPlay3Tool.tag_prop || item.tag == RollercoasterPlay3Tool.tag_roundOrbital)
                    {
                        if (item.gameObject.activeSelf)
                        {
                            propRtf = item as RectTransform;
                        }
                    }
                }
                startPointTf = nodeInstance.transform.Find("GameUI/StartPointTutorial") as RectTransform;
                endPointTf = nodeInstance.transform.Find(_targetPath) as RectTransform;
                if (startPointTf && endPointTf)
                {
                    if (!finger)
                    {
                        finger = Object.Instantiate(ResourceLoadUtils.Load<GameObject>("UI/Tutorial/ImageMove/Finger"));
                    }
                    finger.transform.SetParent(TutorialUIManager.Instance.SwitchTransform);
                    _tutorialMove = finger.AddComponent<Miroza.Tutorial.TutorialMove>();
                    _tutorialMove.Event = this;
                    _startPoint = startPointTf.position;
                    // The target is the centre of the target rect, converted with the tutorial
                    // UI's x scale.
                    _targetPoint = UIUtils.GetCenterPosInWorldFromRectTf(endPointTf, TutorialUIManager.Instance.transform.localScale.x);
                    finger.transform.position = _startPoint;
                    // Each Init call adds both handlers to the callback again.
                    _tutorialMove.LoopCallBack += RefreshFinger;
                    _tutorialMove.LoopCallBack += Update;
                }
                else
                {
                    LogManager.LogWarning("Warning!");
                }
            }
        }
    }

    /// <summary>
    /// At a speed of 0.4 per second one pass takes 2.5 seconds. In ping-pong mode the return runs
    /// at twice that speed. In one-way mode progress jumps back to 0 after reaching 1, so the
    /// finger snaps back to the start. Lerp clamps progress, so any overshoot stays on the end
    /// point.
    /// </summary>
    private void RefreshFinger()
    {
        if (finger && finger.activeSelf)
        {
            if (_isPingPong)
            {
                if (_isToTarget)
                    _progress += _speed * Time.deltaTime;
                else
                    _progress -= _speed * Time.deltaTime * 2;
            }
            else
            {
                _progress += _speed * Time.deltaTime;
            }
            RectTransform rtf = finger.GetComponent<RectTransform>();
            rtf.transform.position = Vector2.Lerp(_startPoint, _targetPoint, _progress);
            if (_isPingPong)
            {
                if (_progress >= 1)
                {
                    _isToTarget = false;
                }
                else if (_progress <= 0)
                {
                    _isToTarget = true;
                }
            }
            else
            {
                if (_progress >= 1)
                {
                    _progress = 0;
                }
            }
        }
    }

    void Update()
    {
        // A count of zero means every copy of the watched prop has been placed.
        if (_tutorialMove && InputUtils.OnReleased() && propRtf != null && int.Parse(propRtf.GetComponent<RollercoasterPlay3Prop>().number.text) == 0)
        {
            _tutorialMove.canShoot = true;
        }
    }

    public override void Cancel()
    {
        if (_tutorialMove)
        {
            Object.Destroy(_tutorialMove);
        }
        if (finger)
        {
            Object.Destroy(finger);
        }
    }
}
