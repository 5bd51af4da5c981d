/*
 * Runs this mini-game's state machine (Select, Play, Pause, End). Each change sets Time.timeScale
 * and tells the page, the player manager and Play1DataBase what to show or reset. Awake registers
 * the static instance, and Start requests Select and opens the page. Entering from a module parses
 * the level item's param into both the level number and the mode, then SetMode may start the
 * tutorial, resets the game and switches to Play. On return, a module run saves its results to
 * ModuleLocalData and loads the module scene; a run without a param goes back to Select.
 */
using UnityEngine;
using Miroza.Tutorial;
using UnityEngine.SceneManagement;

public enum Play1Mode
{
	Undefine,
	Nomal,
	Hard,
	Challenge
}

public enum Play1GameState
{
	Select,
	Play,
	Pause,
	End,
	Undefine
}

public class Play1GameManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so Instance is null before Awake and after the object
	/// is destroyed.
	/// </summary>
	private static Play1GameManager _instance;

	[SerializeField]
	private Play1GameState _gameState;

	bool initReferenceDone = false;

	const int Play1Index = 1;

	/// <summary>
	/// Key into the saved play data for the tutorial flag; overwritten from the module's level
	/// param.
	/// </summary>
	int level = 1;

	private Play1GameManager()
	{

	}

	public static Play1GameManager Instance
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
	}


	public Play1GameState GameState
	{
		get
		{
			return _gameState;
		}
		set
		{
			_gameState = value;
		}
	}

	void Start()
	{
		SetGameState(Play1GameState.Select);

		Miroza.UI.PageManager.Instance.OpenPage("Play1Page", false, null, false);
	}

	void InitReference()
	{
		if(!initReferenceDone)
		{
			initReferenceDone = true;
		}
	}

	public void EnterGameFromModule()
	{
		// The same param is parsed twice, as the level number and cast to Play1Mode, so "2" gives
		// level 2 and mode Hard; int.Parse throws on a non-numeric param.
		level = int.Parse(ModuleInfo.GetLevelItem().param);
		SetMode((Play1Mode)int.Parse(ModuleInfo.GetLevelItem().param));
		Play1Page.Instance.RefreshLife(Play1DataBase.Instance.Life);

	}

	public void FinishTutorial()
	{
		// Reads this level's entry, marks the tutorial finished and writes it back before saving,
		// so SetMode skips the tutorial on later runs.
		var curPlayLevel = ModuleLocalData.Instance.GetPlayData[Play1Index][level.ToString()];
		curPlayLevel.IsFinishTutorial = 1;
		ModuleLocalData.Instance.GetPlayData[Play1Index][level.ToString()] = curPlayLevel;
		ModuleLocalData.Instance.Save();
	}

	public void SetMode(Play1Mode mode)
	{

		// The tutorial starts only on level 1 while the saved flag is still 0; FinishTutorial runs
		// when it ends.
		if (level.Equals(1))
		{
			if (ModuleLocalData.Instance.GetPlayData[Play1Index][level.ToString()].IsFinishTutorial.Equals(0))
			{
				if (!TutorialUIManager.Instance.SwitchTransform.gameObject.activeSelf)
				{
					TutorialUIManager.Instance.Show();
				}
				Miroza.Tutorial.TutorialManager.Instance.StartTutorial("App/Game_P1", new System.Action(FinishTutorial));
			}
		}

		// The mode is applied first, then ResetGame clears data and player state, and only then
		// does the Play state restore time.
		Play1DataBase.Instance.SetMode(mode);
		ResetGame();

		SetGameState(Play1GameState.Play);
	}

	void StartGame()
	{
		Time.timeScale = 1;
	}

	public void Pause()
	{
		SetGameState(Play1GameState.Pause);
	}

	public void UnPause()
	{
		SetGameState(Play1GameState.Play);
	}

	public void GameOver()
	{
		SetGameState(Play1GameState.End);
	}

	public void GameReturn()
	{
		if(TutorialManager.Instance.GetCurrentScript() != null)
			TutorialManager.Instance.StopTutorial();
		// A non-empty param marks a run started from a module, so results are saved and the module
		// scene loads; otherwise the player goes back to level selection.
		if(!string.IsNullOrEmpty(ModuleInfo.GetLevelItem().param))
		{
			RefreshLocalData();
			LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("Module", "ModulePage", false, null, null);
		}
		else
		{
			SetGameState(Play1GameState.Select);
		}
	}

	public void RefreshLocalData()
	{
		// The mode's integer value is the save key, e.g. Hard gives "2".
		int index = (int)Play1DataBase.Instance.Mode;
		PlayLevelData data = ModuleLocalData.Instance.GetPlayData[Play1Index][index.ToString()];
		data.Id = index.ToString();
		// IsFinish only moves from false to true, so a failed run never clears an earlier
		// completion.
		if(Play1DataBase.Instance.IsCompleteTask && !data.IsFinish)
		{
			data.IsFinish = Play1DataBase.Instance.IsCompleteTask;
		}


		// A new record stores the total score truncated to an int; otherwise the previous record
		// is kept.
		if(Play1DataBase.Instance.IsNewRecord())
		{
			data.RecordData = ((int)Play1DataBase.Instance.TotalScore.ToFloat()).ToString();
		}
		else
		{
			data.RecordData = Play1DataBase.Instance.Record.ToString();
		}

		ModuleLocalData.Instance.GetPlayData[Play1Index][index.ToString()] = data;
		ModuleLocalData.Instance.Save();
	}

	public void GameRetry()
	{
		if(TutorialManager.Instance.GetCurrentScript() != null)
			TutorialManager.Instance.StopTutorial();
		SetMode(Play1DataBase.Instance.Mode);
	}

	void SetGameState(Play1GameState state)
	{
		// Returns early when the state is unchanged, so side effects such as starting the
		// selection coroutine are not repeated.
		if(GameState.Equals(state))
			return;

		switch(state)
		{
		case Play1GameState.Select:
			// Select, Pause and End freeze time-scaled updates with timeScale 0; only Play
			// restores 1 through StartGame.
			Time.timeScale = 0;
			StartCoroutine(SelectLevelState());
			break;

		case Play1GameState.Play:
			StartGame();
			break;

		case Play1GameState.Pause:
			Time.timeScale = 0;
			break;

		case Play1GameState.End:
			Time.timeScale = 0;
			Play1PlayerManager.Instance.SetPlayerState(Play1PlayerManager.PlayerState.Death);
			Play1Page.Instance.ShowGameOver();
			break;
		}

	
		GameState = state;
	}

	System.Collections.IEnumerator SelectLevelState()
	{
		// Waits one frame at a time until the page has cached its SelectLevel node; yield null
		// still advances while timeScale is 0.
		while(Play1Page.Instance.SelectLevelNode == null)
		{
			yield return null;
		}

		Play1Page.Instance.SelectLevelState();
	}

	public void ResetGame()
	{
		// Order: clear the data, reset the page and hide the selection, then set the player to
		// NotStart and initialise it.
		Play1DataBase.Instance.ResetData();
		Play1Page.Instance.PlayGame();

		Play1PlayerManager.Instance.SetPlayerState(Play1PlayerManager.PlayerState.NotStart);
		Play1PlayerManager.Instance.InitGameState();
	}
}
