/*
 * Sets up and runs a building scene whose grid comes from the free-mode values in ExploreSettings.
 * Init registers this object as the shared ExploreManager.Instance, then sizes the grid, builds
 * the rail creator, places start and end points, and creates components from the string in args[0]
 * before switching to Building. Reaching the level destination, finishing a run or going idle all
 * open the ExploreShowEndNode on the current ExplorePage. Init must run first, because every other
 * method uses the m_CreateRail it builds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Miroza.Sound;
using Miroza.Tutorial;
using Miroza.UI;

public class ExploreShowOtherManager : ExploreManager
{
    public override void Init(params object[] args)
    {
        // Assigned before anything else, because rail and pillar triggers report collisions
        // through ExploreManager.Instance.
        ExploreManager.Instance = this;
        m_Status = ExploreStatus.Initializing;
        m_GridNumberInARow = ExploreSettings.Instance.m_FreeGridNumberInARow;
        SetGridWidth(ExploreSettings.Instance.m_FreeGridWidth);
        // The rail creator takes the width and row count, so it must be built after both are set.
        m_CreateRail = new ExploreCreateRail(m_GridWidth, m_GridNumberInARow);
        SetAreas();
        SetStartPos(ExploreSettings.Instance.m_FreeStartPos, ExploreSettings.Instance.m_FreeStartEulerY);
        SetEndPos(ExploreSettings.Instance.m_FreeEndPos, ExploreSettings.Instance.m_FreeEndPosEulerY, true);

        // Runs after the start and end points are placed, so the camera and the last pillar take
        // the rail end position that results from them.
        m_CameraControl.Init(m_CreateRail.CurrentRailEndPos.position);
        m_CreateRail.SetLastPillarPos(m_CreateRail.CurrentRailEndPos.position);
        // Throws if args is empty or its first element is not a string.
        m_CreateRail.CreateComponents((string)args[0]);
        m_CreateRail.UpdateComponentButtonDisable();
        m_Status = ExploreStatus.Building;
    }

    public override void TriggerEndPoint(GameObject endPos)
    {
        // Only the parent object of the current level's destination opens the end node; any other
        // end point goes through the base handling.
        if (m_CreateRail.CurrentLevelDestinationPoint.parent.gameObject == endPos)
        {
            // Assumes the current page is an ExplorePage; the as cast gives null otherwise.
            ExplorePage page = PageManager.Instance.CurrentPage as ExplorePage;
            page.GetNode<ExploreShowEndNode>().Open();
        }
        else
            base.TriggerEndPoint(endPos);

    }

    public override void RunComplete()
    {
        Idle();
    }

    public override void Idle()
    {
        base.Idle();

        ExplorePage page = PageManager.Instance.CurrentPage as ExplorePage;
        page.GetNode<ExploreShowEndNode>().Open();
    }

    protected override void SetAreas()
    {
        base.SetAreas();
        // Collects every cell index of the square grid: with 4 cells in a row this is 0 to 15, all
        // 16 cells.
        List<int> areas = new List<int>() { 0 };
        for (int i = 1; i < m_GridNumberInARow * m_GridNumberInARow; i++)
        {
            areas.Add(i);
        }
        CreateAreas(areas);
    }
}
