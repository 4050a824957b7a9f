/*
 * Implements a bow weapon whose attack reaches every square within a Manhattan distance of
 * attackRange around the wielder, and which damages only enemy captain units. GetRawShape lays out
 * the diamond with one square per protrusion. GetTargetCore sorts each square of the adjusted
 * shape into the Target's ordered targets map, and AttackAnim reads that map to build a nested
 * tree of parallel and sequential animation blocks. Successive body animation events of the
 * captain drive the tree: the first starts the charge effect, the second releases the arrow, and
 * the third starts the hits. DamageOneUnit builds each hit, and the hits play staggered by
 * hitStaggerTime.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using Belretec.CharacterBody;
using Belretec.Common;
using Belretec.Common.Collections;
using AnimationBlockLibrary;
using static Belretec.Battle.Square;
using Belretec.Common.Enum;


namespace Belretec.Battle
{
	public class Bow : Weapon
	{
		[SerializeField]
		AnimatorHelper bowChargeAnimationPrefab;
		[SerializeField]
		AnimatorHelper bowArrowAnimationPrefab;
		[SerializeField]
		AnimatorHelper bowHitAnimationPrefab;
		/// <summary>
		/// Delay that the StaggeredAnimationCollection in AttackAnim puts between the starts of
		/// successive captain hits.
		/// </summary>
		[SerializeField]
		float hitStaggerTime;

		/// <summary>
		/// Maximum Manhattan distance that GetRawShape covers; a range of 3 gives the 24 squares of
		/// a diamond without its centre.
		/// </summary>
		[SerializeField]
		private int attackRange = 3;

        public override WeaponType GetWeaponType(){
			return WeaponType.Bow;
		}

		/// <summary>
		/// Walks the quadrant where x and z are at least 0 and x + z is at most attackRange, then
		/// mirrors each cell into the other quadrants. The guards on x and z skip mirrors that
		/// would fall on the same cell, so an on-axis cell yields two entries and any other cell
		/// four, with no repeats. For example, x = 1, z = 0 adds only (1, 0) and (-1, 0).
		/// </summary>
		protected override Shape GetRawShape(){
			Shape ret = new Shape ();
			ret.shape = new List<LinkedHashSet<Square.SquareLoc>> ();

			for (int x = 0; x <= attackRange; x++) {
				for (int z = 0; z <= attackRange - x; z++) {
					// The wielder's own square is never part of the shape.
					if (x == 0 && z == 0) {
						continue;
					}

					// Each square becomes its own single-element protrusion.
					ret.shape.Add (new LinkedHashSet<SquareLoc> () { new SquareLoc (x, z) });
					if (z != 0) {
						ret.shape.Add (new LinkedHashSet<SquareLoc> () { new SquareLoc (x, -z) });
					}
					if (x != 0) {
						ret.shape.Add (new LinkedHashSet<SquareLoc> () { new SquareLoc (-x, z) });
					}
					if (x != 0 && z != 0) {
						ret.shape.Add (new LinkedHashSet<SquareLoc> () { new SquareLoc (-x, -z) });
					}
				}
			}

			return ret;
		}

		/// <summary>
		/// Classifies, for one attack, every square of the adjusted shape; targets keeps insertion
		/// order, and AttackAnim later uses that order as the hit order.
		/// </summary>
		private class Target : Weapon.Target{
			public enum CanAttack{
				No,
				Captain
			}
			public Shape shape;
			public IDictionary<SquareLoc, Tuple<CanAttack, Unit>> targets = new OrderedDictionary<SquareLoc, Tuple<CanAttack, Unit>>(new SquareLoc.SquareLocComparer());

			/// <summary>
			/// Collects only entries marked Captain whose unit exists and has not been killed, in
			/// the order the squares were added.
			/// </summary>
			public override ICollection<Unit> ValidTargets(){
				List<Unit> ret = new List<Unit> ();
				foreach (KeyValuePair<SquareLoc, Tuple<CanAttack, Unit>> target in targets) {
					if (target.Value.Item1 == CanAttack.Captain
						&& target.Value.Item2 != null
						&& !target.Value.Item2.HasBeenKilled) {
						ret.Add (target.Value.Item2);
					}
				}
				return ret;
			}
		}

		protected override Weapon.Target GetTarget(Shape adjustedShape){
			return GetTargetCore(adjustedShape);
		}

		/// <summary>
		/// Every square of the adjusted shape gets an entry. Squares for which
		/// Field.GetNormalSquare returns null are stored as No with no unit, so later lookups never
		/// miss a square.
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
					// A unit qualifies only when it is a captain, is not the wielder and has a
					// different owner. Allied or ordinary units are recorded as No but keep their
					// unit reference.
					if (unit != null && unit != captainUnit && unit.IsCaptainUnit && unit.Owner != captainUnit.Owner) {
						// 弓はブロック越しに攻撃できるので、視界が通ってなくてもターゲット
						ret.targets.Add (loc, Tuple.Create (Target.CanAttack.Captain, unit));
					} else {
						ret.targets.Add (loc, Tuple.Create (Target.CanAttack.No, unit));
					}
				}
			}

			return ret;
		}

		/// <summary>
		/// The as cast turns a Target built by another weapon class into null.
		/// </summary>
		protected override AnimationBlockLibrary.AnimationBlock AttackAnim(Dictionary<Unit,AnimationBlock> unitAnims, Weapon.Target target){
			return AttackAnim (unitAnims, target as Target);
		}

		/// <summary>
		/// Returns a parallel block of the captain's voice line and the attack sequence. The
		/// sequence enters the attack pose and then, alongside resetting the pose, runs the charge,
		/// release and hit stages, each gated on the next body animation event.
		/// </summary>
		private AnimationBlockLibrary.AnimationBlock AttackAnim(Dictionary<Unit,AnimationBlock> unitAnims, Target target){
			ParallelAnimationCollection ret = new ParallelAnimationCollection ();
			// The defeat voice line replaces the attack line when CheckTargetHasDyingCaptain
			// returns true for this target.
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
					ParallelAnimationCollection poseWaiter = new ParallelAnimationCollection ();
					attackAnim.Add (poseWaiter);
					poseWaiter.Add (new SingleAnimation (delegate(Action callback) {
						captainUnit.unitBody.FinishPoseAndResetToDefault ().Execute (callback);
					}));
					{
						SequentialAnimationCollection chargeAnim = new SequentialAnimationCollection ();
						poseWaiter.Add (chargeAnim);
						chargeAnim.Add (new SingleAnimation (delegate(Action callback) {
							captainUnit.unitBody.AddAnimationEventOneTimeListener (callback);
						}));
						{
							ParallelAnimationCollection charge = new ParallelAnimationCollection ();
							chargeAnim.Add (charge);

							SequentialAnimationCollection raiseArm = new SequentialAnimationCollection ();
							charge.Add (raiseArm);
							AnimatorHelper chargeEffect = null;
							// The charge effect is created only when this block runs, after the
							// first body event. It is parented to the left hand so it follows the
							// hand, and the next block relies on this one having set chargeEffect
							// first.
							raiseArm.Add (new SingleAnimation (delegate() {
								chargeEffect = Instantiate (bowChargeAnimationPrefab);
								chargeEffect.transform.parent = captainUnit.unitBody.leftHand;
								chargeEffect.transform.localPosition = Vector3.zero;
								chargeEffect.transform.localRotation = Quaternion.identity;
							}));
							raiseArm.Add (new SingleAnimation (delegate(Action callback) {
								chargeEffect.AddAnimationDeletedOneTimeListener (callback);
							}));

							// releaseArm runs in parallel with raiseArm, so the arrow waits only
							// for the second body event, not for the charge effect to be deleted.
							SequentialAnimationCollection releaseArm = new SequentialAnimationCollection ();
							charge.Add (releaseArm);
							releaseArm.Add (new SingleAnimation (delegate(Action callback) {
								captainUnit.unitBody.AddAnimationEventOneTimeListener (callback);
							}));
							{
								ParallelAnimationCollection attack = new ParallelAnimationCollection ();
								releaseArm.Add (attack);

								SequentialAnimationCollection arrowAnim = new SequentialAnimationCollection ();
								attack.Add (arrowAnim);
								AnimatorHelper arrowEffect = null;
								arrowAnim.Add (new SingleAnimation (delegate() {
									// The arrow is not parented: it starts at the hand's world
									// position at the moment of release and takes the captain's
									// facing.
									arrowEffect = Instantiate (bowArrowAnimationPrefab);
									arrowEffect.transform.position = captainUnit.unitBody.leftHand.position;
									arrowEffect.transform.rotation = captainUnit.transform.rotation;
								}));
								arrowAnim.Add (new SingleAnimation (delegate(Action callback) {
									arrowEffect.AddAnimationDeletedOneTimeListener (callback);
								}));

								// send hit effect in global coordinate
								// so that the effect creator has no parent
								SequentialAnimationCollection hitAnims = new SequentialAnimationCollection ();
								attack.Add (hitAnims);
								hitAnims.Add (new SingleAnimation (delegate(Action callback) {
									captainUnit.unitBody.AddAnimationEventOneTimeListener (callback);
								}));
								{
									ParallelAnimationCollection hittings = new ParallelAnimationCollection ();
									hitAnims.Add (hittings);

									// Hits start one after another, hitStaggerTime apart, in the
									// insertion order of target.targets.
									StaggeredAnimationCollection staggeredHits = new StaggeredAnimationCollection (this, hitStaggerTime);
									hittings.Add (staggeredHits);

									// Entries not marked Captain, entries without a unit, and
									// units with no damage animation in unitAnims are skipped, so
									// such a unit gets no hit effect either.
									foreach (KeyValuePair<SquareLoc,Tuple<Target.CanAttack,Unit>> targetUnit in target.targets) {
										if (targetUnit.Value.Item1 != Target.CanAttack.Captain) {
											continue;
										}

										Unit unit = targetUnit.Value.Item2;
										if (unit == null) {
											continue;
										}
										if (!unitAnims.ContainsKey (unit)) {
											continue;
										}

										staggeredHits.Add (DamageOneUnit (unit, unitAnims [unit]));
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
				hitEffect = Instantiate (bowHitAnimationPrefab);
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
	}
}
