/*
 * Binds the generic deck scroll setup to deck select items, adding no behaviour.
 */
using Belretec.Common.UI;
using UnityEngine;

namespace Belretec.Card.UI.DeckSelect {
    public class DeckSelectScrollSetup : DeckScrollSetup<DeckSelectScrollItem> {
    }
}
