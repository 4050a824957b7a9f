/*
 * Route strategy that scores each candidate landing spot by its squared distance to the
 * destination and rejects any spot that is not strictly closer than the source. A walkable
 * candidate gets that distance as its walk score. When jumping is enabled and possible, the same
 * distance is also its jump score. The comparer prefers the smaller walk score, then the smaller
 * jump score, and ranks missing scores last.
 */
using UnityEngine;
using Elrezo;
using Belretec.Common;

namespace Belretec.Island {
    // goal を対象として、目標へ直線的に近づかないで少しジグザグに近づく経路探索
    public class RouteStrategyDetour : RouteStrategy<RouteEvaluateValue> {
        /// <summary>
        /// Set by Initialize for each search; if it is null, Evaluate rejects every candidate.
        /// </summary>
        private float? currentSquareDistance;
        private System.Collections.Generic.IComparer<RouteEvaluateValue> comparer = new ComparerAscend();

        public RouteStrategyDetour() {}

        // 開始位置の目標位置までの距離を測る
        protected override void Initialize(LandingSpot source, LandingSpot destination) {
            currentSquareDistance = MarionetteUtility.ComputeSquareDistance(source, destination);
        }

        // 開始位置で、行き先となる目標位置までの距離を測る
        // より、近くに行きたいので、距離の長いものは対象にしていない
        protected override RouteEvaluateValue Evaluate(LandingSpot source, LandingSpot destination, LandingSpot landingSpot) {
            if(!currentSquareDistance.HasValue) { return null; }

            var nextSquareDistance = MarionetteUtility.ComputeSquareDistance(landingSpot, destination);
            if(!nextSquareDistance.HasValue) { return null; }

            // Equal distance is rejected too, so every accepted step reduces the distance; with
            // the source at 9, a candidate at 9 is dropped and one at 4 is kept.
            if(nextSquareDistance.Value >= currentSquareDistance.Value) { return null; }

            var value = new RouteEvaluateValue();
            if(jumpable && source.IsJumpable(landingSpot)) {
                // The jump score here is the remaining distance to the destination, not the length
                // of the jump.
                value.jump = nextSquareDistance;
            }

            if(source.IsWalkable(landingSpot)) {
                value.walk = nextSquareDistance;
            }
            return value;
        }

        protected override bool Filter(RouteEvaluateValue value) {
            return value != null && (value.walk.HasValue || value.jump.HasValue);
        }

        protected override System.Collections.Generic.IComparer<RouteEvaluateValue> Comparer { get { return comparer; } }

        public class ComparerAscend : System.Collections.Generic.IComparer<RouteEvaluateValue> {
            public int Compare(RouteEvaluateValue v1, RouteEvaluateValue v2) {
                // Walk decides first, and a spot with a walk score beats one with only a jump
                // score, because a missing value sorts after any present one.
                var r = Compare(v1.walk, v2.walk);
                if(r != 0) { return r; }
                return Compare(v1.jump, v2.jump);
            }

            public int Compare(float? v1, float? v2) {
                if(v1.HasValue && v2.HasValue) {
                    if(v1.Value < v2.Value) { return -1; }
                    if(v1.Value == v2.Value) { return 0; }
                    return +1;
                }
                // Present values rank before missing ones, so an ascending sort puts nulls at the
                // end.
                if(v1.HasValue && !v2.HasValue) { return -1; }
                if(!v1.HasValue && v2.HasValue) { return +1; }
                return 0;
            }
        }
    }

    public class RouteEvaluateValue {
        public float? walk, jump;
    }
}
