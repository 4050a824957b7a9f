/*
 * Sets the selection rules for the repatration screen: which owned cards in the palette can go
 * onto the bench, and how a click toggles them. GetPaletteItemParameter gives each card a palette
 * state. CanAddPaletteToBench and CanSelectPalette accept only the Selectable state, so these
 * cards can't be chosen: cards in a deck or the flaunt set, locked cards, cards missing from the
 * cache, and cards checked while no bench slot is blank.
 */
using Belretec.Common;
using Belretec.Network.API.Models;
using Belretec.Common.Cache;
using Belretec.Card.UI.Selection;
using System.Diagnostics;

namespace Belretec.Card.UI.Repatration
{
	public class RepatrationSelectionState : SelectionState
	{
	}

	public class RepatrationSelectManager : SelectManager
	{
		public override bool CanAddPaletteToBench(long ownedCardId)
		{
			// A free bench slot and the Selectable state are both needed. For example, with
			// BenchCount 10 and 10 defined slots, adding fails.
			return GetDefinedBenchCount() < BenchCount && GetPaletteItemParameter(ownedCardId).State == PaletteItemState.Selectable;
		}

		public override bool CanSelectPalette(long ownedCardId)
		{
			switch (GetPaletteItemParameter(ownedCardId).State)
			{
				case PaletteItemState.Selectable:
					return true;
			}
			return false;
		}

		public override SelectResult SelectPaletteItem(long ownedCardId)
		{
			// Clicking a card already on the bench removes it, so a second click undoes the first.
			if (ExistsOwnedCardInBench(ownedCardId))
			{
				lastSelectedPaletteItem = null;
				RemoveBenchItem(ownedCardId);
				return SelectResult.Unselected;
			}
			if (CanAddPaletteToBench(ownedCardId))
			{
				lastSelectedPaletteItem = ownedCardId;
				AddBenchItem(ownedCardId);
				return SelectResult.Selected;
			}

			// The last selected item is recorded even when the selection is refused.
			lastSelectedPaletteItem = ownedCardId;
			return SelectResult.CannotSelect;
		}

		public override PaletteItemParameter GetPaletteItemParameter(long ownedCardId)
		{
			// ベンチにいたら何も上書きしない
			if (ExistsOwnedCardInBench(ownedCardId))
			{
				return new PaletteItemParameterBench(this, ownedCardId);
			}

			// カードがあるか確認
			var cardInfoOption = OwnedCardsCache.Instance.SafeGetById(ownedCardId);
			if (cardInfoOption.IsEmpty)
			{
				Debug.Log(CardErrorMessage.CannotFindOwnedCardInfo(ownedCardId));
				return new PaletteItemParameterGrayCover(PaletteItemState.Locked);
			}
			OwnedCardInfo info = cardInfoOption.Get();

			// デッキにいたらデッキ
			if (DecksCache.Instance.IsOwnedCardIncluding(ownedCardId))
			{
				return new PaletteItemParameterDeck(PaletteItemState.Deck, true);
			}

			// ふらうとにいたらふらうと
			if (FlauntCardsCache.Instance.IsOwnedCardIncluding(ownedCardId))
			{
				return new PaletteItemParameterDeck(PaletteItemState.Flaunt, true);
			}

			// ロックされている
			if (info.locked)
			{
				return new PaletteItemParameterGrayCover(PaletteItemState.Locked);
			}

			// 選択中カードがベンチに置けない場合はおけないものとする
			if (GetBlankBenchIndex() == -1)
			{
				return new PaletteItemParameterGrayCover(PaletteItemState.BenchFilled);
			}

			return new PaletteItemParameterNoSet(PaletteItemState.Selectable);
		}
	}
}
