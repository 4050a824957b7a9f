/*
 * Plays the visual for a skill that hits whole rows of the field. With an area prefab, areaType
 * chooses between one area effect at the shape's visual center and one effect per targeted row;
 * without a prefab, the base class fallback runs. Hit animations are gathered by walking field
 * squares: columns come through GetX, which mirrors the order for the right player and again when
 * inverted is set. Rows come through GetY from the shape's row list. Only units that have an entry
 * in individualAnims get an animation, and individualSetEndVisuals is looked up with the same unit
 * keys.
 */
using System;
using System.Collections.Generic;
using Belretec.Common;
using AnimationBlockLibrary;
using UnityEngine;

namespace Belretec.Battle.Skills
{
    public class RowVisual : UnitAreaVisual<ShapeResponse<RowShape.RowShapeShape>>
    {
        /// <summary>
        /// Full spawns one area effect covering every targeted row; PerRow spawns a separate effect
        /// centred on each targeted row.
        /// </summary>
        public enum AreaType
        {
            Full,
            PerRow
        }

        public AreaType areaType;
        /// <summary>
        /// Mirrors the column walk order as seen from the caster; see GetX.
        /// </summary>
        public bool inverted;

        /// <summary>
        /// Shows the cached highlight at the shape's visual center with the caster's rotation, and
        /// does nothing if InitHighlight created no highlight.
        /// </summary>
        public override AnimationBlock HighlightSkillArea(ShapeResponse<RowShape.RowShapeShape> shapeResponse, PerUnitLogic.PerUnitLogicResponse logic)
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

        protected override AnimationBlock ApplyVisualCore(ShapeResponse<RowShape.RowShapeShape> shapeResponse, Dictionary<Unit, AnimationBlock> individualAnims, Dictionary<Unit, Action<Func<AnimationBlock>>> individualSetEndVisuals)
        {
            if (areaVisualPrefab != null)
            {
                // Any areaType other than Full takes the per-row path.
                if (areaType == AreaType.Full) return ApplyFullArea(shapeResponse, individualAnims, individualSetEndVisuals);
                else return ApplyPerRowArea(shapeResponse, individualAnims, individualSetEndVisuals);
            }
            {
                // no area visual gameobject
                return Fallback(individualAnims, individualSetEndVisuals);
            }
        }

        /// <summary>
        /// Builds a sequence: spawn one area effect, then in parallel wait for that effect's
        /// deletion, show misses, and run the unit hits in the order the timing asks for.
        /// </summary>
        private AnimationBlock ApplyFullArea(ShapeResponse<RowShape.RowShapeShape> shapeResponse, Dictionary<Unit, AnimationBlock> individualAnims, Dictionary<Unit, Action<Func<AnimationBlock>>> individualSetEndVisuals)
        {
            SequentialAnimationCollection seqAnimCol = new SequentialAnimationCollection();

            AnimatorHelper areaVisual = null;
            Vector3 center = shapeResponse.shape.visualCenter;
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
                areaVisual.AddAnimationDeletedOneTimeListener(callback);
            }));

            parAnimCol.Add(ShowMissIfNeeded(individualAnims));

            if (timing == UnitVisualTiming.Parallel)
            {
                parAnimCol.Add(ApplyAllAtOnce(() => areaVisual, () =>
                {
                    // Scans every targeted row against every column and groups all the hits to
                    // play together. For a width of 3 and rows [1, 2], six squares are checked.
                    ParallelAnimationCollection parAnimCol2 = new ParallelAnimationCollection();

                    for (int y = 0; y < shapeResponse.shape.rows.Count; ++y)
                    {
                        int yActual = GetY(shapeResponse, y);
                        for (int x = 0; x < caster.Field.Width; ++x)
                        {
                            int xActual = GetX(x);

                            Square square = caster.Field.GetNormalSquare(xActual, yActual);
                            // A square may be missing or empty, and units with no entry in
                            // individualAnims are skipped. All three checks must pass before the
                            // dictionaries are indexed.
                            if (square != null && square.unit != null && individualAnims.ContainsKey(square.unit)) // if there's a unit in the square
                            {
                                var unit = square.unit;
                                parAnimCol2.Add(ApplyIndividualVisual(unit, individualAnims[unit], individualSetEndVisuals[unit]));
                            }
                        }
                    }

                    return parAnimCol2;
                }));
            }
            else if (timing == UnitVisualTiming.OneAtATime)
            {
                // The count given is the field width, so step x covers one column. The hits in
                // that column across all targeted rows play together, and a column with no
                // matching units yields an empty parallel group.
                parAnimCol.Add(ApplyOneAtATime(caster.Field.Width, () => areaVisual, x =>
                {
                    ParallelAnimationCollection parAnimCol2 = new ParallelAnimationCollection();

                    for (int y = 0; y < shapeResponse.shape.rows.Count; ++y)
                    {
                        int yActual = GetY(shapeResponse, y);
                        int xActual = GetX(x);

                        Square square = caster.Field.GetNormalSquare(xActual, yActual);
                        if (square != null && square.unit != null && individualAnims.ContainsKey(square.unit)) // if there's a unit in the square
                        {
                            var unit = square.unit;
                            parAnimCol2.Add(ApplyIndividualVisual(unit, individualAnims[unit], individualSetEndVisuals[unit]));
                        }
                    }

                    return parAnimCol2;
                }));
            }
            else if (timing == UnitVisualTiming.Staggered)
            {
                // Units are listed column by column, and within a column in the shape's row order.
                // With a width of 3 and rows [0, 1], the visit order is (0,0), (0,1), (1,0),
                // (1,1), (2,0), (2,1), before GetX maps the columns.
                List<Unit> unitsToAnimateIndividually = new List<Unit>();
                for (int x = 0; x < caster.Field.Width; ++x) // from the player's PoV, always goes from left to right
                {
                    for (int y = 0; y < shapeResponse.shape.rows.Count; ++y) // from the player's PoV, always goes from bottom to top
                    {
                        int yActual = GetY(shapeResponse, y);
                        int xActual = GetX(x);

                        Square square = caster.Field.GetNormalSquare(xActual, yActual);
                        if (square != null && square.unit != null && individualAnims.ContainsKey(square.unit)) // if there's a unit in the square
                        {
                            unitsToAnimateIndividually.Add(square.unit);
                        }
                    }
                }
                parAnimCol.Add(ApplyStaggered(unitsToAnimateIndividually.Count, () => areaVisual, i =>
                {
                    var unit = unitsToAnimateIndividually[i];
                    return ApplyIndividualVisual(unit, individualAnims[unit], individualSetEndVisuals[unit]);
                }));
            }
            else
            {
                // Only Parallel, OneAtATime and Staggered are handled. Any other timing logs an
                // error, and the fallback replaces the whole area visual.
                Debug.LogError("RowVisual cannot be " + timing + "!");
                return Fallback(individualAnims, individualSetEndVisuals);
            }

            return seqAnimCol;
        }

        /// <summary>
        /// Builds one sequence per targeted row, all running in parallel next to a single miss
        /// display. Each sequence spawns its own area effect centred on that row, then waits for
        /// that effect's deletion while the row's hits play.
        /// </summary>
        private AnimationBlock ApplyPerRowArea(ShapeResponse<RowShape.RowShapeShape> shapeResponse, Dictionary<Unit, AnimationBlock> individualAnims, Dictionary<Unit, Action<Func<AnimationBlock>>> individualSetEndVisuals)
        {
            var parAnimCol1 = new ParallelAnimationCollection();

            parAnimCol1.Add(ShowMissIfNeeded(individualAnims));

            for (var i = 0; i < shapeResponse.shape.rows.Count; i++)
            {
                var yActual = GetY(shapeResponse, i);
                SequentialAnimationCollection seqAnimCol = new SequentialAnimationCollection();
                parAnimCol1.Add(seqAnimCol);

                // Declared inside the loop, so each iteration's closures capture that row's own
                // area instance rather than a shared one.
                AnimatorHelper areaVisual = null;
                // The row centre starts at the square in column 0 and moves along the field's
                // visual right axis by half the row span. For a width of 5 the offset is (5 - 1) /
                // 2 = 2 square widths, which lands on the middle square. The float division puts
                // an even width between two squares; for a width of 4 the offset is 1.5 widths.
                Vector3 center = caster.Field.GetNormalSquare(0, yActual).transform.position
                    + caster.Field.VisualRotation * Vector3.right * Square.Width(Singletons) * ((caster.Field.Width - 1) / 2f);
                seqAnimCol.Add(new SingleAnimation(() =>
                {
                    areaVisual = Instantiate(areaVisualPrefab);
                    areaVisual.transform.position = center;
                    areaVisual.transform.rotation = caster.Caster.TransformForSkill.rotation;
                }));

                var parAnimCol2 = new ParallelAnimationCollection();
                seqAnimCol.Add(parAnimCol2);

                // ### ANIMATION WAIT START
                parAnimCol2.Add(new SingleAnimation(callback =>
                {
                    areaVisual.AddAnimationDeletedOneTimeListener(callback);
                }));

                if (timing == UnitVisualTiming.Parallel)
                {
                    // The end visual, which will be called after every unit's hit animation, is wrapped into a
                    // function to avoid quadratic complexity.
                    parAnimCol2.Add(ApplyAllAtOnce(() => areaVisual, () =>
                    {
                        var parAnimCol3 = new ParallelAnimationCollection();
                        for (int x = 0; x < caster.Field.Width; ++x)
                        {
                            int xActual = GetX(x);

                            Square square = caster.Field.GetNormalSquare(xActual, yActual);
                            if (square != null && square.unit != null && individualAnims.ContainsKey(square.unit))
                            {
                                // calculating a single unit's hit animation
                                var unit = square.unit;
                                parAnimCol3.Add(ApplyIndividualVisual(unit, individualAnims[unit], individualSetEndVisuals[unit]));
                            }
                        }

                        return parAnimCol3;
                    }));
                }
                else if (timing == UnitVisualTiming.OneAtATime)
                {
                    // One step per column of this row. Squares that are empty or have no matching
                    // unit return EmptyAnimation, so the number of steps stays equal to the field
                    // width.
                    parAnimCol2.Add(ApplyOneAtATime(caster.Field.Width, () => areaVisual, x =>
                    {
                        var xActual = GetX(x);
                        Square square = caster.Field.GetNormalSquare(xActual, yActual);
                        if (square != null && square.unit != null && individualAnims.ContainsKey(square.unit))
                        {
                            var unit = square.unit;
                            return ApplyIndividualVisual(unit, individualAnims[unit], individualSetEndVisuals[unit]);
                        }
                        else
                        {
                            return AnimationBlock.EmptyAnimation;
                        }
                    }));
                }
                else if (timing == UnitVisualTiming.Staggered)
                {
                    // Only this row's units are listed, in GetX column order, so each row staggers
                    // on its own while the rows run side by side.
                    List<Unit> unitsToAnimateIndividually = new List<Unit>();
                    for (int x = 0; x < caster.Field.Width; ++x)
                    {
                        int xActual = GetX(x);
                        Square square = caster.Field.GetNormalSquare(xActual, yActual);
                        if (square != null && square.unit != null && individualAnims.ContainsKey(square.unit))
                        {
                            unitsToAnimateIndividually.Add(square.unit);
                        }
                    }
                    parAnimCol2.Add(ApplyStaggered(unitsToAnimateIndividually.Count, () => areaVisual, index =>
                    {
                        var unit = unitsToAnimateIndividually[index];
                        return ApplyIndividualVisual(unit, individualAnims[unit], individualSetEndVisuals[unit]);
                    }));
                }
                else
                {
                    // An unsupported timing abandons every row built so far and returns the
                    // fallback instead.
                    Debug.LogError("RowVisual cannot be " + timing + "!");
                    return Fallback(individualAnims, individualSetEndVisuals);
                }
            }

            return parAnimCol1;
        }

        /// <summary>
        /// Maps a walk index to a field column. For the right player the index is mirrored, and
        /// inverted mirrors it once more, so a right player with inverted set walks the columns in
        /// plain order. With a width of 5 and j = 1: the left player gets 1, the right player gets
        /// 5 - 1 - 1 = 3, and the right player with inverted gets 5 - 1 - 3 = 1. An index from 0 to
        /// Width - 1 stays in that range.
        /// </summary>
        private int GetX(int j)
        {
            int actualIndex = 0;
            if (caster.Player != Singletons.players.RightPlayer)
                actualIndex = j;
            else
                actualIndex = caster.Field.Width - 1 - j;

            if (inverted)
            {
                // flipped from the perspective of the caster
                actualIndex = caster.Field.Width - 1 - actualIndex;
            }

            return actualIndex;
        }

        /// <summary>
        /// Returns the field row stored at position i of the shape's row list, so row order follows
        /// the shape rather than the field.
        /// </summary>
        private int GetY(ShapeResponse<RowShape.RowShapeShape> shapeResponse, int i)
        {
            return shapeResponse.shape.rows[i];
        }
    }
}
