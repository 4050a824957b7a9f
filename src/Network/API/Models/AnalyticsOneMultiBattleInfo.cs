/*
 * Multiplayer variant of the battle analytics record, adding battleId and switchedToCpu to the
 * shared battle fields. The full constructor hands the first eighteen arguments to the base
 * constructor unchanged and then sets the two extra fields. The parameterless constructor leaves
 * everything at default values.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Belretec.Common.Enum;

namespace Belretec.Network.API.Models
{
    [InfoType("AnalyticsOneMultiBattleInfo")]
    public class AnalyticsOneMultiBattleInfo : AnalyticsOneBattleInfo
    {
        /// <summary>
        /// battleId is not part of the base record; it is set only by this class's constructor or
        /// by direct assignment.
        /// </summary>
        public long battleId;
        public bool switchedToCpu;

        /// <summary>
        /// Implicitly runs the base parameterless constructor, so all shared fields stay null or
        /// default.
        /// </summary>
        public AnalyticsOneMultiBattleInfo()
        {
        }

        public AnalyticsOneMultiBattleInfo(bool selfIsLeft, AnalyticsPlayerInfo selfPlayer, int randomSeed, int turnCount, int result, bool endedInResign, DateTime startTime, DateTime endTime, List<AnalyticsCaptainInfo> leftDeck, List<AnalyticsInitFormation> leftInitFormation, List<AnalyticsCaptainInfo> rightDeck, List<AnalyticsInitFormation> rightInitFormation, List<AnalyticsTurnInfo> turns, List<AnalyticsAttackInfo> attacks, List<AnalyticsSkillInfo> skills, List<AnalyticsPassiveSkillInfo> passiveSkills, List<AnalyticsDeathInfo> deaths, List<AnalyticsOperationMoveInfo> moves, long battleId, bool switchedToCpu) : base(selfIsLeft, selfPlayer, randomSeed, turnCount, result, endedInResign, startTime, endTime, leftDeck, leftInitFormation, rightDeck, rightInitFormation, turns, attacks, skills, passiveSkills, deaths, moves)
        {
            // The base fields are already set by the time this body runs, because the base
            // constructor call completes first.
            this.battleId = battleId;
            this.switchedToCpu = switchedToCpu;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            // Repeats every shared field by hand instead of calling base.ToString, then appends
            // battleId and switchedToCpu; the label is this class's name, so log lines show which
            // variant was recorded.
            builder.Append("AnalyticsOneMultiBattleInfo")
                    .Append(" (")
                        .Append(" selfIsLeft: ").Append(selfIsLeft)
                        .Append(", selfPlayer: ").Append(selfPlayer)
                        .Append(", randomSeed: ").Append(randomSeed)
                        .Append(", turnCount: ").Append(turnCount)
                        .Append(", result: ").Append(result)
                        .Append(", endedInResign: ").Append(endedInResign)
                        .Append(", startTime: ").Append(startTime)
                        .Append(", endTime: ").Append(endTime)
                        .Append(", leftDeck: ").Append(leftDeck)
                        .Append(", leftInitFormation: ").Append(leftInitFormation)
                        .Append(", rightDeck: ").Append(rightDeck)
                        .Append(", rightInitFormation: ").Append(rightInitFormation)
                        .Append(", turns: ").Append(turns)
                        .Append(", attacks: ").Append(attacks)
                        .Append(", skills: ").Append(skills)
                        .Append(", passiveSkills: ").Append(passiveSkills)
                        .Append(", deaths: ").Append(deaths)
                        .Append(", moves: ").Append(moves)
                        .Append(", battleId: ").Append(battleId)
                        .Append(", switchedToCpu: ").Append(switchedToCpu)
                    .Append(")");
            return builder.ToString();
        }

    }
}
