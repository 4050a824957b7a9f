/*
 * Filter groups for owned cards: one for weapon kind, one for rarity and one for the lock state.
 * Each subclass only fills its list of filters. FilterGroup supplies the rule that an item passes
 * if any filter in the group accepts it, or passes outright when all of them are off.
 */
using Belretec.Network.API.Models;

namespace Belretec.Common.UI.SortAndFilter
{
    public class OwnedCardInfoFilterGroupWeapon : FilterGroup<OwnedCardInfo, Filter<OwnedCardInfo>>
    {
        protected override void InitFilters()
        {
            // The group's filters are listed in this order, which is also the order their buttons
            // appear in.
            AddFilter(new OwnedCardInfoFilterWeapon(FilterEnum.OwnedCardInfoSword, 1));
            AddFilter(new OwnedCardInfoFilterWeapon(FilterEnum.OwnedCardInfoSpear, 2));
            AddFilter(new OwnedCardInfoFilterWeapon(FilterEnum.OwnedCardInfoBow, 3));
        }
    }

    public class OwnedCardInfoFilterGroupRarity : FilterGroup<OwnedCardInfo, Filter<OwnedCardInfo>>
    {
        protected override void InitFilters()
        {
            AddFilter(new OwnedCardInfoFilterRarity(FilterEnum.OwnedCardInfoNormal, 1));
            AddFilter(new OwnedCardInfoFilterRarity(FilterEnum.OwnedCardInfoRare, 2));
            AddFilter(new OwnedCardInfoFilterRarity(FilterEnum.OwnedCardInfoSuperRare, 3));
            AddFilter(new OwnedCardInfoFilterRarity(FilterEnum.OwnedCardInfoUltraRare, 4));
            AddFilter(new OwnedCardInfoFilterRarity(FilterEnum.OwnedCardInfoLegend, 5));
        }
    }

    public class OwnedCardInfoFilterGroupLock : FilterGroup<OwnedCardInfo, Filter<OwnedCardInfo>>
    {
        protected override void InitFilters()
        {
            // The only filter in its group. While it is off, the group passes every card, and
            // while it is on, only the cards that filter accepts pass.
            AddFilter(new OwnedCardInfoFilterLock());
        }
    }
}
