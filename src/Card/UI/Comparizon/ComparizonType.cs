/*
 * The three comparison contexts, deck editing, evolution and limit break, numbered 0 to 2.
 */
using Belretec.Card.UI.Composition;
using Belretec.Common;
using Belretec.Common.Localization;
using Belretec.Common.Storage;
using UnityEngine;




namespace Belretec.Card.UI.Comparizon
{
	public enum ComparizonType
	{
		DeckEdit,
		Evolution,
		LimitBreak
	}
}
