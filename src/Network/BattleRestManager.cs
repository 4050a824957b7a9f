/*
 * Wraps one BattleCall built on the given BelretecClient and exposes one method per battle
 * endpoint. Each method takes the request from the call builder, chains options onto it and issues
 * it, returning a Future. The options differ by endpoint. The pairing, events and code-room calls
 * add NoTimeOut, and most in-battle calls pass ResourceCheckType.NoCheck. Some calls are issued
 * with CallSilently and others with Call(false). The battle result has two entry points: the
 * Future-returning one leaves the cache alone, while the coroutine variant runs UpdateCache on a
 * successful response before handing the result to the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Elrezo.Concurrent;
using Belretec.Network.API;
using Belretec.Network.API.Calls;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Requests;
using Belretec.Network.API.Models.Responses;


namespace Belretec.Network
{
    public class BattleRestManager
    {
        private BelretecClient client;
        private BattleCall battleCall;

        public BattleRestManager(BelretecClient client)
        {
            this.client  = client;
            // The BattleCall is built once from the same client and reused by every method below.
            battleCall = new BattleCall(this.client);
        }

        public Future<BattlePairingRequestResponseInfo> BattlePairingRequest(BattlePairingRequestSelfInfo battlePairingRequestSelfInfo)
        {
            // Cancel and accept set ResourceCheckType.NoCheck, but this request sets no
            // ResourceCheck, so whatever the builder uses by default applies.
            return battleCall.BattlePairingRequest(battlePairingRequestSelfInfo)
                .NoTimeOut()
                .CallSilently();
        }
        
        public Future<BattlePairingCancelResponseInfo> BattlePairingCancel()
        {
            return battleCall.BattlePairingCancel()
                .NoTimeOut()
                .ResourceCheck(ResourceCheckType.NoCheck)
                .CallSilently();
        }
        
        public Future<BattlePairingAcceptResponseInfo> BattlePairingAccept(long battleId)
        {
            return battleCall.BattlePairingAccept(battleId)
                .NoTimeOut()
                .ResourceCheck(ResourceCheckType.NoCheck)
                .CallSilently();
        }

        public Future<BattleApiEventsResponseInfo> BattleApiEvents(long battleId, long sinceId) 
        {
            return battleCall.BattleApiEvents(battleId, sinceId)
                .NoTimeOut()
                .ResourceCheck(ResourceCheckType.NoCheck)
                .CallSilently();
        }

        public Future<ResultResponseInfo> BattleResultReceive(long battleId, int resultType, List<CaptainStatusInfo> selfCaptainStatuses, List<CaptainStatusInfo> opponentCaptainStatuses) 
        {
            // This logs to Unity's error log on every call because this path returns the raw
            // Future and never calls UpdateCache. BattleResultReceiveEnumerator is the variant
            // that does.
            UnityEngine.Debug.LogError("this function will not update cache! use BattleResultReceiveEnumerator");
            return battleCall.Result(battleId, resultType, selfCaptainStatuses, opponentCaptainStatuses)
                .ResourceCheck(ResourceCheckType.NoCheck)
                .CallSilently();
        }
        
        public Future<ResignResponseInfo> PlayerResignSend(long battleId) 
        {
            return battleCall.Resign(battleId)
                .ResourceCheck(ResourceCheckType.NoCheck)
                .CallSilently();
        }

        public Future<BattleApiEventConflictResponseInfo> BattleApiEventConflict(long battleId, int conflictType) 
        {
            return battleCall.BattleApiEventConflict(battleId, conflictType)
                .ResourceCheck(ResourceCheckType.NoCheck)
                .CallSilently();
        }

        public Future<OwnedFormationsResponseInfo> OwnedFormations()
        {
            return battleCall.OwnedFormations()
                .CallSilently();
        }

        /// <summary>
        /// This only builds the request object through BattleCall. No Call is chained onto it here,
        /// so nothing is issued.
        /// </summary>
        public OwnedFormationsRequestInfo makeOwnedFormationsRequestInfo()
        {
            return battleCall.makeOwnedFormationsRequestInfo();
        }

        public Future<CreateCodeResponseInfo> CreateCode()
        {
            return battleCall.CreateCode()
                .NoTimeOut()
                .CallSilently();
        }

        public Future<JoinCodeResponseInfo> JoinCode(string roomCode, List<CaptainColorSelfInfo> captains, long formationId)
        {
            return battleCall.JoinCode(roomCode, captains, formationId)
                .NoTimeOut()
                .CallSilently();
        }

        public Future<LeaveCodeResponseInfo> LeaveCode(string roomCode)
        {
            return battleCall.LeaveCode(roomCode)
                .Call(false);
        }

        /// <summary>
        /// The operations list, prevHash and battleId are passed to the builder unchanged, with no
        /// timeout or resource-check options added.
        /// </summary>
        public Future<OperationResponseInfo> Operation(List<OperationInfo> operations, int prevHash, long battleId)
        {
            return battleCall.Operation(operations, prevHash, battleId)
                .Call(false);
        }

        public Future<ReadyForBattleResponseInfo> ReadyForBattle(long battleId)
        {
            return battleCall.ReadyForBattle(battleId)
                .ResourceCheck(ResourceCheckType.NoCheck)
                .Call(false);
        }

        /// <summary>
        /// This returns the enumerator produced by CoComplete for the caller to run. The lambda
        /// fires once the Future returned by CallSilently finishes.
        /// </summary>
        public IEnumerator BattleResultReceiveEnumerator(long battleId, int result, List<CaptainStatusInfo> selfCaptainStatuses, List<CaptainStatusInfo> opponentCaptainStatuses, Action<Result<ResultResponseInfo>> callback)
        {
            return battleCall.Result(battleId, result, selfCaptainStatuses, opponentCaptainStatuses)
                .ResourceCheck(ResourceCheckType.NoCheck)
                .CallSilently()
                .CoComplete(
                    r => {
                        // The cache is updated only when Success is true. A failed result is still
                        // passed to the callback, so the caller must check Success itself.
                        if (r.Success)
                        {
                            r.Result.UpdateCache();
                        }
                        callback.SafeCall(r);
                    }
                );
        }        
    }
}
