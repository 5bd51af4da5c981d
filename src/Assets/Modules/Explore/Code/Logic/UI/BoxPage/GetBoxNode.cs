/*
 * Node whose link button opens a fixed web address in the platform's default browser through
 * Application.OpenURL.
 */
using UnityEngine;
using Miroza.UI;
using UnityEngine.UI;

public class GetBoxNode : Node
{
    public Image _boxImg;
    public GameObject _linkBtn;
    public override void Init(params object[] args)
    {
        base.Init(args);
        UIUtils.RegisterButton(_linkBtn.name, () => 
        {
            JumpToLink();
        }, _linkBtn.transform.parent);
    }
    void JumpToLink()
    {
        Application.OpenURL("https://www.baidu.com");
    }
}
