/*
 * Filter ids numbered implicitly, with tile filters at 0 to 4 and owned-card filters at 5 to 13,
 * so reordering changes each value.
 */
namespace Belretec.Common.UI.SortAndFilter
{
	public enum FilterEnum
	{
		ClientTileLock,
		ClientTileRation,
		ClientTileGold,
		ClientTileGem,
		ClientTileItem,
		OwnedCardInfoLock,
		OwnedCardInfoSword,
		OwnedCardInfoSpear,
		OwnedCardInfoBow,
		OwnedCardInfoNormal,
		OwnedCardInfoRare,
		OwnedCardInfoSuperRare,
		OwnedCardInfoUltraRare,
		OwnedCardInfoLegend
	}
}
