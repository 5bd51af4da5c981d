/*
 * Holds the live state of a Play1 round as a scene singleton: score, life, combo, hit counts,
 * level, task progress and the guide line settings for the chosen mode. Awake registers the
 * instance and the screen aspect ratio, Start derives MaxLevel, SetMode copies mode-specific
 * values from Play1ConstantData, and ResetData starts a round; SetMode should come first because
 * the reset reads Mode and the guide line values. Gameplay events then arrive through HitRim,
 * NotHitRim, ComboDelayOverTime, LevelUp and TaskProgressUp. Several setters have side effects:
 * Life clamps its value and then refreshes the page or ends the game, and IsCompleteTask asks
 * Play1GameManager to refresh local data.
 */
using UnityEngine;
using System;

public class Play1DataBase : MonoBehaviour
{
    #region 属性
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; null before the component wakes and after it is
    /// destroyed.
    /// </summary>
    private static Play1DataBase _instance;
    public static Play1DataBase Instance
    {
        get { return _instance; }
    }

    /// <summary>屏幕宽高比</summary>
    private float _aspectRatio;
    /// <summary>屏幕宽高比</summary>
    public float AspectRatio
    { get { return _aspectRatio; } }
    /// <summary>用户记录</summary>
    private int _record;
    /// <summary>
    /// Best score read from ModuleLocalData for the current mode; IsNewRecord compares the total
    /// against it.
    /// </summary>
    public int Record
    {
        get { return _record; }
        set { _record = value; }
    }
    /// <summary>总分数</summary>
    [SerializeField]
    private Float _totalScore;
    /// <summary>
    /// ResetData replaces the value with new Float(0); AddScore adds int hit scores to it and
    /// IsNewRecord compares it with an int.
    /// </summary>
    public Float TotalScore
    {
        get { return _totalScore; }
        set { _totalScore = value; }
    }
    /// <summary>生命数</summary>
    [SerializeField]
    private int _life;
    public int Life
    {
        get { return _life; }
        set
        {
            // Clamped to the range -1 to MaxLife before ChangeLife runs, and -1 is the game-over
            // value: a life of 0 followed by a miss ends the game, while adding a life at 10 of 10
            // stays at 10 but still refreshes the display.
            _life = value;
            _life = Mathf.Clamp(_life, -1, Play1ConstantData.Instance.MaxLife);
            ChangeLife();
        }
    }
    /// <summary>连击数</summary>
    [SerializeField]
    private int _combo;
    public int Combo
    {
        get { return _combo; }
        set { _combo = value; }
    }
    /// <summary>最大连击数</summary>
    [SerializeField]
    private int _maxCombo;
    public int MaxCombo
    {
        get { return _maxCombo; }
        set { _maxCombo = value; }
    }
    /// <summary>提宝命中小车奶茶次数</summary>
    [SerializeField]
    private int _hitCount;
    public int HitCount
    {
        get { return _hitCount; }
        set { _hitCount = value; }
    }
    /// <summary>提宝没有命中小车奶茶次数</summary>
    [SerializeField]
    private int _notHitCount;
    public int NotHitCount
    {
        get { return _notHitCount; }
        set { _notHitCount = value; }
    }
    /// <summary>放弃发射的提宝数量</summary>
    [SerializeField]
    private int _giveUpCount;
    public int GiveUpCount
    {
        get { return _giveUpCount; }
        set { _giveUpCount = value; }
    }
    /// <summary>最后一只提宝是否服务小车成功</summary>
    [SerializeField]
    private bool _lastHit;
    public bool LastHit
    {
        get { return _lastHit; }
        set { _lastHit = value; }
    }
    /// <summary>最大层级</summary>
    private int _maxLevel;
    /// <summary>最大层级</summary>
    public int MaxLevel
    {
        get { return _maxLevel; }
        set { _maxLevel = value; }
    }
    /// <summary>当前层级</summary>
    [SerializeField]
    private int _levelNumber;
    /// <summary>当前层级</summary>
    public int LevelNumber
    {
        get { return _levelNumber; }
        set
        {
            _levelNumber = value;
            // MaxLevel is only set in Start, so before then every assignment clamps to 0.
            _levelNumber = Mathf.Clamp(_levelNumber, 0, MaxLevel);
        }
    }
    /// <summary>当前任务完成进度</summary>
    [SerializeField]
    private int _taskProgress;
    /// <summary>当前任务完成进度</summary>
    public int TaskProgress
    {
        get { return _taskProgress; }
        set
        {
            _taskProgress = value;
            // Clamped to CompleteNumber, which is 0 until SetMode sets it, so progress cannot rise
            // before a mode is chosen.
            _taskProgress = Mathf.Clamp(_taskProgress, 0, CompleteNumber);
        }
    }
    /// <summary>是否完成了挑战任务</summary>
    [SerializeField]
    private bool _isCompleteTask;
    /// <summary>是否完成了挑战任务</summary>
    public bool IsCompleteTask
    {
        get { return _isCompleteTask; }
        set
        {
            _isCompleteTask = value;
            // Runs on every assignment, including the false written by GetLocalData, so
            // Play1GameManager.Instance must exist whenever this is set.
            Play1GameManager.Instance.RefreshLocalData();
        }
    }
    /// <summary>当前游戏模式</summary>
    [SerializeField]
    private Play1Mode _mode;
    /// <summary>当前游戏模式</summary>
    public Play1Mode Mode
    {
        get { return _mode; }
        set { _mode = value; }
    }
    /// <summary>发射力度的系数</summary>
    private float _fireFroceCoefficient;
    /// <summary>发射力度的系数</summary>
    public float FireFroceCoefficient
    {
        get { return _fireFroceCoefficient; }
        set { _fireFroceCoefficient = value; }
    }
    /// <summary>提宝位置的左下角坐标</summary>
    private Vector2 _playerVertex;
    /// <summary>提宝位置的左下角坐标</summary>
    public Vector2 PlayerVertex
    {
        get { return _playerVertex; }
        set { _playerVertex = value; }
    }
    /// <summary>提宝随机位置的范围</summary>
    private Vector2 _playerRange;
    /// <summary>提宝随机位置的范围</summary>
    public Vector2 PlayerRange
    {
        get { return _playerRange; }
        set { _playerRange = value; }
    }
    /// <summary>当前辅助线的裁剪段数</summary>
    [SerializeField]
    private int _guideLineCutPart;
    /// <summary>当前辅助线的裁剪段数</summary>
    public int GuideLineCutPart
    {
        // Parts removed at each cut step, not the number of cuts made so far.
        get { return _guideLineCutPart; }
        set { _guideLineCutPart = value; }
    }
    /// <summary>当前辅助线的总点数</summary>
    [SerializeField]
    private int _guideLineTotlePart;
    /// <summary>当前辅助线的总点数</summary>
    public int GuideLineTotlePart
    {
        get { return _guideLineTotlePart; }
        set { _guideLineTotlePart = value; }
    }
    /// <summary>当前辅助线的起始点数</summary>
    [SerializeField]
    private int _guideLineBeginPart;
    /// <summary>当前辅助线的起始点数</summary>
    public int GuideLineBeginPart
    {
        get { return _guideLineBeginPart; }
        set { _guideLineBeginPart = value; }
    }
    /// <summary>当前辅助线的可裁剪最小值</summary>
    [SerializeField]
    private int _guideLineMinPart;
    /// <summary>当前辅助线的可裁剪最小值</summary>
    public int GuideLineMinPart
    {
        get { return _guideLineMinPart; }
        set { _guideLineMinPart = value; }
    }
    /// <summary>当前需要送走的小车数</summary>
    [SerializeField]
    private int _completeNumber;
    /// <summary>当前需要送走的小车数</summary>
    public int CompleteNumber
    {
        get { return _completeNumber; }
        set { _completeNumber = value; }
    }
    /// <summary>摄像机的大小</summary>
    private float _cameraOrthographicSize;
    /// <summary>摄像机的大小</summary>
    public float CameraOrthographicSize
    {
        get { return _cameraOrthographicSize; }
        set { _cameraOrthographicSize = value; }
    }
    /// <summary>屏幕左下角坐标的世界坐标</summary>
    private Vector2 _screenLowerLeftWorldPosition;
    /// <summary>屏幕左下角坐标的世界坐标</summary>
    public Vector2 ScreenLowerLeftWorldPosition
    {
        get { return _screenLowerLeftWorldPosition; }
        set { _screenLowerLeftWorldPosition = value; }
    }
    /// <summary>屏幕左上角坐标的世界坐标</summary>
    private Vector2 _screenUpperLeftWorldPosition;
    /// <summary>屏幕左上角坐标的世界坐标</summary>
    public Vector2 ScreenUpperLeftWorldPosition
    {
        get { return _screenUpperLeftWorldPosition; }
        set { _screenUpperLeftWorldPosition = value; }
    }
    /// <summary>地球旋转角速度</summary>
    private float _angularVelocity;
    /// <summary>地球旋转角速度</summary>
    public float AngularVelocity
    {
        get { return _angularVelocity; }
        set { _angularVelocity = value; }
    }
    /// <summary>当击中小车后获得的分数</summary>
    [SerializeField]
    private int _hitScore;
    /// <summary>当击中小车后获得的分数</summary>
    public int HitScore
    {
        get { return _hitScore; }
        set { _hitScore = value; }
    }
    /// <summary>基础得分</summary>
    private int _hitBaseScore;
    /// <summary>基础得分</summary>
    public int HitBaseScore
    {
        get { return _hitBaseScore; }
        set { _hitBaseScore = value; }
    }
    /// <summary>一级模块索引值</summary>
    private const int Play1Index = 1;
    /// <summary>上一个辅助线的段数</summary>
    private int lastGuideLinePart;
    #endregion

    #region 方法
    private Play1DataBase()
    {

    }
    /// <summary>注销时触发</summary>
    void OnDestroy()
    {
        _instance = null;
    }
    /// <summary>唤醒时出发，初始化单例模式</summary>
    void Awake()
    {
        _instance = this;
        // Multiplying by 1f forces float division, so 1920 by 1080 gives 1.777 rather than 1. The
        // ratio is read only once, so a later resolution change is not picked up.
        _aspectRatio = Screen.width * 1f / Screen.height;
        
    }
    void Start()
    {
        // Uses the Normal constants whatever the mode; integer division truncates, so (18 - 6) / 1
        // gives 12 and (18 - 6) / 5 would give 2.
        MaxLevel = (Play1ConstantData.Instance.GuideLineBeginPartNomal - Play1ConstantData.Instance.GuideLineMinPartNomal) / Play1ConstantData.Instance.GuideLineCutPartNomal;
    }
    /// <summary>重置数据</summary>
    public void ResetData()
    {
        TotalScore = new Float(0);
        // Writes the field directly, which skips the Life setter's clamp, page refresh and
        // game-over check.
        _life = Play1ConstantData.Instance.StartLife;
        Combo = 0;
        MaxCombo = 0;
        HitCount = 0;
        NotHitCount = 0;
        LevelNumber = 0;
        // Must follow the HitCount reset because GetGuideLinePart derives the part count from
        // HitCount; with HitCount 0 the full begin length is used.
        HitBaseScore = GetCurrentHitBaseScore();
        LastHit = false;
        GiveUpCount = 0;
        // Runs last and depends on Mode, which SetMode must already have set.
        GetLocalData();
    }
    /// <summary>设置得到本地数据</summary>
    private void GetLocalData()
    {
        // Looks up the stored record by module index 1 and by the mode's numeric value as a string
        // key; int.Parse throws FormatException if RecordData is not an integer string.
        Record = int.Parse(ModuleLocalData.Instance.GetPlayData[Play1Index][((int)Mode).ToString()].RecordData);
        IsCompleteTask = false;
        TaskProgress = 0;
    }
    /// <summary>设置记录</summary>
    private void SetRecord()
    {
        Play1GameManager.Instance.RefreshLocalData();
    }
    /// <summary>击中轮子（连击）</summary>
    public void HitRim()
    {
        HitCount++;
        // AddCombo runs before AddScore, so the score added is the HitScore just computed for this
        // hit.
        AddCombo();
        AddScore();
    }
    /// <summary>没有击中轮子（停止连击）</summary>
    public void NotHitRim()
    {
        NotHitCount++;
        // Goes through the Life setter, so a miss at 0 lives ends the game.
        Life--;
        ComboDelayOverTime();
    }
    /// <summary>Combo延迟时间结束（停止连击）</summary>
    public void ComboDelayOverTime()
    {
        LastHit = false;
        Combo = 0;
    }
    /// <summary>放弃发射</summary>
    public void GiveUpFire()
    {
        GiveUpCount++;
    }
    /// <summary>增加分数</summary>
    public void AddScore()
    {
        TotalScore += HitScore; 
    }
    /// <summary>增加combo</summary>
    public void AddCombo()
    {
        // HitScore uses the combo count from before this hit: with base 10 and coefficient 1,
        // three hits in a row score 10, 11 and 12.
        HitScore = HitBaseScore + Combo * (int)Play1ConstantData.Instance.ComboScoreCoefficient;
        Combo++;
        if (Combo > MaxCombo)
        {
            MaxCombo = Combo;
        }
    }
    /// <summary>设置游戏模式</summary>
    public void SetMode(Play1Mode _mode)
    {
        Mode = _mode;
        switch (_mode)
        {
            case Play1Mode.Undefine:
                break;
            case Play1Mode.Nomal:
                break;
            case Play1Mode.Challenge:
                break;
        }
        // ChangeMode loads the camera size, task target, guide line lengths, player area and
        // angular velocity for the mode.
        ChangeMode(_mode);
    }
    /// <summary>得到当前辅助线裁剪段数</summary>
    public int GetGuideLinePart()
    {
        // With a cut-hit count of 3, begin 18, cut 1 and min 6: 7 hits give cutPart 2 and 16
        // parts, and 40 hits give 13 cuts and 5 parts, which the clamp raises to 6.
        int cutPart = HitCount / Play1ConstantData.Instance.GuideLineCutHitCount;
        int value = GuideLineBeginPart - cutPart * GuideLineCutPart;
        value = Mathf.Clamp(value, GuideLineMinPart, GuideLineBeginPart);
        //当抛物线缩短时，显示提示框
        if (lastGuideLinePart > value && !lastGuideLinePart.Equals(0))
        {
            // The tip shows only when the count has dropped since the previous call; the initial 0
            // in lastGuideLinePart suppresses it on the first call.
            Play1Page.Instance.ShowGuideLineShortTip();
        }
        // Updated on every call, and LevelUp calls this twice, directly and through
        // GetCurrentHitBaseScore, so only the first call after a drop shows the tip.
        lastGuideLinePart = value;
        return value;
    }
    #endregion

    #region 数据操作

    /// <summary>根据游戏模式，更改数据</summary>
    private void ChangeMode(Play1Mode _mode)
    {
        CameraOrthographicSize = 2.5F;
        SetCompleteNumber(_mode);
        SetGuideLineData(_mode);
        SetPlayerVertex(_mode);
        SetPlayerRange(_mode);
        SetAngularVelocity();
    }
    /// <summary>生命数变化效果</summary>
    private void ChangeLife()
    {
        if (_life.Equals(-1))
        {
            // Because the setter clamps at -1, every further assignment while at -1 calls GameOver
            // again.
            GameOver();
        }
        else
        {
            Play1Page.Instance.RefreshLife(_life);
        }
    }
    /// <summary>游戏结束</summary>
    private void GameOver()
    {
        Play1GameManager.Instance.GameOver();
        // The record is only persisted, through RefreshLocalData, when the final total beats
        // Record.
        if (IsNewRecord())
        {
            SetRecord();
        }
    }
    /// <summary>层级提升</summary>
    public void LevelUp()
    {
        //如果辅助线段数小于总段数的一半，则播放提示并增加生命数
        if (GetGuideLinePart() < GuideLineTotlePart * 0.5f)
        {
            // With a total of 20 parts the bonus needs 9 or fewer; the extra life still goes
            // through the setter's MaxLife cap.
            Play1Page.Instance.ShowRimFullScore();
            Life += Play1ConstantData.Instance.RimFullAddLife;
        }
        LevelNumber++;
        // Recomputed after the level rises so the next hits use the base score for the current
        // guide line length.
        HitBaseScore = GetCurrentHitBaseScore();
    }
    /// <summary>增加任务进度</summary>
    public void TaskProgressUp()
    {
        TaskProgress++;
        // TaskProgress is clamped at CompleteNumber, so once the target is met each further call
        // sets IsCompleteTask again and refreshes local data again.
        if (TaskProgress >= CompleteNumber)
        {
            IsCompleteTask = true;
            
        }
        
        Play1Page.Instance.GameRunningNode.RefreshTaskProgress(TaskProgress);
        
    }
    /// <summary>是否是新的记录</summary>
    public bool IsNewRecord()
    {
        return TotalScore > Record;
    }
    /// <summary>设置辅助线数据</summary>
    private void SetGuideLineData(Play1Mode mode)
    {
        // Play1Mode.Undefine or any other unlisted mode leaves the previous guide line values in
        // place.
        switch (mode)
        {
            case Play1Mode.Nomal:
                GuideLineCutPart = Play1ConstantData.Instance.GuideLineCutPartNomal;
                GuideLineMinPart = Play1ConstantData.Instance.GuideLineMinPartNomal;
                GuideLineBeginPart = Play1ConstantData.Instance.GuideLineBeginPartNomal;
                GuideLineTotlePart = Play1ConstantData.Instance.GuideLineTotlePartNomal;
                break;
            case Play1Mode.Hard:
                GuideLineCutPart = Play1ConstantData.Instance.GuideLineCutPartHard;
                GuideLineMinPart = Play1ConstantData.Instance.GuideLineMinPartHard;
                GuideLineBeginPart = Play1ConstantData.Instance.GuideLineBeginPartHard;
                GuideLineTotlePart = Play1ConstantData.Instance.GuideLineTotlePartHard;
     
                break;
            case Play1Mode.Challenge:
                GuideLineCutPart = Play1ConstantData.Instance.GuideLineCutPartChallenge;
                GuideLineMinPart = Play1ConstantData.Instance.GuideLineMinPartChallenge;
                GuideLineBeginPart = Play1ConstantData.Instance.GuideLineBeginPartChallenge;
                GuideLineTotlePart = Play1ConstantData.Instance.GuideLineTotlePartChallenge;
                break;
        }
    }
    /// <summary>设置完成条数</summary>
    /// <param name="mode"></param>
    private void SetCompleteNumber(Play1Mode mode)
    {
        // Unlisted modes keep the previous target.
        switch (mode)
        {
            case Play1Mode.Nomal:
                CompleteNumber = Play1ConstantData.Instance.CompleteNumberNomal;
                break;
            case Play1Mode.Hard:
                CompleteNumber = Play1ConstantData.Instance.CompleteNumberHard;
                break;
            case Play1Mode.Challenge:
                CompleteNumber = Play1ConstantData.Instance.CompleteNumberChallenge;
                break;
        }
    }
    /// <summary>设置旋转速度</summary>
    private void SetAngularVelocity()
    {
        AngularVelocity = Play1ConstantData.Instance.EarthAngularVelocity;
    }
    /// <summary>设置提宝坐标</summary>
    private void SetPlayerVertex(Play1Mode _mode)
    {
        // The mode argument is ignored; every mode uses the same vertex.
        PlayerVertex = Play1ConstantData.Instance.PlayerVertex;
    }
    /// <summary>设置提宝位置范围</summary>
    private void SetPlayerRange(Play1Mode _mode)
    {
        PlayerRange = Play1ConstantData.Instance.PlayerRange;
    }
    /// <summary>设置屏幕角落的世界位置</summary>
    private void SetScreenCornerWorldPosition()
    {
        // Assumes the camera is centred on the origin: the half height is the orthographic size
        // and the half width is that size times the aspect ratio, so size 2.5 at 16:9 puts the
        // corners at about x -4.44, y ±2.5.
        float orthographicSize = Camera.main.orthographicSize;
        float wSize = orthographicSize * AspectRatio;
        ScreenLowerLeftWorldPosition = new Vector2(-wSize, -orthographicSize);
        ScreenUpperLeftWorldPosition = new Vector2(-wSize, orthographicSize);
    }
    /// <summary>获得当前基础分数</summary>
    /// <returns></returns>
    private int GetCurrentHitBaseScore()
    {
        int GuideLinePart = GetGuideLinePart();
        int value = 0;
        // Piecewise base score by part count: 6 parts give 6 × -4 + 56 = 32, 10 give 10 × -2 + 42
        // = 22, and 16 give 16 × -1 + 28 = 12; above HitScoreSection_three the score stays 0.
        if (GuideLinePart <= Play1ConstantData.Instance.HitScoreSection_one)
        {
            value = GuideLinePart * Play1ConstantData.Instance.HitScoreCoefficient_one_A + Play1ConstantData.Instance.HitScoreCoefficient_one_B;
        }
        else if (GuideLinePart <= Play1ConstantData.Instance.HitScoreSection_two)
        {
            value = GuideLinePart * Play1ConstantData.Instance.HitScoreCoefficient_two_A + Play1ConstantData.Instance.HitScoreCoefficient_two_B;
        }
        else if (GuideLinePart <= Play1ConstantData.Instance.HitScoreSection_three)
        {
            value = GuideLinePart * Play1ConstantData.Instance.HitScoreCoefficient_three_A + Play1ConstantData.Instance.HitScoreCoefficient_three_B;
        }
        return value;
    }
    /// <summary>
    /// 世界坐标转屏幕像素坐标
    /// </summary>
    /// <param name="origin"></param>
    /// <returns></returns>
    public Vector3 WorldToScreenPosition(Vector3 origin)
    {
        Vector3 v = new Vector3();
        float orthographicSize = Camera.main.orthographicSize;
        float wSize = orthographicSize * AspectRatio;
        // Maps world offsets to pixels measured from the screen centre, assuming the camera sits
        // at the origin: with size 2.5 and a screen height of 1080, y = 1.25 becomes 270 and y =
        // 2.5, the top edge, becomes 540.
        v.y = origin.y / (2 * orthographicSize) * Screen.height;
        v.x = origin.x / (2 * wSize) * Screen.width;
        v.z = 0;
        return v;
    }
    #endregion
}
