using UnityEngine;

/// <summary>
/// The splash screen shown at the start; after SHOW_TIME seconds the game goes on to the main menu.
/// </summary>
public class SplashWindowUIController : BaseUIController
{
	private const float SHOW_TIME = 2f;

	private void Start()
	{
		ReInit();
		Invoke("GoToMainMenu", SHOW_TIME);
	}

	public override void Show()
	{
		GetComponent<RectTransform>().anchoredPosition3D = UIConsts.STOP_POSITION;
	}

	private void GoToMainMenu()
	{
		Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAINMENU);
	}
}
