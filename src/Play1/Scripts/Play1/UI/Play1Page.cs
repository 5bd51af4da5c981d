/*
 * Game page UI for the mini-game. It caches two child nodes, forwards score, life, power bar and
 * tip updates from game code to the running node, and builds the end-of-game dialog. Awake
 * registers the instance, finds the nodes and starts the music. Open starts a module run through
 * the manager when a level param exists, then resets the running node. GameOverNodeOpen picks a
 * success or failure node by IsCompleteTask, fills in localized text and wires retry and return
 * buttons back to Play1GameManager. An FPS readout refreshes on a timer in debug mode and is
 * hidden otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using Miroza.Tutorial;

public class Play1Page : Miroza.UI.Page
{
	private static Play1Page _instance;

	[HideInInspector]
	public Play1GameRunningNode GameRunningNode;
	[HideInInspector]
	public Play1SelectLevelNode SelectLevelNode;


	public static Vector3 HideObjectPosition = new Vector3(10000, 10000,10000);
	public Text _fps;
	float _accum;
	int _frames;
	float _timeLeft;
	/// <summary>
	/// Canvas units added to the y value in WorldToCanvasPoint, which places the point 150 above
	/// its projected position.
	/// </summary>
	float offset = 150f;
	/// <summary>
	/// Seconds between FPS readout refreshes.
	/// </summary>
	float _updateInterval = 0.2f;
	
	private Play1Page()
	{

	}
	
	public static Play1Page Instance
	{
		get { return _instance;}
	}
	
	void OnDestroy()
	{
		_instance = null;
	}

	void Awake()
	{
		_instance = this;
		InitReference();
		AudioManager.Instance.PlayMusic("Play1");
	}
	
	public override void Open()
	{
		base.Open();

		// For a module run, EnterGameFromModule sets the level and mode and starts play before the
		// running node is reset.
		if(!string.IsNullOrEmpty(ModuleInfo.GetLevelItem().param))
		{
			Play1GameManager.Instance.EnterGameFromModule();
		}

		ResetData();
	}
	
	void InitReference()
	{
		// The child names must match. SelectLevelNode stays null until this runs, and the
		// manager's selection coroutine waits for that.
		GameRunningNode = transform.FindChild("GameRunning").GetComponent<Play1GameRunningNode>();
		SelectLevelNode = transform.FindChild("SelectLevel").GetComponent<Play1SelectLevelNode>();

		InitFps();
	}
	
	public void ResetData()
	{
		GameRunningNode.ResetData();
	}
	
	public void SelectLevelState()
	{
		SelectLevelNode.Open();
	}
	
	public void PlayGame()
	{
		ResetData();
		SelectLevelNode.Close(false);
	}
	
	public void ShowGameOver()
	{
		GameOverNodeOpen();
	}
	
	private void GameOverNodeOpen()
	{
		
		if(Play1DataBase.Instance.IsCompleteTask)
		{
			Miroza.UI.PageManager.Instance.CurrentPage.AddNode<GameSuccessNode>(true, new object[0]);
			GameSuccessNode gsn = Miroza.UI.PageManager.Instance.CurrentPage.GetNode<GameSuccessNode>();

			// Percentage of the level's highest score, truncated: 45 of 60 gives 0.75, then 75.
			// Values above 99 clamp down, e.g. 70 of 60 gives 116, then 99; values below 22 clamp
			// up. A zero truncated total or a zero highestScore replaces the result with 0.
			var score = Play1DataBase.Instance.TotalScore.ToFloat()/ModuleInfo.GetLevelItem().highestScore;
			score = (int)(score*100);

			if((int)Play1DataBase.Instance.TotalScore.ToFloat()==0.0f || ModuleInfo.GetLevelItem().highestScore == 0)
			{
			  score = 0.0f;
			}
			else
			{
			    score = Mathf.Clamp(score,22.0f,99.0f); 
			}

			string title = string.Empty;
			if(Play1DataBase.Instance.IsNewRecord())
			{
				title = LocalizationConfig.Instance.GetStringById(10015);
			}
			else
			{
				title = LocalizationConfig.Instance.GetStringById(20004);
			}

			string result1 = LocalizationConfig.Instance.GetStringById(2001, (int)Play1DataBase.Instance.TotalScore.ToFloat());
			string result2 = LocalizationConfig.Instance.GetStringById(2002, Play1DataBase.Instance.Record);
			string result3 = LocalizationConfig.Instance.GetStringById(2003, score);

			// Label is the localized level name, whose name field is parsed as a string id, plus
			// "-" plus the param; an empty name gives just "-2" for param "2".
			gsn.SetAttribute(
				(string.IsNullOrEmpty(ModuleInfo.GetLevelItem().name) ? string.Empty : LocalizationConfig.Instance.GetStringById(int.Parse(ModuleInfo.GetLevelItem().name))) +"-"+
				ModuleInfo.GetLevelItem().param,
				true,
				title,
				result1,
				result2,
				Play1DataBase.Instance.IsNewRecord(),
				result3,
				true);


			gsn.SetShareData(ShareType.Play1,((int)Play1DataBase.Instance.TotalScore.ToFloat()).ToString());


			// Retry reruns SetMode with the current mode; Continue saves and leaves through
			// GameReturn. Each closes the node afterwards.
			gsn.SetAction("BtnGroup/BtnReset",()=>{
				Play1GameManager.Instance.GameRetry();
				gsn.Close(false);
			});
			gsn.SetAction("BtnGroup/BtnContinue",()=>{
				Play1GameManager.Instance.GameReturn();
				gsn.Close(false);
			});
		}
		else
		{
			// On failure the tutorial is stopped here; on success it is left to GameRetry or
			// GameReturn.
			if(TutorialManager.Instance.GetCurrentScript() != null)
				TutorialManager.Instance.StopTutorial();
			Miroza.UI.PageManager.Instance.CurrentPage.AddNode<GameFailureNode>(true, new object[0]);
			GameFailureNode gfn = Miroza.UI.PageManager.Instance.CurrentPage.GetNode<GameFailureNode>();

			string result1 = LocalizationConfig.Instance.GetStringById(2001, (int)Play1DataBase.Instance.TotalScore.ToFloat());
			string result2 = LocalizationConfig.Instance.GetStringById(2002, Play1DataBase.Instance.Record);
			

			gfn.SetAttribute((string.IsNullOrEmpty(ModuleInfo.GetLevelItem().name) ? string.Empty : LocalizationConfig.Instance.GetStringById(int.Parse(ModuleInfo.GetLevelItem().name))) +"-"+
			                 ModuleInfo.GetLevelItem().param, 
			                 result1,
			                 result2,
			                 LocalizationConfig.Instance.GetStringById(10010),
			                 true);
			
			gfn.SetAction("BtnReset",()=>{
				Play1GameManager.Instance.GameRetry();
				gfn.Close(false);
			});
			gfn.SetAction("BtnBack",()=>{
				Play1GameManager.Instance.GameReturn();
				gfn.Close(false);
			});
		}
	}
	
	public void HitRim(Vector3 worldPos,string score)
	{
		ShowHitScore(score);
		GameRunningNode.HitRim();
	}

	public void RefreshTotleScore()
	{
		GameRunningNode.RefreshTotleScore();
	}

	public void NotHitRim()
	{
		GameRunningNode.NotHitRim();
	}

	/// <summary>
	/// Clears the combo display on the running node, then resets the combo in the data store.
	/// </summary>
	void ComboDelayOverTime()
	{
		NotHitRim();
		Play1DataBase.Instance.ComboDelayOverTime();
	}

	public void RefreshLife(int life)
	{
		GameRunningNode.RefreshLife(life);
	}

    public Vector3 WorldToCanvasPoint(Vector3 worldPos)
    {
        // Viewport 0..1 is mapped to coordinates centred on the rect: with width 1080, viewport x
        // 0.5 gives 0 and x 1 gives 540; y gets the extra offset.
        Vector3 ViewportPoint = Camera.main.WorldToViewportPoint(worldPos);
        float screenWidth = GetComponent<RectTransform>().rect.width;
        float screenHeight = GetComponent<RectTransform>().rect.height;
        float finalWidth = ViewportPoint.x * screenWidth - screenWidth * 0.5f;
        float finalHeight = ViewportPoint.y * screenHeight - screenHeight * 0.5f + offset;
        Vector3 position = new Vector3(finalWidth, finalHeight, 0);
        return position;
    }

    public void ShowHitScore(Vector3 worldPos, string score)
    {
        GameRunningNode.ShowHitScore(WorldToCanvasPoint(worldPos), score);
    }

	public void ShowHitScore(string score)
	{
		GameRunningNode.ShowHitScore(score);
	}

	public void ShowRimFullScore()
	{
		GameRunningNode.ShowRimFullAddLife();
	}

	public void SetPowerBar(float value)
	{
		GameRunningNode.SetPowerBar(value);
	}

	public void ShowGuideLineShortTip()
	{
		GameRunningNode.ShowGuideLineShortTip();
	}

	void Update()
	{
		UpdateFps();
	}

	void InitFps()
	{
		if(DebugConfigController.Instance._Debug)
		{
			// In debug mode the countdown starts; otherwise the text is hidden, which makes
			// UpdateFps return early.
			_timeLeft = _updateInterval;  
		}
	 	else
		{
			_fps.gameObject.SetActive(false);
		}
		   
	}
	void UpdateFps()
	{
		if(_fps == null || !_fps.gameObject.activeInHierarchy)
			return;

		_timeLeft -= Time.deltaTime;  
		// Each frame adds timeScale/deltaTime, so paused frames with timeScale 0 add nothing and
		// pull the average towards 0.
		_accum += Time.timeScale/Time.deltaTime;  
		++_frames;  
		
		if( _timeLeft <= 0.0 )  
		{  
			// Average over the interval, e.g. 12 frames each adding 60 gives "FPS: 60.00"; the
			// counters then reset.
			float fps = _accum/_frames;  
			_fps.text = System.String.Format("FPS: {0:F2}",fps);
		
			_timeLeft = _updateInterval;  
			_accum = 0f;  
			_frames = 0;  
		}  
	
	}

}
