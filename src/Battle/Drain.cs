/*
 * Heals through its wrapped heal skill by an amount derived from the damage just dealt. Trigger
 * writes the computed amount into healOneCaptain before TriggerSkill runs, so the skill uses the
 * current hit's value.
 */
using Belretec.Battle.Skills;
using Belretec.Battle.StatusEffects;
using UnityEngine;

using AnimationBlockLibrary;

namespace Belretec.Battle
{
    public class Drain : TriggeredPassiveSkill
    {
        public ValueChangeCalculator valueChangeCalculator;
        public Belretec.Battle.Skills.HealOneCaptain healOneCaptain;

        public int CalculateDrain(int dealtDamage)
        {
            return valueChangeCalculator.CalculateDifference(dealtDamage);
        }

        public AnimationBlock Trigger(int dealtDamage)
        {
            healOneCaptain.healAmount = CalculateDrain(dealtDamage);
            return TriggerSkill();
        }
    }
}
