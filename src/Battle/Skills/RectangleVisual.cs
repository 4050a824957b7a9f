/*
 * Plays the visual for a skill whose target area is a rectangle. The highlight places a cached
 * area highlight at the shape's visual center, turned by the caster's skill rotation. Applying the
 * visual either spawns the area effect prefab and runs the per-unit hit animations beside it, or
 * uses the base class fallback. The fallback runs when no prefab is set or the timing is not
 * supported. The area instance is created inside an animation step, so later steps reach it
 * through closures rather than at build time.
 */
using System;
using System.Collections.Generic;
using Belretec.Common;
using AnimationBlockLibrary;
using UnityEngine;

namespace Belretec.Battle.Skills
{
    public class RectangleVisual : UnitAreaVisual<ShapeResponse<RectangleShape.RectangleShapeShape>>
    {
        /// <summary>
        /// Returns a one-step animation that does nothing when InitHighlight left no cached
        /// highlight, for example because no highlight prefab was assigned.
        /// </summary>
        public override AnimationBlock HighlightSkillArea(ShapeResponse<RectangleShape.RectangleShapeShape> shapeResponse, PerUnitLogic.PerUnitLogicResponse logic)
        {
            return new SingleAnimation(() =>
            {
                AreaHighlight highlightArea = highlightAreaCache;
                if (highlightArea == null) return;

                highlightArea.gameObject.SetActive(true);
                Field.HighlightArea(highlightArea, shapeResponse.shape.visualCenter, caster.Caster.TransformForSkill.rotation);
                highlightArea.SetEnabledCells();
            });
        }

        protected override AnimationBlock ApplyVisualCore(ShapeResponse<RectangleShape.RectangleShapeShape> shapeResponse, Dictionary<Unit, AnimationBlock> individualAnims, Dictionary<Unit, Action<Func<AnimationBlock>>> individualSetEndVisuals)
        {
            if (areaVisualPrefab != null) return ApplyArea(shapeResponse, individualAnims, individualSetEndVisuals);

            return Fallback(individualAnims, individualSetEndVisuals);
        }

        private AnimationBlock ApplyArea(ShapeResponse<RectangleShape.RectangleShapeShape> shapeResponse, Dictionary<Unit, AnimationBlock> individualAnims, Dictionary<Unit, Action<Func<AnimationBlock>>> individualSetEndVisuals)
        {
            SequentialAnimationCollection seqAnimCol = new SequentialAnimationCollection();

            AnimatorHelper areaVisual = null;
            Vector3 center = shapeResponse.shape.visualCenter;
            // The prefab is instantiated only when this step runs, so areaVisual is still null
            // while the blocks below are built. They capture the variable and read it later, which
            // is why the helpers receive () => areaVisual instead of the value.
            seqAnimCol.Add(new SingleAnimation(() =>
            {
                areaVisual = Instantiate(areaVisualPrefab);
                areaVisual.transform.position = center;
                areaVisual.transform.rotation = caster.Caster.TransformForSkill.rotation;
            }));

            var parAnimCol = new ParallelAnimationCollection();
            seqAnimCol.Add(parAnimCol);

            // ### ANIMATION WAIT START
            parAnimCol.Add(new SingleAnimation(callback =>
            {
                // This branch completes only when the area effect reports its animation deleted,
                // so the parallel group waits for the effect to finish as well as for the hits.
                areaVisual.AddAnimationDeletedOneTimeListener(callback);
            }));

            parAnimCol.Add(ShowMissIfNeeded(individualAnims));

            if (timing == UnitVisualTiming.Parallel)
            {
                parAnimCol.Add(ApplyAllAtOnce(() => areaVisual, () => ApplyPerUnitVisual(individualAnims, individualSetEndVisuals)));
            }
            else if (timing == UnitVisualTiming.Staggered)
            {
                // Staggered order is the order in which individualAnims enumerates its units;
                // position on the field plays no part here.
                List<Unit> unitsToAnimateIndividually = new List<Unit>();
                foreach (var pair in individualAnims)
                {
                    unitsToAnimateIndividually.Add(pair.Key);
                }
                parAnimCol.Add(ApplyStaggered(unitsToAnimateIndividually.Count, () => areaVisual, i =>
                {
                    var unit = unitsToAnimateIndividually[i];
                    return ApplyIndividualVisual(unit, individualAnims[unit], individualSetEndVisuals[unit]);
                }));
            }
            else
            {
                // Only Parallel and Staggered are handled here. Any other timing logs an error and
                // returns the fallback, and the sequence built so far is dropped.
                Debug.LogError("RectangleVisual cannot be " + timing + "!");
                return Fallback(individualAnims, individualSetEndVisuals);
            }

            return seqAnimCol;
        }
    }
}
