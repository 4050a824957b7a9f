/*
 * On long press, opens the card detail for the owned card in a repatration bench slot; empty slots
 * and invalid ids are ignored.
 */
using Belretec.Card.UI.Composition;
using Belretec.Card.UI.Selection;
using Belretec.Common.UI.Input.Single;
using Belretec.Constants;
using Belretec.Network.API.Models;
using JetBrains.Annotations;

namespace Belretec.Card.UI.Repatration
{
    [UsedImplicitly]
    public class RepatrationBenchItemResponder : SolventBenchItemResponder
    {
        protected override void OnLongPress()
        {
            if (benchItem.OwnedCardId != null && OwnedCardInfo.IsValidId(benchItem.OwnedCardId.Value))
            {
                // Passes false as the last argument, whereas the palette responder passes true for
                // cards that are not on the bench.
                Belretec.Card.UI.CardDetail.CardDetailUI.OpenByOwnedCardId(
                    benchItem.OwnedCardId.Value, gameObject.scene, false);
            }
        }
    }
}
