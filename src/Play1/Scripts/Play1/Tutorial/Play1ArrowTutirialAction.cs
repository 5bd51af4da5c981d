/*
 * Tutorial steps for game 1, built on TutorialAction and TutorialEvent. One action draws an arrow
 * over each car. Each event subclass adds the inherited Shoot handler to one Play1PlayerManager
 * event in Init and removes it in Cancel, so every Init must be matched by a Cancel to stop the
 * handler from firing later. The arrow event also draws arrows, but only over cars whose first
 * child is hidden. The finger-move event also shows a focus pointer on a button that it finds
 * through a node class name and a path.
 */
using UnityEngine;
using System.Collections.Generic;
using Miroza.UI;
using Miroza.Tutorial;

/// <summary>
/// 游戏1的箭头指示
/// </summary>
public class Play1ArrowTutirialAction : TutorialAction
{
    /// <summary>
    /// 移动幅度
    /// </summary>
    [Json("mor", "", "移动幅度(单位:像素)")]
    public float _moveRange;
    /// <summary>
    /// 角度
    /// </summary>
    [Json("agl", "", "箭头角度")]
    public float _angle;
    //存储箭头对象
    private List<GameObject> arrows = new List<GameObject>();
    
    /// <summary>
    /// With no current page it returns before drawing, so the list stays empty. Otherwise it makes
    /// one ArrowAnimation call per car, on the page's Canvas, and passes the shared arrows list,
    /// which Cancel later empties.
    /// </summary>
    protected override void Init()
    {
        //如果当前无页面对象，则返回
        if (PageManager.Instance.CurrentPage == null)
            return;
        foreach (Transform car in Play1PlayerManager.Instance.Cars)
            TutorialUIManager.Instance.ArrowAnimation(
                car,
                PageManager.Instance.GetComponent<Canvas>(),
                _moveRange,
                _angle,
                arrows
                );
    }

    protected override void Cancel()
    {
        // Destroys every arrow kept in the list, then clears the list so that a later Init starts
        // from nothing.
        foreach (GameObject go in arrows)
            GameObject.Destroy(go);
        arrows.Clear();
    }
}
/// <summary>
/// 箭头指引事件
/// </summary>
public class Play1ArrowTutorialEvent : TutorialEvent
{
    /// <summary>
    /// 移动幅度
    /// </summary>
    [Json("mor", "", "移动幅度(单位:像素)")]
    public float _moveRange;
    /// <summary>
    /// 角度
    /// </summary>
    [Json("agl", "", "箭头角度")]
    public float _angle;
    //用于存储箭头动画对象
    private List<GameObject> arrows = new List<GameObject>();
    //用于关系车对象与箭头对象的字典
    private Dictionary<GameObject, GameObject> carArrows = new Dictionary<GameObject, GameObject>();

    public override void Init(TutorialManager manager, System.Action<TutorialEvent> shootEvent)
    {
        base.Init(manager, shootEvent);
        // The subscription is made before the page check, so the step can still complete when a
        // car fills even if no arrows could be drawn.
        Play1PlayerManager.Instance._fullCarEvent += Shoot;//车满容量事件
        //如果当前无页面对象，则返回
        if (PageManager.Instance.CurrentPage == null)
            return;
        foreach (Transform car in Play1PlayerManager.Instance.Cars)
        {
            // Only cars whose first child is inactive get an arrow. Each car must have at least
            // one child, because GetChild(0) throws on an empty transform.
            if (!car.GetChild(0).gameObject.activeSelf)
            {
                TutorialUIManager.Instance.ArrowAnimation(
                    car,
                    PageManager.Instance.GetComponent<Canvas>(),
                    _moveRange,
                    _angle,
                    arrows
                    );
                // Pairs the car with the newest element of arrows, taken as the arrow just made
                // for it. A car already in the dictionary keeps its first arrow.
                if (!carArrows.ContainsKey(car.gameObject))
                    carArrows.Add(car.gameObject, arrows[arrows.Count - 1]);
            }
        }
    }

    public override void Cancel()
    {
        // The handler is removed before the arrows are destroyed, so a full-car event during
        // teardown no longer reaches this step.
        Play1PlayerManager.Instance._fullCarEvent -= Shoot;
        foreach (GameObject go in arrows)
            GameObject.Destroy(go);
        arrows.Clear();
    }
}
/// <summary>
/// 切换车事件
/// </summary>
public class Play1CarBackEvent : TutorialEvent
{
    public override void Init(TutorialManager manager, System.Action<TutorialEvent> shootEvent)
    {
        base.Init(manager, shootEvent);
        // The step completes on the manager's car-back event.
        Play1PlayerManager.Instance._carBackEvent += Shoot;
    }

    public override void Cancel()
    {
        Play1PlayerManager.Instance._carBackEvent -= Shoot;
    }
}
/// <summary>
/// 指针移动事件
/// </summary>
public class Play1FingerMoveTutorialEvent : TutorialEvent
{
    /// <summary>
    /// 是否移动
    /// </summary>
    [Json("move", "", "指针移动")]
    public bool _isMove;
    /// <summary>
    /// 移动幅度
    /// </summary>
    [Json("range", "move", "移动幅度(单位:像素)")]
    public float _moveRange;
    /// <summary>
    /// 节点名
    /// </summary>
    [Json("node", "", "节点名(类名)")]
    public string _nodeName = string.Empty;
    /// <summary>
    /// 指针对象路径
    /// </summary>
    [Json("trgt", "", "对象路径(相对节点)")]
    public string _targetPath = string.Empty;
    /// <summary>
    /// 显示指针
    /// </summary>
    [Json("ptr", "", "显示指针")]
    public bool _enablePointer = true;
    /// <summary>
    /// 指针角度
    /// </summary>
    [Json("agl", "ptr", "指针角度")]
    public float _pointerAngle = 180;
    
    /// <summary>
    /// The node type is resolved from its class name. The mouse-move handler is added only when a
    /// page exists, so with no page this step never fires. If the node is found but the path
    /// matches nothing, a warning is logged and no pointer is shown.
    /// </summary>
    public override void Init(TutorialManager manager, System.Action<TutorialEvent> shootEvent)
    {
        base.Init(manager, shootEvent);
        System.Type type = System.Type.GetType(_nodeName);
        //如果当前无页面对象，则返回
        if (PageManager.Instance.CurrentPage != null)
        {
            Play1PlayerManager.Instance._mouseMoveEvent += Shoot;//鼠标移动事件
            //从当前页面中获得需要的节点
            Node node = PageManager.Instance.CurrentPage.GetNode(type);
            if (node != null)
            {
                //根据路径寻找到需要点击的按钮
                RectTransform rtf = node.transform.Find(_targetPath) as RectTransform;
                if (rtf)
                {
                    // With the pointer disabled, the step still waits for mouse movement but draws
                    // nothing.
                    if (_enablePointer)
                        TutorialUIManager.Instance.ShowFocusPointer(
                            rtf,
                            node.RootCanvas,
                            _pointerAngle,
                            _isMove,
                            _moveRange,
                            false
                            );
                }
                else
                    LogManager.LogWarning("Warning! No button found in node: " + _nodeName + ": " + _targetPath);
            }
        }
    }

    public override void Cancel()
    {
        // Removing a handler that was never added is a no-op for C# events, so this is harmless
        // when Init returned early.
        Play1PlayerManager.Instance._mouseMoveEvent -= Shoot;
        if (_enablePointer)
            TutorialUIManager.Instance.HideFocusPointer();
    }
}
/// <summary>
/// 相框击中事件
/// </summary>
public class Play1FireSucceedEvent : TutorialEvent
{
    public override void Init(TutorialManager manager, System.Action<TutorialEvent> shootEvent)
    {
        base.Init(manager, shootEvent);
        // The step completes when the manager raises its fire-succeed event.
        Play1PlayerManager.Instance._fireSucceedEvent += Shoot;
    }

    public override void Cancel()
    {
        Play1PlayerManager.Instance._fireSucceedEvent -= Shoot;
    }
}
/// <summary>
/// 车满容量事件
/// </summary>
public class Play1FullCarEvent : TutorialEvent
{
    public override void Init(TutorialManager manager, System.Action<TutorialEvent> shootEvent)
    {
        base.Init(manager, shootEvent);
        // Listens to the same full-car event as the arrow event, but draws no arrows.
        Play1PlayerManager.Instance._fullCarEvent += Shoot;      
    }

    public override void Cancel()
    {
        Play1PlayerManager.Instance._fullCarEvent -= Shoot;
    }
}
/// <summary>
/// 击中空车失败事件
/// </summary>
public class Play1HitCarFailTutorialEvent : TutorialEvent
{
    public override void Init(TutorialManager manager, System.Action<TutorialEvent> shootEvent)
    {
        base.Init(manager, shootEvent);
        // The step completes on the hit-car-fail event.
        Play1PlayerManager.Instance._hitCarFailEvent += Shoot;
    }
    public override void Cancel()
    {
        Play1PlayerManager.Instance._hitCarFailEvent -= Shoot;
    }
}
/// <summary>
/// 击中空车事件
/// </summary>
public class Play1HitCarTutorialEvent : TutorialEvent
{
    public override void Init(TutorialManager manager, System.Action<TutorialEvent> shootEvent)
    {
        base.Init(manager, shootEvent);
        // The step completes on the hit-car event.
        Play1PlayerManager.Instance._hitCarEvent += Shoot;
    }
    public override void Cancel()
    {
        Play1PlayerManager.Instance._hitCarEvent -= Shoot;
    }
}
/// <summary>
/// 鼠标移动事件
/// </summary>
public class Play1MouseMoveEvent : TutorialEvent
{
    public override void Init(TutorialManager manager, System.Action<TutorialEvent> shootEvent)
    {
        base.Init(manager, shootEvent);
        // Listens to the same mouse-move event as the finger-move event, but shows no pointer.
        Play1PlayerManager.Instance._mouseMoveEvent += Shoot;
    }
    public override void Cancel()
    {
        Play1PlayerManager.Instance._mouseMoveEvent -= Shoot;
    }
}
