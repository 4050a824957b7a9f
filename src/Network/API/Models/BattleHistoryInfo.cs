/*
 * Records one finished battle from the player's side: when it happened, its type and result, each
 * side's rate and card list, and the opponent's id and name. The cards are BattleHistoryCardInfo
 * entries, so rarity and limit-break values for either side come from those entries.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Belretec.Network.API.Models
{
    [InfoType("BattleHistoryInfo")]
    public class BattleHistoryInfo : InfoBase
    {
        public DateTime date;
        public int battleType;
        public int result;
        public int selfRate;
        public List<BattleHistoryCardInfo> selfCards;
        public long enemyUserId;
        public string enemyName;
        public int enemyRate;
        public List<BattleHistoryCardInfo> enemyCards;

        public BattleHistoryInfo() {}

        public BattleHistoryInfo(
            DateTime date,
            int battleType,
            int result,
            int selfRate,
            List<BattleHistoryCardInfo> selfCards,
            long enemyUserId,
            string enemyName,
            int enemyRate,
            List<BattleHistoryCardInfo> enemyCards
        ){
            this.date = date;
            this.battleType = battleType;
            this.result = result;
            this.selfRate = selfRate;
            this.selfCards = selfCards;
            this.enemyUserId = enemyUserId;
            this.enemyName = enemyName;
            this.enemyRate = enemyRate;
            this.enemyCards = enemyCards;

        }

        /// <summary>
        /// The card lists print through List's own ToString, which yields the list type name rather
        /// than the cards. The date is formatted with the current culture.
        /// </summary>
        public override string ToString()
        {
            return "BattleHistoryInfo ( "
                + "date: " + date + ", "
                + "battleType: " + battleType + ", "
                + "result: " + result + ", "
                + "selfRate: " + selfRate + ", "
                + "selfCards: " + selfCards + ", "
                + "enemyUserId: " + enemyUserId + ", "
                + "enemyName: " + enemyName + ", "
                + "enemyRate: " + enemyRate + ", "
                + "enemyCards: " + enemyCards + ")";
        }
    }
}
