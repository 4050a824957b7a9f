/*
 * Plays the visual for a skill that hits whole field columns. It spawns an area prefab, starts
 * each hit unit's animation on that prefab's animation events, and finishes once the prefab
 * reports its animation deleted. areaType chooses between one prefab for the whole shape and one
 * prefab per column. The inherited timing chooses whether units react together, row by row, or
 * staggered. Rows are walked through GetY, so their order is mirrored for the right player, and
 * without a prefab every unit animates through the per-unit fallback.
 */
using AnimationBlockLibrary;
using System;
using System.Collections.Generic;
using UnityEngine;
using static Belretec.Battle.Skills.PerUnitLogic;

namespace Belretec.Battle.Skills
{
    public class ColumnVisual : UnitAreaVisual<ShapeResponse<ColumnShape.ColumnShapeShape>>
    {
        /// <summary>
        /// Only Full takes the single-prefab path; any other value goes to ApplyPerColumnArea.
        /// </summary>
        public AreaType areaType;

        /// <summary>
        /// Full centres one prefab on the shape's visual centre; PerColumn centres one prefab on
        /// each targeted column.
        /// </summary>
        public enum AreaType
        {
            Full,
            PerColumn,
        }

        /// <summary>
        /// Returns a one-step animation that shows the cached highlight, places it at the shape's
        /// visual centre turned like the caster, and enables its cells; it does nothing when no
        /// highlight is cached.
        /// </summary>
        public override AnimationBlock HighlightSkillArea(ShapeResponse<ColumnShape.ColumnShapeShape> shapeResponse, PerUnitLogicResponse logic)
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

        /// <summary>
        /// Without an area prefab, every unit's own animation plays with no area effect.
        /// </summary>
        protected override AnimationBlock ApplyVisualCore(ShapeResponse<ColumnShape.ColumnShapeShape> shapeResponse, Dictionary<Unit, AnimationBlock> individualAnims, Dictionary<Unit, Action<Func<AnimationBlock>>> individualSetEndVisuals)
        {
            if (areaVisualPrefab != null)
            {
                if (areaType == AreaType.Full)
                    return ApplyFullArea(shapeResponse, individualAnims, individualSetEndVisuals);
                else
                    return ApplyPerColumnArea(shapeResponse, individualAnims, individualSetEndVisuals);
            }
            else
                return Fallback(individualAnims, individualSetEndVisuals);
        }

        /// <summary>
        /// The prefab is created only when the first step runs, so the blocks built below reach it
        /// through the captured areaVisual variable, not through a value taken while building.
        /// </summary>
        private AnimationBlock ApplyFullArea(ShapeResponse<ColumnShape.ColumnShapeShape> shapeResponse, Dictionary<Unit, AnimationBlock> individualAnims, Dictionary<Unit, Action<Func<AnimationBlock>>> individualSetEndVisuals)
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
            // Completes only when the prefab's animation is deleted, so the sequence lasts at
            // least as long as the prefab.
            par.Add(new SingleAnimation((Action callback) =>
            {
                areaVisual.AddAnimationDeletedOneTimeListener(callback);
            }));
            par.Add(ShowMissIfNeeded(individualAnims));

            if (timing == UnitVisualTiming.Normal)
            {
                par.Add(ApplyAllAtOnce(() => areaVisual, () =>
                {
                    var allAnim = new ParallelAnimationCollection();
                    // At the prefab's first animation event, every unit in all targeted columns
                    // starts together; skipped squares are those that are empty or whose unit has
                    // no entry in individualAnims.
                    for (int i = 0; i < shapeResponse.shape.columns.Count; i++)
                    {
                        int x = GetX(shapeResponse, i);
                        for (int j = 0; j < caster.Field.Height; j++)
                        {
                            int y = GetY(j);
                            var square = caster.Field.GetNormalSquare(x, y);
                            if (square.unit != null && individualAnims.ContainsKey(square.unit))
                            {
                                var unit = square.unit;
                                allAnim.Add(ApplyIndividualVisual(unit, individualAnims[unit], individualSetEndVisuals[unit]));
                            }
                        }
                    }
                    return allAnim;
                }));
            }
            else if (timing == UnitVisualTiming.OneAtATime)
            {
                // One animation event per row: with height 3 the first event starts row GetY(0)
                // across all columns, the second GetY(1), the third GetY(2). A row with no hit
                // unit still uses up its event.
                par.Add(ApplyOneAtATime(caster.Field.Height, () => areaVisual, (int j) =>
                {
                    var oneByOnePar = new ParallelAnimationCollection();
                    for (int i = 0; i < shapeResponse.shape.columns.Count; i++)
                    {
                        int x = GetX(shapeResponse, i);
                        int y = GetY(j);
                        var square = caster.Field.GetNormalSquare(x, y);
                        if (square.unit != null && individualAnims.ContainsKey(square.unit))
                        {
                            var unit = square.unit;
                            oneByOnePar.Add(ApplyIndividualVisual(unit, individualAnims[unit], individualSetEndVisuals[unit]));
                        }
                    }
                    return oneByOnePar;
                }));
            }
            else if (timing == UnitVisualTiming.Staggered)
            {
                // Units are listed row by row and, within a row, in column order, so the stagger
                // sweeps across the columns before moving on to the next row.
                var units = new List<Unit>();
                for (int j = 0; j < caster.Field.Height; j++)
                {
                    for (int i = 0; i < shapeResponse.shape.columns.Count; i++)
                    {
                        int x = GetX(shapeResponse, i);
                        int y = GetY(j);
                        var square = caster.Field.GetNormalSquare(x, y);
                        if (square.unit != null && individualAnims.ContainsKey(square.unit))
                            units.Add(square.unit);
                    }
                }
                par.Add(ApplyStaggered(units.Count, () => areaVisual, (int i) =>
                {
                    var unit = units[i];
                    return ApplyIndividualVisual(unit, individualAnims[unit], individualSetEndVisuals[unit]);
                }));
            }
            else
            {
                // Drops the sequence built so far; the units animate without the area prefab.
                Debug.LogError("ColumnVisual cannot be " + timing + "!");
                return Fallback(individualAnims, individualSetEndVisuals);
            }

            return seq;
        }

        /// <summary>
        /// Each targeted column gets its own sequence, prefab instance and event listeners, all run
        /// side by side, so a column's units follow only that column's prefab.
        /// </summary>
        private AnimationBlock ApplyPerColumnArea(ShapeResponse<ColumnShape.ColumnShapeShape> shapeResponse, Dictionary<Unit, AnimationBlock> individualAnims, Dictionary<Unit, Action<Func<AnimationBlock>>> individualSetEndVisuals)
        {
            var par = new ParallelAnimationCollection();
            // Added once for the whole skill, not once per column.
            par.Add(ShowMissIfNeeded(individualAnims));

            for (int i = 0; i < shapeResponse.shape.columns.Count; i++)
            {
                int x = GetX(shapeResponse, i);
                var seq = new SequentialAnimationCollection();
                par.Add(seq);

                Belretec.Common.AnimatorHelper areaVisual = null;
                // Centres on the column: from the row 0 square it moves forward by half the
                // distance between the first and last row centres, so height 3 gives 1 square
                // height (the middle row) and height 4 gives 1.5.
                var vcenter = caster.Field.GetNormalSquare(x, 0).transform.position + (caster.Field.VisualRotation * Vector3.forward) * Square.Height(Singletons) * ((caster.Field.Height - 1) / 2.0f);
                seq.Add(new SingleAnimation(() =>
                {
                    areaVisual = UnityEngine.Object.Instantiate(areaVisualPrefab);
                    areaVisual.transform.position = vcenter;
                    areaVisual.transform.rotation = caster.Caster.TransformForSkill.rotation;
                }));

                var par2 = new ParallelAnimationCollection();
                seq.Add(par2);
                par2.Add(new SingleAnimation((Action callback) =>
                {
                    areaVisual.AddAnimationDeletedOneTimeListener(callback);
                }));

                if (timing == UnitVisualTiming.Normal)
                {
                    par2.Add(ApplyAllAtOnce(() => areaVisual, () =>
                    {
                        var allAnim = new ParallelAnimationCollection();
                        for (int j = 0; j < caster.Field.Height; j++)
                        {
                            int y = GetY(j);
                            var square = caster.Field.GetNormalSquare(x, y);
                            if (square.unit != null && individualAnims.ContainsKey(square.unit))
                            {
                                var unit = square.unit;
                                allAnim.Add(ApplyIndividualVisual(unit, individualAnims[unit], individualSetEndVisuals[unit]));
                            }
                        }
                        return allAnim;
                    }));
                }
                else if (timing == UnitVisualTiming.OneAtATime)
                {
                    // Each event of this column's prefab starts the next row's unit; an empty
                    // square yields an empty animation but still uses its event.
                    par2.Add(ApplyOneAtATime(caster.Field.Height, () => areaVisual, (int j) =>
                    {
                        int y = GetY(j);
                        var square = caster.Field.GetNormalSquare(x, y);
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
                    for (int j = 0; j < caster.Field.Height; j++)
                    {
                        int y = GetY(j);
                        var square = caster.Field.GetNormalSquare(x, y);
                        if (square.unit != null && individualAnims.ContainsKey(square.unit))
                            units.Add(square.unit);
                    }
                    par2.Add(ApplyStaggered(units.Count, () => areaVisual, (int j) =>
                    {
                        var unit = units[j];
                        return ApplyIndividualVisual(unit, individualAnims[unit], individualSetEndVisuals[unit]);
                    }));
                }
                else
                {
                    // Returns on the first column that reaches this branch, dropping the blocks
                    // built for earlier columns.
                    Debug.LogError("ColumnVisual cannot be " + timing + "!");
                    return Fallback(individualAnims, individualSetEndVisuals);
                }
            }

            return par;
        }

        private int GetX(ShapeResponse<ColumnShape.ColumnShapeShape> shapeResponse, int i)
        {
            return shapeResponse.shape.columns[i];
        }

        /// <summary>
        /// For the right player with height 4, j = 0 gives row 3 and j = 3 gives row 0; for any
        /// other player j is the row.
        /// </summary>
        private int GetY(int j)
        {
            if (caster.Player == Singletons.players.RightPlayer)
                return caster.Field.Height - 1 - j;
            else
                return j;
        }
    }
}
