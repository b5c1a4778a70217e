using System.Collections;
using UnityEngine;

/// <summary>
/// Lives through every scene and holds the game's services: the settings with the current user,
/// the event hub, the game data, the scene and form flow, the session statistics and the sprite
/// sheets. Also opens the tutorials through the tutor form.
/// </summary>
public class GameManager : Singleton<GameManager>
{
	public PlayerSettings Settings { get; private set; }

	/// <summary>
	/// The current user.
	/// </summary>
	public UserData Player
	{
		get { return Settings.User; }
	}

	public EventManager EventManager { get; private set; }

	public GameData GameData { get; private set; }

	public GameFlow GameFlow { get; private set; }

	public ServerStatistic ServerStatistic { get; private set; }

	public AtlasFramesCache AtlasFramesCache { get; private set; }

	/// <summary>
	/// Levels are being played by the script play report.
	/// </summary>
	public bool ScriptedPlayMode;

	/// <summary>
	/// The player confirmed leaving in the exit window.
	/// </summary>
	public bool allowQuit;

	/// <summary>
	/// A reminder is due when the player leaves (set once the casino is open).
	/// </summary>
	public bool isNeedReminder;

	protected override void Awake()
	{
		base.Awake();
		if (Instance != this)
		{
			return;
		}
		EventManager = new EventManager();
		GameData = new GameData();
		AtlasFramesCache = new AtlasFramesCache();
		ServerStatistic = new ServerStatistic();
		gameObject.AddComponent<MusicManager>();
		GameFlow = new GameFlow();
		Settings = new PlayerSettings();
		Settings.Load();
	}

	protected override void OnDestroy()
	{
		if (Instance == this && GameFlow != null)
		{
			GameFlow.Release();
		}
		base.OnDestroy();
	}

	private void OnApplicationQuit()
	{
		Settings.Save(true);
	}

	/// <summary>
	/// Asks the tutor form for the tutorial. While a window is open it is queued and shown once the
	/// windows are closed; an exclusive one is dropped instead when another is showing or queued.
	/// An empty id shows the next queued tutorial.
	/// </summary>
	public void ShowTutorial(string id, bool exclusive = false)
	{
		OpenTutor(id, exclusive, GameFlow.CurrentActiveWindowId != UIConsts.FORM_ID.NONE);
	}

	public void ShowTutorialDelayed(string id, float delay, bool exclusive = false)
	{
		StartCoroutine(ShowTutorialAfter(id, delay, exclusive));
	}

	private IEnumerator ShowTutorialAfter(string id, float delay, bool exclusive)
	{
		yield return new WaitForSeconds(delay);
		ShowTutorial(id, exclusive);
	}

	/// <summary>
	/// Shows the tutorial now, over the open window.
	/// </summary>
	public void ShowTutorialOnTopOfWindow(string id)
	{
		OpenTutor(id, false, false);
	}

	/// <summary>
	/// Hides the tutorial with that id if it is showing; an empty id hides whichever is showing.
	/// </summary>
	public void HideTutorial(string id = "")
	{
		EventData e = new EventData("OnOpenFormNeededEvent");
		e.Data["form"] = UIConsts.FORM_ID.TUTOR;
		e.Data["id"] = id;
		e.Data["hide"] = true;
		EventManager.CallOnOpenFormNeededEvent(e);
	}

	private void OpenTutor(string id, bool exclusive, bool toQueue)
	{
		EventData e = new EventData("OnOpenFormNeededEvent");
		e.Data["form"] = UIConsts.FORM_ID.TUTOR;
		e.Data["id"] = id;
		e.Data["exclusive"] = exclusive;
		e.Data["toqueue"] = toQueue;
		EventManager.CallOnOpenFormNeededEvent(e);
	}

	public void CallHorseSelection()
	{
		EventData e = new EventData("OnOpenFormNeededEvent");
		e.Data["form"] = UIConsts.FORM_ID.HORSE_SELECTION;
		EventManager.CallOnOpenFormNeededEvent(e);
	}
}
