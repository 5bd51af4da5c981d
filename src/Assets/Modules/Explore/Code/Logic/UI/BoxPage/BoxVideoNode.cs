/*
 * Video list node that fills a scroll view with one cloned item for each key, each showing a
 * sprite loaded from the UI/Box folder. The show button activates the scroll view's parent panel
 * and brings it to the front, and clicking that panel hides it again.
 */
using System;
using UnityEngine;
using Miroza.UI;
using UnityEngine.UI;
using System.Collections.Generic;

public class BoxVideoNode : Node
{
	public ScrollRect _scrollRect;
    public GameObject _rollItem;
    public GameObject _showListBtn;

    public override void Init(params object[] args)
    {
        base.Init(args);
        Refresh();
        UIUtils.RegisterButton(_showListBtn.name, () => 
        {
            ShowVideoList();
        }, _showListBtn.transform.parent);
        // The handler is registered under the panel's own name beneath its parent, so a click on
        // the panel itself closes the list.
        UIUtils.RegisterButton(_scrollRect.transform.parent.name, () => 
        {
            HideVideoList();
        }, _scrollRect.transform.parent.parent);
        // Moving this node last among its siblings makes it draw over the page's other nodes.
        transform.SetAsLastSibling();
    }
    void ShowVideoList()
    {
        _scrollRect.transform.parent.gameObject.SetActive(true);
        BoxHomePage.FrontShowMask(_scrollRect.transform.parent);
    }
    void HideVideoList()
    {
        _scrollRect.transform.parent.gameObject.SetActive(false);
    }
    public override void Refresh()
    {
        List<string> keyList = GetKeyList();
        UIUtils.DestroyChildren(_scrollRect.content);
        foreach (string itemKey in keyList)
        {
            GameObject item = UnityEngine.Object.Instantiate(_rollItem);
            item.transform.SetParent(_scrollRect.content);
            item.transform.localScale = Vector3.one;
            item.transform.FindChild("ShowImg").GetComponent<Image>().sprite = ResourceLoadUtils.Load<Sprite>("UI/Box/"+ itemKey);
            item.SetActive(true);
            UIUtils.RegisterButton("ShowImg", () => 
            {

            }, item.transform);
            item.name = itemKey;
        }
    }
    List<string> GetKeyList()
    {
        List<string> keyList = new List<string>();
        return keyList;
    }
}
