/*
 * Holds the tuning values for explore mode: start and end poses for challenge and free play, grid
 * sizes per mode, rail height limits, speeds, track-joining angles, track sound values and scoring
 * points and thresholds. The Instance property loads the asset once from ExploreSettingPath and
 * caches it, so every reader shares one copy. Values are edited on the asset in the Inspector. The
 * initializers here only seed new assets, because the serialized values replace them.
 */
using UnityEngine;

public class ExploreSettings : ScriptableObject
{
    private static ExploreSettings _instance;

    /// <summary>
    /// Not readonly, so changing it before the first Instance access changes which asset is loaded;
    /// after that the cached copy is used.
    /// </summary>
    public static string ExploreSettingPath = "Explore/ExploreSettings";
    public static ExploreSettings Instance
    {
        get
        {
            // If loading yields null, nothing is cached and the next access tries again.
            if (_instance == null)
            {
                _instance = ResourceLoadUtils.Load<ExploreSettings>(ExploreSettingPath);
            }
            return _instance;
        }
    }
    [Header("挑战起始点")]
    public Vector3 m_ChallengeStartPos;
    [Header("挑战起始点Y轴旋转")]
    public float m_ChallengeStartEulerY;
    [Header("挑战末端点")]
    public Vector3 m_ChallengeEndPos;
    [Header("挑战起始点Y轴旋转")]
    public float m_ChallengeEndPosEulerY;
    //自由模式默认设置
    [Header("自由起始点")]
    public Vector3 m_FreeStartPos;
    [Header("自由起始点Y轴旋转")]
    public float m_FreeStartEulerY;
    [Header("自由末端点")]
    public Vector3 m_FreeEndPos;
    [Header("自由起始点Y轴旋转")]
    public float m_FreeEndPosEulerY;
    [Header("轨道最低限制")]
    public float m_MinHeight;
    /// <summary>
    /// On by default.
    /// </summary>
    [Header("是否开启新手")]
    public bool m_TeachEnable = true;
    [Header("初始速度")]
    public float m_DefaultSpeed = 5.0f;
    [Header("加分高度")]
    public float m_BonusHeight = 20;
    [Header("终点起点连线与起点正方向的夹角")]
    public float m_EndPosAngleToEndForward = 45;
    [Header("终点水平角度")]
    public float m_EndPosHorizontalAngle = 45;
    [Header("终点垂直角度")]
    public float m_EndPosVerticalAngle = 45;
    [Header("终点水平距离")]
    public float m_EndPosHorizontalDis = 10;
    [Header("终点垂直距离")]
    public float m_EndPosVerticalDis = 1;
    [Header("支架水平间距(单位)")]
    public int m_PillarHorizontalDistance = 6;
    [Header("阻力组件的系数")]
    public float m_FrictionOfResistance = 1;
    [Header("教学区域方格子大小")]
    public int m_TeachingGridWidth = 30;
    [Header("教学区域方格子数 X*X")]
    public int m_TeachingGridNumberInARow = 3;
    [Header("挑战区域方格子大小")]
    public int m_ChallengeGridWidth = 30;
    [Header("挑战区域方格子数 X*X")]
    public int m_ChallengeGridNumberInARow = 4;
    /// <summary>
    /// Read by ExploreShowOtherManager as its grid width.
    /// </summary>
    [Header("自由区域方格子大小")]
    public int m_FreeGridWidth = 40;
    /// <summary>
    /// Squared for the area count: 4 gives 16 cells, indexed 0 to 15.
    /// </summary>
    [Header("自由区域方格子数 X*X")]
    public int m_FreeGridNumberInARow = 4;


    //调试参数
    [Header("速度倍数")]
    public float m_DebugSpeed = 1;

    [Header("升级动画时间")]
    public float m_LevelUpAnimationLength = 3;

    /// <summary>
    /// A separate value from the per-mode counts; the free-mode manager reads
    /// m_FreeGridNumberInARow instead.
    /// </summary>
    [Header("水平格子数量")]
    public int m_GridNumberInARow = 4;

    [Header("判定小坡轨道衔接的角度数")]
    public float m_SmallComponentAngle = 30;

    [Header("判定大坡轨道衔接的角度数")]
    public float m_BigComponentAngle = 60;

    /// <summary>
    /// Per its header, the allowed deviation when a joint is checked against the small and big
    /// slope angles above.
    /// </summary>
    [Header("轨道衔接规则的容错offset")]
    public float m_AngleOffset = 5.0f;

    [Header("提速的速度")]
    public float m_PowerUpSpeed = 2;

    [Header("提速的速度")]
    public float m_DefaultPowerUpSpeed = 1.0f;

    [Header("轨道最高高度")]
    public float m_MaxHeight = 30;

    // 铁轨音效相关
    [Header("铁轨音效默认速度")]
    public float m_TrackSFXSpeed = 0.5f;

    [Header("铁轨音效播放速度要除的参数")]
    public float m_TrackSFXParam = 10.0f;

    #region 游戏分数计算参数

    /// <summary>
    /// Points for each piece type follow, then the height and speed thresholds that decide scoring
    /// for special and common track.
    /// </summary>
    [Header("直道分数")]
    public int m_StraightTrackPoints = 100;

    [Header("上下坡分数")]
    public int m_VerticalTrackPoints = 150;

    [Header("左右转弯分数")]
    public int m_HorizontalTrackPoints = 150;

    [Header("小水平螺旋分数")]
    public int m_SmallHorizontalHelixPoints = 150;

    [Header("中水平螺旋分数")]
    public int m_MiddleHorizontalHelixPoints = 150;

    [Header("大水平螺旋分数")]
    public int m_BigHorizontalHelixPoints = 150;

    [Header("小垂直螺旋分数")]
    public int m_SmallVerticalHelixPoints = 150;

    [Header("中垂直螺旋分数")]
    public int m_MiddleVerticalHelixPoints = 150;

    [Header("大垂直螺旋分数")]
    public int m_BigVerticalHelixPoints = 150;

    [Header("小上拉分数")]
    public int m_SmallPowerUpPoints = 150;

    [Header("大上拉分数")]
    public int m_BigPowerUpPoints = 150;

    [Header("特殊轨道分数高度阈值")]
    public int m_SpecialHeightThreshold = 150;

    [Header("特殊轨道分数速度阈值")]
    public int m_SpecialSpeedThreshold = 150;

    [Header("普通轨道分数高度阈值")]
    public int m_CommonHeightThreshold = 150;

    [Header("普通轨道分数速度阈值")]
    public int m_CommonSpeedThreshold = 150;

    [Header("加分系数")]
    public float m_BonusParam = 0.5f;

    [Header("超过小伙伴常数")]
    public float m_ExceedParam = 5000;

    #endregion

    #region 其他参数
    [Header("自由模式首次奖励")]
    public string m_FreeFirstTimePresent = string.Empty;
    #endregion
}
