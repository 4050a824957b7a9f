/*
 * Describes the player's own side for a pairing: the chosen captains as CaptainColorSelfInfo
 * entries, which point at owned cards by ownedCardId, together with a formation id and a deck
 * name. Fields are public and can be set directly or through the full constructor.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Belretec.Network.API.Models
{
    [InfoType("BattlePairingRequestSelfInfo")]
    public class BattlePairingRequestSelfInfo : InfoBase
    {
        public List<CaptainColorSelfInfo> captains;
        public long formationId;
        public string deckName;

        public BattlePairingRequestSelfInfo() {}

        public BattlePairingRequestSelfInfo(
            List<CaptainColorSelfInfo> captains,
            long formationId,
            string deckName
        ){
            this.captains = captains;
            this.formationId = formationId;
            this.deckName = deckName;

        }

        public override string ToString()
        {
            return "BattlePairingRequestSelfInfo ( "
                + "captains: " + captains + ", "
                + "formationId: " + formationId + ", "
                + "deckName: " + deckName + ")";
        }
    }
}
