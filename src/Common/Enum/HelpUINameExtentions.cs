/*
 * Maps each Belretec.Home.PlaneUIName value to the HelpUIName member of the same name, using one
 * explicit switch case per value. Any plane value without a case becomes HelpUIName.Undefined.
 */
using System;

namespace Belretec.Common.Enum
{
	public static class HelpUINameExtentions 
	{
		/// <summary>
		/// The mapping goes case by case, not by casting, so the two enums' underlying numbers need
		/// not line up. A plane value that should have help must get its own case here.
		/// </summary>
		public static HelpUIName ConvertFrom(Belretec.Home.PlaneUIName uiName) 
		{
			switch (uiName) {
				case Belretec.Home.PlaneUIName.HomeEntrance:
					return HelpUIName.HomeEntrance;
				case Belretec.Home.PlaneUIName.LoginBonus:
					return HelpUIName.LoginBonus;
				case Belretec.Home.PlaneUIName.CardEntrance:
					return HelpUIName.CardEntrance;
				case Belretec.Home.PlaneUIName.Encyclopedia:
					return HelpUIName.Encyclopedia;
				case Belretec.Home.PlaneUIName.OwnedCardList:
					return HelpUIName.OwnedCardList;
				case Belretec.Home.PlaneUIName.Composition:
					return HelpUIName.Composition;
				case Belretec.Home.PlaneUIName.Evolution:
					return HelpUIName.Evolution;
				case Belretec.Home.PlaneUIName.Repatration:
					return HelpUIName.Repatration;
				case Belretec.Home.PlaneUIName.DeckEditor:
					return HelpUIName.DeckEditor;
				case Belretec.Home.PlaneUIName.SelectFavorite:
					return HelpUIName.SelectFavorite;
				case Belretec.Home.PlaneUIName.PrepartionVersus:
					return HelpUIName.PrepartionVersus;
				case Belretec.Home.PlaneUIName.PrepartionSiege:
					return HelpUIName.PrepartionSiege;
				case Belretec.Home.PlaneUIName.PrepartionQuest:
					return HelpUIName.PrepartionQuest;
				case Belretec.Home.PlaneUIName.Mission:
					return HelpUIName.Mission;
				case Belretec.Home.PlaneUIName.PresentBox:
					return HelpUIName.PresentBox;
				case Belretec.Home.PlaneUIName.MyPage:
					return HelpUIName.MyPage;
				case Belretec.Home.PlaneUIName.BattleLog:
					return HelpUIName.BattleLog;
				case Belretec.Home.PlaneUIName.ShopShowcase:
					return HelpUIName.ShopShowcase;
				case Belretec.Home.PlaneUIName.EtcetraMenu:
					return HelpUIName.EtcetraMenu;
				case Belretec.Home.PlaneUIName.UseItemSelect:
					return HelpUIName.UseItemSelect;
				case Belretec.Home.PlaneUIName.UseItemTargetCard:
					return HelpUIName.UseItemTargetCard;

				// These cases and the groups below follow the same one-to-one, same-name rule as
				// those above.
				case Belretec.Home.PlaneUIName.BattleEntrance:
					return HelpUIName.BattleEntrance;
				case Belretec.Home.PlaneUIName.DeckSelectForVersus:
					return HelpUIName.DeckSelectForVersus;
				case Belretec.Home.PlaneUIName.DeckSelectForVersusByCode:
					return HelpUIName.DeckSelectForVersusByCode;

				case Belretec.Home.PlaneUIName.IslandHome:
					return HelpUIName.IslandHome;
				case Belretec.Home.PlaneUIName.IslandEditing:
					return HelpUIName.IslandEditing;
				case Belretec.Home.PlaneUIName.IslandHidden:
					return HelpUIName.IslandHidden;

				case Belretec.Home.PlaneUIName.TileWarehouse:
					return HelpUIName.TileWarehouse;
				case Belretec.Home.PlaneUIName.TileUpgrade:
					return HelpUIName.TileUpgrade;
				case Belretec.Home.PlaneUIName.Summon:
					return HelpUIName.Summon;

				// Any plane value not listed above lands here, so callers get Undefined instead of
				// an exception and must handle it as "no matching help screen".
				default:
					return HelpUIName.Undefined;
			}
		}
	}
}
