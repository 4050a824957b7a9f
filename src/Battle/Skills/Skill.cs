/*
 * Abstract base for skills. It holds the caster and the maximum charge, and declares the
 * highlight, unleash and shape hooks that concrete skills implement. Singletons, Field, Square and
 * Player are all reached through the caster, so Init must run before any of them is used. The
 * logical-clone pair copies state into a clone: LogicalCloneInit registers the source-to-clone
 * pair and copies the fields. UpdateLogicalCloneReferences then passes the copied caster to the
 * manager to be updated in place.
 */
using System;
using Belretec.Battle.LogicalClone;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace Belretec.Battle.Skills
{
	public abstract class Skill : MonoBehaviour, ILogicalCloneInitableGeneric, ILogicalCloneInitable<Skill>
	{
		[SerializeField] private int maxCharge;
		[SerializeField] private ISkillCaster caster;

		/// <summary>
		/// Shapes and targets reach Singletons through Skill, so this chain fails while caster is
		/// unset.
		/// </summary>
		public Singletons Singletons => this.Caster.Singletons;
		
		public void Init(ISkillCaster caster)
		{
			this.caster = caster;
		}
		public void SetStats(int maxCharge)
		{
			this.maxCharge = maxCharge;
		}

		public void LogicalCloneInit(Skill source, LogicalCloneManager cm)
		{
			// The source is registered with its clone before anything else, and the caster
			// reference is copied as-is so the later reference update can replace it.
			cm.RegisterObject(source, this);
			this.caster = source.caster;
			this.maxCharge = source.maxCharge;
		}

		public void UpdateLogicalCloneReferences(LogicalCloneManager cm)
		{
			// This uses the caster that LogicalCloneInit copied, so it must come after that call.
			cm.UpdateThis<ISkillCaster>(ref this.caster);
		}

		public abstract void InitHighlight();
		
		public abstract AnimationBlockLibrary.AnimationBlock UnleashRaw();
		/// <summary>
		/// The animation blocks available when a normal skill is unleashed.
		/// </summary>
		public class SkillUnleashNormalPackage
		{
			public AnimationBlockLibrary.AnimationBlock poseStart;
			public AnimationBlockLibrary.AnimationBlock poseEnd;
			public AnimationBlockLibrary.AnimationBlock voice;
			public AnimationBlockLibrary.AnimationBlock skillCardCutin;
			public AnimationBlockLibrary.AnimationBlock skillModelCutin;
			public AnimationBlockLibrary.AnimationBlock guiLightStart;
			public AnimationBlockLibrary.AnimationBlock guiLightEnd;
			public AnimationBlockLibrary.AnimationBlock guiCastStart;
			public AnimationBlockLibrary.AnimationBlock guiCastEnd;
			public AnimationBlockLibrary.AnimationBlock preSkillStart;
		}
		/// <summary>
		/// A passive unleash receives only the voice block and the pre-skill block.
		/// </summary>
		public class SkillUnleashPassivePackage
		{
			public AnimationBlockLibrary.AnimationBlock voice;
			public AnimationBlockLibrary.AnimationBlock preSkillStart;
		}
		/// <summary>
		/// Besides the animation block, each unleash reports through the out list the units it hit.
		/// </summary>
		public abstract AnimationBlockLibrary.AnimationBlock UnleashNormal(SkillUnleashNormalPackage package, out List<Unit> struckUnits);
		public abstract AnimationBlockLibrary.AnimationBlock UnleashPassive(SkillUnleashPassivePackage package, out List<Unit> struckUnits);

		public abstract List<Square> GetShapeInverse(Square target);
		
		// the raw shape of this skill is useful for some shape calculations
		public abstract List<Square> GetShapeRaw();

		public abstract Target.FriendOrFoe GetTargetFriendOrFoe();


		public int MaxCharge => this.maxCharge;

		public ISkillCaster Caster => this.caster;
		public Square Square => this.Caster.Square;
		/// <summary>
		/// The field comes from the caster's Singletons, not from the caster's own square.
		/// </summary>
		public Field Field => this.Singletons.field;
		public Player Player => this.Caster.Owner;
	}
}
