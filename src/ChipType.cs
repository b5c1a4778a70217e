/// <summary>
/// Plain chips are 1 to MatchConsts.MaxChipsCount; the glowing pieces follow them (Cell.IsGlowingChip
/// tests 6 and 7) and portal gems come after those.
/// </summary>
public enum ChipType
{
    CHT_None = 0,
    CHT_GlowingPiece = 6,
    CHT_GlowingPieceRare = 7
}
