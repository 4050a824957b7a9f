/*
 * Holds one float score per square of the field for one owner. Each score starts at 0 on the
 * owner's squares and at a large negative value on all others. Cell scores are added in with
 * Apply, and whole grids are summed with Merge. GetSortedSquareLocs ranks the normal squares from
 * highest to lowest score. IsOpponent treats any cell below 0 as the opponent's, including own
 * squares pushed negative by Apply or Merge.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Belretec.Battle.AI
{
    public class PositionScore : ImaginaryField<float>
    {
        public const float OpponentFieldScore = -999999f;

        public const float DefaultScore = 0f;

        protected override float CreateModelFromSquare(Square square)
        {
            if (square.Owner == Owner)
            {
                return DefaultScore;
            }
            else
            {
                return OpponentFieldScore;
            }
        }

        public List<Cell<float>> GetSortedSquareLocs()
        {
            var sorted = new List<Cell<float>>(this.Field.AllNormalSquares.Select(square => this.Get(square.location)));
            // The comparison puts cellB before cellA, so the order is descending and the best
            // square comes first.
            sorted.Sort((Cell<float> cellA, Cell<float> cellB) => cellB.model.CompareTo(cellA.model));
            return sorted;
        }

        public bool IsOpponent(Square.SquareLoc loc)
        {
            return this.IsOpponent(loc.x, loc.y);
        }

        public bool IsOpponent(int x, int y)
        {
            return this.IsOpponent(this.Get(x, y));
        }

        public bool IsOpponent(Cell<float> cell)
        {
            return cell.model < DefaultScore;
        }

        public PositionScore Clone()
        {
            var clone = new PositionScore();
            // Initialised on the same field and owner, so the grid has the same dimensions before
            // the scores are copied in.
            clone.Init(Field, this.Owner);

            for (int i = 0; i < this.cells.GetLength(0); ++i)
            {
                for (int j = 0; j < this.cells.GetLength(1); ++j)
                {
                    Cell<float> cell = this.cells[i, j];
                    Cell<float> cloneCell = clone.cells[i, j];
                    cloneCell.location = cell.location;
                    cloneCell.model = cell.model;
                }
            }
            return clone;
        }

        public void Apply(CellScore cellScore, Square.SquareLoc origin, float intensity)
        {
            var scores = cellScore.GetScores(origin);
            foreach (var kv in scores)
            {
                Cell<float> cell = this.Get(kv.Key);
                if (cell == null)
                {
                    Debug.LogError("cell is null");
                    continue;
                }

                // Each location's value is multiplied by intensity and added; a location that
                // returns no cell is logged and skipped.
                cell.model += kv.Value * intensity;
            }
        }

        // 破壊的なのはよくないが、わざわざコピーを作って集計に使うのはぜいたくすぎるので許して
        public void Merge(PositionScore positionScore)
        {
            // Loops over the argument's Width and Height and uses the same indices on this grid,
            // so this grid must be at least as large.
            for (int i = 0; i < positionScore.Width; ++i)
            {
                for (int j = 0; j < positionScore.Height; ++j)
                {
                    this.cells[i, j].model += positionScore.cells[i, j].model;
                }
            }
        }
    }
}
