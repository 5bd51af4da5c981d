/*
 * Node that registers the showcase image as a button, and clicking it only writes a log message.
 */
using UnityEngine;
using Miroza.UI;
using UnityEngine.UI;

public class MyWorksNode : Node
{
    public GameObject _showImg;
    public override void Init(params object[] args)
    {
        base.Init(args);
        UIUtils.RegisterButton(_showImg.name, () => 
        {
            LogManager.Log("Show My Works");
        }, _showImg.transform.parent);
    }
}
