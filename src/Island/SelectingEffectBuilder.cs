/*
 * Effect builder for the selected tile, refreshed whenever SelectingOwnedTileId changes.
 */
using Belretec.Common;
using UnityEngine;
using Belretec.Common.Sounds.CriWare;

namespace Belretec.Island
{
    public class SelectingEffectBuilder : EffectBuilder
    {
        protected override void AddHandler()
        {
            IslandVariables.Instance.SelectingOwnedTileId.Changing += OnOwnedTileIdChanging;
        }

        protected override void RemoveHandler()
        {
            if (IslandVariables.Instance != null)
            {
                IslandVariables.Instance.SelectingOwnedTileId.Changing -= OnOwnedTileIdChanging;
            }
        }

        /// <summary>
        /// Enabled only when the state allows it and a tile is selected; with no selection, the
        /// base class hides the effect.
        /// </summary>
        protected override bool IsEnabledState => IslandStateFunctions.ShouldEnableSelectingEffect() && IslandVariables.Instance.SelectingOwnedTileId.Value.HasValue;
        protected override long? OwnedTileId => IslandVariables.Instance.SelectingOwnedTileId.Value;
    }
}
