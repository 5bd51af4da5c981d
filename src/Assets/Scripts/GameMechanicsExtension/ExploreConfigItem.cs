/*
 * Holds one challenge level's settings: area cells, start and end positions with Y rotations, star
 * target and positions, granted and disabled components, and camera placement. Null star or
 * disabled lists mean none are configured.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 挑战关卡配置的一行（ExploreConfig）
/// </summary>
public class ExploreConfigItem
{
    public int m_LevelID;
    // 关卡所属的区域格子
    public List<int> m_Areas;
    public Vector3 m_StartPos;
    public float m_StartPosEulerY;
    public Vector3 m_EndPos;
    public float m_EndPosEulerY;
    // 需要收集的星星数
    public int m_TargetStarNumber;
    // 星星位置，没有配置时为null
    public Vector3[] m_Stars;
    // 关卡赠送的组件 id;数量
    public Dictionary<string, int> m_UseableComponents;
    // 关卡禁用的轨道，没有配置时为null
    public List<string> m_DisableComponents;
    // 摄像机配置
    public Vector3 m_CameraParentPos;
    public Quaternion m_CameraParentRot;
    public float m_CameraPitchAngle;
    public float m_CameraRadius;
}
