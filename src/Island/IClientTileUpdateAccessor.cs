using System;

namespace Belretec.Island
{
    /// <summary>
    /// The changes that only ClientTileRepository makes to a client tile.
    /// </summary>
    public interface IClientTileUpdateAccessor
    {
        void Place(HexagonalCoordinates coordinates);

        void Lift();

        void MoveToWarehouse();

        void MoveToSellBox();

        void Lock(bool isLocked);

        /// <summary>
        /// Returns the amount picked.
        /// </summary>
        int Pick(DateTime clientDate);

        void ConfirmSelling(DateTime clientDate);

        void ConfirmWithdrawing(DateTime clientDate);

        void ConfirmTakingOut(DateTime clientDate);
    }
}
