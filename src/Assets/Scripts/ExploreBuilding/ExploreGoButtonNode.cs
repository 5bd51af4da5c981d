using UnityEngine;
using Miroza.UI;

public class ExploreGoButtonNode : Node
{
    ExplorePage m_MainPage;
    public override void Init(params object[] args)
    {
        base.Init(args);
        // The cast throws unless the parent page is an ExplorePage.
        m_MainPage = (ExplorePage)ParentPage;
        // The first child object and Run go to the page, so Run depends on Init running first.
        m_MainPage.SetButtonListener(transform.GetChild(0).gameObject, Run);
    }

    void Run()
    {
        m_MainPage.Run();
    }

}
