/*
 * Test behaviour that builds a talk search for a fixed set of card ids and battle situations when
 * it starts, and logs how long the search took. It plays a random matching voice whenever
 * PlayRandomVoice is called.
 */
using System.Collections.Generic;
using System.Linq;
using Belretec;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.Storage;
using UnityEngine;

namespace Belretec.Common.Test
{
    public class TalkTest : MonoBehaviour
    {
        private TalkSearchResult talkSearchResult;

        List<long> playerCardIds = new List<long>();
        List<long> enemyCardIds = new List<long>();
        List<Situation> situations = new List<Situation>();

        void Start()
        {
            // The same five ids fill both sides, so the id list passed to the search holds each id
            // twice.
            playerCardIds.Add(11);
            playerCardIds.Add(21);
            playerCardIds.Add(31);
            playerCardIds.Add(41);
            playerCardIds.Add(51);
            enemyCardIds.Add(11);
            enemyCardIds.Add(21);
            enemyCardIds.Add(31);
            enemyCardIds.Add(41);
            enemyCardIds.Add(51);
            situations.Add(Situation.BattleActiveSkill);
            situations.Add(Situation.BattleAttack);
            situations.Add(Situation.BattleBigDamage);
            situations.Add(Situation.BattleBoss);
            situations.Add(Situation.BattleDraw);
            situations.Add(Situation.BattleDeath);
            situations.Add(Situation.BattleEnemyDefeated);
            situations.Add(Situation.BattleLinePush);
            situations.Add(Situation.BattleLose);
            situations.Add(Situation.BattlePassiveSkill);
            situations.Add(Situation.BattleSmallDamage);
            situations.Add(Situation.BattleStart);
            situations.Add(Situation.BattleWin);
            var time = Time.realtimeSinceStartup;
            // The timestamps around this call measure the search in real seconds and are printed
            // as start, end and elapsed.
            talkSearchResult = TalkStorage.Search(playerCardIds.Concat(enemyCardIds).ToList(), situations, null);
            var time2 = Time.realtimeSinceStartup;
            Debug.LogWarning("##" + time + " - " + time2 + " : " + (time2 - time));
        }

        //キャプテンの台詞を再生する (ボタンで呼び出される) 
        public void PlayRandomVoice()
        {
            // The int overload excludes the maximum, so team is 1 or 2 with equal odds.
            var team = Random.Range(1, 3);
            var cardId = team == 1
                ? GetRandom(playerCardIds) //先行:プレイヤー 
                : GetRandom(enemyCardIds); //後攻:エネミー 

            var situation = GetRandom(situations);
            var situationId = (int) situation;
            // Requires SituationStorage and CardStorage entries for the drawn situation and card.
            var detail = "situation:" + SituationStorage.Instance.GetDataById(situationId).Get().note +
                         " card:" + CardStorage.Instance.GetDataById(cardId).Get().file;
            var talks = talkSearchResult.GetDataListByCardId(cardId, situation);
            if (talks.Count == 0)
            {
                Debug.Log("talk voice data don't exist (" + detail + ")");
                return;
            }

            // Picks uniformly and ignores each talk's ratio, unlike CaptainVoice.ChooseVoice.
            var talk = GetRandom(talks);
            ISoundPlayableExtension.Play(talk.Sound);
            Debug.Log("play voice: {0} : {1} ({2})".Fmt(talk.Sound.CueSheet, talk.Sound.CueName, detail));
        }

        private T GetRandom<T>(List<T> list)
        {
            // Returns any index from 0 to Count - 1. The list must not be empty, which the
            // talks.Count check ensures for talks.
            return list[Random.Range(0, list.Count)];
        }
    }
}
