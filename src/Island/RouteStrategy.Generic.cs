/*
 * Picks the next step toward a destination. GetNextDestination calls Initialize, then scores every
 * node of every displayed tile with Evaluate. It keeps the scores that Filter accepts, orders them
 * with the subclass Comparer and returns the best spot, or None if nothing passes. Subclasses
 * supply these four members and can carry state from Initialize into Evaluate.
 */
using System.Collections.Generic;
using System.Linq;
using Elrezo;

namespace Belretec.Island {
    public abstract class RouteStrategy<TValue> : RouteStrategy {
        /// <summary>
        /// Keeps a spot together with its score, so the sort can use the score while the result
        /// returns the spot.
        /// </summary>
        public class Pair {
            public LandingSpot landingSpot;
            public TValue value;

            public Pair(LandingSpot landingSpot, TValue value) {
                this.landingSpot = landingSpot;
                this.value = value;
            }
        }

        protected abstract void Initialize(LandingSpot source, LandingSpot destination);
        protected abstract TValue Evaluate(LandingSpot source, LandingSpot destination, LandingSpot landingSpot);
        protected abstract bool Filter(TValue value);
        protected abstract IComparer<TValue> Comparer { get; }

        protected RouteStrategy() {}

        private IEnumerable<LandingSpot> EnumerateAllLandingSpots() {
            var clientTiles = ClientTileRepository.Instance.GetAllDisplayingClientTiles();
            foreach(var clientTile in clientTiles) {
                var clientTileExists = DisplayTileRepository.Instance.Exists(clientTile.OwnedTileId);
                if(!clientTileExists) {
                    // client tiles is eventually consistent with display tiles
                    // client tiles を保持する ClientTileRepository.Instance と、 display tiles を保持する DisplayTileRepository.Instance が「結果整合性」だったので、
                    // ループが始まったときに一度見ると、このタイルは ClientTile にはあるが、 DisplayTile がないので continue で回避処理
                    continue;
                }

                var tileNodesOption = clientTile.TileNodes;
                // A tile without node data contributes no spots.
                if(tileNodesOption.IsEmpty) { continue; }
                var tileNodes = tileNodesOption.Get();

                foreach(var tileNode in tileNodes.nodes) {
                    // One landing spot per node of the tile, identified by owned tile id, tile id
                    // and node id.
                    yield return new LandingSpot(clientTile.OwnedTileId, clientTile.TileId, tileNode.id);
                }
            }
        }

        public override Option<LandingSpot> GetNextDestination(LandingSpot source, LandingSpot destination) {
            // Has to run before the query, because Evaluate reads the state that Initialize sets,
            // such as the source's distance to the destination.
            Initialize(source, destination);
            // OrderBy has to see every element, so all spots are evaluated; OrderBy is stable, so
            // among equal scores the spot enumerated first wins.
            var l = EnumerateAllLandingSpots().Select(spot => new Pair(spot, Evaluate(source, destination, spot)))
            .Where(pair => Filter(pair.value))
            .OrderBy(pair => pair.value, Comparer)
            .Take(1)
            .Select(pair => pair.landingSpot);
            return l.FirstOpt();
        }
    }
}
