/*
 * Builds a grid of buttons at runtime, one per level up to Consts.LEVELS_COUNT. Each is labelled
 * with its number and tagged "CH" for challenge or "CV" for cave levels. Clicking a button
 * remembers the current level, switches the player to the chosen one, saves the settings and loads
 * the challenge scene or the normal match-3 scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class LevelsListGUI : MonoBehaviour {
	/// <summary>
	/// Grid cell of the next button, in columns and rows, counting from the top-left.
	/// </summary>
	private Vector2 cursor = new Vector2 (0, 0);
	private Vector2 btnSize = new Vector2 (60, 40);
	private Vector2 margin = new Vector2 (2, 2);
	private void Start () {
		Font buildinFont = Resources.GetBuiltinResource (typeof(Font), "Arial.ttf") as Font;
		for (int i = 1; i <= Consts.LEVELS_COUNT; ++i) {
			GameObject buttonGameObject = new GameObject ();
			buttonGameObject.name = "LevelBtn_" + i;
			buttonGameObject.transform.parent = transform;
			RectTransform buttonRectTransform = buttonGameObject.AddComponent<RectTransform> ();
			// Screen-pixel centre of the button. Each cell is 62 by 42 pixels, including the
			// margin. For example, level 17 lands at cursor (0, 1): x 30 and y Screen.height - 62.
			buttonRectTransform.position = new Vector3 (
				btnSize.x / 2 + (btnSize.x + margin.x) * cursor.x, 
				Screen.height - btnSize.y / 2 - (btnSize.y + margin.y) * cursor.y,
				0
			);
			buttonRectTransform.sizeDelta = btnSize;
			Button button = buttonGameObject.AddComponent<Button> ();
			Image targetGraphic = buttonGameObject.AddComponent<Image> ();
			button.targetGraphic = targetGraphic;
			ColorBlock colors = button.colors;
			colors.highlightedColor = Color.green;
			button.colors = colors;

			GameObject btnTextGameObject = new GameObject ();
			Text btnText = btnTextGameObject.AddComponent<Text> ();
			btnTextGameObject.transform.SetParent (buttonGameObject.transform);
			btnTextGameObject.transform.GetComponent<RectTransform> ().sizeDelta = new Vector2 (60, 30);
			btnTextGameObject.transform.position = buttonRectTransform.position;
			btnText.color = Color.black;
			btnText.font = buildinFont;
			btnText.alignment = TextAnchor.MiddleCenter;

			// Level numbers start at 1 and the map items at 0, hence i - 1.
			string type = Singleton<GameManager>.Instance.GameData.XMLmapData.Items[i-1].Type;
			btnText.text = i.ToString();
			if (type == "challenge") {
				btnText.text += "CH";
			} else if (type == "cave") {
				btnText.text += "CV";
			}

			AddListener (button, i);

			cursor.x++;
			// Wraps to a new row after 16 buttons.
			if (cursor.x == 16) {
				cursor.y++;
				cursor.x = 0;
			}
		}
	}

	/// <summary>
	/// Passing the level as a parameter gives each lambda its own copy. Capturing the for-loop
	/// variable directly would make every button share a single variable.
	/// </summary>
	void AddListener(Button b, int value) {
    	b.onClick.AddListener(() =>OnLevelClick(value));
	}

	private void OnLevelClick(int iLevel) {
		string type = Singleton<GameManager>.Instance.GameData.XMLmapData.Items[iLevel-1].Type;
		// Stores the level the player was on before the jump, so it can be restored later.
		Singleton<GameManager>.Instance.Player.RestoreLevelNumberAfterLevelList = Singleton<GameManager>.Instance.Player.CurrentLevelNumber;
		Singleton<GameManager>.Instance.Player.CurrentLevelNumber = iLevel;
		Singleton<GameManager>.Instance.Settings.Save(false);
		// Only challenge levels get the challenge scene. Cave and all other types use the regular
		// match-3 scene.
		if (type == "challenge") {
			Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3_CHALLANGE);
		} else {
			Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3);
		}
	}
}
