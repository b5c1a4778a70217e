/*
 * Holds static UI settings shared by the controllers: text color, the 1024 by 768 design
 * resolution, the shown and hidden positions, tween eases and timings, and lookup tables for
 * forms, pop-ups and scenes. The tables are parallel arrays indexed by the matching enum value.
 * Adding a form, pop-up or scene therefore means inserting an entry at the same position in each
 * array and in the enum, or every later index points at the wrong prefab or class.
 */
using UnityEngine;

public class UIConsts
{
    #region DESIGN_CONSTS
    /// <summary>
    /// RGB components in 0 to 1, with alpha defaulting to 1; used for the treasure chest pop-up's
    /// count label.
    /// </summary>
    public static Color MATCH_POPUP_TEXT_COLOR = new Color(0.2f, 0.18f, 0.13f);

    /// <summary>
    /// Assigned from a Vector2, so z is 0. LocalToFixed uses half of it, (512, 384), to move
    /// coordinates to a centered origin.
    /// </summary>
    public static Vector3 DESIGN_RESOLUTION = new Vector2(1024f, 768f);

    /// <summary>
    /// Hidden position, one design height above the anchored center; STOP_POSITION is the shown
    /// position at the center.
    /// </summary>
    public static Vector3 START_POSITION = new Vector3(0.0f, DESIGN_RESOLUTION.y, 0.0f);
    public static Vector3 STOP_POSITION = new Vector3(0.0f, 0.0f, 0.0f);

    /// <summary>
    /// Showing overshoots and settles back (easeOutBack); hiding pulls back before leaving
    /// (easeInBack).
    /// </summary>
    public static LeanTweenType SHOW_EASE = LeanTweenType.easeOutBack;
    public static LeanTweenType HIDE_EASE = LeanTweenType.easeInBack;

    /// <summary>
    /// A show takes 0.1 + 0.35 = 0.45 s in total; a hide takes 0 + 0.35 = 0.35 s.
    /// </summary>
    public static float SHOW_DELAY_TIME = 0.1f;
    public static float HIDE_DELAY_TIME = 0f;

    public static float SHOW_TWEEN_TIME = 0.35f;
    public static float HIDE_TWEEN_TIME = 0.35f;

    public static float SCROLL_TIME = 0.2f;
    public static LeanTweenType SCROLL_EASE = LeanTweenType.easeOutCubic;

    public static float ANTI_MULTI_CKLICK_TIMEOUT = 0.4f; // protect from needless double-clicks

    public static bool ENABLED_INTERACTABLE = true;

    /// <summary>
    ///  For LoadPrefab".prefabs/UI/UIPages/"+"id" + ".prefab"
    /// </summary>
    public static string[] FORM_NAMES = new string[] 
    {
        "shop",
        "main_menu",
        "options_window",
        "exit_game_window",
        "match_3_main_menu",
        "blacksmith",
        "inventory",
        "map_main_menu",
        "statistic_window",
        "play_window",
        "quest_window",
        "nomove_window",        
        "artefacts_window",
        "horse_selection",
        "input_window",
        "new_user_window",
        "user_selection_window",
        "confirm_window",
        "credits",
        "reshuffle_text_animation",
        "help",
        "afterquest_window",
        "slot_machine",
        "tutor",
        "daily_rewards",
        "finishlevel_window",
        "powerup_buy",
        "special_play_window",
        "temp_window",
        "splash_window",
        "resurrect_window",
        "challenge_play_window",
        "challenge_statistic_window",
        "cave_statistic_window",
        "more_games",
        "artifact_collected",
        "challenge_main_menu",
        "leaderboard",
        "horse_state",
        "outro",
        "relaxed_mode",
        "script_play_report"
    };

    /// <summary>
    /// For CreateComponent(Type).
    /// </summary>
    public static System.Type[] CLASS_NAMES = new System.Type[]
    {
        typeof(ShopUIController),
        typeof(MainMenuUIController),
        typeof(OptionsWindowUIController),
        typeof(ExitGameWindowUIController),
        typeof(Match3MainMenuWindowUIController),
        typeof(BlacksmithUIController),
        typeof(InventoryUIController),
        typeof(MapMainMenuWindowUIController),
        typeof(StatisticWindowUIController),
        typeof(PlayWindowUIController),
        typeof(QuestWindowUIController),
        typeof(NoMoveWindowUIController),
        typeof(ArtefactsWindowUIController),
        typeof(HorseSelectionUIController),
        typeof(InputWindowUIController),
        typeof(NewUserWindowUIController),
        typeof(UserSelectionWindowUIController),
        typeof(ConfirmWindowUIController),
        typeof(CreditsUIController),
        typeof(ReshuffleAnimationController),
        typeof(HelpUIController),
        typeof(AfterQuestWindowUIController),
        typeof(SlotMachineUIController),
        typeof(TutorUIController),
        typeof(DailyRewardsUIController),
        typeof(FinishLevelWindowController),
        typeof(PowerupBuyWindowUIController),
        typeof(SpecialPlayWindowUIController),
        typeof(TempWindowUIController),
        typeof(SplashWindowUIController),
        typeof(ResurrectWindowUIController),
        typeof(ChallengePlayWindowController),
        typeof(ChallengeStatisticWindowController),
        typeof(CaveStatisticWindowUIController),
        typeof(MoreGamesUIController), 
        typeof(ArtifactCollectedUIController),
        typeof(ChallengeMainMenuWindowUIController),
        typeof(LeaderboardUIController),
        typeof(HorseStateUIController),
        typeof(OutroUIController),
        typeof(RelaxedModeUIController),
        typeof(ScriptPlayReportController)
    };

    /// <summary>
    /// Pop-up prefab names: index i matches POP_UP_ID value i and CLASS_POP_UP_NAMES[i], so
    /// TREASURE_CHEST_POP_UP (1) gives "treasure_chest_pop-up" and TreasureChestPopUpUIController.
    /// </summary>
    public static string[] POP_UP_NAMES = new string[]
    {
        "obstacle_pop-up",
        "treasure_chest_pop-up",
        "gates_pop-up",
        "caution_pop-up",        
    };

    /// <summary>
    /// For CreatePopupComponent(Type).
    /// </summary>
    public static System.Type[] CLASS_POP_UP_NAMES = new System.Type[]
    {
        typeof(ObstaclePopUpUIController),
        typeof(TreasureChestPopUpUIController),
        typeof(GatesPopUpUIController),
        typeof(CautionPopUpUIController)
    };

    /// <summary>
    /// Timing for the flying-key effect in TreasureChestPopUpUIController: 0.9 s with no delay. The
    /// same total is sent with OnNeedAddItemToBagEvent.
    /// </summary>
    public static float EFFECTS_FLY_OBSTACLE_TWEEN_TIME = 0.9f;
    public static float EFFECTS_FLY_OBSTACLE_DELAY_TIME = 0f;
    public static float EFFECTS_FLY_OBSTACLE_DELTA_HEIGHT = 10f;
    public static LeanTweenType EFFECTS_FLY_OBSTACLE_EASE = LeanTweenType.easeInCubic;

    /// <summary>
    /// Settings for a shorter 0.3 s move that uses the same cubic ease-in.
    /// </summary>
    public static float EFFECTS_RELOCATION_OBSTACLE_TWEEN_TIME = 0.3f;
    public static float EFFECTS_RELOCATION_OBSTACLE_DELAY_TIME = 0f;
    public static LeanTweenType EFFECTS_RELOCATION_OBSTACLE_EASE = LeanTweenType.easeInCubic;
    #endregion
    #region OTHER_CONSTS
    /// <summary>
    /// Scene names indexed by SCENE_ID, so MAP (2) gives "MapScene".
    /// </summary>
    public static string[] SCENE_NAMES = new string[]
    {
        "StartGameScene",
        "MainMenu",
        "MapScene",
        "GameBoardScene",
        "GameBoardChallengeScene",
        "LevelsListScene",
        "MapeditorScene",
        "CreditsScene",
        "TempScene",
        "SplashScene"
    };
    /// <summary>
    /// Values start at 0 with SHOP and index FORM_NAMES and CLASS_NAMES. For example, TUTOR is 23,
    /// giving "tutor" and TutorUIController; all three lists must keep the same order.
    /// </summary>
    public enum FORM_ID
    {
        /// <summary>
        /// NONE is -1 and is not a valid index into any of the arrays.
        /// </summary>
        NONE = -1,
        SHOP,
        MAIN_MENU,
        OPTIONS_WINDOW,
        EXIT_GAME_WINDOW,
        MATCH3_MAIN_MENU,
        BLACKSMITH,
        INVENTORY,
        MAP_MAIN_MENU,
        STATISTIC_WINDOW,
        PLAY_WINDOW,
        QUEST_WINDOW,
        NOMOVE_WINDOW,        
        ARTEFACTS_WINDOW,
        HORSE_SELECTION,
        INPUT_WINDOW,
        NEW_USER_WINDOW,
        USER_SELECTION_WINDOW,
        CONFIRM_WINDOW,
        CREDITS,
        RESHUFFLE_ANIMATION,
        HELP,
        AFTERQUEST_WINDOW,
        SLOT_MACHINE,
        TUTOR,
        DAILY_REWARDS,
        FINISHLEVEL_WINDOW,
        POWERUP_BUY,
        SPECIAL_PLAY_WINDOW,
        TEMP_WINDOW,
        SPLASH_WINDOW,
        RESURRECT_WINDOW,
        CHALLENGE_PLAY_WINDOW,
        CHALLENGE_STATISTIC_WINDOW,
        CAVE_STATISTIC_WINDOW,
        MORE_GAMES,
        ARTIFACT_COLLECTED,
        CHALLENGE_MAIN_MENU,
        LEADERBOARD,
        HORSE_STATE,
        OUTRO,
        RELAXED_MODE,
        SCRIPT_PLAY_REPORT
    
    };

    /// <summary>
    /// Same layout as FORM_ID, for POP_UP_NAMES and CLASS_POP_UP_NAMES.
    /// </summary>
    public enum POP_UP_ID
    {
        NONE = -1,
        OBSTACLE_POP_UP,
        TREASURE_CHEST_POP_UP,
        GATES_POP_UP,
        CAUTION_POP_UP       
    };

    /// <summary>
    /// Same layout, for SCENE_NAMES; MATCH3 is 3, giving "GameBoardScene".
    /// </summary>
    public enum SCENE_ID
    {
        NONE = -1,
        STARTSCENE,
        MAINMENU,
        MAP,
        MATCH3,
        MATCH3_CHALLANGE,
        DEBUG_LEVELLIST,
        MAP_EDITOR_SCENE,
        CREDITS_SCENE,
        TEMP_SCENE,
        SPLASH_SCENE
    };
    #endregion
}
