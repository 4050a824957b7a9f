/*
 * The deck window for edit items. Init hands its serialized scroll setup to DeckWindow's shared
 * initialization, which picks the starting deck and builds the scroll.
 */
using Belretec.Common.UI;
using Belretec.Common.UI.SavingScroll;
using UnityEngine;
using Belretec.Card.UI.DeckEditor;
using Belretec.Home;
using Belretec.Common.Storage.Local;
using Belretec.Common.Storage;

namespace Belretec.Card.UI.DeckSelect {
    public class DeckEditWindow : DeckWindow<DeckEditWindow, DeckEditScrollSetup, DeckEditScrollItem> {
        [SerializeField] private DeckEditScrollSetup deckEditScrollSetup;


        public void Init() {
            base.Init(deckEditScrollSetup);
        }

    }
}
