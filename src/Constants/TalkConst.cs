/*
 * Groups Situation values into fixed sets by context: title, battle, battle result, island and
 * emotion. Callers can check which situations apply to a screen. Each set is exposed as a
 * read-only collection, except the combined battle set, which is rebuilt on each read.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Belretec.Common.Enum;

namespace Belretec.Constants
{
    public static class TalkConst
    {
        /// <summary>
        /// Wrapping in ReadOnlyCollection makes Add, Remove and Clear through ICollection throw
        /// NotSupportedException, so the shared set cannot be changed.
        /// </summary>
        public static readonly ICollection<Situation> TitleSituations = new ReadOnlyCollection<Situation>(new List<Situation>
        {
            Situation.Title,
        });

        /// <summary>
        /// Seventeen situations. The last four (win, lose, draw, level-up) are also the whole of
        /// BattleResultSituations.
        /// </summary>
        public static readonly ICollection<Situation> BattleSituations = new ReadOnlyCollection<Situation>(new List<Situation>
        {
            Situation.BattleAttack,
            Situation.BattleEnemyDefeated,
            Situation.BattleActiveSkill,
            Situation.BattlePassiveSkill,
            Situation.BattleSmallDamage,
            Situation.BattleBigDamage,
            Situation.BattleDeath,
            Situation.BattleLinePush,
            Situation.BattleLinePushed,
            Situation.BattleTurnStart,
            Situation.BattleTurnEnd,
            Situation.BattleStart,
            Situation.BattleBoss,
            Situation.BattleWin,
            Situation.BattleLose,
            Situation.BattleDraw,
            Situation.BattleLevelUp,
        });

        public static readonly ICollection<Situation> BattleResultSituations = new ReadOnlyCollection<Situation>(new List<Situation>
        {
            Situation.BattleWin,
            Situation.BattleLose,
            Situation.BattleDraw,
            Situation.BattleLevelUp,
        });

        /// <summary>
        /// Returns a new mutable List on each read. Because the four result situations already
        /// appear in BattleSituations, the list has 17 + 4 = 21 items, with those four present
        /// twice.
        /// </summary>
        public static ICollection<Situation> BattleAndResultSituations
        {
            get
            {
                return BattleSituations.Concat(BattleResultSituations).ToList();
            }
        }

        /// <summary>
        /// EmotionSurprised and EmotionQuestion also belong to EmotionSituations, so one value can
        /// be in more than one set.
        /// </summary>
        public static readonly ICollection<Situation> IslandSituations = new ReadOnlyCollection<Situation>(new List<Situation>
        {
            Situation.IslandTapped,
            Situation.EmotionSurprised,
            Situation.EmotionQuestion,
        });

        /// <summary>
        /// Twelve emotion situations.
        /// </summary>
        public static readonly ICollection<Situation> EmotionSituations = new ReadOnlyCollection<Situation>(new List<Situation>
        {
            Situation.EmotionAngry,
            Situation.EmotionSad,
            Situation.EmotionBackChanneling,
            Situation.EmotionBlushed,
            Situation.EmotionHasty,
            Situation.EmotionSurprised,
            Situation.EmotionResponse,
            Situation.EmotionHappy,
            Situation.EmotionAfraid,
            Situation.EmotionHate,
            Situation.EmotionQuestion,
            Situation.EmotionLaugh,
        });
    }
}
