/*
 * Records one skill use for analytics: the turn, the captain, the attacker's front distance, and
 * the front distances of each soldier and captain it struck. Its fields match AnalyticsAttackInfo
 * and AnalyticsPassiveSkillInfo, and battle records keep these in a list of their own.
 */
using System.Collections.Generic;
using System.Text;
using Belretec.Common.Enum;

namespace Belretec.Network.API.Models
{
    [InfoType("AnalyticsSkillInfo")]
    public class AnalyticsSkillInfo : AnalyticsInfo
    {
        public int turn;
        public AnalyticsCaptainInfo captain;
        public int attackerFrontDistance;
        public List<int> struckSoldiersFrontDistance;
        public List<int> struckCaptainsFrontDistance;

        public AnalyticsSkillInfo()
        {
        }

        public AnalyticsSkillInfo(int turn, AnalyticsCaptainInfo captain, int attackerFrontDistance, List<int> struckSoldiersFrontDistance, List<int> struckCaptainsFrontDistance)
        {
            // The lists are kept by reference, not copied.
            this.turn = turn;
            this.captain = captain;
            this.attackerFrontDistance = attackerFrontDistance;
            this.struckSoldiersFrontDistance = struckSoldiersFrontDistance;
            this.struckCaptainsFrontDistance = struckCaptainsFrontDistance;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            // A null captain prints nothing after its label; only the label separates this output
            // from the passive-skill form.
            builder.Append("AnalyticsSkillInfo")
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
