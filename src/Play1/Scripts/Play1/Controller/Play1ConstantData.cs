/*
 * Tunable constants for the Play1 game, kept in a ScriptableObject asset that Instance loads from
 * Play1ConstantDataPath on first access and then caches. Play1DataBase reads them to set lives,
 * per-mode guide line lengths, task targets, combo values and hit scoring. The initialisers below
 * are only defaults; values serialized in the asset replace them once it is loaded.
 */
using UnityEngine;

public class Play1ConstantData : ScriptableObject
{
    #region 属性
    private static Play1ConstantData _instance = null;
    public static Play1ConstantData Instance
    {
        get
        {
            // Lazy load; if the load yields null the cache stays empty and the next access tries
            // again.
            if (_instance == null)
            {
                    _instance = ResourceLoadUtils.Load<Play1ConstantData>(Play1ConstantDataPath);
            }
            return _instance;
        }
    }

    /// <summary>
    /// Read only until an asset is cached; changing it after that has no effect.
    /// </summary>
    public static string Play1ConstantDataPath = "Play1/Controller/Play1ConstantData";

    [Header("提宝是否喷血")]
    public bool TipBallIsSprayBlood = false;
    [Header("发射力度系数")]
    public float FireFroceCoefficient = 2.8F;
    [Header("最大力度(程度条专用)")]
    public float MaxPower = 30;
    [Header("力度条大小")]
    public float PowerSize = 0.3f;
    [Header("力度函数分界点")]
    public float PowerFunctionBorder = 80;
    [Header("力度函数系数1")]
    public float PowerFunctionCoefficient_1 = 1;
    [Header("力度函数系数2")]
    public float PowerFunctionCoefficient_2 = 7F;
    [Header("力度函数系数3")]
    public float PowerFunctionCoefficient_3 = 15;

    /// <summary>
    /// Three linear segments give the hit base score from the guide line part count p: p ≤ 7 gives
    /// -4p+56, p ≤ 13 gives -2p+42, p ≤ 18 gives -p+28, and anything above 18 scores 0. With these
    /// values p = 6 scores 32, p = 13 scores 16 and p = 18 scores 10.
    /// </summary>
    [Header("第一段基础得分系数A")]
    public int HitScoreCoefficient_one_A = -4;
    [Header("第一段基础得分系数B")]
    public int HitScoreCoefficient_one_B = 56;
    [Header("第一段基础分段系数")]
    public int HitScoreSection_one = 7;

    [Header("第二段基础得分系数A")]
    public int HitScoreCoefficient_two_A = -2;
    [Header("第二段基础得分系数B")]
    public int HitScoreCoefficient_two_B = 42;
    [Header("第二段基础分段系数")]
    public int HitScoreSection_two = 13;

    [Header("第三段基础得分系数A")]
    public int HitScoreCoefficient_three_A = -1;
    [Header("第三段基础得分系数B")]
    public int HitScoreCoefficient_three_B = 28;
    [Header("第三段基础分段系数")]
    public int HitScoreSection_three = 18;

    /// <summary>
    /// StartLife is written straight into the life field on reset without clamping, while MaxLife
    /// caps every later Life assignment.
    /// </summary>
    [Header("初始生命")]
    public int StartLife = 5;
    [Header("最大生命")]
    public int MaxLife = 10;
    [Header("提宝位置左下角坐标")]
    public Vector2 PlayerVertex = new Vector2(-2.8F, -2.1F);
    [Header("提宝随机范围")]
    public Vector2 PlayerRange = new Vector2(2.3F, 1.7F);

    /// <summary>
    /// After each batch of this many hits the guide line loses GuideLineCutPart parts: with begin
    /// 18, cut 1 and min 6, nine hits leave 15 parts and 36 or more leave 6.
    /// </summary>
    [Header("辅助线裁剪频率")]
    public int GuideLineCutHitCount = 3;
    /// <summary>
    /// LevelUp grants an extra life when the current part count is below half of this total, which
    /// is below 10 with the defaults.
    /// </summary>
    [Header("辅助线总段数(普通)")]
    public int GuideLineTotlePartNomal = 20;
    [Header("辅助线总段数(困难)")]
    public int GuideLineTotlePartHard = 20;
    [Header("辅助线总段数(挑战)")]
    public int GuideLineTotlePartChallenge = 20;
    [Header("辅助线初始段数(普通)")]
    public int GuideLineBeginPartNomal = 18;
    [Header("辅助线初始段数(困难)")]
    public int GuideLineBeginPartHard = 18;
    [Header("辅助线初始段数(挑战)")]
    public int GuideLineBeginPartChallenge = 18;
    [Header("辅助线最小段数(普通)")]
    public int GuideLineMinPartNomal = 6;
    [Header("辅助线最小段数(困难)")]
    public int GuideLineMinPartHard = 6;
    [Header("辅助线最小段数(挑战)")]
    public int GuideLineMinPartChallenge = 6;
    /// <summary>
    /// MaxLevel is computed by integer division by the Normal cut value, so it must not be zero:
    /// (18 - 6) / 1 gives 12 levels with the defaults.
    /// </summary>
    [Header("辅助线每次减少段数(普通)")]
    public int GuideLineCutPartNomal = 1;
    [Header("辅助线每次减少段数(困难)")]
    public int GuideLineCutPartHard = 1;
    [Header("辅助线每次减少段数(挑战)")]
    public int GuideLineCutPartChallenge = 1;
    [Header("辅助线间隔长度")]
    public int GuideLineSpaceLength = 4;
    [Header("辅助线宽度")]
    public float GuideLineWidth = 0.03F;

    /// <summary>
    /// Also the upper clamp for task progress in the matching mode.
    /// </summary>
    [Header("需要送走的小车数(普通)")]
    public int CompleteNumberNomal = 3;
    [Header("需要送走的小车数(困难)")]
    public int CompleteNumberHard = 4;
    [Header("需要送走的小车数(挑战)")]
    public int CompleteNumberChallenge = 5;

    [Header("Combo延迟时间(秒)")]
    public float ComboDelay = 8;
    /// <summary>
    /// Cast to int before use, so a value such as 1.5 acts as 1.
    /// </summary>
    [Header("Combo得分系数")]
    public float ComboScoreCoefficient = 1f;
    [Header("Combo位置")]
    public Vector2 ComboPosition = new Vector2(519, 681);
    [Header("放弃发射按钮位置")]
    public Vector2 GiveUpPosition = new Vector2(720, -480);
    [Header("抛物线缩短提示位置")]
    public Vector2 GuideLineTipPosition = new Vector2(0, 500);

    [Header("提宝飞行旋转速度")]
    public float EarthAngularVelocity = -600;
    [Header("提宝弹性")]
    public float TipElastic = 0.35F;
    [Header("提宝跳跃条件")]
    public Vector2 PlayerJumpVelocityCondition = new Vector2(0.1F, 0.1F);
    [Header("提宝跳跃速度")]
    public Vector2 PlayerJumpVelocity = new Vector2(0, 3.5F);

    [Header("小车抬走一次增加生命数")]
    public int RimFullAddLife = 1;

    /// <summary>
    /// Hidden from the inspector but still a public serialized field.
    /// </summary>
    [HideInInspector]
    public int TipBallCount = 3;        //提宝数量 默认量是3只
    [Header("小车移速")]
    public float RimSpeed = 5;          //小车移速 默认值 5m/s
    [Header("小车出屏距离")]
    public float RimOutDistance = 6;    //小车出屏距离 默认值为 6m开外
    [Header("小车初始位置")]
    public Vector2 RimVertex = new Vector2(2.181F, 0.568f);   //小车初始位置 默认值为左下角（2.181，0.568）

    [Header("提宝压扁速度")]
    public float squeezeSpeed = 0.013F;
    [Header("提宝压扁最小程度")]
    public float squeezeRange = 0.1f;
    [Header("提宝偏移最大距离")]
    public float offsetRange = 0.5F;

    [Header("轴旋转速度")]
    public float PlatformAxisSpeed = -500;

    [Header("提宝说话机率")]
    public float TipBallSpeakRate = 100F;
    [Header("一只提宝说话脚本范围")]
    public int OneTipBallSpeakRange = 1;
    [Header("两只提宝说话脚本范围")]
    public int TwoTipBallSpeakRange = 1;
    #endregion

    #region 方法
    /// <summary>清除存储数据</summary>
    private static void ClearData()
    {

        // Deletes every PlayerPrefs key of the application, not only keys written by Play1.
        PlayerPrefs.DeleteAll();
    }
    #endregion
}
