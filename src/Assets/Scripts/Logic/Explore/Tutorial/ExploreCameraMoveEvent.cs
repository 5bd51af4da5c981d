using Miroza.Tutorial;

/// <summary>
/// 探索:视角移动事件
/// </summary>
public class ExploreCameraMoveEvent : TutorialEvent
{
    //目标地点ID
    [Json("levelID", "", "关卡ID")]
    public int m_LevelID;

    /// <summary>
    /// 事件初始化
    /// </summary>
    /// <param name="manager">管理器</param>
    /// <param name="shootEvent">事件触发回调</param>
    public override void Init(TutorialManager manager, System.Action<TutorialEvent> shootEvent)
    {
        base.Init(manager, shootEvent);
        ExploreManager.Instance.CameraControl.MoveToConfigPos(m_LevelID, Shoot);
    }

    /// <summary>
    /// 取消事件
    /// </summary>
    public override void Cancel()
    {

    }
}
