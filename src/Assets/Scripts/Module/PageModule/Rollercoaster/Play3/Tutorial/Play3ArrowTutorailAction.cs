/*
 * Tutorial step that puts one animated arrow on each child of the star list. It uses the move
 * range and angle from the JSON fields and collects the arrows so Cancel can destroy them all. The
 * game manager node is looked up on the current page by its type name.
 */
using System.Collections.Generic;
using UnityEngine;
using Miroza.Tutorial;
using Miroza.UI;

public class Play3ArrowTutorailAction : TutorialAction
{
    [Json("mor", "", "移动幅度(单位:像素)")]
    public float _moveRange = default(float);
    [Json("agl", "", "箭头角度")]
    public float _angle = default(float);

    List<GameObject> arrows = new List<GameObject>();

    protected override void Init()
    {
        if (PageManager.Instance.CurrentPage != null)
        {
            RollercoasterPlay3GameManagerNode nodeInstance = (RollercoasterPlay3GameManagerNode)PageManager.Instance.CurrentPage.GetNode(System.Type.GetType("RollercoasterPlay3GameManagerNode"));
            for (int i = 0; i < nodeInstance.starList.childCount; i++)
            {
                TutorialUIManager.Instance.ArrowAnimation(nodeInstance.starList.GetChild(i), nodeInstance.RootCanvas, _moveRange, _angle, arrows);
            }
        }
    }

    protected override void Cancel()
    {
        foreach (var item in arrows)
        {
            Destroy(item);
        }
        arrows.Clear();
    }
}
