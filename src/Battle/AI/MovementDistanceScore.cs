/*
 * Scores every square of the 6 by 8 board by its Manhattan distance from the pivot, using a
 * replaceable evaluation function. It then scales the scores so the best square is 1, provided its
 * raw score exceeds 0.00001.
 */
using System;
using System.Collections.Generic;

namespace Belretec.Battle.AI
{
    public class MovementDistanceScore : CellScore
    {
        public MovementDistanceScore()
        {
            SetEvaluationFunction(null);
        }

        public MovementDistanceScore(Func<int, float> evaluationFunction)
        {
            SetEvaluationFunction(evaluationFunction);
        }

#region implements CellScore
        protected override CoordinateType Coordinate => CoordinateType.Absolute;
        public override PivotType Pivot => PivotType.Self;
        protected override Dictionary<Square.SquareLoc, float> Scores(Square.SquareLoc pivot)
        {
            return CalcScoresWith(evalFunc, pivot);
        }
#endregion

        public void SetEvaluationFunction(Func<int, float> evaluationFunction)
        {
            // With the default function, d = 0 gives 5, d = 3 gives 3.2, d = 5 gives 0 and d = 6
            // gives -2.2. With the pivot on the board these scale to 1, 0.64, 0 and -0.44.
            if (evaluationFunction == null)
                evalFunc = (int d) => -(d * d) / 5f + 5;
            else
                evalFunc = evaluationFunction;
        }

        protected Dictionary<Square.SquareLoc, float> CalcScoresWith(Func<int, float> evalFunc, Square.SquareLoc pivot)
        {
            Dictionary<Square.SquareLoc, float> scores = new Dictionary<Square.SquareLoc, float>();
            for (int x = 0; x < 6; x++)
            {
                for (int y = 0; y < 8; y++)
                {
                    Square.SquareLoc loc = new Square.SquareLoc(x, y);

                    int distance = Math.Abs(x - pivot.x) + Math.Abs(y - pivot.y);
                    scores.Add(loc, evalFunc(distance));
                }
            }
            NormalizeScores(scores);
            return scores;
        }

        protected Func<int, float> evalFunc;
    }
}
