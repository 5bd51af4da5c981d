/*
 * Shows a captured image on the share screen and binds its share, upload and back buttons.
 * SetRawTexture sets the image, and Back returns through ExplorePage.BackFromShare.
 */
using UnityEngine;
using Miroza.UI;
using UnityEngine.UI;
using Miroza;

public class ExploreShareNode : Node
{
	private ExplorePage m_MainPage;
	private RawImage m_Texture;

	public override void Init(params object[] args)
	{
		base.Init(args);
		m_MainPage = (ExplorePage)ParentPage;
		m_Texture = transform.Find("RawImage").GetComponent<RawImage>();

		m_MainPage.SetButtonListener(transform.Find("ShareButton").gameObject, Share);
		m_MainPage.SetButtonListener(transform.Find("UpLoadButton").gameObject, UpLoad);
		m_MainPage.SetButtonListener(transform.Find("Back").gameObject, Back);
	}

	public void SetRawTexture(Texture2D tex)
	{
		m_Texture.texture = tex;
	}

    private void Share()
    {
    }

	private void UpLoad()
	{

	}

	private void Back()
	{
		m_MainPage.BackFromShare();
	}
}
