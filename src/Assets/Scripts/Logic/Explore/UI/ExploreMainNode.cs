/*
 * Drives the explore start screen: three mode buttons, the free-mode record, a hat marker, the
 * challenge star total and a once-a-day prop gift button. Init binds the mode buttons through the
 * parent ExplorePage. Open refreshes all of these from the ExploreData save and ExploreConfig each
 * time the node is shown. The gift flow first checks the local date against the saved claim
 * record, then checks the day against the server time before saving the claim and opening
 * ExploreBonusNode. Picking a mode stores m_LevelType, builds the matching ExploreManager from
 * saved data and ExploreSettings, and hands the UI to ExplorePage.EnterBuilding.
 */
using UnityEngine;
using Miroza.UI;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Miroza;
using Miroza.SaveData;
using Miroza.Config;
using System;
using LitJson;

public class ExploreMainNode : Node
{
	/// <summary>
	/// Chooses which manager EnterExploreScene builds; the Go* handlers set it just before calling
	/// it.
	/// </summary>
	enum LevelType
	{
		Teaching,		// 教学关
		Challenge,		// 挑战关
		Free,			// 自由关
	}

	public GameObject m_SelectTeach;
	public GameObject m_SelectFree;
	public GameObject m_SelectChallenge;

	public Text m_RecordTxt;
	public GameObject m_GetPropsBtn;        // 领取道具按钮物体
	public Transform m_TipBallImage;		// 小帽子父物体Transform

	public Sprite m_YellowBg;
	public Sprite m_GrayBg;

	private ExplorePage m_MainPage;
	private LevelType m_LevelType;
	/// <summary>
	/// Cached in Open and read by the free and challenge handlers, so it follows the save as it was
	/// at the last Open.
	/// </summary>
	private bool m_OverTeach;

	public override void Init(params object[] args)
	{
		base.Init(args);
		// ParentPage must be an ExplorePage, or this cast throws InvalidCastException.
		m_MainPage = (ExplorePage)ParentPage;
		m_MainPage.SetButtonListener(m_SelectTeach, GoTeachLevel);
		m_MainPage.SetButtonListener(m_SelectFree, GoFreeLevel);
		m_MainPage.SetButtonListener(m_SelectChallenge, GoChallengeLevel);
	}

	public override void Open()
	{
		base.Open();

		// Only tutorial status 2 unlocks the free and challenge buttons; any other value leaves
		// them grey and refusing entry.
		m_OverTeach = SaveDataUtils.GetSaveData<ExploreData>().TeachingTutorialStatus == 2;

		m_SelectFree.GetComponent<Image>().sprite = m_OverTeach ? m_YellowBg : m_GrayBg;
		// Locked icons are tinted 193/255, about 0.76 per channel, a light grey; unlocked icons
		// stay white.
		m_SelectFree.transform.FindChild("Img").GetComponent<Image>().color = m_OverTeach ? Color.white : new Color(193f / 255, 193f / 255, 193f / 255, 1);
		m_SelectChallenge.GetComponent<Image>().sprite = m_OverTeach ? m_YellowBg : m_GrayBg;
		m_SelectChallenge.transform.FindChild("Img").GetComponent<Image>().color = m_OverTeach ? Color.white : new Color(193f / 255, 193f / 255, 193f / 255, 1);

		m_MainPage.m_Status = ExplorePage.ExploreUIStatus.MainPage;

		var exploreData = SaveDataUtils.GetSaveData<ExploreData>();
		int freeHighScore = exploreData.FreeHighScore;
		m_RecordTxt.text = freeHighScore.ToString();

		// 显示对应等级小灵球帽子
		for (int i = 0; i < m_TipBallImage.childCount; i++)
		{
			m_TipBallImage.GetChild(i).gameObject.SetActive(false);
		}
		// All hats are hidden first, so only the current one shows; GetHatIndex must be a valid
		// child index or GetChild throws.
		m_TipBallImage.GetChild(PlayerInfo.Instance.GetHatIndex()).gameObject.SetActive(true);

		// Runs on every Open, so the gift button follows the current day each time the screen is
		// shown.
		CheckGift();

		// 挑战星数统计
		int totalStars = 0;
		foreach (var item in ConfigUtils.GetConfig<ExploreConfig>()._items)
		{
			// Each config entry adds its star count, e.g. three entries with 3 stars each give 9.
			totalStars += item.Value.m_Stars.Length;
		}

		// Shows the saved ChallengeHighScore over that total, e.g. "4/9".
		transform.FindChild("ModeChallenge/StarNumber").GetComponent<Text>().text = exploreData.ChallengeHighScore.ToString() + "/" + totalStars;

		transform.FindChild("Record/Excceed").GetComponent<Text>().text = LocalizationConfig.Instance.GetStringById(ExploreStrings.Excceed, ExploreData.Instance.GetPointExceed());
		transform.FindChild("Record/Excceed").gameObject.SetActive(true);
	}

	/// <summary>
	/// 今天是否已经领过道具
	/// </summary>
	/// <returns></returns>
	private bool TodayHasGetGift(string todayStr)
	{
		// The record holds claimed day strings joined by '|'. Each piece is trimmed and compared
		// exactly, blank pieces are skipped, and the result is true only if some piece equals
		// todayStr.
		string[] propsData = SaveDataUtils.GetSaveData<ExploreData>().TodayPropsData.Split('|');
		bool todayHasGetGift = false;
		foreach (var item in propsData)
		{
			if (!string.IsNullOrEmpty(item.Trim()) && item.Trim() == todayStr)
			{
				todayHasGetGift = true;
				break;
			}
		}
		return todayHasGetGift;
	}

	/// <summary>
	/// 每日领取道具检测
	/// </summary>
	void CheckGift()
	{
		// Local clock, two-digit year then month and day: the same format RequestGift builds from
		// the server time, so the two strings can be compared directly.
		string today = DateTime.Now.ToString("yy-MM-dd");
		ResetGift(today);
	}

	/// <summary>
	/// 更新领取道具按钮绑定事件
	/// </summary>
	void ResetGift(string todayStr)
	{
		// Binds the button for either the claimed state or the unclaimed state; todayStr is kept
		// by the closures and later checked against the server day.
		bool todayHasGetGift = TodayHasGetGift(todayStr);

		if (todayHasGetGift == true)
		{
			m_GetPropsBtn.transform.FindChild("EnabledImg").gameObject.SetActive(false);
			// onClick is emptied before the claimed-state handler is registered, so the earlier
			// handler for this button is dropped.
			m_GetPropsBtn.GetComponent<Button>().onClick.RemoveAllListeners();
			UIUtils.RegisterButton(m_GetPropsBtn.name, () =>
			{
				PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(3062), null);
			}, m_GetPropsBtn.transform.parent);

			m_GetPropsBtn.transform.FindChild("HasDone").gameObject.SetActive(true);
		}
		else
		{
			m_GetPropsBtn.transform.FindChild("EnabledImg").gameObject.SetActive(true);
			m_GetPropsBtn.transform.FindChild("HasDone").gameObject.SetActive(false);
			m_GetPropsBtn.GetComponent<Button>().onClick.RemoveAllListeners();
			UIUtils.RegisterButton(m_GetPropsBtn.name, () =>
			{
				RequestGift(todayStr);
			}, m_GetPropsBtn.transform.parent);

			// While unclaimed, a ReceiveRewardNode is also created. Its action runs the same
			// server check and passes its own callback through to RequestGift.
			ReceiveRewardNode.CreateReceiveRewardNode(m_MainPage, delegate (Action callback)
			{
				RequestGift(todayStr, callback);
			}, ReceiveRewardNode.RewardType.ExploreGift);
		}
	}

	void RequestGift(string todayStr, Action callback = null)
	{
		// Runs when the server-time request answers. The optional callback is called at the end
		// whether the request succeeded or not.
		HttpResponse response = new HttpResponse((done, success, data, parameters) =>
		{
			if (success)
			{
				// The reply must carry an integer "time" field; int.Parse throws if it is missing
				// or not numeric.
				int timestamp = int.Parse(data.TryGetString("time", string.Empty));
				string today = MiscUtils.GetDateTimeByTimeStamp(timestamp).ToString("yy-MM-dd");

				// The claim fails if the server day differs from the day the button was bound
				// with, or if that day is already in the record.
				bool failed = today != todayStr || TodayHasGetGift(today);

				if (failed)
				{
					if (today != todayStr)
					{
						// 今日时间已超过
						PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(3062), null);
					}
					else
					{
						// 已领取当日道具
						PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(3062), null);

						// 移除oldListener
						m_GetPropsBtn.GetComponent<Button>().onClick.RemoveAllListeners();
						// 添加newListener
						UIUtils.RegisterButton(m_GetPropsBtn.name, () =>
						{
							PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(3062), null);
						}, m_GetPropsBtn.transform.parent);
					}
				}
				else
				{
					// Saving the claim first makes TodayHasGetGift return true for any later check
					// on the same day.
					SaveDataUtils.GetSaveData<ExploreData>().AddTodayPropRecord(todayStr);
					PageManager.Instance.CurrentPage.AddNode<ExploreBonusNode>(true);
					ParentPage.GetNode<ExploreBonusNode>().Open();
					PageManager.Instance.CurrentPage.GetNode<ExploreBonusNode>().ShowItemPad(ExploreManager.GetRandomSixProps(), true);

					// The button switches to its claimed look and handler, just as ResetGift does
					// when the day is already claimed.
					m_GetPropsBtn.transform.FindChild("EnabledImg").gameObject.SetActive(false);
					m_GetPropsBtn.transform.FindChild("HasDone").gameObject.SetActive(true);
					m_GetPropsBtn.GetComponent<Button>().onClick.RemoveAllListeners();
					UIUtils.RegisterButton(m_GetPropsBtn.name, () =>
					{
						PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(3062), null);
					}, m_GetPropsBtn.transform.parent);
				}
			}
			else
			{
				// 网络失败了
				PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(3058), null);
			}

			if (callback != null)
			{
				callback();
			}
		});
		HttpConnection.Instance.Request(HttpConnection.Instance.Url_GetServerTime, response);
	}

	// 跳转教学关
	void GoTeachLevel()
	{
		m_LevelType = LevelType.Teaching;
		// Teaching closes the tip node here; EnterBuilding, reached through EnterExploreScene,
		// sets its final state by manager type.
		m_MainPage.GetNode<ExploreTipNode>().Close(false);
		EnterExploreScene();
	}
	// 跳转挑战关
	void GoChallengeLevel()
	{
		// Free and challenge entry need m_OverTeach; otherwise only a floating tip is shown.
		if (m_OverTeach)
		{
			m_LevelType = LevelType.Challenge;
			m_MainPage.GetNode<ExploreTipNode>().ShowStars();
			EnterExploreScene();
		}
		else
		{
			PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(70016), null);
		}
	}
	// 跳转自由关
	void GoFreeLevel()
	{
		if (m_OverTeach)
		{
			m_LevelType = LevelType.Free;
			m_MainPage.GetNode<ExploreTipNode>().ShowPoints();
			EnterExploreScene();
		}
		else
		{
			PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(70016), null);
		}
		
	}

	private void EnterExploreScene()
	{
		ExploreData data = SaveDataUtils.GetSaveData<ExploreData>();
		ExploreManager manager = null;
		// Each manager type's Init takes its own mix and order of ExploreData and ExploreSettings
		// values, so arguments can't be moved between cases.
		switch (m_LevelType)
		{
			case LevelType.Teaching:
				manager = ExploreManagerHandler.Instance.CreateExploreManager(ExploreManagerHandler.ExploreManagerType.Teaching);
				manager.Init(data.TeachCurrentLevel, data.TeachLevelData, data.TeachHighestLevel, ExploreSettings.Instance.m_TeachingGridWidth, data.TeachComponentNumber, data.TeachingTutorialStatus, ExploreSettings.Instance.m_TeachingGridNumberInARow);
				break;
			case LevelType.Challenge:
				manager = ExploreManagerHandler.Instance.CreateExploreManager(ExploreManagerHandler.ExploreManagerType.Challenge);
				manager.Init(data.ChallengeCurrentLevel, data.ChallengeHighScore, data.ChallengeData, data.ChallengeHighestLevel, ExploreSettings.Instance.m_ChallengeGridWidth, data.ChallengeComponentNumber, ExploreSettings.Instance.m_ChallengeGridNumberInARow, data.ChallengeTutorialStatus);
				break;
			case LevelType.Free:
				manager = ExploreManagerHandler.Instance.CreateExploreManager(ExploreManagerHandler.ExploreManagerType.Free);
				manager.Init(data.FreeHighScore, data.FreeData, ExploreSettings.Instance.m_FreeGridWidth, data.FreeComponentNumber, ExploreSettings.Instance.m_FreeGridNumberInARow, data.FreeTutorialStatus, data.FreeFirstTimeAddPresent);
				break;
		}

		// The manager is built before EnterBuilding, which picks nodes by the type of
		// ExploreManager.Instance.
		m_MainPage.EnterBuilding();
		m_MainPage.m_Status = ExplorePage.ExploreUIStatus.Playing;
	}
}
