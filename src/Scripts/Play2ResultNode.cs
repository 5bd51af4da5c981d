/*
 * Shows the end-of-run result for the Play2 mode. ShowResult reads the elapsed time and distance
 * from AppendTracks and hides this node's own limited and infinite panels. It then hands off to
 * ShowResultNode, which adds a GameSuccessNode or a GameFailureNode to Play2UIPage and fills in
 * its texts. On success the time is compared with the stored record, and a better time is saved
 * through UpdateRecord. The buttons on both result nodes call Again, which reloads the Play2
 * scene, or Back, which returns to the previous page; these, like ShowResult, go through the
 * static _instance, which is set in Awake and cleared in OnDestroy.
 */
using System;
using DG.Tweening;
using Umeng;
using UnityEngine;
using UnityEngine.UI;
using Miroza.UI;

public class Play2ResultNode : Miroza.UI.Node
{
    public GameObject limitedResult;
    public GameObject limitedAgain;
    public GameObject limitedBack;

    public Text limitedTitle;
    public Text limitedResultTxt;
    public Text limitedUsetimeOrPercentTxt;
    public Text limitedUsetimeOrPercentValue;
    public Text limitedOrginOrDisRecordTxt;
    public Text limitedOrginOrDisRecordValue;

    public GameObject infiniteResult;
    public GameObject infiniteAgain;
    public GameObject infiniteBack;
    public GameObject infiniteNewRecord;
    public Text infiniteOrginOrDisRecordTxt;
    public Text infiniteCurDistance;
    public Text infiniteOrginDistance;
    public Text infiniteUseTime;

    void Start()
    {
    }

    private static Play2ResultNode _instance = null;

    /// <summary>
    /// Slot index passed to ModuleLocalData.UpdatePlayData when this mode's record is saved.
    /// </summary>
    private const int Play2Index  = 2;

    public static Play2ResultNode Instance
    {
        get { return _instance; }
    }
    
    private void Awake()
    {
        _instance = this;
    }

    void OnDestroy()
    {
        _instance = null;
    }

    /// <summary>
    /// orginRecord is the stored best time as text; an empty value or "0" means there is no record
    /// yet.
    /// </summary>
    public void ShowResult(bool isComp, string orginRecord = "")
    {
        _instance.Open();
        limitedResult.SetActive(false);
        infiniteResult.SetActive(false);
        // curTime is the same text used for display and for the record comparison; curDis is the
        // distance rounded to whole units by "F0", so 123.6 becomes "124".
        var curTime = AppendTracks.ParseTimeToStr(AppendTracks.instance.GetUseTimef());
        var curDis = AppendTracks.instance.GetShowDistance().ToString("F0");
        SetLimitedResultVal(isComp, orginRecord, curDis, curTime);
    }

    private void ShowResultNode
        (bool isComp, string orginRecord, string curDis, string curTime)
    {
        if (isComp)
        {
            Play2UIPage.Instance.AddNode<GameSuccessNode>();
        }
        else
        {
            Play2UIPage.Instance.AddNode<GameFailureNode>();
        }
        if (isComp)
        {
			Play2UIPage.Instance.GetNode<GameSuccessNode>().SetAction("BtnGroup/BtnReset", () =>
			{
				Again();
			});
			Play2UIPage.Instance.GetNode<GameSuccessNode>().SetAction("BtnGroup/BtnContinue", () =>
			{
				Back();
			});
			// A success counts as a new record when there is no record yet or when the new time
			// text sorts before the stored one, as "01:05" does before "01:12" in texts of the
			// same layout; the comparison is between strings, not numbers.
			if (string.IsNullOrEmpty(orginRecord) || orginRecord == "0" || curTime.CompareTo(orginRecord) < 0)
            {
				// The placeholder text 20012 replaces a missing record for display only, after the
				// check above has already used the raw value.
				orginRecord = string.IsNullOrEmpty(orginRecord) || orginRecord == "0" ? LocalizationConfig.Instance.GetStringById(20012) : orginRecord;
				UpdateRecord(isComp, curTime, curDis);

				Play2UIPage.Instance.GetNode<GameSuccessNode>().SetAttribute(
					LocalizationConfig.Instance.GetStringById(int.Parse(ModuleInfo.GetLevelItem().name)) + "-" + ModuleInfo.GetLevelItem().param,
					true,
					LocalizationConfig.Instance.GetStringById(20011),
					LocalizationConfig.Instance.GetStringById(20013) + "<color=\"" + "90ed23" + "\">" + curTime + "</color>",
					LocalizationConfig.Instance.GetStringById(20009) + "<color=\"" + "2bdef5" + "\">" + orginRecord + "</color>",
					true,
					string.Format(LocalizationConfig.Instance.GetStringById(3076), GetBeyondData()),
					true);
            }
            else
            {
				orginRecord = string.IsNullOrEmpty(orginRecord) ? LocalizationConfig.Instance.GetStringById(20012) : orginRecord;
				Play2UIPage.Instance.GetNode<GameSuccessNode>().SetAttribute(
					LocalizationConfig.Instance.GetStringById(int.Parse(ModuleInfo.GetLevelItem().name)) + "-" + ModuleInfo.GetLevelItem().param,
					true,
					LocalizationConfig.Instance.GetStringById(20004),
					LocalizationConfig.Instance.GetStringById(20013) + "<color=\"" + "90ed23" + "\">" + curTime + "</color>",
					LocalizationConfig.Instance.GetStringById(20007) + "<color=\"" + "2bdef5" + "\">" + orginRecord + "</color>",
					false,
					string.Format(LocalizationConfig.Instance.GetStringById(3076), GetBeyondData()),
					true);
            }
			Play2UIPage.Instance.GetNode<GameSuccessNode>().SetShareData(ShareType.Play2, curTime);
        }
        else
        {
			// The failure node uses different button paths and shows the pass percentage from
			// AppendTracks where the success node shows a time.
			Play2UIPage.Instance.GetNode<GameFailureNode>().SetAction("BtnBack", () =>
				{
					Back();
				});
			Play2UIPage.Instance.GetNode<GameFailureNode>().SetAction("BtnReset", () =>
				{
					Again();
				});
			orginRecord = string.IsNullOrEmpty(orginRecord) || orginRecord == "0" ? LocalizationConfig.Instance.GetStringById(20012) : orginRecord;
			Play2UIPage.Instance.GetNode<GameFailureNode>().SetAttribute(
				LocalizationConfig.Instance.GetStringById(int.Parse(ModuleInfo.GetLevelItem().name)) + "-" + ModuleInfo.GetLevelItem().param,
				LocalizationConfig.Instance.GetStringById(20006) + " " + AppendTracks.instance.GetPassPercent(),
				LocalizationConfig.Instance.GetStringById(20007) + " " + orginRecord,
				LocalizationConfig.Instance.GetStringById(20005),
				true);
        }   
    }

	/// <summary>
	/// Turns the run time into the "beyond N%" figure shown on success. It returns 0 for a time
	/// under 0.01. Otherwise it takes highestScore minus the time, floors it at 1, multiplies by 20
	/// and clamps the result to 22..99. With highestScore 30, a time of 28 gives 40, a time of 20
	/// gives 200 and is clamped to 99, and a time of 35 gives 20 and is raised to 22.
	/// </summary>
	private int GetBeyondData()
	{
		float beyondValue = AppendTracks.instance.GetUseTimef().ToFloat();
		if (beyondValue < 0.01f)
		{
			beyondValue = 0;
		}
		else
		{
			beyondValue = (Mathf.Max(ModuleInfo.GetLevelItem().highestScore - beyondValue, 1) * 0.2f) * 100;
			beyondValue = Mathf.Clamp(beyondValue, 22, 99);
		}
		return (int)beyondValue;
	}

    private void SetLimitedResultVal(bool isComp, string orginRecord, string curDis, string curTime)
    {
        ShowResultNode(isComp, orginRecord, curDis, curTime);
    }

    /// <summary>
    /// Closes this result node, then reloads the "rollerCoasterPlay2" scene asynchronously and
    /// opens Play2UIPage on it for a fresh run.
    /// </summary>
    public void Again()
    {
        _instance.Close(false);
        LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("rollerCoasterPlay2", "Play2UIPage", false, null, null);
    }

    public void Back()
    {
        _instance.Close(false);
		Miroza.UI.PageManager.Instance.OpenLastPage();
    }

    /// <summary>
    /// Called only for a successful run that beat the record. It stores the time and distance
    /// joined by "||", such as "01:05||124", under slot 2 and the name in Play2SelectNode._txtName.
    /// </summary>
    private void UpdateRecord(bool isComp, string curTime, string curDis)
    {
        ModuleLocalData.Instance.UpdatePlayData(Play2Index, Play2SelectNode._txtName, 0, 
            curTime + "||" + curDis, isComp, 1);
    }
}
