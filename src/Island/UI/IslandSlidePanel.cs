/*
 * Fills the island slide panel with one whole-card view and initialises its event banner. DoStart
 * starts a coroutine that refreshes the owned-cards and decks caches through one sequential
 * network call and builds only after it finishes, since choosing the card reads both caches. The
 * card id comes from a random card of the latest deck when that card resolves to an owned card,
 * otherwise from a random owned card; with neither, no card is built.
 */
using System.Collections;
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.UI;
using Belretec.Common.UI.Input.Single;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Event;
using Belretec.Island.UI;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Island.UI {
    public class IslandSlidePanel
        : EventResponder {
        [SerializeField]
        private Transform cardTransform;

        [SerializeField]
        private EventBanner eventBanner;

        protected override void DoStart() {
            base.DoStart();

            StartCoroutine(StartEnumerator());
        }

        IEnumerator StartEnumerator() {
            yield return StartCoroutine(
                NetworkMaster
                    .Instance.MultiManager
                    .WrappedSequentialCR(
                        new RequestInfoBase[] {
                            OwnedCardsCache
                                .Instance.UpdateCacheRequest(),
                            DecksCache
                                .Instance.UpdateCacheRequest()
                        }
                    )
            );
            Build();
        }

        void Build() {
            eventBanner.Init(
                () => { },
                null
            );
            // Foreach runs BuildCard only when an id was found; an empty result leaves the panel
            // without a card.
            GetRandomCardId().Foreach(
                cardId => BuildCard(cardId)
            );
        }

        Option<long> GetRandomCardId() {
            var maybeSelectedDeck =
                DecksCache.Instance.GetById(
                    DeckInfo.LatestDeckId
                );

            // A missing deck or an empty card list goes straight to the owned-card fallback.
            if (maybeSelectedDeck.IsDefined &&
                !maybeSelectedDeck.Value.cards.Empty()) {
                // The int overload of Random.Range excludes its upper bound, so 5 cards give an
                // index from 0 to 4.
                var card =
                    maybeSelectedDeck
                        .Value
                        .cards[
                            Random.Range(
                                0,
                                maybeSelectedDeck.Value.cards.Count
                            )
                        ];
                // A null entry, or an ownedCardId the owned cache cannot resolve, also falls
                // through to the fallback.
                if (card != null) {
                    var ownedCardId =
                        card.ownedCardId;
                    var maybeOwnedCard =
                        OwnedCardsCache.Instance
                            .SafeGetById(ownedCardId);
                    if (maybeOwnedCard.IsDefined) {
                        // Returns the owned card's cardId rather than ownedCardId, because
                        // BuildCard takes a card id.
                        return new Some<long>(
                            maybeOwnedCard.Value.cardId
                        );
                    }
                }
            }

            var maybeOwnedCards =
                OwnedCardsCache.Instance.SafeGetAll();
            // An empty owned list yields None, since Random.Range(0, 0) gives index 0.
            if (maybeOwnedCards.IsDefined &&
                maybeOwnedCards.Value.Count > 0) {
                return new Some<long>(
                    maybeOwnedCards
                        .Value[Random.Range(
                            0,
                            maybeOwnedCards.Value.Count
                        )]
                        .cardId
                );
            }
            return new None<long>();
        }

        void BuildCard(long cardId) {
            // Each call instantiates a new whole-card view under cardTransform and builds it from
            // the id.
            var card =
                Card.UI.CardPartsInstantiater.WholeCard(
                    cardTransform
                );

            card.Build(cardId);
        }
    }
}
