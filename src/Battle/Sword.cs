/*
 * Defines the sword weapon: a nine-square attack area split into five ordered groups, a per-square
 * target classification, and the attack animation. Weapon.Attack rotates and shifts GetRawShape,
 * passes the result to GetTarget, and later calls AttackAnim with the unit animations from the
 * batch attack. AttackAnim reads the per-square table that GetTargetCore filled in. Each animation
 * event of the sword effect releases the next group in turn. Each hit unit gets its own hit
 * effect, and that effect's event starts the unit's received animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Collections;
using Belretec.Common.Enum;
using Belretec.CharacterBody;
using Elrezo;
using UnityEngine;

namespace Belretec.Battle
{
    public class Sword : Weapon
    {
        /// <summary>
        /// Spawned once per attack at the weapon's position. Its animation events pace the hit
        /// groups, and its deletion marks the end of the swing.
        /// </summary>
        [SerializeField] AnimatorHelper swordAnimationPrefab;
        /// <summary>
        /// Spawned on each hit unit by DamageOneUnit; its animation event starts that unit's
        /// received animation.
        /// </summary>
        [SerializeField] AnimatorHelper swordAnimationHitPrefab;

        public override WeaponType GetWeaponType()
        {
            return WeaponType.Sword;
        }

        protected override Shape GetRawShape()
        {
            // Offsets are relative to the attacker before rotation, so they apply as written for
            // the left player. Group order is the hit order in AttackAnim: (-1,0), then the two
            // (-1,y) squares, the (0,y) squares, the (1,y) squares, and last (1,0). Five
            // sword-effect events are therefore awaited.
            return new Shape() {
                shape = new List<LinkedHashSet<Square.SquareLoc>>() {
                    new LinkedHashSet<Square.SquareLoc>() { new Square.SquareLoc(-1, 0) },
                    new LinkedHashSet<Square.SquareLoc>() { new Square.SquareLoc(-1, 1), new Square.SquareLoc(-1, 2) },
                    new LinkedHashSet<Square.SquareLoc>() { new Square.SquareLoc(0, 1), new Square.SquareLoc(0, 2) },
                    new LinkedHashSet<Square.SquareLoc>() { new Square.SquareLoc(1, 1), new Square.SquareLoc(1, 2) },
                    new LinkedHashSet<Square.SquareLoc>() { new Square.SquareLoc(1, 0) }
                }
            };
        }

        protected override Weapon.Target GetTarget(Shape adjustedShape)
        {
            return GetTargetCore(adjustedShape);
        }

        /// <summary>
        /// Classifies every square of the adjusted shape and keys it by location, so AttackAnim can
        /// look up each square by the same SquareLoc.
        /// </summary>
        private Target GetTargetCore(Shape adjustedShape)
        {
            // Record the position if attacked (for not-found, the 2nd argument is null)
            var targets = new Target() {
                shape = adjustedShape,
            };

            foreach (var line in adjustedShape.shape) {
                foreach (var l in line) {
                    var square = Field.GetNormalSquare(l);

                    if (square != null) {
                        var to = square.unit;

                        // A square is attackable only if it holds a unit other than the attacker
                        // that belongs to another owner; in battle testing, own units other than
                        // the attacker count too. Example: an ally in the area is recorded as No
                        // with that ally, so it is neither damaged nor returned by ValidTargets.
                        if (to != null && to != captainUnit && (to.Owner != captainUnit.Owner || Singletons.controller.BattleTesting)) {
                            targets.targets.Add(l, Tuple.Create(Target.CanAttack.Unit, to));
                        } else {
                            targets.targets.Add(l, Tuple.Create(Target.CanAttack.No, to));
                        }
                    }
                    else {
                        // Locations for which Field.GetNormalSquare returns null still get an
                        // entry, so the lookup in AttackAnim finds every shape square.
                        targets.targets.Add(l, Tuple.Create(Target.CanAttack.No, (Unit)null));
                    }
                }
            }

            return targets;
        }

        protected override AnimationBlockLibrary.AnimationBlock AttackAnim(Dictionary<Unit, AnimationBlockLibrary.AnimationBlock> unitAnims, Weapon.Target target)
        {
            // Relies on GetTarget having built a Sword Target; the cast gives access to the
            // per-square table.
            return AttackAnim(unitAnims, target as Target);
        }

        private AnimationBlockLibrary.AnimationBlock AttackAnim(Dictionary<Unit, AnimationBlockLibrary.AnimationBlock> unitAnims, Target target)
        {
            var allAnims = new AnimationBlockLibrary.ParallelAnimationCollection();

            // If any valid target is a dying captain, the defeat line plays instead of the attack
            // line. The voice runs alongside the whole swing.
            if (!CheckTargetHasDyingCaptain(target)) {
                allAnims.Add(captainUnit.PlayVoice(Situation.BattleAttack, true));
            }
            else {
                allAnims.Add(captainUnit.PlayVoice(Situation.BattleEnemyDefeated, true));
            }

            var captainPosParallel = new AnimationBlockLibrary.SequentialAnimationCollection();
            allAnims.Add(captainPosParallel);

            // attack wait
            captainPosParallel.Add(new AnimationBlockLibrary.SingleAnimation(callback => {
                captainUnit.unitBody.EnterPoseAnim(CaptainUnitBody.Pose.Attack).Execute(callback);
            }));

            var poseParallel = new AnimationBlockLibrary.ParallelAnimationCollection();
            // Returning to the default pose runs alongside the strike sequence rather than before
            // it.
            poseParallel.Add(new AnimationBlockLibrary.SingleAnimation(callback => {
                    captainUnit.unitBody.FinishPoseAndResetToDefault().Execute(callback);
                }));
            captainPosParallel.Add(poseParallel);

            var parallel = new AnimationBlockLibrary.SequentialAnimationCollection();
            poseParallel.Add(parallel);

            // Waits for the attacker body's next animation event before the sword effect is
            // spawned.
            parallel.Add(new AnimationBlockLibrary.SingleAnimation(callback => {
                captainUnit.unitBody.AddAnimationEventOneTimeListener(callback);
            }));

            AnimatorHelper swordAnim = null;

            // The listener steps below run only after this step, because they read the swordAnim
            // captured here and set by it.
            parallel.Add(new AnimationBlockLibrary.SingleAnimation(() => {
                swordAnim = Instantiate(swordAnimationPrefab);
                swordAnim.transform.position = transform.position;
                swordAnim.transform.rotation = captainUnit.transform.rotation;
            }));

            var parallel1 = new AnimationBlockLibrary.ParallelAnimationCollection();
            parallel.Add(parallel1);

            // The swing ends only when the sword effect is deleted and every hit chain nested in
            // parallel2 has finished.
            parallel1.Add(new AnimationBlockLibrary.SingleAnimation(callback => {
                swordAnim.AddAnimationDeletedOneTimeListener(callback);
            }));

            var parallel2 = new AnimationBlockLibrary.ParallelAnimationCollection();
            parallel1.Add(parallel2);

            // Each iteration nests the next group inside the previous one. Event 1 releases group
            // 1's damage and, at the same time, waits for event 2, and so on. With five groups,
            // group 3 is hit on the third event while groups 1 and 2 may still be animating.
            foreach (var line in target.shape.shape) {
                var parallel3 = new AnimationBlockLibrary.SequentialAnimationCollection();
                parallel2.Add(parallel3);
                
                parallel3.Add(new AnimationBlockLibrary.SingleAnimation(callback => {
                    swordAnim.AddAnimationEventOneTimeListener(callback);
                }));

                // Reassigning parallel2 to a collection inside parallel3 is what makes the next
                // group wait for the next event.
                parallel2 = new AnimationBlockLibrary.ParallelAnimationCollection();
                parallel3.Add(parallel2);

                var parallel4 = new AnimationBlockLibrary.ParallelAnimationCollection();
                parallel2.Add(parallel4);

                foreach (var l in line) {
                    var t = target.targets[l];

                    if (t.Item1 == Target.CanAttack.Unit) {
                        var to = t.Item2;
                        
                        // Units without an entry in unitAnims get no hit effect, even if they were
                        // classified as attackable.
                        if (to != null && unitAnims.ContainsKey(to)) {
                            parallel4.Add(DamageOneUnit(to, unitAnims[to]));
                        }
                    }
                }
            }

            return allAnims;
        }

        /// <summary>
        /// Builds one unit's hit: spawn the hit effect, then wait for its deletion while, in
        /// parallel, playing receivedAnim after the effect's animation event.
        /// </summary>
        private AnimationBlockLibrary.AnimationBlock DamageOneUnit(Unit target, AnimationBlockLibrary.AnimationBlock receivedAnim)
        {
            var parallel = new AnimationBlockLibrary.SequentialAnimationCollection();

            AnimatorHelper hitEffect = null;

            parallel.Add(new AnimationBlockLibrary.SingleAnimation(() => {
                hitEffect = Instantiate(swordAnimationHitPrefab);
                hitEffect.transform.position = target.transform.position;
                hitEffect.transform.rotation = target.transform.rotation;
            }));

            var parallel1 = new AnimationBlockLibrary.ParallelAnimationCollection();
            parallel.Add(parallel1);

            parallel1.Add(new AnimationBlockLibrary.SingleAnimation(callback => {
                hitEffect.AddAnimationDeletedOneTimeListener(callback);
            }));

            var parallel2 = new AnimationBlockLibrary.SequentialAnimationCollection();
            parallel1.Add(parallel2);

            parallel2.Add(new AnimationBlockLibrary.SingleAnimation(callback => {
                hitEffect.AddAnimationEventOneTimeListener(callback);
            }));

            parallel2.Add(receivedAnim);

            return parallel;
        }

        /// <summary>
        /// The sword shows only the per-unit target markers, not the extra area marker that the
        /// base class adds.
        /// </summary>
        protected override void ShowTargetArea(Unit target)
        {
            // do nothing
        }

        /// <summary>
        /// Hides Weapon.Target behind a table that maps each shape square to whether it can be
        /// attacked and the unit found there, which is null for empty or missing squares.
        /// </summary>
        private new class Target : Weapon.Target
        {
            public Shape shape;
            public IDictionary<Square.SquareLoc, Tuple<CanAttack, Unit>> targets = new OrderedDictionary<Square.SquareLoc, Tuple<CanAttack, Unit>>(new Square.SquareLoc.SquareLocComparer());

            public override ICollection<Unit> ValidTargets()
            {
                var ret = new List<Unit>();

                foreach (var target in targets) {
                    // Killed units are excluded even if they were attackable when the table was
                    // built.
                    if (target.Value.Item1 == CanAttack.Unit && target.Value.Item2 != null && !target.Value.Item2.HasBeenKilled) {
                        ret.Add(target.Value.Item2);
                    }
                }

                return ret;
            }

            public enum CanAttack
            {
                No,
                Unit,
            }
        }
    }
}
