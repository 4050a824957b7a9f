/*
 * On long press, opens the detail of the palette item's owned card, passing whether that card is
 * absent from the bench, and plays the OK sound; invalid ids do nothing.
 */
using Belretec.Card.UI.Selection;
using Belretec.Constants;
using Belretec.Network.API.Models;
using JetBrains.Annotations;

namespace Belretec.Card.UI.Repatration
{
    [UsedImplicitly]
    public class RepatrationPaletteItemResponder : PaletteItemResponder<PaletteItem>
    {
        protected override void OnLongPress()
        {
            var existCard = this.scrollItem.SelectionManager.ExistsOwnedCardInBench(Id);
            if (OwnedCardInfo.IsValidId(Id))
            {
                CardDetail.CardDetailUI.OpenByOwnedCardId(Id, gameObject.scene, !existCard);
                PlaySE(SoundConst.OKSEPath);
            }
        }
    }
}
