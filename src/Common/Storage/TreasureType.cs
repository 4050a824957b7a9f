namespace Belretec.Common.Storage
{
    /// <summary>
    /// What a tile produces (TileData.treasureType); the values are those of TreasureEnum. The
    /// castle's field produces rations.
    /// </summary>
    public static class TreasureType
    {
        public const int Monster = 5;
        public const int Gem = 10;
        public const int Gold = 11;
        public const int Ration = 12;
        public const int FieldCastle = Ration;
    }
}
