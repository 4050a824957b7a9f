/*
 * Sets up the repatration confirmation popup by showing the expected gold in the count-up text and
 * then starting the base popup with the selected cards, title and bar image.
 */
using Belretec.Card.UI;
using Belretec.Common.UI;
using Belretec.Network.API.Models;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Card.UI.Repatration
{
	public class RepatrationPopupRoot : OwnedCardApplyPopUpRoot
	{
		const string Title = "お別れ確認";
		[SerializeField]
		CountUpText countUpText;

		public void Init(List<OwnedCardInfo> selectingCards, int maxMaterials, int expectedSellGold, System.Action<bool> onClose)
		{
			countUpText.SetCurrent(expectedSellGold);

			// OK and cancel both end in onClose, with true for OK and false for cancel, so the
			// caller needs only one handler.
			Init(
				titleBarImagePath:	"Common/TitleBar/Repatration",
				selectingCards:	selectingCards,
				title:			Title,
				maxMaterial:	maxMaterials,
				onOK:	() => onClose.SafeCall(true),
				onCancel:	()=> onClose.SafeCall(false)
			);
		}
	}
}
