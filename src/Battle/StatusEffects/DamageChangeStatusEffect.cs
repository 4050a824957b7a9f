/*
 * A captain marker effect that changes damage through its calculator. One method returns the
 * absolute difference for a given amount, the other the difference in percent points.
 */
using UnityEngine;

namespace Belretec.Battle.StatusEffects
{
    public class DamageChangeStatusEffect : CaptainMarkerStatusEffect, IDamageChangeStatusEffect
    {
        public ValueChangeCalculator valueChangeCalculator;

        public int CalculateDamageDifference(int inputDamage)
        {
            return valueChangeCalculator.CalculateDifference(inputDamage);
        }

        public int CalculateDamagePercentPointDifference(int inputDamage)
        {
            return valueChangeCalculator.CalculatePercentPointDifference(inputDamage);
        }
    }
}
