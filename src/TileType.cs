/// <summary>
/// The order is read by range tests: tiles that may hold a chip run from TT_None to TT_Sand, plus
/// TT_LevelTile; GetTileAction leaves values 0 and 1 alone and picks "tile{value}_destroy_anim" for
/// 2 to 8 and the rock animation for 9. TT_Empty, TT_Usual and TT_Explosion are the lower bounds
/// that "has a tile" and "has a special tile" tests compare against.
/// </summary>
public enum TileType
{
    TT_None,
    TT_Normal_2,
    TT_Ground,
    TT_Grass,
    TT_Sand,
    TT_Crate,
    TT_Dirt,
    TT_TopDirt,
    TT_GenerateChip,
    TT_ItemRock,
    TT_EXIT_BLUE,
    TT_LevelTile,
    TT_Empty = TT_None,
    TT_Usual = TT_Normal_2,
    TT_Explosion = TT_Normal_2
}
