/*
 * Route strategy that accepts only landing spots strictly closer to the destination than the
 * source, measured in squared distance. A walkable candidate is scored by its distance to the
 * destination. When jumping is enabled and possible, a jumpable candidate is also scored by its
 * squared distance from the source, so short jumps rank first. The comparer ranks by walk score
 * and then by jump score, both ascending, with missing scores last. So whenever a walkable spot
 * exists, the one nearest the goal wins.
 */
using UnityEngine;
using Elrezo;
using Belretec.Common;

namespace Belretec.Island {
    // goal を対象として、目標へ直線的に近づく経路探索
    public class RouteStrategyStraight : RouteStrategy<RouteEvaluateValue> {
        /// <summary>
        /// Set by Initialize for each search; if it is null, Evaluate rejects every candidate.
        /// </summary>
        private float? currentSquareDistance;
        private System.Collections.Generic.IComparer<RouteEvaluateValue> comparer = new ComparerAscend();

        public RouteStrategyStraight() {}

        // 開始位置の目標位置までの距離を測る
        protected override void Initialize(LandingSpot source, LandingSpot destination) {
            currentSquareDistance = MarionetteUtility.ComputeSquareDistance(source, destination);
        }

        // 開始位置で、行き先となる目標位置までの距離を測る
        // より、近くに行きたいので、距離の長いものは対象にしていない
        protected override RouteEvaluateValue Evaluate(LandingSpot source, LandingSpot destination, LandingSpot evaluatingLandingSpot) {
            if(!currentSquareDistance.HasValue) { return null; }

            var nextSquareDistance = MarionetteUtility.ComputeSquareDistance(evaluatingLandingSpot, destination);
            if(!nextSquareDistance.HasValue) { return null; }

            // With the source 16 away from the goal, candidates at 9 are kept and candidates at 16
            // or 25 are dropped.
            if(nextSquareDistance.Value >= currentSquareDistance.Value) { return null; }

            var value = new RouteEvaluateValue();
            if(jumpable && source.IsJumpable(evaluatingLandingSpot)) {
                // The jump score is the jump length from the source, so it only decides between
                // spots whose walk scores are equal or both missing.
                value.jump = MarionetteUtility.ComputeSquareDistance(evaluatingLandingSpot, source);
            }

            if(source.IsWalkable(evaluatingLandingSpot)) {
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
                // Walk is compared first, so a walkable spot always beats a spot that can only be
                // jumped to.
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
}
