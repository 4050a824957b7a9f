/*
 * Plays the visual for a free-form skill shape made of an explicit list of squares. It spawns one
 * area prefab at the shape's visual centre and starts unit animations on its animation events,
 * either all at once, one square per event, or staggered. The visual finishes when the prefab's
 * animation is deleted. Without a prefab, each unit animates through the per-unit fallback.
 */
using AnimationBlockLibrary;
using System;
using System.Collections.Generic;
using UnityEngine;
using static Belretec.Battle.Skills.PerUnitLogic;

namespace Belretec.Battle.Skills
{
    public class FreeVisual : UnitAreaVisual<ShapeResponse<FreeShape.FreeShapeShape>>
    {
        /// <summary>
        /// Shows the cached highlight at the shape's visual centre, turned like the caster, and
        /// enables its cells; it does nothing if there is no cached highlight.
        /// </summary>
        public override AnimationBlock HighlightSkillArea(ShapeResponse<FreeShape.FreeShapeShape> shapeResponse, PerUnitLogicResponse logic)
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

        protected override AnimationBlock ApplyVisualCore(ShapeResponse<FreeShape.FreeShapeShape> shapeResponse, Dictionary<Unit, AnimationBlock> individualAnims, Dictionary<Unit, Action<Func<AnimationBlock>>> individualSetEndVisuals)
        {
            if (areaVisualPrefab != null)
                return ApplyArea(shapeResponse, individualAnims, individualSetEndVisuals);
            else
                return Fallback(individualAnims, individualSetEndVisuals);
        }

        /// <summary>
        /// The prefab is instantiated when the first step runs, and every later block reads it
        /// through the captured areaVisual variable.
        /// </summary>
        private AnimationBlock ApplyArea(ShapeResponse<FreeShape.FreeShapeShape> shapeResponse, Dictionary<Unit, AnimationBlock> individualAnims, Dictionary<Unit, Action<Func<AnimationBlock>>> individualSetEndVisuals)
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
            // Keeps the parallel block running until the prefab's animation is deleted.
            par.Add(new SingleAnimation((Action callback) =>
            {
                areaVisual.AddAnimationDeletedOneTimeListener(callback);
            }));
            par.Add(ShowMissIfNeeded(individualAnims));

            if (timing == UnitVisualTiming.Normal)
            {
                par.Add(ApplyAllAtOnce(() => areaVisual, () => ApplyPerUnitVisual(individualAnims, individualSetEndVisuals)));
            }
            else if (timing == UnitVisualTiming.OneAtATime)
            {
                // Uses one animation event per listed square, in list order. For squares [a, b, c]
                // where only b holds a hit unit, the first event plays nothing, the second
                // animates b's unit, and the third plays nothing.
                par.Add(ApplyOneAtATime(shapeResponse.squares.Count, () => areaVisual, (int i) =>
                {
                    var square = shapeResponse.squares[i];
                    if (square.unit != null && individualAnims.ContainsKey(square.unit))
                    {
                        var unit = square.unit;
                        return ApplyIndividualVisual(unit, individualAnims[unit], individualSetEndVisuals[unit]);
                    }
                    else
                        return AnimationBlock.EmptyAnimation;
                }));
            }
            else if (timing == UnitVisualTiming.Staggered)
            {
                var units = new List<Unit>();
                // Unlike OneAtATime, only occupied squares whose unit has an animation are kept,
                // so empty squares add no gap to the stagger.
                foreach (var square in shapeResponse.squares)
                {
                    if (square.unit != null && individualAnims.ContainsKey(square.unit))
                        units.Add(square.unit);
                }
                par.Add(ApplyStaggered(units.Count, () => areaVisual, (int i) =>
                {
                    var unit = units[i];
                    return ApplyIndividualVisual(unit, individualAnims[unit], individualSetEndVisuals[unit]);
                }));
            }
            else
            {
                // Any other timing drops the built sequence and plays the per-unit fallback.
                Debug.LogError("FreeVisual cannot be " + timing + "!");
                return Fallback(individualAnims, individualSetEndVisuals);
            }

            return seq;
        }
    }
}
