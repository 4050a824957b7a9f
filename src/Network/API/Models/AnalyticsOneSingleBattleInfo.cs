/*
 * Single-player variant of the battle analytics record, adding statusId and stageId to the shared
 * battle fields. Its full constructor forwards the first eighteen arguments unchanged to the base
 * constructor, in the order the base declares them, and then stores the two ids.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Belretec.Common.Enum;

namespace Belretec.Network.API.Models
{
    [InfoType("AnalyticsOneSingleBattleInfo")]
    public class AnalyticsOneSingleBattleInfo : AnalyticsOneBattleInfo
    {
        /// <summary>
        /// statusId and stageId exist only on this variant, so code that holds the abstract base
        /// type must cast to read them.
        /// </summary>
        public long statusId;
        public long stageId;

        /// <summary>
        /// Runs the base parameterless constructor implicitly, leaving every field null, zero or
        /// false.
        /// </summary>
        public AnalyticsOneSingleBattleInfo()
        {
        }

        public AnalyticsOneSingleBattleInfo(bool selfIsLeft, AnalyticsPlayerInfo selfPlayer, int randomSeed, int turnCount, int result, bool endedInResign, DateTime startTime, DateTime endTime, List<AnalyticsCaptainInfo> leftDeck, List<AnalyticsInitFormation> leftInitFormation, List<AnalyticsCaptainInfo> rightDeck, List<AnalyticsInitFormation> rightInitFormation, List<AnalyticsTurnInfo> turns, List<AnalyticsAttackInfo> attacks, List<AnalyticsSkillInfo> skills, List<AnalyticsPassiveSkillInfo> passiveSkills, List<AnalyticsDeathInfo> deaths, List<AnalyticsOperationMoveInfo> moves, long statusId, long stageId) : base(selfIsLeft, selfPlayer, randomSeed, turnCount, result, endedInResign, startTime, endTime, leftDeck, leftInitFormation, rightDeck, rightInitFormation, turns, attacks, skills, passiveSkills, deaths, moves)
        {
            // By the time these lines run, the base constructor has already stored the eighteen
            // shared values.
            this.statusId = statusId;
            this.stageId = stageId;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            // Lists the shared fields explicitly instead of calling base.ToString, so the output
            // carries this class's name, and ends with statusId and stageId; keep this method in
            // step with the base field list.
            builder.Append("AnalyticsOneSingleBattleInfo")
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
                        .Append(", statusId: ").Append(statusId)
                        .Append(", stageId: ").Append(stageId)
                    .Append(")");
            return builder.ToString();
        }

    }
}
