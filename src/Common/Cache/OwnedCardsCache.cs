/*
 * Caches the user's owned cards, keyed by owned card id, and applies local changes for locks,
 * removals, composite results and evolution results. Edits go to info.cards and are followed by
 * AfterUpdate. Overwrite and ChangeLock also notify UpdatedHandler subscribers with the affected
 * id.
 */
using Elrezo.Concurrent;
using Belretec.Network;
using Belretec.Network.API.Models.Responses;
using Belretec.Network.API.Models;
using System.Collections.Generic;
using Elrezo;
using System.Linq;
using UnityEngine;
using Belretec.Common.Storage;
using Belretec.Card;
using static Belretec.Common.Cache.OwnedCardUpdatableExtension;

namespace Belretec.Common.Cache {
    public class OwnedCardsCache : DictionaryCache<
        OwnedCardsCache,
        OwnedCardsResponseInfo,
        OwnedCardInfo>,
        IUpdateAccessor {

        /// <summary>
        /// Subscribers receive the owned card id that was overwritten or whose lock changed.
        /// </summary>
        public delegate void UpdateOwnedCardInfoHandler(long ownedCardId);
        private UpdateOwnedCardInfoHandler updatedHandler;

        public OwnedCardsCache() {

        }

        public event UpdateOwnedCardInfoHandler UpdatedHandler {
            add {
                updatedHandler += value;
            }
            remove {
                updatedHandler -= value;
            }
        }

        void IUpdateAccessor.Overwrite(OwnedCardInfo ownedTileInfo) {
            Overwrite(ownedTileInfo);
        }

        public override Future<OwnedCardsResponseInfo> GetAPI() {
            return NetworkMaster.Instance.UserCardManager.OwnedCards();
        }

        protected override RequestInfoBase<OwnedCardsResponseInfo> MakeRequestInfo() {
            return NetworkMaster.Instance.UserCardManager.makeOwnedCardsRequestInfo();
        }

        protected override long GetKey(OwnedCardInfo value) {
            return value.id;
        }

        protected override List<OwnedCardInfo> GetList(OwnedCardsResponseInfo data) {
            // Only cards whose CardData is present, Enabled and isCaptain are returned; a card
            // without CardData maps to false through GetOrElse and is left out.
            return data.cards
                .Where(o => o.CardData
                    .Map((CardData c) => {
                        return c.Enabled && c.isCaptain;
                    })
                    .GetOrElse(false))
                .ToList();
        }

        private void Overwrite(OwnedCardInfo ownedCardInfo) {
            // The old entry with the same id is removed without AfterUpdate, so replacing a card
            // triggers AfterUpdate once, after the new card is in place.
            RemoveInfoOnly(ownedCardInfo.id);

            info.cards.Add(ownedCardInfo);
            AfterUpdate();

            if (updatedHandler != null) {
                updatedHandler(ownedCardInfo.id);
            }
        }

        private void RemoveInfo(long ownedCardId) {
            if (RemoveInfoOnly(ownedCardId)) {
                return;
            }
            AfterUpdate();
        }

        /// <summary>
        /// Returns true when no card has this id and false after removing one; RemoveInfo relies on
        /// this so that AfterUpdate runs only on an actual removal.
        /// </summary>
        private bool RemoveInfoOnly(long ownedCardId) {
            var removeTarget = info.cards.Find((OwnedCardInfo infoInCache) => infoInCache.id == ownedCardId);

            if (removeTarget == null) {
                return true;
            }

            info.cards.Remove(removeTarget);
            return false;
        }

        public void ChangeLocks(List<long> lockOwnedCardIdList, List<long> unlockOwnedCardIdList) {
            // Unlocks run before locks, so an id that appears in both lists ends up locked.
            foreach (var ownedCardId in unlockOwnedCardIdList) {
                RemoveLock(ownedCardId);
            }
            foreach (var ownedCardId in lockOwnedCardIdList) {
                SetLock(ownedCardId);
            }
        }

        private void SetLock(long ownedCardId) {
            ChangeLock(ownedCardId, true);
        }

        private void RemoveLock(long ownedCardId) {
            ChangeLock(ownedCardId, false);
        }

        private void ChangeLock(long ownedCardId, bool isLocked) {
            var infoOption = SafeGetById(ownedCardId);
            // An unknown id is logged as an error and skipped, and ChangeLocks goes on with the
            // remaining ids.
            if (infoOption.IsEmpty) {
                Debug.LogError(CardErrorMessage.CannotFindOwnedCardInfo(ownedCardId));
                return;
            }
            var info = infoOption.Get();
            // The found object is changed in place and no AfterUpdate follows; only UpdatedHandler
            // subscribers hear of the change.
            info.locked = isLocked;
            if (updatedHandler != null) {
                updatedHandler(ownedCardId);
            }
        }

        public void Repatrate(List<long> ownedCardIdList) {
            foreach (var ownedCardId in ownedCardIdList) {
                RemoveInfo(ownedCardId);
            }
        }

        public void Composite(CompositeResponseInfo result, List<long> consumeOwnedCardIds) {
            // Each consumed card that is found triggers its own AfterUpdate before the new card is
            // written.
            foreach (var ownedCardId in consumeOwnedCardIds) {
                RemoveInfo(ownedCardId);
            }

            Overwrite(result.newOwnedCardInfo);
        }

        public void Evolution(EvolutionResponseInfo result) {
            Overwrite(result.newOwnedCardInfo);
        }
    }
}
