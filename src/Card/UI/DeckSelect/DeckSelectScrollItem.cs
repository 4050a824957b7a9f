/*
 * A read-only page of the deck select scroll. SetDeck loads a deck from DecksCache by id and
 * builds one slot builder per card slot, passing OwnedCardInfo.UndefinedId for empty slots. It
 * shows the deck name through UIUtility.SetOmittedText and wires the detail and edit buttons.
 * Detail opens FormationDetailUI with the deck's stored cards. Edit asks the DeckSelectWindow in
 * the same scene to raise its edit event.
 */
using Belretec.Card.UI.DeckSelect;
using Belretec.Card.UI.FormationDetail;
using Belretec.Card.UI.Selection;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.UI;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.User;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.UI.DeckSelect {
    public class DeckSelectScrollItem : MonoBehaviour, IDeckScrollItem {
        [SerializeField] private Text deckNameText;
        [SerializeField] private Button formationDetailButton;
        [SerializeField] private Button deckEditButton;

        private long deckId;
        private DeckInfo deckInfo;
        /// <summary>
        /// Indexed by slot position, so the list needs at least as many builders as the deck has
        /// card slots.
        /// </summary>
        [SerializeField] private List<DeckSelectListBenchItemBuilder> benchItemBuilderList;

        public void SetDeck(long deckId) {
            this.deckId = deckId;
            var deckOpt = DecksCache.Instance.SafeGetById(deckId);
            if (deckOpt.IsEmpty) {
                Debug.LogError(CardErrorMessage.CannotFindDeckInfo(deckId));
            }
            this.deckInfo = deckOpt.Get();

            var bench = this.deckInfo.NullableCards;
            for (int i = 0; i < bench.Count; i++) {
                var item = this.benchItemBuilderList[i];
                var benchCard = bench[i];
                // An empty slot is built with UndefinedId rather than null.
                item.Build(benchCard == null ? OwnedCardInfo.UndefinedId : benchCard.Value);
            }

            if (deckNameText != null) {
                UIUtility.SetOmittedText(deckNameText, deckInfo.name);
            }

            InitDetailButton();
            InitEditButton();
        }

        public void SetShowEditButton(bool show) {
            deckEditButton.gameObject.SetActive(show);
        }

        private void InitDetailButton() {
            // Listeners are replaced rather than added, so a reused page keeps one handler per
            // button.
            this.formationDetailButton.onClick.RemoveAllListeners();
            this.formationDetailButton.onClick.AddListener(this.OnClickDetail);
        }

        private void InitEditButton() {
            this.deckEditButton.onClick.RemoveAllListeners();
            this.deckEditButton.onClick.AddListener(this.OnClickEdit);
        }

        private void OnClickDetail() {
            var ownedCardList = new List<OwnedCardInfo>();
            var bench = deckInfo.NullableCards;
            for (int i = 0; i < bench.Count; i++) {
                // Empty slots and ids missing from the cache become null entries, keeping one
                // entry per slot.
                OwnedCardInfo ownedCardInfo = bench[i] == null ? null : OwnedCardsCache.Instance.GetById(bench[i].Value).GetOrElse(null);
                ownedCardList.Add(ownedCardInfo);
            }

            FormationDetailUI.Open(ownedCardList, this.gameObject.scene);
        }

        private void OnClickEdit() {
            // Only raises the window's edit event; opening the editor is left to whoever
            // subscribed to it.
            DeckSelectWindow.GetInstance(this.gameObject.scene).OpenDeckEditor();
        }

        private void OnBenchUpdate(List<long?> ids) {
            // 使用しない
        }
    }
}
