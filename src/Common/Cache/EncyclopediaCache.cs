/*
 * Holds the card IDs the user has in the encyclopedia, with each ID serving as its own key. The
 * updatable extension adds one ID at a time through the IUpdateAccessor interface, which forwards
 * to the private Overwrite.
 */
using System;
using Elrezo.Concurrent;
using Belretec.Network;
using Belretec.Network.API.Models.Responses;
using Belretec.Network.API.Models;
using System.Collections.Generic;
using Elrezo;
using static Belretec.Common.Cache.EncyclopediaUpdatableExtension;

namespace Belretec.Common.Cache {
	public class EncyclopediaCache : DictionaryCache<
        EncyclopediaCache,
        EncyclopediaResponseInfo,
        long>,
        IUpdateAccessor {

        public EncyclopediaCache() {

        }

        void IUpdateAccessor.Overwrite(long cardId) {
            Overwrite(cardId);
        }

        public override Future<EncyclopediaResponseInfo> GetAPI() {
			return NetworkMaster.Instance.UserCardManager.Encyclopedia();
		}

		protected override RequestInfoBase<EncyclopediaResponseInfo> MakeRequestInfo() {
			return NetworkMaster.Instance.UserCardManager.makeEncyclopediaRequestInfo();
		}

		protected override long GetKey(long value) {
			return value;
		}

		protected override List<long> GetList(EncyclopediaResponseInfo data) {
            return data.cardIds;
        } 

        public bool Exists(long cardId) {
            var cardIdOption = SafeGetById(cardId);
            return cardIdOption.IsDefined;
        }
        private void Overwrite(long cardId) {
            // Nothing is added while the cache is invalid, and an ID already present is skipped,
            // so the list stays free of duplicates and AfterUpdate runs only when an ID is really
            // added.
            if (IsInvalid()) {
                return;
            }

            if (info.cardIds.Contains(cardId)) {
                return;
            }

            info.cardIds.Add(cardId);
            AfterUpdate();
        }
    }
}
