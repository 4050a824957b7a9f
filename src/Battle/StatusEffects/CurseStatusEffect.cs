/*
 * Combines a received-healing change and a received-damage change into one curse effect for a
 * captain. Both parts are assigned as serialized fields. Each interface method forwards to the
 * matching part, so the curse changes healing and damage by exactly what those parts compute. Two
 * serialized flags are exposed read-only and say whether the curse is ignored on a protector or on
 * a protected unit.
 */
using System;
using System.Collections.Generic;
using Belretec.Common;
using UnityEngine;

namespace Belretec.Battle.StatusEffects
{
    public class CurseStatusEffect : CombinedMarkerStatusEffect<Captain>, IReceivedHealingChangeStatusEffect, IReceivedDamageChangeStatusEffect
    {
        [SerializeField]
        protected ReceivedHealingChangeStatusEffect receivedHealingChangeStatusEffect;
        [SerializeField]
        protected CaptainReceivedDamageChangeStatusEffect receivedDamageChangeStatusEffect;
        [SerializeField]
        private bool ignoreOnProtector = false;
        [SerializeField]
        private bool ignoreOnProtected = false;

        private List<MarkerStatusEffect<Captain>> markerStatusEffects = null;

        public bool IgnoreOnProtector
        {
            get
            {
                return ignoreOnProtector;
            }
        }

        public bool IgnoreOnProtected
        {
            get
            {
                return ignoreOnProtected;
            }
        }

        protected override List<MarkerStatusEffect<Captain>> MarkerStatusEffects
        {
            get
            {
                // The list is built on first access and then cached, so replacing either
                // serialized part afterwards does not change it. Healing comes first, then damage.
                if (markerStatusEffects == null) markerStatusEffects = new List<MarkerStatusEffect<Captain>> { receivedHealingChangeStatusEffect, receivedDamageChangeStatusEffect };
                return markerStatusEffects;
            }
        }

        public int CalculateReceivedDamageDifference(int inputDamage)
        {
            return receivedDamageChangeStatusEffect.CalculateReceivedDamageDifference(inputDamage);
        }

        public int CalculateReceivedDamagePercentPointDifference(int inputDamage)
        {
            return receivedDamageChangeStatusEffect.CalculateReceivedDamagePercentPointDifference(inputDamage);
        }

        public AnimationBlockLibrary.AnimationBlock VisualEffect(Func<Vector3> position)
        {
            // The visual effect comes from the damage part only.
            return receivedDamageChangeStatusEffect.VisualEffect(position);
        }

        public int CalculateReceivedHealingDifference(int inputHeal)
        {
            return receivedHealingChangeStatusEffect.CalculateReceivedHealingDifference(inputHeal);
        }

        public int CalculateReceivedHealingPercentPointDifference(int inputHeal)
        {
            return receivedHealingChangeStatusEffect.CalculateReceivedHealingPercentPointDifference(inputHeal);
        }
    }
}
