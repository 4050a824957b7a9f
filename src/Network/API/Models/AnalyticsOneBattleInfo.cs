/*
 * Abstract record of one whole battle for analytics, shared by the single-player and multiplayer
 * variants. It holds per-battle values (selfIsLeft, selfPlayer, seed, turn count, result,
 * resignation flag, start and end times). For each side it holds a deck and a starting formation,
 * plus lists of turns, attacks, skills, passive skills, deaths and moves. The subclasses forward
 * all eighteen shared values to the full constructor here, so the parameter order must stay in
 * step with theirs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Belretec.Common.Enum;

namespace Belretec.Network.API.Models
{
    [InfoType("AnalyticsOneBattleInfo")]
    public abstract class AnalyticsOneBattleInfo : AnalyticsInfo
    {
        /// <summary>
        /// These default(...) initializers give the same zero and false values the fields would get
        /// without them.
        /// </summary>
        public bool selfIsLeft = default(bool);
        public AnalyticsPlayerInfo selfPlayer;
        public int randomSeed = default(int);
        public int turnCount = default(int);
        public int result = default(int);
        public bool endedInResign = default(bool);
        /// <summary>
        /// startTime and endTime are stored as given; nothing here checks that endTime is not
        /// earlier than startTime.
        /// </summary>
        public DateTime startTime;
        public DateTime endTime;
        public List<AnalyticsCaptainInfo> leftDeck;
        public List<AnalyticsInitFormation> leftInitFormation;
        public List<AnalyticsCaptainInfo> rightDeck;
        public List<AnalyticsInitFormation> rightInitFormation;
        /// <summary>
        /// The event lists are independent of each other; entries carry their own turn numbers
        /// where they have one, and nothing here links them to turnCount.
        /// </summary>
        public List<AnalyticsTurnInfo> turns;
        public List<AnalyticsAttackInfo> attacks;
        public List<AnalyticsSkillInfo> skills;
        public List<AnalyticsPassiveSkillInfo> passiveSkills;
        public List<AnalyticsDeathInfo> deaths;
        public List<AnalyticsOperationMoveInfo> moves;

        
        /// <summary>
        /// Leaves every list null and every value at its default.
        /// </summary>
        public AnalyticsOneBattleInfo()
        {
        }

        public AnalyticsOneBattleInfo(bool selfIsLeft, AnalyticsPlayerInfo selfPlayer, int randomSeed, int turnCount, int result, bool endedInResign, DateTime startTime, DateTime endTime, List<AnalyticsCaptainInfo> leftDeck, List<AnalyticsInitFormation> leftInitFormation, List<AnalyticsCaptainInfo> rightDeck, List<AnalyticsInitFormation> rightInitFormation, List<AnalyticsTurnInfo> turns, List<AnalyticsAttackInfo> attacks, List<AnalyticsSkillInfo> skills, List<AnalyticsPassiveSkillInfo> passiveSkills, List<AnalyticsDeathInfo> deaths, List<AnalyticsOperationMoveInfo> moves)
        {
            this.selfIsLeft = selfIsLeft;
            this.selfPlayer = selfPlayer;
            this.randomSeed = randomSeed;
            this.turnCount = turnCount;
            this.result = result;
            this.endedInResign = endedInResign;
            this.startTime = startTime;
            this.endTime = endTime;
            this.leftDeck = leftDeck;
            this.leftInitFormation = leftInitFormation;
            this.rightDeck = rightDeck;
            this.rightInitFormation = rightInitFormation;
            this.turns = turns;
            this.attacks = attacks;
            this.skills = skills;
            this.passiveSkills = passiveSkills;
            this.deaths = deaths;
            this.moves = moves;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            // Prints the shared fields only. The subclasses do not call this method, so a field
            // added here must also be added to both subclass ToString methods.
            builder.Append("AnalyticsOneBattleInfo")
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
                    .Append(")");
            return builder.ToString();
        }

    }
}
