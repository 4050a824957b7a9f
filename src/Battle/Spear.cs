/*
 * Implements a spear weapon that strikes straight ahead along a line of attackRange squares and
 * damages any enemy unit, captain or not. GetRawShape builds the line as one protrusion per
 * square, and GetTargetCore sorts each square into the ordered targets map. AttackAnim builds the
 * animation tree from both the adjusted shape and that map. After the captain's body animation
 * event, a single spear effect is spawned, and each of that effect's own animation events advances
 * the strike by one protrusion, playing the hits in it through DamageOneUnit.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using Belretec.CharacterBody;
using Belretec.Common;
using Belretec.Common.Collections;
using Belretec.Common.Enum;
using AnimationBlockLibrary;
using static Belretec.Battle.Square;

namespace Belretec.Battle
{
	public class Spear : Weapon
	{
		[SerializeField]
		AnimatorHelper spearAnimationPrefab;
		[SerializeField]
		AnimatorHelper spearAnimationHitPrefab;

		/// <summary>
		/// Number of squares in the line; a value of 5 gives (0, 1) through (0, 5) in raw shape
		/// coordinates.
		/// </summary>
		[SerializeField]
		private int attackRange = 5;
        public override WeaponType GetWeaponType(){
			return WeaponType.Spear;
		}

		/// <summary>
		/// Starts at z = 1 so the wielder's square is excluded, and adds each square as its own
		/// protrusion in order of increasing distance.
		/// </summary>
		protected override Shape GetRawShape(){
			Shape ret = new Shape ();
			ret.shape = new List<LinkedHashSet<SquareLoc>> ();

			for (int z = 1; z <= attackRange; z++) {
				ret.shape.Add (new LinkedHashSet<SquareLoc> () { new SquareLoc (0, z) });
			}

			return ret;
		}

		/// <summary>
		/// Unlike the bow's Target, CanAttack.Unit here marks any enemy unit; ValidTargets keeps
		/// those that exist and have not been killed.
		/// </summary>
		private class Target : Weapon.Target{
			public enum CanAttack{
				No,
				Unit
			}
			public Shape shape;
			public IDictionary<SquareLoc, Tuple<CanAttack, Unit>> targets = new OrderedDictionary<SquareLoc, Tuple<CanAttack, Unit>>(new SquareLoc.SquareLocComparer());

			public override ICollection<Unit> ValidTargets(){
				List<Unit> ret = new List<Unit> ();
				foreach (KeyValuePair<SquareLoc, Tuple<CanAttack, Unit>> target in targets) {
					if (target.Value.Item1 == CanAttack.Unit
					    && target.Value.Item2 != null
					    && !target.Value.Item2.HasBeenKilled) {
						ret.Add (target.Value.Item2);
					}
				}
				return ret;
			}
		}

		protected override Weapon.Target GetTarget(Shape adjustedShape){
			return GetTargetCore (adjustedShape);
		}

		/// <summary>
		/// Records every square of the adjusted shape. Off-field squares become No with no unit,
		/// and a unit qualifies when it is not the wielder and has a different owner, whether or
		/// not it is a captain.
		/// </summary>
		private Target GetTargetCore(Shape adjustedShape){
			Target ret = new Target ();
			ret.shape = adjustedShape;

			foreach (LinkedHashSet<SquareLoc> protrusion in adjustedShape.shape) {
				foreach (SquareLoc loc in protrusion) {
					Square square = Field.GetNormalSquare (loc);
					if (square == null) {
						ret.targets.Add (loc, Tuple.Create (Target.CanAttack.No, (Unit)null));
						continue;
					}
					Unit unit = square.unit;
					if (unit != null && unit != captainUnit && unit.Owner != captainUnit.Owner) {
						ret.targets.Add (loc, Tuple.Create (Target.CanAttack.Unit, unit));
					} else {
						ret.targets.Add (loc, Tuple.Create (Target.CanAttack.No, unit));
					}
				}
			}

			return ret;
		}

		protected override AnimationBlock AttackAnim(Dictionary<Unit,AnimationBlock> unitAnims, Weapon.Target target){
			return AttackAnim (unitAnims, target as Target);
		}

		/// <summary>
		/// Returns a parallel block of the voice line and the attack sequence. After the attack
		/// pose, the pose reset runs alongside the spear stage, which waits for one body animation
		/// event before spawning the spear effect.
		/// </summary>
		AnimationBlock AttackAnim(Dictionary<Unit,AnimationBlock> unitAnims, Target target){
			ParallelAnimationCollection ret = new ParallelAnimationCollection ();
			if (!CheckTargetHasDyingCaptain (target)) {
				ret.Add (captainUnit.PlayVoice (Situation.BattleAttack, true));
			} else {
				ret.Add (captainUnit.PlayVoice (Situation.BattleEnemyDefeated, true));
			}
			{
				SequentialAnimationCollection attackAnim = new SequentialAnimationCollection ();
				ret.Add (attackAnim);

                attackAnim.Add (new SingleAnimation (delegate(Action callback) {
					captainUnit.unitBody.EnterPoseAnim (CaptainUnitBody.Pose.Attack).Execute (callback);
				}));
                {
                    ParallelAnimationCollection poseWaiter = new ParallelAnimationCollection();
                    attackAnim.Add(poseWaiter);
                    poseWaiter.Add(new SingleAnimation(delegate (Action callback) {
                        captainUnit.unitBody.FinishPoseAndResetToDefault().Execute(callback);
                    }));
                    {
						SequentialAnimationCollection spearAnimWaiter = new SequentialAnimationCollection ();
						poseWaiter.Add (spearAnimWaiter);
						spearAnimWaiter.Add (new SingleAnimation (delegate(Action callback) {
							captainUnit.unitBody.AddAnimationEventOneTimeListener (callback);
						}));
						// The spear effect is placed at this weapon object's own position, not at
						// the hand, and takes the captain's facing.
						AnimatorHelper spearAnim = null;
						spearAnimWaiter.Add (new SingleAnimation (
							delegate() {
								spearAnim = Instantiate (spearAnimationPrefab);
								spearAnim.transform.position = transform.position;
								spearAnim.transform.rotation = captainUnit.transform.rotation;
							}));
						// The strike chain runs alongside the wait for the spear effect's
						// deletion, so this stage ends only when the effect is gone and every hit
						// has finished.
						ParallelAnimationCollection waitUntilDoneOrRemove = new ParallelAnimationCollection ();
						spearAnimWaiter.Add (waitUntilDoneOrRemove);
						waitUntilDoneOrRemove.Add (new SingleAnimation (delegate(Action callback) {
							spearAnim.AddAnimationDeletedOneTimeListener (callback);
						}));
						{
							ParallelAnimationCollection spear = new ParallelAnimationCollection ();
							waitUntilDoneOrRemove.Add (spear);

							// send hit effect in global coordinate
							// so that the effect creator has no parent
							foreach (LinkedHashSet<SquareLoc> protrusion in target.shape.shape) {
                                SequentialAnimationCollection attack = new SequentialAnimationCollection ();
                                spear.Add (attack);
                                attack.Add (new SingleAnimation (delegate(Action callback) {
                                    spearAnim.AddAnimationEventOneTimeListener (callback);
                                }));
                                spear = new ParallelAnimationCollection ();
                                attack.Add (spear);
                                {
                                    // Units within one protrusion are hit together, not staggered.
                                    ParallelAnimationCollection hittings = new ParallelAnimationCollection ();
                                    spear.Add (hittings);

									foreach (SquareLoc squareLoc in protrusion) {
										// GetTargetCore filled targets from this same shape, so
										// the lookup finds every square.
										Tuple<Target.CanAttack, Unit> unitTarget = target.targets [squareLoc];
										if (unitTarget.Item1 != Target.CanAttack.Unit) {
											continue;
										}
										Unit unit = unitTarget.Item2;
										if (unit == null) {
											continue;
										}
										if (!unitAnims.ContainsKey (unit)) {
											continue;
										}
										hittings.Add (DamageOneUnit (unit, unitAnims [unit]));
									}
								}
							}
						}
					}
				}
			}
			
			return ret;
		}

		// <param name="receivedAnim">ダメージアニメーション</param>
		AnimationBlock DamageOneUnit(Unit target, AnimationBlock receivedAnim){
			SequentialAnimationCollection damaging = new SequentialAnimationCollection ();

			AnimatorHelper hitEffect = null;
			damaging.Add (new SingleAnimation (delegate() {
				hitEffect = Instantiate (spearAnimationHitPrefab);
				hitEffect.transform.position = target.transform.position;
				hitEffect.transform.rotation = target.transform.rotation;
			}));
			{
				ParallelAnimationCollection hitAndReceive = new ParallelAnimationCollection ();
				damaging.Add (hitAndReceive);
				hitAndReceive.Add (new SingleAnimation (delegate(Action callback) {
					hitEffect.AddAnimationDeletedOneTimeListener (callback);
				}));
				{
					SequentialAnimationCollection hit = new SequentialAnimationCollection ();
					hitAndReceive.Add (hit);
					hit.Add (new SingleAnimation (delegate(Action callback) {
						hitEffect.AddAnimationEventOneTimeListener (callback);
					}));
					hit.Add (receivedAnim);
				}
			}
			return damaging;
		}

		/// <summary>
		/// The empty body means a Spear does nothing when asked to show a target's area.
		/// </summary>
		protected override void ShowTargetArea(Unit target){
		}
	}
}
