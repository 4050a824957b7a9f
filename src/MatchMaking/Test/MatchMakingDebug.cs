/*
 * Debug entry point that, on Start, loads the singleton scene, initialises scene transitions and
 * networking, logs in if needed and refreshes the owned-card and deck caches. It then starts
 * either an AI stage battle or an online league pairing and swaps into the Battle scene. The AI
 * path builds the opponent from inspector settings. The league path fills the argument from the
 * pairing result and derives the AI parameter and turn time from league data. Failures only write
 * to the error log.
 */
using Belretec.Battle;
using Belretec.Common;
using Belretec.MatchMaking.Test;
using Belretec.Network;
using Belretec.Network.API.Models;
using APIResponses = Belretec.Network.API.Models.Responses;
using UnityEngine;
using Belretec.Common.Storage;
using Elrezo;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using System.Linq;

namespace Belretec.MatchMaking.Test {

/// <summary>
/// 対戦依頼テスト
/// </summary>
public class MatchMakingDebug : MonoBehaviour
{
    //-------------------------------------------
    // fields
    //-------------------------------------------
    public bool isAIBattle;
    /// <summary>
    /// Read only in the AI path; when set, random captains replace aiCaptains.
    /// </summary>
    public bool randomEnemyDeck;
    /// <summary>
    /// Read only in the AI path; zero or negative falls back to 15.
    /// </summary>
    public int turnTime;
    /// <summary>
    /// Read only in the AI path; the league path takes the side from the pairing result instead.
    /// </summary>
    public bool playerIsLeft;
    public StartCaptainPick selfCaptains;
    public StartCaptainPick aiCaptains;
    public InitFormation aiInitFormation;
    /// <summary>
    /// Read only in the AI path and passed straight into the scene argument.
    /// </summary>
    public int aiParameterId;
    //-------------------------------------------
    // MonoBehaviour
    //-------------------------------------------
    private void Start() {
        StartCoroutine(LoadBattle());
    }

    //-------------------------------------------
    // methods
    //-------------------------------------------
    private System.Collections.IEnumerator LoadBattle() {
        // Must finish before the Instance accesses below, which rely on the singleton scene being
        // loaded.
        yield return SceneTransitionManager.LoadIndependentSingletonMonoBehavioursSceneAndWait();
        SceneTransitionManager.Instance.Init(ScenePath.BattleDebug);
        NetworkMaster.Instance.Init();

        // Login is awaited first so the cache refresh requests run after it, one after the other.
        yield return StartCoroutine(MatchMakingNetworkController.GetInstance(gameObject.scene).LoginIfNeeded(null));
        // OwnedとDecksのキャッシュ(デバッグのほうが先に行われてないケースがある)
        yield return StartCoroutine(NetworkMaster.Instance.MultiManager.WrappedSequentialCR(
            Common.Cache.OwnedCardsCache.Instance.UpdateCacheRequest(),
            Common.Cache.DecksCache.Instance.UpdateCacheRequest()
            ));

        // The deck built from the inspector captain pick is used by both battle paths.
        var selfDeck = selfCaptains.GetAsDeck();

        if (isAIBattle) {
            var arg = new BattleSceneArgumentSingle {
                battleType = BattleType.Stage,
                selfDeck = selfDeck,
                decideButtonEnabled = true,
                stageId = 0,
                aiParameterId = aiParameterId
            };

            // For example, turnTime 0 gives 15 and turnTime 20 stays 20.
            arg.turnTime = turnTime > 0 ? turnTime : 15;

            // The stage start uses stage 0; only its success callback fills the opponent fields
            // and the returned status id before moving on, while failure just logs.
            yield return StartCoroutine(MatchMakingNetworkController.GetInstance(gameObject.scene).StageStart(arg.stageId, arg.selfDeck, (statusId) => {
                arg.playerIsLeft = this.playerIsLeft;
                arg.opponentName = "CPU";

                var captains = randomEnemyDeck ? StartCaptainPick.GetRandom() : aiCaptains.GetCardIDs();

                // Each key/value entry becomes one BattleCaptainInfo, with the value passed first
                // and the key second.
                arg.opponentCaptainInfos = captains
                    .Select(p => new BattleCaptainInfo(p.Value, p.Key, 0L)).ToList();

                arg.opponentInitPlacements = aiInitFormation.Get();

                arg.statusId = statusId;

                OnSuccess(arg);
            }, OnFailed));
        } else {
            var arg = new BattleSceneArgumentMulti {
                battleType = BattleType.League,
                selfDeck = selfDeck,
                decideButtonEnabled = true
            };

            // The pairing callback delivers all opponent data at once; OnAPIError is wired only on
            // this path.
            yield return StartCoroutine(MatchMakingNetworkController.GetInstance(gameObject.scene).Pair(arg.selfDeck, (battleId, randomSeed, playerIsLeft, opponentName, opponentRate, opponentCaptainInfos, opponentInitPlacements) => {
                arg.playerIsLeft = playerIsLeft;
                arg.opponentName = opponentName;
                arg.opponentCaptainInfos = opponentCaptainInfos;
                arg.opponentInitPlacements = opponentInitPlacements;
                arg.battleId = battleId;
                arg.opponentRate = opponentRate;
                arg.randomSeed = randomSeed;

                var leagueDataOpt = LeagueStorage.Instance.GetLeagueDataOpt(opponentRate);
                // If no league data matches the opponent's rate, the AI parameter becomes -1.
                arg.aiParameterId = leagueDataOpt.Map(a => a.aiParameterId).GetOrElse(-1);

                int turnTimeFromBattle = leagueDataOpt.Map((a) => a.turnTime).GetOrElse(15);
                // Uses the player's own cached rate; a missing cache entry or unmatched league
                // gives 15.
                int turnTimeFromPlayer =
                    Common.Cache.UserInfoCache.Instance.SafeGet()
                        .FlatMap(info => LeagueStorage.Instance.GetLeagueDataOpt(info.userInfo.rate))
                    .Map(leagueData => leagueData.turnTime).GetOrElse(15);
                // The shorter limit wins; for example, 20 from the opponent's league and 15 from
                // the player's gives 15.
                arg.turnTime = Mathf.Min(turnTimeFromBattle, turnTimeFromPlayer);

                OnSuccess(arg);
            }, OnFailed, OnAPIError));
        }
    }

    private void OnSuccess(BattleSceneArgument nextSceneArg) {
        var sceneManager = SceneTransitionManager.Instance;
        // Runs at swap time: it leaves twin mode first, then tells the BattleStarter found in the
        // loaded scenes to finish loading.
        System.Action swapEvent = () => {
            SceneTransitionManager.Instance.ExitTwinMode();
            FindObjectOfType<BattleStarter>().PostLoad();
        };

        // Both paths end here; the Battle scene is prepared behind a loading fade screen and
        // swapped in with the filled argument.
        sceneManager.TwinPrepareAndSwapScene(ScenePath.Battle, Common.UI.SceneTransition.NowLoadingFadeScreen.OpenNowLoadingScreen(true), nextSceneArg, null, swapEvent);
    }

    /// <summary>
    /// デバッグ用エラー出力
    /// </summary>
    private void OnFailed() {
        Debug.LogError("Failed!");
    }

    /// <summary>
    /// デバッグ用エラー出力
    /// </summary>
    private void OnAPIError(ErrorCode errorCode) {
        // The error code is appended to the message so API errors can be told apart from generic
        // failures.
        Debug.LogError("Failed! :" + errorCode);
    }
} // class end

} // namespace end
