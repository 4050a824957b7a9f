/*
 * Shows one card per unit color, either for the owner's chosen deck or for another user's flaunt
 * cards. Both entry coroutines first fill cards with placeholder cards built from -1 under each
 * card position, then overwrite slots by color. The color list from GetUnitColorList gives slot
 * index i, and the same i selects the entry in cards, cardResponders and cardNameTexts, so those
 * lists must stay parallel. The owner path reads DecksCache or FlauntCardsCache after refreshing
 * them, while the other-player path takes card ids from a network request.
 */
using System.Collections;
using System.Collections.Generic;
using Belretec.Card.UI;
using Belretec.Card.UI.CardDetail;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Network;
using Belretec.Network.API;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.MyPage {
    public class DeckInfoBuilder : MonoBehaviour{
        [SerializeField] private List<GameObject> cardPositions;
        /// <summary>
        /// Filled by InitCardPosition; the indexed builders later on assume it already holds one
        /// builder per card position.
        /// </summary>
        private List<WholeCardBuilder> cards = new List<WholeCardBuilder>();

        [SerializeField] private List<MyPageDeckCardResponder> cardResponders;

        [SerializeField] private List<Image> cardNameBases;
        [SerializeField] private List<Text> cardNameTexts;

        public IEnumerator LateStart(int deckId) {
            // Waits for the owned-cards, decks and flaunt caches to refresh, because
            // UpdateDeckData and BuildCardByOwnedCardId read them synchronously afterwards.
            yield return StartCoroutine(NetworkMaster.Instance.MultiManager.WrappedSequentialCR(
                OwnedCardsCache.Instance.UpdateCacheRequest(),
                DecksCache.Instance.UpdateCacheRequest(),
                FlauntCardsCache.Instance.UpdateCacheRequest()
            ));

            // Must run before UpdateDeckData, which indexes into cards.
            InitCardPosition();
            UpdateDeckData(deckId);
        }

        public IEnumerator LateStartForOtherPlayer(long userId) {
            InitCardPosition();
            yield return StartCoroutine(UpdateDeckDataForOtherPlayer(userId));
        }

        private void InitCardPosition() {
            foreach (var cardPosition in cardPositions) {
                var card = CardPartsInstantiater.WholeCard(cardPosition.transform);
                // -1 is the id used throughout this class for a card slot with nothing to show.
                card.Build(-1L);
                cards.Add(card);
            }
        }

        public void UpdateDeckData(int deckId) {
            // The flaunt deck id reads its cards from FlauntCardsCache, and any other id is looked
            // up in DecksCache. On a cache miss the error is logged and the placeholder cards stay
            // as they are.
            if (deckId == MyPageUIRoot.FlauntDeckId) {
                var optionFlauntCardInfo = FlauntCardsCache.Instance.Get();
                if (optionFlauntCardInfo.IsEmpty) {
                    Debug.LogError("Flaunt cache is none.");
                    return;
                }

                UpdateDeckDataByDeckCardInfos(optionFlauntCardInfo.Get().cards);
            }
            else {
                var optionDeckInfo = DecksCache.Instance.GetById(deckId);
                if (optionDeckInfo.IsEmpty) {
                    Debug.LogError("Flaunt cache is none.");
                    return;
                }

                UpdateDeckDataByDeckCardInfos(optionDeckInfo.Get().cards);
            }
        }

        private void UpdateDeckDataByDeckCardInfos(List<DeckCardInfo> cards) {
            var idByColor = GetIdByColorDictionary(cards);
            var colorList = GetUnitColorList();
            // Every color slot is rebuilt, including colors absent from the deck, and each
            // responder receives an owned card id.
            for (int i = 0; i < colorList.Count; i++) {
                var color = colorList[i];
                var ownedCardId = OwnedCardInfo.UndefinedId;
                idByColor.TryGetValue(color, out ownedCardId);
                BuildCardByOwnedCardId(i, ownedCardId);
            }
        }
        
        private IEnumerator UpdateDeckDataForOtherPlayer(long userId) {
            var future = NetworkMaster.Instance.UserCardManager.FlauntCards(userId);
            yield return StartCoroutine(future.CoComplete(result => {
                // On failure the placeholders from InitCardPosition stay in place.
                if (!result.Success) {
                    Debug.LogErrorFormat("player {0} flant cards are none.", userId);
                    return;
                }

                var idByColor = GetIdByColorDictionary(result.Result.flauntCards);
                var colorList = GetUnitColorList();
                // Only colors present in the response are rebuilt; the other slots keep their
                // placeholder card, responder state and name text.
                for (int i = 0; i < cards.Count; i++) {
                    var color = colorList[i];

                    if (idByColor.TryGetValue(color, out var cardId)) {
                        BuildCardByCardId(i, cardId);
                    }
                }
            }));
        }

        private void BuildCardByOwnedCardId(int index, long ownedCardId) {
            var optionOwendCard = OwnedCardsCache.Instance.SafeGetById(ownedCardId);
            // An owned card id missing from OwnedCardsCache falls back to -1, the same value the
            // blank placeholder uses.
            cards[index].Build(optionOwendCard.Map(ownedCard => ownedCard.cardId).GetOrElse(-1L));
            cardResponders[index].SetOwnedCardId(ownedCardId);
            BuildNameByCardId(index, optionOwendCard.Map(ownedCard => ownedCard.cardId).GetOrElse(-1L));
        }

        private void BuildCardByCardId(int index, long cardId) {
            var card = cards[index];
            card.Build(cardId);
            cardResponders[index].SetCardId(cardId);
            BuildNameByCardId(index, cardId);
        }

        private void BuildNameByCardId(int index, long cardId) {
            var optionCard = CardStorage.Instance.GetDataById(cardId);
            // Shows the hero's main name when the card exists and has hero data, and otherwise
            // clears the text.
            cardNameTexts[index].text = optionCard.FlatMap(card => card.HeroData).Map(hero => hero.mainName).GetOrElse(string.Empty);
        }

        private List<int> GetUnitColorList() {
            var list = new List<int>();
            // Each UnitColor value becomes its int form in the order Enum.GetValues returns. The
            // value -1 is then removed, so it gets no slot.
            foreach (var color in System.Enum.GetValues(typeof(UnitColor))) {
                list.Add((int)color);
            }
            list.Remove(-1);
            return list;
        }

        public Dictionary<int,long> GetIdByColorDictionary(List<DeckCardInfo> cards) {
            var idByColor = new Dictionary<int,long>(); 
            foreach (var card in cards) {
                // Dictionary.Add throws ArgumentException when two entries share a color, so each
                // color may appear only once in the input. A copy of the built dictionary is
                // returned.
                idByColor.Add(card.color,card.ownedCardId);
            }
            return new Dictionary<int, long>(idByColor);
        }
        
        public Dictionary<int,long> GetIdByColorDictionary(List<FlauntCardInfo> cards) {
            var idByColor = new Dictionary<int,long>(); 
            foreach (var card in cards) {
                idByColor.Add(card.color,card.cardId);
            }
            return new Dictionary<int, long>(idByColor);
        }
    }
}
