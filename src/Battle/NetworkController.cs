/*
 * Sends a battle's events to the server and receives its results. Each method starts a request on
 * one of NetworkMaster's managers and handles the completion in a coroutine. The battle id stored
 * by Init or LogicalCloneInit goes with every battle-scoped request; if neither has run, the
 * default of -1 is sent. The send methods log the outcome and then call the caller's callback,
 * success or not. The formation and result methods branch on success: results go into the scene's
 * BattleResultRepository, and failures open an error dialog in this controller's scene.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Elrezo.Concurrent;
using UnityEngine;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using BattleResultType = Belretec.Common.Enum.BattleResultType;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.UI;
using Belretec.Common.Cache;
using Belretec.Network;
using Belretec.Network.API.Models.Requests;
using Belretec.Battle.LogicalClone;


namespace Belretec.Battle {
    /// <summary>
    /// バトルシーンの通信担当
    /// </summary>
    public class NetworkController : MonoBehaviour, ILogicalCloneInitableGeneric, ILogicalCloneInitable<NetworkController> {

        /// <summary>
        /// Gives the result methods access to the players for captain statuses; on a logical clone
        /// it is remapped in UpdateLogicalCloneReferences.
        /// </summary>
        [SerializeField] Singletons singletons;
        public Singletons Singletons { get { return singletons; } }

        /// <summary>
        /// Stays -1 until Init or LogicalCloneInit sets it.
        /// </summary>
        private long battleId = -1;

        public void Init(long battleId) {
            this.battleId = battleId;
        }

        /// <summary>
        /// The copied singletons reference still points at the source's hub until
        /// UpdateLogicalCloneReferences swaps it for the registered clone. That is why both steps
        /// are needed.
        /// </summary>
        public void LogicalCloneInit(NetworkController source, LogicalCloneManager cm) {
            cm.RegisterObject(source, this);
            this.battleId = source.battleId;
            this.singletons = source.singletons;
        }
        public void UpdateLogicalCloneReferences(LogicalCloneManager cm) {
            cm.UpdateThis(ref singletons);
        }

        public long BattleId
        {
            get
            {
                return this.battleId;
            }
        }

        public void ReadyForBattleSend()
        {

            Future<ReadyForBattleResponseInfo> future = NetworkMaster.Instance.BattleRestManager.ReadyForBattle(this.battleId);
            // Only logs the result and takes no callback, so a caller cannot wait for this request
            // to finish.
            StartCoroutine(future.CoComplete((result) =>
            {
                Debug.Log("Send ready for battle: " + result.Success);
            }));
        }

        /// <summary>
        /// プレイヤーが行なった移動を送信
        /// </summary>
        ///
        /// <param name ="operation">送信したい移動情報</param>
        /// <param name ="previousHash">1手戻させた場合、その時のハッシュ値の情報をサーバーに送りたいときに移動情報に付与する</param>
        public void PlayerOperationSend(PlayerOperation operation, int previousHash, System.Action callback) {
            // The operation is converted to its info list here, and previousHash is passed through
            // unchanged.
            Future<OperationResponseInfo> future = NetworkMaster.Instance.BattleRestManager.Operation(operation.MakeOperationInfoList(), previousHash, this.battleId);
            StartCoroutine(future.CoComplete((result) =>
            {
                Debug.Log("Send player move: " + result.Success + " " + previousHash);
                // Runs once the request completes, whether or not result.Success is true.
                callback.SafeCall();
            }));
        }

        public void ConflictSend(BattleApiEventType conflictType, System.Action callback)
        {
            // The conflict type goes to the server as its integer enum value.
            Future<BattleApiEventConflictResponseInfo> future = NetworkMaster.Instance.BattleRestManager.BattleApiEventConflict(this.BattleId, (int)conflictType);
            StartCoroutine(future.CoComplete((result) =>
                {
                    Debug.Log("Send conflict: " + result.Success);

                    callback.SafeCall();
                }));
        }

        public void ResignSend(System.Action callback)
        {
            Future<ResignResponseInfo> future = NetworkMaster.Instance.BattleRestManager.PlayerResignSend(this.BattleId);
            StartCoroutine(future.CoComplete((result) =>
                {
                    Debug.Log("Send resign: " + result.Success);

                    
                    callback.SafeCall();

                }));
        }

         /// <summary>
         /// Unlike the other methods, this does not start a coroutine itself; the completion
         /// handler runs only if the caller iterates the returned enumerator.
         /// </summary>
         public IEnumerator OwnedFormationsReceive(System.Action<OwnedFormationsResponseInfo> callback)
        {
            Future<OwnedFormationsResponseInfo> future = NetworkMaster.Instance.BattleRestManager.OwnedFormations();
            return future.CoComplete((result) =>
                {
                    Debug.Log("Get owned formations: " + result.Success);

                    if(result.Success) {
                        callback.SafeCall(result.Result);
                    } else {
                        // On failure the callback is never invoked, and the dialog is opened with
                        // no close action.
                        result.ErrorHandling(errorCode => {
                                CommonDialog.OpenErrorDialogL(errorCode, gameObject.scene, null);
                        }, null);
                    }
                });
        }

        /// <summary>
        /// Builds the failure path for the result methods: the callback gets true, then this
        /// controller removes itself from its owner. Success paths pass false, so the flag tells
        /// the caller whether the request failed.
        /// </summary>
        System.Action CloseWithCallback(System.Action<bool> callback) {
            return () => {
                callback.SafeCall(true);
                this.RemoveFromOwner();
            };
        }

        public void StageFinish(BattleResultType resultType, Dictionary<UnitColor, OwnedCardInfo > ownedCards,  System.Action<bool> callback) {
            
            // Captured before the request starts, so the statuses reflect the board when the stage
            // finished, not when the response arrives.
            var myCaptainSataues = GetCaptainStatuses(Singletons.players.SelfPlayer);
            StartCoroutine(NetworkMaster.Instance.QuestManager.StageFinishEnumerator(
                BattleId,
                (int)resultType,
                Singletons.players.OpponentPlayer.camp.CaptainsDeadCount,
                (result) => {
                    if(result.Success) {
                        // Fills the scene's result repository: the model, the pre-battle captain
                        // statuses, then the cards before the battle and after the server's
                        // update.
                        StageFinishResponseInfo info = result.Result;
                        var br = OneSceneSingletonMonoBehaviour<BattleResultRepository>.Instance;
                        br.ResultModel = new BattleResultModel(info, resultType);
                        br.CaptainStatusList = myCaptainSataues;
                        br.SetBeforeCaptains(ownedCards);
                        br.UpdateAfterCaptain(info.captains);
                        callback.SafeCall(false);
                    } else {
                        result.ErrorHandling(errorCode => {
                                // The same failure closure is passed both as the dialog's close
                                // action and as the ErrorHandling fallback.
                                CommonDialog.OpenErrorDialogL(errorCode, gameObject.scene, CloseWithCallback(callback));
                        }, CloseWithCallback(callback));
                    }
                }));
        }

        public void BattleResultReceive(BattleResultType resultType, Dictionary<UnitColor, OwnedCardInfo> ownedCards, System.Action<bool> callback)
        {
            var myCaptainSataues = GetCaptainStatuses(Singletons.players.SelfPlayer);
            var otherCaptainSataues = GetCaptainStatuses(Singletons.players.OpponentPlayer);
            // Read before the request, so the result model receives the event points as they stood
            // before this battle's response.
            var previousEventPoints = BattleEventRecordsCache.Instance.GetAll();
            var brm = NetworkMaster.Instance.BattleRestManager;
            StartCoroutine(brm.BattleResultReceiveEnumerator(this.BattleId,
                                                             (int)resultType,
                                                             myCaptainSataues,
                                                             otherCaptainSataues,
                                                             (result) => {
                

                                                                 if(result.Success) {
                                                                     ResultResponseInfo info = result.Result;
                                                                     var br = OneSceneSingletonMonoBehaviour<BattleResultRepository>.Instance;
                                                                     br.ResultModel = new BattleResultModel(info, previousEventPoints);
                                                                     br.CaptainStatusList = myCaptainSataues;
                                                                     br.SetBeforeCaptains(ownedCards);
                                                                     br.UpdateAfterCaptain(info.captains);
                                                                     // Only this result path marks the cached user info
                                                                     // dirty; StageFinish does not.
                                                                     UserInfoCache.Instance.IsDirty = true;
                                                                     callback.SafeCall(false);
                                                                 } else {
                                                                     result.ErrorHandling(errorCode => {
                                                       CommonDialog.OpenErrorDialogL(errorCode, gameObject.scene, CloseWithCallback(callback));
                                                                     }, CloseWithCallback(callback));
                                                                 }
                                                             }));

        }

        /// <summary>
        /// Maps each captain of the player's camp to its colour as an int and an alive flag. For
        /// example, a dead captain whose colour value is 2 becomes (2, false).
        /// </summary>
        protected List<CaptainStatusInfo> GetCaptainStatuses(Player player)
        {
            return player.camp.GetAllCaptains().Select(captain => new CaptainStatusInfo((int)captain.Color, !captain.IsDead)).ToList<CaptainStatusInfo>();
        }

        /// <summary>
        /// タクティクスのログを送信
        /// </summary>
        public void SendAnalytics(AnalyticsOneBattleInfo battleInfo, System.Action callback) {
            // Goes through AnalyticsManager rather than the battle manager and sends no battle id.
            Future<SendLogResponseInfo> future = NetworkMaster.Instance.AnalyticsManager.SendLog(battleInfo);
            StartCoroutine(future.CoComplete((result) =>
                {
                    Debug.Log("Send analytics: " + result.Success);

                    callback.SafeCall();
                }));
        }
    }
}
