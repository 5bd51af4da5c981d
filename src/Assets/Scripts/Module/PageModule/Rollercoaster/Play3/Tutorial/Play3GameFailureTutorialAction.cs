/*
 * A tutorial step that, on Init, looks up the current page's game manager node by type name and,
 * on Cancel, resets it. Cancel needs Init to have found that node.
 */
using UnityEngine;
using Miroza.Tutorial;
using Miroza.UI;

public class Play3GameFailureTutorialAction : TutorialAction
{
    private Vector2 _touchStartPoint = default(Vector2);
    private RollercoasterPlay3GameManagerNode nodeInstance;

    protected override void Init()
    {
        if (PageManager.Instance.CurrentPage != null)
        {
            nodeInstance = (RollercoasterPlay3GameManagerNode)PageManager.Instance.CurrentPage.GetNode(System.Type.GetType("RollercoasterPlay3GameManagerNode"));
        }
    }

    protected override void Cancel()
    {
        nodeInstance.Reset();
    } 
}
