/*
 * Holds the outcome of a battle: whether it was won, the paired opponent as a
 * BattlePairingOpponentInfo, the player's captains as owned cards, and a creation time. The full
 * constructor stores the list and opponent references as given, so later changes to those objects
 * show through this one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Belretec.Network.API.Models
{
    [InfoType("BattleResultInfo")]
    public class BattleResultInfo : InfoBase
    {
        public bool victory;
        public BattlePairingOpponentInfo battlePairingOpponentInfo;
        public List<OwnedCardInfo> captains;
        public DateTime created;

        public BattleResultInfo() {}

        public BattleResultInfo(
            bool victory,
            BattlePairingOpponentInfo battlePairingOpponentInfo,
            List<OwnedCardInfo> captains,
            DateTime created
        ){
            this.victory = victory;
            this.battlePairingOpponentInfo = battlePairingOpponentInfo;
            this.captains = captains;
            this.created = created;

        }

        public override string ToString()
        {
            return "BattleResultInfo ( "
                + "victory: " + victory + ", "
                + "battlePairingOpponentInfo: " + battlePairingOpponentInfo + ", "
                + "captains: " + captains + ", "
                + "created: " + created + ")";
        }
    }
}
