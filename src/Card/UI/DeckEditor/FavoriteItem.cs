/*
 * Shows the player's flaunt deck in a bench view. On Start it subscribes an empty handler to the
 * bench's select manager and calls SetFavorite. SetFavorite takes the card id list from
 * DeckEditorRoot and fills each bench slot in order. It then shows the flaunt deck name from the
 * cached user info. When the user info cache is empty it returns before touching the bench or the
 * label, so both keep whatever they showed before.
 */
using System.Collections.Generic;
using Belretec.Card.UI.Selection;
using Belretec.Common.Cache;
using Belretec.Constants;
using Belretec.Network;
using UnityEngine;
using UnityEngine.UI;
using Belretec.Network.API.Models;

 namespace Belretec.Card.UI.DeckEditor {
    public class FavoriteItem : MonoBehaviour {
        [SerializeField] private Text deckNameText;
        [SerializeField] private OwnedCardBenchView benchView;

        private string deckName;

        public OwnedCardBenchView BenchView {
            get { return this.benchView; }
        }

        private void Start() {
            BenchView.selectManager.onBenchUpdated += OnBenchUpdate;
            SetFavorite();
        }

        public void SetFavorite() {
            var bench = DeckEditorRoot.Instance.GetOwnFlauntCardIdList();

            var userInfo = UserInfoCache.Instance.SafeGet();
            if (userInfo.IsEmpty) {
                return;
            }

            this.deckName = userInfo.Value.userInfo.flauntDeckName;

            this.benchView.Init();
            // Slots are filled without a refresh each, and the single UpdateSelection call below
            // refreshes the bench once after every slot holds its value.
            for (int i = 0; i < bench.Count; i++) {
                this.benchView.collector.SetValueWithoutUpdate(i, bench[i]);
            }

            this.benchView.collector.UpdateSelection();

            this.deckNameText.text = deckName;
        }

        /// <summary>
        /// Copies each card's ownedCardId in deck order, so entry i is the owned card in slot i.
        /// </summary>
        private List<long> GetDeckCardIds(DeckInfo deckInfo) {
            var cards = new List<long>();
            for (var i = 0; i < deckInfo.cards.Count; i++) {
                cards.Add(deckInfo.cards[i].ownedCardId);
            }

            return cards;
        }

        private void OnBenchUpdate(List<long?> ids) {
            // 使用しない
        }
    }
}
