/*
 * Runs the explore mode's teaching levels on top of ExploreManager. Init takes saved progress as a
 * positional args array, places an end marker for each configured helper level, loads FirstLevel
 * and, at step Idle, grants that level's components and starts the first tutorial.
 * m_TeachingTutorialStatus is shared state that decides which tutorial runs, whether components
 * are granted, which result text appears and what SaveData stores. Reaching the current marker
 * opens the result panel, whose Continue button calls LevelUp, and Update waits out the level-up
 * animation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Miroza.Sound;
using Miroza.Tutorial;
using Miroza.UI;

public class ExploreTeachManager : ExploreManager
{
    /*
      教学管理器
    ##################################################################
     */
    private const int CurrentLevel = 0;
    /// <summary>
    /// Positions in Init's args array: 1 is the component layout string, 2 the highest completed
    /// level, 3 the grid width, 4 the component count string, 5 the tutorial step as an int, 6 the
    /// grid count per row.
    /// </summary>
    private const int ComString = 1;
    private const int HighestLevel = 2;
    private const int GridWidth = 3;
    private const int ComNumberString = 4;
    private const int TutorialStatus = 5;
    private const int GridNumberInRow = 6;

    /// <summary>
    /// Config entry for the current level, refreshed by LevelInfoInit; SetAreas, Update and
    /// AddCurrentLevelPresent read its areas and granted components.
    /// </summary>
    ExploreHelperConfigItem m_CurrentHelperLevelInfo;
    public ExploreHelperConfigItem CurrentHelperLevelInfo
    {
        get
        {
            return m_CurrentHelperLevelInfo;
        }
    }
    /// <summary>
    /// StartTutorial turns a member name into a tutorial ID, e.g. "App/Game_Ex_101", and SaveData
    /// stores the int value that Init casts back, so renaming or reordering members changes both.
    /// </summary>
    enum TeachingTutorialStatus
    {
        Idle,
        Game_Ex_101,
        Game_Ex_102,
    }
    TeachingTutorialStatus m_TeachingTutorialStatus;
    /// <summary>
    /// Order matters: the rail builder must exist before the start position and components are set,
    /// and every end marker must be in m_HistoryEndPoint before LevelInfoInit looks up the
    /// destination.
    /// </summary>
    public override void Init(params object[] args)
    {
        ExploreManager.Instance = this;
        Miroza.Config.ConfigUtils.LoadConfig(typeof(ExploreHelperConfig));

        m_GridWidth = (int)args[GridWidth];
        m_GridNumberInARow = (int)args[GridNumberInRow];
        SetGridWidth(m_GridWidth);
        m_CreateRail = new ExploreCreateRail(m_GridWidth, m_GridNumberInARow);
        m_CreateRail.SetComponentNumber((string)args[ComNumberString]);

        TipNode.SetHighScore(0);
        TipNode.SetCurrentScore(0.0f);
        TipNode.CloseMissionPad();
        m_Status = ExploreStatus.Initializing;
        // A value of 0 or less becomes 1.
        if ((int)args[HighestLevel] < 1)
        {
            m_CompletedHighestLevel = 1;
        }
        else
        {
            m_CompletedHighestLevel = (int)args[HighestLevel];
        }
        m_TeachingTutorialStatus = (TeachingTutorialStatus)(int)args[TutorialStatus];
        m_HistoryEndPoint.Clear();
        ExploreHelperConfigItem firstLevelItem = Miroza.Config.ConfigUtils.GetConfig<ExploreHelperConfig>().Get(FirstLevel);
        SetStartPos(firstLevelItem.m_StartPos, firstLevelItem.m_StartPosEulerY);
        m_CreateRail.SetLastPillarPos(firstLevelItem.m_StartPos);
        List<int> keys = new List<int>(Miroza.Config.ConfigUtils.GetConfig<ExploreHelperConfig>()._items.Keys);

        m_LevelNumbers = keys.Count;
        #region  创建终点
        // Made once and reused if Init runs again, while the markers are instantiated each time.
        if (m_EndGroup == null)
        {
            m_EndGroup = new GameObject();
            m_EndGroup.name = "EndPosGroup";
        }
        for (int i = 0; i < keys.Count; i++)
        {
            int key = keys[i];
            ExploreHelperConfigItem item = Miroza.Config.ConfigUtils.GetConfig<ExploreHelperConfig>().Get(key);

            GameObject Obj = Object.Instantiate(ResourceLoadUtils.Load<GameObject>(("Explore/EndPos")));
            Obj.transform.SetParent(m_EndGroup.transform);
            Obj.name = "EndPos";
            Obj.transform.FindChild("Legs").GetComponent<BoxCollider>().enabled = false;
            Obj.transform.FindChild("Pad").gameObject.SetActive(true);

            ExploreEndPosSetting setting = Obj.GetComponent<ExploreEndPosSetting>();
            setting.Init(item.m_EndPos, item.m_EndPosEulerY, null);
            setting.SetTextMeshString(key.ToString());

            // Stored by level key; LevelInfoInit makes the current level's point the rail
            // destination, and TriggerEndPoint compares its parent, the marker, with the object
            // reached.
            Transform interfacePoint = Obj.transform.Find("EndInterfacePoint");
            m_HistoryEndPoint.Add(key, interfacePoint);
        }
        #endregion

        m_CurrentLevelID = new Int(FirstLevel);
        LevelInfoInit();
        m_CameraControl.Init(m_CreateRail.CurrentRailEndPos.position);
        m_LevelStartComponentID.Clear();
        m_CreateRail.CreateComponents((string)args[ComString]);
        m_CreateRail.UpdateComponentButtonDisable();
        m_Status = ExploreStatus.Building;
        // Only at step Idle are the first level's components granted and Game_Ex_101 started; a
        // restored later step skips both.
        if (m_TeachingTutorialStatus == TeachingTutorialStatus.Idle)
        {
            AddCurrentLevelPresent();
            StartTutorial((int)TeachingTutorialStatus.Game_Ex_101, TutorialCallback);
        }
    }

    public override void StartTutorial(int status, System.Action callback = null)
    {
        // When teaching is disabled nothing changes, not even the step. Otherwise
        // m_TutorialRunning is set, which makes SaveData skip ordinary saves.
        if (ExploreSettings.Instance.m_TeachEnable)
        {
            m_TeachingTutorialStatus = (TeachingTutorialStatus)status;

            TutorialManager.Instance.StartTutorial("App/" + m_TeachingTutorialStatus.ToString(), callback);
            m_TutorialRunning = true;
        }
    }

    public override void StartTutorialAfterGetItem()
    {
        // From Game_Ex_101, and outside the main UI, this moves on to Game_Ex_102; any other step
        // does nothing.
        if (m_Status != ExploreStatus.MainUI && m_TeachingTutorialStatus == TeachingTutorialStatus.Game_Ex_101)
        {
            StartTutorial((int)TeachingTutorialStatus.Game_Ex_102, TutorialCallback);
        }
    }

    protected override void LevelInfoInit()
    {
        // Loads the current level's config and shows its number, runs the base setup, then points
        // the rail builder at that level's end marker.
        m_CurrentHelperLevelInfo = Miroza.Config.ConfigUtils.GetConfig<ExploreHelperConfig>().Get(m_CurrentLevelID.ToInt());
        TipNode.SetLevelNumber(m_CurrentHelperLevelInfo.m_LevelID);
        base.LevelInfoInit();
        m_CreateRail.CurrentLevelDestinationPoint = m_HistoryEndPoint[m_CurrentLevelID.ToInt()];
    }

    protected override void SetAreas()
    {
        base.SetAreas();
        // Starts with area 0 and adds the areas of every level whose key is at most the highest
        // completed level; e.g. highest 2 with level 1 → {1} and level 2 → {2, 3} gives {0, 1, 2,
        // 3}. Repeated indices are kept.
        List<int> areaList = new List<int>() { 0 };
        //总区域添加
        m_CurrentAreas = m_CurrentHelperLevelInfo.m_Areas;
        //历史区域添加
        List<int> keys = new List<int>(Miroza.Config.ConfigUtils.GetConfig<ExploreHelperConfig>()._items.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            int key = keys[i];
            if (key <= m_CompletedHighestLevel)
            {
                ExploreHelperConfigItem item = Miroza.Config.ConfigUtils.GetConfig<ExploreHelperConfig>().Get(key);
                foreach (var areaIndex in item.m_Areas)
                {
                    areaList.Add(areaIndex);
                }
            }
        }
        CreateAreas(areaList);
    }

    /// <summary>
    /// Replaces the base Update without calling it. When the level-up timer reaches 0, the state
    /// returns to Building and the camera spin, mask and effects are closed.
    /// </summary>
    protected override void Update()
    {
        if (m_Status == ExploreStatus.LevelUpAnimation)
        {
            m_LevelUpAnimationTimer -= Time.deltaTime;
            if (m_LevelUpAnimationTimer <= 0.0f)
            {
                m_Status = ExploreStatus.Building;
                m_CameraControl.StopLevelUPRotate();
                PageManager.Instance.CurrentPage.GetNode<ExploreMaskNode>().Close(false);
                m_LevelUpEffect.CloseAllEffect();
                if (m_CurrentHelperLevelInfo.m_UseableComponents != null && m_CurrentHelperLevelInfo.m_UseableComponents.Count > 0)
                {
                    List<string> showitems = new List<string>();
                    foreach (var item in m_CurrentHelperLevelInfo.m_UseableComponents)
                    {
                        for (int i = 0; i < item.Value; i++)
                        {
                            showitems.Add(item.Key);
                        }
                    }
                    PageManager.Instance.CurrentPage.GetNode<ExploreBonusNode>().ShowItemPad(showitems.ToArray(), false);
                }
                else
                {
                    ExplorePage page = PageManager.Instance.CurrentPage as ExplorePage;
                    page.EnterBuilding();
                }
            }
        }
    }

    protected override void AddCurrentLevelPresent()
    {
        // At step Idle each configured count is added to the remaining number, and the building
        // panel shows the new total.
        if (m_TeachingTutorialStatus == TeachingTutorialStatus.Idle)
        {
            foreach (var item in m_CurrentHelperLevelInfo.m_UseableComponents)
            {
                m_CreateRail.ComponentLeftNumber[item.Key] += item.Value;
                string comName = m_CreateRail.GetComponentNameByID(item.Key);
                PageManager.Instance.CurrentPage.GetNode<ExploreBuildingNode>().SetComponentLeftNumber(comName, m_CreateRail.ComponentLeftNumber[item.Key].ToInt());
            }
        }
    }

    public override void TriggerEndPoint(GameObject endPos)
    {
        // The destination point's parent is the current end marker, so only that marker shows the
        // teaching result; others go to the base handler.
        if (m_CreateRail.CurrentLevelDestinationPoint.parent.gameObject == endPos)
        {
            Idle();
            TeachResultPanelShow();
        }
        else
            base.TriggerEndPoint(endPos);

    }

    public override void SaveData(bool teachingSave = false)
    {
        // While a tutorial runs, only calls with teachingSave true get past this point and write.
        if (m_TutorialRunning && !teachingSave)
            return;
        ExploreData data = Miroza.SaveData.SaveDataUtils.GetSaveData<ExploreData>();
        data.TeachCurrentLevel = m_CurrentLevelID.ToInt();
        data.TeachLevelData = GetComString();
        data.TeachHighestLevel = m_CompletedHighestLevel;
        data.TeachComponentNumber = GetComNumber();
        data.TeachingTutorialStatus = (int)m_TeachingTutorialStatus;
        Miroza.SaveData.SaveDataUtils.Save<ExploreData>();
    }

    /// <summary>
    /// Left empty, so completing a component does nothing in teaching mode.
    /// </summary>
    protected override void ComponentCompleted(ExploreComponent.ComponentType type, float enterSpeed, float enterHeight)
    {
    }

    #region 结果面板
    /// <summary>
    /// A result at any step but Game_Ex_102 shows level-up and new-region text and grants config
    /// level 2's components; at Game_Ex_102 it shows the end tip. Continue calls LevelUp either
    /// way.
    /// </summary>
    void TeachResultPanelShow()
    {
        PageManager.Instance.CurrentPage.AddNode<GameSuccessNode>(true);
        GameSuccessNode gsn = PageManager.Instance.CurrentPage.GetNode<GameSuccessNode>();
        if (m_TeachingTutorialStatus != TeachingTutorialStatus.Game_Ex_102)
        {
            gsn.SetAttribute(GetString(ExploreStrings.ExploreGameName),
                                            false, GetString(ExploreStrings.GameSucceed), GetString(ExploreStrings.TeachingLevelUpTip), GetString(ExploreStrings.TeachingOpenNewRegion), false, string.Empty, true);
            // Set before SaveData(true), so the stored step is Game_Ex_102 and after a restore the
            // next result takes the other branch without granting again.
            m_TeachingTutorialStatus = TeachingTutorialStatus.Game_Ex_102;

            foreach (var item in Miroza.Config.ConfigUtils.GetConfig<ExploreHelperConfig>()._items[2].m_UseableComponents)
            {
                m_CreateRail.ComponentLeftNumber[item.Key] += item.Value;
                string comName = m_CreateRail.GetComponentNameByID(item.Key);
                PageManager.Instance.CurrentPage.GetNode<ExploreBuildingNode>().SetComponentLeftNumber(comName, m_CreateRail.ComponentLeftNumber[item.Key].ToInt());
            }
            SaveData(true);
        }
        else
        {
            gsn.SetAttribute(GetString(ExploreStrings.ExploreGameName),
                false, GetString(ExploreStrings.GameSucceed), string.Empty, GetString(ExploreStrings.TeachingEndTip), false, string.Empty, true);
        }
        gsn.SetAction("BtnGroup/BtnContinue", () =>
        {
            LevelUp();
            gsn.Close(true);
        });
    }
    #endregion
}
