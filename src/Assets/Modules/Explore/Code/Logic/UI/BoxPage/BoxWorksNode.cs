/*
 * Works gallery node that fills a scroll view with thumbnails and opens a full-size overlay when
 * one is clicked. Refresh clones the template once per key, loads its sprite from
 * Framework/Module/Box and registers a click that passes that sprite to ShowBigImg. ShowBigImg
 * raises the overlay panel to the front and activates it, and clicking the overlay panel closes
 * it.
 */
using System;
using UnityEngine;
using Miroza.UI;
using UnityEngine.UI;
using System.Collections.Generic;

public class BoxWorksNode : Node
{
	public ScrollRect _scrollRect;
    public GameObject _rollItem;
    public GameObject _viewMoreBtn;
    public Image _bigImg;
    public override void Init(params object[] args)
    {
        base.Init(args);
        Refresh();
        UIUtils.RegisterButton(_bigImg.transform.parent.name, () => 
        {
            _bigImg.transform.parent.gameObject.SetActive(false);
        }, _bigImg.transform.parent.parent);
    }
    public override void Refresh()
    {

        List<string> keyList = GetKeyList();
        UIUtils.DestroyChildren(_scrollRect.content);
        for (int i = 0; i < keyList.Count; i++)
        {
            string itemKey = keyList[i];
            GameObject item = UnityEngine.Object.Instantiate(_rollItem);
            // Appending the index keeps item names unique when keys repeat, as with the eight
            // identical keys below, because button registration finds items by name.
            item.name = itemKey + i;
            Sprite sp = ResourceLoadUtils.Load<Sprite>("Framework/Module/Box/" + itemKey);
            item.transform.SetParent(_scrollRect.content);
            item.transform.localScale = Vector3.one;
            item.transform.GetComponent<Image>().sprite = sp;
            item.transform.FindChild("Laud").gameObject.SetActive(false);
            item.SetActive(true);
            // The loop declares sp inside its body, so each closure keeps its own item's sprite.
            UIUtils.RegisterButton(item.name, () =>
            {
                ShowBigImg(sp);
            }, item.transform.parent);
        }
    }
    void ShowBigImg(Sprite sp)
    {
        _bigImg.sprite = sp;
        BoxHomePage.FrontShowMask(_bigImg.transform.parent);
        _bigImg.transform.parent.gameObject.SetActive(true);
    }
    void HideBigImg()
    {
        _bigImg.transform.parent.gameObject.SetActive(false);
    }
    List<string> GetKeyList()
    {
        return new List<string>()
        {
            "box_pic_1_1",
            "box_pic_1_1",
            "box_pic_1_1",
            "box_pic_1_1",
            "box_pic_1_1",
            "box_pic_1_1",
            "box_pic_1_1",
            "box_pic_1_1"
        };
    }
}
