/*
 * Carries what is known about a matched opponent: user id, name, rate, formation id and a list of
 * CaptainColorOpponentInfo captains, each holding a card id, exp, color, layout order and
 * limit-level rarity id. It is plain data, with a constructor that copies every argument and a
 * ToString for logs.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Belretec.Network.API.Models
{
    [InfoType("BattlePairingOpponentInfo")]
    public class BattlePairingOpponentInfo : InfoBase
    {
        public long userId;
        public string userName;
        public int rate;
        public List<CaptainColorOpponentInfo> captains;
        public long formationId;

        public BattlePairingOpponentInfo() {}

        public BattlePairingOpponentInfo(
            long userId,
            string userName,
            int rate,
            List<CaptainColorOpponentInfo> captains,
            long formationId
        ){
            this.userId = userId;
            this.userName = userName;
            this.rate = rate;
            this.captains = captains;
            this.formationId = formationId;

        }

        public override string ToString()
        {
            return "BattlePairingOpponentInfo ( "
                + "userId: " + userId + ", "
                + "userName: " + userName + ", "
                + "rate: " + rate + ", "
                + "captains: " + captains + ", "
                + "formationId: " + formationId + ")";
        }
    }
}
