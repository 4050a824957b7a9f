/*
 * Builds a MissionCall on the given client for reading mission statuses and claiming rewards.
 * Statuses are fetched with CallSilently, and reward claims with Call(false). The enumerator
 * variant reuses MissionRewardReceives. On success it splits the returned treasure list into card
 * and tile entries and pushes them, along with the user treasure and its items, into several
 * caches. The caller's callback runs afterwards in every case.
 */
using System;
using System.Collections.Generic;
using Elrezo.Concurrent;
using Belretec.Network.API;
using Belretec.Network.API.Calls;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Network.API.Models.Requests;

using System.Linq;

using Belretec.Common.Cache;

namespace Belretec.Network
{
    public class MissionManager
    {
        private BelretecClient client;
        private MissionCall missionCall;

        public MissionManager(BelretecClient client)
        {
            this.client = client;
            missionCall = new MissionCall(this.client);
        }

        public Future<StatusesResponseInfo> MissionStatuses()
        {
            return missionCall.Statuses()
                .CallSilently();
        }
        public StatusesRequestInfo makeStatusesRequestInfo()
        {
            return missionCall.makeStatusesRequestInfo();
        }

        public Future<MissionRewardReceivesResponseInfo> MissionRewardReceives(List<long> missionStatusIds)
        {
            return missionCall.MissionRewardReceives(missionStatusIds)
                .Call(false);
        }

		public System.Collections.IEnumerator MissionRewardReceivesEnumerator(List<long> missionStatusIds, Action<Result<MissionRewardReceivesResponseInfo>> onComplete)
		{
			// Going through MissionRewardReceives keeps the request and its Call(false) option
			// identical to the plain method.
			return MissionRewardReceives(missionStatusIds)
            .CoComplete(
                 a =>
                 {
             	     if(a.Success)
             	     {
             		     MissionRewardReceivesResponseInfo result = a.Result;
                         // Each treasure entry can carry a card, a tile or neither. For example,
                         // with three entries holding one card, one tile and one empty, this
                         // yields one card info and one tile info, and the empty entry is dropped
                         // from both lists.
                         var cardInfos = result.rewards.treasureInfos.Where( r => r.ownedCardInfo != null).Select(r => r.ownedCardInfo).ToList();
                         var tileInfos = result.rewards.treasureInfos.Where( r => r.ownedTileAppendInfo != null).Select(r => r.ownedTileAppendInfo).ToList();
             		     result.UpdateOwnedCardCache(cardInfos);
                         // The encyclopedia update gets just the cardId of each card info
                         // collected above, in the same order.
                         result.UpdateEncyclopediaCache(cardInfos.ConvertAll(info => info.cardId));
                         result.UpdateOwnedTileCache(tileInfos);
                         // The treasure and item caches are both fed from result.userTreasure, so
                         // the items passed here are those nested inside that treasure.
                         result.UpdateUserTreasureCache(result.userTreasure);
                         result.UpdateOwnedItemCache(result.userTreasure.items);
                     }

                     // This runs for failures too, after all cache updates have finished on
                     // success.
                     onComplete.SafeCall(a);
                 }
                
             );
		}

    }
}
