/*
 * On a long press of the preview, opens the card detail screen for the selected card and plays the
 * OK sound; with no card selected, the press does nothing.
 */
using Belretec.Card.UI.CardDetail;
using Belretec.Common.UI.Input.Single;
using Belretec.Common.Sounds.CriWare;
using Belretec.Constants;

namespace Belretec.Item.UI.CardSelector
{
    public class CardSelectorSelectedCardResponder : EventResponder
    {
        protected override void OnLongPress()
        {
            long? id = CardSelectorUIRoot.Instance.SelectedOwnedCardId;
            if (id != null)
            {
                CardDetailUI.OpenByOwnedCardId(id.Value, gameObject.scene, true);
                SoundConst.OKSEPath.Play();
            }
        }
    }
}
