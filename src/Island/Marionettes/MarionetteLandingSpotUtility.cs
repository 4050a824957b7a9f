/*
 * Chooses landing spots for marionettes on the island's tiles. GetEmptyLandingSpot reads the
 * card's PlacePreference table through DemeanorUtility and treats its keys as tile attribute ids.
 * It weighs each displayed tile by its best matching preference and draws one, then weighs that
 * tile's nodes the same way and draws a node. The spot is returned only if CanEnterOnLandingSpot
 * finds no marionette of MarionetteDirector within one unit of it. The castle methods list every
 * node of every castle tile and pick one uniformly.
 */
using System.Collections.Generic;
using System.Linq;
using Belretec.Card;
using Belretec.Common;
using Elrezo;
using UnityEngine;
using Belretec.Island.Marionettes;
using System;

namespace Belretec.Island.Marionettes
{
    public static class MarionetteLandingSpotUtility
    {
        /// <summary>
        /// Weight that rules out a tile without node data; NormalRate is the weight of a tile with
        /// no matching attributes, and the least that a tile with node data gets.
        /// </summary>
        private const int ZeroRate = 0;
        private const int NormalRate = 100;

        public static Option<LandingSpot> GetEmptyLandingSpot(IMarionetteAccessor ma)
        {
            var demeanors = DemeanorUtility.GetDemeanors(new List<long>() { ma.CardId }, new List<Demeanor>() { Demeanor.PlacePreference });
            // Maps attribute id to weight; the map is empty when the card has no PlacePreference
            // rows, which gives each tile with node data NormalRate.
            var preferences = demeanors[ma.CardId].Get(Demeanor.PlacePreference);
            // Only tiles that are displayed and also present in DisplayTileRepository are
            // candidates.
            var tileWeightDic = OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.GetAllDisplayingClientTiles()
                .Where(clientTile => OneSceneSingletonMonoBehaviour<DisplayTileRepository>.Instance.Exists(clientTile.OwnedTileId))
                .ToDictionary(clientTile => clientTile, clientTile =>
                {
                    var tileNodesOption = TileNodesYard.Instance.Get(clientTile.TileId);
                    if (tileNodesOption.IsEmpty)
                    {
                        return ZeroRate;
                    }

                    var attributes = tileNodesOption.Get().ExistingAttributes;
                    if (attributes.Length <= 0)
                    {
                        return NormalRate;
                    }
                    // Best matching preference, or 0 from FirstOrDefault when none match, then
                    // raised to at least NormalRate. Example: with preferences {3: 250, 5: 40},
                    // attributes 3 and 5 give 250, only 5 gives 40 raised to 100, and none gives
                    // 100.
                    var rate = attributes.Where(attribute => preferences.ContainsKey((int)attribute)).Select(attribute => preferences[(int)attribute])
                        .OrderByDescending(preference => preference).FirstOrDefault();
                    if (rate < NormalRate)
                    {
                        return NormalRate;
                    }
                    return (float)rate;
                });

            // if Sum == 0, return empty
            if (tileWeightDic.Select(a => a.Value).Aggregate(0f, (_1, _2) => _1 + _2) <= 0)
            {
                return Option<LandingSpot>.None();
            }

            ClientTile weightedDrawnTile;
            try
            {
                weightedDrawnTile = WeightedRandomDrawer<ClientTile>.Draw(tileWeightDic);
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
                return Option<LandingSpot>.None();
            }

            // Node data is looked up again for the drawn tile.
            var tileNodesOption2 = TileNodesYard.Instance.Get(weightedDrawnTile.TileId);
            if (tileNodesOption2.IsEmpty)
            {
                return Option<LandingSpot>.None();
            }
            var tileNodes = tileNodesOption2.Get();

            // Node weights are not floored: a matching preference of 40 stays 40 and one of 0
            // stays 0, while nodes with null attributes or no match get NormalRate.
            var weightedNodeDic = tileNodes.nodes.ToDictionary(node => node, node =>
            {
                if (node.attributes == null)
                {
                    return NormalRate;
                }
                var nodePreferences = node.attributes
                    .Where(attribute => preferences.ContainsKey((int)attribute))
                    .Select(attribute => preferences[(int)attribute])
                    .OrderByDescending(preference => preference);
                if (nodePreferences.Count() > 0)
                {
                    return nodePreferences.First();
                }
                return NormalRate;
            });
            TileNode drawnNode;
            try
            {
                drawnNode = WeightedRandomDrawer<TileNode>.Draw(weightedNodeDic);
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
                return Option<LandingSpot>.None();
            }

            var ls = new LandingSpot(weightedDrawnTile.OwnedTileId, weightedDrawnTile.TileId, drawnNode.id);
            // There is only one draw: an occupied spot yields None instead of another draw, so the
            // caller has to ask again.
            if (!CanEnterOnLandingSpot(ls))
            {
                return Option<LandingSpot>.None();
            }
            return Option<LandingSpot>.Some(ls);
        }

        /// <summary>
        /// XZ distance check against the transform of each marionette, including one asking for
        /// itself; y is ignored. Example: an offset of (0.6, 0.7) gives 0.85 &lt; 1, so the spot is
        /// refused.
        /// </summary>
        public static bool CanEnterOnLandingSpot(LandingSpot landingSpot)
        {
            var ptOption = landingSpot.GetWorldPointOfLandingSpot();
            if (!ptOption.HasValue)
            {
                return false;
            }
            var pt = ptOption.Value;

            foreach (var marionette in OneSceneSingletonMonoBehaviour<MarionetteDirector>.Instance.Marionettes)
            {
                var center = marionette.transform.position;
                var rel = center - pt;
                if ((rel.x * rel.x) + (rel.z * rel.z) < 1f) // x^2 + z^2 = r^2 ( r = 1.0f)
                {
                    return false;
                }
            }
            return true;
        }

        public static Option<LandingSpot> GetRandomCastleLandingSpot()
        {
            var castleStopOverCollection = GetCastleLandingSpots().ToList();
            if (castleStopOverCollection.Empty())
            {
                return Option<LandingSpot>.None();
            }
            // Random.Range with ints excludes the maximum, so each index from 0 to Count-1 is
            // picked with equal chance.
            var some = castleStopOverCollection[UnityEngine.Random.Range(0, castleStopOverCollection.Count)];

            return Option<LandingSpot>.Some(some);
        }

        public static IEnumerable<LandingSpot> GetCastleLandingSpots()
        {
            // Lazy iterator: the repository is read when the sequence is enumerated, and tiles
            // without node data contribute no spots.
            foreach (var clientTile in OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.GetCastleClientTiles())
            {
                var tileNodesOption = clientTile.TileNodes;
                if (tileNodesOption.IsEmpty)
                {
                    continue;
                }
                var tileNodes = tileNodesOption.Get();

                foreach (TileNode node in tileNodes.nodes)
                {
                    yield return new LandingSpot(clientTile.OwnedTileId, clientTile.TileId, node.id);
                }
            }
        }
    }
}
