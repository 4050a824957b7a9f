/*
 * A captain marker effect that changes received healing through its calculator. It returns either
 * the absolute difference for a given heal or the difference in percent points.
 */
using UnityEngine;

namespace Belretec.Battle.StatusEffects
{
    public class ReceivedHealingChangeStatusEffect : CaptainMarkerStatusEffect, IReceivedHealingChangeStatusEffect
    {
        public ValueChangeCalculator valueChangeCalculator;

        public int CalculateReceivedHealingDifference(int inputHeal)
        {
            return valueChangeCalculator.CalculateDifference(inputHeal);
        }

        public int CalculateReceivedHealingPercentPointDifference(int inputHeal)
        {
            return valueChangeCalculator.CalculatePercentPointDifference(inputHeal);
        }
    }
}
