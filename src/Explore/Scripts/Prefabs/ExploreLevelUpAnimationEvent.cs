using UnityEngine;

/// <summary>
/// 升级动画事件
/// </summary>
public class ExploreLevelUpAnimationEvent : MonoBehaviour
{
    /// <summary>
    /// 动画动作完成时，添加背包
    /// </summary>
    public void LevelUpAnimationEvent()
    {
        transform.parent.GetChild(1).gameObject.SetActive(true);
    }
}
