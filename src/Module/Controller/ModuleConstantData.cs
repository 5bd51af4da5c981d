/*
 * Holds tunable gameplay constants in a ScriptableObject asset, which is loaded lazily from
 * ModuleConstantDataPath on first access to Instance. Values saved on the asset take precedence
 * over the field initializers shown here. The fields cover TipBall movement and turning,
 * path-point shaking, UI timing, per-mode score conversion, share rewards and camera offsets.
 */
using UnityEngine;

public class ModuleConstantData : ScriptableObject
{
    public static string ModuleConstantDataPath = "FrameworkEx/Module/Controller/ModuleConstantData";

    /// <summary>
    /// Cache for Instance, filled by the first load that returns an object.
    /// </summary>
    private static ModuleConstantData _instance;
    public static ModuleConstantData Instance
    {
        get
        {
            // If the load returns null, _instance stays unset and the next access tries again.
            if (_instance == null)
            {
                _instance = ResourceLoadUtils.Load<ModuleConstantData>(ModuleConstantDataPath);
            }
            return _instance;
        }
    }


    [Header("提宝移动速度")]
    public float TipBallMoveSpeed = 7;
    [Header("提宝是否有转身动画")]
    public bool IsTipBallRotate = true;
    [Header("提宝转身速度")]
    public float TipBallRotateSpeed = 300;
    [Header("提宝跳跃高度")]
    public float TipBallJumpHeight = 1;

    [Header("路点震动高度(向下)")]
    public float StepShockDis = 0.15f;
    [Header("路点震动速度")]
    public float StepShockSpeed = 5.0f;

    [Header("TitleUI完全显示的时间")]
    public float TitleShowTime = 0.2f;

    [Header("完成特效旋转速度")]
    public float FinishEffectRotateSpeed = 100f;

    [Header("Play1记录评分转换系数")]
    public int Play1RecordCoefficient = 1;

    [Header("Play2赛道评分转换系数")]
    public int Play2RecordCoefficient = 10;
    /// <summary>
    /// Play2 gets one time standard per track, with a separate field for each of tracks 1 to 4.
    /// </summary>
    [Header("Play2赛道1评分时间标准")]
    public float Play2StandardTime_1 = 15;
    [Header("Play2赛道2评分时间标准")]
    public float Play2StandardTime_2 = 18;
    [Header("Play2赛道3评分时间标准")]
    public float Play2StandardTime_3 = 23;
    [Header("Play2赛道4评分时间标准")]
    public float Play2StandardTime_4 = 24;

    [Header("Play3每颗星星分数")]
    public int Play3StarScore = 50;

    [Header("Explore自由模式评分转换系数")]
    public int ExploreFreeRecordCoefficient = 1;
    [Header("Explore挑战模式每颗星星分数")]
    public int ExploreChallengeStarScore = 50;

    [Header("测试评分转换系数")]
    public int ExamScoreCoefficient = 1;

    [Header("每个QQ微信分享得分")]
    public int ShareQQWeChatScore = 100;

    [Header("每个QQ空间朋友圈分享得分")]
    public int ShareQzoneScore = 200;

    [Header("控制按钮光效循环时间")]
    public float LightEffectTimer = 3f;

    [Header("控制按钮光效移动速度")]
    public float LightEffectSpeed = 5f;

    [Header("提宝在Explore格子的位置")]
    public Vector3 TipballPositionInExplore = new Vector3(-48.5f, -157f, -13.1f);

    /// <summary>
    /// Starts at the same point as TipballPositionInExplore.
    /// </summary>
    [Header("提宝在Explore看向的位置")]
    public Vector3 TipballInExploreLookAtTarget = new Vector3(-48.5f, -157f, -13.1f);

    [Header("摄像机Focus提宝时 增加的高度")]
    public float CameraLookAtTipBallHeight = 0.5f;
    [Header("提宝帽子配置字符串")]
    public string TipBallHatSplit = "4|8|12|16";

    [Header("成绩单等级6 参数")]
    public int [] AchievementClassParam = new int[]{20000,15000,10000,6000,4000,0};


}
