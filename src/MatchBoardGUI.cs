/*
 * Sets the level name label from the user's current level at start, and exposes a handler that
 * switches to the debug level list scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class MatchBoardGUI : MonoBehaviour
{
    public Text LevelNameText;
	public void Start()
	{
		LevelNameText.text = Singleton<GameManager>.Instance.Settings.User.GetCurrentLevelName();
	}

    public void ShowLevelSelectScreen()
    {
        Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.DEBUG_LEVELLIST);
    }
}
