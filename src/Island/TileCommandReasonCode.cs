namespace Belretec.Island
{
    /// <summary>
    /// Why a tile command cannot run; TileCommandReason holds the message of each.
    /// </summary>
    public enum TileCommandReasonCode
    {
        Unclassified,
        DataError,
        AreNotAllTilesConnectedAfterUpgrade,
        DoesNotHaveBuilder,
        DoesNotHaveDestinationTile,
        GemShortage,
        GoldShortage,
        HasAlreadyLeveledUp,
        IsLeveling,
        IsMaxLevel,
        IsNotLeveling,
        IsNotMaxLevel,
        MaxLevelTileShortage,
        IsLocked,
    }
}
