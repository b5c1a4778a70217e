/// <summary>
/// Game rules and balance values shared by the map, the board and the windows.
/// </summary>
public class Consts
{
	public static int LEVELS_COUNT = 200;

	public static int MAX_LIVES_COUNT = 5;

	public static int START_GOLD_COUNT = 100;
	public static int START_FEATHERS_COUNT = 1;
	public static int START_TOKENS_COUNT = 0;
	public static int START_TICKETS_COUNT = 0;
	public static int START_POWERUP_COUNT = 0;

	/// <summary>
	/// Slot machine tokens granted each time the slot machine is unlocked.
	/// </summary>
	public static int UNLOCK_TOKENS_COUNT = 3;

	/// <summary>
	/// Food, wood or stone given for 1 gold in the trade popup.
	/// </summary>
	public static int ConvertResourcesRate = 10;

	/// <summary>
	/// Gold paid instead of an artifact once every artifact is owned; read as a reward info string.
	/// </summary>
	public static string REWARD_FOR_ARTIFACT = "50";

	/// <summary>
	/// Rivals on the leaderboards, one percentage each in the fake points table.
	/// </summary>
	public static int FAKE_ACCAUNTS_COUNT = 10;

	public static int RELAXED_MODE_EXTRA_MOVES = 5;
	public static int RELAXED_MODE_CAVE_EXTRA_MOVES = 10;

	/// <summary>
	/// Resources in a pot won by a completed sequence, both ends inclusive.
	/// </summary>
	public static int SEQUENCE_REWARD_MIN = 5;
	public static int SEQUENCE_REWARD_MAX = 10;

	public static string SORTING_LAYER_NEWFALLINGCHIPS = "NewFallingChips";
	public static string SORTING_LAYER_TOPEFFECTS = "TopEffects";
	public static string SORTING_LAYER_UNDERUIEFFECTS = "UnderUIEffects";

	/// <summary>
	/// True: each scene's menu starts its music in Start. False: the window that leaves for the
	/// scene starts it before the transit.
	/// </summary>
	public static bool SWITCH_MUSIC_IN_START = true;
}
