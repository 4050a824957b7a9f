/*
 * Base for the AI's per-square score maps. A subclass supplies scores keyed by square location,
 * either as absolute board positions or as offsets from a target, and GetScores turns offsets into
 * board positions clipped to a 6 by 8 board. The protected helpers sum scores into a dictionary
 * and rescale them, and UpdateReference is an empty hook that subclasses override to rebuild their
 * state from the brain.
 */
using System.Collections.Generic;
using System.Linq;

namespace Belretec.Battle.AI
{
    public abstract class CellScore
    {
        protected enum CoordinateType
        {
            Absolute,
            Relative
        }

        public enum PivotType
        {
            Self = 0,
            Friend = 1,
            Foe = 2,
            All = 3
        }

        protected abstract CoordinateType Coordinate { get; }
        public abstract PivotType Pivot { get; }

        protected abstract Dictionary<Square.SquareLoc, float> Scores(Square.SquareLoc target);


        public virtual void UpdateReference(BasicAIBrain brain) {}

        /// <summary>
        /// Absolute scores come back as the subclass's own dictionary, while relative ones are
        /// copied into a new one. Example: target (2, 3) with offset (1, -1) gives (3, 2), but
        /// offset (0, 5) gives (2, 8) and is dropped.
        /// </summary>
        public Dictionary<Square.SquareLoc, float> GetScores(Square.SquareLoc target)
        {
            if (Coordinate == CoordinateType.Absolute)
                return Scores(target);


            Dictionary<Square.SquareLoc, float> scores = new Dictionary<Square.SquareLoc, float>();
            Dictionary<Square.SquareLoc, float> relativeScores = Scores(target);

            foreach (var kv in relativeScores)
            {
                int x = target.x + kv.Key.x;
                int y = target.y + kv.Key.y;

                if (x < 0 || 6 <= x || y < 0 || 8 <= y)
                    continue;

                scores.Add(new Square.SquareLoc(x, y), kv.Value);
            }
            return scores;
        }

        /// <summary>
        /// Each square and each existing neighbour above, below, left and right gets the score, so
        /// two adjacent squares each end up with twice the score.
        /// </summary>
        protected void AddBlurredScoreToDictionary(Dictionary<Square.SquareLoc, float> dictionary, IEnumerable<Square> squares, float score)
        {
            foreach (Square s in squares)
            {
                AddScore(dictionary, s.location, score);

                Square topSquare = s.AtTop;
                if (topSquare != null)
                    AddScore(dictionary, topSquare.location, score);

                Square bottomSquare = s.AtBottom;
                if (bottomSquare != null)
                    AddScore(dictionary, bottomSquare.location, score);

                Square leftSquare = s.AtLeft;
                if (leftSquare != null)
                    AddScore(dictionary, leftSquare.location, score);

                Square rightSquare = s.AtRight;
                if (rightSquare != null)
                    AddScore(dictionary, rightSquare.location, score);
            }
        }

        protected void AddScoreToDictionary(Dictionary<Square.SquareLoc, float> dictionary, IEnumerable<Square> squares, float score)
        {
            foreach (Square s in squares)
                AddScore(dictionary, s.location, score);
        }

        protected void AddScoreToDictionary(Dictionary<Square.SquareLoc, float> dictionary, IEnumerable<Square.SquareLoc> locations, float score)
        {
            foreach (Square.SquareLoc s in locations)
                AddScore(dictionary, s, score);
        }

        /// <summary>
        /// A location seen again has the score added to its total instead of replacing it.
        /// </summary>
        private void AddScore(Dictionary<Square.SquareLoc, float> dictionary, Square.SquareLoc location, float score)
        {
            float oldValue;
            if (dictionary.TryGetValue(location, out oldValue))
                dictionary[location] += score;
            else
                dictionary.Add(location, score);
        }

        /// <summary>
        /// Scales the map so its largest value becomes weight. With no values, or a max below
        /// 0.00001 (which includes all-negative maps), the divisor stays 1. Example: {2, 4} with
        /// weight 0.5 gives {0.25, 0.5}.
        /// </summary>
        protected void NormalizeScores(Dictionary<Square.SquareLoc, float> scores, float weight = 1f)
        {
            float max = 1f;
            if(scores.Values.Count > 0)
                max = scores.Values.Max();
            if (max < 0.00001f)
                max = 1f;

            foreach (Square.SquareLoc l in new List<Square.SquareLoc>(scores.Keys))
                scores[l] = scores[l] * weight / max;
        }
    }
}
