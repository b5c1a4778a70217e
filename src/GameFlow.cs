using Prime31.TransitionKit;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scenes and forms by id. Each scene's forms are made under its "UICanvas" when it loads, from the
/// placeholder prefab "prefabs/UI/UIPages/" + the form's name with the form's class added; a form
/// the scene lacks is made when it is opened. Forms open on OnOpenFormNeededEvent; the windows open
/// over the scene's menu are kept in order, the last opened on top.
/// </summary>
public class GameFlow
{
	private const string FORMS_PATH = "prefabs/UI/UIPages/";

	/// <summary>
	/// FormData.Type: a window waits hidden until opened, a panel is shown with the scene, a pop-up
	/// opens on its own events.
	/// </summary>
	private const int FORM_TYPE_WINDOW = 0;
	private const int FORM_TYPE_PANEL = 1;
	private const int FORM_TYPE_POPUP = 2;

	/// <summary>
	/// The scene the loading scene loads next; the game's first scene loads the splash.
	/// </summary>
	public static string SceneToTransit = UIConsts.SCENE_NAMES[(int)UIConsts.SCENE_ID.SPLASH_SCENE];

	/// <summary>
	/// The window on top, or NONE.
	/// </summary>
	public static UIConsts.FORM_ID CurrentActiveWindowId = UIConsts.FORM_ID.NONE;

	private readonly Dictionary<UIConsts.SCENE_ID, SceneData> _scenes = new Dictionary<UIConsts.SCENE_ID, SceneData>();
	private readonly Dictionary<UIConsts.FORM_ID, BaseUIController> _forms = new Dictionary<UIConsts.FORM_ID, BaseUIController>();
	private readonly List<UIConsts.FORM_ID> _windows = new List<UIConsts.FORM_ID>();
	private BaseUIController _menu;
	private Transform _canvas;
	private UIConsts.FORM_ID _lockedFor = UIConsts.FORM_ID.NONE;

	public GameFlow()
	{
		AddScene(UIConsts.SCENE_ID.STARTSCENE, UIConsts.FORM_ID.NONE);
		AddScene(UIConsts.SCENE_ID.SPLASH_SCENE, UIConsts.FORM_ID.SPLASH_WINDOW);
		AddScene(UIConsts.SCENE_ID.MAINMENU, UIConsts.FORM_ID.MAIN_MENU,
			UIConsts.FORM_ID.OPTIONS_WINDOW, UIConsts.FORM_ID.EXIT_GAME_WINDOW, UIConsts.FORM_ID.NEW_USER_WINDOW,
			UIConsts.FORM_ID.USER_SELECTION_WINDOW, UIConsts.FORM_ID.CONFIRM_WINDOW, UIConsts.FORM_ID.INPUT_WINDOW,
			UIConsts.FORM_ID.HELP, UIConsts.FORM_ID.RELAXED_MODE, UIConsts.FORM_ID.MORE_GAMES,
			UIConsts.FORM_ID.SCRIPT_PLAY_REPORT);
		// The slot machine's reels draw their first faces when it is made, so on the map it is made when opened.
		AddScene(UIConsts.SCENE_ID.MAP, UIConsts.FORM_ID.MAP_MAIN_MENU,
			UIConsts.FORM_ID.SHOP, UIConsts.FORM_ID.OPTIONS_WINDOW, UIConsts.FORM_ID.EXIT_GAME_WINDOW,
			UIConsts.FORM_ID.BLACKSMITH, UIConsts.FORM_ID.INVENTORY, UIConsts.FORM_ID.PLAY_WINDOW,
			UIConsts.FORM_ID.QUEST_WINDOW, UIConsts.FORM_ID.ARTEFACTS_WINDOW, UIConsts.FORM_ID.HORSE_SELECTION,
			UIConsts.FORM_ID.INPUT_WINDOW, UIConsts.FORM_ID.CONFIRM_WINDOW, UIConsts.FORM_ID.HELP,
			UIConsts.FORM_ID.AFTERQUEST_WINDOW, UIConsts.FORM_ID.TUTOR,
			UIConsts.FORM_ID.DAILY_REWARDS, UIConsts.FORM_ID.POWERUP_BUY, UIConsts.FORM_ID.SPECIAL_PLAY_WINDOW,
			UIConsts.FORM_ID.CHALLENGE_PLAY_WINDOW, UIConsts.FORM_ID.ARTIFACT_COLLECTED, UIConsts.FORM_ID.HORSE_STATE,
			UIConsts.FORM_ID.OUTRO, UIConsts.FORM_ID.RELAXED_MODE);
		AddPopUps(UIConsts.SCENE_ID.MAP, UIConsts.POP_UP_ID.GATES_POP_UP, UIConsts.POP_UP_ID.CAUTION_POP_UP);
		// The shop reads the level's collected resources when it is made, so on the boards it is made when opened.
		AddScene(UIConsts.SCENE_ID.MATCH3, UIConsts.FORM_ID.MATCH3_MAIN_MENU,
			UIConsts.FORM_ID.OPTIONS_WINDOW, UIConsts.FORM_ID.EXIT_GAME_WINDOW,
			UIConsts.FORM_ID.INVENTORY, UIConsts.FORM_ID.STATISTIC_WINDOW, UIConsts.FORM_ID.NOMOVE_WINDOW,
			UIConsts.FORM_ID.ARTEFACTS_WINDOW, UIConsts.FORM_ID.CONFIRM_WINDOW, UIConsts.FORM_ID.HELP,
			UIConsts.FORM_ID.RESHUFFLE_ANIMATION, UIConsts.FORM_ID.TUTOR, UIConsts.FORM_ID.FINISHLEVEL_WINDOW,
			UIConsts.FORM_ID.POWERUP_BUY, UIConsts.FORM_ID.RESURRECT_WINDOW, UIConsts.FORM_ID.CAVE_STATISTIC_WINDOW,
			UIConsts.FORM_ID.ARTIFACT_COLLECTED, UIConsts.FORM_ID.LEADERBOARD, UIConsts.FORM_ID.HORSE_STATE,
			UIConsts.FORM_ID.RELAXED_MODE);
		AddPopUps(UIConsts.SCENE_ID.MATCH3, UIConsts.POP_UP_ID.OBSTACLE_POP_UP, UIConsts.POP_UP_ID.TREASURE_CHEST_POP_UP);
		AddScene(UIConsts.SCENE_ID.MATCH3_CHALLANGE, UIConsts.FORM_ID.MATCH3_MAIN_MENU,
			UIConsts.FORM_ID.OPTIONS_WINDOW,
			UIConsts.FORM_ID.EXIT_GAME_WINDOW, UIConsts.FORM_ID.CHALLENGE_STATISTIC_WINDOW, UIConsts.FORM_ID.NOMOVE_WINDOW,
			UIConsts.FORM_ID.CONFIRM_WINDOW, UIConsts.FORM_ID.HELP, UIConsts.FORM_ID.RESHUFFLE_ANIMATION,
			UIConsts.FORM_ID.TUTOR, UIConsts.FORM_ID.POWERUP_BUY, UIConsts.FORM_ID.RESURRECT_WINDOW,
			UIConsts.FORM_ID.ARTIFACT_COLLECTED, UIConsts.FORM_ID.LEADERBOARD, UIConsts.FORM_ID.RELAXED_MODE);
		AddForm(UIConsts.SCENE_ID.MATCH3_CHALLANGE, UIConsts.FORM_ID.CHALLENGE_MAIN_MENU, FORM_TYPE_PANEL);
		AddScene(UIConsts.SCENE_ID.DEBUG_LEVELLIST, UIConsts.FORM_ID.NONE);
		AddScene(UIConsts.SCENE_ID.MAP_EDITOR_SCENE, UIConsts.FORM_ID.NONE);
		AddScene(UIConsts.SCENE_ID.CREDITS_SCENE, UIConsts.FORM_ID.CREDITS);
		AddScene(UIConsts.SCENE_ID.TEMP_SCENE, UIConsts.FORM_ID.TEMP_WINDOW);

		SceneManager.sceneLoaded += OnSceneLoaded;
		EventManager.OnOpenFormNeededEvent += OnOpenFormNeeded;
		EventManager.OnHideWindowEvent += OnHideWindow;
	}

	/// <summary>
	/// Stops listening; the GameManager calls it when it goes away.
	/// </summary>
	public void Release()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
		EventManager.OnOpenFormNeededEvent -= OnOpenFormNeeded;
		EventManager.OnHideWindowEvent -= OnHideWindow;
	}

	/// <summary>
	/// The menu is a panel shown with the scene; the other forms are windows.
	/// </summary>
	private void AddScene(UIConsts.SCENE_ID id, UIConsts.FORM_ID menu, params UIConsts.FORM_ID[] windows)
	{
		SceneData scene = new SceneData(UIConsts.SCENE_NAMES[(int)id]);
		_scenes[id] = scene;
		if (menu != UIConsts.FORM_ID.NONE)
		{
			scene.Menu = UIConsts.FORM_NAMES[(int)menu];
			AddForm(id, menu, FORM_TYPE_PANEL);
		}
		foreach (UIConsts.FORM_ID window in windows)
		{
			AddForm(id, window, FORM_TYPE_WINDOW);
		}
	}

	private void AddForm(UIConsts.SCENE_ID scene, UIConsts.FORM_ID id, int type)
	{
		FormData form = new FormData(UIConsts.FORM_NAMES[(int)id], type);
		form.Id = id;
		_scenes[scene].Forms.Add(form);
	}

	/// <summary>
	/// A pop-up's FormData holds its POP_UP_ID in Id.
	/// </summary>
	private void AddPopUps(UIConsts.SCENE_ID id, params UIConsts.POP_UP_ID[] popUps)
	{
		foreach (UIConsts.POP_UP_ID popUp in popUps)
		{
			FormData form = new FormData(UIConsts.POP_UP_NAMES[(int)popUp], FORM_TYPE_POPUP);
			form.Id = (UIConsts.FORM_ID)(int)popUp;
			_scenes[id].Forms.Add(form);
		}
	}

	public UIConsts.SCENE_ID GetCurrentScene()
	{
		return (UIConsts.SCENE_ID)System.Array.IndexOf(UIConsts.SCENE_NAMES, SceneManager.GetActiveScene().name);
	}

	/// <summary>
	/// Fades out to the loading scene, which loads the given one; the fade ends once it is in.
	/// </summary>
	public void TransitToScene(UIConsts.SCENE_ID scene)
	{
		SceneToTransit = UIConsts.SCENE_NAMES[(int)scene];
		TransitionKit.instance.transitionWithDelegate(new FadeTransition { nextScene = (int)UIConsts.SCENE_ID.STARTSCENE, duration = 1f });
	}

	/// <summary>
	/// The form's object in the current scene, or null when the scene has not made it.
	/// </summary>
	public GameObject GetFormFromID(UIConsts.FORM_ID id)
	{
		BaseUIController form;
		if (_forms.TryGetValue(id, out form) && form != null)
		{
			return form.gameObject;
		}
		return null;
	}

	public void ShowFormFromID(UIConsts.FORM_ID id)
	{
		EventData e = new EventData("OnOpenFormNeededEvent");
		e.Data["form"] = id;
		OpenForm(id, e);
	}

	/// <summary>
	/// True while a window is open over the scene, or while the map waits for a tutorial or an
	/// artifact window that is about to open.
	/// </summary>
	public bool IsSomeWindow()
	{
		return _windows.Count > 0 || _lockedFor != UIConsts.FORM_ID.NONE;
	}

	public void LockForTutorial()
	{
		_lockedFor = UIConsts.FORM_ID.TUTOR;
	}

	public void LockForArtifact()
	{
		_lockedFor = UIConsts.FORM_ID.ARTIFACT_COLLECTED;
	}

	private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		_forms.Clear();
		_windows.Clear();
		_menu = null;
		_lockedFor = UIConsts.FORM_ID.NONE;
		CurrentActiveWindowId = UIConsts.FORM_ID.NONE;

		SceneData data;
		if (!_scenes.TryGetValue(GetCurrentScene(), out data))
		{
			return;
		}
		GameObject canvas = GameObject.Find("UICanvas");
		if (canvas == null)
		{
			Debug.LogError("GameFlow: scene " + scene.name + " has no UICanvas");
			return;
		}
		_canvas = canvas.transform;
		foreach (FormData form in data.Forms)
		{
			if (form.Type == FORM_TYPE_POPUP)
			{
				MakeForm(UIConsts.POP_UP_NAMES[(int)form.Id], UIConsts.CLASS_POP_UP_NAMES[(int)form.Id]);
				continue;
			}
			BaseUIController controller = MakeForm(form.Name, UIConsts.CLASS_NAMES[(int)form.Id]);
			controller.Dynamic = form.Dynamic;
			_forms[form.Id] = controller;
			if (form.Type == FORM_TYPE_PANEL)
			{
				controller.Show();
				if (form.Name == data.Menu)
				{
					_menu = controller;
				}
			}
		}
	}

	private BaseUIController MakeForm(string name, System.Type type)
	{
		GameObject prefab = Resources.Load<GameObject>(FORMS_PATH + name);
		GameObject go = (GameObject)Object.Instantiate(prefab, _canvas);
		go.name = name;
		go.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
		return (BaseUIController)go.AddComponent(type);
	}

	private void OnOpenFormNeeded(EventData e)
	{
		OpenForm((UIConsts.FORM_ID)e.Data["form"], e);
	}

	/// <summary>
	/// A form the scene lacks is made now as a dynamic one and opened on the next frame, after its
	/// Start, from inactive as a scene's form is, so that its OnEnable sees what its OpenForm sets.
	/// </summary>
	private void OpenForm(UIConsts.FORM_ID id, EventData e)
	{
		if (_lockedFor == id)
		{
			_lockedFor = UIConsts.FORM_ID.NONE;
		}
		BaseUIController form;
		if (_forms.TryGetValue(id, out form) && form != null)
		{
			ShowForm(id, form, e);
			return;
		}
		if (_canvas == null)
		{
			Debug.LogError("GameFlow: no UICanvas for form " + id);
			return;
		}
		form = MakeForm(UIConsts.FORM_NAMES[(int)id], UIConsts.CLASS_NAMES[(int)id]);
		form.Dynamic = true;
		_forms[id] = form;
		Singleton<GameManager>.Instance.StartCoroutine(ShowNextFrame(id, form, e));
	}

	private IEnumerator ShowNextFrame(UIConsts.FORM_ID id, BaseUIController form, EventData e)
	{
		yield return null;
		if (form != null)
		{
			form.gameObject.SetActive(false);
			ShowForm(id, form, e);
		}
	}

	private void ShowForm(UIConsts.FORM_ID id, BaseUIController form, EventData e)
	{
		if (!form.OpenForm(e))
		{
			return;
		}
		form.gameObject.SetActive(true);
		form.transform.SetAsLastSibling();
		if (form != _menu)
		{
			_windows.Remove(id);
			_windows.Add(id);
			CurrentActiveWindowId = id;
			if (_windows.Count == 1 && _menu != null)
			{
				_menu.SetMenuActive(false);
			}
		}
		// By message, as a form's own Show may hide the base one rather than override it.
		form.SendMessage("Show");
	}

	/// <summary>
	/// The event names the hidden form; without it the window on top is taken.
	/// </summary>
	private void OnHideWindow(EventData e)
	{
		if (_windows.Count == 0)
		{
			return;
		}
		if (e != null && e.Data.ContainsKey("form"))
		{
			_windows.Remove((UIConsts.FORM_ID)e.Data["form"]);
		}
		else
		{
			_windows.RemoveAt(_windows.Count - 1);
		}
		if (_windows.Count > 0)
		{
			CurrentActiveWindowId = _windows[_windows.Count - 1];
			return;
		}
		CurrentActiveWindowId = UIConsts.FORM_ID.NONE;
		if (_menu != null)
		{
			_menu.SetMenuActive(true);
		}
		if (GetFormFromID(UIConsts.FORM_ID.TUTOR) != null)
		{
			Singleton<GameManager>.Instance.ShowTutorial(string.Empty);
		}
	}
}
