/*
 * Wraps the matchmaking and quest-start network calls as Unity coroutines and reports every
 * outcome through callbacks the caller supplies. League play runs Pair, then PairingRequest, then
 * PairingAccept; room play runs JoinCode, then JoinCodeRequest, then the same PairingAccept. That
 * shared accept step turns the server's opponent data into captains and starting squares for the
 * battle. The field currentCoroutine holds the request coroutine in flight: each completion
 * handler clears it first, and StopMultiRequest and LeaveRoomRequest stop it before sending a
 * cancel or leave request. Login, room-code creation and stage start are separate entry points.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Battle;
using static Belretec.Battle.Square;
using Belretec.Common.Storage;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo;
using Elrezo.Concurrent;

namespace Belretec.MatchMaking
{

    public class MatchMakingNetworkController : SingletonMonoBehaviour<MatchMakingNetworkController>, IAutoCreate
    {
        /// <summary>
        /// Delivered once the accept step succeeds: playerIsLeft is the server's first flag, and
        /// opponentInitPlacements maps each opponent captain's color to its starting square.
        /// </summary>
        public delegate void PairResult(long battleId, int randomSeed, bool playerIsLeft, string opponentName, int opponentRate,
                List<BattleCaptainInfo> opponentCaptainInfos, Dictionary<UnitColor, SquareLoc> opponentInitPlacements);

        public delegate void StageStartResult(long statusId);
        /// <summary>
        /// Carries the self-deck data from Pair to PairingRequest: the captains built by
        /// GetSelfCaptains, the deck's default formation id and the deck name.
        /// </summary>
        protected struct PairingParameter
        {
            public List<CaptainColorSelfInfo> cs;
            public long formationId;
            public string deckName;
        }
        /// <summary>
        /// Only one request is tracked, so starting a new one overwrites the handle of any earlier
        /// one. The field is null once the request's handler has run or it was stopped.
        /// LoginIfNeeded and StageStart never store their coroutines here.
        /// </summary>
        Coroutine currentCoroutine = null;

        /// <summary>
        /// There are three paths. If the user is already logged in, the callback runs at once. If
        /// an access token is stored, a login is sent. Otherwise a new user is created. On a
        /// failure only a log line is written and the callback is skipped, yet the coroutine still
        /// ends, so a caller yielding on it resumes with no sign of failure.
        /// </summary>
        public IEnumerator LoginIfNeeded(Action callback = null)
        {
            Debug.Log("Testing Login");
            if (NetworkMaster.Instance.IsLogin)
            {
                Debug.LogFormat("No need to create new user!\n{0}\n{1}\n{2}",
                    NetworkMaster.Instance.LoginData.UserName,
                    NetworkMaster.Instance.LoginData.UserId, NetworkMaster.Instance.LoginData.ConsumerKey);
                callback.SafeCall();
                yield break;
            }

            if (NetworkMaster.Instance.LoginData.ExistAccessToken)
            {
                yield return(StartCoroutine(NetworkMaster.Instance.Login(() =>
                    {
                        Debug.Log("Login succeeded");
                        callback.SafeCall();
                    }, () =>
                    {
                        Debug.Log("Login failed");
                    })));
            }
            else
            {
                Future<CreateUserResponseInfo> future = NetworkMaster.Instance.CreateUser();
                // As on login failure, a failed create-user request does not invoke the callback.
                yield return(StartCoroutine(future.CoComplete((Result<CreateUserResponseInfo> result) =>
                    {
                        if (!result.Success)
                        {
                            Debug.Log("Create new user failed");
                            return;
                        }
                        Debug.LogFormat("Create new user: id={0}", result.Result.id);
                        callback.SafeCall();
                    })));
            }
        }

        public IEnumerator Pair(DeckInfo selfDeck, PairResult onSuccess, Action onFailed, Action<ErrorCode> onAPIError)
        {
            Debug.Log("Beginning pairing...");

            var param = new PairingParameter
            {
                cs = GetSelfCaptains(selfDeck),
                formationId = selfDeck.defaultFormationId,
                deckName = selfDeck.name
            };

            // PairingRequest only starts the request and returns. This coroutine therefore ends
            // one frame after the call, not when pairing completes, and the result arrives later
            // through onSuccess, onFailed or onAPIError.
            yield return null;
            PairingRequest(param, onSuccess, onFailed, onAPIError);
        }

        void PairingRequest(PairingParameter param, PairResult onSuccess, Action onFailed, Action<ErrorCode> onAPIError)
        {
            // Captured by the completion lambda and handed on to PairingAccept; they stay 0 unless
            // the request succeeds.
            long battleId = 0;
            int randomSeed = 0;
            Future<BattlePairingRequestResponseInfo> future = NetworkMaster.Instance.BattleRestManager.BattlePairingRequest(
                                                                  new BattlePairingRequestSelfInfo(param.cs, param.formationId, param.deckName));
            currentCoroutine = StartCoroutine(future.CoComplete((Result<BattlePairingRequestResponseInfo> result1) =>
            {
                Debug.LogFormat("BattlePairingRequest complete {0}", result1.Success);
                // Cleared first because this coroutine is finishing; PairingAccept then stores its
                // own coroutine in the field.
                currentCoroutine = null;
                if (result1.Success)
                {
                    battleId = result1.Result.battleId;
                    randomSeed = result1.Result.seed;
                    PairingAccept(battleId, randomSeed, onSuccess, onFailed, onAPIError);
                }
                else
                {
                    // ErrorHandling gets a handler that forwards the error code to onAPIError,
                    // with onFailed as its second handler.
                    result1.ErrorHandling((ErrorCode errorCode) =>
                    {
                        onAPIError.SafeCall(errorCode);
                    }, onFailed);
                }
            }));
        }

        /// <summary>
        /// Sends the accept for a battle found either by pairing or by joining a room code. On
        /// success it converts the opponent data and delivers it together with the battle id and
        /// seed it was given.
        /// </summary>
        void PairingAccept(long battleId, int randomSeed, PairResult onSuccess, Action onFailed, Action<ErrorCode> onAPIError = null)
        {
            bool playerIsLeft = false;
            string opponentName = string.Empty;
            int opponentRate = 0;
            List<BattleCaptainInfo> opponentCaptainInfos = new List<BattleCaptainInfo>();
            // Color keys are compared with UnitColorEqualityComparer.
            Dictionary<UnitColor, SquareLoc> opponentInitPlacements = new Dictionary<UnitColor, SquareLoc>(new UnitColorEqualityComparer());

            Future<BattlePairingAcceptResponseInfo> future = NetworkMaster.Instance.BattleRestManager.BattlePairingAccept(battleId);
            currentCoroutine = StartCoroutine(future.CoComplete((Result<BattlePairingAcceptResponseInfo> result) =>
            {
                Debug.LogFormat("BattlePairingAccept complete {0}", result.Success);
                currentCoroutine = null;
                if (result.Success)
                {
                    playerIsLeft = result.Result.firstFlg;
                    opponentName = result.Result.battlePairingOpponentInfo.userName;
                    opponentRate = result.Result.battlePairingOpponentInfo.rate;
                    List<CaptainColorOpponentInfo> opponentCaptainInfo = result.Result.battlePairingOpponentInfo.captains;
                    // Each opponent captain is added to the list, then its start square is looked
                    // up by the opponent's formationId and the captain's layoutOrder. For example,
                    // formation 3 with layoutOrder 2 gives a position whose x and y become the
                    // SquareLoc stored under that captain's color.
                    for (int i = 0; i < opponentCaptainInfo.Count; i++)
                    {
                        var captainColorOpInfo = opponentCaptainInfo[i];
                        var battleCaptainInfo = new BattleCaptainInfo(captainColorOpInfo.cardId,
                                                (UnitColor)captainColorOpInfo.color,
                                                captainColorOpInfo.exp);
                        opponentCaptainInfos.Add(battleCaptainInfo);
                        Option<FormationPositionData> position = BaseStorage<FormationPositionStorage, FormationPositionData>.Instance
                                .GetDataByFormationIdAndOrder(result.Result.battlePairingOpponentInfo.formationId, captainColorOpInfo.layoutOrder);
                        if (position.IsDefined)
                        {
                            // Add throws if the comparer finds this color already present, so the
                            // opponent's captain colors must be distinct.
                            opponentInitPlacements.Add((UnitColor)captainColorOpInfo.color,
                                                       new SquareLoc(position.Value.x, position.Value.y));
                        }
                        else
                        {
                            // The captain stays in opponentCaptainInfos but gets no placement, so
                            // the dictionary can hold fewer entries than the list.
                            Debug.LogError("The FormationPosition of a captain is not defined!");
                        }
                    }

                    // Called with Invoke rather than SafeCall, so a null onSuccess throws a
                    // NullReferenceException here.
                    onSuccess.Invoke(battleId, randomSeed, playerIsLeft, opponentName, opponentRate, opponentCaptainInfos, opponentInitPlacements);
                }
                else
                {
                    result.ErrorHandling(errorCode =>
                    {
                        if (onAPIError != null)
                        {
                            onAPIError.SafeCall(errorCode);
                        }
                        else
                        {
                            // The JoinCode path never passes onAPIError, so its errors take this
                            // default. NetworkMaster handles the code, and its callback closes the
                            // loading screen and then runs onFailed.
                            NetworkMaster.Instance.OnAPIError(errorCode, () =>
                            {
                                OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.CompleteAndCloseLoading();
                                onFailed.SafeCall();
                            });
                        }
                    } , onFailed);
                }
            }));

        }

        /// <summary>
        /// The callback runs whether or not the cancel request succeeded.
        /// </summary>
        void PairingCancel(Action callback)
        {
            Future<BattlePairingCancelResponseInfo> future = NetworkMaster.Instance.BattleRestManager.BattlePairingCancel();
            currentCoroutine = StartCoroutine(future.CoComplete((Result<BattlePairingCancelResponseInfo> result) =>
            {
                Debug.LogFormat("BattlePairingCancel complete {0}", result.Success);
                currentCoroutine = null;
                callback.SafeCall();
            }));
        }

        public IEnumerator CreateCode(Action<string> onCreateRoom, Action onFailed)
        {
            // CreateCodeRequest waits for the server's response before it ends, so a caller
            // yielding on this coroutine can read the room code once the yield resumes.
            yield return StartCoroutine(CreateCodeRequest(
                roomCode =>
                {
                    onCreateRoom.SafeCall(roomCode);
                },
                onFailed));
        }

        IEnumerator CreateCodeRequest(Action<string> onCreateRoom, Action onFailed)
        {
            Future<CreateCodeResponseInfo> future = NetworkMaster.Instance.BattleRestManager.CreateCode();
            currentCoroutine = StartCoroutine(future.CoComplete((Result<CreateCodeResponseInfo> result) =>
            {
                Debug.LogFormat("CreateCode complate {0}", result.Success);
                currentCoroutine = null;
                if (result.Success)
                {
                    var roomCode = result.Result.roomCode;
                    onCreateRoom.SafeCall(roomCode);
                }
                else
                {
                    result.ErrorHandling(errorCode =>
                    {
                        NetworkMaster.Instance.OnAPIError(errorCode, () =>
                        {
                            OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.CompleteAndCloseLoading();
                            onFailed.SafeCall();
                        });
                    } , onFailed);
                }
            }));
            // Waiting on the stored request coroutine is what makes CreateCode, and any caller
            // yielding on it, resume only after the response has been handled. Pair does not wait
            // this way.
            yield return currentCoroutine;
        }

        public void JoinCode(DeckInfo selfDeck, string roomCode, PairResult onSuccess, Action onFailed)
        {
            List<CaptainColorSelfInfo> cs = GetSelfCaptains(selfDeck);
            // Unlike pairing, the join request carries the captains and default formation id but
            // no deck name.
            JoinCodeRequest(roomCode, cs, selfDeck.defaultFormationId, onSuccess, onFailed);
        }

        void JoinCodeRequest(string roomCode, List<CaptainColorSelfInfo> captains, long formationId, PairResult onSuccess, Action onFailed)
        {
            Future<JoinCodeResponseInfo> future = NetworkMaster.Instance.BattleRestManager.JoinCode(roomCode, captains, formationId);
            currentCoroutine = StartCoroutine(future.CoComplete((Result<JoinCodeResponseInfo> result) =>
            {
                Debug.LogFormat("JoinCode complate {0}", result.Success);
                currentCoroutine = null;
                if (result.Success)
                {
                    long battleId = result.Result.battleId;
                    int randomSeed = result.Result.seed;
                    // Enters the same accept step as league pairing but with no onAPIError, so API
                    // errors during accept go to NetworkMaster's default handling.
                    PairingAccept(battleId, randomSeed, onSuccess, onFailed);
                }
                else
                {
                    result.ErrorHandling(errorCode =>
                    {
                        NetworkMaster.Instance.OnAPIError(errorCode,
                                                          () =>
                        {
                            OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.CompleteAndCloseLoading();
                            onFailed.SafeCall();
                        });
                    } , onFailed);
                }
            }));
        }

        /// <summary>
        /// Stops any request still in flight, then always sends a leave request; onSuccess runs once it completes.
        /// </summary>
        public void LeaveRoomRequest(string roomCode, Action onSuccess)
        {
            Future<LeaveCodeResponseInfo> future = NetworkMaster.Instance.BattleRestManager.LeaveCode(roomCode);
            if (currentCoroutine != null)
            {
                StopCoroutine(currentCoroutine);
            }
            currentCoroutine = StartCoroutine(future.CoComplete((Result<LeaveCodeResponseInfo> result) =>
            {
                currentCoroutine = null;
                // The result is not checked, so onSuccess also runs when the leave request fails.
                onSuccess.SafeCall();
            }));
        }

        /// <summary>
        /// Not stored in currentCoroutine, so StopMultiRequest cannot stop it. A failure only
        /// closes the loading screen and runs onFailed, with no error-code handling. onSuccess is
        /// called with Invoke and must be non-null.
        /// </summary>
        public IEnumerator StageStart(long stageId, DeckInfo selfDeck, StageStartResult onSuccess, Action onFailed)
        {
            Debug.Log("Stage start...");
            List<CaptainColorSelfInfo> cs = GetSelfCaptains(selfDeck);

            Future<StageStartResponseInfo> future = NetworkMaster.Instance.QuestManager.StageStart(stageId, cs);
            yield return StartCoroutine(future.CoComplete((Result<StageStartResponseInfo> result) =>
            {
                Debug.LogFormat("StageStart complete {0}", result.Success);
                if (result.Success)
                {
                    onSuccess.Invoke(result.Result.statusId);
                }
                else
                {
                    OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.CompleteAndCloseLoading();
                    onFailed.SafeCall();
                }
            }));
        }

        /// <summary>
        /// Builds one entry per deck card, in deck order, from the card's color, its owned card id
        /// and the layout order that color has in the deck's formation. The dictionary indexer
        /// throws KeyNotFoundException when a card's color has no formation position, so every card
        /// color must be present there.
        /// </summary>
        static List<CaptainColorSelfInfo> GetSelfCaptains(DeckInfo selfDeck)
        {
            Dictionary<int, FormationPositionData> formationPositionDict = selfDeck.GetFormationPositionData();
            List<CaptainColorSelfInfo> cs = new List<CaptainColorSelfInfo>();
            for (int i = 0; i < selfDeck.cards.Count; i++)
            {
                DeckCardInfo card = selfDeck.cards[i];
                cs.Add(new CaptainColorSelfInfo(card.color, card.ownedCardId, formationPositionDict[card.color].layoutOrder));
            }
            return cs;
        }

        /// <summary>
        /// Stopping the tracked coroutine first means the interrupted request's completion handler
        /// never runs, and its callbacks are dropped. The pairing cancel is then sent even when
        /// nothing was running.
        /// </summary>
        public void StopMultiRequest(Action callback = null)
        {
            Debug.Log("stop multi request...");
            if(currentCoroutine != null)
            {
                StopCoroutine(currentCoroutine);
                currentCoroutine = null;
            }

            PairingCancel(callback);
        }

        /// <summary>
        /// Room counterpart of StopMultiRequest: leaving the room also stops whatever request is
        /// tracked.
        /// </summary>
        public void StopCodeRequest(string roomCode, Action callback = null)
        {
            LeaveRoomRequest(roomCode, callback);
        }
    }
}
