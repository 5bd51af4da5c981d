/*
 * Drives the explore HUD panel that shows the level number, the score or star count, and the
 * mission pad. Init caches the text components, so the setters work only after it runs. Open and
 * OpenExceptBackGround show the node with or without its background. ShowStars and ShowPoints
 * switch between the star display with the mission pad and the score display without it.
 */
using UnityEngine;
using Miroza.UI;
using UnityEngine.UI;

/// <summary>
/// 拓展页面:提示结点（关卡、分数、星星、任务）
/// </summary>
public class ExploreTipNode : Node
{
	private Text m_LevelText;
	private Text m_CurrentScoreText;
	private Text m_HighScoreText;
	private Text m_StarText;
	private Text m_MissionText;

	public override void Init(params object[] args)
	{
		base.Init(args);
		m_LevelText = transform.Find("Level/Text").GetComponent<Text>();
		m_CurrentScoreText = transform.Find("Points/CurrentScore").GetComponent<Text>();
		m_HighScoreText = transform.Find("Points/HighScore").GetComponent<Text>();
		m_StarText = transform.Find("Stars/StarNumber").GetComponent<Text>();
		m_MissionText = transform.Find("MissionPad/Text").GetComponent<Text>();
	}

	public override void Open()
	{
		base.Open();
		transform.Find("BackGround").gameObject.SetActive(true);
	}

	/// <summary>
	/// 打开，但不显示背景
	/// </summary>
	public void OpenExceptBackGround()
	{
		base.Open();
		transform.Find("BackGround").gameObject.SetActive(false);
	}

	/// <summary>
	/// 显示星星（挑战模式）
	/// </summary>
	public void ShowStars()
	{
		transform.Find("Stars").gameObject.SetActive(true);
		transform.Find("Points").gameObject.SetActive(false);
		OpenMissionPad();
	}

	/// <summary>
	/// 显示分数（自由模式）
	/// </summary>
	public void ShowPoints()
	{
		transform.Find("Points").gameObject.SetActive(true);
		transform.Find("Stars").gameObject.SetActive(false);
		CloseMissionPad();
	}

	public void OpenMissionPad()
	{
		transform.Find("MissionPad").gameObject.SetActive(true);
	}

	public void CloseMissionPad()
	{
		transform.Find("MissionPad").gameObject.SetActive(false);
	}

	public void SetLevelNumber(int level)
	{
		m_LevelText.text = level.ToString();
	}

	public void SetMissionText(int totalStars)
	{
		// The star total is passed as an argument to the localized mission string.
		m_MissionText.text = LocalizationConfig.Instance.GetStringById(ExploreStrings.GetStarMission, totalStars);
	}

	public void SetStarNumber(int collected, int total)
	{
		// Shows collected over total; 3 and 5 give "3/5".
		m_StarText.text = collected + "/" + total;
	}

	public void SetCurrentScore(float score)
	{
		// The score is truncated toward zero, so 12.9 shows "12".
		m_CurrentScoreText.text = ((int)score).ToString();
	}

	public void SetHighScore(int score)
	{
		m_HighScoreText.text = score.ToString();
	}

	public void PlayCollectPointsAnimation()
	{
		// Children are looked up by path on each call, not cached.
		transform.Find("Points").GetComponent<Animator>().Play("CollectPoints");
	}

	public void PlayCollectStarAnimation()
	{
		transform.Find("Stars").GetComponent<Animator>().Play("CollectStar");
	}
}
