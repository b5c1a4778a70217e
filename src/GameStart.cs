using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The program's start, standing for the host: makes each scene's root objects when it loads, as
/// its scene file would (objects with set fields come from placeholder prefabs under "scenes/"),
/// keeps a GameManager through the scenes, loads the first scene and runs the player loop over the
/// commands of the file named on the command line, or of standard input.
/// </summary>
public static class GameStart
{
	public static void Main(string[] args)
	{
		Begin();
		using (TextReader commands = args.Length > 0 ? File.OpenText(args[0]) : Console.In)
		{
			EngineLoop.Run(commands);
		}
	}

	/// <summary>
	/// Makes the GameManager and loads the first scene.
	/// </summary>
	private static void Begin()
	{
		// The save file goes to the user's documents folder, which a Windows host always has.
		Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Documents"));
		SceneManager.BuildScenes = UIConsts.SCENE_NAMES;
		SceneManager.sceneLoaded += OnSceneLoaded;
		GameObject manager = new GameObject("GameManager");
		UnityEngine.Object.DontDestroyOnLoad(manager);
		manager.AddComponent<GameManager>();
		SceneManager.LoadScene(UIConsts.SCENE_NAMES[(int)UIConsts.SCENE_ID.STARTSCENE]);
		EngineLoop.Frame();
	}

	private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		UIConsts.SCENE_ID id = (UIConsts.SCENE_ID)Array.IndexOf(UIConsts.SCENE_NAMES, scene.name);

		Camera uiCamera = MakeCamera(new GameObject("UICamera"));
		GameObject canvasObject = new GameObject("UICanvas");
		canvasObject.AddComponent<RectTransform>();
		Canvas canvas = canvasObject.AddComponent<Canvas>();
		canvas.renderMode = RenderMode.ScreenSpaceCamera;
		canvas.worldCamera = uiCamera;
		canvas.pixelPerfect = true;
		CanvasScaler scaler = canvasObject.AddComponent<CanvasScaler>();
		scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
		scaler.referenceResolution = UIConsts.DESIGN_RESOLUTION;
		new GameObject("EventSystem").AddComponent<EventSystem>();

		// The board scenes' camera sets no fields: a plain object, answering no lookup of a missing component.
		bool board = id == UIConsts.SCENE_ID.MATCH3 || id == UIConsts.SCENE_ID.MATCH3_CHALLANGE;
		GameObject mainCamera = board ? new GameObject("Main Camera") : SceneObject(scene, "Main Camera", null);
		mainCamera.tag = "MainCamera";
		Camera camera = MakeCamera(mainCamera);

		switch (id)
		{
			case UIConsts.SCENE_ID.STARTSCENE:
				SceneObject(scene, "LoadingScene", canvasObject.transform).AddComponent<LoadingScene>();
				break;
			case UIConsts.SCENE_ID.MAINMENU:
				mainCamera.AddComponent<MatchCameraAutoSize>();
				break;
			case UIConsts.SCENE_ID.MAP:
				MapScript map = mainCamera.GetComponent<MapScript>();
				map.ACamera = camera;
				map.UICamera = uiCamera;
				MakeMapScene(map);
				break;
			case UIConsts.SCENE_ID.MATCH3:
			case UIConsts.SCENE_ID.MATCH3_CHALLANGE:
				mainCamera.AddComponent<MatchCameraAutoSize>();
				MatchManager matchManager = new GameObject("MatchManager").AddComponent<MatchManager>();
				matchManager.Map = SceneObject(scene, "Map", null).AddComponent<MapLoader>();
				matchManager.BoardGameObject = new GameObject("Board");
				matchManager.Camera = camera;
				break;
			case UIConsts.SCENE_ID.DEBUG_LEVELLIST:
				GameObject levelsList = new GameObject("LevelsList");
				levelsList.AddComponent<RectTransform>();
				levelsList.transform.SetParent(canvasObject.transform, false);
				levelsList.AddComponent<LevelsListGUI>();
				break;
		}
	}

	/// <summary>
	/// What the map scene file holds beside the map script: the world objects (out of the camera),
	/// a level point at each map item, the upgrades' art by their items, the slot machine's bubble
	/// prefab, the boat and the clouds of the zones still closed.
	/// </summary>
	private static void MakeMapScene(MapScript map)
	{
		GameData data = Singleton<GameManager>.Instance.GameData;
		foreach (Transform world in new[] { map.PointsBaseTransform, map.UpgradesBaseTransform, map.BoatUpgrade.transform, map.Caution.transform })
		{
			world.SetParent(null);
		}
		foreach (MapItemData item in data.XMLmapData.Items)
		{
			map.PointsBaseTransform.Find(item.Id).position = new Vector3(item.X, item.Y, 0f);
		}
		foreach (UpgradeItemData upgrade in data.XMLupgradeItemsData.Values)
		{
			Transform upgradeObject = map.UpgradesBaseTransform.Find(upgrade.Id);
			upgradeObject.position = new Vector3(upgrade.DSprites[0].X, upgrade.DSprites[0].Y, 0f);
			foreach (UpgradeElementData element in upgrade.DSprites.Concat(upgrade.USprites))
			{
				Art(upgradeObject.Find(element.Name)).position = new Vector3(element.X, element.Y, element.Layer);
			}
		}
		Art(map.UpgradesBaseTransform.Find("Windmill/WindmillUpgrade/Blades"));
		Art(map.UpgradesBaseTransform.Find("Windmill/WindmillUpgrade/Base")).parent.gameObject.AddComponent<WindmillUpgrade>();
		foreach (Transform boat in new[] { map.BoatUpgrade.transform, map.UpgradesBaseTransform.Find("Ship/BoatUpgrade") })
		{
			Art(boat.Find("Boat"));
			Art(boat.Find("Wake"));
			boat.gameObject.AddComponent<BoatUpgrade>();
		}
		for (int i = 0; i < data.XMLmapData.Zones.Count; i++)
		{
			if (map.Zones[i] != null)
			{
				MapItemData first = data.XMLmapData.Items[data.XMLmapData.Zones[i].PointA - 1];
				map.Zones[i].transform.SetParent(null);
				Transform cloud = Art(map.Zones[i].transform.Find("Cloud"));
				cloud.position = new Vector3(first.X, first.Y, -7f);
				cloud.gameObject.AddComponent<Cloud>();
			}
		}
	}

	/// <summary>
	/// A scene object's sprite, named after it.
	/// </summary>
	private static Transform Art(Transform sceneObject)
	{
		sceneObject.gameObject.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Map/" + sceneObject.name);
		return sceneObject;
	}

	private static Camera MakeCamera(GameObject cameraObject)
	{
		cameraObject.transform.position = new Vector3(0f, 0f, -10f);
		Camera camera = cameraObject.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = UIConsts.DESIGN_RESOLUTION.y / 2f / 100f;
		return camera;
	}

	/// <summary>
	/// A scene object whose fields the scene file sets: a placeholder that fills them.
	/// </summary>
	private static GameObject SceneObject(Scene scene, string name, Transform parent)
	{
		GameObject prefab = Resources.Load<GameObject>("scenes/" + scene.name + "/" + name);
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab, parent);
		go.name = name;
		return go;
	}
}
