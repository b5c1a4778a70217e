/// <summary>
/// Kinds of board cell: empty, normal, or one of six special kinds.
/// </summary>
public enum CellType
{
    CT_Empty,
    CT_Normal,
    CT_Obstacle,
    CT_ResourceVein,
    CT_TreasureChest,
    CT_Embelishment,
    CT_Crate,
    CT_ItemInRock
}
