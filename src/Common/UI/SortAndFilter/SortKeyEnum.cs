/*
 * Sort key ids: Undefined -1, owned-card keys 101 to 110, tile keys in the 200s. ClientTileRation
 * to ClientTileItem, at 211 to 214, follow the same Ration, Gold, Gem, Item order as the tile
 * filters in FilterEnum.
 */
namespace Belretec.Common.UI.SortAndFilter
{
	public enum SortKeyEnum
	{
		Undefined = -1,
		OwnedCardInfoNewer = 101,
		OwnedCardInfoName = 102,
		OwnedCardInfoHero = 103,
		OwnedCardInfoLevel = 104,
		OwnedCardInfoHP = 105,
		OwnedCardInfoAttack = 106,
		OwnedCardInfoSpeed = 107,
		OwnedCardInfoSkillCost = 108,
		OwnedCardInfoRarity = 109,
		OwnedCardInfoDeck = 110,
		ClientTileNewer = 201,
		ClientTileName = 202,
		ClientTileProductionType = 210,
		ClientTileRation = 211,
		ClientTileGold = 212,
		ClientTileGem = 213,
		ClientTileItem = 214,
		ClientTileStockpile = 221,
		ClientTileRank = 231
	}
}
