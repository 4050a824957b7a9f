/*
 * Plays a diamond-shaped skill's visual. It spawns one area prefab at the shape's visual centre,
 * starts the hit units' animations on that prefab's animation events, and ends when the prefab's
 * animation is deleted. When no prefab is assigned, the units animate without it.
 */
using AnimationBlockLibrary;
using System;
using System.Collections.Generic;
using UnityEngine;
using static Belretec.Battle.Skills.PerUnitLogic;

namespace Belretec.Battle.Skills
{
    public class DiamondVisual : UnitAreaVisual<ShapeResponse<DiamondShape.DiamondShapeShape>>
    {
        /// <summary>
        /// Shows the cached highlight at the shape's visual centre with the caster's rotation; it
        /// is a no-op if there is no cached highlight.
        /// </summary>
        public override AnimationBlock HighlightSkillArea(ShapeResponse<DiamondShape.DiamondShapeShape> shapeResponse, PerUnitLogicResponse logic)
        {
            return new SingleAnimation(() =>
            {
                var highlight = highlightAreaCache;
                if (highlight == null)
                    return;

                highlight.gameObject.SetActive(true);
                Field.HighlightArea(highlight, shapeResponse.shape.visualCenter, caster.Caster.TransformForSkill.rotation);

                highlight.SetEnabledCells();
            });
        }

        protected override AnimationBlock ApplyVisualCore(ShapeResponse<DiamondShape.DiamondShapeShape> shapeResponse, Dictionary<Unit, AnimationBlock> individualAnims, Dictionary<Unit, Action<Func<AnimationBlock>>> individualSetEndVisuals)
        {
            if (areaVisualPrefab != null)
                return ApplyArea(shapeResponse, individualAnims, individualSetEndVisuals);
            else
                return Fallback(individualAnims, individualSetEndVisuals);
        }

        /// <summary>
        /// Builds the instantiate step first; the lambdas read areaVisual only once that step has
        /// run.
        /// </summary>
        private AnimationBlock ApplyArea(ShapeResponse<DiamondShape.DiamondShapeShape> shapeResponse, Dictionary<Unit, AnimationBlock> individualAnims, Dictionary<Unit, Action<Func<AnimationBlock>>> individualSetEndVisuals)
        {
            var seq = new SequentialAnimationCollection();

            Belretec.Common.AnimatorHelper areaVisual = null;
            var vcenter = shapeResponse.shape.visualCenter;
            seq.Add(new SingleAnimation(() =>
            {
                areaVisual = UnityEngine.Object.Instantiate(areaVisualPrefab);
                areaVisual.transform.position = vcenter;
                areaVisual.transform.rotation = caster.Caster.TransformForSkill.rotation;
            }));

            var par = new ParallelAnimationCollection();
            seq.Add(par);
            // Holds the parallel block open until the prefab's animation is deleted.
            par.Add(new SingleAnimation((Action callback) =>
            {
                areaVisual.AddAnimationDeletedOneTimeListener(callback);
            }));
            par.Add(ShowMissIfNeeded(individualAnims));

            if (timing == UnitVisualTiming.Normal)
            {
                par.Add(ApplyAllAtOnce(() => areaVisual, () => ApplyPerUnitVisual(individualAnims, individualSetEndVisuals)));
            }
            else if (timing == UnitVisualTiming.Staggered)
            {
                // The stagger order follows the enumeration order of individualAnims, not any
                // position on the field.
                var units = new List<Unit>();
                foreach (var kvp in individualAnims)
                    units.Add(kvp.Key);
                par.Add(ApplyStaggered(units.Count, () => areaVisual, (int i) =>
                {
                    var unit = units[i];
                    return ApplyIndividualVisual(unit, individualAnims[unit], individualSetEndVisuals[unit]);
                }));
            }
            else
            {
                // Only Normal and Staggered are handled here, so OneAtATime also lands in this
                // branch and plays the per-unit fallback.
                Debug.LogError("DiamondVisual cannot be " + timing + "!");
                return Fallback(individualAnims, individualSetEndVisuals);
            }
            return seq;
        }
    }
}
