/*
 * Shared tuning values for the map scenes. The const fields are fixed. The public static ones can
 * be reassigned at run time by any code, and every later reader sees the new value.
 */
using UnityEngine;

public class MapConsts 
{
	public const float CREDITS_SCROLL_SPEED = 60;
	public const float CREDITS_SWITCH_DELAY = 5f;
	public const float CREDITS_SWITCH_SPEED = 1;

	public const float DIALOGS_BLUR_SIZE = 2;

	public static float UNLOCK_UPGRADE_SPEED = 0.5f;

	public const string TUTOR_19_LEVEL = "7";
	public const string TUTOR_20_LEVEL = "14";
	public const string TUTOR_29_LEVEL = "9";

	/// <summary>
	/// Starting at −1 and stepping by −0.025, four steps reach −1.1.
	/// </summary>
	public static float UPGRADE_START_Z = -1f;
	public static float UPGRADE_DZ = -0.025f;

	public const float ARROW_AT_POINT_X = 0f;
	public const float ARROW_AT_POINT_Y = 1.5f;

	public const float ARROW_AT_INVENTORY_X = 470;
	public const float ARROW_AT_INVENTORY_Y = 320;

	public const float ARROW_AT_RIGHT_X = 470;
	public const float ARROW_AT_RIGHT_Y = 0;

	public const float ARROW_AT_SLOT_MACHINE_X = 2;
	public const float ARROW_AT_SLOT_MACHINE_Y = 1.61f;

	public const float ARROW_AT_QUEST_X = 1.5f;
	public const float ARROW_AT_QUEST_Y = 0F;

	public const float ARROW_AT_PORTAL_X = 1F;
	public const float ARROW_AT_PORTAL_Y = 0F;
	
	public const float ARROW_AT_BOMB_X = -270;
	public const float ARROW_AT_BOMB_Y = 140;

	public const float ARROW_AT_BLACKSMITH_BOTTOM_X = 320;
	public const float ARROW_AT_BLACKSMITH_BOTTOM_Y = -270;

	public const float ARROW_AT_SLOT_MACHINE_BUTTON_X = 260;
	public const float ARROW_AT_SLOT_MACHINE_BUTTON_Y = -100;
	
	public static float SCREEN_DX = 2903;
	public static float SCREEN_DY = 2048;
	
	public static float MAP_MOVE_TIME = 1.5f;
	
	/// <summary>
	/// 60 × 60 × 24 × 7.5 = 648,000, which is 7.5 days if counted in seconds. The deplete value
	/// below is 43,200, or 12 hours.
	/// </summary>
	public static float HORSE_FOOD_MAX_TIME = (60 * 60 * 24 * 7.5f);
	public static float HORSE_STAMINA_MAX_TIME = (60 * 60 * 24 * 7.5f);
	public static float HORSE_DEPLETE_PER_LEVEL = (60 * 60 * 12);
	
	public static int MAX_FOOD_TO_FEED_HORSE = 150;
	
	public static float HORSE_FEED_SPEED = 0.15f;
	public static float HORSE_STAMINA_SPEED_HORSESHOE = 0.4f;
	public static float HORSE_STAMINA_SPEED_SADDLE = 0.5f;
	public static float HORSE_STAMINA_SPEED_REINS = 0.3f;
	public static float HORSE_STAMINA_SPEED_BRUSH = 0.2f;
	
	/// <summary>
	/// These three limits lie between 0 and 1 and descend from healthy to malnourished.
	/// </summary>
	public static float HORSE_HEALTHY_STATE_LIMIT = 0.73333335f;
	public static float HORSE_NORMAL_STATE_LIMIT = 0.4666667f;
	public static float HORSE_MALNOURISHED_STATE_LIMIT = 0.2f;

	/// <summary>
	/// Assigning one of these to a local gives a copy. Writing a component of the static field
	/// itself, such as BLACKSMITH_POSITION.x, changes it for every user.
	/// </summary>
	public static Vector3 BLACKSMITH_POSITION = new Vector3(16.06f, 20.31f, -5);
	public static Vector3 ARTIFACTS_POSITION = new Vector3(19.49f, 24.26f, -5);
	public static Vector3 SLOT_MACHINE_POSITION = new Vector3(22.65f, 25.86f, -5);

	public static float QUEST_ADDING_CHANCE = 50;

	public static int HORSE_NAME_MAX_LENGTH = 15;

	public static float MAP_POINTS_SCALE = 0.6f;
	
	public static float DIALOGS_MUSIC_VOLUME = 0.1f;
	public static float INTRO_MUSIC_VOLUME = 0.25f;
	
	public static int USER_NAME_MAX_LENGTH = 9;

	public static int SHIELDS_FOR_ROYAL_COMMENDATION = 500;
}
