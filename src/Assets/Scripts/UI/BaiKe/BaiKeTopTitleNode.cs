/*
 * Title bar node holding the back button; opening it moves it after its siblings so it draws on
 * top.
 */
using UnityEngine;
using UnityEngine.UI;
using Miroza.UI;

public class BaiKeTopTitleNode : Node
{
    public GameObject _backBtn;

    public override void Open()
    {
        base.Open();
        transform.SetAsLastSibling();
    }
}
