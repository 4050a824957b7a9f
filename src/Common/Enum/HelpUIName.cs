/*
 * Help screen identifiers numbered 1 to 33 in declaration order, with Undefined at -1; 0 is
 * unnamed, so a default value matches no screen, and inserting a member shifts every later number.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum HelpUIName
	{
		Undefined = -1,
		HomeEntrance = 1,
		LoginBonus,
		CardEntrance,
		Encyclopedia,
		OwnedCardList,
		Composition,
		Evolution,
		Repatration,
		DeckEditor,
		SelectFavorite,
		PrepartionVersus,
		PrepartionSiege,
		PrepartionQuest,
		Mission,
		PresentBox,
		MyPage,
		BattleLog,
		ShopShowcase,
		EtcetraMenu,
		UseItemSelect,
		UseItemTargetCard,
		BattleEntrance,
		DeckSelectForVersus,
		DeckSelectForVersusByCode,
		IslandHome,
		IslandEditing,
		IslandHidden,
		TileWarehouse,
		TileUpgrade,
		Summon,
		Quest,
		PinCodeBattle,
		QuestWeekday
	}
}
