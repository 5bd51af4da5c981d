/*
 * Runs the endless mode of the rail-building game. Init unpacks a positional argument array,
 * indexed by the constants below, into grid size, high score, component counts and layout. It then
 * builds the rail creator, areas, camera and end points, switches to Building, and may start the
 * first tutorial. On the first entry it adds bonus component counts taken from settings. When a
 * run completes it shows a result node, updates, uploads and saves a beaten high score, and writes
 * free-mode fields into the shared ExploreData save.
 */
using System.Collections.Generic;
using Miroza.UI;

/// <summary>
/// 无尽模式管理类
/// </summary>
public class ExploreFreeManager : ExploreManager
{
    #region Properities

    /// <summary>
    /// The member name becomes the tutorial path in StartTutorial, so renaming a member changes
    /// which tutorial loads.
    /// </summary>
    enum FreeTutorialStatus
    {
        Idle,
        Game_Ex_201,
    }

    /// <summary>
    /// Persisted through SaveData; Idle on load starts the Game_Ex_201 tutorial.
    /// </summary>
    FreeTutorialStatus m_FreeTutorialStatus;

    //免费零件的赠送次数
    int m_FreeFirstTimePresent;


    //0为最高分
    const int HighScore = 0;
    //1为当前方块
    const int ComString = 1;
    //2为格子的宽度
    const int GridWidth = 2;
    //3为当前零件Dictionary
    const int ComNumber = 3;

    /// <summary>
    /// Init's args must hold at least seven entries, in the order given by these indices.
    /// </summary>
    const int GridNumberInRow = 4;

    const int TutorialStatus = 5;

    const int FirstTimePresent = 6;

    #endregion Properities

    public ExploreFreeManager()
    {
    }

    public override void Init(params object[] args)
    {
        ExploreManager.Instance = this;
        m_Status = ExploreStatus.Initializing;
        m_FreeTutorialStatus = (FreeTutorialStatus)(int)args[TutorialStatus];

        // Grid values are read first because the rail creator and SetAreas both depend on them.
        m_GridWidth = (int)args[GridWidth];
        m_GridNumberInARow = (int)args[GridNumberInRow];
        m_CreateRail = new ExploreCreateRail(m_GridWidth, m_GridNumberInARow);

        SetGridWidth(m_GridWidth);
        SetAreas();
        m_HighestPoints = new Int((int)args[HighScore]);
        TipNode.SetHighScore((int)args[HighScore]);
        TipNode.SetCurrentScore(0);
        TipNode.CloseMissionPad();

        // Component counts must be loaded before AddFirstTimePresent adds its bonus to them with
        // +=.
        m_CreateRail.SetComponentNumber((string)args[ComNumber]);

        m_FreeFirstTimePresent = (int)args[FirstTimePresent];
        // A zero counter means the bonus was never granted; AddFirstTimePresent increments and
        // saves it, so it runs once.
        if (m_FreeFirstTimePresent == 0)
        {
            AddFirstTimePresent();
        }

        SetStartPos(ExploreSettings.Instance.m_FreeStartPos, ExploreSettings.Instance.m_FreeStartEulerY);
        SetEndPos(ExploreSettings.Instance.m_FreeEndPos, ExploreSettings.Instance.m_FreeEndPosEulerY, true);

        // Camera and last pillar are anchored to the rail end position read after the start and
        // end points are set.
        m_CameraControl.Init(m_CreateRail.CurrentRailEndPos.position);
        m_CreateRail.SetLastPillarPos(m_CreateRail.CurrentRailEndPos.position);

        m_CreateRail.CreateComponents((string)args[ComString]);
        //更新每个零件对应ui的开启状态
        m_CreateRail.UpdateComponentButtonDisable();
        // Building is entered only after components and their buttons are ready.
        m_Status = ExploreStatus.Building;

        if (m_FreeTutorialStatus == FreeTutorialStatus.Idle)
        {
            StartTutorial((int)FreeTutorialStatus.Game_Ex_201, TutorialCallback);
        }
    }

    public override void StartTutorial(int status, System.Action callback = null)
    {
        // With teaching disabled, status and m_TutorialRunning stay unchanged, so SaveData is not
        // blocked.
        if (ExploreSettings.Instance.m_TeachEnable)
        {
            m_FreeTutorialStatus = (FreeTutorialStatus)status;
            Miroza.Tutorial.TutorialManager.Instance.StartTutorial("App/" + m_FreeTutorialStatus.ToString(), callback);
            m_TutorialRunning = true;
        }
    }

    protected override void SetAreas()
    {
        base.SetAreas();

        // Collects every area index from 0 to n*n-1; with 4 per row that is 0 to 15.
        List<int> list = new List<int>();
        list.Add(0);
        for (int i = 1; i < m_GridNumberInARow * m_GridNumberInARow; i++)
        {
            list.Add(i);
        }

        CreateAreas(list);
    }

    void AddFirstTimePresent()
    {
        Dictionary<string, int> dic = new Dictionary<string, int>();
        // The setting has the form "id;count|id;count". For example, "a;2|b;3" adds 2 to a and 3
        // to b. A repeated id throws from Dictionary.Add. An empty setting adds nothing, but the
        // counter is still incremented and saved.
        if (!string.IsNullOrEmpty(ExploreSettings.Instance.m_FreeFirstTimePresent))
        {
            string[] fs = ExploreSettings.Instance.m_FreeFirstTimePresent.Split('|');
            for (int i = 0; i < fs.Length; i++)
            {
                string[] s = fs[i].Split(';');
                dic.Add(s[0], int.Parse(s[1]));
            }
        }
        foreach (var kv in dic)
        {
            m_CreateRail.ComponentLeftNumber[kv.Key] += kv.Value;

            string comName = m_CreateRail.GetComponentNameByID(kv.Key);
            // Mirrors each new count onto the building node's button for that component.
            Miroza.UI.PageManager.Instance.CurrentPage.GetNode<ExploreBuildingNode>().SetComponentLeftNumber(comName, m_CreateRail.ComponentLeftNumber[kv.Key].ToInt());
        }

        m_FreeFirstTimePresent++;

        // Passing true forces the save even while a tutorial runs.
        SaveData(true);
    }

    public override void TriggerEndPoint(UnityEngine.GameObject endPos)
    {
        // Hitting the current level's own destination is ignored; only other end points reach the
        // base handling.
        if (m_CreateRail.CurrentLevelDestinationPoint.parent.gameObject == endPos)
        {
            return;
        }
        base.TriggerEndPoint(endPos);
    }

    public override void RunComplete()
    {
        base.RunComplete();
        PageManager.Instance.CurrentPage.AddNode<GameSuccessNode>();
        var gsn = PageManager.Instance.CurrentPage.GetNode<GameSuccessNode>();
        gsn.SetAction("BtnGroup/BtnContinue", delegate ()
        {
            StopRun();
            gsn.Close();
        });
        //最终结果百分数累加变量
        float finalResult = 0;
        // This gives a capped percentage. For example, 450 points with a parameter of 500 gives
        // 0.9, shown as 90. 600 points gives 1.2, capped at 0.99, shown as 99.
        finalResult = m_Points.ToFloat() / ExploreSettings.Instance.m_ExceedParam;
        if (finalResult > 0.99f)
        {
            finalResult = 0.99f;
        }
        finalResult *= 100;
        // Truncated points must strictly exceed the record; a tie takes the ordinary success
        // branch.
        if ((int)m_Points.ToFloat() > m_HighestPoints)
        {
            gsn.SetAttribute(
                GetString(ExploreStrings.ExploreGameName),
                false,
                GetString(ExploreStrings.NewRecord),
                GetString(ExploreStrings.GetPoints) + m_Points.ToFloat().ToString("F0"),
                GetString(ExploreStrings.HistoryHighPoints) + m_HighestPoints.ToString(),
                true,
                GetString(ExploreStrings.BetterThanFriends, finalResult.ToString("F0")),
                true
                );
            // The record is replaced only after the dialog is built, so the dialog still shows the
            // previous high score.
            m_HighestPoints = new Int((int)m_Points.ToFloat());
            HttpConnection.Instance.Request(HttpConnection.Instance.Url_Explore_UpdateScore, null, m_HighestPoints.ToString());
            TipNode.SetHighScore(m_HighestPoints.ToInt());
            SaveData();
        }
        else
        {
            gsn.SetAttribute(
               GetString(ExploreStrings.ExploreGameName),
               false,
               GetString(ExploreStrings.GameSucceed),
               GetString(ExploreStrings.GetPoints) + m_Points.ToFloat().ToString("F0"),
               GetString(ExploreStrings.HistoryHighPoints) + m_HighestPoints.ToString(),
               false,
               GetString(ExploreStrings.BetterThanFriends, finalResult.ToString("F0")),
               true
               );
        }
        gsn.SetShareData(ShareType.ExploreFree, m_Points.ToString());
        // Returns the UI from running to building for the next run.
        PageManager.Instance.CurrentPage.GetNode<ExploreBuildingNode>().Open();
        PageManager.Instance.CurrentPage.GetNode<ExploreRunningNode>().Close(false);
    }

    public override void SaveData(bool teachingSave = false)
    {
        // Ordinary saves are skipped while a tutorial runs, so tutorial progress is not persisted
        // unless a teaching save is forced.
        if (m_TutorialRunning && !teachingSave)
        {
            return;
        }
        var data = Miroza.SaveData.SaveDataUtils.GetSaveData<ExploreData>();
        data.FreeData = GetComString();
        data.FreeComponentNumber = GetComNumber();
        data.FreeHighScore = m_HighestPoints.ToInt();
        data.FreeTutorialStatus = (int)m_FreeTutorialStatus;
        data.FreeFirstTimeAddPresent = m_FreeFirstTimePresent;
        Miroza.SaveData.SaveDataUtils.Save<ExploreData>();
    }
}
