/*
 * Represents a captain on the battle board and builds its battle behaviour as chains of animation
 * blocks that run only when executed. The callback form of Init first makes sure a weapon exists,
 * then builds the attachments in order: status ring, voice, skill touch effect, burst effect and
 * nameplate. Damage goes through Attacked, which checks invulnerability, may pass the hit to the
 * protecting captain through AttackedAsProtector, and otherwise scales it by status effects. Both
 * paths apply damage in an outer step and build animations in an inner step. Several flags tie the
 * animations together: bodyAwayProtecting, KillAnimBeginDone, RemoveAnimDone, AttackPrimed and
 * skillTouchEffectVisible. LogicalCloneInit and UpdateLogicalCloneReferences copy this state into
 * clones.
 */
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Battle.StatusEffects;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Belretec.CharacterBody;
using Belretec.Battle.LogicalClone;
using AnimationBlockLibrary;

namespace Belretec.Battle
{
	public class CaptainUnit : Unit
	{
		public Captain captain;
		[SerializeField]
		CaptainNameplate nameplate;
		[SerializeField]
		CaptainVoice captainVoice;
		public CaptainAura aura;
		[SerializeField]
		CaptainUnitStatusRound status;
		public CaptainUnitBody unitBody;
		protected AnimatorHelper lightBallBurst;
		/// <summary>
		/// When set, Attacked sends all incoming damage to this captain's AttackedAsProtector.
		/// Clones copy it, and UpdateLogicalCloneReferences then remaps it through the clone
		/// manager.
		/// </summary>
		public CaptainUnit isProtectedBy;
		public Common.UI.Input.Single.SingleTouchEventTrigger eventTrigger;
		/// <summary>
		/// True from the start of MoveToProtect until the end of MoveBackFromProtect. While it is
		/// set, AttackedAnim and KillAnimBegin called with their check flag skip their animation,
		/// because the body has left its square.
		/// </summary>
		bool bodyAwayProtecting = false;
		public Weapon weapon;
		[SerializeField]
		SkillTouchEffect skillTouchEffect;
		/// <summary>
		/// Backing field for SkillTouchEffectVisible. The Visible setter restores it after hiding,
		/// so it keeps the wanted state while the unit is hidden.
		/// </summary>
		bool skillTouchEffectVisible;

		/// <summary>
		/// Durations, in seconds, passed to RotateToCR and MoveToCR by the protect jump coroutines.
		/// </summary>
		[SerializeField]
		float moveToProtectMoveTime = .1f;
		[SerializeField]
		float moveToProtectRotateTime = .1f;
		[SerializeField]
		float moveBackFromProtectMoveTime = .1f;
		[SerializeField]
		float moveBackFromProtectRotateTime = .1f;

		/// <summary>
		/// Damage strictly above max health times this fraction plays the big-damage voice.
		/// Example: max health 1000 and 0.3 give 300, so 301 is big and 300 is small.
		/// </summary>
		public float bigDamageFraction = .3f;
	
		public override bool IsCaptainUnit
		{
			get
			{
				return true;
			}
		}

		public override CaptainUnit AsCaptainUnit
		{
			get
			{
				return this;
			}
		}

		public override CaptainUnit MyCaptainUnit
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// If no weapon exists, the weapon is created asynchronously, parented at this unit's
		/// origin, and only then is the block-building Init run. The weapon has to come first
		/// because the status ring and InitBody read its type. The built block is handed to
		/// executionCallback, not executed.
		/// </summary>
		public void Init(Singletons singletons, Square square, Captain captain, WeaponType weaponType, Action<AnimationBlock> executionCallback)
		{
			if (this.weapon == null)
			{
				StartCoroutine(Weapon.CreateCR(weaponType, (Weapon weapon) =>
					{
						this.weapon = weapon;
						this.weapon.captainUnit = this;

						this.weapon.transform.parent = transform;
						this.weapon.transform.localPosition = Vector3.zero;
						this.weapon.transform.localRotation = Quaternion.identity;

						var ab = Init(singletons, square, captain);
						executionCallback(ab);
					}));
			}
			else
			{
				var ab = Init(singletons, square, captain);
				executionCallback(ab);
			}
		}

		/// <summary>
		/// captain and Color are assigned at once, but the steps added to ret run in order only
		/// when the returned block is executed.
		/// </summary>
		public AnimationBlock Init(Singletons singletons, Square square, Captain captain)
		{
			SequentialAnimationCollection ret = new SequentialAnimationCollection();
			this.captain = captain;
			Color = captain.Color;

			ret.Add(Init(singletons, square, captain.Owner, false));
			ret.Add(() =>
				{
					// Cleared so that a reused unit can play its death start again.
					KillAnimBeginDone = false;
				});

			// Captured when the block is built, so the status ring uses this color even if Color
			// changes before the step runs.
			UnitColor color = Color;

			ret.Add(new SingleAnimation((Action callback) =>
				{
					// The ring may already exist from CreateBase or a serialized reference. It is
					// created only when missing.
					if (status == null)
					{
						status = Factories.Instance.factory.CaptainUnitStatusRound();
						status.transform.parent = transform;
						status.transform.localPosition = Vector3.zero;
						status.transform.rotation = Quaternion.identity;
					}
					// The last argument is true when this captain belongs to the local player.
					status.Init(color, weapon.GetWeaponType(), (captain.Owner == singletons.players.SelfPlayer));
					callback();
				}));

			ret.Add(new SingleAnimation((Action callback) =>
				{
					// The first time, the voice is loaded by a coroutine and the step waits for it
					// to load. Later it is only reinitialised for the card id.
					if (captainVoice == null)
					{
						StartCoroutine(CaptainVoice.CreateCR(captain.CardData.id,
							() => Singletons.controller.TalkSearchResult,
							(CaptainVoice captainVoice) =>
							{
								this.captainVoice = captainVoice;
								this.captainVoice.transform.parent = transform;
								this.captainVoice.transform.localPosition = Vector3.zero;
								this.captainVoice.transform.localRotation = Quaternion.identity;

								callback();
							}));
					}
					else
					{
						CaptainVoice.Init(captain.CardData.id, 
							() => Singletons.controller.TalkSearchResult);
						callback();
					}
				}));

			ret.Add(new SingleAnimation((Action callback) =>
				{
					// A new touch effect is created each time this step runs.
					skillTouchEffect = Factories.Instance.factory.SkillTouchEffect();
					skillTouchEffect.transform.SetParentOrigin(transform);
					skillTouchEffect.SetColor((int)Color);
					// Goes through the property so that both the field and the effect object are
					// hidden.
					SkillTouchEffectVisible = false;
					callback();
				}));

			ret.Add(new SingleAnimation(() =>
				{
					// Kept inactive until LightBallBurst turns it on.
					lightBallBurst = Factories.Instance.factory.LightballBurst(Color);
					lightBallBurst.transform.SetParentOrigin(transform);
					lightBallBurst.gameObject.SetActive(false);
				}));

			ret.Add(() =>
				{
					nameplate.Init(this.captain);
				});

			ret.Add(new SingleAnimation(() =>
				{
					// Runs last, once the ring and aura exist, to match the shown health and
					// charge to the captain's visible values.
					UpdateVisibleHealth();
					UpdateVisibleSkillCharge();
				}));

			return ret;
		}

		/// <summary>
		/// Copies battle state from the source captain unit. A missing weapon is instantiated from
		/// the source's weapon, an existing one is reused, and then the weapon copies its own
		/// state. If the source has no weapon, this unit's weapon object is destroyed.
		/// </summary>
		public override void LogicalCloneInit(Unit source, LogicalCloneManager cm)
		{
			base.LogicalCloneInit(source, cm);
			CaptainUnit castedSource = source as CaptainUnit;
			captain = castedSource.captain;
			KillAnimBeginDone = castedSource.KillAnimBeginDone;

			if (castedSource.weapon != null)
			{
				if (weapon == null)
				{
					weapon = Instantiate(castedSource.weapon);
					weapon.transform.parent = transform;
					weapon.transform.localPosition = Vector3.zero;
					weapon.transform.localRotation = Quaternion.identity;
				}
				weapon.LogicalCloneInit(castedSource.weapon, cm);
			}
			else if (weapon != null)
			{
				Destroy(weapon.gameObject);
			}

			// Still points at the source's protector here. UpdateLogicalCloneReferences remaps it
			// later.
			isProtectedBy = castedSource.isProtectedBy;
			bodyAwayProtecting = castedSource.bodyAwayProtecting;
			bigDamageFraction = castedSource.bigDamageFraction;

			AttackPrimed = castedSource.AttackPrimed;

			moveToProtectMoveTime = castedSource.moveToProtectMoveTime;
			moveBackFromProtectMoveTime = castedSource.moveBackFromProtectMoveTime;
		}

		/// <summary>
		/// Remaps captain, weapon and protector to their counterparts in the clone manager. Weapon
		/// is skipped when there is none.
		/// </summary>
		public override void UpdateLogicalCloneReferences(LogicalCloneManager cm)
		{
			base.UpdateLogicalCloneReferences(cm);
			cm.UpdateThis(ref captain);
			if (weapon != null)
			{
				cm.UpdateThis(ref weapon);
			}
			cm.UpdateThis(ref isProtectedBy);
		}

		/// <summary>
		/// When showing, the stored flag is applied again so the touch effect comes back in its
		/// earlier state. When hiding, the effect is turned off but the field is restored. Example:
		/// the effect is on, hiding turns it off while the field stays true, and showing turns it
		/// back on.
		/// </summary>
		public override bool Visible
		{
			set
			{
				base.Visible = value;
				if (value)
				{
					SkillTouchEffectVisible = SkillTouchEffectVisible;
				}
				else
				{
					var oldValue = SkillTouchEffectVisible;
					SkillTouchEffectVisible = value;
					skillTouchEffectVisible = oldValue;
				}
			}
		}

		/// <summary>
		/// The block completes when the nameplate calls back from Show.
		/// </summary>
		public AnimationBlock ShowNameplate()
		{
			return new SingleAnimation((Action callback) =>
				{
					nameplate.Show(callback);
				});
		}

		public CaptainVoice CaptainVoice
		{
			get
			{
				return captainVoice;
			}
		}

		/// <summary>
		/// With waitForFinish the block completes when the voice's PlayAB finishes. Otherwise it
		/// starts the voice through the parameterless form, which does not wait for it.
		/// </summary>
		public AnimationBlock PlayVoice(Situation situation, bool waitForFinish = true)
		{
			if (waitForFinish)
			{
				return new SingleAnimation((Action callback) =>
					{
						CaptainVoice.PlayAB(situation).Execute(callback);
					});
			}
			else
			{
				return new SingleAnimation(() =>
					{
						CaptainVoice.Play(situation);
					});
			}
		}


		/// <summary>
		/// Hands the voice over and clears the field, so this unit drops its reference and a later
		/// Init would create a new voice.
		/// </summary>
		public CaptainVoice GetVoiceForResult()
		{
			var ret = captainVoice;
			captainVoice = null;
			return ret;
		}

		/// <summary>
		/// A color change also rebuilds the aura and stencil.
		/// </summary>
		protected override void UpdateEffectsColor(UnitColor color)
		{
			base.UpdateEffectsColor(color);
			UpdateAura(color);
		}

		/// <summary>
		/// UnitBase is the status ring, so the ring material follows the color too.
		/// </summary>
		public override void UpdateVisibleColor(UnitColor color)
		{
			base.UpdateVisibleColor(color);
			UnitBase.SetColorMaterial(color);
		}

		/// <summary>
		/// Write-only. It needs aura to be set.
		/// </summary>
		public bool SkillFullChargeVisible
		{
			set
			{
				aura.EnableCharge(value);
			}
		}

		/// <summary>
		/// Destroys any old aura and creates a new one unless the color is None, facing it by side.
		/// Then it sets the stencil.
		/// </summary>
		protected void UpdateAura(UnitColor color)
		{
			if (aura != null)
			{
				aura.DestroyThis();
			}
			
			if (color != UnitColor.None)
			{
				aura = Factories.Instance.factory.CaptainAura(color);
				aura.SetCaptain(unitBody, !(captain.IsSelf));
			}
			SetStencil((int)color);
		}

		/// <summary>
		/// Adds 10 for the local player's captain and 20 for the opponent's to the color value.
		/// Example: a color whose int value is 2 gives 12 for self and 22 for the opponent. The
		/// body and aura share this id.
		/// </summary>
		protected void SetStencil(int id)
		{
			int _1p_2p = captain.IsSelf ? 10 : 20;
			id += _1p_2p;
			unitBody.SetStencil(id);
			aura.SetStencil(id);
		}

		/// <summary>
		/// The status ring serves as this unit's base.
		/// </summary>
		public override UnitBase UnitBase
		{ 
			get
		    { 
				return status; 
			}
		}

		protected override void CreateBase()
		{
			status = Factories.Instance.factory.CaptainUnitStatusRound();
		}

		public CaptainUnitStatusRound Status
		{
			get
			{
				return status;
			}
		}

		/// <summary>
		/// The float casts avoid integer division. For example, 450 of 900 gives 0.5, while integer
		/// division would give 0.
		/// </summary>
		public void UpdateVisibleHealth()
		{
			status.HealthFraction = (float)captain.VisibleHealth / (float)captain.VisibleCalculateMaxHealth();
		}

		public void UpdateVisibleSkillCharge()
		{
			status.SkillFraction = captain.VisibleSkillChargeFraction;
			SkillFullChargeVisible = captain.VisibleSkillCharged;
		}

		public override UnitBody UnitBody
		{ 
			get
		    { 
				return unitBody; 
			}
		}
			
		/// <summary>
		/// The body is loaded by a coroutine from the captain id. The block completes only after
		/// unitBody has been assigned.
		/// </summary>
		protected override AnimationBlock CreateBody()
		{
			return new SingleAnimation((Action callback) =>
				{
					StartCoroutine(CaptainUnitBody.InstantiateUnitBodyCR(captain.Id, (CaptainUnitBody obj) =>
						{
							unitBody = obj;
							callback();
						}));
				});
		}
			
		/// <summary>
		/// The weapon type is read when the block is built, so the weapon must already exist at
		/// that point.
		/// </summary>
		protected override AnimationBlock InitBody()
		{
			var wt = weapon.GetWeaponType();
			return new SingleAnimation(() =>
				{
					unitBody.Init((int)wt);
					unitBody.DefaultPose = CaptainUnitBody.Pose.Idle;
					unitBody.CurrentPose = unitBody.DefaultPose;
				});
		}

		/// <summary>
		/// Destroys the aura, detaches the body from this unit and reactivates it for the caller,
		/// which takes ownership of it.
		/// </summary>
		public CaptainUnitBody GetUnitBodyForResult()
		{
			aura.DestroyThis();
			var ret = unitBody;
			unitBody = null;
			ret.gameObject.SetActive(true);
			return ret;
		}

		/// <summary>
		/// onFrontLine is ignored. Before the body exists, this does nothing.
		/// </summary>
		public override void SetToDefaultPose(bool onFrontLine)
		{
			if (unitBody == null)
			{
				return;
			}

			unitBody.CurrentPose = unitBody.DefaultPose;
			UpdatePose();
		}

		/// <summary>
		/// The state listener is registered before the pose changes, so entry into SkillChargeLoop
		/// cannot be missed. The block completes on that entry.
		/// </summary>
		public AnimationBlock ReceiveChargeStart()
		{
			var ret = new SequentialAnimationCollection();

			ret.Add((Action callback) =>
				{
					unitBody.bodyAnimator.AddStateEnterOneTimeListener("SkillChargeLoop", callback);
					unitBody.CurrentPose = CaptainUnitBody.Pose.SkillCharge;
					UpdatePose();
				});

			return ret;
		}

		/// <summary>
		/// Waiting for the pose to finish starts before the generic trigger that ends the pose is
		/// fired.
		/// </summary>
		public AnimationBlock ReceiveChargeEnd()
		{
			var ret = new SequentialAnimationCollection();
			ret.Add((Action callback) =>
				{
					unitBody.FinishPoseAndResetToDefault().Execute(callback);
					unitBody.FireGenericTrigger();
				});
			return ret;
		}
		
		/// <summary>
		/// Looks up the captain of this unit's color in the owner's camp. A living one gains one
		/// skill charge and the matched marker is hidden. A dead one yields an empty animation.
		/// </summary>
		public override AnimationBlock ChargeCaptain()
		{
			Captain captain = Owner.camp.GetCaptain(Color);
			if (!captain.IsDead)
			{
				SequentialAnimationCollection ret = new SequentialAnimationCollection();
				
				ret.Add(captain.ChargeSkill(1));

				ret.Add(() => {
					MatchedVisible = false;
				});

				return ret;
			}
			else
			{
				return AnimationBlock.EmptyAnimation;
			}
		}

		/// <summary>
		/// If the burst is already active, the block completes at once rather than restarting it.
		/// Otherwise the burst is activated, its Reset trigger is set, and it is deactivated on its
		/// animation event before completing.
		/// </summary>
		public AnimationBlock LightBallBurst()
		{
			SequentialAnimationCollection ret = new SequentialAnimationCollection();
			ret.Add((Action callback) => {
				if (!lightBallBurst.gameObject.activeSelf)
				{
				lightBallBurst.gameObject.SetActive(true);
				lightBallBurst.animator.SetTrigger("Reset");
				lightBallBurst.AddAnimationEventOneTimeListener(() => 
					{ lightBallBurst.gameObject.SetActive(false); callback(); });
				}
				else
				{
					callback();
				}
				});
			return ret;
		}

		/// <summary>
		/// Returning null when skipCaptains is set means the captain does not move. Otherwise the
		/// core request runs with its first flag false.
		/// </summary>
		public override MoveRequest RequestMoveForward(bool skipCaptains, bool pushMove, bool ignoreSquareOwnership)
		{
			if (skipCaptains)
			{
				return null;
			}
			
			return RequestMoveForwardCore(false, pushMove, ignoreSquareOwnership);
		}

		/// <summary>
		/// Entry, Retreat and Normal all use Walk. A type outside the switch keeps the current
		/// pose, but UpdatePose still runs.
		/// </summary>
		protected override void SetToMovingPose(MovingPoseType poseType)
		{
			if (unitBody == null)
			{
				return;
			}

			switch (poseType)
			{
			case MovingPoseType.Normal:
				unitBody.CurrentPose = CaptainUnitBody.Pose.Walk;
				break;
			case MovingPoseType.PushForward:
				unitBody.CurrentPose = CaptainUnitBody.Pose.PushForward;
				break;
			case MovingPoseType.PushBackward:
				unitBody.CurrentPose = CaptainUnitBody.Pose.PushBackward;
				break;
			case MovingPoseType.Entry:
				unitBody.CurrentPose = CaptainUnitBody.Pose.Walk;
				break;
			case MovingPoseType.Retreat:
				unitBody.CurrentPose = CaptainUnitBody.Pose.Walk;
				break;
			}
			UpdatePose();
		}

		public override void StopMovingPose(bool onFrontLine)
		{
			SetToDefaultPose(onFrontLine);
		}

		/// <summary>
		/// Order: invulnerability (unless ignored), then redirection to the protector, then damage
		/// change by status effects. Redirection happens even when ignoreDamageReduction is set,
		/// and the flag is passed on. The protector gets this unit's effects and position, so text
		/// appears here.
		/// </summary>
		public override AttackedResponse Attacked(int damage, Func<int, AnimationBlock> drainAction = null, bool ignoreDamageReduction = false)
		{
			if (!ignoreDamageReduction && (IsInvulnerable()))
			{
				return AttackedWhenInvulnerable(() => transform.position);
			}

			if (isProtectedBy != null)
			{
				return isProtectedBy.AttackedAsProtector(damage, drainAction, AffectedByStatusEffects, () => transform.position, ignoreDamageReduction);
			}

			int calculatedDamage = damage;
			IReceivedDamageChangeStatusEffect reductionStatusEffect = null;
			if (!ignoreDamageReduction)
			{
				reductionStatusEffect = CalculateReceivedDamageChange(ref calculatedDamage);
			}

			return new Unit.AttackedResponse(
				() =>
				{
					// The outer step applies the damage now. The inner function only builds the
					// animation, which runs in parallel with the drain and reduction visuals.
					AnimationBlock attackedAnim = captain.Attacked(calculatedDamage, () => transform.position, FloatingText.FloatingTextColor.Red, false);
					AnimationBlock drainAnim = null;
					if (drainAction != null)
					{
						drainAnim = drainAction(calculatedDamage);
					}
					AnimationBlock reductionAnim = null;
					if (reductionStatusEffect != null)
					{
						reductionAnim = reductionStatusEffect.VisualEffect(() => transform.position);
					}
					// Checked after the damage is applied, so a fatal hit sets the killed check
					// instead of the attacked check.
					if (!captain.IsDying)
					{
						IsPendingCheckAfterAttacked = true;
					}
					else
					{
						IsPendingCheckAfterKilled = true;
					}
					return () =>
					{
						ParallelAnimationCollection ret = new ParallelAnimationCollection();
						ret.Add(attackedAnim);
						if (drainAnim != null)
						{
							ret.Add(drainAnim);
						}
						if (reductionAnim != null)
						{
							ret.Add(reductionAnim);
						}
						if (!captain.IsDying)
						{
							// Passing true makes the struck animation skip when this body is away
							// protecting.
							ret.Add(AttackedAnim(calculatedDamage, true));
						}
						else
						{
							ret.Add(KillAnimBegin(true));
						}
						return ret;
					};
				});
		}

		/// <summary>
		/// Applies no damage. Only the first IInvulnerability effect in the list is used, for its
		/// visual effect at the given position.
		/// </summary>
		protected Unit.AttackedResponse AttackedWhenInvulnerable(Func<Vector3> originalAttackedPosition)
		{
			IInvulnerability invulnerabilityStatusEffect = null;
			foreach (StatusEffectGeneric s in AffectedByStatusEffects)
			{
				if (s is IInvulnerability)
				{
					invulnerabilityStatusEffect = s as IInvulnerability;
					break;
				}
			}

			return new Unit.AttackedResponse(
				() =>
				{
					return () =>
					{
						return invulnerabilityStatusEffect.VisualEffect(originalAttackedPosition);
					};
				});
		}

		/// <summary>
		/// Runs on the protector. Its own invulnerability is checked, and the damage change
		/// combines its effects with the protected unit's. Its animations do not check
		/// bodyAwayProtecting.
		/// </summary>
		protected Unit.AttackedResponse AttackedAsProtector(int damage, Func<int, AnimationBlock> drainAction, List<StatusEffectGeneric> protectedStatusEffects, Func<Vector3> originalAttackedPosition, bool ignoreDamageReduction)
		{
			if (!ignoreDamageReduction && (IsInvulnerable()))
			{
				return AttackedWhenInvulnerable(originalAttackedPosition);
			}

			int calculatedDamage = damage;
			IReceivedDamageChangeStatusEffect reductionStatusEffect = null;
			if (!ignoreDamageReduction)
			{
				reductionStatusEffect = CalculateReceivedDamageChangeAsProtector(ref calculatedDamage, protectedStatusEffects);
			}

			return new Unit.AttackedResponse(
				() =>
				{
					// The final true marks this as damage taken while protecting. Floating text
					// uses the protected unit's position.
					AnimationBlock attackedAnim = captain.Attacked(calculatedDamage, originalAttackedPosition, FloatingText.FloatingTextColor.Red, true);
					AnimationBlock drainAnim = null;
					if (drainAction != null)
					{
						drainAnim = drainAction(calculatedDamage);
					}
					AnimationBlock reductionAnim = null;
					if (reductionStatusEffect != null)
					{
						reductionAnim = reductionStatusEffect.VisualEffect(originalAttackedPosition);
					}
					if (!captain.IsDying)
					{
						IsPendingCheckAfterAttacked = true;
					}
					else
					{
						IsPendingCheckAfterKilled = true;
					}
					return () =>
					{
						ParallelAnimationCollection ret = new ParallelAnimationCollection();
						ret.Add(attackedAnim);
						if (drainAnim != null)
						{
							ret.Add(drainAnim);
						}
						if (reductionAnim != null)
						{
							ret.Add(reductionAnim);
						}
						if (!captain.IsDying)
						{
							ret.Add(AttackedAsProtectorAnim(calculatedDamage));
						}
						else
						{
							ret.Add(KillAnimBeginAsProtector());
						}
						return ret;
					};
				});
		}

		/// <summary>
		/// After a non-fatal hit, passive skills that react to captain damage are triggered.
		/// </summary>
		protected override AnimationBlock CheckAfterAttackedCore()
		{
			return OnCaptainDamagedTriggeredPassiveSkill.TriggerAll(this.Singletons, captain);
		}

		/// <summary>
		/// Status effects are removed before the captain is marked killed.
		/// </summary>
		protected override AnimationBlock CheckAfterKilledCore()
		{
			var ret = new SequentialAnimationCollection();
			ret.Add(RemoveAllStatusEffects());
			ret.Add(captain.Killed());
			return ret;
		}

		/// <summary>
		/// Keeps only the largest positive and most negative percentage point changes across the
		/// protector's effects not flagged IgnoreOnProtector and the protected unit's not flagged
		/// IgnoreOnProtected, then applies their sum. Each effect is evaluated against the
		/// unchanged damage.
		/// </summary>
		protected IReceivedDamageChangeStatusEffect CalculateReceivedDamageChangeAsProtector(ref int damage, List<StatusEffectGeneric> protectedStatusEffects)
		{
			IReceivedDamageChangeStatusEffect maxBuffer = null;
			int maxV = 0;
			IReceivedDamageChangeStatusEffect minBuffer = null;
			int minV = 0;
			foreach (StatusEffectGeneric s in AffectedByStatusEffects)
			{
				IReceivedDamageChangeStatusEffect r = s as IReceivedDamageChangeStatusEffect;
				if (r != null && (!r.IgnoreOnProtector))
				{
					int rv = r.CalculateReceivedDamagePercentPointDifference(damage);
					if (rv > maxV)
					{
						maxBuffer = r;
						maxV = rv;
					}
					if (rv < minV)
					{
						minBuffer = r;
						minV = rv;
					}
				}
			}

			foreach (StatusEffectGeneric s in protectedStatusEffects)
			{
				IReceivedDamageChangeStatusEffect r = s as IReceivedDamageChangeStatusEffect;
				if (r != null && (!r.IgnoreOnProtected))
				{
					int rv = r.CalculateReceivedDamagePercentPointDifference(damage);
					if (rv > maxV)
					{
						maxBuffer = r;
						maxV = rv;
					}
					if (rv < minV)
					{
						minBuffer = r;
						minV = rv;
					}
				}
			}

			// Example: +30 and -20 give +10, so 200 becomes 220 and the +30 effect is returned,
			// since 30 beats 20. Integer division truncates, so 7 stays 7. With +20 and -20
			// nothing changes and null is returned. On a tie in size, minBuffer is returned.
			int totalDeltaPercentagePoints = maxV + minV;
			if (totalDeltaPercentagePoints != 0)
			{
				damage = damage * (100 + totalDeltaPercentagePoints) / 100;
				if (Mathf.Abs(maxV) > Mathf.Abs(minV))
				{
					return maxBuffer;
				}
				else
				{
					return minBuffer;
				}
			}
			else
			{
				return null;
			}
		}


		/// <summary>
		/// Sets the away flag and the Protect pose. Then two branches run in parallel. One waits
		/// for the jump event, spawns the jump and line effects, moves the body and lands. The
		/// other waits for ProtectLoop. The jump and landing effects are destroyed only after both
		/// branches finish.
		/// </summary>
		public AnimationBlock MoveToProtect(Vector3 target)
		{
			SequentialAnimationCollection ret = new SequentialAnimationCollection();

			ret.Add(() =>
				{
					bodyAwayProtecting = true;
				});

			ret.Add(() => 
				{
					unitBody.CurrentPose = CaptainUnitBody.Pose.Protect;
					UpdatePose();
				});

			ParallelAnimationCollection parallel0 = new ParallelAnimationCollection();
			ret.Add(parallel0);

			SequentialAnimationCollection anim0 = new SequentialAnimationCollection();
			parallel0.Add(anim0);

			anim0.Add((Action callback) =>
				{
					unitBody.AddAnimationEventOneTimeListener(callback);
				});

			// Assigned when its step runs. Later closures read the captured variable.
			GameObject jumpEffect = null;
			
			anim0.Add(() => 
				{
					jumpEffect = Factories.Instance.factory.ProtectJump();
					jumpEffect.transform.position = UnitBody.transform.position;
					jumpEffect.transform.LookAt(target);
				});
			
			GameObject lineEffect = null;
			
			anim0.Add(() =>
				{
					lineEffect = Factories.Instance.factory.ProtectLine();
					lineEffect.transform.parent = UnitBody.transform;
					lineEffect.transform.localPosition = Vector3.zero;
					lineEffect.transform.localRotation = Quaternion.identity;
				});
			
			anim0.Add((Action callback) => 
				{
					StartCoroutine(MoveToProtectCR(target, callback));
				});
			
			anim0.Add(() =>
				{
					Destroy(lineEffect.gameObject);
				});

			GameObject landingEffect = null;
			
			anim0.Add(() => 
				{
					landingEffect = Factories.Instance.factory.ProtectLanding();
					landingEffect.transform.position = UnitBody.transform.position;
					landingEffect.transform.rotation = UnitBody.transform.rotation;
				});

			var anim1 = new SequentialAnimationCollection();
			parallel0.Add(anim1);

			anim1.Add((Action callback) =>
				{
					unitBody.bodyAnimator.AddStateEnterOneTimeListener("ProtectLoop", callback);
				});

			ret.Add(() =>
				{
					Destroy(jumpEffect.gameObject);
					Destroy(landingEffect.gameObject);
				});

			return ret;
		}

		/// <summary>
		/// Only the body transform moves while the unit stays on its square, which is why
		/// bodyAwayProtecting exists. The body turns to face the target, moves there, and turns
		/// back to its starting rotation.
		/// </summary>
		IEnumerator MoveToProtectCR(Vector3 dest, Action callback)
		{
			var startRotation = UnitBody.transform.rotation;
			yield return StartCoroutine(RotateToCR(dest + offsetFromSquare, moveToProtectRotateTime, UnitBody.transform));
			yield return StartCoroutine(MoveToCR(dest + offsetFromSquare, moveToProtectMoveTime, UnitBody.transform, null));
			yield return StartCoroutine(RotateToCR(startRotation, moveToProtectRotateTime, UnitBody.transform));
			callback();
		}

		/// <summary>
		/// The away flag is cleared whether or not the return jump runs.
		/// </summary>
		public AnimationBlock MoveBackFromProtect()
		{
			SequentialAnimationCollection ret = new SequentialAnimationCollection();

			ret.Add((Action callback) =>
				{
					if (!KillAnimBeginDone)	// when it's not, FinishPoseAndResetToDefault would stop KillAnimBegin
				    {
						SequentialAnimationCollection anim0 = new SequentialAnimationCollection();

						float time = 0;
						anim0.Add(() => { time = Time.realtimeSinceStartup; });

						anim0.Add(() => 
							{
								unitBody.FireGenericTrigger();
							});
					
						// The jump back and the pose reset to default run together. The effects
						// are destroyed after both finish.
						ParallelAnimationCollection parallel0 = new ParallelAnimationCollection();
						anim0.Add(parallel0);
					
						SequentialAnimationCollection anim1 = new SequentialAnimationCollection();
						parallel0.Add(anim1);
						
						anim1.Add((Action cb) =>
							{
								unitBody.AddAnimationEventOneTimeListener(cb);
							});
					
						GameObject jumpEffect = null;
						
						anim1.Add(() => 
							{
								jumpEffect = Factories.Instance.factory.ProtectJump();
								jumpEffect.transform.position = UnitBody.transform.position;
								jumpEffect.transform.LookAt(this.UnitBase.bodySpot.position);
							});
						
						GameObject lineEffect = null;
						
						anim1.Add(() =>
							{
								lineEffect = Factories.Instance.factory.ProtectLine();
								lineEffect.transform.parent = UnitBody.transform;
								lineEffect.transform.localPosition = Vector3.zero;
								lineEffect.transform.localRotation = Quaternion.identity;
							});
						
						anim1.Add((Action cb) => 
							{
								StartCoroutine(MoveBackFromProtectCR(cb));
							});
						
						anim1.Add(() =>
							{
								Destroy(lineEffect.gameObject);
							});
					
						GameObject landingEffect = null;
						
						anim1.Add(() => 
							{
								landingEffect = Factories.Instance.factory.ProtectLanding();
								landingEffect.transform.position = UnitBody.transform.position;
								landingEffect.transform.rotation = UnitBody.transform.rotation;
							});
					
						SequentialAnimationCollection anim2 = new SequentialAnimationCollection();
						parallel0.Add(anim2);
						
						anim2.Add(unitBody.FinishPoseAndResetToDefault());

						anim0.Add(() =>
							{
								Destroy(jumpEffect.gameObject);
								Destroy(landingEffect.gameObject);
							});

						anim0.Execute(callback);
				    }
					else
					{
						callback();
					}
				});

			ret.Add(() =>
				{
					bodyAwayProtecting = false;
				});

			return ret;
		}

		/// <summary>
		/// Same sequence as MoveToProtectCR, but the destination is the base's body spot.
		/// </summary>
		IEnumerator MoveBackFromProtectCR(Action callback)
		{
			var startRotation = UnitBody.transform.rotation;
			Vector3 dest = UnitBase.bodySpot.position;
			yield return StartCoroutine(RotateToCR(dest + offsetFromSquare, moveBackFromProtectRotateTime, UnitBody.transform));
			yield return StartCoroutine(MoveToCR(dest + offsetFromSquare, moveBackFromProtectMoveTime, UnitBody.transform, null));
			yield return StartCoroutine(RotateToCR(startRotation, moveBackFromProtectRotateTime, UnitBody.transform));
			callback();
		}

		/// <summary>
		/// Completes when the animator enters ProtectedLoop.
		/// </summary>
		public AnimationBlock MoveToProtected()
		{
			SequentialAnimationCollection ret = new SequentialAnimationCollection();

			ret.Add((Action callback) =>
				{
					unitBody.CurrentPose = CaptainUnitBody.Pose.Protected;
					UnitBody.UpdatePose();
					UnitBody.bodyAnimator.AddStateEnterOneTimeListener("ProtectedLoop", callback);
				});

			return ret;
		}

		public AnimationBlock MoveBackFromProtected()
		{
			SequentialAnimationCollection ret = new SequentialAnimationCollection();

			ret.Add((Action callback) =>
				{
					unitBody.FireGenericTrigger();
					unitBody.FinishPoseAndResetToDefault().Execute(callback);
				});

			return ret;
		}

		/// <summary>
		/// The damage voice runs in parallel with the Struck pose, which is followed by a reset to
		/// default.
		/// </summary>
		protected AnimationBlock AttackedAnim(int damage, bool checkBodyAwayProtecting)
		{
			return new SingleAnimation((Action callback) =>
				{
					if (checkBodyAwayProtecting && bodyAwayProtecting)
					{
						callback();
					}
					else
					{
						ParallelAnimationCollection parallel = new ParallelAnimationCollection();

						if (damage > captain.VisibleCalculateMaxHealth() * bigDamageFraction)
						{
							parallel.Add(PlayVoice(Situation.BattleBigDamage));
						}
						else
						{
							parallel.Add(PlayVoice(Situation.BattleSmallDamage));
						}

						SequentialAnimationCollection anim0 = new SequentialAnimationCollection();
						parallel.Add(anim0);

						anim0.Add(new SingleAnimation((Action cb) => 
							{
								unitBody.EnterPoseAnim(CaptainUnitBody.Pose.Struck)
									.Execute(cb);
							}));
						
						ParallelAnimationCollection parallel1 = new ParallelAnimationCollection();
						anim0.Add(parallel1);

						parallel1.Add(new SingleAnimation((Action cb) =>
							{
								unitBody.FinishPoseAndResetToDefault().Execute(cb);
							}));

						parallel.Execute(callback);
					}
				});
		}

		/// <summary>
		/// The body keeps its protect pose. The ProtectStruck trigger plays, and the block
		/// completes when that state exits.
		/// </summary>
		protected AnimationBlock AttackedAsProtectorAnim(int damage)
		{
			return new SingleAnimation((Action callback) =>
				{
					ParallelAnimationCollection parallel = new ParallelAnimationCollection();

					if (damage > captain.VisibleCalculateMaxHealth() * bigDamageFraction)
					{
						parallel.Add(PlayVoice(Situation.BattleBigDamage));
					}
					else
					{
						parallel.Add(PlayVoice(Situation.BattleSmallDamage));
					}

					SequentialAnimationCollection anim0 = new SequentialAnimationCollection();
					parallel.Add(anim0);

					anim0.Add(() =>
						{
							unitBody.bodyAnimator.animator.SetTrigger("ProtectStruck");
						});

					anim0.Add((Action cb) =>
						{
							unitBody.bodyAnimator.AddStateExitOneTimeListener("ProtectStruck", cb);
						});

					parallel.Execute(callback);
				});
		}

		public override bool HasBeenKilled
		{
			get
			{
				return captain.IsDead;
			}
		}

		/// <summary>
		/// Makes sure the death start plays at most once. It is reset in Init, copied to clones,
		/// and makes MoveBackFromProtect skip its jump.
		/// </summary>
		protected bool KillAnimBeginDone
		{
			get;
			set;
		}

		/// <summary>
		/// Skipped when the body is away and the check is on, or when removal or the death start
		/// has already happened. Otherwise the big-damage voice plays while the Death pose begins,
		/// and the block completes after both the voice and DeathLoop entry.
		/// </summary>
		protected AnimationBlock KillAnimBegin(bool checkBodyAwayProtecting)
		{
			return new SingleAnimation((Action callback) =>
				{
					if (checkBodyAwayProtecting && bodyAwayProtecting)
					{
						callback();
					}
					else
					{
						if (!RemoveAnimDone && !KillAnimBeginDone)
						{
							KillAnimBeginDone = true;
							ParallelAnimationCollection parallel = new ParallelAnimationCollection();
						
							parallel.Add(PlayVoice(Situation.BattleBigDamage));
						
							SequentialAnimationCollection anim0 = new SequentialAnimationCollection();
							parallel.Add(anim0);
							
							anim0.Add(new SingleAnimation((Action cb) => 
								{
									unitBody.CurrentPose = CaptainUnitBody.Pose.Death;
									UpdatePose();
									unitBody.bodyAnimator.AddStateEnterOneTimeListener("DeathLoop", cb);
								}));

							parallel.Execute(callback);
						}
						else
						{
							callback();
						}
					}
				});
		}

		/// <summary>
		/// The protector's body is itself away, so the away check is always off here.
		/// </summary>
		protected AnimationBlock KillAnimBeginAsProtector()
		{
			return KillAnimBegin(false);
		}

		/// <summary>
		/// The finish listener is registered before the trigger that ends the Death pose is fired.
		/// </summary>
		public AnimationBlock KillAnimEnd()
		{
			SequentialAnimationCollection ret = new SequentialAnimationCollection();
			
			ret.Add(new SingleAnimation((Action callback) => 
				{
					unitBody.AddPoseFinishOneTimeListener(CaptainUnitBody.Pose.Death, callback);
					unitBody.FireGenericTrigger();
				}));
			
			return ret;
		}

		/// <summary>
		/// Runs once. The color is captured when the block is built, and the unit is hidden on the
		/// dead effect's animation event.
		/// </summary>
		protected override AnimationBlock RemoveAnim()
		{
			UnitColor color = Color;
			return new SingleAnimation((Action callback) => 
				{
					if (!RemoveAnimDone)
					{
						RemoveAnimDone = true;
						AnimatorHelper ah = Instantiate(
							Factories.Instance.colors.captainUnitDeadEffects.Get(color));
						ah.transform.position = transform.position;
						ah.AddAnimationEventOneTimeListener(() =>
							{
								Visible = false;
								callback();
							});
					}
					else
					{
						callback();
					}
				});
		}

		public override void RemovePhysical()
		{
			base.RemovePhysical();
			gameObject.SetActive(false);
		}

		/// <summary>
		/// The lightball is spawned and the block waits for its birth event. It then flies to the
		/// self or opponent counter according to the owner, and the block completes when it
		/// arrives. Destroying the lightball waits separately for its fly pose to finish.
		/// </summary>
		protected override AnimationBlock KilledLightball()
		{
			UnitColor color = Color;

			var isSelf = Owner == Singletons.players.SelfPlayer;

			SequentialAnimationCollection ret = new SequentialAnimationCollection();
			Lightball lightball = null;
			ret.Add((Action callback) => 
				{
					lightball = Instantiate(
					Factories.Instance.colors.captainDeadLightballEffects.Get(color));
					lightball.transform.position = transform.position;
					lightball.transform.rotation = transform.rotation;
					lightball.animator.AddAnimationEventOneTimeListener(callback);
					lightball.TriggerBirth();
				});
			
			ret.Add((Action callback) => 
				{
					Transform dest = 
						(!isSelf ? Singletons.pushPowerCounter.OpponentLightballDestination() : Singletons.pushPowerCounter.SelfLightballDestination());
					lightball.FlyTo(dest.position, () =>
						{
							callback();
						});
					lightball.animator.AddPoseFinishOneTimeListener("SelfDeathSoldierFly", () =>
						{
							Destroy(lightball.gameObject);
						});
				});
			
			return ret;
		}

		/// <summary>
		/// Set by PrimeAttack, cleared by RequestAttack, and copied into clones.
		/// </summary>
		public bool AttackPrimed
		{
			get;
			protected set;
		}

		/// <summary>
		/// The flag is set when this is called, not when the block runs. A second call returns an
		/// empty animation.
		/// </summary>
		public AnimationBlock PrimeAttack()
		{
			if (AttackPrimed)
			{
				return AnimationBlock.EmptyAnimation;
			}

			SequentialAnimationCollection ret = new SequentialAnimationCollection();
			AttackPrimed = true;
			return ret;
		}

		/// <summary>
		/// Clears the flag right away. Then the icon goes active, the weapon attacks, the icon goes
		/// inactive, the damage number is hidden, and all status effect caches are recalculated, in
		/// that order.
		/// </summary>
		public AnimationBlock RequestAttack()
		{
			SequentialAnimationCollection ret = new SequentialAnimationCollection();

			AttackPrimed = false;

			ret.Add(captain.ChangeIconActionState(true));

			ret.Add(weapon.Attack());

			ret.Add(captain.ChangeIconActionState(false));

			ret.Add(() =>
				{
					captain.HideGuiDamageNumber();
				});
			
			ret.Add(Singletons.statusEffectContainer.RecalculateAllCache());

			return ret;
		}

		/// <summary>
		/// Completes when the animator enters SkillActivateLoop.
		/// </summary>
		public AnimationBlock UnleashSkillPoseStart()
		{
			SequentialAnimationCollection ret = new SequentialAnimationCollection();
			
			ret.Add((Action callback) =>
				{
					unitBody.CurrentPose = CaptainUnitBody.Pose.SkillActivate;
					UpdatePose();
					unitBody.bodyAnimator.AddStateEnterOneTimeListener("SkillActivateLoop", callback);
				});
			
			return ret;
		}

		/// <summary>
		/// Acts only while the body is in SkillActivateLoop. Otherwise it completes at once, for
		/// example when the start never ran.
		/// </summary>
		public AnimationBlock UnleashSkillPoseEnd()
		{
			SequentialAnimationCollection ret = new SequentialAnimationCollection();
			
			ret.Add((Action callback) =>
				{
					if (unitBody.IsInState("SkillActivateLoop"))
					{
						unitBody.FinishPoseAndResetToDefault().Execute(callback);
						unitBody.FireGenericTrigger();
					}
					else
					{
						callback();
					}
				});
			
			return ret;
		}

		/// <summary>
		/// The icon is added to both the captain's display and this unit's status ring in parallel.
		/// </summary>
		public override AnimationBlock AddStatusIcons(StatusEffectGeneric s)
		{
			ParallelAnimationCollection ret = new ParallelAnimationCollection();

			ret.Add(captain.AddStatusIconThis(s));
			ret.Add(AddStatusIconThis(s));

			return ret;
		}

		public override AnimationBlock AddStatusIconThis(StatusEffectGeneric s)
		{
			return new SingleAnimation((Action callback) =>
				{
					Status.AddStatusIcon(s).Execute(callback);
				});
		}

		/// <summary>
		/// A tutorial handler can veto the skill. The skill is primed only on an unforced, non-swap
		/// move end with a charged, unprimed skill. The controller is told first, then the local
		/// prime runs with no callback. The base handling always runs afterwards.
		/// </summary>
		public override void OperationMoveEndCore(BaseEventData ed, bool forced)
		{
			if (SelectedForMove && Singletons.controller.WaitingForSelfOperation)
			{
				bool allowedSkill = true;
				ExecuteTutorialUnitEvent((ITutorialUnitEventHandler handler, BaseEventData eventData) =>
					{
						allowedSkill = handler.AllowPrimeSkill(this);
					});

				if (allowedSkill && (!forced) && (!wasDragSwapped) && captain.SkillCharged && (!captain.SkillPrimed))
				{
					Singletons.controller.RequestSelfOperationPrimeSkill(Color);
					AsCaptainUnit.captain.PrimeSkill().Execute(null);
					ExecuteTutorialUnitEvent((ITutorialUnitEventHandler handler, BaseEventData eventData) =>
						{
							handler.OnPrimeSkill(this);
						});
				}
			}
			
			base.OperationMoveEndCore(ed, forced);
		}
	
		#region SkillTouchEffect
		protected bool SkillTouchEffectVisible
		{
			get
			{
				return skillTouchEffectVisible;
			}
			set
			{
				skillTouchEffectVisible = value;
				skillTouchEffect.SetActive(value);
			}
		}
		public void HideSkillTouchEffect()
		{
			SkillTouchEffectVisible = false;
		}
		
		/// <summary>
		/// Does nothing unless the skill is charged. Reset is passed whether this captain belongs
		/// to the opponent.
		/// </summary>
		public void ShowSkillTouchEffect()
		{
			if (captain.SkillCharged)
			{
				SkillTouchEffectVisible = true;
				skillTouchEffect.Reset(!captain.IsSelf);
			}
		}
		
		/// <summary>
		/// Shows the effect if it is hidden, without checking the charge, and registers the
		/// callback for the touch.
		/// </summary>
		public void ReserveToUseSkill(Action callback)
		{
			if (!SkillTouchEffectVisible)
			{
				SkillTouchEffectVisible = true;
				skillTouchEffect.Reset(!captain.IsSelf);
			}
			skillTouchEffect.SetTouch(callback);
		}
		
		public bool ReservedToUseSkill
		{
			get
			{
				return skillTouchEffect.Touched;
			}
		}
		#endregion
	}
}
