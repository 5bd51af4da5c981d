/*
 * Owns the explore screen's nodes and switches between its states: start menu, building, running,
 * sharing and watching another player's work. Each change opens the nodes that state needs and
 * closes the others through GetNode, and m_Status records which state the UI is in. EnterBuilding,
 * Run, BackFromShare and OpenMainNode use ExploreManager.Instance, so a manager must exist first;
 * ExploreMainNode and ShowOtherExplore create one before entering. Child nodes bind their buttons
 * through SetButtonListener.
 */
using UnityEngine;
using Miroza.UI;
using Miroza.Utils;
using Miroza.SaveData;
using UnityEngine.UI;
using Miroza.Config;
using Miroza;
using UnityEngine.EventSystems;
using Spine.Unity;
using LitJson;

public class ExplorePage : Page
{
    /// <summary>
    /// Set to MainPage by ExploreMainNode.Open, to Playing by its EnterExploreScene, and to
    /// ShowOtherWorkInScene by ShowOtherExplore.
    /// </summary>
    public enum ExploreUIStatus
    {
        MainPage,  // mainUi
        Playing,
        ShowOtherWorkInScene // 观看他人作品中
    }

    public enum RadiusStatus
    {
        Small,
        Big,
    }

    private RadiusStatus m_RadiusStatus;
    public ExploreUIStatus m_Status;

    public RadiusStatus GetRadiusStatus
    {
        get { return m_RadiusStatus; }
        set { m_RadiusStatus = value; }
    }

    public override void Open()
    {
        base.Open();

        // Nodes are initialised before any GetNode call below uses them.
        InitAllNodes();

        // The like node goes to sibling index 1. The work-show node is opened with
        // ShowOtherExplore as its callback and made the last sibling, so it draws above the other
        // nodes.
        AddNode<ExploreLikeNode>(true).transform.SetSiblingIndex(1);
        Node.AddAndOpen<ExploreWorkShowNode>(this, false, new System.Action<string>(ShowOtherExplore)).transform.SetAsLastSibling();

        GetNode<ExploreBuildingNode>().Close(false);
        GetNode<ExploreMainNode>().Open();
        GetNode<ExploreRunningNode>().Close(false);
        GetNode<ExploreTipNode>().Close(false);
        GetNode<ExploreBackNode>().Open();
        GetNode<ExploreShareNode>().Close(false);
        GetNode<ExploreBonusNode>().Close(false);
        GetNode<ExploreMaskNode>().Close(false);

        AudioManager.Instance.PlayMusic("Explore");

        GetNode<ExploreGoButtonNode>().Close(false);
        GetNode<ExploreShowEndNode>().Close(false);
    }

    public void ShowOtherExplore(string component)
    {
        // 展示其他人作品的时候
        var manager = ExploreManagerHandler.Instance.CreateExploreManager(ExploreManagerHandler.ExploreManagerType.ShowOther);
        // This manager's Init takes only the component string passed back by the work-show node.
        manager.Init(component);
        EnterBuilding();
        m_Status = ExploreUIStatus.ShowOtherWorkInScene;
    }

    public void EnterBuilding()
    {
        // Watching another player's work opens the Go button node instead of the building node.
        if (ExploreManager.Instance is ExploreShowOtherManager)
        {
            GetNode<ExploreGoButtonNode>().Open();
        }
        else
        {
            GetNode<ExploreBuildingNode>().Open();
        }

        GetNode<ExploreMainNode>().Close(false);
        GetNode<ExploreLikeNode>().Close(false);
        GetNode<ExploreWorkShowNode>().Close(false);
        GetNode<ExploreRunningNode>().Close(false);
        GetNode<ExploreTipNode>().Open();
        // Free hides the mission pad and challenge shows stars. Any other manager type closes the
        // tip node that was just opened.
        if (ExploreManager.Instance is ExploreFreeManager)
        {
            GetNode<ExploreTipNode>().CloseMissionPad();
        }
        else if (ExploreManager.Instance is ExploreChallengeManager)
        {
            GetNode<ExploreTipNode>().ShowStars();
        }
        else
        {
            GetNode<ExploreTipNode>().Close(false);
        }
        GetNode<ExploreBackNode>().Open();
        GetNode<ExploreShareNode>().Close(false);
    }

    public void Run()
    {
        // The run starts before the nodes swap, and the running node replaces both the building
        // node and the Go button.
        ExploreManager.Instance.StartRun();
        GetNode<ExploreBuildingNode>().Close(false);
        GetNode<ExploreGoButtonNode>().Close(false);
        GetNode<ExploreRunningNode>().Open();
    }

    public void Stop(bool openBuilding = true)
    {
        // The null check lets Stop run with no manager. Passing false stops the run and leaves the
        // nodes unchanged.
        if (ExploreManager.Instance != null)
        {
            ExploreManager.Instance.StopRun();
        }

        if (openBuilding == true)
        {
            EnterBuilding();
        }
    }

    public void SetButtonListener(GameObject obj, UnityEngine.Events.UnityAction action)
    {
        // Passes the object's name and its parent transform to UIUtils.RegisterButton.
        UIUtils.RegisterButton(obj.name, action, obj.transform.parent);
    }

    public void ShowShare()
    {
        GetNode<ExploreBuildingNode>().Close(false);
        GetNode<ExploreMainNode>().Close(false);
        GetNode<ExploreLikeNode>().Close(false);
        GetNode<ExploreRunningNode>().Close(false);
        GetNode<ExploreTipNode>().Close(false);
        GetNode<ExploreBackNode>().Close(false);
        GetNode<ExploreShareNode>().Open();
    }

    public void BackFromShare()
    {
        // Restores the tip node with the same per-type choice as EnterBuilding, then recovers the
        // car motion; this needs a live ExploreManager.
        GetNode<ExploreTipNode>().OpenExceptBackGround();
        if (ExploreManager.Instance is ExploreFreeManager)
        {
            GetNode<ExploreTipNode>().CloseMissionPad();
        }
        else if (ExploreManager.Instance is ExploreChallengeManager)
        {
            GetNode<ExploreTipNode>().ShowStars();
        }
        else
        {
            GetNode<ExploreTipNode>().Close(false);
        }

        GetNode<ExploreBackNode>().Open();
        GetNode<ExploreShareNode>().Close(false);

        ExploreManager.Instance.CarMotion.Recover();
    }

    /// <summary>
    /// 选择其他关卡 开启主UI界面
    /// </summary>
    public void OpenMainNode()
    {
        GetNode<ExploreBuildingNode>().Close(false);
        GetNode<ExploreMainNode>().Open();
        GetNode<ExploreLikeNode>().Open();
        GetNode<ExploreRunningNode>().Close(false);
        GetNode<ExploreTipNode>().Close(false);
        GetNode<ExploreBackNode>().Open();
        GetNode<ExploreShareNode>().Close(false);
        GetNode<ExploreBonusNode>().Close(false);
        GetNode<ExploreMaskNode>().Close(false);

        // Only the manager's status changes here; m_Status is set again when ExploreMainNode.Open
        // runs.
        ExploreManager.Instance.Status = ExploreManager.ExploreStatus.MainUI;
    }

    public void CloseAllNode()
    {
        // Closes the nine nodes listed; the work-show, Go button and show-end nodes are left as
        // they are.
        GetNode<ExploreBuildingNode>().Close(false);
        GetNode<ExploreMainNode>().Close(false);
        GetNode<ExploreLikeNode>().Close(false);
        GetNode<ExploreRunningNode>().Close(false);
        GetNode<ExploreTipNode>().Close(false);
        GetNode<ExploreBackNode>().Close(false);
        GetNode<ExploreShareNode>().Close(false);
        GetNode<ExploreBonusNode>().Close(false);
        GetNode<ExploreMaskNode>().Close(false);
    }
}
