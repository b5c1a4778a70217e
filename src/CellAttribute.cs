/// <summary>
/// Kept in a CellAttributes set, one value per entry.
/// </summary>
public enum CellAttribute
{
    CA_SpecialChecked,
    CA_DontMove,
    CA_GlowingPieceX,
    CA_GlowingPiece7,
    CA_OB_OpenOnRepair,
    CA_OB_Accessible,
    CA_NoPopup,
    CA_RV_Accessible,
    CA_TC_Start
}
