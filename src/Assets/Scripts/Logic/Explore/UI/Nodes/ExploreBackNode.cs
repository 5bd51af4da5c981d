/*
 * Handles the back button on the explore page, and what "back" does depends on the page's current
 * status. In the main page status it drops preloaded objects and reopens the previous page. When
 * another work is shown in the scene, it removes the explore manager and returns to the work
 * display. In any other status it asks for confirmation before stopping the run, removing the
 * manager and returning to the main node with the small radius. Init must run first, because it
 * caches the parent page that every later step reads.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using Miroza.LoadScene;
using Miroza.UI;
using Miroza.SaveData;

/// <summary>
/// 拓展页面:返回结点
/// </summary>
public class ExploreBackNode : Node
{
    //主页面
    private ExplorePage m_MainPage;

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="args">参数数组</param>
    public override void Init(params object[] args)
    {
        base.Init(args);

        // The cast assumes the parent page is an ExplorePage; any other parent throws
        // InvalidCastException here.
        m_MainPage = (ExplorePage)ParentPage;

        m_MainPage.SetButtonListener(transform.GetChild(0).gameObject, Back);
    }

    /// <summary>
    /// 返回
    /// </summary>
    private void Back()
    {
        if (m_MainPage.m_Status == ExplorePage.ExploreUIStatus.MainPage)
        {
            LoadSceneManager.Instance.DeletePreLoadObject();
            PageManager.Instance.OpenLastPage();
        }
        else if (m_MainPage.m_Status == ExplorePage.ExploreUIStatus.ShowOtherWorkInScene)
        {
            //返回到scene认识主页面
            BackToOtherWork_WorkOpen();
        }
        else
        {
            PromptManager.Instance.MessageBox(PromptManager.Type.CheckTip, ExploreManager.Instance.GetString(ExploreStrings.ExitTip), result =>
             {
                 if (result == PromptManager.Result.Confirm)
                 {
                     if (ExploreManager.Instance is ExploreFreeManager)
                     {
                         // Only the free explore mode uploads its data before leaving.
                         HttpConnection.Instance.Request(HttpConnection.Instance.Url_Explore_UpdateData, null, ExploreData.Instance.FreeData);
                     }
                     ExploreManager.Instance.StopRun();
                    ExploreManagerHandler.Instance.DeleteExploreManager();
                     m_MainPage.OpenMainNode();
                    //返回主界面
                    m_MainPage.GetRadiusStatus = ExplorePage.RadiusStatus.Small;
                     m_MainPage.GetNode<ExploreBuildingNode>().SetRadiusSprite();
                 }
             });
        }
    }

    /// <summary>
    /// 返回到认识主页面界面
    /// </summary>
    public void BackToOtherWork_WorkOpen()
    {
        // Here the manager is removed before StopRun, the opposite of the order in the
        // confirmed-exit branch of Back.
        ExploreManagerHandler.Instance.DeleteExploreManager();
        ExploreManager.Instance.StopRun();

        ExploreManager.Instance.ClearAllTempGameObjects();
        m_MainPage.OpenMainNode();
        m_MainPage.GetNode<ExploreGoButtonNode>().Close();
        m_MainPage.GetNode<ExploreWorkShowNode>().Open();

        m_MainPage.GetNode<ExploreWorkShowNode>().BackFromLearn();

    }
}
