/*
 * Before the my-page UI closes, records the current deck as the my-page's last used deck, writing
 * storage only when nothing is stored yet or the stored id differs.
 */
using System.Collections;
using Belretec.Common.Storage.Local;
using Belretec.Home;

namespace Belretec.MyPage {
    public class MyPageUISwitch : PlaneUISwitch {

        public override IEnumerator Close() {
            if (NeedToSaveLatestDeck()) {
                // Close contains no yield, so this save runs as soon as Close is called, before
                // the base enumerator is iterated.
                LastUseDeckStorage.Instance.Save(new LastUseDeckData(LastUseDeckData.MyPage, MyPageUIRoot.Instance.DeckId));
            }
            return base.Close();
        }
        
        private bool NeedToSaveLatestDeck() {
            var latestDeckData = LastUseDeckStorage.Instance.GetDataById(LastUseDeckData.MyPage);
            if (latestDeckData.IsEmpty) {
                return true;
            }

            // For example, a stored id of 5 while MyPageUIRoot shows deck 7 returns true and
            // triggers a save.
            var deckId = (int)latestDeckData.Get().lastUseDeckId;
            if (deckId != MyPageUIRoot.Instance.DeckId) { return true; }
            
            return false;
        }
    }
}
