/*
 * Prepares the argument for a single-player stage battle in two steps. GetArgPre creates it with
 * the Stage battle type, the player's deck looked up by DeckInfo.LatestDeckId and the decide
 * button enabled. LoadBattle then fills in the stage data and runs the network StageStart request
 * with that deck. Only after the server accepts does the callback add the opponent's name,
 * captains, formation and the returned status id. So selfDeck must be set before LoadBattle, and
 * the opponent fields stay unset when the request fails.
 */
using Belretec.Battle;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Elrezo;
using UnityEngine;

namespace Belretec.MatchMaking
{
    public class MatchMakingRootSingle : SingletonMonoBehaviour<MatchMakingRootSingle>, IAutoCreate
    {
        public BattleSceneArgumentSingle GetArgPre()
        {
            var ret = new BattleSceneArgumentSingle();
            ret.battleType = BattleType.Stage;

            var decksCache = BaseCache<DecksCache, AllDecksResponseInfo>.Instance;
            ret.selfDeck = decksCache.GetById(DeckInfo.LatestDeckId).Value;
            ret.decideButtonEnabled = true;

            return ret;
        }

        public IEnumerator LoadBattle(BattleSceneArgumentSingle arg, long stageId, Action onSuccess = null, Action onFailed = null)
        {
            var stageData = StageStorage.Instance.GetDataById(stageId);
            // The opponent name is the hero main name of the stage's thumbnail card; if the stage,
            // the card or its hero data is missing, the chain yields None and the name falls back
            // to "CPU".
            var opponentName = stageData.FlatMap(stage =>
            {
                return CardStorage.Instance.GetDataById(stage.thumbnailCardId).FlatMap(card =>
                {
                    return card.HeroData.Map(hero => hero.mainName);
                });
            }).GetOrElse("CPU");

            arg.stageId = stageId;
            // When the stage id is not found, turn time and AI parameter id are both set to -1.
            arg.turnTime = stageData.Map(stage => stage.turnTime).GetOrElse(-1);
            arg.aiParameterId = stageData.Map(stage => stage.aiParameterId).GetOrElse(-1L);

            // The stage and deck are sent before any enemy data is read; onFailed goes straight to
            // StageStart, and onSuccess runs only after every opponent field on arg has been
            // written.
            yield return StartCoroutine(MatchMakingNetworkController.GetInstance(gameObject.scene).StageStart(arg.stageId, arg.selfDeck, statusId => {
                // Stage battles always place the player on the left.
                const bool isPlayerLeft = true;

                // 敵情報を取得
                var enemyDeckOpts = GetEnemyDeckOpts(arg.stageId);

                arg.playerIsLeft = isPlayerLeft;
                arg.opponentName = opponentName;
                // Captains and formation are both built from the same color-ordered list returned
                // by GetEnemyDeckOpts.
                arg.opponentCaptainInfos = LoadEnemyData(enemyDeckOpts);
                arg.opponentInitPlacements = LoadEnemyFormation(enemyDeckOpts);
                arg.statusId = statusId;

                onSuccess.SafeCall();
            }, onFailed));
        }

        /// <summary>
        /// Always returns five entries in fixed color order Red, Blue, Yellow, Green, Cyan; a
        /// color with no deck gives None in its slot, not a gap.
        /// </summary>
        private List<Option<EnemyDeckData>> GetEnemyDeckOpts(long stageId)
        {
            var enemyDecks = EnemyDeckStorage.Instance.GetDataByStageId(stageId);

            var enemyDeckOpts = new List<Option<EnemyDeckData>>();
            enemyDeckOpts.Add(enemyDecks.FirstOpt(d => d.color == (int)UnitColor.Red));
            enemyDeckOpts.Add(enemyDecks.FirstOpt(d => d.color == (int)UnitColor.Blue));
            enemyDeckOpts.Add(enemyDecks.FirstOpt(d => d.color == (int)UnitColor.Yellow));
            enemyDeckOpts.Add(enemyDecks.FirstOpt(d => d.color == (int)UnitColor.Green));
            enemyDeckOpts.Add(enemyDecks.FirstOpt(d => d.color == (int)UnitColor.Cyan));

            return enemyDeckOpts;
        }

        private List<BattleCaptainInfo> LoadEnemyData(List<Option<EnemyDeckData>> deckOpts)
        {
            return deckOpts
                .Select(opt => opt.FlatMap(d => ConvertEnemyData(d)))
                .Select(opt => opt.Get()).ToList();
        }

        /// <summary>
        /// Returns None when the deck's color is not a defined UnitColor value or its enemyId has
        /// no EnemyStorage entry; otherwise the captain gets the enemy's card, the deck's color and
        /// the total experience for the enemy's level.
        /// </summary>
        private Option<BattleCaptainInfo> ConvertEnemyData(EnemyDeckData deck)
        {
            if (Enum.IsDefined(typeof(UnitColor), deck.color))
            {
                return EnemyStorage.Instance.GetDataById(deck.enemyId)
                    .Map(e =>
                    {
                        var experience = ExperienceStorage.Instance.SafeGetDataByLevel(e.lv).totalExperience;
                        return new BattleCaptainInfo(e.cardId, (UnitColor)deck.color, experience);
                    });
            }

            return new None<BattleCaptainInfo>();
        }

        /// <summary>
        /// Keys the formation by each deck's color, with its x, y square as the value; each slot
        /// was chosen by a distinct color, so no key repeats.
        /// </summary>
        private Dictionary<UnitColor, Belretec.Battle.Square.SquareLoc> LoadEnemyFormation(List<Option<EnemyDeckData>> deckOpts)
        {
            return deckOpts.Select(opt => opt.Get()).ToList().ToDictionary(
                d => (UnitColor)d.color,
                d => new Belretec.Battle.Square.SquareLoc(d.x, d.y));
        }
    }
}
