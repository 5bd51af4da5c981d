/*
 * Runs the challenge mode of the explore game. Init reads saved progress from a positional
 * argument array, places one numbered end pad per configured level, and rebuilds stars and
 * buildable areas for every level up to the highest completed one. While the player builds and
 * runs, CollectStar counts pickups. On reaching the current level's pad, TriggerEndPoint either
 * shows the final success screen or offers a level-up through a prompt and LevelUpCallBack.
 * Tutorial progress (Game_Ex_301 then Game_Ex_302) and the best star count are kept in fields and
 * written out by SaveData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Miroza.Config;
using Miroza.SaveData;
using Miroza.Tutorial;
using DG.Tweening;
using Miroza.UI;

public class ExploreChallengeManager : ExploreManager
{
    /// <summary>
    /// 挑战模式的教学状态
    /// </summary>
    private enum ChallengeTutorialStatus
    {
        Idle,
        Game_Ex_301,
        Game_Ex_302,
    }

    /// <summary>
    /// Positions of each value inside the args array passed to Init. Callers must pack the saved
    /// values in exactly this order, and each one is cast directly, so a value of the wrong type
    /// throws InvalidCastException.
    /// </summary>
    const int CurrentLevel = 0;
    const int HighestStar = 1;
    const int ComString = 2;
    const int HighestLevel = 3;
    const int GridWidth = 4;
    const int ComNumberString = 5;
    const int GridNumberInRow = 6;
    const int TutorialStatus = 7;

    /// <summary>
    /// The success screen shows stars times this, e.g. 7 stars give 350 points.
    /// </summary>
    const int PointsPerStar = 50;

    /// <summary>
    /// SaveData stores this as an int and Init casts it back. Its enum name also forms the tutorial
    /// resource path in StartTutorial.
    /// </summary>
    ChallengeTutorialStatus m_ChallengeTutorialStatus;
    
    /// <summary>
    /// 当前挑战关卡的信息
    /// </summary>
    ExploreConfigItem m_CurrentChallengeLevelInfo;

    public ExploreConfigItem CurrentChallengeLevelInfo
    {
        get
        {
            return m_CurrentChallengeLevelInfo;
        }
    }
    
    /// <summary>
    /// 当前轮次的总星星数
    /// </summary>
    Int m_CurrentLevelAllStarNumber;

    public override void Init(params object[] args)
    {
        Instance = this;
        ConfigUtils.LoadConfig(typeof(ExploreConfig));

        // Grid size and the rail are set up first, because the start position, the last pillar and
        // the component layout below all go through m_CreateRail.
        m_GridWidth = (int)args[GridWidth];
        m_GridNumberInARow = (int)args[GridNumberInRow];
        SetGridWidth(m_GridWidth);
        m_CreateRail = new ExploreCreateRail(m_GridWidth, m_GridNumberInARow);
        m_CreateRail.SetComponentNumber((string)args[ComNumberString]);

        m_Status = ExploreStatus.Initializing;
        
        m_HighestPoints = new Int((int)args[HighestStar]);

        m_ChallengeTutorialStatus = (ChallengeTutorialStatus)(int)args[TutorialStatus];

        // A saved value below 1, such as 0 on a fresh save, is raised to 1, so level 1 always
        // counts as unlocked for stars and areas.
        if ((int)args[HighestLevel] < 1)
        {
            m_CompletedHighestLevel = 1;
        }
        else
        {
            m_CompletedHighestLevel = (int)args[HighestLevel];
        }


        m_HistoryEndPoint.Clear();
        // The start position always comes from the first level's config, whatever level the player
        // has reached.
        ExploreConfigItem config = ConfigUtils.GetConfig<ExploreConfig>().Get(FirstLevel);
        SetStartPos(config.m_StartPos, config.m_StartPosEulerY);     
        m_CreateRail.SetLastPillarPos(config.m_StartPos);

        // The level count is the number of config entries. TriggerEndPoint treats the level whose
        // id equals this count as the last one.
        List<int> configKeys = new List<int>(ConfigUtils.GetConfig<ExploreConfig>()._items.Keys);
        m_LevelNumbers = configKeys.Count;

        // The pad group is created once and reused if Init runs again, but new pads are
        // instantiated on every call.
        if (m_EndGroup == null)
        {
            m_EndGroup = new GameObject();
            m_EndGroup.name = "EndPosGroup";
        }
        for (int i = 0; i < configKeys.Count; i++)
        {
            int index = configKeys[i];

            ExploreConfigItem levelInfo = ConfigUtils.GetConfig<ExploreConfig>().Get(index);

            GameObject newEnd = GameObject.Instantiate(ResourceLoadUtils.Load<GameObject>("Explore/EndPos"));
            newEnd.transform.SetParent(m_EndGroup.transform);
            newEnd.name = "EndPos";
            // The legs collider is disabled here. Each pad's interface point child is stored under
            // its level id so LevelInfoInit can look up the current destination.
            newEnd.transform.FindChild("Legs").GetComponent<BoxCollider>().enabled = false;
            newEnd.transform.FindChild("Pad").gameObject.SetActive(true);
            ExploreEndPosSetting endPosSetting = newEnd.GetComponent<ExploreEndPosSetting>();
            endPosSetting.Init(levelInfo.m_EndPos, levelInfo.m_EndPosEulerY, null);
            endPosSetting.SetTextMeshString(index.ToString());
            Transform interfacePoint = newEnd.transform.Find("EndInterfacePoint");
            m_HistoryEndPoint.Add(index, interfacePoint);
        }

        //设置当前挑战的关卡
        m_CurrentLevelID = new Int(FirstLevel);
        // Play always starts at FirstLevel, not at the saved highest level; the saved value only
        // widens the stars and areas shown.
        LevelInfoInit();


        m_CameraControl.Init(m_CreateRail.CurrentRailEndPos.position);

        m_LevelStartComponentID.Clear();
        // The saved component layout is rebuilt after the rail and level info exist, and the
        // component buttons are then refreshed.
        m_CreateRail.CreateComponents((string)args[ComString]);
        m_CreateRail.UpdateComponentButtonDisable();

        m_Status = ExploreStatus.Building;

        // Only a save whose tutorial status is Idle receives the first level's components and
        // starts Game_Ex_301. Saves already past that step skip both.
        if (m_ChallengeTutorialStatus == ChallengeTutorialStatus.Idle)
        {
            AddCurrentLevelPresent();
            StartTutorial((int)ChallengeTutorialStatus.Game_Ex_301, TutorialCallback);
        }
    }

    public override void StartTutorial(int status, Action callback = null)
    {
        // When teaching is disabled nothing changes, not even the stored status, so SaveData keeps
        // the old value. The enum name forms the resource path, e.g. Game_Ex_301 gives
        // App/Game_Ex_301.
        if (ExploreSettings.Instance.m_TeachEnable)
        {
            m_ChallengeTutorialStatus = (ChallengeTutorialStatus)status;
            TutorialManager.Instance.StartTutorial("App/" + m_ChallengeTutorialStatus.ToString(), callback);
            m_TutorialRunning = true;
        }
    }

    public override void StartTutorialAfterGetItem()
    {
        // Moves from Game_Ex_301 to Game_Ex_302 after an item is received, unless the main UI is
        // showing; any other status leaves the tutorial alone.
        if (m_Status != ExploreStatus.MainUI && m_ChallengeTutorialStatus == ChallengeTutorialStatus.Game_Ex_301)
        {
            StartTutorial((int)ChallengeTutorialStatus.Game_Ex_302, TutorialCallback);
        }
    }



    protected override void LevelInfoInit()
    {
        // Cached first, because SetAreas, Update and TriggerEndPoint all read this field.
        m_CurrentChallengeLevelInfo = ConfigUtils.GetConfig<ExploreConfig>().Get(m_CurrentLevelID.ToInt());
        TipNode.SetLevelNumber(m_CompletedHighestLevel);
        SetStars();
        
        base.LevelInfoInit();

        // Points the rail at the current level's pad interface, taken from the pads built in Init.
        m_CreateRail.CurrentLevelDestinationPoint = m_HistoryEndPoint[m_CurrentLevelID.ToInt()];
    }

    protected override void SetAreas()
    {
        base.SetAreas();

        // Area 0 is always included, followed by every area of each level whose id is up to the
        // highest completed one. E.g. highest 2, with level areas {1} and {2,3}, gives {0,1,2,3}.
        // Duplicates across levels are passed on as they are.
        List<int> newArea = new List<int>();

        newArea.Add(0);

        // m_CurrentAreas holds only the current level's own areas, apart from the full set that
        // gets drawn.
        m_CurrentAreas = m_CurrentChallengeLevelInfo.m_Areas;

        List<int> configKeys = new List<int>(ConfigUtils.GetConfig<ExploreConfig>()._items.Keys);
        for (int i = 0; i < configKeys.Count; i++)
        {
            int index = configKeys[i];
            if (index <= m_CompletedHighestLevel)
            {
                List<int> areas = ConfigUtils.GetConfig<ExploreConfig>().Get(index).m_Areas;
                foreach (int area in areas)
                {
                    newArea.Add(area);
                }
            }
        }

        CreateAreas(newArea);
    }

    /// <summary>
    /// Rebuilds every star of every unlocked level, so stars collected in an earlier run reappear.
    /// It is called from LevelInfoInit and again after StopRun.
    /// </summary>
    void SetStars()
    {
        //清空
        if (m_Stars.Count > 0)
        {
            for (int i = m_Stars.Count - 1; i >= 0; i--)
            {
                GameObject.Destroy(m_Stars[i]);
            }
            m_Stars.Clear();
        }

        List<int> configKeys = new List<int>(ConfigUtils.GetConfig<ExploreConfig>()._items.Keys);

        for (int i = 0; i < configKeys.Count; i++)
        {
            int index = configKeys[i];
            if (index <= m_CompletedHighestLevel)
            {
                ExploreConfigItem levelInfo = ConfigUtils.GetConfig<ExploreConfig>().Get(index);
                if (levelInfo.m_Stars != null)
                {
                    // Parent objects are found by name and reused, so repeated calls don't add a
                    // new parent per level. Their old stars were destroyed above.
                    GameObject starRoot = GameObject.Find("StarParent" + index.ToString());
                    if (starRoot == null)
                    {
                        starRoot = new GameObject();
                        starRoot.name = "StarParent" + index.ToString();
                        starRoot.transform.SetParent(m_TempGameObjectRoot.transform);
                    }

                    for (int j = 0; j < levelInfo.m_Stars.Length; j++)
                    {
                        GameObject star = GameObject.Instantiate(ResourceLoadUtils.Load<GameObject>("Explore/Star"));
                        star.name = "Star";
                        star.transform.position = levelInfo.m_Stars[j];
                        m_Stars.Add(star);

                        star.transform.SetParent(starRoot.transform, true);
                    }
                }
            }
        }

        // The total counts star positions for ids 1 up to the highest completed level, e.g. levels
        // with 3 and 2 stars give 5.
        m_CurrentLevelAllStarNumber = new Int(GetAllStarNumber());

        TipNode.SetMissionText(m_CurrentLevelAllStarNumber.ToInt());
        TipNode.SetStarNumber(m_CollectedStars.ToInt(), m_CurrentLevelAllStarNumber.ToInt());
    }

    /// <summary>
    /// Walks ids one by one from 1 instead of using the config keys, and skips ids whose config is
    /// null or has no stars.
    /// </summary>
    int GetAllStarNumber()
    {
        int AllStarNumber = 0;
        for (int i = 1; i <= m_CompletedHighestLevel; i++)
        {
            ExploreConfigItem item = ConfigUtils.GetConfig<ExploreConfig>().Get(i);
            if (item != null && item.m_Stars != null)
            {
                AllStarNumber += item.m_Stars.Length;
            }
        }

        return AllStarNumber;
    }
    protected override void AddCurrentLevelPresent()
    {
        // Adds each component the current level grants to the rail's remaining count and pushes
        // the new number to the building UI, so repeated grants pile up.
        foreach (KeyValuePair<string, int> present in m_CurrentChallengeLevelInfo.m_UseableComponents)
        {
            m_CreateRail.ComponentLeftNumber[present.Key] += present.Value;
            string comName = m_CreateRail.GetComponentNameByID(present.Key);
            PageManager.Instance.CurrentPage.GetNode<ExploreBuildingNode>().SetComponentLeftNumber(comName, m_CreateRail.ComponentLeftNumber[present.Key].ToInt());
        }
    }

    protected override void Update()
    {
        // Counts the level-up timer down by frame time. Once it reaches zero, building resumes,
        // the camera rotation, mask and effects are cleared, and the level's items are offered.
        if (m_Status == ExploreStatus.LevelUpAnimation)
        {
            m_LevelUpAnimationTimer -= Time.deltaTime;
            if (m_LevelUpAnimationTimer <= 0)
            {
                m_Status = ExploreStatus.Building;

                m_CameraControl.StopLevelUPRotate();
                PageManager.Instance.CurrentPage.GetNode<ExploreMaskNode>().Close(false);
                m_LevelUpEffect.CloseAllEffect();
                // Granted components are expanded to one entry per unit for the item pad, e.g.
                // {A:2, B:1} becomes A, A, B. With no components granted, the page goes straight
                // into building.
                if (m_CurrentChallengeLevelInfo.m_UseableComponents != null && m_CurrentChallengeLevelInfo.m_UseableComponents.Count > 0)
                {
                    List<string> items = new List<string>();
                    foreach (KeyValuePair<string, int> pair in m_CurrentChallengeLevelInfo.m_UseableComponents)
                    {
                        for (int i = 0; i < pair.Value; i++)
                        {
                            items.Add(pair.Key);
                        }
                    }

                    PageManager.Instance.CurrentPage.GetNode<ExploreBonusNode>().ShowItemPad(items.ToArray(), false);
                }
                else
                {
                    (PageManager.Instance.CurrentPage as ExplorePage).EnterBuilding();
                }
            }
        }
    }

    public override void TriggerEndPoint(GameObject endPos)
    {
        // Only the current level's pad counts. The stored destination is the pad's interface
        // child, so its parent is the pad object. Reaching any other pad only resets the car's
        // speed.
        if (m_CreateRail.CurrentLevelDestinationPoint.parent.gameObject == endPos)
        {
            // Passes when enough stars have been collected, or when this level was already
            // completed before, whatever the stars.
            if (m_CollectedStars >= m_CurrentChallengeLevelInfo.m_TargetStarNumber || m_CompletedHighestLevel >= m_CurrentLevelID)
            {
                // A level id equal to the number of configured levels ends the challenge. The best
                // star count is saved if beaten, and continue on the success screen stops the run.
                if (m_CurrentLevelID == ConfigUtils.GetConfig<ExploreConfig>()._items.Count)
                {
                    if (m_CollectedStars > m_HighestPoints)
                    {
                        m_HighestPoints = m_CollectedStars;
                        SaveData();
                    }
                    PageManager.Instance.CurrentPage.AddNode<GameSuccessNode>(true);
                    GameSuccessNode gsn = PageManager.Instance.CurrentPage.GetNode<GameSuccessNode>();
                    gsn.SetAttribute(GetString(ExploreStrings.ExploreGameName),
                                    false,
                                    GetString(ExploreStrings.GameSucceed),
                                    string.Empty,
                                    GetString(ExploreStrings.StarsAddTo, m_CollectedStars, m_CollectedStars * PointsPerStar),
                                    false,
                                    string.Empty,
                                    true);
                    gsn.SetAction("BtnGroup/BtnContinue", () =>
                    {
                        StopRun();
                        gsn.Close(true);
                    });
                }
                else
                {
                    // For any other level the player is asked to confirm a level-up; declining
                    // stops the page instead.
                    PromptManager.Instance.MessageBox(PromptManager.Type.CheckTip, GetString(ExploreStrings.CouldLevelUp), delegate(PromptManager.Result result)
                    {
                        if (result == PromptManager.Result.Confirm)
                        {
                            LevelUpCallBack();
                        }
                        else
                        {
                            (PageManager.Instance.CurrentPage as ExplorePage).Stop();
                        }
                    });
                }
            }
            else
            {
                Tip(ExploreStrings.NotEnoughStars);
            }
        }
        else
        {
            CarMotion.ResetSpeed();
        }
    }

    public override void StopRun()
    {
        base.StopRun();
        // After the base stops the run, stars are respawned and the mission pad reopens, unless
        // the main UI is up or the camera or rail end is missing.
        if (m_Status != ExploreStatus.MainUI && m_CameraControl != null && m_CreateRail.CurrentRailEndPos != null)
        {
            SetStars();
            PageManager.Instance.CurrentPage.GetNode<ExploreTipNode>().OpenMissionPad();
        }
    }

    /// <summary>
    /// Sound, counter and animation update on every call, even for a star not in m_Stars. Only
    /// tracked stars are removed and destroyed.
    /// </summary>
    public void CollectStar(GameObject star)
    {
        AudioManager.Instance.PlaySfx("Star", false, true);
        m_CollectedStars++;
        TipNode.SetStarNumber(m_CollectedStars.ToInt(), m_CurrentLevelAllStarNumber.ToInt());

        TipNode.PlayCollectStarAnimation();

        if (m_Stars.Contains(star))
        {
            m_Stars.Remove(star);
            GameObject.Destroy(star);
        }
    }

    public override void LevelUp()
    {
        // Updates the in-memory best star count before the base level-up; nothing is written to
        // disk here.
        if (m_CollectedStars > m_HighestPoints)
        {
            m_HighestPoints = m_CollectedStars;
        }
        base.LevelUp();
    }

    /// <summary>
    /// Shows the success screen with the new-region message. The level-up itself runs only when
    /// continue is pressed, and then the screen closes.
    /// </summary>
    void LevelUpCallBack()
    {
        PageManager.Instance.CurrentPage.AddNode<GameSuccessNode>(true);
        GameSuccessNode gsn = PageManager.Instance.CurrentPage.GetNode<GameSuccessNode>();
        gsn.SetAttribute(GetString(ExploreStrings.ExploreGameName),
                        false,
                        GetString(ExploreStrings.GameSucceed),
                        GetString(ExploreStrings.CongratulationToOpenNewRegion),
                        GetString(ExploreStrings.StarsAddTo, m_CollectedStars, m_CollectedStars * PointsPerStar),
                        false,
                        string.Empty,
                        true);

        gsn.SetAction("BtnGroup/BtnContinue", () =>
        {
            LevelUp();
            gsn.Close(true);
        });
    }

    /// <summary>
    /// Empty override, so completing a component runs no base behaviour in challenge mode.
    /// </summary>
    protected override void ComponentCompleted(ExploreComponent.ComponentType type, float enterSpeed, float enterHeight)
    {
    }

    public override void SaveData(bool teachingSave = false)
    {
        // Normal saves are skipped while a tutorial runs; pass teachingSave as true to save during
        // one.
        if (m_TutorialRunning && !teachingSave)
        {
            return;
        }

        // Writes the component layout, component counts, best stars, highest completed level and
        // tutorial status into the shared explore save, then persists it.
        ExploreData data = SaveDataUtils.GetSaveData<ExploreData>();
        data.ChallengeData = GetComString();
        data.ChallengeComponentNumber = GetComNumber();
        data.ChallengeHighScore = m_HighestPoints.ToInt();
        data.ChallengeHighestLevel = m_CompletedHighestLevel;
        data.ChallengeTutorialStatus = (int)m_ChallengeTutorialStatus;
        SaveDataUtils.Save<ExploreData>();
    }
}
