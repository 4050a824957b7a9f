/*
 * A long press opens the card detail for this card id in the item's scene and then plays the OK
 * sound.
 */
using Belretec.Card.UI.CardDetail;
using Belretec.Constants;

namespace Belretec.Common.UI.SavingScroll
{
	public class CardScrollItemResponder<TItem> : AutoMoveScrollItemResponder<TItem>
	where TItem : CardScrollItem
	{
		protected override void OnLongPress()
		{
			CardDetailUI.OpenByCardId(Id, gameObject.scene);
			PlaySE(SoundConst.OKSEPath);
		}
	}
}
