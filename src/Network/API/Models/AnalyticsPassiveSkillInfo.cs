/*
 * Records one passive-skill entry for analytics with the same shape as AnalyticsAttackInfo and
 * AnalyticsSkillInfo: turn, captain, the attacker's front distance, and one list each for the
 * front distances of struck soldiers and struck captains.
 */
using System.Collections.Generic;
using System.Text;
using Belretec.Common.Enum;

namespace Belretec.Network.API.Models
{
    [InfoType("AnalyticsPassiveSkillInfo")]
    public class AnalyticsPassiveSkillInfo : AnalyticsInfo
    {
        public int turn;
        public AnalyticsCaptainInfo captain;
        public int attackerFrontDistance;
        public List<int> struckSoldiersFrontDistance;
        public List<int> struckCaptainsFrontDistance;

        public AnalyticsPassiveSkillInfo()
        {
        }

        public AnalyticsPassiveSkillInfo(int turn, AnalyticsCaptainInfo captain, int attackerFrontDistance, List<int> struckSoldiersFrontDistance, List<int> struckCaptainsFrontDistance)
        {
            // The lists are stored by reference, so changes made to them after construction show
            // up in this record.
            this.turn = turn;
            this.captain = captain;
            this.attackerFrontDistance = attackerFrontDistance;
            this.struckSoldiersFrontDistance = struckSoldiersFrontDistance;
            this.struckCaptainsFrontDistance = struckCaptainsFrontDistance;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            // The output format differs from AnalyticsSkillInfo's only in its label, which is what
            // tells the two apart in logs.
            builder.Append("AnalyticsPassiveSkillInfo")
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
