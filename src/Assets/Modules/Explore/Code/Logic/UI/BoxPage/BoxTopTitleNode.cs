/*
 * Title bar node whose back button returns to the previously opened page through the page manager.
 */
using UnityEngine;
using Miroza.UI;

public class BoxTopTitleNode : Node
{
    public GameObject _backBtn;
    public override void Init(params object[] args)
    {
        base.Init(args);
        UIUtils.RegisterButton(_backBtn.name, () =>
        {
            PageManager.Instance.OpenLastPage();
        }, _backBtn.transform.parent);
    }
}
