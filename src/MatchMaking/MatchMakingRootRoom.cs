/*
 * Prepares and fills the battle argument for a room-code match. CreateRoom asks the server for a
 * new code, shows it on the waiting screen and joins that room itself. JoinRoom instead waits for
 * the player to confirm a typed code. Both paths end in FillArgs, which joins through the network
 * controller and copies the opponent data into the argument.
 */
using System;
using System.Collections;
using Belretec.Battle;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Network;
using Belretec.Network.API.Models.Responses;
using UnityEngine;

namespace Belretec.MatchMaking
{
    public class MatchMakingRootRoom : SingletonMonoBehaviour<MatchMakingRootRoom>, IAutoCreate
    {
        public BattleSceneArgumentMulti GetArgPre()
        {
            BattleSceneArgumentMulti arg = new BattleSceneArgumentMulti();
            arg.battleType = BattleType.Room;
            DecksCache decksCache = BaseCache<DecksCache, AllDecksResponseInfo>.Instance;
			arg.selfDeck = decksCache.GetById(Network.API.Models.DeckInfo.LatestDeckId).Value;
            arg.decideButtonEnabled = true;
            return arg;
        }

        public IEnumerator CreateRoom(BattleSceneArgumentMulti arg, MatchMakeWaitingScreen screen,
                                      Action onSuccess = null, Action onFailed = null)
        {
            string roomCode = null;
            // Set by the failure callback so that CreateRoom stops instead of joining while
            // roomCode is still null.
            bool createCodeFailed = false;

            yield return StartCoroutine(MatchMakingNetworkController.GetInstance(this.gameObject.scene).CreateCode(code =>
            {
                roomCode = code;
            }, () =>
            {
                createCodeFailed = true;
                onFailed.SafeCall();
            }));

            if (createCodeFailed)
            {
                yield break;
            }
            if (screen != null)
            {
                screen.SetRoomCodeText(roomCode);
            }
            FillArgs(arg, roomCode, onSuccess, onFailed);
        }

        public IEnumerator JoinRoom(BattleSceneArgumentMulti arg, MatchMakeWaitingScreen screen,
                                    Action onSuccess = null, Action onFailed = null)
        {
            if (screen != null)
            {
                // The join happens only when the screen's OK action fires. With a null screen
                // nothing is joined, and the coroutine just ends after one frame.
                screen.OkAction = () =>
                    {
                        string roomCode = screen.GetRoomCodeForJoinRoom();
                        FillArgs(arg, roomCode, onSuccess, onFailed);
                    };
            }
            yield return null;
        }

        void FillArgs(BattleSceneArgumentMulti arg, string roomCode, Action onSuccess = null, Action onFailed = null)
        {
            MatchMakingNetworkController.GetInstance(this.gameObject.scene).JoinCode(arg.selfDeck, roomCode, (battleId, randomSeed, playerIsLeft,
                opponentName, opponentRate, opponentCaptainInfos, opponentInitPlacements) =>
                {
                    arg.playerIsLeft = playerIsLeft;
                    arg.opponentName = opponentName;
                    arg.opponentCaptainInfos = opponentCaptainInfos;
                    arg.opponentInitPlacements = opponentInitPlacements;
                    arg.battleId = battleId;
                    arg.opponentRate = opponentRate;
                    arg.randomSeed = randomSeed;

                    // The turn time is the fixed setting for the room battle type, or 15 if there
                    // is none, rather than being based on player rates as in league matches.
                    // aiParameterId is left unset here.
                    var decidedTurnTime2 = BaseStorage<SpecificTurnTimeStorage, SpecificTurnTimeData>.Instance
						.GetDataByBattleType(BattleType.Room).Map(a => a.turnTime).GetOrElse(15);
                  arg.turnTime = decidedTurnTime2;

                  onSuccess.SafeCall();
                }, onFailed);
        }
    }
}
