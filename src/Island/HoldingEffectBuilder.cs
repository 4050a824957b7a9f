/*
 * Effect builder for the held tile: it watches HoldingOwnedTileId for changes, is enabled by the
 * island's holding-state rule, and plays the select-tile sound when shown.
 */
using Belretec.Common;
using UnityEngine;
using Belretec.Common.Sounds.CriWare;

namespace Belretec.Island
{
    public class HoldingEffectBuilder : EffectBuilder
    {
        protected override void AddHandler()
        {
            IslandVariables.Instance.HoldingOwnedTileId.Changing += OnOwnedTileIdChanging;
        }

        protected override void RemoveHandler()
        {
            // The null check covers teardown after the island variables are gone.
            if (IslandVariables.Instance != null)
            {
                IslandVariables.Instance.HoldingOwnedTileId.Changing -= OnOwnedTileIdChanging;
            }
        }

        protected override bool IsEnabledState => IslandStateFunctions.ShouldEnableHoldingEffectBuilder();
        protected override long? OwnedTileId => IslandVariables.Instance.HoldingOwnedTileId.Value;
        protected override ISoundPlayable[] SEs => new ISoundPlayable[] { IslandConstants.SelectTileSE };
    }
}
