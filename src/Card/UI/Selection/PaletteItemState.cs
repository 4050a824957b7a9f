/*
 * Thirteen states a selection palette item can take, from None at 0 to HighRarity at 12; None is
 * also the default value.
 */
using Belretec.Card.UI.CardDetail;
using Belretec.Common;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.UI;
using UnityEngine;

namespace Belretec.Card.UI.Selection
{
	public enum PaletteItemState
	{
		None,
		SelectableSolvent,
		SelectableSolventAndBench,
		Locked,
		Deck,
		Flaunt,
		Bench,
		Solvent,
		OtherHero,
		BenchFilled,
		Selectable,
		Selecting,
		HighRarity
	}
}
