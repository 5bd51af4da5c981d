/*
 * Builds a track from a level text file of straight, turning, rising and falling arc sections, and
 * joins each section's prefab to the end of the previous one. FixedUpdate then drives moveObj
 * along the centerline, using the component of gravity along the slope minus the friction of the
 * lane surface under the car. Sideways lane changes run as a small state machine fed by a queue of
 * left and right taps. Init (Clear, then InitRoad) must come before Restart, whose coroutine
 * counts down and only then creates the eulerObj helper and sets beginRun. A run ends in success
 * past the last section, in failure when speed stalls, or in a fall after entering a water lane,
 * and level "1" can instead follow a scripted tutorial driven from Update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AppendTracks : MonoBehaviour
{
    #region 内部类型
    /// <summary>
    /// Gates LeftOp and RightOp. It is cleared during the restart countdown and during a lateral
    /// recovery, and CheckInputAndMove copies it from each MoveBehavior, where it defaults to
    /// false, so taps are ignored during decelerate phases until the car settles on a lane center.
    /// </summary>
    private bool canOp = true;

    /// <summary>
    /// Surface kinds a lane can have: Grass, Ice and Sand switch on effects and sounds in
    /// ChangeEffect, Water ends the run in a fall, and the rest clear effects.
    /// </summary>
    public enum GroundSelType
    {
        None, Ground, Grass, Ice, Sand, Water
    }

    [System.Serializable]
    public struct RoadGround
    {
        /// <summary>
        /// Surface kind reported for a lane when a level code selects this entry; the level codes
        /// index groundType, not this enum.
        /// </summary>
        public GroundSelType desc;
        /// <summary>
        /// Multiplied by gravity and subtracted from the along-track acceleration, so 0.1 with
        /// gravity 10 removes 1 unit/s² of speed gain.
        /// </summary>
        [Range(0, 1.5f)]
        public float friction;
        /// <summary>
        /// Material given to the lane sign meshes in GenerateGroundSign.
        /// </summary>
        public Material mat;
    }

    enum RunRoadMode
    {
        Right, Center, Left
    }

    /// <summary>
    /// The numeric values act as a sign: HorizontalMoveUpdate multiplies each step by them, so Left
    /// lowers horizontalDis, Right raises it and None adds nothing.
    /// </summary>
    enum HorizontalMoveDirect
    {
        None = 0, Left = -1, Right = 1
    }

    /// <summary>
    /// Phases of a lateral move; None adds no sideways distance.
    /// </summary>
    enum MoveType
    {
        None = 0, Uniform, Accelerate, Decelerate
    }

    /// <summary>
    /// Boundaries ordered from right to left as 0 to 4, so adding 1 steps one boundary further left
    /// and subtracting 1 one further right, with callers clamping to this range. With roadWidth 0.5
    /// limitDic maps them to 0.5, 0.25, 0, -0.25 and -0.5.
    /// </summary>
    enum HorizontalLimitType
    {
        RightMid, CenterRight, CenterMid, CenterLeft, LeftMid
    }

    /// <summary>
    /// InitRoad casts the first field of each level record to this type, so the declared order is
    /// the file's type-code order, with Straight as 0. NewCircleRoad sets the angle and radius for
    /// each arc type in its own switch.
    /// </summary>
    public enum RoadSectionType
    {
        Straight,
        CurveRight_30_2,
        CurveRight_15_4,
        CurveLeft_30_2,
        CurveLeft_15_4,
        Concave_30_2,
        Concave_15_4,
        Convex_30_2,
        Convex_15_4,
        Concave_60_p5,
    }

    /// <summary>
    /// One placed section. fricAry keeps the surface codes in file order, while friction and
    /// roadSurface are reversed so index 0 is the right lane, 1 the center and 2 the left, matching
    /// curFricSection.
    /// </summary>
    public struct RoadSection
    {
        public RoadSectionType type;
        public GameObject relaGo;

        /// <summary>
        /// World-space start and end: pos is the previous section's endPos, and endPos is computed
        /// in SetInhertRoadPos.
        /// </summary>
        public Vector3 pos, endPos;
        /// <summary>
        /// Extra roll in degrees about the travel direction, applied on top of the previous
        /// section's orientation.
        /// </summary>
        public float scope;
        public float[] friction;
        public string[] fricAry;
        public GroundSelType[] roadSurface;
        /// <summary>
        /// Set only for straights.
        /// </summary>
        public float length;
        public float curveRadius;
        /// <summary>
        /// Arc angle in degrees; for straights SetInhertRoadPos stores (int)length here.
        /// </summary>
        public int curveDeg;
        /// <summary>
        /// Radians per unit of arc length (1 / curveRadius), used to turn a distance into an angle.
        /// </summary>
        public float radPerDis;
        /// <summary>
        /// Arc center in the section's local frame, read by GetCurDisByPos and
        /// GetHorizontalDisByPos.
        /// </summary>
        public Vector3 conCenter;
    }

    /// <summary>
    /// Result of GetNextBehavior, applied to the lateral state by CheckInputAndMove.
    /// </summary>
    struct MoveBehavior
    {
        public HorizontalLimitType nextLimit;
        public MoveType nextMoveType;
        public HorizontalMoveDirect nextDirect;
        public bool isValid;
        public bool canOp;
    }
    #endregion


    /// <summary>
    /// Singleton set in Awake and cleared in OnDestroy.
    /// </summary>
    public static AppendTracks instance;
    public GameObject moveObj;
    public GameObject sandEffect;
    public GameObject grassEffect;
    public GameObject speedEffect;
    /// <summary>
    /// Indexed by the surface codes from the level file, so every code used there must be a valid
    /// index.
    /// </summary>
    public RoadGround[] groundType;
    /// <summary>
    /// Element 0 is an inactive origin node of zero length added by InitOrginNode; real sections
    /// start at 1, which is why secIndex restarts at 1.
    /// </summary>
    List<RoadSection> roadSectionList = new List<RoadSection>();
    public Shader[] _useShaders;

    /// <summary>
    /// Helper transform placed on the centerline each step; moveObj is positioned at horizontalDis
    /// along its local x. It exists only while a run is live, and FixedUpdate checks it for null.
    /// </summary>
    GameObject eulerObj;
    MoveType curMoveType;

    /// <summary>
    /// Sideways speed, kept within 0 to horizontalMaxSpeed.
    /// </summary>
    float horizontalSpeed;
    HorizontalMoveDirect horizontalMoveDirect;

    /// <summary>
    /// Sideways offset from the centerline; positive is toward the right lane, and the lane centers
    /// sit at -roadWidth, 0 and +roadWidth.
    /// </summary>
    float horizontalDis;
    /// <summary>
    /// While true, HorizontalMoveUpdate lerps horizontalDis to a lane center and CheckInputAndMove
    /// makes no decisions.
    /// </summary>
    bool hoverRecoverHorizontalDis;
    float destHorizontalDis;
    float orginHorizontalDis;
    float hoverRecoverHorizontalRunTime;
    /// <summary>
    /// Equals 1 / hoverRecoverHorizonStdTime, so the recovery lerp finishes in that many seconds.
    /// </summary>
    float hoverRecoverHorizontalScale;
    [Header("横向加速度")]
    public float horizontalAccelerate = 1.5f;
    [Header("横向最大速度")]
    public float horizontalMaxSpeed = 1.0f;
    /// <summary>
    /// Boundary the current lateral phase runs toward; crossing it makes CheckInputAndMove pick the
    /// next phase.
    /// </summary>
    HorizontalLimitType curOpLimit = HorizontalLimitType.CenterMid;
    /// <summary>
    /// Filled with Add in InitHorizontalParams, which throws on a key that is already present, so
    /// Clear must empty it before each run starts.
    /// </summary>
    Dictionary<HorizontalLimitType, float> limitDic = new Dictionary<HorizontalLimitType, float>();
    /// <summary>
    /// Lane index into friction and roadSurface, as set by ResetCurFric: 0 right, 1 center, 2 left.
    /// </summary>
    int curFricSection = 1;//左右1,中0
    /// <summary>
    /// Previous lane index, so that ChangeEffect runs only when the lane changes.
    /// </summary>
    int lastFricSection = 1;//左右1,中0
    /// <summary>
    /// Surface last handled by ChangeEffect; effects and sounds change only when a new surface
    /// differs from it.
    /// </summary>
    GroundSelType lastGst = GroundSelType.Ground;
    /// <summary>
    /// Queue of pending taps; GetNextBehavior reads the head and removes it only when the tap is
    /// applied.
    /// </summary>
    List<HorizontalMoveDirect> horizontalOpList = new List<HorizontalMoveDirect>();
    float hoverRecoverHorizonStdTime = 0.5f;
    /// <summary>
    /// Spacing between lane centers and the base of every lateral threshold.
    /// </summary>
    float roadWidth = 0.50f;
    /// <summary>
    /// Length of every straight section, also added to inhertDistance.
    /// </summary>
    float straightLength = 1.0f;
    [Header("目标节")]
    public GameObject endObj;

    public GameObject straightPrefab;
    public GameObject curveRight_30_2_Prefab;
    public GameObject curveRight_15_4_Prefab;
    public GameObject curveLeft_30_2_Prefab;
    public GameObject curveLeft_15_4_Prefab;
    public GameObject concave_30_2_Prefab;
    public GameObject concave_15_4_Prefab;
    public GameObject convex_30_2_Prefab;
    public GameObject convex_15_4_Prefab;
    public GameObject concave_60_p5_Prefab;

    public string txtName = "road_simple";

    /// <summary>
    /// Position of moveObj captured in Start; each restart puts the car back here and slides it to
    /// section 1.
    /// </summary>
    Vector3 carOrginPos = Vector3.zero;
    GUIStyle labelStyle = new GUIStyle();
    /// <summary>
    /// Drives slope acceleration and friction; the fall after death uses 30 percent of it.
    /// </summary>
    public float gravity = 10;
    [HideInInspector]
    public float hoverGravity = 10;
    [Header("最大移动速度")]
    public float maxSpeed = 100;
    #region 变量
    /// <summary>
    /// Index of the section the car is on.
    /// </summary>
    int secIndex = 1;

    /// <summary>
    /// Press position kept so that a tap can be told apart from a drag.
    /// </summary>
    Vector2 lastInputPos = Vector2.zero;

    /// <summary>
    /// True only while the level-1 tutorial script runs; it blocks LeftOp and RightOp.
    /// </summary>
    bool isTutorialStep = false;

    float curSpeed;
    /// <summary>
    /// 启动保持的最低速度
    /// </summary>
    public float minSpeed;
    /// <summary>
    /// Distance already covered inside the current section.
    /// </summary>
    float curDis;

    /// <summary>
    /// allDistance is the distance covered on the whole track; inhertDistance is the total track
    /// length summed by AppendRoadSection.
    /// </summary>
    float allDistance;
    float inhertDistance;

    /// <summary>
    /// Step size used by FixedUpdate, set to Time.fixedDeltaTime in Restart.
    /// </summary>
    float runTime;
    public float delaySec = 1.5f;
    public float initSpeed = 0.5f;

    bool beginRun;
    [HideInInspector]
    public float mockFlyStdTime = 0.2f;
    [HideInInspector]
    public float mockFlyMaxHeight = 0.01f;

    /// <summary>
    /// Tutorial progress: 0 waits for a first tap, 10 is a holding value between steps, 1 waits for
    /// the start tap, 2 to 8 are the scripted stops, and 9 means finished.
    /// </summary>
    private int _tutorialStep;

    bool movingToStart;
    bool touchRestart;
    bool isDead;
    float deadTime;

    bool mockFly;
    float mockFlyTimer;
    float mockFlyStdScale;
    float mockFlyHeight;

    Vector3 lastDir = Vector3.zero;
    Vector3 lastPos = Vector3.zero;
    float lastSpeed;
    [Header("是否允许自由落体浮空计算")]
    public bool allowHover;

    /// <summary>
    /// goTime counts run time while beginRun holds; beginTime times the slide to the start.
    /// </summary>
    float goTime;
    float beginTime;
    /// <summary>
    /// Key of this game mode in ModuleLocalData's play data.
    /// </summary>
    private const int Play2Index = 2;
    #endregion
    private void Awake()
    {
        instance = this;
    }
    private void OnDestroy()
    {
        // Kills every running tween, not only this object's, and clears the static mesh cache so
        // the next load starts empty.
        DOTween.KillAll();
        instance = null;
        Play2GenerateMesh.meshDic.Clear();
    }
    /// <summary>
    /// 檢查方向
    /// </summary>
    private void CheckInputAndMove()
    {
        // Nothing is decided while a recovery lerp runs. Otherwise a new phase is requested when
        // the car is idle with a queued tap, or when it has passed curOpLimit in its own
        // direction: moving left toward CenterLeft, the check fires once horizontalDis drops below
        // -0.25.
        if (!hoverRecoverHorizontalDis)
        {
            bool isNeedOpt = false;
            //無任何操作且存在輸入
            if (horizontalMoveDirect == HorizontalMoveDirect.None && horizontalOpList.Count > 0)
            {
                isNeedOpt = true;
            }
            //左輸入，(左偏移未到左邊，和右偏移)
            //右輸入，(右偏移未到右邊，和左偏移)

            if (horizontalMoveDirect == HorizontalMoveDirect.Left && horizontalDis < limitDic[curOpLimit])
            {
                isNeedOpt = true;
            }
            else if (horizontalMoveDirect == HorizontalMoveDirect.Right && horizontalDis > limitDic[curOpLimit])
            {
                isNeedOpt = true;
            }
            if (isNeedOpt)
            {
                // Direction, phase, target and input gate are replaced together, so they always
                // describe the same phase.
                MoveBehavior nextMb = GetNextBehavior();
                curMoveType = nextMb.nextMoveType;
                horizontalMoveDirect = nextMb.nextDirect;
                curOpLimit = nextMb.nextLimit;
                canOp = nextMb.canOp;
            }
        }
    }
    /// <summary>
    /// 開始補正橫向偏移
    /// </summary>
    /// <param name="curHDis"></param>
    private void BeginHorizontalRecover(float curHDis)
    {
        // Snaps to the nearest lane center using edges at half the road width: an offset of 0.3
        // lies beyond 0.25, so the target becomes +0.5 with RightMid, while -0.1 goes to 0 with
        // CenterMid. Input is locked, motion stops and queued taps are dropped until the lerp
        // finishes.
        hoverRecoverHorizontalRunTime = 0;
        orginHorizontalDis = curHDis;
        horizontalDis = orginHorizontalDis;
        if (orginHorizontalDis < -0.5f * roadWidth)
        {
            destHorizontalDis = -1 * roadWidth;
            curOpLimit = HorizontalLimitType.LeftMid;
        }
        else if (orginHorizontalDis < 0.5f * roadWidth)
        {
            destHorizontalDis = 0;
            curOpLimit = HorizontalLimitType.CenterMid;
        }
        else
        {
            destHorizontalDis = 1 * roadWidth;
            curOpLimit = HorizontalLimitType.RightMid;
        }
        // With the 0.5 s standard time the lerp factor grows by 2 per second.
        hoverRecoverHorizontalScale = 1f / hoverRecoverHorizonStdTime;
        hoverRecoverHorizontalDis = true;
        canOp = false;
        horizontalMoveDirect = HorizontalMoveDirect.None;
        horizontalOpList.Clear();
    }

    private void HorizontalMoveUpdate()
    {
        // Advances lateral motion by one physics step. In recovery, horizontalDis is lerped, and
        // the state returns to idle with input open once it is within 0.005 of the target or the
        // lerp factor reaches 1.
        float t = Time.fixedDeltaTime;
        float dis = 0;

        if (hoverRecoverHorizontalDis)
        {
            hoverRecoverHorizontalRunTime += t;
            float des = hoverRecoverHorizontalRunTime * hoverRecoverHorizontalScale;
            horizontalDis = Mathf.Lerp(orginHorizontalDis, destHorizontalDis, des);
            if (Mathf.Abs(horizontalDis - destHorizontalDis) < 0.005f || des >= 1f)
            {
                horizontalDis = destHorizontalDis;
                canOp = true;
                horizontalMoveDirect = HorizontalMoveDirect.None;
                curMoveType = MoveType.None;
                hoverRecoverHorizontalDis = false;
                ResetCurFric();
            }
        }
        else
        {
            // Constant-acceleration kinematics for each phase: from rest with horizontalAccelerate
            // 1.5 and a 0.02 s step, Accelerate moves 0.0003 and leaves the speed at 0.03.
            switch (curMoveType)
            {
                case MoveType.Accelerate:
                    dis = horizontalSpeed * t + 0.5f * horizontalAccelerate * Mathf.Pow(t, 2);
                    horizontalSpeed += horizontalAccelerate * t;
                    break;
                case MoveType.Decelerate:
                    dis = horizontalSpeed * t - 0.5f * horizontalAccelerate * Mathf.Pow(t, 2);
                    horizontalSpeed -= horizontalAccelerate * t;
                    break;
                case MoveType.Uniform:
                    dis = horizontalSpeed * t;
                    break;
            }
            // With the default maximum 1.0 and acceleration 1.5, speed saturates after about 0.67
            // s, and from then on an Accelerate phase moves at constant speed.
            horizontalSpeed = Mathf.Clamp(horizontalSpeed, 0f, horizontalMaxSpeed);
            // The direction value supplies the sign, so None leaves the offset unchanged.
            horizontalDis += dis * (int)horizontalMoveDirect;
            // The lane is read again after every move, so friction and effects follow the car.
            ResetCurFric();
        }
    }

    private void ChangeEffect(int curSecIndex)
    {
        // Falls back to Ground while the list is empty, as on the first Clear.
        GroundSelType cgt = GroundSelType.Ground;
        if (roadSectionList.Count != 0)
        {
            // Uses the lane surface of the given section, so curFricSection must already match the
            // car's position.
            cgt = roadSectionList[curSecIndex].roadSurface[curFricSection];
        }
        // Acts only when the surface changes, so a surface that stays the same keeps its running
        // sound.
        if (lastGst != cgt)
        {
            switch (cgt)
            {
                case GroundSelType.Grass:
                    speedEffect.gameObject.SetActive(false);
                    sandEffect.gameObject.SetActive(false);
                    grassEffect.gameObject.SetActive(true);
                    // 草声效
                    AudioManager.Instance.PlaySfx("Grass", false, true);
                    break;
                case GroundSelType.Ice:
                    sandEffect.gameObject.SetActive(false);
                    grassEffect.gameObject.SetActive(false);
                    speedEffect.gameObject.SetActive(true);
                    // 滑声效
                    AudioManager.Instance.PlaySfx("Ice", false, true);
                    break;
                case GroundSelType.Sand:
                    speedEffect.gameObject.SetActive(false);
                    grassEffect.gameObject.SetActive(false);
                    sandEffect.gameObject.SetActive(true);
                    //沙子声效
                    AudioManager.Instance.PlaySfx("Sand", false, true);
                    // Restarts the particles under the sand effect's first child each time sand is
                    // entered.
                    sandEffect.transform.GetChild(0).GetComponent<ParticleSystem>().Play();
                    break;
                // Ground, Water and None switch off every effect and stop the surface sound.
                default:
                    ClearEffect();
                    AudioManager.Instance.StopSfx();
                    break;
            }
        }
        lastGst = cgt;
    }
    private void ClearEffect()
    {
        speedEffect.gameObject.SetActive(false);
        grassEffect.gameObject.SetActive(false);
        sandEffect.gameObject.SetActive(false);
    }
    private void ResetCurFric()
    {
        // Maps the offset to a lane index with edges at plus and minus half the road width: 0.3
        // gives 0 (right), 0.1 gives 1, and -0.25 gives 2 (left), because the center band excludes
        // its lower edge.
        curFricSection = 2;
        if (horizontalDis > 0.5f * roadWidth)
        {
            curFricSection = 0;
        }
        else if (horizontalDis > -0.5f * roadWidth)
        {
            curFricSection = 1;
        }
        // ChangeEffect is given secIndex, the section the car is on.
        if (lastFricSection != curFricSection)
        {
            ChangeEffect(secIndex);
        }
        lastFricSection = curFricSection;
    }

    MoveBehavior GetNextBehavior()
    {

        // Chooses the next lateral phase from the head of the tap queue and the current phase. Two
        // left taps from the right lane chain RightMid→CenterRight (accelerate), then
        // CenterRight→CenterLeft (uniform), after which an empty queue decelerates to LeftMid,
        // crossing two lanes without stopping.
        HorizontalMoveDirect t = HorizontalMoveDirect.None;
        if (horizontalOpList.Count > 0)
        {
            t = horizontalOpList[0];
        }
        MoveBehavior res = new MoveBehavior();
        res.isValid = true;
        switch (t)
        {
            // With no tap, a car on a lane-center target stops there and input reopens. Otherwise
            // it keeps its direction and decelerates toward the next boundary in that direction;
            // for example, moving left past CenterLeft gives LeftMid.
            case HorizontalMoveDirect.None:
                res.nextDirect = horizontalMoveDirect;
                res.nextMoveType = MoveType.Decelerate;
                if (curOpLimit == HorizontalLimitType.LeftMid || curOpLimit == HorizontalLimitType.RightMid || curOpLimit == HorizontalLimitType.CenterMid)
                {
                    res.nextMoveType = MoveType.None;
                    res.nextDirect = HorizontalMoveDirect.None;
                    res.nextLimit = curOpLimit;
                    // Zeroing the speed here makes the next Accelerate phase start from rest.
                    horizontalSpeed = 0;
                    res.canOp = true;
                }
                else if (horizontalMoveDirect == HorizontalMoveDirect.Left)
                {
                    int curLimitIndex = ((int)curOpLimit) + 1;
                    curLimitIndex = Mathf.Clamp(curLimitIndex, (int)HorizontalLimitType.RightMid, (int)HorizontalLimitType.LeftMid);
                    res.nextLimit = (HorizontalLimitType)curLimitIndex;
                }
                else if (horizontalMoveDirect == HorizontalMoveDirect.Right)
                {
                    int curLimitIndex = ((int)curOpLimit) - 1;
                    curLimitIndex = Mathf.Clamp(curLimitIndex, (int)HorizontalLimitType.RightMid, (int)HorizontalLimitType.LeftMid);
                    res.nextLimit = (HorizontalLimitType)curLimitIndex;
                }
                break;
            // A left tap while still speeding right is not consumed. The car keeps going right,
            // its target moves one boundary further right and it decelerates. When that target is
            // reached the tap is read again and the car turns back at once toward CenterRight.
            case HorizontalMoveDirect.Left:
                if (horizontalMoveDirect == HorizontalMoveDirect.Right && (curMoveType == MoveType.Uniform || curMoveType == MoveType.Accelerate))
                {
                    res.isValid = false;
                    //当前角度超出curlimit
                    res.nextDirect = HorizontalMoveDirect.Right;
                    int curLimitIndex = ((int)curOpLimit) - 1;
                    //限制更改后的角度值
                    curLimitIndex = Mathf.Clamp(curLimitIndex, (int)HorizontalLimitType.RightMid, (int)HorizontalLimitType.LeftMid);
                    res.nextLimit = (HorizontalLimitType)curLimitIndex;
                    res.nextMoveType = MoveType.Decelerate;
                }
                else
                {
                    res.nextDirect = HorizontalMoveDirect.Left;
                    switch (curOpLimit)
                    {
                        // Already on the leftmost lane center: the tap is consumed and the phase
                        // stays None, so no sideways move starts.
                        case HorizontalLimitType.LeftMid:
                            res.isValid = false;
                            res.nextLimit = curOpLimit;
                            break;
                        // From a lane center the move starts from rest with Accelerate and input
                        // stays open, so a second tap can extend it.
                        case HorizontalLimitType.RightMid:
                            res.nextLimit = HorizontalLimitType.CenterRight;
                            horizontalSpeed = 0f;
                            res.nextMoveType = MoveType.Accelerate;
                            res.canOp = true;
                            break;
                        // Crossing the center band while already moving continues at constant
                        // speed to the far quarter line.
                        case HorizontalLimitType.CenterRight:
                            res.nextLimit = HorizontalLimitType.CenterLeft;
                            res.nextMoveType = MoveType.Uniform;
                            res.canOp = true;
                            break;
                        // The last leg into the left lane decelerates, and input stays closed
                        // until the car stops.
                        case HorizontalLimitType.CenterLeft:
                            res.nextLimit = HorizontalLimitType.LeftMid;
                            res.nextMoveType = MoveType.Decelerate;
                            break;
                        case HorizontalLimitType.CenterMid:
                            res.nextLimit = HorizontalLimitType.CenterLeft;
                            horizontalSpeed = 0f;
                            res.nextMoveType = MoveType.Accelerate;
                            res.canOp = true;
                            break;
                    }
                    // Only a tap that has been applied leaves the queue.
                    horizontalOpList.RemoveAt(0);
                }
                break;
            // Mirror of the Left case, with boundaries stepping the other way.
            case HorizontalMoveDirect.Right:
                if (horizontalMoveDirect == HorizontalMoveDirect.Left && (curMoveType == MoveType.Uniform || curMoveType == MoveType.Accelerate))
                {
                    res.isValid = false;
                    //当前角度超出curlimit
                    int curLimitIndex = ((int)curOpLimit) + 1;
                    //限制更改后的角度值
                    curLimitIndex = Mathf.Clamp(curLimitIndex, (int)HorizontalLimitType.RightMid, (int)HorizontalLimitType.LeftMid);
                    res.nextLimit = (HorizontalLimitType)curLimitIndex;
                    res.nextMoveType = MoveType.Decelerate;
                    res.nextDirect = HorizontalMoveDirect.Left;
                }
                else
                {
                    res.nextDirect = HorizontalMoveDirect.Right;
                    switch (curOpLimit)
                    {
                        case HorizontalLimitType.RightMid:
                            res.isValid = false;
                            res.nextLimit = curOpLimit;
                            break;
                        case HorizontalLimitType.LeftMid:
                            res.nextLimit = HorizontalLimitType.CenterLeft;
                            horizontalSpeed = 0f;
                            res.nextMoveType = MoveType.Accelerate;
                            res.canOp = true;
                            break;
                        case HorizontalLimitType.CenterLeft:
                            res.nextLimit = HorizontalLimitType.CenterRight;
                            res.nextMoveType = MoveType.Uniform;
                            res.canOp = true;
                            break;
                        case HorizontalLimitType.CenterRight:
                            res.nextLimit = HorizontalLimitType.RightMid;
                            res.nextMoveType = MoveType.Decelerate;
                            break;
                        case HorizontalLimitType.CenterMid:
                            res.nextLimit = HorizontalLimitType.CenterRight;
                            horizontalSpeed = 0f;
                            res.nextMoveType = MoveType.Accelerate;
                            res.canOp = true;
                            break;
                    }
                    horizontalOpList.RemoveAt(0);
                }
                break;
        }

        return res;
    }
    RoadSection NewStraightRoad(float length, float scope, string[] frictionAry)
    {
        // Position and rotation are set later by SetInhertRoadPos, so the new object is only
        // parented here.
        GameObject newStraight = Instantiate(straightPrefab);
        RoadSection newRoad = new RoadSection();
        newRoad.type = RoadSectionType.Straight;
        newRoad.scope = scope;
        newRoad.length = length;
        newRoad.fricAry = frictionAry;
        newRoad.relaGo = newStraight;
        newStraight.transform.SetParent(transform);

        return newRoad;
    }

    RoadSection NewCircleRoad(RoadSectionType type, float scope, string[] frictionAry)
    {
        RoadSection newRoad = new RoadSection();
        newRoad.type = type;
        newRoad.scope = scope;

        float radius = 0;
        int circleDeg = 0;
        GameObject newRoadO = null;

        // Picks the prefab, radius and angle for each arc type. Horizontal curves lose 1.5 ×
        // roadWidth from the radius: CurveRight_30_2 gets 2 - 0.75 = 1.25, giving an arc length of
        // about 0.654. Only arc types are handled; for any other value newRoadO stays null and
        // SetParent throws.
        switch (type)
        {
            case RoadSectionType.CurveRight_30_2:
                newRoadO = Instantiate(curveRight_30_2_Prefab);
                radius = 2;
                radius -= roadWidth * 1.5f;
                circleDeg = 30;
                newRoad.conCenter = new Vector3(0, 0, roadWidth * 1.5f - radius);
                break;
            case RoadSectionType.CurveRight_15_4:
                newRoadO = Instantiate(curveRight_15_4_Prefab);
                radius = 4;
                radius -= roadWidth * 1.5f;
                circleDeg = 15;
                newRoad.conCenter = new Vector3(0, 0, roadWidth * 1.5f - radius);
                break;
            case RoadSectionType.CurveLeft_30_2:
                newRoadO = Instantiate(curveLeft_30_2_Prefab);
                radius = 2;
                radius -= roadWidth * 1.5f;
                circleDeg = 30;
                newRoad.conCenter = new Vector3(0, 0, radius - roadWidth * 1.5f);
                break;
            case RoadSectionType.CurveLeft_15_4:
                newRoadO = Instantiate(curveLeft_15_4_Prefab);
                radius = 4;
                radius -= roadWidth * 1.5f;
                circleDeg = 15;
                newRoad.conCenter = new Vector3(0, 0, radius - roadWidth * 1.5f);
                break;
            case RoadSectionType.Concave_30_2:
                newRoadO = Instantiate(concave_30_2_Prefab);
                radius = 2;
                circleDeg = 30;
                newRoad.conCenter = new Vector3(0, -radius, 0);
                break;
            case RoadSectionType.Concave_15_4:
                newRoadO = Instantiate(concave_15_4_Prefab);
                radius = 4;
                circleDeg = 15;
                newRoad.conCenter = new Vector3(0, -radius, 0);
                break;
            case RoadSectionType.Concave_60_p5:
                newRoadO = Instantiate(concave_60_p5_Prefab);
                radius = 0.5f;
                circleDeg = 60;
                newRoad.conCenter = new Vector3(0, radius, 0);
                break;
            case RoadSectionType.Convex_30_2:
                newRoadO = Instantiate(convex_30_2_Prefab);
                radius = 2;
                circleDeg = 30;
                newRoad.conCenter = new Vector3(0, radius, 0);
                break;
            case RoadSectionType.Convex_15_4:
                newRoadO = Instantiate(convex_15_4_Prefab);
                radius = 4;
                circleDeg = 15;
                newRoad.conCenter = new Vector3(0, radius, 0);
                break;
        }
        newRoad.curveDeg = circleDeg;
        newRoad.curveRadius = radius;
        // A radius of 1.25 gives 0.8 radians per unit of distance.
        newRoad.radPerDis = 1f / radius;
        newRoad.fricAry = frictionAry;
        newRoad.relaGo = newRoadO;
        newRoadO.transform.SetParent(transform);
        return newRoad;
    }

    public void Clear()
    {
        // limitDic is emptied so that InitHorizontalParams can Add its keys again.
        limitDic.Clear();
        horizontalOpList.Clear();
        ClearMockFly();
        // Runs before the list is emptied; element 0 is the origin node, whose surfaces read None,
        // which switches off any earlier surface effect.
        ChangeEffect(0);
        foreach (RoadSection rs in roadSectionList)
        {
            // Destroys every section object, the origin node included.
            Destroy(rs.relaGo);
        }
        roadSectionList.Clear();
    }

    public void InitOrginNode()
    {
        // Adds the zero-length origin section at index 0: an inactive empty object with endPos
        // zero and identity world rotation, so section 1 starts at the world origin. Its fricAry
        // stays null, which GenerateGroundSign uses to skip it.
        RoadSection orginSection = new RoadSection();
        GameObject orginGo = new GameObject();
        orginGo.transform.SetParent(transform);
        orginGo.name = "orginRela";
        orginGo.SetActive(false);
        orginSection.relaGo = orginGo;
        orginSection.length = 0;
        orginSection.scope = 0;
        orginSection.pos = Vector3.zero;
        orginSection.endPos = Vector3.zero;
        orginSection.type = RoadSectionType.Straight;
        orginSection.friction = new float[3];
        orginSection.roadSurface = new GroundSelType[3];
        roadSectionList.Add(orginSection);
    }

    [ContextMenu("InitRoad")]
    void InitRoad()
    {
        // Each record is "type,scope,codes", with records split on ';' and codes on '|';
        // "0,15,0|1|2" is a straight rolled 15° with left-to-right codes 0, 1, 2. Records without
        // exactly three comma fields, such as the empty one after a final ';', are skipped, and a
        // non-numeric field makes int.Parse or float.Parse throw.
        InitOrginNode();


        string txt = ReadRoadInTxt("Play2/data/" + Play2SelectNode._txtName);

        // Reset so that GetPassPercent divides by this track's length only.
        inhertDistance = 0;

        string[] lines = txt.Split(';');
        for (int i = 0; i < lines.Length; ++i)
        {
            string[] datas = lines[i].Split(',');
            if (datas.Length != 3)
            {
                continue;
            }
            int types = int.Parse(datas[0].Trim());
            float scopeTemp = float.Parse(datas[1].Trim());
            string[] frictionAry = datas[2].Split('|');

            RoadSection rs = new RoadSection();
            // Each section is chained to the current last one, which is the origin node for the
            // first.
            AppendRoadSection(ref rs, (RoadSectionType)types, scopeTemp, frictionAry, roadSectionList.Count - 1);
        }
        // Signs need both neighbours, so they are built only after every section exists.
        GenerateGroundSign();

        int lastIndex = roadSectionList.Count - 1;
        // Passing the full section length yields the end point of the last section for the goal.
        PosAndRot pr = GetPosAndRotBySectionDis(GetSectionDis(lastIndex), lastIndex);
        endObj.transform.position = pr.pos;
        endObj.transform.rotation = pr.rot;
        // Turns the goal a quarter turn about its own up, then drops pitch and roll so it stands
        // level.
        endObj.transform.rotation = Quaternion.AngleAxis(-90, endObj.transform.up) * endObj.transform.rotation;
        endObj.transform.eulerAngles = new Vector3(0, endObj.transform.eulerAngles.y, 0);
        endObj.SetActive(true);
    }

    public void AppendRoadSection(ref RoadSection rs, RoadSectionType type, float scope, string[] frictionAry, int index)
    {
        // rs is overwritten, so its incoming value is ignored. An arc adds R × degrees × Deg2Rad
        // to inhertDistance. index must be the last element, or sections would not join end to
        // end.
        if (type == RoadSectionType.Straight)
        {
            rs = NewStraightRoad(straightLength, scope, frictionAry);
            inhertDistance += straightLength;
        }
        else
        {
            rs = NewCircleRoad(type, scope, frictionAry);
            inhertDistance += rs.curveRadius * rs.curveDeg * Mathf.Deg2Rad;
        }
        SetInhertRoadPos(ref rs, roadSectionList[index]);
        // Names gain the index the section will take in the list, for example "_1" for the first
        // real section.
        rs.relaGo.name += "_" + (index + 1);
        SetFrictionInfo(ref rs);
        roadSectionList.Add(rs);
    }

    void SetInhertRoadPos(ref RoadSection newSec, RoadSection lastSec)
    {
        // The start rotation turns the previous rotation by the previous arc angle: about its
        // forward for vertical arcs, about its up for curves, and a straight copies it. The new
        // roll is applied on top, so scope adds to earlier rolls.
        newSec.relaGo.SetActive(true);
        newSec.pos = lastSec.endPos;
        newSec.relaGo.transform.position = newSec.pos;

        //旋转部分处理根据上一节信息特性进行处理
        string roadType = lastSec.type.ToString();
        if (roadType.Contains("Convex"))
        {
            newSec.relaGo.transform.rotation = Quaternion.AngleAxis(lastSec.curveDeg, lastSec.relaGo.transform.forward) * lastSec.relaGo.transform.rotation;
        }
        else if (roadType.Contains("Concave"))
        {
            newSec.relaGo.transform.rotation = Quaternion.AngleAxis(-lastSec.curveDeg, lastSec.relaGo.transform.forward) * lastSec.relaGo.transform.rotation;
        }
        else if (roadType.Contains("CurveLeft"))
        {
            newSec.relaGo.transform.rotation = Quaternion.AngleAxis(-lastSec.curveDeg, lastSec.relaGo.transform.up) * lastSec.relaGo.transform.rotation;
        }
        else if (roadType.Contains("CurveRight"))
        {
            newSec.relaGo.transform.rotation = Quaternion.AngleAxis(lastSec.curveDeg, lastSec.relaGo.transform.up) * lastSec.relaGo.transform.rotation;
        }
        else if (roadType.Contains("Straight"))
        {
            newSec.relaGo.transform.rotation = lastSec.relaGo.transform.rotation;
        }
        // Rolls by -scope about the new section's own forward.
        newSec.relaGo.transform.rotation = Quaternion.AngleAxis(-newSec.scope, newSec.relaGo.transform.forward) * newSec.relaGo.transform.rotation;
        //需要添加及其角度的偏移值
        //记录描述变量
        roadType = newSec.type.ToString();
        // End point in the section's local frame, with x along travel, y up and z sideways:
        // CurveLeft_30_2 with radius 1.25 ends at about (0.625, 0, 0.167).
        if (roadType.Contains("Convex"))
        {
            newSec.endPos = newSec.relaGo.transform.TransformPoint(new Vector3(Mathf.Sin(newSec.curveDeg * Mathf.Deg2Rad), -(Mathf.Cos(newSec.curveDeg * Mathf.Deg2Rad)) + 1f, 0) * newSec.curveRadius);
        }
        else if (roadType.Contains("Concave"))
        {
            newSec.endPos = newSec.relaGo.transform.TransformPoint(new Vector3(Mathf.Sin(newSec.curveDeg * Mathf.Deg2Rad), Mathf.Cos(newSec.curveDeg * Mathf.Deg2Rad) - 1f, 0) * newSec.curveRadius);
        }
        else if (roadType.Contains("CurveLeft"))
        {
            newSec.endPos = newSec.relaGo.transform.TransformPoint(newSec.curveRadius * Mathf.Sin(newSec.curveDeg * Mathf.Deg2Rad),
                     0, newSec.curveRadius - newSec.curveRadius * Mathf.Cos(newSec.curveDeg * Mathf.Deg2Rad));
        }
        else if (roadType.Contains("CurveRight"))
        {
            newSec.endPos = newSec.relaGo.transform.TransformPoint(newSec.curveRadius * Mathf.Sin(newSec.curveDeg * Mathf.Deg2Rad),
                0, newSec.curveRadius * Mathf.Cos(newSec.curveDeg * Mathf.Deg2Rad) - newSec.curveRadius);
        }
        else if (roadType.Contains("Straight"))
        {
            newSec.endPos = newSec.relaGo.transform.TransformPoint(new Vector3(newSec.length, 0, 0));
            // Straights store their length as an int here, 1 with the default straightLength, and
            // that value reaches SetRoadMesh as the degree argument.
            newSec.curveDeg = (int)newSec.length;
        }
    }

    /// <summary>
    /// 设置该节中摩擦系数相关信息
    /// </summary>
    /// <param name="newSec">New section.</param>
    void SetFrictionInfo(ref RoadSection newSec)
    {
        /*frictionAry:0,0,1(3); 屏幕右,中,左
  		muFric:可根据地面类型访问到RoadGround数组获得对应摩擦系数
  		facAry:屏幕（0，1，2）左，中，右
        facAry:(0.3,0.5,0.24) 
        orginAry:(0.3,0.5,0.24)
  		 */
        float[] muFric = new float[3];//正确摩擦系数数组
        GroundSelType[] roadSurface = new GroundSelType[3];//路面类型，右，中，左；
        // Reverses file order into lane order: muFric[i] comes from fricAry[2 - i], so codes
        // "0|1|2" put groundType[2] in slot 0 (right) and groundType[0] in slot 2 (left). Without
        // exactly three codes both arrays stay at friction 0 and surface None, and a code outside
        // groundType throws.
        if (newSec.fricAry.Length == 3)
        {
            for (int i = 0; i < muFric.Length; i++)
            {
                int typeIndex = int.Parse(newSec.fricAry[2 - i]);
                muFric[i] = groundType[typeIndex].friction;
                roadSurface[i] = groundType[typeIndex].desc;
            }
        }
        newSec.friction = muFric;
        newSec.roadSurface = roadSurface;
    }
    /// <summary>
    /// 根据前后是否有路面更改，生成标识板
    /// </summary>
    void GenerateGroundSign()
    {
        // Builds one sign per lane for each section that has codes; sign child j belongs to lane j
        // (right, center, left), hence code index 2 - j. A lane gets Begin where a run of equal
        // codes starts and continues, Normal inside a run, End where a run stops after this
        // section, and AllOne otherwise. Section 1 reads section 2, so the track needs at least
        // two sections.
        for (int i = 0; i < roadSectionList.Count; ++i)
        {
            RoadSection rs = roadSectionList[i];
            if (rs.fricAry != null)
            {
                for (int j = 0; j < 3; ++j)
                {
                    int orginIndex = 2 - j;
                    int curFric = int.Parse(rs.fricAry[orginIndex]);

                    //第一个特殊（是第一个，且legth！=0，特殊处理）
                    //左(1，1); 中（0，0）; 右（1，1）	
                    //第二个特殊（是第二个，且前面有摩擦系数不同的,特殊处理）
                    if ((i == 1 && int.Parse(roadSectionList[i + 1].fricAry[orginIndex]) == curFric) || (i > 1 && i < roadSectionList.Count - 1 && int.Parse(roadSectionList[i - 1].fricAry[orginIndex]) != curFric && int.Parse(roadSectionList[i + 1].fricAry[orginIndex]) == curFric))
                    {
                        rs.relaGo.transform.FindChild("Sign").GetChild(j).GetComponent<Play2GenerateMesh>()
                            .SetRoadMesh(Play2GenerateMesh.RoadAppendType.Begin, rs.type, rs.curveRadius, rs.curveDeg);
                    }
                    //Normal (前后均与当前区段相同)
                    else if ((i > 1 && i < roadSectionList.Count - 1 && int.Parse(roadSectionList[i - 1].fricAry[orginIndex]) == curFric && int.Parse(roadSectionList[i + 1].fricAry[orginIndex]) == curFric))
                    {
                        rs.relaGo.transform.FindChild("Sign").GetChild(j).GetComponent<Play2GenerateMesh>()
                            .SetRoadMesh(Play2GenerateMesh.RoadAppendType.Normal, rs.type, rs.curveRadius, rs.curveDeg);
                    }
                    //End (前一区段相同，后不同，或倒数第二相同，最后一区段不同的区域)
                    else if ((i == roadSectionList.Count - 1 && int.Parse(roadSectionList[i - 1].fricAry[orginIndex]) == curFric) || (i > 1 && i < roadSectionList.Count - 1 && int.Parse(roadSectionList[i - 1].fricAry[orginIndex]) == curFric && int.Parse(roadSectionList[i + 1].fricAry[orginIndex]) != curFric))
                    {
                        rs.relaGo.transform.FindChild("Sign").GetChild(j).GetComponent<Play2GenerateMesh>()
                            .SetRoadMesh(Play2GenerateMesh.RoadAppendType.End, rs.type, rs.curveRadius, rs.curveDeg);
                    }
                    //只有一个
                    else
                    {
                        rs.relaGo.transform.FindChild("Sign").GetChild(j).GetComponent<Play2GenerateMesh>()
     .SetRoadMesh(Play2GenerateMesh.RoadAppendType.AllOne, rs.type, rs.curveRadius, rs.curveDeg);
                    }
                    // The sign material comes from that lane's groundType entry.
                    rs.relaGo.transform.FindChild("Sign").GetChild(j).GetComponent<MeshRenderer>().sharedMaterial = groundType[curFric].mat;
                }
            }
        }
    }
    void InitHorizontalParams()
    {
        // Puts the car at rest on the center lane and clears the dead state before a run.
        curOpLimit = HorizontalLimitType.CenterMid;
        horizontalMoveDirect = HorizontalMoveDirect.None;
        curMoveType = MoveType.None;
        horizontalSpeed = 0f;
        horizontalDis = 0f;
        canOp = true;
        hoverRecoverHorizontalDis = false;
        FollowMoveObj.instance.ClearHover();
        isDead = false;
        deadTime = 0f;
        curFricSection = 1;//左中右3部分，中的位置是1！！

        // With roadWidth 0.5 the boundaries are 0.5, 0.25, 0, -0.25 and -0.5; Add throws if Clear
        // has not emptied the dictionary since the last run.
        limitDic.Add(HorizontalLimitType.RightMid, roadWidth);
        limitDic.Add(HorizontalLimitType.CenterRight, 0.5f * roadWidth);
        limitDic.Add(HorizontalLimitType.CenterMid, 0);
        limitDic.Add(HorizontalLimitType.CenterLeft, -0.5f * roadWidth);
        limitDic.Add(HorizontalLimitType.LeftMid, -roadWidth);
    }
    private float GetSectionDis(int index)
    {
        // Length along the section: the straight length, or for an arc the radius times the angle
        // in radians; the origin node gives 0.
        float dis = 0;
        RoadSection section = roadSectionList[index];
        if (section.type == RoadSectionType.Straight)
        {
            dis = section.length;
        }
        else
        {
            dis = section.curveDeg * Mathf.Deg2Rad * section.curveRadius;
        }
        return dis;
    }

    void Start()
    {
        labelStyle.normal.background = null;    //这是设置背景填充的
        labelStyle.normal.textColor = new Color(0, 0, 0); //设置字体颜色的
        labelStyle.fontSize = 30;       //字体大小
        // Remembers where the car sits in the scene before any run.
        carOrginPos = moveObj.transform.position;
    }

    /// <summary>
    /// 游戏初始化
    /// </summary>
    public void Init()
    {
        // Rebuilds the track and sets touchRestart, so outside the tutorial the next tap (or Up/W)
        // calls Restart.
        touchRestart = true;
        Clear();
        InitRoad();
        if (Play2SelectNode._txtName == "1")
        {
            // The tutorial runs only on level "1", and only when there is no saved entry or the
            // entry is not marked finished.
            if (!(ModuleLocalData.Instance.GetPlayData[Play2Index].ContainsKey("1")) || ModuleLocalData.Instance.GetPlayData[Play2Index]["1"].IsFinishTutorial == 0)
            {
                isTutorialStep = true;
                StartCoroutine(DelaySetGuidParam());
            }
        }
        // Closes the level selection node.
        Play2UIPage.Instance.transform.GetComponentInChildren<Play2SelectNode>(true).Close(false);
    }
    /// <summary>
    /// 延迟初始化引导参数
    /// </summary>
    /// <returns></returns>
    IEnumerator DelaySetGuidParam()
    {
        // Short wait before the first guide is shown.
        yield return new WaitForSeconds(0.1f);
        Miroza.Tutorial.TutorialManager.Instance.StartTutorial("App/Game_P2_1", null);

    }
    public float CurRunSpeed
    {
        get
        {
            return curSpeed;
        }
    }
    public string GetPassPercent()
    {
        // Progress is distance covered over total track length, capped at 99 so it never reads
        // 100: 3.2 of 4.0 gives "80%".
        float passP = allDistance / inhertDistance;
        passP = passP * 100;
        passP = Mathf.Clamp(passP, 0, 99);
        return passP.ToString("f0") + "%";
    }
    /// <summary>
    /// Str:分:秒:毫秒
    /// </summary>
    /// <param name="timeVal"></param>
    /// <returns></returns>
    public static string ParseTimeToStr(Float timeVal)
    {
        // Rounds to hundredths and formats as minutes:seconds:hundredths, so 75.456 becomes 75.46
        // and "01:15:46". The fraction comes from an invariant-culture string, so the '.' search
        // works in any locale.
        float time = Mathf.Round(timeVal.ToFloat() * 100f) / 100f;
        int minLength = (int)(time / 60f);
        int sec = (int)(time % 60f);
        string msec = time.ToString("f2", System.Globalization.CultureInfo.InvariantCulture);
        if (msec.IndexOf(".") != -1)
        {
            msec = msec.Substring(msec.IndexOf(".") + 1);
        }
        return minLength.ToString("00") + ":" + sec.ToString("00") + ":" + int.Parse(msec).ToString("00");
    }
    public Float GetUseTimef()
    {
        return new Float(goTime);
    }
    public Float GetShowDistance()
    {
        // The displayed distance is five times the track units, and the tutorial thresholds use
        // this scale.
        return new Float(allDistance * 5f);
    }
    /// <summary>
    /// 延迟第一次教学
    /// </summary>
    /// <returns></returns>
    IEnumerator DelayFirstTutorialStep()
    {
        // Step 1 is set only after a short wait, so starting the run takes a second tap after the
        // one that left step 0.
        yield return new WaitForSeconds(0.1f);
        _tutorialStep = 1;
    }
    /// <summary>
    /// 延迟一些教学步数
    /// </summary>
    /// <returns></returns>
    IEnumerator DelayTutorialStep()
    {
        // After the last scripted left move, pauses the run and shows the final guide, which waits
        // for one more tap at step 8.
        yield return new WaitForSeconds(1.4f);
        _tutorialStep = 8;
        Miroza.Tutorial.TutorialManager.Instance.StartTutorial("App/Game_P2_5", null);
        beginRun = false;
    }

    IEnumerator DelayReShowGuide(string param)
    {
        // Waits to the end of the frame before showing the guide again.
        yield return new WaitForEndOfFrame();
        Miroza.Tutorial.TutorialManager.Instance.StartTutorial(param, null);
    }

    bool IsInTorlerance(Vector2 newPos, Vector2 oldPos)
    {
        // A release counts as a tap only within 15 pixels of its press: an offset of (10, 10) has
        // a squared length of 200, below 225.
        return (newPos - oldPos).sqrMagnitude < 15 * 15;
    }

    void Update()
    {
        // Tutorial script: one tap arms it and a second one restarts. The run then halts near
        // shown distances 16.5, 60 and 104 and resumes only after a tap on the required half of
        // the screen (right, then left, then left). A tap on the wrong half shows the guide again.
        // Moves go through SpecialRight and SpecialLeft because LeftOp and RightOp ignore input
        // during the tutorial.
        if (isTutorialStep)
        {
            Vector2 pos = InputUtils.GetTouchPosition(0);
            if (InputUtils.OnPressed(0))
            {
                lastInputPos = pos;
            }

            if (touchRestart && InputUtils.OnReleased(0) && IsInTorlerance(pos, lastInputPos))
            {
                if (_tutorialStep == 1)
                {
                    Restart();
                    _tutorialStep = 2;
                }
                else if (_tutorialStep == 0)
                {
                    _tutorialStep = 10;
                    StartCoroutine(DelayFirstTutorialStep());
                }
            }
            // Each window is entered only once, because the run halts inside it and the step moves
            // on.
            if (GetShowDistance() >= 16.5f && GetShowDistance() <= 17f && _tutorialStep == 2)
            {
                beginRun = false;
                _tutorialStep = 3;
                //state:2
                Miroza.Tutorial.TutorialManager.Instance.StartTutorial("App/Game_P2_2", null);
            }
            if (_tutorialStep == 3 && InputUtils.OnReleased(0) && IsInTorlerance(pos, lastInputPos))
            {
                if (pos.x > Screen.width * 0.5f)
                {
                    beginRun = true;
                    _tutorialStep = 4;
                    SpecialRight();
                }
                else
                {
                    StartCoroutine(DelayReShowGuide("App/Game_P2_2"));
                }
            }
            if (GetShowDistance() >= 60f && GetShowDistance() <= 61f && _tutorialStep == 4)
            {
                beginRun = false;
                _tutorialStep = 5;
                //state:3
                Miroza.Tutorial.TutorialManager.Instance.StartTutorial("App/Game_P2_3", null);
            }
            if (_tutorialStep == 5 && InputUtils.OnReleased(0) && IsInTorlerance(pos, lastInputPos))
            {
                if (pos.x < Screen.width * 0.5f)
                {
                    beginRun = true;
                    _tutorialStep = 6;
                    SpecialLeft();
                }
                else
                {
                    StartCoroutine(DelayReShowGuide("App/Game_P2_3"));
                }
            }
            if (GetShowDistance() >= 104f && GetShowDistance() <= 105f && _tutorialStep == 6)
            {
                beginRun = false;
                _tutorialStep = 7;
                //state:4
                Miroza.Tutorial.TutorialManager.Instance.StartTutorial("App/Game_P2_4", null);
            }
            if (_tutorialStep == 7 && InputUtils.OnReleased(0) && IsInTorlerance(pos, lastInputPos))
            {
                if (pos.x < Screen.width * 0.5f)
                {
                    beginRun = true;
                    SpecialLeft();
                    _tutorialStep = 10;
                    //1.4秒之后
                    StartCoroutine(DelayTutorialStep());
                }
                else
                {
                    StartCoroutine(DelayReShowGuide("App/Game_P2_4"));
                }
            }
            if (_tutorialStep == 8 && InputUtils.OnReleased(0) && IsInTorlerance(pos, lastInputPos))
            {
                beginRun = true;
                _tutorialStep = 9;
                isTutorialStep = false;
            }
        }
        else
        {
            // Outside the tutorial, before a run a release that is not on UI restarts. && binds
            // tighter than ||, so Up or W restarts even over UI. During a run, a press on the left
            // or right half of the screen queues a lane change.
            if (touchRestart)
            {
                //单点离开
                if (InputUtils.OnReleased(0) && !IsClkUI() || Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.W))
                {
                    Restart();
                }
            }
            else
            {
                if (InputUtils.OnPressed(0))
                {
                    if (InputUtils.GetTouchPosition(0).x < Screen.width * 0.5f)
                    {
                        LeftOp();
                    }
                    else
                    {
                        RightOp();
                    }
                }
            }
            //键盘模拟操作
            if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A))
            {
                // Keys queue lane changes in every state, and LeftOp and RightOp still apply the
                // canOp gate.
                LeftOp();
            }
            if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D))
            {
                RightOp();
            }
        }
        // The press position is cleared after every release, so an old press cannot make a later
        // release look like a tap.
        if (InputUtils.OnReleased(0))
        {
            lastInputPos = Vector2.zero;
        }
    }
    /// <summary>
    /// 判断是否点击UI
    /// </summary>
    /// <returns>The clk U.</returns>
    bool IsClkUI()
    {
        // A touch counts as a UI hit if a UI object is selected, if the PageManager canvas
        // raycaster hits anything at the touch position, or if any prompt is open under
        // PromptManager.
        bool isClkUI = false;
        if (UnityEngine.EventSystems.EventSystem.current != null)
        {
            isClkUI = (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject != null);
            if (!isClkUI)
            {
                PointerEventData pData = new PointerEventData(UnityEngine.EventSystems.EventSystem.current);
                pData.position = InputUtils.GetTouchPosition(0);
                var canvas = Miroza.UI.PageManager.Instance.GetComponent<Canvas>();
                var raycaster = canvas.gameObject.GetComponent<GraphicRaycaster>();
                List<RaycastResult> result = new List<RaycastResult>();
                raycaster.Raycast(pData, result);
                isClkUI = (result.Count > 0);
            }
        }
        if (!isClkUI && PromptManager.Instance.transform.childCount > 0)
        {
            isClkUI = true;
        }
        return isClkUI;

    }
    public void LeftOp()
    {
        // Ignored while the tutorial runs or while canOp is false.
        if (!isTutorialStep && canOp)
            horizontalOpList.Add(HorizontalMoveDirect.Left);
    }
    public void RightOp()
    {
        if (!isTutorialStep && canOp)
            horizontalOpList.Add(HorizontalMoveDirect.Right);
    }
    void SpecialLeft()
    {
        // Queues the move with no gate, for the tutorial's scripted moves.
        horizontalOpList.Add(HorizontalMoveDirect.Left);
    }
    void SpecialRight()
    {
        horizontalOpList.Add(HorizontalMoveDirect.Right);
    }
    IEnumerator DelayRestart()
    {
        // Resets the run, shows the countdown and waits delaySec before starting. While it waits,
        // FixedUpdate slides the car from its origin toward section 1 because movingToStart is
        // set.
        if (eulerObj != null)
        {
            Destroy(eulerObj);
        }
        AudioManager.Instance.PlaySfx("Voice_Forward",false,true);
        beginRun = false;
        canOp = false;
        movingToStart = true;
        beginTime = 0f;

        allDistance = 0;
        curSpeed = 0;
        goTime = 0f;
        curDis = 0;

        secIndex = 1;

        // Stops any tween still moving the car, such as the goal glide started in Done.
        moveObj.transform.DOKill();
        moveObj.transform.position = carOrginPos;
        // A 90° yaw faces world +x, the travel direction of section 1 before its roll.
        moveObj.transform.rotation = Quaternion.Euler(0, 90, 0);
        Play2UIShowInfoNode.Instance.BeginCountDown(delaySec);
        FollowMoveObj.instance.SetBeginInfo(moveObj.transform);
        var uiOp = FindObjectOfType<Play2UIOperateNode>();
        if (uiOp != null)
        {
            // The fades start after a third of the delay and last the remaining two thirds: with
            // 1.5 s they run from 0.5 s to 1.5 s.
            FindObjectOfType<Play2UIShowInfoNode>().countDownObj.GetComponent<Image>().DOFade(0, delaySec * 2 / 3f).SetEase(Ease.Linear).SetDelay(delaySec / 3f);
            uiOp.leftOpBtn.GetComponent<Image>().DOFade(0, delaySec * 2 / 3f).SetEase(Ease.Linear).SetDelay(delaySec / 3f);
            uiOp.rightOpBtn.GetComponent<Image>().DOFade(0, delaySec * 2 / 3f).SetEase(Ease.Linear).SetDelay(delaySec / 3f);
        }

        yield return new WaitForSeconds(delaySec);
        // The helper and the lateral state are created before beginRun is set, so the run branch
        // of FixedUpdate finds eulerObj ready.
        eulerObj = new GameObject();
        eulerObj.name = "eulerObj";

        InitHorizontalParams();
        FollowMoveObj.instance.SetMoveStdInfo(eulerObj.transform);
        beginRun = true;
        curSpeed = initSpeed;
        movingToStart = false;
    }
    public void Restart()
    {
        // runTime is set here, so the FixedUpdate step is zero until the first restart.
        // StopAllCoroutines cancels a pending restart and any tutorial delays before a new
        // countdown starts, and clearing touchRestart makes taps steer from now on.
        TipBallSpeak();
        runTime = Time.fixedDeltaTime;
        StopAllCoroutines();
        StartCoroutine(DelayRestart());
        touchRestart = false;//第一次强制延时，因为Open存在0.18秒延时；
    }
    /// <summary>
    /// 计算当前点在路面上的长度
    /// </summary>
    /// <returns>The current distance by position.</returns>
    /// <param name="position">Position.</param>
    float GetCurDisByPos(Vector3 position, int sectionIndex)
    {
        //需要封装路面以统一支持3个维度
        float real = 0;
        // Arc length from the section start to a world position. On arcs it is the angle between
        // the center-to-point direction and the center-to-start direction (-conCenter) times the
        // radius; on a straight it is the local x.
        Vector3 relaPos = Vector3.zero;
        string roadType = roadSectionList[sectionIndex].type.ToString();
        if (roadType.Contains("Convex"))
        {
            relaPos = roadSectionList[sectionIndex].relaGo.transform.InverseTransformPoint(position);
            relaPos.z = 0;
            relaPos = relaPos - new Vector3(roadSectionList[sectionIndex].conCenter.x, roadSectionList[sectionIndex].conCenter.y, 0);
            Vector3 dec = relaPos.normalized;
            real = Mathf.Acos(Vector3.Dot(dec, -roadSectionList[sectionIndex].conCenter.normalized)) * roadSectionList[sectionIndex].curveRadius;
        }
        else if (roadType.Contains("Concave"))
        {
            relaPos = roadSectionList[sectionIndex].relaGo.transform.InverseTransformPoint(position);
            relaPos.z = 0;
            relaPos -= roadSectionList[sectionIndex].conCenter;
            Vector3 dec = relaPos.normalized;
            real = Mathf.Acos(Vector3.Dot(dec, -roadSectionList[sectionIndex].conCenter.normalized)) * roadSectionList[sectionIndex].curveRadius;
        }
        else if (roadType.Contains("CurveLeft"))
        {
            relaPos = roadSectionList[sectionIndex].relaGo.transform.InverseTransformPoint(position);
            relaPos -= roadSectionList[sectionIndex].conCenter;
            Vector3 dec = relaPos.normalized;
            real = Mathf.Acos(Vector3.Dot(dec, -roadSectionList[sectionIndex].conCenter.normalized)) * roadSectionList[sectionIndex].curveRadius;
        }
        else if (roadType.Contains("CurveRight"))
        {
            relaPos = roadSectionList[sectionIndex].relaGo.transform.InverseTransformPoint(position);
            relaPos -= roadSectionList[sectionIndex].conCenter;
            Vector3 dec = relaPos.normalized;
            real = Mathf.Acos(Vector3.Dot(dec, -roadSectionList[sectionIndex].conCenter.normalized)) * roadSectionList[sectionIndex].curveRadius;
        }
        else if (roadType.Contains("Straight"))
        {
            relaPos = roadSectionList[sectionIndex].relaGo.transform.InverseTransformPoint(position);
            real = relaPos.x;
        }
        return real;
    }
    float GetHorizontalDisByPos(Vector3 position, int sectionIndex)
    {
        //需要封装路面以统一支持3个维度
        float real = 0;
        // Sideways offset of a world position in the same sense as horizontalDis: -z in local
        // space on straights and vertical arcs, and on curves the distance from the arc center
        // measured against the radius.
        Vector3 relaPos = Vector3.zero;
        string roadType = roadSectionList[sectionIndex].type.ToString();
        if (roadType.Contains("Convex"))
        {
            relaPos = roadSectionList[sectionIndex].relaGo.transform.InverseTransformPoint(position);
            real = -relaPos.z;
        }
        else if (roadType.Contains("Concave"))
        {
            relaPos = roadSectionList[sectionIndex].relaGo.transform.InverseTransformPoint(position);
            real = -relaPos.z;
        }
        else if (roadType.Contains("CurveLeft"))
        {
            relaPos = roadSectionList[sectionIndex].relaGo.transform.InverseTransformPoint(position);
            real = (relaPos - roadSectionList[sectionIndex].conCenter).magnitude - roadSectionList[sectionIndex].curveRadius;
        }
        else if (roadType.Contains("CurveRight"))
        {
            relaPos = roadSectionList[sectionIndex].relaGo.transform.InverseTransformPoint(position);
            real = roadSectionList[sectionIndex].curveRadius - (relaPos - roadSectionList[sectionIndex].conCenter).magnitude;
        }
        else if (roadType.Contains("Straight"))
        {
            relaPos = roadSectionList[sectionIndex].relaGo.transform.InverseTransformPoint(position);
            real = -relaPos.z;
        }
        return real;
    }
    /// <summary>
    /// 通过弧度获得特定路段上的位置与朝向
    /// </summary>
    /// <returns>The position and rot by section rad.</returns>
    /// <param name="rad">Rad.</param>
    /// <param name="roadSection">Road section.</param>
    PosAndRot GetPosAndRotBySectionRad(float rad, RoadSection roadSection)
    {
        // Returns a centerline point, its orientation and the travel direction for arc angle rad;
        // on straights rad is the distance along local x. The extra 90° yaw about the section's up
        // turns the object's forward onto the section's local x, so eulerObj's local x runs along
        // the section's -z, the positive side of horizontalDis.
        PosAndRot inf = new PosAndRot();
        string roadType = roadSection.type.ToString();
        if (roadType.Contains("Convex"))
        {
            inf.pos = roadSection.relaGo.transform.TransformPoint(
                new Vector3(Mathf.Sin(rad), 1 - Mathf.Cos(rad), 0) * roadSection.curveRadius);
            inf.rot = Quaternion.AngleAxis(rad * Mathf.Rad2Deg, roadSection.relaGo.transform.forward) * Quaternion.AngleAxis(90, roadSection.relaGo.transform.up) * roadSection.relaGo.transform.rotation;
            inf.forward = Quaternion.AngleAxis(rad * Mathf.Rad2Deg, roadSection.relaGo.transform.forward) * roadSection.relaGo.transform.right;
        }
        else if (roadType.Contains("Concave"))
        {
            inf.pos = roadSection.relaGo.transform.TransformPoint(
                new Vector3(Mathf.Sin(rad), (Mathf.Cos(rad) - 1f), 0) * roadSection.curveRadius);
            inf.rot = Quaternion.AngleAxis(-rad * Mathf.Rad2Deg, roadSection.relaGo.transform.forward) * Quaternion.AngleAxis(90, roadSection.relaGo.transform.up) * roadSection.relaGo.transform.rotation;
            inf.forward = Quaternion.AngleAxis(-rad * Mathf.Rad2Deg, roadSection.relaGo.transform.forward) * roadSection.relaGo.transform.right;
        }
        else if (roadType.Contains("CurveLeft"))
        {
            float dx = roadSection.curveRadius * Mathf.Sin(rad);
            float dz = roadSection.curveRadius - roadSection.curveRadius * Mathf.Cos(rad);
            inf.pos = roadSection.relaGo.transform.TransformPoint(dx, 0, dz);
            inf.rot = Quaternion.AngleAxis(90f - rad * Mathf.Rad2Deg, roadSection.relaGo.transform.up) * roadSection.relaGo.transform.rotation;
            inf.forward = Quaternion.AngleAxis(-rad * Mathf.Rad2Deg, roadSection.relaGo.transform.up) * roadSection.relaGo.transform.right;
        }
        else if (roadType.Contains("CurveRight"))
        {
            float dx = roadSection.curveRadius * Mathf.Sin(rad);
            float dz = roadSection.curveRadius * Mathf.Cos(rad) - roadSection.curveRadius;
            inf.pos = roadSection.relaGo.transform.TransformPoint(dx, 0, dz);
            //旋转
            inf.rot = Quaternion.AngleAxis(90 + rad * Mathf.Rad2Deg, roadSection.relaGo.transform.up) * roadSection.relaGo.transform.rotation;
            inf.forward = Quaternion.AngleAxis(rad * Mathf.Rad2Deg, roadSection.relaGo.transform.up) * roadSection.relaGo.transform.right;
        }
        else if (roadType.Contains("Straight"))
        {
            inf.pos = roadSection.relaGo.transform.TransformPoint(rad, 0, 0);
            //旋转
            inf.rot = Quaternion.AngleAxis(90, roadSection.relaGo.transform.up) * roadSection.relaGo.transform.rotation;
            inf.forward = roadSection.relaGo.transform.right;
        }

        return inf;
    }

    PosAndRot GetPosAndRotBySectionDis(float dis, int sectionIndex)
    {
        // Converts a distance into the argument of GetPosAndRotBySectionRad: arcs multiply it by
        // radPerDis, so 0.5 on radius 1.25 gives 0.4 rad (about 22.9°), while straights pass the
        // distance as it is.
        RoadSection section = roadSectionList[sectionIndex];
        string roadType = section.type.ToString();
        float radVal = 0;
        if (roadType.Contains("Convex"))
        {
            radVal = dis * section.radPerDis;
        }
        else if (roadType.Contains("Concave"))
        {
            radVal = dis * section.radPerDis;
        }
        else if (roadType.Contains("CurveLeft"))
        {
            radVal = dis * section.radPerDis;
        }
        else if (roadType.Contains("CurveRight"))
        {
            radVal = dis * section.radPerDis;
        }
        else if (roadType.Contains("Straight"))
        {
            radVal = dis;
        }

        return GetPosAndRotBySectionRad(radVal, section);
    }

    /// <summary>
    /// 当前时间下的移动距离
    /// </summary>
    /// <returns>The distance.</returns>
    /// <param name="speed">Speed.</param>
    /// <param name="a">The acceleration.</param>
    /// <param name="t">T.</param>
    float AppendDistance(float speed, float a, float t)
    {
        //v0t + 1/2at^2
        return speed * t + 0.5f * a * Mathf.Pow(t, 2);
    }
    /// <summary>
    /// 计算自由落体转弯公式
    /// </summary>
    /// <returns>The free run.</returns>
    /// <param name="pos">Position.</param>
    /// <param name="direct">Direct.</param>
    /// <param name="speed">Speed.</param>
    /// <param name="t">T.</param>
    Vector3 CalculateFreeRun(Vector3 pos, Vector3 direct, float speed, float t)
    {
        // Ballistic position t seconds after pos: after death gravity is scaled to 30 percent,
        // otherwise hoverGravity is used. Starting at rest with gravity 10, the drop after 1 s is
        // 0.5 × 3 × 1 = 1.5.
        float concreteG = isDead ? gravity * 0.3f : hoverGravity;
        return pos + direct.normalized * speed * t + 0.5f * Vector3.down * concreteG * Mathf.Pow(t, 2);
    }
    /// <summary>
    /// 获得特定距离（dis）的所用时间
    /// </summary>
    /// <returns>The use time.</returns>
    /// <param name="speed">Speed.</param>
    /// <param name="a">The acceleration.</param>
    /// <param name="useDis">Use dis.</param>
    float GetUseTime(float speed, float a, float useDis)
    {
        // Solves d = v t + a t²/2 for t: with v 2, a 1 and d 1.5 it gives √7 - 2 ≈ 0.646 s. Zero
        // acceleration divides distance by speed. A deceleration that cannot cover d takes the
        // root of a negative number and yields NaN, but CalculateMockFlyMove calls this only once
        // the step is known to reach d.
        return (a == 0) ? (useDis / speed) : (Mathf.Sqrt(2 * a * useDis + speed * speed) - speed) / a;
    }
    /// <summary>
    /// orginDir,targetDir之间夹角的余弦值
    /// </summary>
    /// <returns>The angle component value.</returns>
    /// <param name="orginDir">Orgin dir.</param>
    /// <param name="targetDir">Target dir.</param>
    /// <param name="orginVal">Orgin value.</param>
    float GetAngleComponentVal(Vector3 orginDir, Vector3 targetDir, float orginVal, bool isAbs)
    {
        // Component of orginVal along targetDir, the cosine of the angle times the value: down
        // against a forward sloping 30° downhill (y = -0.5) gives 0.5 × gravity 10 = 5. isAbs
        // drops the sign.
        float convDir = Vector3.Dot(orginDir.normalized, targetDir.normalized) * orginVal;
        if (isAbs)
        {
            convDir = Mathf.Abs(convDir);
        }
        return convDir;
    }
    /// <summary>
    /// 脱离底面计算
    /// </summary>
    /// <param name="t">T.</param>
    void CalculateDead(float t)
    {
        // Falls from lastPos using the time since death; after 1.6 s the run ends and the failure
        // result opens.
        deadTime += t;
        Vector3 pos = CalculateFreeRun(lastPos, lastDir, lastSpeed, deadTime);
        SetMoveObjPos(pos);
        if (deadTime > 1.6f)
        {
            beginRun = false;
            isDead = false;
            Play2ResultNode.Instance.ShowResult(false, GetOrginRecord());
        }
    }
    /// <summary>
    /// 死亡记录
    /// </summary>
    /// <param name="pos">Position.</param>
    void SetDeadVal(Vector3 pos)
    {
        // Starts the fall from the given position, heading down at zero speed. eulerObj is
        // destroyed and camera following is cut, so the car falls free while its model rolls 90°
        // over one second.
        beginRun = false;
        isDead = true;
        lastPos = pos;
        lastDir = Vector3.down;
        lastSpeed = 0;
        deadTime = 0f;
        Destroy(eulerObj);
        ClearEffect();
        FollowMoveObj.instance.SetBeginInfo(null);
        moveObj.transform.GetChild(0).DORotate(new Vector3(0, 90, 90), 1f).SetEase(Ease.Linear);
    }
    void ClearLastRoadCollider(int index)
    {
        // Removes every MeshCollider under the track, whatever index is passed.
        MeshCollider[] mcs = transform.GetComponentsInChildren<MeshCollider>();
        foreach (MeshCollider mc in mcs)
        {
            Destroy(mc);
        }
    }

    void CalculateMockFlyMove(float nextDis, float secDis, float a, float t)
    {
        // Moves the car one step along the track. If the step reaches past the section end, the
        // time to the end is computed, speed and distance are advanced to the end, and the
        // leftover time is spent in the next section through NoHoverNextSec. Otherwise the car
        // moves within the section and its speed is clamped to minSpeed..maxSpeed.
        PosAndRot prInfo = new PosAndRot();
        float height = 0;
        if (nextDis > secDis)
        {
            // With curSpeed 2, a 1 and 1.5 left, the end is reached after about 0.646 s of the
            // step.
            float secTime = GetUseTime(curSpeed, a, secDis - curDis);
            prInfo = GetPosAndRotBySectionDis(secDis, secIndex);
            curSpeed += a * secTime;
            allDistance += secDis - curDis;

            prInfo = NoHoverNextSec(prInfo, t - secTime);

        }
        else
        {
            prInfo = GetPosAndRotBySectionDis(nextDis, secIndex);
            curSpeed += a * t;
            curSpeed = Mathf.Clamp(curSpeed, minSpeed, maxSpeed);
            allDistance += nextDis - curDis;
            curDis = nextDis;
            //判断是否掉水里
            if (roadSectionList[secIndex].roadSurface[curFricSection] == GroundSelType.Water)
            {
                // Entering a water lane ends the run at the car's current position, and returning
                // skips the positioning below.
                SetDeadVal(moveObj.transform.position);
                return;
            }
        }
        // The helper sits on the centerline with the track's orientation, and the car is then
        // offset sideways in its frame.
        eulerObj.transform.position = prInfo.pos;
        eulerObj.transform.rotation = prInfo.rot;
        //位置设置后，启动前向力检测，只有在前方力大于某个值得情况下才可以启动；在升坡时Down得力为负数，平面时为0，下坡时汉正数；
        FollowMoveObj.instance.SetMoveDirAndSpeed(prInfo.forward.y > 0, curSpeed);
        //垂直偏移
        SetMoveObjPos(eulerObj.transform.TransformPoint(horizontalDis, height, 0));
        // Blends 20 percent toward the track orientation each step, smoothing the heading changes
        // at section joins.
        moveObj.transform.rotation = Quaternion.Lerp(moveObj.transform.rotation, prInfo.rot, 0.2f);

    }
    void ClearMockFly()
    {
        // With mockFlyStdTime 0.2 the scale is 5 per second.
        mockFly = false;
        mockFlyTimer = 0f;
        mockFlyStdScale = 1f / mockFlyStdTime;
    }
    /// <summary>
    /// 下坡状态时的浮空计算
    /// </summary>
    /// <param name="t">T.</param>
    float CalculateMockHover(float t)
    {
        // Parabolic hover offset that starts at mockFlyHeight and reaches zero at half of
        // mockFlyStdTime; the timer resets once it passes the full time, and 0 is returned while
        // mockFly is off.
        float res = 0;
        if (mockFly)
        {
            mockFlyTimer += t;
            if (mockFlyTimer > mockFlyStdTime)
            {
                ClearMockFly();
            }
            res = 1 - Mathf.Pow(mockFlyTimer * mockFlyStdScale * 2, 2);
            res *= mockFlyHeight;
        }
        return res;
    }
    PosAndRot NoHoverNextSec(PosAndRot par, float oddTime)
    {
        // Moves the car into the next section using the time left over from the step.
        secIndex += 1;
        // Every MeshCollider under the track is removed as soon as the car enters a new section.
        ClearLastRoadCollider(secIndex);
        // Past the last section, the index goes back to the last valid one and the run succeeds.
        if (secIndex > roadSectionList.Count - 1)
        {
            beginRun = false;
            secIndex -= 1;
            SuccessDone();
        }
        else
        {
            float a = 0;//当前区段加速度
            Vector3 orginForward = par.forward;
            // Start of the new section. Its acceleration, computed just below, is gravity's
            // component along the new forward minus lane friction times gravity, so level ground
            // with friction 0.1 gives -1.
            par = GetPosAndRotBySectionDis(0, secIndex);
            //计算当前区段加速度
            a = GetAngleComponentVal(Vector3.down, par.forward, gravity, false) - roadSectionList[secIndex].friction[curFricSection] * gravity;
            // Speed is projected onto the new direction. Sections join with matching headings, so
            // the factor is normally near 1, and the absolute value keeps the speed non-negative.
            curSpeed = GetAngleComponentVal(orginForward, par.forward, curSpeed, true);
            // curDis is replaced rather than added to, because distance is now measured from the
            // new section's start.
            curDis = AppendDistance(curSpeed, a, oddTime);
            allDistance += curDis;
            par = GetPosAndRotBySectionDis(curDis, secIndex);

            curSpeed += a * oddTime;
            // The clamp keeps speed within minSpeed..maxSpeed after the leftover time.
            curSpeed = Mathf.Clamp(curSpeed, minSpeed, maxSpeed);

            // A water lane at the entry starts the fall; otherwise surface effects update for the
            // new section.
            if (roadSectionList[secIndex].roadSurface[curFricSection] == GroundSelType.Water)
            {

                SetDeadVal(moveObj.transform.position);
            }
            else
            {
                ChangeEffect(secIndex);
            }
        }
        return par;
    }
    void FixedUpdate()
    {
        // Each physics step runs one branch, in priority order: the countdown slide, the fall
        // after death, the live run, and otherwise holding the car on eulerObj.
        if (movingToStart)
        {
            beginTime += runTime;
            // Slerps from the original position toward section 1's start over delaySec, with
            // beginTime / delaySec as the fraction.
            moveObj.transform.position = Vector3.Slerp(carOrginPos, roadSectionList[1].relaGo.transform.position, beginTime / delaySec);
            if (beginTime > delaySec)
            {
                movingToStart = false;
            }
        }
        else if (isDead)
        {
            CalculateDead(runTime);
        }
        else if (beginRun)
        {
            if (eulerObj == null)
            {
                return;
            }
            // The lateral state is updated first, so curFricSection matches the car before
            // friction is looked up.
            CheckInputAndMove();
            HorizontalMoveUpdate();
            float d = 0;
            float thisDis = GetSectionDis(secIndex);//当前区段；
            // Along-track acceleration from gravity's component along eulerObj's forward: a 10°
            // uphill (forward y ≈ 0.174) gives about -1.74 before friction.
            float a = GetAngleComponentVal(Vector3.down, eulerObj.transform.forward, gravity, false);
            a -= roadSectionList[secIndex].friction[curFricSection] * gravity;

            // The run fails when the car has no speed and nothing pulls it forward. Each running
            // step clamps speed to at least minSpeed, so with a positive minSpeed and initSpeed
            // this branch is not reached.
            if (curSpeed > 0 || (curSpeed == 0 && a > 0))
            {
                d = curDis + AppendDistance(curSpeed, a, runTime);
            }
            else
            {
                FailDone();
                return;
            }
            // goTime counts only the steps after which the run is still going.
            CalculateMockFlyMove(d, thisDis, a, runTime);
            if (beginRun)
            {
                goTime += runTime;
            }
        }
        else if (eulerObj != null)
        {
            // When the run is paused but eulerObj remains, as at a tutorial stop, the car is held
            // on the helper at its lateral offset.
            SetMoveObjPos(eulerObj.transform.TransformPoint(horizontalDis, 0, 0));
            moveObj.transform.rotation = eulerObj.transform.rotation;
        }
    }
    /// <summary>
    /// 成功公式
    /// </summary>
    void SuccessDone()
    {
        // Saves a record only when the tutorial has reached step 9, as "mm:ss:cc||distance" under
        // level key "1", and then hands the car to the camera's end view.
        Done(true);
        if (_tutorialStep == 9)
        {
            ModuleLocalData.Instance.UpdatePlayData(Play2Index, "1", 0, ParseTimeToStr(new Float(goTime)) + "||" + GetShowDistance().ToString("F0"), true, 1);
        }
        FollowMoveObj.instance.SetEndObj(moveObj.transform);
    }
    /// <summary>
    /// 失败公式
    /// </summary>
    void FailDone()
    {
        Done(false);
    }

    void Done(bool isSuccess)
    {
        // The voice line plays for both outcomes. eulerObj is destroyed first, so FixedUpdate
        // stops placing the car.
        AudioManager.Instance.PlaySfx("Voice_Yeah",false,true);
        Destroy(eulerObj);
        beginRun = false;

        ClearEffect();
        if (isSuccess)
        {
            // Glides 1.5 units along the goal's right over 1.5 / curSpeed + 0.2 seconds (0.7 s at
            // speed 3) while the pitch levels over a fifth of that time, and the result opens 1.5
            // s after the glide. The record is read here, before SuccessDone saves, so it is the
            // stored value from before this run.
            float dis = 1.5f;
            float time = dis / curSpeed + 0.2f;
            string orginRecord = GetOrginRecord();
            //还原跑道后，

            moveObj.transform.DOMove(moveObj.transform.position + endObj.transform.right.normalized * dis, time, false).SetEase(Ease.OutSine)
            .OnComplete(() =>
            {
                StartCoroutine(DelayShowResult(1.5f, orginRecord));
            });
            Vector3 vf = moveObj.transform.eulerAngles;
            vf.x = 0;
            moveObj.transform.DORotate(vf, time * 0.2f).SetEase(Ease.OutSine);
        }
        else
        {
            //进入结果场景
            Play2ResultNode.Instance.ShowResult(false, GetOrginRecord());
        }
        // Cleared only after the glide time, which divides by it, has been computed.
        curSpeed = 0;
    }

    string GetOrginRecord()
    {
        // Time part of the stored record for the current level, the text before "||", or empty
        // when the level has no entry.
        string orginRecord = string.Empty;
        if (ModuleLocalData.Instance.GetPlayData[Play2Index].ContainsKey(Play2SelectNode._txtName))
        {
            string[] recordParts = ModuleLocalData.Instance.GetPlayData[Play2Index][Play2SelectNode._txtName].RecordData.Split(new string[] { "||" }, System.StringSplitOptions.None);
            orginRecord = recordParts[0];
        }
        return orginRecord;
    }

    IEnumerator DelayShowResult(float sec = 0.8f, string orginRecord = "")
    {
        yield return new WaitForSeconds(sec);
        Play2ResultNode.Instance.ShowResult(true, orginRecord);
    }

    void SetMoveObjPos(Vector3 pos)
    {
        moveObj.transform.position = pos;
    }
    /// <summary>
    /// 读取关卡文件
    /// </summary>
    /// <returns>The road in txt.</returns>
    /// <param name="path">Path.</param>
    public string ReadRoadInTxt(string path)
    {
        TextAsset data = ResourceLoadUtils.Load<TextAsset>(path, false);
        return data.text;
    }
    /// <summary>
    /// 各级失败提示
    /// </summary>
    void TipBallSpeak()
    {
        // Shows one of TipBallSpeakTutorialRange dialogs at random. Random.Range's int upper bound
        // is exclusive, so a range of 3 gives 1, 2 or 3, and zero shows none.
        if (!TipBallSpeakTutorialRange.Equals(0))
        {
            int index = UnityEngine.Random.Range(0, TipBallSpeakTutorialRange) + 1;
            Miroza.Tutorial.TutorialManager.Instance.StartTutorial("Play2/Dialog_" + index, null);
        }
    }
    public int TipBallSpeakTutorialRange;
    [TextArea]
    public string dataExplains = "Assets/data/road.txt记录\n数据以;隔开\n每条数据以,分割，第一个是类型\n0为直线，1为右弯道30_2，2为右15_4，\n3为左30_2，4为左15_4，5为凸30_2，6为凸15_4，\n7为凹30_2，8为凹_15_4，9为凸60_0.5第二个是与之前的倾斜度\n第三个是地面类型，依次从左到右（与原设定相反，代码内做了处理），以|分割\n如0,15,0|1|2;1,0,1|2|3";

    /// <summary>
    /// One centerline sample: the position, an orientation whose forward follows the track, and the
    /// travel direction itself.
    /// </summary>
    struct PosAndRot
    {
        public Vector3 pos;
        public Quaternion rot;
        public Vector3 forward;
    }
}
