/// <summary>
/// A "goldenkey" chest is TCT_ItemGold and takes a gold key; Gold and SMALL name the same chest in
/// the scripted play and in the chest popup.
/// </summary>
public enum TreasureChestType
{
    TCT_ItemSilver,
    TCT_ItemGold,
    Gold = TCT_ItemGold,
    SMALL = TCT_ItemGold
}
