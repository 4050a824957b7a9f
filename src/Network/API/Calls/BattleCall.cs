/*
 * Maps battle actions onto server endpoints through one shared client. Each method either posts a
 * dictionary whose keys are the parameter names or issues a GET whose path carries the arguments,
 * then returns the client's APIRequest. The endpoints cover pairing (request, accept, cancel) and
 * room codes (create, join, leave). They also cover readiness, operations, event polling, and
 * result or resignation. The class keeps no state beyond the client, and nothing here enforces an
 * order of calls.
 */
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Requests;
using Belretec.Network.API.Models.Responses;
using System.Collections.Generic;
namespace Belretec.Network.API.Calls
{
    public class BattleCall
    {
        private BelretecClient client;
        public BattleCall(BelretecClient client)
        {
            this.client = client;
        }
        public APIRequest<BattlePairingRequestResponseInfo> BattlePairingRequest(BattlePairingRequestSelfInfo battlePairingRequestSelfInfo)
        {
            var parameters = new Dictionary<string,object> {
                { "battlePairingRequestSelfInfo", battlePairingRequestSelfInfo},
            };
            return client.Post<BattlePairingRequestResponseInfo>("/api/battle/battle_pairing_request", parameters);
        }
        /// <summary>
        /// Posts an empty dictionary instead of calling Get, so cancel still goes through the POST
        /// path.
        /// </summary>
        public APIRequest<BattlePairingCancelResponseInfo> BattlePairingCancel()
        {
            var parameters = new Dictionary<string,object> {
            };
            return client.Post<BattlePairingCancelResponseInfo>("/api/battle/battle_pairing_cancel", parameters);
        }
        public APIRequest<BattlePairingAcceptResponseInfo> BattlePairingAccept(long battleId)
        {
            var parameters = new Dictionary<string,object> {
                { "battleId", battleId},
            };
            return client.Post<BattlePairingAcceptResponseInfo>("/api/battle/battle_pairing_accept", parameters);
        }
        /// <summary>
        /// Both ids go into the path, not a body: battleId 42 and sinceId 7 give
        /// "/api/battle/battle_api_events/42/7".
        /// </summary>
        public APIRequest<BattleApiEventsResponseInfo> BattleApiEvents(long battleId, long sinceId)
        {
            return client.Get<BattleApiEventsResponseInfo>($"/api/battle/battle_api_events/{battleId}/{sinceId}");
        }
        /// <summary>
        /// Sends both sides' captain statuses as lists next to the int resultType. The lists go
        /// into the dictionary as given, so a null list is passed on as a null value.
        /// </summary>
        public APIRequest<ResultResponseInfo> Result(long battleId, int resultType, List<CaptainStatusInfo> selfCaptainStatuses, List<CaptainStatusInfo> opponentCaptainStatuses)
        {
            var parameters = new Dictionary<string,object> {
                { "battleId", battleId},
                { "resultType", resultType},
                { "selfCaptainStatuses", selfCaptainStatuses},
                { "opponentCaptainStatuses", opponentCaptainStatuses},
            };
            return client.Post<ResultResponseInfo>("/api/battle/result", parameters);
        }
        public APIRequest<ResignResponseInfo> Resign(long battleId)
        {
            var parameters = new Dictionary<string,object> {
                { "battleId", battleId},
            };
            return client.Post<ResignResponseInfo>("/api/battle/resign", parameters);
        }
        /// <summary>
        /// conflictType is an int whose values are not checked here.
        /// </summary>
        public APIRequest<BattleApiEventConflictResponseInfo> BattleApiEventConflict(long battleId, int conflictType)
        {
            var parameters = new Dictionary<string,object> {
                { "battleId", battleId},
                { "conflictType", conflictType},
            };
            return client.Post<BattleApiEventConflictResponseInfo>("/api/battle/battle_api_event_conflict", parameters);
        }
        public APIRequest<OwnedFormationsResponseInfo> OwnedFormations()
        {
            return client.Get<OwnedFormationsResponseInfo>("/api/battle/owned_formations");
        }
        /// <summary>
        /// Creates the request-info counterpart of OwnedFormations without sending anything;
        /// makeHistoriesRequestInfo follows the same pattern.
        /// </summary>
        public OwnedFormationsRequestInfo makeOwnedFormationsRequestInfo()
        {
            return new OwnedFormationsRequestInfo();
        }
        public APIRequest<HistoriesResponseInfo> Histories()
        {
            return client.Get<HistoriesResponseInfo>("/api/battle/histories");
        }
        public HistoriesRequestInfo makeHistoriesRequestInfo()
        {
            return new HistoriesRequestInfo();
        }
        /// <summary>
        /// Takes no arguments, so the posted dictionary is empty.
        /// </summary>
        public APIRequest<CreateCodeResponseInfo> CreateCode()
        {
            var parameters = new Dictionary<string,object> {
            };
            return client.Post<CreateCodeResponseInfo>("/api/battle/create_code", parameters);
        }
        /// <summary>
        /// roomCode, the captain list and formationId go in one body under those exact keys, so
        /// renaming a key here changes what is sent.
        /// </summary>
        public APIRequest<JoinCodeResponseInfo> JoinCode(string roomCode, List<CaptainColorSelfInfo> captains, long formationId)
        {
            var parameters = new Dictionary<string,object> {
                { "roomCode", roomCode},
                { "captains", captains},
                { "formationId", formationId},
            };
            return client.Post<JoinCodeResponseInfo>("/api/battle/join_code", parameters);
        }
        public APIRequest<LeaveCodeResponseInfo> LeaveCode(string roomCode)
        {
            var parameters = new Dictionary<string,object> {
                { "roomCode", roomCode},
            };
            return client.Post<LeaveCodeResponseInfo>("/api/battle/leave_code", parameters);
        }
        /// <summary>
        /// Sends a batch of operations with prevHash, an int the caller supplies; this method
        /// neither computes nor checks it.
        /// </summary>
        public APIRequest<OperationResponseInfo> Operation(List<OperationInfo> operations, int prevHash, long battleId)
        {
            var parameters = new Dictionary<string,object> {
                { "operations", operations},
                { "prevHash", prevHash},
                { "battleId", battleId},
            };
            return client.Post<OperationResponseInfo>("/api/battle/operation", parameters);
        }
        /// <summary>
        /// This path separates words with slashes ("/ready/for/battle") where most others use
        /// underscores, and changing it changes the endpoint hit.
        /// </summary>
        public APIRequest<ReadyForBattleResponseInfo> ReadyForBattle(long battleId)
        {
            var parameters = new Dictionary<string,object> {
                { "battleId", battleId},
            };
            return client.Post<ReadyForBattleResponseInfo>("/api/battle/ready/for/battle", parameters);
        }
    }
}
