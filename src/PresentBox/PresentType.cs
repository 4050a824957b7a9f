namespace Belretec.PresentBox
{
    /// <summary>
    /// Kinds counted on the receipt result; cards are split by rarity. CardRank1 comes first, so a
    /// failed rarity lookup falls back to it.
    /// </summary>
    public enum PresentType
    {
        CardRank1,
        CardRank2,
        CardRank3,
        CardRank4,
        CardRank5,
        Tile,
        Item,
        Ration,
        Gold,
        Gem
    }
}
