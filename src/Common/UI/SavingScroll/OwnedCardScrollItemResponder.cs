/*
 * A long press opens the detail for this owned-card id in the item's scene and plays the OK sound;
 * ids that fail IsValidId do nothing.
 */
using Belretec.Card.UI.CardDetail;
using Belretec.Constants;
using Belretec.Network.API.Models;

namespace Belretec.Common.UI.SavingScroll
{
	public class OwnedCardScrollItemResponder<TItem> : CardScrollItemResponder<TItem>
	where TItem : OwnedCardScrollItem
	{
		protected override void OnLongPress()
		{
			if (OwnedCardInfo.IsValidId(this.Id)) {
				CardDetailUI.OpenByOwnedCardId(this.Id, this.gameObject.scene, true);
				PlaySE(SoundConst.OKSEPath);
			}
		}
	}
}
