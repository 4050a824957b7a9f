/*
 * A captain marker effect that changes maximum health through its calculator. It returns either
 * the absolute difference for a given amount or the difference in percent points.
 */
using UnityEngine;

namespace Belretec.Battle.StatusEffects
{
    public class MaxHealthChangeStatusEffect : CaptainMarkerStatusEffect, IMaxHealthChangeStatusEffect
    {
        public ValueChangeCalculator valueChangeCalculator;

        public int CalculateMaxHealthDifference(int inputMaxHealth)
        {
            return valueChangeCalculator.CalculateDifference(inputMaxHealth);
        }

        public int CalculateMaxHealthPercentPointDifference(int inputDamage)
        {
            return valueChangeCalculator.CalculatePercentPointDifference(inputDamage);
        }
    }
}
