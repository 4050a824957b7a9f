/*
 * Passive that wraps an active Skill and forwards Init and logical cloning to it. TriggerSkill
 * unleashes the wrapped skill passively with a package from SkillUnleashPackage, which subclasses
 * override to add voice or pre-start animations. Afterwards it reports the caster, the caster's
 * square and the hit targets to the battle analyzer. The report is skipped when
 * RegisterWithAnalyzer is off or no analyzer is present.
 */
using UnityEngine;

using Belretec.Battle.Skills;
using AnimationBlockLibrary;
using Belretec.Battle.LogicalClone;

using Belretec.Common;
using System.Collections.Generic;

namespace Belretec.Battle
{
    public abstract class TriggeredPassiveSkill : PassiveSkill
    {
        [SerializeField]
        public Skill triggeredSkill;

        public override void Init(Captain caster)
        {
            base.Init(caster);
            // The caster is set on both the passive and its wrapped skill.
            triggeredSkill.Init(caster);
        }
        public override void LogicalCloneInit(PassiveSkill source, LogicalCloneManager cm)
        {
            base.LogicalCloneInit(source, cm);

            // The clone's own wrapped skill is initialized from the source's wrapped skill with
            // the same manager.
            if (triggeredSkill != null)
                triggeredSkill.LogicalCloneInit((source as TriggeredPassiveSkill).triggeredSkill, cm);
        }

        /// <summary>
        /// Default package: no pre-start animation and no voice.
        /// </summary>
        protected virtual Skill.SkillUnleashPassivePackage SkillUnleashPackage()
        {
            var package = new Skill.SkillUnleashPassivePackage();
            package.preSkillStart = AnimationBlock.EmptyAnimation;
            package.voice = AnimationBlock.EmptyAnimation;
            return package;
        }

        protected virtual bool RegisterWithAnalyzer { get { return true; } }

        public AnimationBlock TriggerSkill()
        {
            List<Unit> targets;
            // The skill fills targets, and that list goes straight to the analyzer.
            var anim = triggeredSkill.UnleashPassive(SkillUnleashPackage(), out targets);

            if (RegisterWithAnalyzer && Singletons.battleAnalyzer != null)
                Singletons.battleAnalyzer.RegisterPassiveSkillActivation(Caster, Caster.Unit.Square, targets);

            return anim;
        }
    }
}
