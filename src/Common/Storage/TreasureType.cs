namespace Belretec.Common.Storage
{
    /// <summary>
    /// What a tile produces (TileData.treasureType); the values are those of TreasureEnum. The
    /// castle's field produces rations.
    /// </summary>
    public enum TreasureType
    {
        Monster = 5,
        Gem = 10,
        Gold = 11,
        Ration = 12,
        FieldCastle = Ration,
    }
}
