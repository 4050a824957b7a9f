/*
 * Builds a set of whole board columns for a skill. Integer offsets are applied to a pivot column
 * from the ColumnPivot component, mirrored for the right player, filtered by how far each column's
 * front has been pushed, and expanded into the normal squares of the kept columns. GetShape also
 * records the kept columns and a visual center midway across the offset span. The inverse path
 * reverses the offsets from a target's column to list pivot columns that could reach it. It drops
 * those the push filter excludes and turns the rest into squares according to the pivot type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Battle.Skills
{
    [RequireComponent(typeof(Belretec.Battle.Skills.ColumnPivot))]
    public class ColumnShape : ShapeByS<ColumnShape.ColumnShapeShape>
    {
        /// <summary>
        /// Carries the single column index that offsets are added to or subtracted from.
        /// </summary>
        public class ColumnPivot
        {
            public int pivotColumn;
            public ColumnPivot(int pivotColumn)
            {
                this.pivotColumn = pivotColumn;
            }
        }
        /// <summary>
        /// Shape payload holding the kept column indices, in the order they were accepted.
        /// </summary>
        public class ColumnShapeShape : Shape.ShapeShapeWithVisualCenter
        {
            public List<int> columns = new List<int>();
        }

        /// <summary>
        /// None keeps every on-board column. Pushed keeps columns whose front has passed the middle
        /// row for the chosen pusher. PushedExtreme narrows the result to one column at the most or
        /// least pushed front.
        /// </summary>
        public enum FilterType { None, Pushed, PushedExtreme }
        public enum PushedExtremeType { Max, Min }
        public enum Pusher { Caster, Opponent }

        /// <summary>
        /// Offsets from the pivot column. Duplicates are not removed, so a repeated offset adds the
        /// same column and its squares twice.
        /// </summary>
        public int[] columns;
        public Belretec.Battle.Skills.ColumnPivot pivot;
        public FilterType filterType;
        public Pusher filterPusher;
        public PushedExtremeType pushedExtremeType;

        public override ShapeResponse<ColumnShape.ColumnShapeShape> GetShape()
        {
            var pivot = this.pivot.GetPivot();
            var response = new ShapeResponse<ColumnShape.ColumnShapeShape>();
            // The right player subtracts offsets, mirroring the shape: offsets {0, 1} from pivot 7
            // give columns 7 and 6.
            bool inverted = caster.Player == Singletons.players.RightPlayer;

            // These lists hold the columns tied for the lowest and highest front, measured from
            // the left player's side, for the PushedExtreme pick.
            List<int> minExtremes = new List<int>();
            int minLeftFront = int.MaxValue;

            List<int> maxExtremes = new List<int>();
            int maxLeftFront = int.MinValue;

            // The span is tracked before the bounds check, so off-board offsets still widen the
            // visual center.
            int minColumn = int.MaxValue;
            int maxColumn = int.MinValue;
            for (int i = 0; i < columns.Length; i++)
            {
                int c = -1;
                if (!inverted)
                    c = pivot.pivotColumn + columns[i];
                else
                    c = pivot.pivotColumn - columns[i];

                if (c < minColumn)
                    minColumn = c;
                if (c > maxColumn)
                    maxColumn = c;

                // Filter returns false for PushedExtreme, so that mode bypasses it and keeps every
                // on-board column as a candidate for the extreme pick.
                if (c < 0 || c >= caster.Field.Width
                    || (!Filter(c) && filterType != FilterType.PushedExtreme))
                    continue;

                response.shape.columns.Add(c);

                if (filterType == FilterType.PushedExtreme)
                {
                    int cFront = caster.Field.ColFront(c, Singletons.players.LeftPlayer);
                    // The tie check runs before the reset. In the other order, a column that has
                    // just restarted the list would match its own front and be added twice.
                    if (minExtremes.Count != 0 && cFront == minLeftFront)
                        minExtremes.Add(c);
                    // The first column, or any column with a strictly lower front, restarts the
                    // list with that column alone.
                    if (minExtremes.Empty<int>() || cFront < minLeftFront)
                    {
                        minExtremes.Clear();
                        minExtremes.Add(c);
                        minLeftFront = cFront;
                    }

                    // The highest front uses the same tie-then-reset scheme.
                    if (maxExtremes.Count != 0 && cFront == maxLeftFront)
                        maxExtremes.Add(c);
                    if (maxExtremes.Empty<int>() || cFront > maxLeftFront)
                    {
                        maxExtremes.Clear();
                        maxExtremes.Add(c);
                        maxLeftFront = cFront;
                    }
                }
            }
            // The center is square (0,0)'s position plus a rotated offset to the middle of the
            // column span and of the rows. Columns 3 to 5 on a 6-row field give column 4 and row
            // 2.5.
            response.shape.visualCenter =
                    caster.Field.GetNormalSquare(0, 0).transform.position
                    + caster.Field.VisualRotation * Vector3.right * Square.Width(Singletons) * (minColumn + (maxColumn - minColumn) / (float)2)
                    + caster.Field.VisualRotation * Vector3.forward * Square.Height(Singletons) * ((caster.Field.Height - 1) / (float)2);

            // Min and max extremes come from left-player fronts, so for the right player they swap
            // meaning. Max push becomes the smallest left-front value. If no column was on the
            // board, no column is picked.
            if (filterType == FilterType.PushedExtreme && minExtremes.Count != 0)
            {
                int column = -1;
                // Ties inside the chosen extreme list are broken by one random index from
                // Singletons.random, so repeated casts may pick different columns.
                var player = filterPusher == Pusher.Caster ? caster.Player : caster.Player.OtherPlayer;
                if (player == Singletons.players.LeftPlayer)
                {
                    if (pushedExtremeType == PushedExtremeType.Max)
                        column = maxExtremes[Singletons.random.Range(0, maxExtremes.Count)];
                    else
                        column = minExtremes[Singletons.random.Range(0, minExtremes.Count)];
                }
                else
                {
                    if (pushedExtremeType == PushedExtremeType.Max)
                        column = minExtremes[Singletons.random.Range(0, minExtremes.Count)];
                    else
                        column = maxExtremes[Singletons.random.Range(0, maxExtremes.Count)];
                }

                // The single chosen column replaces all accepted columns before squares are
                // gathered.
                response.shape.columns.Clear();
                response.shape.columns.Add(column);
            }

            // Each kept column contributes rows 0 to Height - 1 in order, skipping positions with
            // no normal square.
            for (int i = 0; i < response.shape.columns.Count; i++)
            {
                for (int j = 0; j < caster.Field.Height; j++)
                {
                    var normalSquare = caster.Field.GetNormalSquare(response.shape.columns[i], j);
                    if (normalSquare != null)
                        response.squares.Add(normalSquare);
                }
            }
            return response;
        }

        /// <summary>
        /// Used by both the forward shape and the Pushed inverse path. With Height 6, a left pusher
        /// passes a column whose front is at least 3, and a right pusher passes one whose front is
        /// at most 2.
        /// </summary>
        public bool Filter(int column)
        {
            switch (filterType)
            {
                case FilterType.None:
                    return true;
                case FilterType.Pushed:
                    var player = filterPusher == Pusher.Caster ? caster.Player : caster.Player.OtherPlayer;
                    if (player == Singletons.players.LeftPlayer && caster.Field.ColFront(column, player) >= caster.Field.Height / 2)
                        return true;
                    if (player == Singletons.players.RightPlayer && caster.Field.ColFront(column, player) <= (caster.Field.Height / 2 - 1))
                        return true;
                    return false;
                default:
                    return false;
            }
        }

        public override bool CasterIsPivot
        {
            // Only a caster-centered pivot makes the shape follow the caster.
            get { return pivot.type == Belretec.Battle.Skills.ColumnPivot.PivotType.CenteredOnCaster; }
        }
        public override List<Square> GetSquaresInverse(Square target)
        {

            // True when exactly one of these holds: the caster is the left player, or the target's
            // owner is not the caster's player. A left caster aiming at an opposing square is
            // therefore not inverted.
            bool inverted = (caster.Player == Singletons.players.LeftPlayer) != (target.Owner != caster.Player);
            List<int> candidates;
            switch (filterType)
            {
                // An unhandled filter type yields no candidate pivot columns.
                default:
                    candidates = new List<int>();
                    break;
                case FilterType.None:
                    candidates = GetInverseCandidatesFilteredNone(target, inverted);
                    break;
                case FilterType.Pushed:
                    candidates = GetInverseCandidatesFilteredPushed(target, inverted);
                    break;
                case FilterType.PushedExtreme:
                    candidates = GetInverseCandidatesPushedExtreme(target, inverted);
                    break;
            }
            List<Square> ret = new List<Square>();
            switch (pivot.type)
            {
                // Each candidate is a pivot column. With a caster-centered pivot that is the
                // caster's own column, so all its normal squares are returned.
                case(Belretec.Battle.Skills.ColumnPivot.PivotType.CenteredOnCaster):
                    foreach (int c in candidates)
                        for (int j = 0; j < caster.Field.Height; j++)
                        {
                            var normalSquare = caster.Field.GetNormalSquare(c, j);
                            if(normalSquare != null)
                                ret.Add(normalSquare);
                        }
                    break;
                // A global pivot sits at a fixed edge column, so the answer is all or nothing:
                // every normal square if that column is a candidate, otherwise none.
                case(Belretec.Battle.Skills.ColumnPivot.PivotType.Global):
                    if ((caster.Player == Singletons.players.LeftPlayer && candidates.Contains(0))
                        || (caster.Player != Singletons.players.LeftPlayer && candidates.Contains(caster.Field.Width - 1)))
                        ret = Singletons.field.AllNormalSquares;
                    break;
            }
            return ret;
        }
        /// <summary>
        /// Sorts board columns by comparing the caster's front with the target's row, then drops
        /// candidate pivots whose shape would touch a column on the excluded side. Columns whose
        /// front equals the target's row fall in neither list.
        /// </summary>
        private List<int> GetInverseCandidatesPushedExtreme(Square target, bool inverted)
        {
            List<int> tooBigColumns = new List<int>();
            List<int> tooSmallColumns = new List<int>();
            for (int i = 0; i < caster.Field.Width; i++)
            {
                int cFront = caster.Field.ColFront(i, caster.Player);
                if ((caster.Player == Singletons.players.LeftPlayer && cFront > target.location.y)
                    || (caster.Player != Singletons.players.LeftPlayer && cFront < target.location.y))
                    tooBigColumns.Add(i);
                else if ((caster.Player == Singletons.players.LeftPlayer && cFront < target.location.y)
                        || (caster.Player != Singletons.players.LeftPlayer && cFront > target.location.y))
                    tooSmallColumns.Add(i);
            }
            List<int> candidates = GetInverseCandidatesFilteredNone(target, inverted);
            // Walks backwards so RemoveAt never shifts an index still to be visited. The break
            // keeps one candidate from being removed twice.
            for (int i = candidates.Count - 1; i >= 0; i--)
                for (int j = 0; j < columns.Length; j++)
                    if ((pushedExtremeType == PushedExtremeType.Max) && tooBigColumns.Contains(inverted ? candidates[i] - columns[j] : candidates[i] + columns[j]))
                    {
                        candidates.RemoveAt(i);
                        break;
                    }
                    else if (pushedExtremeType == PushedExtremeType.Min && tooSmallColumns.Contains(inverted ? candidates[i] - columns[j] : candidates[i] + columns[j]))
                    {
                        candidates.RemoveAt(i);
                        break;
                    }
            return candidates;
        }
        private List<int> GetInverseCandidatesFilteredPushed(Square target, bool inverted)
        {
            // The Pushed test is applied to the target's own column; if it fails, no candidate is
            // returned.
            if (!Filter(target.location.x))
                return new List<int>();
            return GetInverseCandidatesFilteredNone(target, inverted);
        }
        private List<int> GetInverseCandidatesFilteredNone(Square target, bool inverted)
        {
            // Reverses GetShape's offsets: target column 4 with offsets {0, 2} gives pivots 4 and
            // 2, or 4 and 6 when inverted.
            List<int> candidates = new List<int>();
            for (int i = 0; i < columns.Length; i++)
            {
                int candidate;
                if (!inverted)
                    candidate = target.location.x - columns[i];
                else
                    candidate = target.location.x + columns[i];
                candidates.Add(candidate);
            }
            return candidates;
        }
    }
}
