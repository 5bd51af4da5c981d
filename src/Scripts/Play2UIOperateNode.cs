/*
 * Sends the left and right control buttons to the shared AppendTracks instance and sends the back
 * button to the previously opened page; the node holds no state of its own.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Miroza.Framework;
using Umeng;

public class Play2UIOperateNode : Miroza.UI.Node
{
    public GameObject leftOpBtn;
    public GameObject rightOpBtn;
    public GameObject backBtn;

    // Use this for initialization
    void Start()
    {

    }

    public void LeftOp()
    {
        AppendTracks.instance.LeftOp();
    }

    public void RightOp()
    {
        AppendTracks.instance.RightOp();
    }

    public void BackOp()
    {
        Miroza.UI.PageManager.Instance.OpenLastPage();
    }
}
