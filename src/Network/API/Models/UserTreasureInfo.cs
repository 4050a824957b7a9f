/*
 * Holds the player's currencies and items as received from the API and answers treasure lookups by
 * enum. GetTreasureEnum fixes the display order used for user status. GetByEnum returns stored
 * counts for gems and gold but computes the ration from rationInfo at a given moment, so the
 * ration amount changes over time.
 */
using System;
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Enum;

namespace Belretec.Network.API.Models
{
    [InfoType(
        "UserTreasureInfo")]
    public class UserTreasureInfo : InfoBase
    {
        public RationInfo rationInfo;
        public int        gold;
        public int        gem;
        public int        freeGem;
        public int        paidGem;
        public List<OwnedItemInfo> items;

        public UserTreasureInfo()
        {
        }

        public UserTreasureInfo(RationInfo rationInfo,
                                int        gold,
                                int        gem,
                                int        freeGem,
                                int        paidGem,
                                List<OwnedItemInfo>       items)
        {
            this.rationInfo = rationInfo;
            this.gold       = gold;
            this.gem        = gem;
            this.freeGem    = freeGem;
            this.paidGem    = paidGem;
            this.items      = items;
        }

        public override string ToString()
        {
            // The items list is concatenated with its ToString, which prints the list type rather
            // than its contents.
            return "UserTreasureInfo ( rationInfo: " + rationInfo + ", gold: " + gold + ", gem: " + gem + ", freeGem: " + freeGem + ", paidGem: " + paidGem + ", items: " + items + ")";
        }

        /// <summary>
        /// UserStatusを表示する場合のTreasureを返す
        /// Gem->Ration->Goldの順番で返される.
        /// </summary>
        public static IEnumerable<TreasureEnum> GetTreasureEnum()
        {
            // Gem, then Ration, then Gold.
            yield return TreasureEnum.Gem;
            yield return TreasureEnum.Ration;
            yield return TreasureEnum.Gold;
        }

        /// <summary>
        /// 基本的にTreasureのEnumによる取得はUserStatusCacheを用いるべき。
        /// Status以外で取得する場合はこのメソッドを使うべきではない。
        /// </summary>
        public int GetByEnum(TreasureEnum treasureEnum, DateTime? time = null)
        {
            // The ration is computed at the given time or at the current time. A null rationInfo,
            // or any enum value not listed here, gives 0.
            switch (treasureEnum)
            {
                case TreasureEnum.Gem:
                    return gem;
                case TreasureEnum.Ration:
                    return rationInfo != null
                           ? rationInfo.GetCurrentQuantity(time ?? TimeUtility.GetNow())
                           : 0;
                case TreasureEnum.Gold:
                    return gold;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Checks against the current time's amount. For a quantity of 0 or less the result is
        /// always true, even for an unknown enum value, since 0 &lt;= 0.
        /// </summary>
        public bool HasTreasureByEnum(TreasureEnum treasureEnum, int quantity)
        {
            return quantity <= GetByEnum(treasureEnum);
        }
    }
}
