using UnityEngine;

/// <summary>
/// Static fields initialise in textual order, so each size must stay above the half derived from
/// it, or the half is computed from a zero vector.
/// </summary>
public class MatchConsts {
    public static int FIELD_SIZE = 200;
    public static Vector2 CELL_SIZE = new Vector2(62, 62);
    /// <summary>
    /// Computed once when the class initialises, so later changes to CELL_SIZE do not update it.
    /// 62x62 gives 31x31.
    /// </summary>
    public static Vector2 HALF_CELL_SIZE = CELL_SIZE / 2;
    public static Vector2 TILE_SIZE = new Vector2(68, 68);
    /// <summary>
    /// 68x68 gives 34x34.
    /// </summary>
    public static Vector2 HALF_TILE_SIZE = TILE_SIZE / 2;
    public static Vector2 AREA_SIZE = new Vector2(15, 12);
    /// <summary>
    /// Vector2 division keeps fractions, so 15x12 gives 7.5x6 rather than rounding down.
    /// </summary>
    public static Vector2 HALF_AREA_SIZE = AREA_SIZE / 2;
    public static Vector2 NewCellOffset = new Vector2(0, 1);
    public static BoardPos TreasureChestSize = new BoardPos(5, 3);
    public static BoardPos ResourceVeinSize = new BoardPos(6, 4);
    public static int ResourceVeinCapacity = 50;

    public static int MaxChipsCount = 5;
    public static int MaxSpecialChips = 2;
    public static int MaxGemsChipCount = 1;
    public static int ChipAvailableValue = 999;

    public static float HintTime = 15f;
    public static float CheckMatchTime = 3.5f;
    public static float CheckChallengeMatchTime = 1.5f;
    public static int SwapDist = 30;

    public static int MORNING_STAR_START_HIT = 3;

    public static int POINTS_FOR_MOVE_BONUS = 20;            //  20 points for each remaining move
    public static int POINTS_FOR_DESTROY_COMPLETELE_ICE = 10;              //  10 points for each completely destroyed block of ice
    public static int POINTS_FOR_CRACK_ICE = 2;
    public static int POINTS_FOR_DESTROY_CHAIN = 5;                        //   5 points for each destroyed chain link
    public static int POINTS_FOR_BOMBAMPHORA_PER_PIECE = 5;//   5 points for triggering a bomb amphora with 1 piece
    public static int POINTS_FOR_POWERUP_PER_PIECE = 10;   //  10 points for each power-up block destroyed
    public static int POINTS_FOR_BLOCKER = 5;              //   5 points for each destroyed blocker
    public static int POINTS_FOR_ITEM_IN_ROCK = 50;
    public static int POINTS_FOR_ADDITIONAL_MATCH_LENGTH = 5;

    public static string ITEMS_ATLAS = "art/items/items_atlas";
    public static string CELLS_ATLAS = "art/match3/board/cells_sheet";
    public static string CHIPS_ATLAS = "art/match3/board/chips_sheet";
    public static string TILED_LAYER_CHEST = "TreasureChests";

    public static int HORSE_HEALTHY_MOVES_BONUS = 10;// moves added to horse mastery challenge for healthy horses
    public static int HORSE_NORMAL_MOVES_BONUS = 0;// moves added to horse mastery challenge for normal horses
    /// <summary>
    /// Negative bonuses take moves away from the challenge.
    /// </summary>
    public static int HORSE_MALNOURISHED_MOVES_BONUS = -10;// moves added to horse mastery challenge for malnourished horses
    public static int HORSE_DYING_MOVES_BONUS = -10;// moves added to horse mastery challenge for dying horses
    public static int OIL_CAN_MOVES_BONUS = 10;
}
