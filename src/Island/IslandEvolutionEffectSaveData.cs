/*
 * Carries a single value, the id of an upgraded owned tile, set through the constructor.
 */
using UnityEngine;

namespace Belretec.Island
{
    public class IslandEvolutionEffectSaveData
    {
        public long upgradedOwnedTileId;

        public IslandEvolutionEffectSaveData(long upgradedOwnedTileId)
        {
            this.upgradedOwnedTileId = upgradedOwnedTileId;
        }
    }
}
