/*
 * Builds an ItemCall on the given client for using items, using items on a card target, and
 * fetching owned items, all issued with Call(false). Each of the two use actions has a bare Future
 * method that logs an error and skips the cache, plus an enumerator variant. On success, the
 * enumerator variant calls the response's cache-update method with the itemType from the original
 * arguments, then passes the result to onComplete.
 */
using System;
using System.Collections;
using Elrezo.Concurrent;
using Belretec.Network.API;
using Belretec.Network.API.Calls;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Network.API.Models.Requests;

namespace Belretec.Network
{
    public class ItemManager
    {
        private BelretecClient client;
        private ItemCall itemCall;

        public ItemManager(BelretecClient client)
        {
            this.client  = client;
            itemCall = new ItemCall(this.client);
        }

        public Future<UseResponseInfo> Use(int itemType, int count)
        {
            // This error is logged on every call because this path never updates the cache.
            // UseEnumerator does.
            UnityEngine.Debug.LogError("this function will not update cache! use UseEnumerator");
            return itemCall.Use(itemType, count)
                .Call(false);
        }
        
        public Future<UseForCardResponseInfo> UseForCard(int itemType, int count, long target)
        {
            // Same reason as Use: the cache is left alone here, and UseForCardEnumerator is the
            // variant that refreshes it.
            UnityEngine.Debug.LogError("this function will not update cache! use UseForCardEnumerator");
            return itemCall.UseForCard(itemType, count, target)
                .Call(false);
        }

        
        public Future<OwnedItemsResponseInfo> OwnedItemsReceive()
        {
            return itemCall.OwnedItems()
                .Call(false);
        }
        
        public OwnedItemsRequestInfo makeOwnedItemsRequestInfo()
        {
            return itemCall.makeOwnedItemsRequestInfo();
        }

        public IEnumerator UseEnumerator(int itemType, int count, Action<Result<UseResponseInfo>> onComplete)
        {
            return itemCall.Use(itemType, count)
                .Call(false)
                .CoComplete(
                    result => {
                        if (result.Success)
                        {
                            // The itemType comes from this method's own argument, captured by the
                            // lambda, and not from the response.
                            result.Result.UpdateCahce(itemType);
                        }
                        onComplete.SafeCall(result);
                    }
                );
        }

        public IEnumerator UseForCardEnumerator(int itemType, int count, long target, Action<Result<UseForCardResponseInfo>> onComplete)
        {
            return itemCall.UseForCard(itemType, count, target)
                .Call(false)
                .CoComplete(
                    result => {
                        if (result.Success)
                        {
                            // This calls UpdateCahces, a different method from the UpdateCahce
                            // used in UseEnumerator, again with the captured itemType. Nothing is
                            // updated on failure, but onComplete still runs.
                            result.Result.UpdateCahces(itemType);
                        }
                        onComplete.SafeCall(result);
                    }
                );
        }
    }
}
