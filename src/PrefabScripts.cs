using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part that the prefab files play: the scripts and renderers that the game's prefabs
/// carry, and the values set on them there. Each is added once to the placeholder prefab (or to its
/// child), so every copy the game makes of it has one.
/// </summary>
public static class PrefabScripts
{
	private const string FORMS = "prefabs/UI/UIPages/";
	private const string MATCH3_MENU = FORMS + "match_3_main_menu";

	public static void Add()
	{
		// A chip prefab draws its chip: type 1 to 5 at each upgrade, the glowing pieces and the gem.
		for (int chipType = 1; chipType <= MatchConsts.MaxChipsCount + MatchConsts.MaxSpecialChips + MatchConsts.MaxGemsChipCount; chipType++)
		{
			if (chipType > MatchConsts.MaxChipsCount)
			{
				Script<SpriteRenderer>("Prefabs/Match3/Board/Chips/Chip_" + chipType, null);
				continue;
			}
			for (int upgrade = 1; upgrade <= 4; upgrade++)
			{
				Script<SpriteRenderer>("Prefabs/Match3/Board/Chips/Chip_" + chipType + "_" + upgrade, null);
			}
		}

		Script<StartLevelAnim>("Prefabs/UI/match_3_main_menu/StartLevelAnim", null);
		ScoreDock score = Script<ScoreDock>(MATCH3_MENU, "ScoreDock");
		score.StarsWidths = new List<float> { 60f, 60f, 60f };
		score.LinesStarsWidths = new List<float> { 60f, 60f, 60f };
		Star(score.Glows);
		SequenceDock sequence = Script<SequenceDock>(MATCH3_MENU, "SequenceDock");
		sequence.SequenceCompleteText.name = "CompleteText";
		// The slot is a prefab of its own, whose back glows while its chip is matched.
		sequence.SequenceSlotPrefab.transform.SetParent(null);
		sequence.SequenceSlotPrefab.transform.Find("BackGlow").gameObject.AddComponent<Image>().sprite = Resources.Load<Sprite>("art/ui/slot_glow");
		Script<ResourcesDock>(MATCH3_MENU, "ResourcesDock");
		Script<PowerUpsDock>(MATCH3_MENU, "PowerUpsDock");
		Script<FinishLevelAnim>(MATCH3_MENU, "FinishLevelAnim");
		Star(Script<StarsController>(FORMS + "statistic_window", "StatisticWindowStars").Stars);

		// Buttons send "[name]OnClick" up to the script that handles them.
		Buttons(MATCH3_MENU, "ButtonMenu", "FinishLevelAnim/FinishButton");
		Buttons(FORMS + "tutor", "ButtonOk");
		Buttons(FORMS + "finishlevel_window", "FinishLevelButton", "KeepPlayButton");
		Buttons(FORMS + "statistic_window", "ButtonYes");
		Buttons(FORMS + "resurrect_window", "RetryButton", "ExitButton");
	}

	private static void Buttons(string prefab, params string[] buttons)
	{
		foreach (string button in buttons)
		{
			Script<UIButton>(prefab, button);
		}
	}

	/// <summary>
	/// The first three objects show a star.
	/// </summary>
	private static void Star(List<GameObject> stars)
	{
		for (int i = 0; i < 3; i++)
		{
			stars[i].AddComponent<Image>().sprite = Resources.Load<Sprite>("art/ui/star");
		}
	}

	private static T Script<T>(string prefab, string child) where T : Component
	{
		Transform t = Resources.Load<GameObject>(prefab).transform;
		if (child != null)
		{
			t = t.Find(child);
		}
		return t.gameObject.AddComponent<T>();
	}
}
