/*
 * Records one attack in a battle for analytics: the turn, the attacking captain, and front
 * distances for the attacker and for each soldier and captain it struck. The parameterless
 * constructor leaves every field at its default value, and the full constructor stores the given
 * lists by reference.
 */
using System.Collections.Generic;
using System.Text;
using Belretec.Common.Enum;

namespace Belretec.Network.API.Models
{
    [InfoType("AnalyticsAttackInfo")]
    public class AnalyticsAttackInfo : AnalyticsInfo
    {
        public int turn;
        public AnalyticsCaptainInfo captain;
        public int attackerFrontDistance;
        public List<int> struckSoldiersFrontDistance;
        public List<int> struckCaptainsFrontDistance;

        public AnalyticsAttackInfo()
        {
        }

        public AnalyticsAttackInfo(int turn, AnalyticsCaptainInfo captain, int attackerFrontDistance, List<int> struckSoldiersFrontDistance, List<int> struckCaptainsFrontDistance)
        {
            this.turn = turn;
            this.captain = captain;
            this.attackerFrontDistance = attackerFrontDistance;
            this.struckSoldiersFrontDistance = struckSoldiersFrontDistance;
            this.struckCaptainsFrontDistance = struckCaptainsFrontDistance;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            // A null captain appends nothing after its label; a non-null one expands through
            // AnalyticsCaptainInfo.ToString.
            builder.Append("AnalyticsAttackInfo")
                    .Append(" (")
                        .Append(" turn: ").Append(turn)
                        .Append(", captain: ").Append(captain)
                        .Append(", attackerFrontDistance: ").Append(attackerFrontDistance)
                        .Append(", struckSoldiersFrontDistance: ").Append(struckSoldiersFrontDistance)
                        .Append(", struckCaptainsFrontDistance: ").Append(struckCaptainsFrontDistance)
                    .Append(")");
            return builder.ToString();
        }

    }
}
