using Belretec.Card.UI;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Network.API.Models;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Card.UI.Composition
{
	public class CompositionPopupRoot : OwnedCardApplyPopUpRoot
	{
		const string Title = "合成確認";
		[SerializeField]
		RectTransform targetParent;

		/// <summary>
		/// Fills the composition confirmation popup with the card to power up and its materials.
		/// onClose gets true from OK and false from Cancel, and the popup is not hidden here; the
		/// caller does that.
		/// </summary>
		public void Init(OwnedCardInfo target, List<OwnedCardInfo> selectingCards, int maxMaterials, System.Action<bool> onClose)
		{
			var thumbnail = ThumbnailCardAssets.Instance.InstantiateThumbnailCard(targetParent);
			thumbnail.SetThumbnailByOwnedCardInfo(target);
			thumbnail.Build();

			Init(
				titleBarImagePath:	"Common/TitleBar/Composition",
				selectingCards:	selectingCards,
				title:			Title,
				maxMaterial:	maxMaterials,
				onOK:	() => onClose.SafeCall(true),
				onCancel:	()=> onClose.SafeCall(false)
			);
		}
	}
}
