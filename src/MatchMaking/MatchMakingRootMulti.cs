/*
 * Prepares the battle argument for a league match and fills it from a pairing result. GetArgPre
 * sets the league battle type and the latest deck. LoadBattle then passes that deck to the network
 * controller's Pair and copies the opponent data, battle id and seed into the same argument object
 * before running onSuccess.
 */
using System;
using System.Collections;
using UnityEngine;
using Belretec.Battle;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;


namespace Belretec.MatchMaking
{
	public class MatchMakingRootMulti : SingletonMonoBehaviour<MatchMakingRootMulti>, IAutoCreate
	{
        public BattleSceneArgumentMulti GetArgPre()
        {
            BattleSceneArgumentMulti arg = new BattleSceneArgumentMulti();
            arg.battleType = BattleType.League;
            DecksCache decksCache = BaseCache<DecksCache, AllDecksResponseInfo>.Instance;
            arg.selfDeck = decksCache.GetById(DeckInfo.LatestDeckId).Value;
            arg.decideButtonEnabled = true;
            return arg;
        }

        public IEnumerator LoadBattle(BattleSceneArgumentMulti arg, Action onSuccess = null, Action onFailed = null, Action<ErrorCode> onAPIError = null)
        {
            // This coroutine ends as soon as Pair has sent the request, so arg is complete only
            // when onSuccess runs.
            yield return StartCoroutine(MatchMakingNetworkController.GetInstance(this.gameObject.scene).Pair(arg.selfDeck, (battleId, randomSeed, playerIsLeft, 
                opponentName, opponentRate, opponentCaptainInfos, opponentInitPlacements) =>
            {
                arg.playerIsLeft = playerIsLeft;
                arg.opponentName = opponentName;
                arg.opponentCaptainInfos = opponentCaptainInfos;
                arg.opponentInitPlacements = opponentInitPlacements;
                arg.battleId = battleId;
                arg.opponentRate = opponentRate;
                arg.randomSeed = randomSeed;
                var leagueDataOpt = BaseStorage<LeagueStorage, LeagueData>.Instance.GetLeagueDataOpt(opponentRate);
                // Takes the AI parameter from the league that matches the opponent's rate, or -1
                // when no league matches.
                arg.aiParameterId = leagueDataOpt.Map(a => a.aiParameterId).GetOrElse(-1L);
                var decidedTurnTime = leagueDataOpt
						.Map(a=>a.turnTime).GetOrElse(15);
				var decidedTurnTime2 = UserInfoCache.Instance.SafeGet()
						.FlatMap(info => BaseStorage<LeagueStorage, LeagueData>.Instance.GetLeagueDataOpt(info.userInfo.rate))
						.Map(leagueData => leagueData.turnTime).GetOrElse(15);
				
				// Uses the shorter of the two leagues' turn times, each 15 when missing. For
				// example, opponent league 20 and own league 30 give 20; with no user info the
				// result is min(20, 15) = 15.
				arg.turnTime = Mathf.Min(decidedTurnTime, decidedTurnTime2);
				
                onSuccess.SafeCall();
            }, onFailed, onAPIError));
        }
	}
}
