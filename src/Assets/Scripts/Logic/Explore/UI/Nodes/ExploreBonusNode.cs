/*
 * Shows a pad of item rewards and dismisses it on confirm. ShowItemPad opens the node, clears the
 * LayoutGroup and creates one copy of PropPrefab for each item ID. Each copy's image sprite is
 * picked from the sprite fields by exact ID match, and the image is then sized to that sprite. The
 * confirm button closes the node, clears the created items, calls the page's Stop with true when
 * the main node is not shown, and then starts the tutorial if an explore manager exists. Init must
 * run before either path, because it caches the page and the prefab.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using Miroza.LoadScene;
using Miroza.UI;
using System.Collections.Generic;

/// <summary>
/// 拓展页面:奖励结点
/// </summary>
public class ExploreBonusNode : Node
{
    /// <summary>
    /// Each sprite matches one item ID in ShowItemPad's switch; an unassigned field leaves the
    /// matching item's image with a null sprite.
    /// </summary>
    public Sprite m_Big_Horizontal_Helix;
    public Sprite m_Middle_Horizontal_Helix;
    public Sprite m_Small_Horizontal_Helix;
    public Sprite m_Big_Vertical_Helix;
    public Sprite m_Middle_Vertical_Helix;
    public Sprite m_Small_Vertical_Helix;
    public Sprite m_Big_Power_Up_Helix;
    public Sprite m_Small_Power_Up_Helix;
    public Sprite m_Resistance_Helix;

    //预制物
    private GameObject m_Prefab;

    //道具和图片的对应表
    private static Dictionary<string, int> m_PropsTable;


    //主页面
    private ExplorePage m_MainPage;

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="args">参数数组</param>
    public override void Init(params object[] args)
    {
        base.Init(args);

        m_MainPage = (ExplorePage)ParentPage;

        m_MainPage.SetButtonListener(transform.Find("ConfirmBtn").gameObject, ButtonClick);
        m_Prefab = transform.Find("PropPrefab").gameObject;
    }

    /// <summary>
    /// 按钮响应事件
    /// </summary>
    private void ButtonClick()
    {
        Close();
        Transform result = transform.Find("LayoutGroup");
        UIUtils.DestroyChildren(result);
        
        // The argument is true only when the main node is not currently shown.
        m_MainPage.Stop(!m_MainPage.GetNode<ExploreMainNode>().IsShown());

        //开启新手教程
        if (ExploreManager.Instance != null)
            ExploreManager.Instance.StartTutorialAfterGetItem(); //开启第一关教程
    }

    //显示道具
    public void ShowItemPad(string[] items, bool daily = false){
        Open();
        // The info child is shown only for daily rewards, and daily defaults to false.
        transform.FindChild("info").gameObject.SetActive(daily);
        Transform result = transform.Find("LayoutGroup");
        // Clearing first stops a second call from stacking new items onto the previous ones.
        UIUtils.DestroyChildren(result);
        for (int i = 0; i < items.Length; i++)
        {
            GameObject obj = Instantiate(m_Prefab);
            obj.transform.SetParent(transform.Find("LayoutGroup"));
            obj.SetActive(true);
            // Scale is reset after parenting because SetParent keeps world scale by default, which
            // would distort the copy under a scaled layout.
            obj.transform.localScale = Vector3.one;
            switch (items[i])
            {
                case "8020001":
                    obj.transform.FindChild("Img").GetComponent<Image>().sprite = m_Big_Horizontal_Helix;
                    break;
                case "8020002":
                    obj.transform.FindChild("Img").GetComponent<Image>().sprite = m_Middle_Horizontal_Helix;
                    break;
                case "8020003":
                    obj.transform.FindChild("Img").GetComponent<Image>().sprite = m_Small_Horizontal_Helix;
                    break;
                case "8020004":
                    obj.transform.FindChild("Img").GetComponent<Image>().sprite = m_Big_Vertical_Helix;
                    break;
                case "8020005":
                    obj.transform.FindChild("Img").GetComponent<Image>().sprite = m_Middle_Vertical_Helix;
                    break;
                case "8020006":
                    obj.transform.FindChild("Img").GetComponent<Image>().sprite = m_Small_Vertical_Helix;
                    break;
                case "8020007":
                    obj.transform.FindChild("Img").GetComponent<Image>().sprite = m_Big_Power_Up_Helix;
                    break;
                case "8020008":
                    obj.transform.FindChild("Img").GetComponent<Image>().sprite = m_Small_Power_Up_Helix;
                    break;
                case "8020009":
                    obj.transform.FindChild("Img").GetComponent<Image>().sprite = m_Resistance_Helix;
                    break;
                // An unknown ID keeps whatever sprite the prefab already has, and the native size
                // still applies.
                default:
                    break;
            }
            obj.transform.FindChild("Img").GetComponent<Image>().SetNativeSize();
        }
    }

}
