/*
 * Damage-reduction status effect: the size of the reduction is delegated to a configured
 * calculator, and ReductionEffect builds an animation that spawns an effect prefab at a given
 * position. StatusEffect with two type arguments adds a constrained target type to the
 * one-argument base.
 */
using System;
using AnimationBlockLibrary;
using Belretec.Common;
using UnityEngine;

namespace Belretec.Battle.StatusEffects
{
    public class DamageReductionStatusEffect : UnitMarkerStatusEffect
    {

        public ValueChangeCalculator valueChangeCalculator;
        public AnimatorHelper reducedEffectPrefab;


        public int CalculateDifference(int inputDamage)
        {
            return valueChangeCalculator.CalculateDifference(inputDamage);
        }


        /// <summary>
        /// The position delegate is evaluated only when the animation runs, so it reflects where
        /// the target is at play time; the block completes when the spawned effect reports its
        /// deletion.
        /// </summary>
        public AnimationBlock ReductionEffect(Func<Vector3> position)
        {
            if (reducedEffectPrefab == null)
            {
                // With no prefab assigned, an empty animation is returned and nothing is spawned.
                return AnimationBlock.EmptyAnimation;
            }

            return new SingleAnimation((callback) => {
                var i = UnityEngine.Object.Instantiate(this.reducedEffectPrefab);
                i.AddAnimationDeletedOneTimeListener(callback);
                i.transform.position = position();
            });
        }


    }

    public abstract class StatusEffect<TSubject, TTarget> : StatusEffect<TSubject>
        where TSubject : class, IHasStatusEffects<TSubject>
        where TTarget : class, IIsStatusEffectTarget
    {

    }
}
