/*
 * Marks units and, through IReceivedDamageChangeStatusEffect, hands the damage change to its
 * ValueChangeCalculator. The difference is the input times the percent points over 100, and the
 * percent-point difference is the set points whatever the input. VisualEffect spawns the optional
 * prefab as a single animation.
 */
using System;
using AnimationBlockLibrary;
using Belretec.Common;
using UnityEngine;

namespace Belretec.Battle.StatusEffects
{
    /// <summary>
    /// Changes the damage that the marked units receive by using the assigned calculator.
    /// </summary>
    public class ReceivedDamageChangeStatusEffect<TSubject> : MarkerStatusEffect<TSubject, Unit>, IReceivedDamageChangeStatusEffect
        where TSubject : class, IHasStatusEffects<TSubject>
    {
        public ValueChangeCalculator valueChangeCalculator;
        public AnimatorHelper changedEffectPrefab;
        [SerializeField]
        private bool ignoreOnProtector = false;
        [SerializeField]
        private bool ignoreOnProtected = false;

        public bool IgnoreOnProtector => ignoreOnProtector;

        public bool IgnoreOnProtected => ignoreOnProtected;

        /// <summary>
        /// With 25 points, 80 incoming damage gives 80 * 25 / 100 = 20 more damage; with -25 points
        /// it gives 20 less.
        /// </summary>
        public int CalculateReceivedDamageDifference(int inputDamage)
        {
            return valueChangeCalculator.CalculateDifference(inputDamage);
        }

        public int CalculateReceivedDamagePercentPointDifference(int inputDamage)
        {
            return valueChangeCalculator.CalculatePercentPointDifference(inputDamage);
        }

        /// <summary>
        /// Plays the effect at position, read when the animation runs; nothing without a prefab.
        /// </summary>
        public AnimationBlock VisualEffect(Func<Vector3> position)
        {
            if (changedEffectPrefab == null)
            {
                return AnimationBlock.EmptyAnimation;
            }

            return new SingleAnimation((callback) => {
                var i = UnityEngine.Object.Instantiate(this.changedEffectPrefab);
                // The animation ends only when the spawned effect's animation deletes it, which
                // then calls callback.
                i.AddAnimationDeletedOneTimeListener(callback);
                i.transform.position = position();
            });
        }
    }
}
