/*
 * Records one battle's analytics into a single AnalyticsOneBattleInfo record, filled through a
 * fixed call order. InitSingle or InitMulti chooses the record type. BeginBattle snapshots the
 * players, decks and formations and creates the event lists. Each turn is bracketed by BeginTurn
 * and FinishTurn, and the Register methods in between append attacks, skills, deaths and moves
 * tagged with the open turn's number. Per-turn charge totals live in two dictionaries that
 * BeginTurn recreates and FinishTurn folds into per-side lists. FinishBattle closes any open turn
 * and stamps the result, the final turn count and the end time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Network.API.Models;
using Belretec.Common.Storage;
using Belretec.Common.Cache;
using Belretec.Network.API.Models.Responses;
using Elrezo;

namespace Belretec.Battle
{
    public class BattleAnalyzer
    {
        public Singletons Singletons { get; private set; }

        /// <summary>
        /// Null until InitSingle or InitMulti runs, and BeginBattle and the Register methods
        /// dereference it, so one of those two must come first.
        /// </summary>
        public AnalyticsOneBattleInfo Battle { get; private set; }

        /// <summary>
        /// Non-null only between BeginTurn and FinishTurn.
        /// </summary>
        private AnalyticsTurnInfo currentTurn;
        /// <summary>
        /// Keeps the last finished turn so FinishBattle can still read its number after currentTurn
        /// has been cleared.
        /// </summary>
        private AnalyticsTurnInfo previousTurn;
        /// <summary>
        /// Reads the open turn, so the Register methods that tag events with it must run between
        /// BeginTurn and FinishTurn.
        /// </summary>
        private int TurnCount => currentTurn.turnCount;

        /// <summary>
        /// Running sums of charge amounts for the current turn only; a captain gets a key on its
        /// first non-zero attempt.
        /// </summary>
        private Dictionary<Captain, int> attemptedChargeAttempts;
        private Dictionary<Captain, int> successfulChargeAttempts;

        public BattleAnalyzer(Singletons singletons)
        {
            this.Singletons = singletons;
        }

        public void InitSingle(long statusId, long stageId)
        {
            var analytics = new AnalyticsOneSingleBattleInfo();
            analytics.stageId = stageId;
            analytics.statusId = statusId;
            Battle = analytics;
        }

        public void InitMulti(long battleId)
        {
            var analytics = new AnalyticsOneMultiBattleInfo();
            analytics.battleId = battleId;
            analytics.switchedToCpu = false;
            Battle = analytics;
        }

        public void BeginBattle()
        {
            Battle.selfIsLeft = Singletons.players.SelfIsLeft;

            var userInfo = UserInfoCache.Instance.SafeGet();

            // When the cached user info is undefined, the self player is recorded with -1 for both
            // id and rate.
            if(userInfo.IsDefined)
            {
                Battle.selfPlayer = new AnalyticsPlayerInfo(userInfo.Value.userInfo.id, userInfo.Value.userInfo.rate);
            }
            else
            {
                Battle.selfPlayer = new AnalyticsPlayerInfo(-1, -1);
            }

            Battle.endedInResign = false;
            Battle.randomSeed = Singletons.random.Seed;
            Battle.startTime = DateTime.UtcNow;

            Battle.leftDeck = new List<AnalyticsCaptainInfo>();
            Battle.leftInitFormation = new List<AnalyticsInitFormation>();
            // leftDeck and leftInitFormation are filled in the same loop, so index i of each
            // describes the same captain; the right side below follows the same rule.
            foreach(var captain in Singletons.players.LeftPlayer.camp.GetAllCaptains())
            {
                Battle.leftDeck.Add(GetCaptainInfo(captain));

                var location = captain.Unit.Square.location;
                // Stores the captain's starting square coordinates and its color cast to int.
                Battle.leftInitFormation.Add(new AnalyticsInitFormation(new SquareLocInfo(location.x, location.y), (int)captain.Color));
            }

            Battle.rightDeck = new List<AnalyticsCaptainInfo>();
            Battle.rightInitFormation = new List<AnalyticsInitFormation>();
            foreach(var captain in Singletons.players.RightPlayer.camp.GetAllCaptains())
            {
                Battle.rightDeck.Add(GetCaptainInfo(captain));

                var location = captain.Unit.Square.location;
                Battle.rightInitFormation.Add(new AnalyticsInitFormation(new SquareLocInfo(location.x, location.y), (int)captain.Color));
            }

            // The event lists start empty here, and the Register methods append to them, so
            // BeginBattle must run before any of them.
            Battle.turns = new List<AnalyticsTurnInfo>();
            Battle.attacks = new List<AnalyticsAttackInfo>();
            Battle.skills = new List<AnalyticsSkillInfo>();
            Battle.passiveSkills = new List<AnalyticsPassiveSkillInfo>();
            Battle.deaths = new List<AnalyticsDeathInfo>();
            Battle.moves = new List<AnalyticsOperationMoveInfo>();
        }

        public void FinishBattle(BattleResultType result)
        {
            // Closes a turn still in progress so its charges, pushes and alive counts are recorded
            // too.
            if(currentTurn != null)
            {
                FinishTurn();
            }

            Battle.result = (int)result;
            // Takes the number of the last finished turn: if that turn began while the
            // controller's TurnCount was 5, the record gets 5. With no finished turn it gets 0.
            if(previousTurn != null)
            {
                Battle.turnCount = previousTurn.turnCount;
            }
            else
            {
                Battle.turnCount = 0;
            }

            Battle.endTime = DateTime.UtcNow;
        }

        public void BeginTurn()
        {
            currentTurn = new AnalyticsTurnInfo();
            // The turn number is copied from the controller when the turn begins, not when it
            // finishes.
            currentTurn.turnCount = Singletons.controller.TurnCount;

            // Fresh dictionaries reset the charge tallies for this turn, and the push counters
            // start from zero.
            attemptedChargeAttempts = new Dictionary<Captain, int>();
            successfulChargeAttempts = new Dictionary<Captain, int>();
            currentTurn.leftPushes = 0;
            currentTurn.rightPushes = 0;
        }

        public void FinishTurn()
        {
            currentTurn.leftCharges = new List<AnalyticsChargeInfo>();
            currentTurn.rightCharges = new List<AnalyticsChargeInfo>();
            // Every captain gets an entry, even one with no charge attempt, because TryGetValue
            // leaves the out value at 0 when the key is absent.
            foreach(var captain in Singletons.players.AllCaptains)
            {
                var charge = new AnalyticsChargeInfo();
                charge.captain = GetCaptainInfo(captain);

                int attempt;
                attemptedChargeAttempts.TryGetValue(captain, out attempt);
                charge.attemptedAmount = attempt;

                // The same variable is reused and TryGetValue overwrites it, so a captain with
                // attempts but no successes gets 0 here, not its attempted sum.
                successfulChargeAttempts.TryGetValue(captain, out attempt);
                charge.successfulAmount = attempt;

                // The side is chosen by comparing against LeftPlayer; any other owner goes into
                // the right list.
                if(captain.Owner == Singletons.players.LeftPlayer)
                {
                    currentTurn.leftCharges.Add(charge);
                }
                else
                {
                    currentTurn.rightCharges.Add(charge);
                }
            }

            currentTurn.leftColorsLeftAlive = Singletons.players.LeftPlayer.camp.CaptainsAliveCount;
            currentTurn.rightColorsLeftAlive = Singletons.players.RightPlayer.camp.CaptainsAliveCount;

            // Appends the turn and then clears currentTurn, so each FinishTurn needs its own
            // preceding BeginTurn.
            Battle.turns.Add(currentTurn);
            previousTurn = currentTurn;
            currentTurn = null;
        }

        public void RegisterAttack(Captain attacker, Square attackerPosition, ICollection<Unit> struckUnits)
        {
            // Hits are split by whether the unit is a captain, recording each unit's
            // DistanceFromFront rather than board coordinates. Here struckUnits must be non-null,
            // while the two skill variants below treat null as no hits.
            var struckCaptains = new List<int>();
            var struckSoldiers = new List<int>();

            foreach(var unit in struckUnits)
            {
                var location = unit.Square.DistanceFromFront;

                if(unit.IsCaptainUnit)
                {
                    struckCaptains.Add(location);
                }
                else
                {
                    struckSoldiers.Add(location);
                }
            }

            Battle.attacks.Add(new AnalyticsAttackInfo(TurnCount, GetCaptainInfo(attacker), attackerPosition.DistanceFromFront, struckSoldiers, struckCaptains));
        }

        public void RegisterSkillActivation(Captain captain, Square attackerPosition, ICollection<Unit> struckUnits)
        {
            var struckCaptains = new List<int>();
            var struckSoldiers = new List<int>();

            // A null collection records the skill with empty hit lists.
            if(struckUnits != null)
            {
                foreach(var unit in struckUnits)
                {
                    var location = unit.Square.DistanceFromFront;

                    if(unit.IsCaptainUnit)
                    {
                        struckCaptains.Add(location);
                    }
                    else
                    {
                        struckSoldiers.Add(location);
                    }
                }
            }

            Battle.skills.Add(new AnalyticsSkillInfo(TurnCount, GetCaptainInfo(captain), attackerPosition.DistanceFromFront, struckSoldiers, struckCaptains));
        }

        public void RegisterPassiveSkillActivation(Captain captain, Square attackerPosition, ICollection<Unit> struckUnits)
        {
            var struckCaptains = new List<int>();
            var struckSoldiers = new List<int>();

            if(struckUnits != null)
            {
                foreach(var unit in struckUnits)
                {
                    var location = unit.Square.DistanceFromFront;

                    if(unit.IsCaptainUnit)
                    {
                        struckCaptains.Add(location);
                    }
                    else
                    {
                        struckSoldiers.Add(location);
                    }
                }
            }

            Battle.passiveSkills.Add(new AnalyticsPassiveSkillInfo(TurnCount, GetCaptainInfo(captain), attackerPosition.DistanceFromFront, struckSoldiers, struckCaptains));
        }

        public void RegisterChargeAttempt(Captain captain, int amount, bool successful)
        {
            // Zero amounts are dropped, so they never create a dictionary entry.
            if(amount == 0)
            {
                return;
            }

            // Accumulates within the turn: calls (A, 2, true) then (A, 3, false) leave A with 5
            // attempted and 2 successful.
            int attempts;
            attemptedChargeAttempts.TryGetValue(captain, out attempts);
            attemptedChargeAttempts[captain] = attempts + amount;
            
            if(successful)
            {
                int successes;
                successfulChargeAttempts.TryGetValue(captain, out successes);
                successfulChargeAttempts[captain] = successes + amount;
            }
        }

        public void RegisterPush(Player pusher, int count)
        {
            // Adds to the open turn's tally; any player other than LeftPlayer counts as right.
            if(pusher == Singletons.players.LeftPlayer)
            {
                currentTurn.leftPushes += count;
            }
            else
            {
                currentTurn.rightPushes += count;
            }
        }

        public void SetComboCount(Player player, int comboCount)
        {
            // Overwrites instead of adding, so the last value set during the turn is the one
            // stored.
            if(player == Singletons.players.LeftPlayer)
            {
                currentTurn.leftCombo = comboCount;
            }
            else
            {
                currentTurn.rightCombo = comboCount;
            }
        }

        public void RegisterCaptainDeath(Captain captain, Square position)
        {
            Battle.deaths.Add(new AnalyticsDeathInfo(TurnCount, GetCaptainInfo(captain), position.DistanceFromFront));
        }

        public void RegisterSwitchToCpu()
        {
            // Only multi-battle records carry this flag; after InitSingle the call has no effect.
            var battle = this.Battle as AnalyticsOneMultiBattleInfo;
            if(battle != null)
            {
                battle.switchedToCpu = true;
            }
        }

        public void RegisterResign()
        {
            Battle.endedInResign = true;
        }

        public void RegisterOperationMove(Player player, PlayerOperation.OperationMove move, bool isCaptain)
        {
            // Stores only the number of swaps in the move, together with the mover's side and
            // whether a captain moved.
            Battle.moves.Add(new AnalyticsOperationMoveInfo(TurnCount, player.IsLeft, move.swaps.Count, isCaptain));
        }

        private AnalyticsCaptainInfo GetCaptainInfo(Captain captain)
        {
            // Builds a fresh snapshot on each call, so Exp is the value at the moment of the
            // event, not at battle end.
            return new AnalyticsCaptainInfo(captain.Id, captain.Exp, (int)captain.Color, captain.Owner.IsLeft);
        }
    }
}
