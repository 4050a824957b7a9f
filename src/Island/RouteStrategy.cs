/*
 * Base for route strategies that choose the next landing spot toward a destination; jumping is off
 * until SetJumpable is called, and it returns the instance so it can be chained after
 * construction.
 */
using Belretec.Card;
using Belretec.Common;
using Belretec.Island.Marionettes;
using UnityEngine;
using Elrezo;

namespace Belretec.Island {
    // pathfinding the goal as island marionettes
    // 地文航法の経路探索
    public abstract class RouteStrategy {
        protected bool jumpable = false;
        public abstract Option<LandingSpot> GetNextDestination(LandingSpot source, LandingSpot destination);

        protected RouteStrategy() {}

        public RouteStrategy SetJumpable(bool jumpable) {
            this.jumpable = jumpable;
            return this;
        }
    }
}
