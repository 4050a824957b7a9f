/*
 * Plays one effect prefab over the whole battlefield, placed at the field's visual centre and
 * rotation rather than the caster's. At the prefab's first animation event, all hit units animate
 * at once, and the visual ends when the prefab's animation is deleted. Without a prefab, or with
 * any timing other than Normal, it falls back to per-unit animations.
 */
using AnimationBlockLibrary;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Battle.Skills
{
    public class PerUnitFieldEffectVisual : PerUnitVisual
    {
        /// <summary>
        /// When left null, ApplyVisualCore skips the field effect and uses Fallback.
        /// </summary>
        public Belretec.Common.AnimatorHelper fieldVisualPrefab;

        protected override AnimationBlock ApplyVisualCore(ShapeResponse shapeResponse, Dictionary<Unit, AnimationBlock> individualAnims, Dictionary<Unit, Action<Func<AnimationBlock>>> individualSetEndVisuals)
        {
            if (fieldVisualPrefab != null)
                return ApplyFieldVisual(individualAnims, individualSetEndVisuals);
            else
                return Fallback(individualAnims, individualSetEndVisuals);
        }

        protected AnimationBlock Fallback(Dictionary<Unit, AnimationBlock> individualAnims, Dictionary<Unit, Action<Func<AnimationBlock>>> individualSetEndVisuals)
        {
            return ApplyPerUnitVisual(individualAnims, individualSetEndVisuals);
        }

        /// <summary>
        /// The prefab variable is filled only when the first step runs; the listeners below read it
        /// from the captured variable.
        /// </summary>
        protected AnimationBlock ApplyFieldVisual(Dictionary<Unit, AnimationBlock> individualAnims, Dictionary<Unit, Action<Func<AnimationBlock>>> individualSetEndVisuals)
        {
            var seq = new SequentialAnimationCollection();

            Belretec.Common.AnimatorHelper fieldVisual = null;
            seq.Add(new SingleAnimation(() =>
            {
                fieldVisual = UnityEngine.Object.Instantiate(fieldVisualPrefab);
                fieldVisual.transform.position = Singletons.field.VisualCenter;
                fieldVisual.transform.rotation = Singletons.field.VisualRotation;
            }));

            var par = new ParallelAnimationCollection();
            seq.Add(par);
            // The parallel block, and so the whole sequence, ends only after the field prefab's
            // animation is deleted.
            par.Add(new SingleAnimation((Action callback) =>
            {
                fieldVisual.AddAnimationDeletedOneTimeListener(callback);
            }));
            par.Add(ShowMissIfNeeded(individualAnims));

            if (timing == UnitVisualTiming.Normal)
            {
                var seq2 = new SequentialAnimationCollection();
                par.Add(seq2);
                // Waits for the prefab's first animation event before any unit starts.
                seq2.Add((Action callback) =>
                {
                    fieldVisual.AddAnimationEventOneTimeListener(callback);
                });
                seq2.Add(ApplyPerUnitVisual(individualAnims, individualSetEndVisuals));
            }
            else
            {
                // Any timing besides Normal drops the built sequence and animates units without
                // the field prefab.
                Debug.LogError("PerUnitFieldEffectVisual cannot be " + timing + "!");
                return Fallback(individualAnims, individualSetEndVisuals);
            }

            return seq;
        }
    }
}
