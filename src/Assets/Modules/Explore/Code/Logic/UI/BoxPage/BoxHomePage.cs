/*
 * Page that starts the "Box" music when opened, and lets its nodes bring an overlay in front of
 * its siblings.
 */
using UnityEngine;
using Miroza.UI;

public class BoxHomePage : Page
{

    public override void Open()
    {
        base.Open();
        AudioManager.Instance.PlayMusic("Box");
    }
    public override void Refresh()
    {
        base.Refresh();
    }
    public override void Close()
    {
        base.Close();
    }

    public static void FrontShowMask(Transform front)
    {
        front.SetAsLastSibling();
    }
}
