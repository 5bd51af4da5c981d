/*
 * Runs a track-building mini-game in which the player chains rail components across grid areas and
 * a car rides them for points. Awake loads the two Explore configs, adds the car-motion and camera
 * components, and subscribes ComponentCompleted and RunComplete to the car's events. m_Status
 * moves between MainUI, Building, Running, Idle and LevelUpAnimation as runs start, stop and
 * levels change. Level changes all pass through LevelInfoInit, which resets component limits and
 * rebuilds the area quads. Many hooks (Init, SaveData, StartTutorial, Update,
 * AddCurrentLevelPresent) are empty virtuals for subclasses. Static helpers credit daily-reward
 * components into the saved "id;count|" inventory string.
 */
using System.Collections.Generic;
using UnityEngine;
using Miroza;
using System;
using System.Text;
using Miroza.Config;
using Miroza.UI;
using Miroza.SaveData;

/// <summary>
/// Explore小game管理器
/// </summary>
public class ExploreManager : MonoBehaviour
{
    /// <summary>
    /// 探索小游戏状态
    /// </summary>
    public enum ExploreStatus
    {
        Idle,
        MainUI,
        /// <summary>
        /// Set by LastLevel, StopRun and the SetDebugInfo debug button.
        /// </summary>
        Building,
        Running,
        /// <summary>
        /// Held only while the SetDebugInfo debug button rebuilds components from m_DebugComInfo.
        /// </summary>
        Initializing,
        /// <summary>
        /// While in this state TryCreateComponent ignores every request.
        /// </summary>
        LevelUpAnimation
    }

    /// <summary>
    /// EXPLOREガマネージャ ユニークインスタンス
    /// </summary>
    public static ExploreManager Instance;

    /// <summary>
    /// EXPLOREガゲーム状況
    /// </summary>
    public ExploreManager.ExploreStatus m_Status;

    /// <summary>
    /// EXPLOREガゲーム状況的Getter
    /// </summary>
    /// <value>EXPLOREガゲーム状況</value>
    public ExploreManager.ExploreStatus Status
    {
        get
        {
            return m_Status;
        }
        set
        {
            m_Status = value;
        }
    }
    /// <summary>
    /// 軌道生成開始字符
    /// </summary>
    /// <value>軌道生成開始字</value>
    public ExploreCreateRail.RailStatus RailStatus
    {
        get
        {
            // Reads straight through m_CreateRail, so m_CreateRail must be assigned before this
            // getter is used.
            return m_CreateRail.m_RailStatus;
        }
    }

    /// <summary>
    /// ステージのスタート位置を記録
    /// </summary>
    protected Transform m_DefaultStartPos;
    /// <summary>
    /// Default開始pointのGetter
    /// </summary>
    /// <value>Default開始pointのTransform</value>
    public Transform DefaultPos
    {
        get
        {
            return m_DefaultStartPos;
        }
    }

    /// <summary>
    /// コーススクリプト参照
    /// </summary>
    protected ExploreCarMotion m_CarMotion;
    /// <summary>
    /// コーススクリプトのGetter
    /// </summary>
    /// <value>コーススクリプト参照</value>
    public ExploreCarMotion CarMotion
    {
        get
        {
            return m_CarMotion;
        }
    }

    /// <summary>
    /// レール生成CS
    /// </summary>
    protected ExploreCreateRail m_CreateRail;
    /// <summary>
    /// レール生成スクリプトのGetter
    /// </summary>
    /// <value>レール生成スクリプト参照</value>
    public ExploreCreateRail CreateRail
    {
        get
        {
            return m_CreateRail;
        }
    }

    /// <summary>
    /// 线画
    /// </summary>
    protected ExploreDrawAreaLine m_DrawAreaLine;

    /// <summary>
    /// 升级分效果
    /// </summary>
    protected ExploreLevelUpEffect m_LevelUpEffect;

    /// <summary>
    /// 绑定游戏摄像机的摄像机控制脚本
    /// </summary>
    protected ExploreCameraControl m_CameraControl;
    /// <summary>
    /// 摄像机控制脚本的Getter
    /// </summary>
    /// <value>贴合游戏的摄像机控制脚本</value>
    public ExploreCameraControl CameraControl
    {
        get
        {
            return m_CameraControl;
        }
    }

    /// <summary>
    /// 挂机时的摄像机脚本
    /// </summary>
    public GameObject m_HangUpCamera;

    /// <summary>
    /// 当前的关卡ID
    /// </summary>
    protected Int m_CurrentLevelID;
    /// <summary>
    /// 当前关卡ID的Getter
    /// </summary>
    /// <value>当前的关卡ID</value>
    public int CurrentLevelID
    {
        get
        {
            // m_CurrentLevelID is an Int wrapper that also supports ++, -- and comparison with
            // int; ToInt turns it into a plain int for callers.
            return m_CurrentLevelID.ToInt();
        }
    }

    /// <summary>
    /// 现在完成的最大的关卡ID
    /// </summary>
    protected int m_CompletedHighestLevel;
    /// <summary>
    /// 完成的最大关卡ID的Getter
    /// </summary>
    /// <value>现在完成的最大的关卡ID</value>
    public int CompletedHighestLevel
    {
        get
        {
            return m_CompletedHighestLevel;
        }
    }

    /// <summary>
    /// In this class it is only cleared, in ClearAllTempGameObjects.
    /// </summary>
    protected Dictionary<int, Transform> m_HistoryEndPoint = new Dictionary<int, Transform>();

    /// <summary>
    /// Maps a level ID to an index into m_CreateRail.ComponentList where that level's track begins.
    /// StartRun(levelID) indexes it directly, so a level with no entry throws KeyNotFoundException.
    /// </summary>
    protected Dictionary<int, int> m_LevelStartComponentID = new Dictionary<int, int>();
    /// <summary>
    /// 各关卡起始组件序号的Getter
    /// </summary>
    public Dictionary<int, int> LevelStartComponentID
    {
        get
        {
            return m_LevelStartComponentID;
        }
    }

    /// <summary>
    /// 当前关卡的限定组件
    /// </summary>
    protected List<int> m_CurrentAreas = new List<int>();
    /// <summary>
    /// 当前关卡限定区域的Getter
    /// </summary>
    public List<int> CurrentAreas
    {
        get
        {
            return m_CurrentAreas;
        }
    }

    /// <summary>
    /// 获得的星星的数量
    /// </summary>
    protected Int m_CollectedStars;
    /// <summary>
    /// Star objects are destroyed from last to first, and the list is emptied, in
    /// ClearAllTempGameObjects.
    /// </summary>
    protected List<GameObject> m_Stars = new List<GameObject>();

    /// <summary>
    /// 当前分数
    /// </summary>
    protected Float m_Points;

    /// <summary>
    /// 历史最高分
    /// </summary>
    protected Int m_HighestPoints;

    /// <summary>
    /// 关卡第一个ID=1
    /// </summary>
    protected const int FirstLevel = 1;

    /// <summary>
    /// World units per grid cell. SetGridWidth replaces it, and CreateAreas and LevelUp read it
    /// when placing quads and effects.
    /// </summary>
    protected int m_GridWidth = 40;

    // Grid的数量
    protected int m_GridNumberInARow = 4;
    /// <summary>
    /// 每行有多少Grid的Getter
    /// </summary>
    /// <value>每行Grid数量</value>
    public int GridNumberInARow
    {
        get
        {
            return m_GridNumberInARow;
        }
    }

    protected const float GridProjectorSizeWhileGridIs40 = 86f;

    /// <summary>
    /// Float divisor for area-quad scale: a width of 40 gives scale 1 and a width of 20 gives 0.5.
    /// Because it is a float, the division is not truncated.
    /// </summary>
    protected const float Width40 = 40;
    protected const float OriginQuadPosXZ = 20f;

    /// <summary>
    /// Debug模式下，在游戏运行之前输入的字符串
    /// </summary>
    public string m_DebugComInfo;

    /// <summary>
    /// Total number of levels. CheckLevelUp and LevelUp compare the current level ID against it.
    /// </summary>
    protected int m_LevelNumbers;

    /// <summary>
    /// Set by CheckLevelUp once the level ID passes m_LevelNumbers. When true, TryCreateComponent
    /// refuses new components.
    /// </summary>
    protected bool m_AllFinished;
    /// <summary>
    /// 是否全部通关的Getter
    /// </summary>
    public bool AllFinished
    {
        get
        {
            return m_AllFinished;
        }
        set
        {
            m_AllFinished = value;
        }
    }

    /// <summary>
    /// Set to the configured animation length when LevelUp starts the level-up animation.
    /// </summary>
    protected float m_LevelUpAnimationTimer;

    /// <summary>
    /// Uniform scale applied to every end marker that SetEndPos spawns.
    /// </summary>
    protected const float EndPosLocalScale = 1.5f;
    protected ExploreTipNode m_TipNode;
    protected ExploreTipNode TipNode
    {
        get
        {
            // The node is looked up on first access and cached. Later calls return the same node
            // even if CurrentPage has changed since.
            if (m_TipNode == null)
            {
                m_TipNode = PageManager.Instance.CurrentPage.GetNode<ExploreTipNode>();
            }
            return m_TipNode;
        }
    }

    /// <summary>
    /// Parent for runtime helper objects such as the rail start point that SetStartPos creates.
    /// </summary>
    protected GameObject m_TempGameObjectRoot;

    protected GameObject m_StaticScene;
    protected GameObject m_StartGroup;
    protected GameObject m_EndGroup;
    protected GameObject m_FlagGroup;
    protected GameObject m_AreaQuadGroup;

    /// <summary>
    /// Cleared by TutorialCallback.
    /// </summary>
    protected bool m_TutorialRunning;

    #region Communication Port
    const int ComName = 0;
    const int ComNumber = 1;
    /// <summary>
    /// Debug模式下是否显示Debug窗口
    /// </summary>
    public bool _show;
    #endregion

    protected void Awake()
    {
        // Reuses an existing scene object named TempRoot if there is one, and creates it
        // otherwise, so helper objects always share one root.
        if (m_TempGameObjectRoot == null)
        {
            var root = GameObject.Find("TempRoot");
            if (root == null)
            {
                m_TempGameObjectRoot = new GameObject();
                m_TempGameObjectRoot.name = "TempRoot";
            }
            else
            {
                m_TempGameObjectRoot = root;
            }
        }

        // Both configs are loaded before any component is created. ClearAllTempGameObjects and
        // OnDestroy unload them again.
        ConfigUtils.LoadConfig(typeof(ExploreConfig));
        ConfigUtils.LoadConfig(typeof(ExploreHelperConfig));

        //Init
        m_Status = ExploreStatus.MainUI;

        // The car component must be initialised before its events are subscribed to below.
        m_CarMotion = gameObject.AddComponent<ExploreCarMotion>();
        m_CarMotion.Init();

        // Each finished component reports its type and entry speed and height to
        // ComponentCompleted for scoring. The end of the whole track goes to RunComplete.
        m_CarMotion.m_ComponentCompleted += ComponentCompleted;
        m_CarMotion.m_AllCompleted += RunComplete;

        m_CameraControl = gameObject.AddComponent<ExploreCameraControl>();

        m_DrawAreaLine = new ExploreDrawAreaLine();

        m_LevelUpEffect = new ExploreLevelUpEffect();

        // A star counter of zero so the field is never null before the first run. StartRun
        // replaces it at the start of every run.
        m_CollectedStars = new Int(0);
    }

    /// <summary>
    /// Explore的初始化方法
    /// 接口现在不知道参数
    /// </summary>
    public virtual void Init(params object[] args)
    {
    }

    protected void TutorialCallback()
    {
        m_TutorialRunning = false;
        // Passes true so SaveData treats this as a tutorial save.
        SaveData(true);
    }

    /// <summary>
    /// 生成组件
    /// </summary>
    public void TryCreateComponent(string comName)
    {

        //如果已经通过关的话
        if (m_AllFinished)
        {
            // Once every level is finished, a floating tip is shown and nothing is built.
            Tip(ExploreStrings.AlreadyGetEnd);
            return;
        }

        // Requests made during the level-up animation are dropped without any tip.
        if (m_Status == ExploreStatus.LevelUpAnimation)
        {
            return;
        }

        // All remaining checks and the actual creation are done by the rail script.
        m_CreateRail.TryCreateComponent(comName);
    }

    public virtual void StartTutorial(int status, Action callback = null)
    {
    }

	public virtual void StartTutorialAfterGetItem()
	{
		
	}

    protected virtual void AddCurrentLevelPresent()
    {
    }

    protected virtual void Update()
    {
    }

    /// <summary>
    /// Delete所有生成的物体
    /// </summary>
    public void ClearAllTempGameObjects()
    {
        // Removes all rail components, starting at index 0.
        m_CreateRail.DeleteComponentFromIndex(0, false);
        if (m_Stars.Count > 0)
        {
            // Iterates from the end so indexes stay valid while the list is walked.
            for (int i = m_Stars.Count - 1; i >= 0; i--)
            {
                Destroy(m_Stars[i]);
            }
            m_Stars.Clear();
        }
        m_DrawAreaLine.ClearLines();
        // The start group itself is destroyed, while the end, flag and area groups keep their
        // container objects and only lose their children.
        Destroy(m_StartGroup);
        DeleteAllChildren(m_EndGroup);
        DeleteAllChildren(m_FlagGroup);
        DeleteAllChildren(m_AreaQuadGroup);

        m_CurrentAreas.Clear();
        // These lookup tables are emptied together with the scene objects they index, so no stale
        // level entries survive a reset.
        m_HistoryEndPoint.Clear();
        m_LevelStartComponentID.Clear();
        ConfigUtils.UnloadConfig(typeof(ExploreConfig));
        ConfigUtils.UnloadConfig(typeof(ExploreHelperConfig));
    }

    protected void DeleteAllChildren(GameObject obj)
    {
        // Unity's bool conversion makes a null or destroyed object skip the loop. Destroying
        // children while iterating is allowed because Destroy takes effect at the end of the
        // frame.
        if (obj && obj.transform.childCount > 0)
        {
            foreach (Transform child in obj.transform)
            {
                Destroy(child.gameObject);
            }
        }
    }

    protected void SetGridWidth(int width)
    {
        m_GridWidth = width;
        // On first use a FlagGroup is created under the scene object named StartArea, which must
        // exist.
        if (m_FlagGroup == null)
        {
            m_FlagGroup = new GameObject();
            m_FlagGroup.name = "FlagGroup";
            m_FlagGroup.transform.SetParent(GameObject.Find("StartArea").transform);
        }
        // Places flags only at interior grid intersections. With 4 cells per row, i and j run from
        // 1 to 3, giving 9 flags. A width of 40 puts them at x and z values of 40, 80 and 120.
        for (int i = 1; i <= this.m_GridNumberInARow - 1; i++)
        {
            for (int j = 1; j <= this.m_GridNumberInARow - 1; j++)
            {
                GameObject obj = Instantiate(ResourceLoadUtils.Load<GameObject>("Explore/Flag"));
                obj.transform.position = new Vector3(i * width, 0, j * width);
                obj.transform.SetParent(m_FlagGroup.transform);
            }
        }
    }

    /// <summary>
    /// 根据当前关卡配置装载组件和限定
    /// </summary>
    protected virtual void LevelInfoInit()
    {
        // Disables the components the current level does not allow, then rebuilds the area quads
        // for that level.
        m_CreateRail.SetComponentDisable();
        SetAreas();
    }

    /// <summary>
    /// 进入下一关
    /// </summary>
    protected void NextLevel()
    {
        // The pillar position is reset before the level ID changes, so the new level starts from a
        // fresh pillar state.
        m_CreateRail.ResetLastPillarPosition();
        m_CurrentLevelID++;
        // Raises the completed record only when moving past it. For example, moving from level 3
        // to 4 with a record of 3 makes the record 4.
        if (m_CurrentLevelID > m_CompletedHighestLevel)
        {
            m_CompletedHighestLevel = m_CurrentLevelID.ToInt();
        }
        LevelInfoInit();
        SaveData();
    }

    public void LastLevel(bool saveData)
    {
        m_Status = ExploreStatus.Building;
        // No lower bound is checked here. The caller decides whether stepping back is allowed.
        m_CurrentLevelID--;
        LevelInfoInit();
        // Pillar progress is recomputed after LevelInfoInit so that it reflects the limits of the
        // earlier level.
        m_CreateRail.ReCalculatePillarProgress();
        if (saveData)
        {
            SaveData();
        }
    }

    protected virtual void SetAreas()
    {
        // Creates the area group on first call, then always empties it. CreateAreas fills it with
        // new quads.
        if (m_AreaQuadGroup == null)
        {
            m_AreaQuadGroup = new GameObject();
            m_AreaQuadGroup.name = "AreaQuadGroup";
        }
        DeleteAllChildren(m_AreaQuadGroup);
    }

    protected void CreateAreas(List<int> areas)
    {
        foreach (var pos in areas)
        {
            GameObject startArea = Instantiate(ResourceLoadUtils.Load<GameObject>("Explore/StartAreaQuad"));
            // Area IDs are row-major cell indexes. With 4 cells per row, pos 6 gives x = 2 and y =
            // 1.
            int x = pos % m_GridNumberInARow;
            int y = pos / m_GridNumberInARow;
            startArea.transform.localScale = new Vector3(this.m_GridWidth / Width40, this.m_GridWidth / Width40, 1);
            // Centres the quad in its cell, just below ground at -0.05. For width 40 and pos 6
            // that is (100, -0.05, 60). m_GridWidth / 2 is integer division, so an odd width loses
            // half a unit.
            startArea.transform.position = new Vector3(x * this.m_GridWidth + this.m_GridWidth / 2, -0.05f, y * this.m_GridWidth + this.m_GridWidth / 2);
            startArea.transform.SetParent(m_AreaQuadGroup.transform, true);
        }
        // Outlines of the same cells are drawn after all quads are placed.
        m_DrawAreaLine.DrawLines(areas,m_GridWidth,m_GridNumberInARow);
    }

    protected void SetStartPos(Vector3 pos, float eulerY)
    {
        // The start group is instantiated once and then only moved on later calls.
        if (m_StartGroup == null)
        {
            m_StartGroup = Instantiate(ResourceLoadUtils.Load<GameObject>("Explore/StartGroup"));
        }
        m_StartGroup.transform.position = pos;

        // The level's start transform comes from the group's child named StartPos.
        m_DefaultStartPos = m_StartGroup.transform.Find("StartPos").transform;
        // A new empty object becomes the rail's current end. It copies StartPos's position and
        // rotation, so the first component attaches at the start marker. Each call creates one
        // more such object under the temp root.
        var startPoint = new GameObject();

        startPoint.transform.SetParent(m_TempGameObjectRoot.transform);
        m_CreateRail.CurrentRailEndPos = startPoint.transform;
        m_CreateRail.CurrentRailEndPos.position = m_DefaultStartPos.position;
        m_CreateRail.CurrentRailEndPos.rotation = m_DefaultStartPos.rotation;
    }

    protected void SetEndPos(Vector3 pos, float eulerY, bool setAsDestination = true)
    {
        // Every call spawns a new end marker; nothing earlier is reused.
        GameObject endObj = Instantiate(ResourceLoadUtils.Load<GameObject>("Explore/EndPos"));
        endObj.name = "EndPos";
        endObj.transform.localScale = new Vector3(EndPosLocalScale, EndPosLocalScale, EndPosLocalScale);
        ExploreEndPosSetting end = endObj.GetComponent<ExploreEndPosSetting>();
        // Position and facing are applied by the marker's own setting script.
        end.Init(pos, eulerY);
        if (setAsDestination)
        {
            // The marker's child EndInterfacePoint becomes the point the rail must reach for this
            // level.
            m_CreateRail.CurrentLevelDestinationPoint = endObj.transform.Find("EndInterfacePoint");
        }
        else
        {
            // For a marker that is not the destination, its BoxCollider is turned off.
            endObj.GetComponent<BoxCollider>().enabled = false;
        }
    }

    /// <summary>
    /// Serialises the built track as each component's type number followed by '|', for example
    /// "3|0|5|". An empty track gives "".
    /// </summary>
    protected string GetComString()
    {
        StringBuilder ComNumberSB = new StringBuilder();
        int comID = 0;
        if(m_CreateRail.ComponentList.Count>0)
        {
            for (int i = 0; i < m_CreateRail.ComponentList.Count; i++)
            {
                comID = (int)m_CreateRail.ComponentList[i].Type;
                ComNumberSB.Append(comID.ToString());
                ComNumberSB.Append("|");
            }
        }
        return ComNumberSB.ToString();
    }

    /// <summary>
    /// Serialises the remaining counts as "name;count|" for each key, for example "Straight;4|".
    /// The keys are copied to a list so they can be read by index.
    /// </summary>
    protected string GetComNumber()
    {
        StringBuilder comNumberRecord = new StringBuilder();
        List<string> keys = new List<string>(m_CreateRail.ComponentLeftNumber.Keys);
        for (int j = 0; j < keys.Count; j++)
        {
            comNumberRecord.Append(keys[j]);
            comNumberRecord.Append(";");
            comNumberRecord.Append(m_CreateRail.ComponentLeftNumber[keys[j]]);
            comNumberRecord.Append("|");
        }
        return comNumberRecord.ToString();
    }

    protected void OnDestroy()
    {
        // Only the ComponentCompleted subscription is removed here.
        m_CarMotion.m_ComponentCompleted -= ComponentCompleted;
        // This also unloads both configs. The two Unload calls below repeat that.
        ClearAllTempGameObjects();
        Instance = null;
        ConfigUtils.UnloadConfig(typeof(ExploreConfig));
        ConfigUtils.UnloadConfig(typeof(ExploreHelperConfig));
    }

    /// <summary>
    /// Scores one finished component and returns points based on the speed and height at which the
    /// car entered it. Thresholds are strict greater-than comparisons.
    /// </summary>
    protected virtual void ComponentCompleted(ExploreComponent.ComponentType type, float enterSpeed, float enterHeight)
    {
        //记录贴组件中获得的分数
        int points = 0;
        switch (type)
        {
            case ExploreComponent.ComponentType.Small_Vertical_Helix:
                // Vertical helixes score only above the special speed threshold, otherwise 0. A
                // base of 10 with a bonus of 0.5 gives (int)15.0 = 15, and the cast truncates any
                // fraction.
                if (enterSpeed > ExploreSettings.Instance.m_SpecialSpeedThreshold)
                {
                    points = (int)(ExploreSettings.Instance.m_SmallVerticalHelixPoints * (1 + ExploreSettings.Instance.m_BonusParam));
                }
                break;
            case ExploreComponent.ComponentType.Middle_Vertical_Helix:
                if (enterSpeed > ExploreSettings.Instance.m_SpecialSpeedThreshold)
                {
                    points = (int)(ExploreSettings.Instance.m_MiddleVerticalHelixPoints * (1 + ExploreSettings.Instance.m_BonusParam));
                }
                break;
            case ExploreComponent.ComponentType.Big_Vertical_Helix:
                if (enterSpeed > ExploreSettings.Instance.m_SpecialSpeedThreshold)
                {
                    points = (int)(ExploreSettings.Instance.m_BigVerticalHelixPoints * (1 + ExploreSettings.Instance.m_BonusParam));
                }
                break;
            case ExploreComponent.ComponentType.Small_Horizontal_Helix:
                // Horizontal helixes are judged by entry height instead of entry speed.
                if (enterHeight > ExploreSettings.Instance.m_SpecialHeightThreshold)
                {
                    points = (int)(ExploreSettings.Instance.m_SmallHorizontalHelixPoints * (1 + ExploreSettings.Instance.m_BonusParam));
                }
                break;
            case ExploreComponent.ComponentType.Middle_Horizontal_Helix:
                if (enterHeight > ExploreSettings.Instance.m_SpecialHeightThreshold)
                {
                    points = (int)(ExploreSettings.Instance.m_MiddleHorizontalHelixPoints * (1 + ExploreSettings.Instance.m_BonusParam));
                }
                break;
            case ExploreComponent.ComponentType.Big_Horizontal_Helix:
                if (enterHeight > ExploreSettings.Instance.m_SpecialHeightThreshold)
                {
                    points = (int)(ExploreSettings.Instance.m_BigHorizontalHelixPoints * (1 + ExploreSettings.Instance.m_BonusParam));
                }
                break;
            case ExploreComponent.ComponentType.Small_Power_Up_Hill:
				// Power-up hills give a fixed score whatever the speed or height.
				points = ExploreSettings.Instance.m_SmallPowerUpPoints;
                break;
            case ExploreComponent.ComponentType.Big_Power_Up_Hill:
				points = ExploreSettings.Instance.m_BigPowerUpPoints;
                break;
            case ExploreComponent.ComponentType.Straight_Line:
                // Ordinary pieces earn their base points plus 1 for each common threshold
                // exceeded. A base of 1 with both thresholds exceeded gives 3.
                points += ExploreSettings.Instance.m_StraightTrackPoints;
                if (enterSpeed > ExploreSettings.Instance.m_CommonSpeedThreshold)
                    points++;
                if (enterHeight > ExploreSettings.Instance.m_CommonHeightThreshold)
                    points++;
                break;
            case ExploreComponent.ComponentType.Big_Up_Hill:
            case ExploreComponent.ComponentType.Small_Up_Hill:
            case ExploreComponent.ComponentType.Big_Down_Hill:
            case ExploreComponent.ComponentType.Small_Down_Hill:
                points += ExploreSettings.Instance.m_VerticalTrackPoints;
                if (enterSpeed > ExploreSettings.Instance.m_CommonSpeedThreshold)
                    points++;
                if (enterHeight > ExploreSettings.Instance.m_CommonHeightThreshold)
                    points++;
                break;
            case ExploreComponent.ComponentType.Big_Left_Turn:
            case ExploreComponent.ComponentType.Small_Left_Turn:
            case ExploreComponent.ComponentType.Big_Right_Turn:
            case ExploreComponent.ComponentType.Small_Right_Turn:
                points += ExploreSettings.Instance.m_HorizontalTrackPoints;
                if (enterSpeed > ExploreSettings.Instance.m_CommonSpeedThreshold)
                    points++;
                if (enterHeight > ExploreSettings.Instance.m_CommonHeightThreshold)
                    points++;
                break;
            default:
                break;
        }

        // Only a positive result changes the score and plays the collect animation. Zero-point
        // pieces update nothing.
        if (points > 0)
        {
            m_Points += points;
            TipNode.PlayCollectPointsAnimation();
            TipNode.SetCurrentScore(m_Points.ToFloat());
        }
    }

    public virtual void RunComplete()
    {
        // In the base class, reaching the end of the whole track simply switches to idle.
        Idle();
    }

    public virtual void TriggerEndPoint(GameObject endPos)
    {
		// Resets the car's speed when it reaches an end point. Overrides can add level-completion
		// handling.
		CarMotion.ResetSpeed();
    }

    /// <summary>
    /// 获得本地化编码
    /// </summary>
    public string GetString(int id, params object[] args)
    {
        // Looks up localized text by ID and fills it with args.
        return LocalizationConfig.Instance.GetStringById(id, args);
    }

    /// <summary>
    /// Collision到場景而い
    /// </summary>
    public void TriggerCollisionTerrain()
    {
        // The game is set to idle before the car handles the terrain hit, so the camera is already
        // switching to third person.
        Idle();
        m_CarMotion.OnTerrain();
    }

    /// <summary>
    /// 开始运行
    /// </summary>
    public void StartRun()
    {
        // A run needs at least one placed component; otherwise the player gets the
        // not-enough-rails tip.
        if (m_CreateRail.ComponentNumber > 0)
        {
            m_CarMotion.StartRunning(m_CreateRail.ComponentList);
            m_Status = ExploreStatus.Running;
            m_CameraControl.FirstPersonView();
            // Score and stars are reset at the start of each run.
            m_Points = new Float(0f);
            m_CollectedStars = new Int(0);
            // The tip node is fetched fresh here rather than through the cached TipNode.
            PageManager.Instance.CurrentPage.GetNode<ExploreTipNode>().CloseMissionPad();
        }
        else
        {
            Tip(ExploreStrings.NotEnoughRails);
        }
    }

    /// <summary>
    /// 开始运行
    /// </summary>
    public void StartRun(int levelID)
    {
        // Runs from that level's first component, only if components exist beyond that index. For
        // example, a start index of 5 with 8 components starts the run at index 5. Otherwise
        // nothing happens and no tip is shown.
        if (m_CreateRail.ComponentNumber > m_LevelStartComponentID[levelID])
        {
            m_CarMotion.StartRunningAtLevel(m_CreateRail.ComponentList, m_LevelStartComponentID[levelID]);
            m_Status = ExploreStatus.Running;
            m_CameraControl.FirstPersonView();
            m_Points = new Float(0f);
            m_CollectedStars = new Int(0);
            PageManager.Instance.CurrentPage.GetNode<ExploreTipNode>().Close(false);
			// The car also starts with the configured default power-up speed.
			CarMotion.SetPowerUpSpeed(ExploreSettings.Instance.m_DefaultPowerUpSpeed);
        }
    }

    /// <summary>
    /// 运行停止
    /// </summary>
    public virtual void StopRun()
    {
        // Nothing happens from the main UI, before the camera component exists, or when the rail
        // has no end point yet.
        if (m_Status == ExploreStatus.MainUI || m_CameraControl == null || m_CreateRail.CurrentRailEndPos == null)
            return;
        m_CameraControl.SetCameraToDefaultPos();
        // The camera is centred on the rail's current end so building can continue from there.
        m_CameraControl.MoveToPos(m_CreateRail.CurrentRailEndPos.position);
        m_CarMotion.StopRunning();
        AudioManager.Instance.StopSfx();
        m_Status = ExploreStatus.Building;
        // Only the displayed score is zeroed; m_Points is reset at the next StartRun.
        TipNode.SetCurrentScore(0f);
    }

    public void RailCollision(ExploreComponent com1, ExploreComponent com2)
    {
        // Overlap handling between two rail pieces is done by the rail script.
        m_CreateRail.RailCollision(com1, com2);
    }

    public void RailCollisionExit(ExploreComponent com)
    {
        m_CreateRail.RailCollisionExit(com);
    }

    /// <summary>
    /// 切换待机状態
    /// </summary>
    public virtual void Idle()
    {
        // The status changes before the camera and car switch, so anything reacting to them
        // already sees Idle.
        m_Status = ExploreStatus.Idle;
        CameraControl.ThirdPersonView();
        CarMotion.Idle();
    }

    public void Tip(int stringID, params object[] args)
    {
        string msg = GetString(stringID, args);
        // The message is shown as a floating tip.
        PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, msg);
    }

    public void CheckLevelUp()
    {
        // Moving past the last level only sets m_AllFinished, with no level reinitialisation. With
        // 5 levels, leaving level 5 makes the ID 6 and sets the flag. The completed record is not
        // changed and nothing is saved here.
        m_CurrentLevelID++;
        if (m_CurrentLevelID > m_LevelNumbers)
        {
            m_AllFinished = true;
        }
        else
        {
            LevelInfoInit();
        }
    }

    /// <summary>
    /// 游戏升级
    /// </summary>
    public virtual void LevelUp()
    {
        // The run is stopped first, so the camera and status are back in building mode before the
        // level-up state replaces them.
        StopRun();

        // If no next level exists, the page just returns to building mode.
        if (m_CurrentLevelID + 1 <= m_LevelNumbers)
        {
            // NextLevel already rebuilds the areas and saves. m_CurrentAreas therefore holds the
            // new level's cells by the time the effect below uses them.
            NextLevel();
            AddCurrentLevelPresent();
            m_Status = ExploreStatus.LevelUpAnimation;

            //调整摄像机
            m_CameraControl.StartLevelUPRotate(m_CreateRail.CurrentRailEndPos.position);
            // The animation timer starts from its full configured length.
            m_LevelUpAnimationTimer = ExploreSettings.Instance.m_LevelUpAnimationLength;
            (PageManager.Instance.CurrentPage as ExplorePage).CloseAllNode();
            PageManager.Instance.CurrentPage.GetNode<ExploreMaskNode>().Open();
            m_LevelUpEffect.CreateLevelUpEffect(m_CurrentAreas,m_GridWidth,m_GridNumberInARow);
            // Saves again after the level present is added.
            SaveData();
        }
        else
        {
            (PageManager.Instance.CurrentPage as ExplorePage).EnterBuilding();
        }
    }
    /// <summary>
    /// 每日奖励，随机生成六个组件
    /// </summary>
    public static string[] GetRandomSixProps()
    {
        // Loads the track config here so the method also works without a manager instance.
        ConfigUtils.LoadConfig(typeof(ExploreTrackConfig));
        var trackConfig = ConfigUtils.GetConfig<ExploreTrackConfig>()._items;
        var comAllKeys = new List<int>();
        var comImportantKeys = new List<int>();
        foreach (var key in trackConfig.Keys)
        {
            comAllKeys.Add(key);
            // Type-1 entries go into a second pool for the two extra draws.
            if (trackConfig[key].type == 1)
            {
                comImportantKeys.Add(key);
            }
        }
        
        var props = new List<string>();
        // Four draws come from all keys and two from the type-1 keys, six in total. Draws are
        // independent, so duplicates are possible, and the type-1 pool must not be empty.
        // Random.Range with int bounds never returns the maximum.
        for (int i = 0; i < 4; i++)
        {
            int ran = UnityEngine.Random.Range(0, comAllKeys.Count);
            props.Add(comAllKeys[ran].ToString());
            // Each pick is credited to the free-mode inventory at once, and each credit saves.
            AddComponentToFreeLevel(comAllKeys[ran]);
        }

        for (int i = 0; i < 2; i++)
        {
            int ran = UnityEngine.Random.Range(0, comImportantKeys.Count);
            props.Add(comImportantKeys[ran].ToString());
            AddComponentToFreeLevel(comImportantKeys[ran]);
        }
        return props.ToArray();
    }

    public static void AddComponentToFreeLevel(int id, int number = 1)
    {
        // Reads the save data, rewrites the free-mode count string, then writes the save.
        var data = SaveDataUtils.GetSaveData<ExploreData>();
        data.FreeComponentNumber = AddComponentToDataString(id, number, data.FreeComponentNumber);
        SaveDataUtils.Save<ExploreData>();
    }

    static string AddComponentToDataString(int id, int number, string data)
    {
        // An empty inventory is first seeded with a 0 count for every special component ID from
        // first to last.
        if (string.IsNullOrEmpty(data))
        {
            var sb = new StringBuilder();
            for (int i = ExploreCreateRail.FirstSpecialComponentID; i <= ExploreCreateRail.LastSpecialComponentID; i++)
            {
                sb.Append(i.ToString() + ";0|");
            }
            data = sb.ToString();
        }
        var comAllNumber = data.Split('|');
        for (int i = 0; i < comAllNumber.Length; i++)
        {
            if (!string.IsNullOrEmpty(comAllNumber[i]))
            {
                var comKeyValue = comAllNumber[i].Split(';');
                // Only an ID that already has an entry is updated; an ID missing from the string
                // is not added. int.Parse throws if an entry is malformed.
                if (int.Parse(comKeyValue[0]) == id)
                {
                    int comrailNumber = int.Parse(comKeyValue[1]) + number;
                    // Replaces the ";count" part of the entry. With data "10;0|11;2|", id 11 and
                    // number 1, the entry becomes "11;3".
                    comAllNumber[i] = comAllNumber[i].Replace(";" + comKeyValue[1], ";" + comrailNumber.ToString());
                }
            }
        }
        var sb1 = new StringBuilder();
        for (int i = 0; i < comAllNumber.Length; i++)
        {
            // Empty pieces, such as the one after the trailing '|', are skipped, and every kept
            // entry gets '|' back, so the output keeps the "id;count|" form.
            if (!string.IsNullOrEmpty(comAllNumber[i]))
            {
                sb1.Append(comAllNumber[i]);
                sb1.Append('|');
            }
        }
        return sb1.ToString();
    }

    /// <summary>
    /// 保存数据方法
    /// </summary>
    /// <param name="teachingSave">教学存档</param>
    public virtual void SaveData(bool teachingSave = false)
    {
    }

    private void OnGUI()
    {
        // Drawn only when the global debug flag and this manager's _show flag are both set.
        // Buttons are 100x50 rects in two columns at x 50 and 150.
        if (DebugConfigController.Instance._Debug && _show)
        {
            if (GUI.Button(new Rect(50, 50, 100, 50), "ResetSave"))
            {
                // Writes default values straight to the saved Explore data. The manager's
                // in-memory level and component state stay as they are.
                var saveData = SaveDataUtils.GetSaveData<ExploreData>();
                saveData.ChallengeData = string.Empty;
                saveData.FreeData = string.Empty;
                saveData.TeachCurrentLevel = 1;
                saveData.TeachHighestLevel = 0;
                saveData.TeachLevelData = string.Empty;
                saveData.FreeHighScore = 0;
                saveData.ChallengeComponentNumber = string.Empty;
                saveData.FreeComponentNumber = string.Empty;
                saveData.TeachComponentNumber = string.Empty;
                saveData.TeachingTutorialStatus = 0;
                saveData.TodayPropsData = string.Empty;
                saveData.ChallengeHighestLevel = 0;
                SaveDataUtils.Save<ExploreData>();
            }

            if (GUI.Button(new Rect(50, 100, 100, 50), "ClearAll"))
            {
                m_CreateRail.DeleteComponentFromIndex(0, true);
            }

            if (GUI.Button(new Rect(50, 150, 100, 50), "ClearSphere"))
            {
                GameObject[] sphereList = GameObject.FindGameObjectsWithTag("DebugSphere");
                for (int i = 0; i < sphereList.Length; i++)
                {
                    Destroy(sphereList[i]);
                }
            }

            if (GUI.Button(new Rect(50, 200, 100, 50), "Reset Camera Pos"))
            {
                // Toggles the hang-up camera object on or off.
                if (m_HangUpCamera.activeSelf)
                {
                    m_HangUpCamera.SetActive(false);
                }
                else
                {
                    m_HangUpCamera.SetActive(true);
                }
            }

            if (GUI.Button(new Rect(50, 250, 100, 50), "Add Components"))
            {
                List<string> keys = new List<string>(m_CreateRail.ComponentLeftNumber.Keys);
                for (int i = 0; i < m_CreateRail.ComponentLeftNumber.Count; i++)
                {
                    // Adds 10 to every remaining count and pushes each new count to the building
                    // UI.
                    m_CreateRail.ComponentLeftNumber[keys[i]] += 10;
                    PageManager.Instance.CurrentPage.GetNode<ExploreBuildingNode>().SetComponentLeftNumber(m_CreateRail.GetComponentNameByID(keys[i]), m_CreateRail.ComponentLeftNumber[keys[i]].ToInt());
                }
            }

            if (GUI.Button(new Rect(150, 50, 100, 50), "Get Info"))
            {
                if (m_CreateRail.ComponentList.Count > 0)
                {
                    // Logs the track in the same "type|" format that GetComString produces.
                    StringBuilder ComNumberSB = new StringBuilder();
                    int comID = 0;
                    for (int i = 0; i < m_CreateRail.ComponentList.Count; i++)
                    {
                        comID = (int)m_CreateRail.ComponentList[i].Type;
                        ComNumberSB.Append(comID.ToString());
                        ComNumberSB.Append("|");
                    }
                    LogManager.Log(ComNumberSB.ToString());
                }
            }

            if (GUI.Button(new Rect(150, 100, 100, 50), "SetDebugInfo"))
            {
                if (!string.IsNullOrEmpty(m_DebugComInfo))
                {
                    m_CreateRail.DeleteComponentFromIndex(0, true);
                    // Initializing is held only while CreateComponents runs, then the status
                    // returns to Building.
                    m_Status = ExploreStatus.Initializing;
                    m_CreateRail.CreateComponents(m_DebugComInfo);
                    m_Status = ExploreStatus.Building;
                }
            }

            if (GUI.Button(new Rect(150, 150, 100, 50), "UnlockAllModule"))
            {
                // Sets the completed record to 100 without saving it.
                m_CompletedHighestLevel = 100;
            }

            if (GUI.Button(new Rect(150, 200, 100, 50), "GetCameraConfig"))
            {
                // Logs camera data as "x;y;z|qx;qy;qz;qw|pitch|radius".
                LogManager.Log(CameraControl.CameraParent.position.x + ";" + CameraControl.CameraParent.position.y + ";" + CameraControl.CameraParent.position.z + "|" + CameraControl.CameraParent.rotation.x + ";" + CameraControl.CameraParent.rotation.y + ";" + CameraControl.CameraParent.rotation.z + ";" + CameraControl.CameraParent.rotation.w + "|" + CameraControl.PitchingValue + "|" + CameraControl.CameraRadiu);
            }

            // A new red 30-point style is built on every OnGUI call to show the car's current
            // speed.
            GUIStyle style = new GUIStyle();
            style.fontSize = 30;
            style.normal.textColor = Color.red;
            GUI.Label(new Rect(150, 250, 100, 50), "Speed:" + CarMotion.Speed.ToString(), style);
        }
    }
}
