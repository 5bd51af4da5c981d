/*
 * End panel shown after watching another player's work. The like button's tint follows
 * ExploreWorkShowNode's like state and is refreshed on Open. Reset closes the panel and restarts
 * the run, and Continue closes it and hands back to ExploreBackNode.
 */
using UnityEngine;
using Miroza.UI;
using UnityEngine.UI;
using Miroza;
using Miroza.Config;

public class ExploreShowEndNode : Node
{
	private ExplorePage m_MainPage;

	public override void Init(params object[] args)
	{
		base.Init(args);
		m_MainPage = (ExplorePage)ParentPage;
		m_MainPage.SetButtonListener(transform.FindChild("BtnGroup/Like").gameObject, Like);
		m_MainPage.SetButtonListener(transform.FindChild("BtnGroup/BtnReset").gameObject, Reset);
		m_MainPage.SetButtonListener(transform.FindChild("BtnGroup/BtnContinue").gameObject, Back);
	}

	public override void Open()
	{
		base.Open();
		SetLikeColor();
	}

	void Like()
	{
		// SetLikeColor is passed to LikeUser as its callback to refresh the tint.
		m_MainPage.GetNode<ExploreWorkShowNode>().LikeUser(SetLikeColor);
	}

	void SetLikeColor()
	{
		transform.FindChild("BtnGroup/Like/Image").GetComponent<Image>().color = m_MainPage.GetNode<ExploreWorkShowNode>().LikeUserColor();
	}

	void Reset()
	{
		Close(false);
		ExploreManager.Instance.StartRun();
	}

	void Back()
	{
		Close(false);
		m_MainPage.GetNode<ExploreBackNode>().BackToOtherWork_WorkOpen();
	}
}
