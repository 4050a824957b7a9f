/*
 * Checks whether receiving a given number of cards or tiles would keep the user within their
 * limits.
 */
using Belretec.Common.Cache;
using Belretec.Network.API.Models.Responses;

namespace Belretec.PresentBox
{
    public static class PresentBoxUIUtility
    {
        public static bool CanGetCards(int cardCount) {
            var maxOwnedCard = BaseCache<UserInfoCache, UserResponseInfo>.Instance.GetUserInfo().maxOwnedCard;

            // Without a list the count falls back to int.MaxValue / 2, so the check fails for any
            // usual limit without overflowing when the count is added. With limit 100 and 98
            // owned, 2 cards pass and 3 fail.
            var ownedCardCount = BaseCache<OwnedCardsCache, OwnedCardsResponseInfo>.Instance.SafeGetAll()
                .Map(list => list.Count).GetOrElse(int.MaxValue / 2);

            return maxOwnedCard >= ownedCardCount + cardCount;
        }

        public static bool CanGetTiles(int tileCount) {
            var maxWarehouseTile = BaseCache<UserInfoCache, UserResponseInfo>.Instance.GetUserInfo().maxWarehouseTile;

            // Tiles use the same fallback when the cache is not synchronized.
            var ownedTileCount = BaseCache<OwnedTilesCache, OwnedTilesResponseInfo>.Instance.IsSynchronized ?
                BaseCache<OwnedTilesCache, OwnedTilesResponseInfo>.Instance.CountWithoutCastle : int.MaxValue / 2;

            return maxWarehouseTile >= ownedTileCount + tileCount;
        }
    }
}
