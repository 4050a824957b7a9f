/*
 * One page of the deck edit scroll. SetDeck loads a deck from DecksCache by id, fills the bench
 * view's slots, writes the name to the input field and label, and wires the detail button.
 * InitNameChange makes the name field editable only when a callback is given. OnDeckNameChange
 * validates a new name, stores it on the cached DeckInfo and reports it through that callback. The
 * formation members read the deck's default formation and save a new one to the server, so SetDeck
 * must run before any of them.
 */
using Belretec.Card.UI.DeckSelect;
using Belretec.Card.UI.FormationDetail;
using Belretec.Card.UI.Selection;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Constants;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.User;
using System;
using System.Collections;
using System.Collections.Generic;
using Elrezo;
using Elrezo.Concurrent;
using UnityEngine;
using UnityEngine.UI;
using Belretec.Battle.Formation;

namespace Belretec.Card.UI.DeckSelect {
    public class DeckEditScrollItem : MonoBehaviour, IFormationOwner, IFormationOwnerWithSave, IDeckScrollItem {
        [SerializeField] private InputField deckNameInputText;
        [SerializeField] private Text deckNameText;
        [SerializeField] private Button formationDetailButton;
        [SerializeField] private OwnedCardBenchView benchView;

        public OwnedCardBenchView BenchView {
            get { return this.benchView; }
        }

        private long deckId;
        private DeckInfo deckInfo;
        /// <summary>
        /// Set only by InitNameChange when it receives a callback; OnDeckNameChange reports renames
        /// through it.
        /// </summary>
        private event Action<long, string> onDeckNameChange;

        private void Start() {
            UserUtility.SetInputValidation(deckNameInputText);
            // The select manager can be absent, so the bench subscription is made only when it
            // exists.
            if (BenchView.selectManager != null) {
                BenchView.selectManager.onBenchUpdated += OnBenchUpdate;
            }
        }

        public void SetDeck(long deckId) {
            this.deckId = deckId;
            var deckOpt = DecksCache.Instance.SafeGetById(deckId);
            if (deckOpt.IsEmpty) {
                Debug.LogError(CardErrorMessage.CannotFindDeckInfo(deckId));
            }
            this.deckInfo = deckOpt.Get();

            this.benchView.Init();
            // Entry i of NullableCards goes to bench slot i; null entries are passed through as
            // they are.
            var bench = this.deckInfo.NullableCards;
            for (int i = 0; i < bench.Count; i++) {
                this.benchView.collector.SetValueWithoutUpdate(i, bench[i]);
            }

            this.benchView.collector.UpdateSelection();

            if (deckNameInputText != null) {
                deckNameInputText.text = this.deckInfo.name;
            }

            if (deckNameText != null) {
                deckNameText.text = this.deckInfo.name;
            }

            InitDetailButton();
        }

        public void InitNameChange(Action<long, string> onDeckNameChange = null) {
            // Without a callback the input field's target graphic object is hidden, and the method
            // returns before storing anything.
            bool editable = onDeckNameChange != null;
            if (deckNameInputText != null) {
                deckNameInputText.targetGraphic.gameObject.SetActive(editable);
            }
            if (!editable) {
                return;
            }

            this.onDeckNameChange = onDeckNameChange;

        }

        private void InitDetailButton() {
            // Removing listeners first keeps one click handler even when SetDeck runs again on a
            // reused scroll item.
            this.formationDetailButton.onClick.RemoveAllListeners();
            this.formationDetailButton.onClick.AddListener(this.OnClickDetail);
        }

        private void OnClickDetail() {
            var ownedCardList = new List<OwnedCardInfo>();
            // Uses the bench currently held by the select manager when there is one; otherwise it
            // falls back to the deck's stored card list.
            var bench = benchView.selectManager != null
                ? benchView.selectManager.GetNullableBenchCardIdList()
                : deckInfo.NullableCards;
            for (int i = 0; i < bench.Count; i++) {
                // Empty slots, and ids OwnedCardsCache does not hold, both become null entries, so
                // the list keeps one entry per slot position.
                OwnedCardInfo ownedCardInfo = bench[i] == null ? null : OwnedCardsCache.Instance.GetById(bench[i].Value).GetOrElse(null);
                ownedCardList.Add(ownedCardInfo);
            }

            FormationDetailUI.Open(ownedCardList, this.gameObject.scene);
        }

        private void OnClickEdit() {
            DeckEditWindow.GetInstance(this.gameObject.scene).OpenDeckEditor();
        }

        private void OnBenchUpdate(List<long?> ids) {
            // 使用しない
        }

        public void OnDeckNameChange(string newName) {
            // The text is read from the input field itself, not from the newName argument.
            var newDeckName = deckNameInputText.text;

            // An unchanged name returns at once, with no validation and no callback.
            if (this.deckInfo.name == newDeckName) {
                return;
            }

            deckNameInputText.enabled = false; // prevent reselection

            // On an invalid name the error dialog opens; closing it restores the old name and
            // re-enables the field, and the rename stops there.
            if (!UserUtility.ValidateDeckName(newDeckName, out var error)) {
                PopUp.OpenDialog(error, this.gameObject.scene, () => {
                    deckNameInputText.text = deckInfo.name;
                    deckNameInputText.enabled = true;
                });
                return;
            }

            // The new name is stored on the cached DeckInfo object; sending it anywhere else is
            // left to the callback below.
            deckInfo.name = newDeckName;

            deckNameInputText.enabled = true;

            this.onDeckNameChange.SafeCall(deckInfo.selfDeckId, newDeckName);
        }

        public void OnTap(FormationData formation) {
            Debug.Log("selected formation=" + formation.id);
        }

        #region IFormationOwnerWithSave

        public Option<FormationData> CurrentFormationOpt() {
            // Looks the deck's default formation id up in FormationStorage and returns empty when
            // it is not found.
            return FormationStorage.Instance.GetDataById(deckInfo.defaultFormationId);
        }

        public IEnumerator SaveFormation(FormationData formation) {
            // Sends the deck id (cast to int), the formation id and the bench's current selection
            // list together.
            var future = NetworkMaster.Instance.UserCardManager.SetDeckParams((int)this.deckId, formation.id, benchView.collector.GetSelectionList());
            // Returns a coroutine that ends when the request completes. The cached default
            // formation changes only on success, so after a failure CurrentFormationOpt still
            // returns the old formation.
            return future.CoComplete(result => {
                if (result.Success) {
                    deckInfo.defaultFormationId = formation.id;
                }
            });

        }

        #endregion

    }
}
