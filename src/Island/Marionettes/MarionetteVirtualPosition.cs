/*
 * Tracks the landing spots a marionette is treated as occupying. The list can hold several
 * candidates to allow for drift from the real tile position, and the first entry is the current
 * spot. The set, add and clear methods change the list directly. FitToRealPosition reorders it so
 * that the candidate on the real owned tile nearest the real world position moves to the front.
 * CurrentLandingSpot and TileNodeAttributes read only that front entry.
 */
using System.Collections.Generic;
using System.Linq;
using Elrezo;

namespace Belretec.Island.Marionettes {
    [System.Serializable]
    public class MarionetteVirtualPosition : MarionetteParts {
        // ズレも考慮するリスト
        private List<LandingSpot> currentLandingSpots = new List<LandingSpot>();

        public MarionetteVirtualPosition(Marionette marionette) : base(marionette) {
        }

        // List にアクセスさせると複数箇所を直接変更するおそれがあるので公開しない
        public IEnumerable<LandingSpot> CurrentLandingSpots() {
            return currentLandingSpots;
        }

        public int CurrentLandingSpotCount {
            get { return currentLandingSpots.Count; }
        }

        public Option<LandingSpot> CurrentLandingSpot {
            get {
                // An empty list yields None instead of failing on index 0.
                if(currentLandingSpots.Empty()) { return Option<LandingSpot>.None(); }
                return Option<LandingSpot>.Some(currentLandingSpots[0]);
            }
        }

        // ズレを考慮しないので、独自実装したものとするとき以外は使わない
        public void SetCurrentLandingSpot(LandingSpot spot) {
            currentLandingSpots.Clear();
            currentLandingSpots.Add(spot);
        }

        // ズレを考慮しないので、独自実装したものとするとき以外は使わない
        public void AddCurrentLandingSpot(LandingSpot spot) {
            currentLandingSpots.Add(spot);
        }

        // ズレを考慮しないので、独自実装したものとするとき以外は使わない
        public void ClearCurrentLandingSpots() {
            currentLandingSpots.Clear();
        }

        // 実際のタイル位置に一番近いものを、仮想位置として設定する
        // 要するに、ズレの方を整える
        public void FitToRealPosition(long realOwnedTileId) {
            // Only candidates on the same owned tile as the real position are considered; if none
            // match, FirstOpt is empty and the list stays unchanged.
            var sameOwnedTile = currentLandingSpots
            .Where(spot => spot.ownedTileId == realOwnedTileId);
            
            var currentSpot = sameOwnedTile
            .OrderBy(spot => {
                var worldPos = spot.GetWorldPointOfLandingSpot();
                // A spot without a world point sorts last through float.MaxValue instead of being
                // dropped, so it can still be chosen when it is the only match.
                if(worldPos == null) { return float.MaxValue; }

                var newPos = worldPos.Value;
                var oldPos = MA.RealPosition.Location.WorldPosition;
                // Squared distance gives the same order as true distance without a square root;
                // for example, an offset of (3, 4) gives 25.
                return (oldPos - newPos).sqrMagnitude;
            });
            var first = currentSpot.FirstOpt();
            if(first.IsEmpty) { return; }

            var spotFound = first.Get();

            // Remove followed by Insert(0) moves the chosen spot to the front and keeps the other
            // candidates in their relative order.
            currentLandingSpots.Remove(spotFound);
            // 仮想位置の値が壊れるおそれがあるので、
            // ズレを整えた値を仮想位置の値にしている
            currentLandingSpots.Insert(0, spotFound);
        }

        public TileNodeAttribute[] TileNodeAttributes {
            get {
                var landingSpotOpt = CurrentLandingSpot;
                // Returns an empty array rather than null when there is no spot or no tile node,
                // so callers can iterate without a null check.
                if(landingSpotOpt.IsEmpty) { return new TileNodeAttribute[]{}; }

                var landingSpot = landingSpotOpt.Get();
                var tileNodeOpt = landingSpot.TileNode;
                if(tileNodeOpt.IsEmpty) { return new TileNodeAttribute[]{}; }
                
                var tileNode = tileNodeOpt.Get();
                return tileNode.attributes;
            }
        }
    }
}
