/*
 * Builds one battle turn as a tree of animation blocks while applying the turn's game-state
 * changes as it goes. Square ownership flips, rotation swaps and move requests are run during the
 * build, and the returned blocks replay their visuals later. RunMainLoop stores the game-over
 * callbacks and the stop predicate, then MainLoopCore lays the phases out in a fixed order: chain
 * resolution of field matches, skills, attacks, over-time status effects, removal of killed units,
 * and the front-line push. A phase that reports an effect is followed by a pause.
 * MoveAndRespawnCore is the shared movement engine behind the chain, removal and push phases, and
 * comboCounter carries per-turn combo state between the highlight step and captain bonuses.
 */
using AnimationBlockLibrary;
using Belretec.Common;
using Belretec.Common.Collections;
using Belretec.Common.Enum;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Battle
{
    public class MainLoop : MonoBehaviour
    {
        /// <summary>
        /// Every game service this class uses (field, players, GUI, status effects, analyzer,
        /// random source) is reached through this serialized reference.
        /// </summary>
        [SerializeField] private Singletons singletons;

        public Singletons Singletons => singletons;
        private Field Field => Singletons.field;

        /// <summary>
        /// Pauses in seconds. phasePause follows any phase or chain step that reported an effect;
        /// highlightSetPause staggers highlight batches within one side; highlightEndPause delays
        /// the end-of-highlight animations; opponentRemovePause staggers killed-unit removals;
        /// chargeDifferentColorPause and chargeSameColorPause stagger captain charge groups and the
        /// steps inside one group.
        /// </summary>
        public float phasePause;
        public float highlightSetPause;
        public float highlightEndPause;
        public float opponentRemovePause;
        public float chargeDifferentColorPause;
        public float chargeSameColorPause;
        public float unitChargePushInterval;

        /// <summary>
        /// Supplied anew by each RunMainLoop call. If either one is null, UpdateAndCheckGameOver
        /// reports false and no game-over status is ever written.
        /// </summary>
        private Func<BattlePlayerStatus> getGameOver;
        private Action<BattlePlayerStatus> setGameOver;
        
        /// <summary>
        /// Predicate handed to every SequentialAnimationCollectionWithCondition built here, so
        /// playback of those sequences can be cut short by the caller.
        /// </summary>
        public Func<bool> StopAnimation { get; private set; }

        /// <summary>
        /// Rebuilt at the start of every MainLoopCore, so combo and overflow counts never carry
        /// over from one turn to the next.
        /// </summary>
        private ComboCounter comboCounter;

        #region Run General MainLoop

        /// <summary>
        /// The whole tree is built before this returns, so loopCount already holds the final number
        /// of chain iterations. It is zeroed first because an out parameter must be assigned before
        /// it can be passed on by ref.
        /// </summary>
        public AnimationBlock RunMainLoop(Func<BattlePlayerStatus> getGameOver, Action<BattlePlayerStatus> setGameOver, out int loopCount, Func<bool> stopAnimation)
        {
            this.getGameOver = getGameOver;
            this.setGameOver = setGameOver;
            this.StopAnimation = stopAnimation;

            var result = new SequentialAnimationCollectionWithCondition(StopAnimation);
            loopCount = 0;
            result.Add(MainLoopCore(ref loopCount));

            return result;
        }

        private AnimationBlock MainLoopCore(ref int loopCount)
        {
            var result = new SequentialAnimationCollectionWithCondition(StopAnimation);

            // The counter must exist before Chain runs, because HighlightMatches indexes it for
            // every matched set.
            InitComboCounter();
            result.Add(ResetCaptainComboBonuses());
            result.Add(Singletons.statusEffectContainer.RecalculateAllCache());

            // One flag is shared by all phases: each phase sets it by ref, and it is cleared right
            // after the pause it triggers, so the next phase starts from false.
            var hasBeenEffects = false;

            // The push counter is positioned before the chain step, and BeginPushPowerCount shows
            // it only after all chains have resolved.
            result.Add(MovePushPowerCount());

            #region Chain
            result.Add(Chain(ref hasBeenEffects, ref loopCount));
            result.Add(LogStateFinished("Chain"));
            if (hasBeenEffects)
            {
                hasBeenEffects = false;
                result.Add(this.WaitForSeconds(phasePause));
            }
            #endregion

            result.Add(BeginPushPowerCount());

            #region Skill
            result.Add(Skill(ref hasBeenEffects));
            result.Add(LogStateFinished("Skill"));
            if (hasBeenEffects)
            {
                hasBeenEffects = false;
                result.Add(this.WaitForSeconds(phasePause));
            }

            // Returning here skips every later phase, including the closing
            // ResetCaptainComboBonuses; the opening reset still runs next turn.
            if (UpdateAndCheckGameOver())
            { return result; }
            #endregion

            #region Attack
            result.Add(Attack(ref hasBeenEffects));
            result.Add(LogStateFinished("Attack"));
            if (hasBeenEffects)
            {
                hasBeenEffects = false;
                result.Add(this.WaitForSeconds(phasePause));
            }

            if (UpdateAndCheckGameOver())
            { return result; }
            #endregion

            #region ApplyOverTimeSkills
            result.Add(ApplyOverTimeSkills(ref hasBeenEffects));
            result.Add(LogStateFinished("ApplyOverTimeSkills"));
            if (hasBeenEffects)
            {
                hasBeenEffects = false;
                result.Add(this.WaitForSeconds(phasePause));
            }

            if (UpdateAndCheckGameOver())
            { return result; }
            #endregion

            #region RemoveKilledUnits
            // No game-over check follows this phase or the push, so a turn that gets this far
            // always runs both.
            result.Add(RemoveKilledUnits(ref hasBeenEffects));
            result.Add(LogStateFinished("RemoveKilledUnits"));
            if (hasBeenEffects)
            {
                hasBeenEffects = false;
                result.Add(this.WaitForSeconds(phasePause));
            }

            #endregion

            #region FrontLinePush
            result.Add(FrontLinePush(ref hasBeenEffects));
            result.Add(LogStateFinished("FrontLinePush"));
            if (hasBeenEffects)
            {
                hasBeenEffects = false;
                result.Add(this.WaitForSeconds(phasePause));
            }
            #endregion

            // Clears the bonuses granted by this turn's combos once the push has been resolved.
            result.Add(ResetCaptainComboBonuses());
            result.Add(LogStateFinished("ResetCaptainComboBonuses"));
            return result;
        }

        /// <summary>
        /// Runs while the tree is being built, so it sees whatever state the calls made so far have
        /// already changed. Skill, Attack and ApplyOverTimeSkills also call it inside their loops
        /// to stop early.
        /// </summary>
        public bool UpdateAndCheckGameOver()
        {
            if (getGameOver == null || setGameOver == null)
            { return false; }

            UpdateGameOver();
            return CheckGameOver();
        }

        private bool CheckGameOver()
        {
            // Any status other than Undecided counts as over, whether it is a win or a draw.
            if (getGameOver() != BattlePlayerStatus.Undecided)
            { return true; }
            return false;
        }

        /// <summary>
        /// If both players are defeated the result is Draw; otherwise the defeated side loses. If
        /// neither player is defeated, nothing is written, so a status already set stays as it was.
        /// </summary>
        private void UpdateGameOver()
        {
            if (Singletons.players.LeftPlayer.IsDefeated && Singletons.players.RightPlayer.IsDefeated)
            {
                setGameOver(BattlePlayerStatus.Draw);
            }
            else if (Singletons.players.LeftPlayer.IsDefeated)
            {
                setGameOver(BattlePlayerStatus.RightWin);
            }
            else if (Singletons.players.RightPlayer.IsDefeated)
            {
                setGameOver(BattlePlayerStatus.LeftWin);
            }
        }
        #endregion


        #region Chain

        /// <summary>
        /// Resolves cascades. Each pass highlights the current matches, charges the matched units
        /// into their captains, moves and respawns the survivors, then searches again. The do-while
        /// runs the body once even when the first search finds nothing. In that case the highlight
        /// is empty and chainHappened stays unset, but OneChain still runs its move-and-respawn
        /// step.
        /// </summary>
        protected virtual AnimationBlock Chain(ref bool chainHappened, ref int loopCount)
        {
            var result = new SequentialAnimationCollectionWithCondition(StopAnimation);

            // Opens the captain-ordering bottom panel. Attack closes it again after the last
            // attack.
            result.Add(cb => Singletons.battleGUI.captainOrdering.ShowBottom(cb));
            
            var currentMatches = Field.FindMatches();
            do
            {
                // The counter is the caller's ref value, so the cap of 1000 applies to the total
                // chain passes reported out of RunMainLoop. Debug.Break pauses the editor player.
                loopCount++;
                if (loopCount > 1000)
                {
                    Debug.LogError("Infinite loop stopped!");
                    Debug.Break();
                    break;
                }

                var oneChain = new SequentialAnimationCollectionWithCondition(StopAnimation);
                result.Add(oneChain);

                var hasBeenHighlight = false;

                oneChain.Add(HighlightMatches(ref hasBeenHighlight, currentMatches));

                var hasBeenOneChain = false;
                oneChain.Add(OneChain(ref hasBeenOneChain, currentMatches));
                if (hasBeenOneChain)
                {
                    chainHappened = true;
                    oneChain.Add(this.WaitForSeconds(phasePause));
                }

                // Searching again after OneChain has moved and respawned units is what makes
                // cascades work. For example, three cleared units let others slide forward, new
                // units spawn and form a fresh match, so the loop runs a second pass and loopCount
                // becomes 2.
                currentMatches = Field.FindMatches();
                oneChain.Add(Singletons.statusEffectContainer.RecalculateAllCache());
            }
            while (currentMatches.Count != 0);
            return result;
        }

        /// <summary>
        /// Each matched set becomes one parallel batch, placed in the left or right staggered lane
        /// by the match's player. The two lanes play side by side, and within a lane batches start
        /// highlightSetPause apart. Colors are processed in UnitColorComparer order. Combo counts
        /// are raised here, at build time, so each batch shows the running count: the first set of
        /// a turn shows 1, the second shows 2, and so on.
        /// </summary>
        private AnimationBlock HighlightMatches(ref bool highlightHappened, ICollection<Field.FieldMatch> currentMatches)
        {
            if (currentMatches.Count == 0)
            { return AnimationBlock.EmptyAnimation; }

            highlightHappened = true;

            var result = new SequentialAnimationCollection();

            // Gathers every set's end animation. These play together only after the lanes finish
            // and highlightEndPause has elapsed.
            var backAnim = new ParallelAnimationCollection();


            var batchAnim = new ParallelAnimationCollection();
            result.Add(batchAnim);

            var leftStaggered = new StaggeredAnimationCollection(this, highlightSetPause);
            batchAnim.Add(leftStaggered);
            var rightStaggered = new StaggeredAnimationCollection(this, highlightSetPause);
            batchAnim.Add(rightStaggered);
            
            var colorChunks = new SortedDictionary<UnitColor, List<Field.FieldMatch>>(new UnitColorComparer());
            foreach(var oneMatch in currentMatches)
            {
                if (!colorChunks.TryGetValue(oneMatch.color, out var chunkList))
                {
                    chunkList = new List<Field.FieldMatch>();
                    colorChunks.Add(oneMatch.color, chunkList);
                }
                chunkList.Add(oneMatch);
            }
            

            var hasBeenAlreadyAttachedAttackUnit = new HashSet<Unit>();
            foreach (var kvp in colorChunks)
            {
                foreach (var match in kvp.Value)
                {
                    foreach (var oneSet in match.sets)
                    {
                        var batchParallelAnim = new ParallelAnimationCollection();
                        if (match.player == Singletons.players.LeftPlayer)
                        { leftStaggered.Add(batchParallelAnim); }
                        else
                        { rightStaggered.Add(batchParallelAnim); }

                        {
                            // Combo count is per player and counts sets, not matches. A match with
                            // two sets raises it by two.
                            var comboCount = comboCounter.comboCount[match.player];
                            comboCount++;
                            comboCounter.comboCount[match.player] = comboCount;

                            batchParallelAnim.Add(Singletons.battleGUI.comboCount.AddCombo(comboCount, match.player == Singletons.players.SelfPlayer));

                            // Overflow belongs to the owning player's captain of the match color,
                            // and each set adds its size minus three. A five-unit set adds 2 and a
                            // three-unit set adds 0. The indexer requires that captain to have
                            // been alive when InitComboCounter ran.
                            var captainHavingMatch = match.player.camp.GetCaptain(match.color);
                            var overflowCount = comboCounter.overflowCount[captainHavingMatch];
                            overflowCount += oneSet.Count - 3;
                            comboCounter.overflowCount[captainHavingMatch] = overflowCount;

                            batchParallelAnim.Add(captainHavingMatch.Unit.PrimeAttack());
                            // SetComboBonus is called now with the counts reached so far, so each
                            // batch carries the bonus as it stood after its own set.
                            batchParallelAnim.Add(UpdateCaptainComboBonuses());

                            batchParallelAnim.Add(cb =>
                                Singletons.battleGUI.captainOrdering.ShowCaptain(captainHavingMatch, cb)
                                );
                        }
                        var anim = Field.HighlightMatchSet(oneSet, match.color);
                        batchParallelAnim.Add(anim.anim);
                        backAnim.Add(anim.endAnim);
                    }
                }
            }


            // The analyzer is optional. It receives each player's total only after every set of
            // this pass has been counted.
            if (Singletons.battleAnalyzer != null)
            {
                Singletons.battleAnalyzer.SetComboCount(Singletons.players.LeftPlayer, comboCounter.comboCount[Singletons.players.LeftPlayer]);
                Singletons.battleAnalyzer.SetComboCount(Singletons.players.RightPlayer, comboCounter.comboCount[Singletons.players.RightPlayer]);
            }

            result.Add(this.WaitForSeconds(highlightEndPause));
            result.Add(backAnim);

            return result;
        }

        /// <summary>
        /// Groups matched units under the captain of their own color in their owner's camp. Each
        /// captain's group plays a charge start, then all its units' charge-plus-move sequences in
        /// parallel, then a charge end. Groups are staggered by chargeDifferentColorPause and the
        /// three steps inside a group by chargeSameColorPause. Moves of units that did not charge
        /// run in parallel with all of this.
        /// </summary>
        private AnimationBlock OneChain(ref bool oneChainHappened, ICollection<Field.FieldMatch> currentMatches)
        {
            var unitsPerInChargeCaptain = new Dictionary<Captain, HashSet<Unit>>();
            
            foreach (var oneMatch in currentMatches)
            {
                // Units are kept in HashSets, so a unit lying in two crossing matches charges only
                // once.
                GroupUnitsBy(ref unitsPerInChargeCaptain, oneMatch.units,
                    unit => unit.Owner.camp.GetCaptain(unit.Color));
            }

            if (unitsPerInChargeCaptain.Count != 0)
            { oneChainHappened = true; }


            // Charge is built before MoveAndRespawnCore is called, so the move pass runs after the
            // charge and removal calls for this pass have been made.
            var capUnitsOrder = Charge(unitsPerInChargeCaptain.Values);
            var remove = MoveAndRespawnCore(true, true, false, true);

            var batchStaggered = new StaggeredAnimationCollection(this, chargeDifferentColorPause);
            foreach (var kvp in unitsPerInChargeCaptain)
            {
                var eachColorGroup = new StaggeredAnimationCollection(this, chargeSameColorPause);
                batchStaggered.Add(eachColorGroup);

                var captainUnit = kvp.Key.Unit;
                var chargeStart = new ParallelAnimationCollection();
                eachColorGroup.Add(chargeStart);

                chargeStart.Add(captainUnit.ReceiveChargeStart());
                // The charge count added to the ordering panel is the number of distinct units in
                // the group.
                chargeStart.Add(Singletons.players.captainOrdering.AddCharge(kvp.Key, kvp.Value.Count));

                var unitStaggered = new ParallelAnimationCollection();
                eachColorGroup.Add(unitStaggered);

                foreach (var unit in kvp.Value)
                {
                    var perUnitAnims = new SequentialAnimationCollection();
                    unitStaggered.Add(perUnitAnims);
                    // A charged unit that also moved or respawned in this pass plays its move only
                    // after its charge has finished.
                    if (capUnitsOrder.TryGetValue(unit, out var capUnit))
                    {
                        perUnitAnims.Add(capUnit);
                    }
                    if (remove.TryGetValue(unit, out var rem))
                    {
                        perUnitAnims.Add(rem);
                    }
                }
                eachColorGroup.Add(captainUnit.ReceiveChargeEnd());
            }

            var chargeCap = new ParallelAnimationCollection();

            foreach (var kvp in remove)
            {
                if (!capUnitsOrder.ContainsKey(kvp.Key))
                {
                    // this unit receives no capUnit and a remove animation.
                    chargeCap.Add(kvp.Value);
                }
            }


            var wholeMove = new ParallelAnimationCollection();
            
            wholeMove.Add(batchStaggered);
            wholeMove.Add(chargeCap);
            return wholeMove;
        }

        /// <summary>
        /// Builds each unit's charge sequence: the charge toward its captain, then Remove if the
        /// unit is a Soldier. Captain units only charge. Because GroupUnitsBy puts each unit under
        /// exactly one key, no unit appears twice and the Add cannot collide.
        /// </summary>
        private Dictionary<Unit, AnimationBlock> Charge(ICollection<HashSet<Unit>> unitCollections)
        {
            var unitOrder = new Dictionary<Unit, AnimationBlock>();
            foreach(var oneCaptainUnits in unitCollections)
            {
                foreach(var oneUnit in oneCaptainUnits)
                {
                    var anim = new SequentialAnimationCollection();

                    unitOrder.Add(oneUnit, anim);
                    anim.Add(oneUnit.ChargeCaptain());
                    if(oneUnit is Soldier)
                    {
                        var s = oneUnit as Soldier;
                        anim.Add(s.Remove());
                    }
                }
            }
            return unitOrder;
        }
        #endregion
        #region Skill

        /// <summary>
        /// Takes a snapshot of living, primed captains in the current ordering and unleashes them
        /// in that order. IsDead is checked again because an earlier skill may kill a later
        /// captain. The loop stops as soon as a game-over status is decided. skillHappened is set
        /// from the snapshot even if every later captain dies.
        /// </summary>
        private AnimationBlock Skill(ref bool skillHappened)
        {
            var result = new SequentialAnimationCollectionWithCondition(StopAnimation);

            var captainsCurrentOrdering = new List<Captain>();
            foreach (var oneCaptain in Singletons.players.captainOrdering.GetCurrentOrdering())
            {
                if (oneCaptain.IsDead) { continue; }

                if (oneCaptain.SkillPrimed)
                {
                    captainsCurrentOrdering.Add(oneCaptain);
                }
            }
            if (captainsCurrentOrdering.Count != 0)
            { skillHappened = true; }


            foreach (var captain in captainsCurrentOrdering)
            {
                if (!captain.IsDead)
                { result.Add(captain.UnleashSkill()); }

                if (UpdateAndCheckGameOver())
                { break; }
            }

            return result;
        }
        #endregion
        #region Attack
        protected AnimationBlock MovePushPowerCount()
        {
            // Uses column 5 when the self player is on the left and column 0 otherwise, then reads
            // each player's front row in that column.
            var column = Singletons.players.SelfPlayer == Singletons.players.LeftPlayer ? 5 : 0;

            var rowSelf = Singletons.field.ColFront(column, Singletons.players.SelfPlayer);
            var rowOpponent = Singletons.field.ColFront(column, Singletons.players.OpponentPlayer);

            var squareSelf = Singletons.field.GetNormalSquare(new Square.SquareLoc(column, rowSelf));
            var squareOpponent = Singletons.field.GetNormalSquare(new Square.SquareLoc(column, rowOpponent));

            // The midpoint is computed at build time. For front squares at z 2 and z 6 the counter
            // is moved to z 4 when the step plays.
            var z = (squareSelf.transform.position.z + squareOpponent.transform.position.z) / 2;
            
            // exactly middle position between the two front lines.
            return new SingleAnimation(() => Singletons.pushPowerCounter.transform.SetPosZ(z));
        }

        protected virtual AnimationBlock BeginPushPowerCount()
        {
            return Singletons.pushPowerCounter.Show();
        }

        /// <summary>
        /// Mirrors Skill but filters on the captain unit's HasBeenKilled and AttackPrimed. The
        /// bottom panel is hidden after the loop even when the loop ended early on game over.
        /// </summary>
        private AnimationBlock Attack(ref bool attackHappened)
        {
            var result = new SequentialAnimationCollectionWithCondition(StopAnimation);
            
            var captainUnitsCurrentOrdering = new List<CaptainUnit>();
            foreach (var oneCaptain in Singletons.players.captainOrdering.GetCurrentOrdering())
            {
                if (oneCaptain.Unit.HasBeenKilled) { continue; }

                if (oneCaptain.Unit.AttackPrimed)
                {
                    captainUnitsCurrentOrdering.Add(oneCaptain.Unit);
                }
            }
            if (captainUnitsCurrentOrdering.Count != 0)
            { attackHappened = true; }

            foreach (var captainUnit in captainUnitsCurrentOrdering)
            {
                if(!captainUnit.HasBeenKilled){  result.Add(AttackAnim(captainUnit)); }

                if (UpdateAndCheckGameOver())
                { break; }
            }

            result.Add(cb => Singletons.battleGUI.captainOrdering.HideBottom(cb));

            return result;
        }
        
        /// <summary>
        /// A GUI step before the attack, the unit's attack request, then a GUI step after it, all
        /// in strict sequence.
        /// </summary>
        protected virtual AnimationBlock AttackAnim(CaptainUnit captainUnit)
        {
            var result = new SequentialAnimationCollection();
            result.Add(cb => Singletons.battleGUI.captainOrdering.BeforeAttack(captainUnit.captain, cb));
            result.Add(captainUnit.RequestAttack());
            result.Add(cb => Singletons.battleGUI.captainOrdering.AttackCaptain(captainUnit.captain, cb));
            return result;
        }
        #endregion

 

        #region ApplyOverTimeSkills
        /// <summary>
        /// Buckets status effects by SortingOrder and processes the buckets in ascending order.
        /// Every attached effect in a bucket ticks in parallel, then HP and KP are checked once for
        /// the batch and the caches are rebuilt, before the next bucket starts. For example, order
        /// 0 effects tick and are checked before any order 10 effect ticks. With no effects at all,
        /// the flag is left unchanged.
        /// </summary>
        private AnimationBlock ApplyOverTimeSkills(ref bool overTimeSkillsHappened)
        {
            var statuses = Singletons.statusEffectContainer.AllStatusEffects;
            if (statuses.Count == 0)
            { return AnimationBlock.EmptyAnimation; }
            overTimeSkillsHappened = true;

            // get sortingOrderLayers
            var statusPerSoLayer = new SortedDictionary<int, List<StatusEffects.StatusEffectGeneric>>();
            foreach (var oneStatus in statuses)
            {
                if (!statusPerSoLayer.TryGetValue(oneStatus.SortingOrder, out var statusList))
                {
                    statusList = new List<StatusEffects.StatusEffectGeneric>();
                    statusPerSoLayer.Add(oneStatus.SortingOrder, statusList);
                }
                statusList.Add(oneStatus);
            }

            var result = new SequentialAnimationCollectionWithCondition(StopAnimation);
            foreach (var kvp in statusPerSoLayer)
            {
                var statusList = kvp.Value;
                var layerAnim = new SequentialAnimationCollection();
                result.Add(layerAnim);
                var parallel = new ParallelAnimationCollection();
                layerAnim.Add(parallel);
                for (var q = 0; q < statusList.Count; q++)
                {
                    var status = statusList[q];
                    // IsAttached is read when the tick is built, so an effect detached by an
                    // earlier bucket is skipped even though the list was captured beforehand.
                    if (!status.IsAttached) { continue; }

                    var anim = status.Tick();
                    parallel.Add(anim);
                }
                // Check HP, KP after all statusEffects for one SortingOrder have been applied
                layerAnim.Add(Unit.BatchCheckAfterAttacked(Singletons));
                // Cache Update
                layerAnim.Add(Singletons.statusEffectContainer.RecalculateAllCache());

                // Stops after the bucket in which the game was decided, so higher orders never
                // tick.
                if (UpdateAndCheckGameOver())
                { break; }
            }
            return result;
        }
        #endregion
        #region RemoveKilledUnits
        /// <summary>
        /// Removes every killed unit found on the field, then runs a forward move-and-respawn pass
        /// to fill the gaps. Each killed unit gets its own lane, which plays its removal and then
        /// any move or respawn recorded for that same unit. Lanes start opponentRemovePause apart.
        /// Moves of surviving units play in parallel with the lanes.
        /// </summary>
        protected virtual AnimationBlock RemoveKilledUnits(ref bool removeKilledUnitsHappened)
        {
            var killedUnits = new HashSet<Unit>();

            var units = Field.AllSquares;
            for (var q = 0; q < units.Count; q++)
            {
                var unit = units[q].unit;
                // Empty squares carry a null unit, and the HashSet ensures each killed unit is
                // removed only once.
                if (unit != null && unit.HasBeenKilled)
                {
                    killedUnits.Add(unit);
                }
            }
            if (killedUnits.Count != 0)
            { removeKilledUnitsHappened = true; }
            
            var unitsRemove = new Dictionary<Unit, AnimationBlock>();
            foreach (var oneUnit in killedUnits)
            {
                // Remove is called for every killed unit before MoveAndRespawnCore runs, so the
                // move pass works on the field after the removal calls.
                unitsRemove.Add(oneUnit, oneUnit.Remove());
            }

            var moveUnits = MoveAndRespawnCore(true, true, false, true);

            var backGround = new StaggeredAnimationCollection(this, opponentRemovePause);
            var frontGround = new ParallelAnimationCollection();
            
            foreach (var oneKilledUnit in killedUnits)
            {
                var kidUnitAnim = new SequentialAnimationCollection();
                backGround.Add(kidUnitAnim);

                if (unitsRemove.TryGetValue(oneKilledUnit, out var remAnim))
                {
                    kidUnitAnim.Add(remAnim);
                }
                if (moveUnits.TryGetValue(oneKilledUnit, out var oneMoveAnim))
                {
                    kidUnitAnim.Add(oneMoveAnim);
                }
            }


            foreach (var moveUnit in moveUnits)
            {
                if (!killedUnits.Contains(moveUnit.Key))
                {
                    frontGround.Add(moveUnit.Value);
                }
            }

            var totalAnim = new ParallelAnimationCollection();
            totalAnim.Add(backGround);
            totalAnim.Add(frontGround);

            return totalAnim;
        }
        #endregion
        #region FrontLinePush
        /// <summary>
        /// The side with the greater front push power pushes. The power difference buys pushes by
        /// paying pushCosts in sequence. With costs 2, 3, 5 and a difference of 6: 6 covers 2,
        /// leaving 4 and 1 push; 4 covers 3, leaving 1 and 2 pushes; 1 cannot cover 5, so the
        /// result is 2 pushes. Equal powers push nothing. Judge, Hide and the power reset are added
        /// whatever the outcome.
        /// </summary>
        protected virtual AnimationBlock FrontLinePush(ref bool frontLinePushHappened)
        {
            var currentLeftFrontPushPower = Field.GetFrontPushPower(Singletons.players.LeftPlayer);
            var currentRightFrontPushPower = Field.GetFrontPushPower(Singletons.players.RightPlayer);

            var diffAbs = Mathf.Abs(currentLeftFrontPushPower - currentRightFrontPushPower);
            var pushAmount = 0;
            for (var cost = 0; diffAbs >= Singletons.battleParameters.pushCosts[cost]; diffAbs -= Singletons.battleParameters.pushCosts[cost], cost++)
            {
                pushAmount++;
            }
            
            var combinedAnimation = new SequentialAnimationCollection();

            combinedAnimation.Add(Singletons.pushPowerCounter.Judge());
            
            if (currentLeftFrontPushPower > currentRightFrontPushPower)
            {
                // The flag is set whenever the powers differ, even when pushAmount is 0. A zero
                // draw makes PushForwardColumns return an empty animation.
                combinedAnimation.Add(PushForwardColumns(PickColumnsToPush(pushAmount, 0)));
                frontLinePushHappened = true;
            }
            else if (currentRightFrontPushPower > currentLeftFrontPushPower)
            {
                combinedAnimation.Add(PushForwardColumns(PickColumnsToPush(0, pushAmount)));
                frontLinePushHappened = true;
            }
            else
            {
                frontLinePushHappened = false;
            }

            combinedAnimation.Add(Singletons.pushPowerCounter.Hide());
            combinedAnimation.Add(Field.ResetFrontPushPower());

            return combinedAnimation;
        }

        /// <summary>
        /// Asks the calculator for candidate pushes weighted by inverse cost and draws one with the
        /// battle's own random source. The result maps column index to a signed amount: zero or
        /// positive for the left player, negative for the right.
        /// </summary>
        protected virtual Dictionary<int, int> PickColumnsToPush(int leftDesiredAmount, int rightDesiredAmount)
        {
            var desiredAmounts = new Dictionary<Player, int>
            {
                { Singletons.players.LeftPlayer, leftDesiredAmount },
                { Singletons.players.RightPlayer, rightDesiredAmount }
            };

            var dict = FrontLinePushCalculator.GetPossiblePushesWithInverseCosts(Singletons, ref desiredAmounts);
            var chosen = WeightedRandomDrawerInt<FrontLinePushCalculator.OnePush>.Draw(dict, Singletons.random.Range);
            Debug.Log($"Push:\n{chosen.ToString()}\nInverse cost: {dict[chosen]}");

            return chosen.dict;
        }
        /// <summary>
        /// Resolves a push per column. It first flips ownership of squares starting at the other
        /// side's front, skipping squares whose owner cannot change. It then clears the same number
        /// of units from the far edge, skipping captains. Finally it builds a backward and a
        /// forward move pass. A null map or an all-zero map yields an empty animation.
        /// </summary>
        public AnimationBlock PushForwardColumns(Dictionary<int, int> columns)
        {
            if (columns == null)
            { return AnimationBlock.EmptyAnimation; }

            var isZero = true;
            foreach (var kvp in columns)
            {
                if (kvp.Value != 0) { isZero = false; break; }
            }
            if (isZero)
            { return AnimationBlock.EmptyAnimation; }

            var spawnAnim = new ParallelAnimationCollection();


            var voiceAddedAnim = new ParallelAnimationCollection();

            var hasBeenRotationSwap = new HashSet<Square>();
            foreach (var kvp in columns)
            {
                var col = kvp.Key;
                Player playerToPush;
                if (kvp.Value >= 0)
                { playerToPush = Singletons.players.LeftPlayer; }
                else
                { playerToPush = Singletons.players.RightPlayer; }

                // The requested amount is clamped to what the column allows. A request of -4 where
                // only 1 is possible pushes 1 square for the right player.
                var pushAmount = Mathf.Min(Mathf.Abs(kvp.Value), Field.GetPossiblePushAmount(col, playerToPush));
                if (Singletons.battleAnalyzer != null)
                {
                    Singletons.battleAnalyzer.RegisterPush(playerToPush, pushAmount);
                }

                var temp = pushAmount;
                var row = Field.ColFront(col, playerToPush.OtherPlayer);
                // temp counts only squares that actually flipped, so the walk continues past
                // locked squares until enough have changed. Rows advance upward for a left push
                // and downward for a right push.
                while (temp > 0)
                {
                    var sq = Field.GetNormalSquare(col, row);
                    if (sq.OwnerCanBeChanged)
                    {
                        temp--;
                        sq.SetOwnerWithoutRotationSwap(sq.Owner.OtherPlayer);
                        // Rotation is not swapped here. The flipped squares are collected and
                        // swapped after the backward pass has been built.
                        hasBeenRotationSwap.Add(sq);
                        var owner = sq.Owner;
                        var sqLoc = sq.location;
                        // Owner and location are copied into locals, so the deferred color update
                        // uses the values at flip time.
                        voiceAddedAnim.Add(new SingleAnimation(() => sq.UpdateVisibleColor(owner, sqLoc)));
                    }
                    if (playerToPush == Singletons.players.LeftPlayer)
                    { row++; }
                    else
                    { row--; }
                }


                temp = pushAmount;
                // Scans from row Height-1 downward for a left push, or from row 0 upward for a
                // right push. Killed units are simply removed; living soldiers retreat and then
                // are removed. Captains are passed over and do not count toward temp.
                var pushingRow = playerToPush == Singletons.players.LeftPlayer ? Singletons.field.Height - 1 : 0;
                while (temp > 0)
                {
                    var pusingSquare = Field.GetNormalSquare(col, pushingRow);
                    if (pusingSquare.unit.HasBeenKilled || !(pusingSquare.unit.IsCaptainUnit))
                    {
                        temp--;

                        if (pusingSquare.unit.HasBeenKilled)
                        { spawnAnim.Add(pusingSquare.unit.Remove()); }
                        else
                        {
                            var oneSoldier = pusingSquare.unit as Soldier;
                            var moveAndRemove = new SequentialAnimationCollection();
                            spawnAnim.Add(moveAndRemove);
                            moveAndRemove.Add(oneSoldier.Retreat());
                            moveAndRemove.Add(oneSoldier.Remove());
                        }
                    }

                    if (playerToPush == Singletons.players.LeftPlayer)
                    { pushingRow--; }
                    else
                    { pushingRow++; }
                }
            }
            var totalAnim = new ParallelAnimationCollection();
            totalAnim.Add(PushForwardColumnsVoice(columns));

            var moves = new SequentialAnimationCollection();
            totalAnim.Add(moves);
            moves.Add(spawnAnim);

            var forwardMove1 = new ParallelAnimationCollection();
            moves.Add(forwardMove1);
            // The backward pass is requested before SwapRotation and the forward pass after it, so
            // each pass sees the square rotations that apply at its point in the push. Both passes
            // then play together.
            forwardMove1.Add(MoveAndRespawn(false, false, true, true));
            foreach (var sq in hasBeenRotationSwap)
            {
                sq.SwapRotation();
            }

            forwardMove1.Add(MoveAndRespawn(true, false, true, true));

            var forwardMove2 = new ParallelAnimationCollection();
            moves.Add(forwardMove2);
            forwardMove2.Add(voiceAddedAnim);

            // The ownership snapshot is taken at build time, after every flip, so the wall redraw
            // shows the final layout.
            var cso = Singletons.field.GetCurrentSquareOwnerships();
            forwardMove2.Add(() => Singletons.field.FieldWallsRedraw(cso));

            return totalAnim;
        }

        /// <summary>
        /// Picks a voice line for a push. Columns won by the self player go into left and columns
        /// lost go into right, taking the self player's side into account. Ties favor the push
        /// line: two columns won and two lost give BattleLinePush.
        /// </summary>
        protected AnimationBlock PushForwardColumnsVoice(Dictionary<int, int> columns)
        {
            var left = new HashSet<int>();
            var right = new HashSet<int>();

            foreach (var kvp in columns)
            {
                if (kvp.Value == 0) { continue; }
                else if (kvp.Value > 0 && Singletons.players.SelfIsLeft || kvp.Value < 0 && !Singletons.players.SelfIsLeft)
                {
                    left.Add(kvp.Key);
                }
                else
                {
                    right.Add(kvp.Key);
                }
            }
            
            HashSet<int> winRows;
            Situation voice;
            if (left.Count >= right.Count)
            {
                winRows = left;
                voice = Situation.BattleLinePush;
            }
            else
            {
                winRows = right;
                voice = Situation.BattleLinePushed;
            }

            // Alive self captains standing in any chosen column get equal weight. If none stand
            // there, every alive self captain becomes a candidate. This draw uses
            // UnityEngine.Random, not the battle's random source.
            var chosenCaptain = new Dictionary<Captain, float>();
            var aliveCaptains = Singletons.players.SelfPlayer.camp.GetAllAliveCaptains();
            foreach (var c in aliveCaptains)
            {
                if (winRows.Contains(c.Unit.Square.location.x))
                {
                    chosenCaptain.Add(c, 1);
                }
            }
            if (chosenCaptain.Count == 0)
            {
                foreach (var c in aliveCaptains)
                {
                    chosenCaptain.Add(c, 1);
                }
            }
            var chosen = WeightedRandomDrawer<Captain>.Draw(chosenCaptain, UnityEngine.Random.Range);
            return chosen.Unit.PlayVoice(voice, true);
        }
        #endregion

        #region Generic MoveAndRespawn
        /// <summary>
        /// Runs MoveAndRespawnCore and plays every unit's resulting sequence in parallel.
        /// </summary>
        private AnimationBlock MoveAndRespawn(bool forward, bool skipCaptains, bool pushMove = false, bool bothPlayers = true, Player player = null)
        {
            var unit2anims = MoveAndRespawnCore(forward, skipCaptains, pushMove, bothPlayers, player);
            var result = new ParallelAnimationCollection();
            foreach (var anim2unit in unit2anims)
            { result.Add(anim2unit.Value); }
            return result;
        }
        /// <summary>
        /// Moves units in repeated passes until a pass produces no request, with a cap of 1000
        /// passes. Each pass first collects requests from every unit on the field, filtered to one
        /// player when bothPlayers is false. Only after that does it run the requests, so all
        /// requests in a pass are gathered against the same board. Field.Respawn then fills empty
        /// spawns. Each unit's result plays its spawn, then its recolor, then its moves.
        /// </summary>
        private Dictionary<Unit, SequentialAnimationCollection> MoveAndRespawnCore(bool forward, bool skipCaptains, bool pushMove = false, bool bothPlayers = true, Player player = null)
        {
            if (!bothPlayers && player == null)
            { Debug.LogError("Please designate a Player for MoveAndRespawn if it's not both!"); }

            var freshReinforcement = new Dictionary<Unit, AnimationBlock>();
            var oldReinforcement = new Dictionary<Unit, AnimationBlock>();

            var alreadySpawn = new LinkedHashSet<Unit>();
            // for checking whether the unit photo is on spawn square.
            var originalSquare = new Dictionary<Unit, Square>();

            var unitAnims = new Dictionary<Unit, SequentialAnimationCollection>();

            var loopCount = 0;
            var unitAnimAdded = true;
            while (unitAnimAdded && loopCount < 1000)
            {
                loopCount++;

                var requestCollection = new Dictionary<Unit, List<Unit.MoveRequest>>();


                var updatableSquares = Field.AllSquares;

                for (var order = 0; order < updatableSquares.Count; order++)
                {
                    var unit = updatableSquares[order].unit;
                    if (unit != null)
                    {
                        if (bothPlayers || (!bothPlayers && unit.Owner == player))
                        {
                            Unit.MoveRequest request;
                            if (forward)
                            { request = updatableSquares[order].unit.RequestMoveForward(skipCaptains, pushMove, false); }
                            else
                            { request = updatableSquares[order].unit.RequestMoveBackward(pushMove, pushMove); }
                            if (request != null)
                            {
                                if (!requestCollection.TryGetValue(unit, out var unitRequests))
                                {
                                    unitRequests = new List<Unit.MoveRequest>();
                                    requestCollection.Add(unit, unitRequests);
                                }
                                unitRequests.Add(request);                                
                            }
                        }
                    }
                }

                foreach (var kvp in requestCollection)
                {
                    var unit = kvp.Key;
                    // The square held before the first move is kept, so the unit's overall start
                    // point can be compared with where it ended.
                    if (!originalSquare.ContainsKey(unit))
                    {
                        originalSquare.Add(unit, unit.Square);
                    }

                    if (!unitAnims.TryGetValue(unit, out var unitAnim))
                    {
                        unitAnim = new SequentialAnimationCollection();
                        unitAnims[unit] = unitAnim;
                    }

                    for (var q = 0; q < kvp.Value.Count; q++)
                    {
                        // Requests are delegates. Calling one performs the move now and returns
                        // its animation plus a flag saying the unit became a fresh reinforcement.
                        var requestReturn = kvp.Value[q]();
                        unitAnim.Add(requestReturn.anim);

                        if (requestReturn.freshReinforcement)
                        {
                            alreadySpawn.Add(unit);
                        }
                    }

                    // Front-line status is read after this pass's moves, and the pose reset is
                    // appended after them.
                    var originalUseful = unit.IsOnFrontLine;
                    unitAnim.Add(new SingleAnimation(() => unit.StopMovingPose(originalUseful)));
                }
                var newSpawnPairs = Field.Respawn();
                foreach (var kvp in newSpawnPairs)
                {
                    if (freshReinforcement.ContainsKey(kvp.Key))
                    {
                        // A unit respawned twice in one call logs an error and keeps its first
                        // spawn animation.
                        Debug.LogError("Unit spawned twice in same Move!");
                    }
                    else
                    {
                        freshReinforcement.Add(kvp.Key, kvp.Value);
                    }
                }
                
                unitAnimAdded = requestCollection.Count != 0;
            }
            
            if (loopCount >= 1000)
            { Debug.LogError("Infinite loop in Move stopped!"); }

            // Colors for units flagged as fresh reinforcements are chosen here, after all passes,
            // and their color animations are written into oldReinforcement.
            RecolorRespawnUnit(oldReinforcement, alreadySpawn);

            var result = new Dictionary<Unit, SequentialAnimationCollection>();
            foreach (var kvp in freshReinforcement)
            {
                if (!result.TryGetValue(kvp.Key, out var existOneAnim))
                {
                    existOneAnim = new SequentialAnimationCollection();
                    result.Add(kvp.Key, existOneAnim);
                }
                existOneAnim.Add(kvp.Value);
            }
            foreach (var kvp in oldReinforcement)
            {
                if (!result.TryGetValue(kvp.Key, out var existOneAnim))
                {
                    existOneAnim = new SequentialAnimationCollection();
                    result.Add(kvp.Key, existOneAnim);
                }
                existOneAnim.Add(kvp.Value);
            }
            foreach (var kvp in unitAnims)
            {
                var unit = kvp.Key;
                if (!result.TryGetValue(unit, out var existOneAnim))
                {
                    existOneAnim = new SequentialAnimationCollection();
                    result.Add(unit, existOneAnim);
                }
                // A unit that started and ended on spawn squares skips its step-by-step move and
                // just snaps to its final square.
                if (originalSquare[unit].IsSpawnSquare && unit.Square.IsSpawnSquare)
                {
                    var sq = unit.Square;
                    existOneAnim.Add(() => unit.UpdateVisiblePosition(sq));
                }
                else
                { existOneAnim.Add(kvp.Value); }

            }

            return result;
        }

        /// <summary>
        /// Re-rolls the colors of all the given units together until none of their squares forms a
        /// match. The squares are collected once, in insertion order, and the loop ends only when a
        /// draw yields no match. Each unit must be a Soldier and must not already be a key in
        /// colorAnimPerUnit. The chosen color is copied into the deferred visual update.
        /// </summary>
        protected virtual void RecolorRespawnUnit(Dictionary<Unit, AnimationBlock> colorAnimPerUnit, ICollection<Unit> freshReinforcements)
        {
            var involvingSquares = new LinkedHashSet<Square>();
            foreach (var frUnit in freshReinforcements)
            {
                involvingSquares.Add(frUnit.Square);
            }
            foreach (var frUnit in freshReinforcements)
            {
                frUnit.SetRandomColor();
            }
            while (Field.FindMatches(involvingSquares).Count != 0)
            {
                foreach (var frUnit in freshReinforcements)
                {
                    frUnit.SetRandomColor();
                }
            }
            foreach (var frUnit in freshReinforcements)
            {
                var temp = frUnit as Soldier;
                var soldierColor = temp.Color;
                colorAnimPerUnit.Add(temp, new SingleAnimation(() =>
                {
                    temp.UpdateVisibleColor(soldierColor);
                    temp.ChangeMaterialColor(true);
                }));
            }
        }
        #endregion
        #region Utility
        /// <summary>
        /// Both players start at zero. Overflow entries exist only for captains alive at this
        /// moment, and UpdateCaptainComboBonuses iterates exactly those captains.
        /// </summary>
        private void InitComboCounter()
        {
            this.comboCounter = new ComboCounter();
            this.comboCounter.comboCount = new Dictionary<Player, int>()
            {
                { this.Singletons.players.LeftPlayer, 0 },
                { this.Singletons.players.RightPlayer, 0 }
            };
            comboCounter.overflowCount = new Dictionary<Captain, int>();
            foreach (var c in this.Singletons.players.AllAliveCaptains)
            {
                comboCounter.overflowCount.Add(c, 0);
            }
        }

        /// <summary>
        /// Uses the captains alive when this is called and also clears the on-screen combo display.
        /// </summary>
        private AnimationBlock ResetCaptainComboBonuses()
        {
            var result = new ParallelAnimationCollection();
            foreach (var c in this.Singletons.players.AllAliveCaptains)
            {
                result.Add(c.ResetComboBonus());
            }
            result.Add(Singletons.battleGUI.comboCount.RemoveAll());
            return result;
        }

        private AnimationBlock UpdateCaptainComboBonuses()
        {
            var result = new ParallelAnimationCollection();
            // Each captain's bonus combines its owner's combo count with its own overflow count.
            foreach (var c in comboCounter.overflowCount.Keys)
            {
                result.Add(c.SetComboBonus(comboCounter.comboCount[c.Owner], comboCounter.overflowCount[c], false));
            }
            return result;
        }

        /// <summary>
        /// Appends each unit to the set for its key, creating the set on first use. Sets keep each
        /// unit once per key.
        /// </summary>
        private void GroupUnitsBy<T>(ref Dictionary<T, HashSet<Unit>> unitsPerT, IEnumerable<Unit> units, Func<Unit, T> keySelector)
        {
            foreach (var unit in units)
            {
                var key = keySelector(unit);
                if (!unitsPerT.TryGetValue(key, out var keyUnits))
                {
                    keyUnits = new HashSet<Unit>();
                    unitsPerT.Add(key, keyUnits);
                }
                keyUnits.Add(unit);
            }
        }

        /// <summary>
        /// Same grouping, but captain units and soldiers are sorted into separate maps under the
        /// same key.
        /// </summary>
        private void GroupUnitsBy<T>(ref Dictionary<T, HashSet<CaptainUnit>> captainsPerT, ref Dictionary<T, HashSet<Soldier>> soldiersPerT, IEnumerable<Unit> units, Func<Unit, T> keySelector)
        {
            foreach (var unit in units)
            {
                if (unit.IsCaptainUnit)
                {
                    var key = keySelector(unit);
                    if (!captainsPerT.TryGetValue(key, out var keyUnits))
                    {
                        keyUnits = new HashSet<CaptainUnit>();
                        captainsPerT.Add(key, keyUnits);
                    }
                    keyUnits.Add(unit.AsCaptainUnit);
                }
                else
                {
                    var key = keySelector(unit);
                    if (!soldiersPerT.TryGetValue(key, out var keyUnits))
                    {
                        keyUnits = new HashSet<Soldier>();
                        soldiersPerT.Add(key, keyUnits);
                    }
                    keyUnits.Add(unit as Soldier);
                }
            }
        }

        /// <summary>
        /// Produces a step whose action does nothing. It adds a position in the sequence and no
        /// visible effect.
        /// </summary>
        private AnimationBlock LogStateFinished(string state)
        {
            return new SingleAnimation(() =>
            {
            });
        }
        #endregion

        /// <summary>
        /// Per-turn counters: sets matched per player, and per-captain overflow summed over each
        /// set's size beyond three.
        /// </summary>
        private class ComboCounter
        {
            public Dictionary<Player, int> comboCount;
            public Dictionary<Captain, int> overflowCount;
        }
    }
}
