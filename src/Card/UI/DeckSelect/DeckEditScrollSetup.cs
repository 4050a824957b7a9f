/*
 * Binds the generic deck scroll setup to deck edit items, adding no behaviour.
 */
using Belretec.Common.UI;

namespace Belretec.Card.UI.DeckSelect {
    public class DeckEditScrollSetup : DeckScrollSetup<DeckEditScrollItem> {

    }
}
