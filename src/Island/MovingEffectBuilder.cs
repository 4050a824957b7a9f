using Belretec.Common;
using UnityEngine;
using Belretec.Common.Sounds.CriWare;

namespace Belretec.Island
{
    /// <summary>
    /// Highlights the tile being moved; no sound is played.
    /// </summary>
    public class MovingEffectBuilder : EffectBuilder
    {
        protected override void AddHandler()
        {
            IslandVariables.Instance.MovingOwnedTileId.Changing += OnOwnedTileIdChanging;
        }

        protected override void RemoveHandler()
        {
            if (IslandVariables.Instance != null)
            {
                IslandVariables.Instance.MovingOwnedTileId.Changing -= OnOwnedTileIdChanging;
            }
        }

        protected override bool IsEnabledState => IslandStateFunctions.ShouldEnableMovingEffectBuilder();
        protected override long? OwnedTileId => IslandVariables.Instance.MovingOwnedTileId.Value;

        protected override void ShowAdditionally()
        {
            const int invisibleLayer = 2;
            const int visibleLayer = 0;

            // While the tile is lifted the effect is put on layer 2 and otherwise on layer 0.
            // This runs after following has set the layer, so it wins for this show.
            if (IslandSceneRoot.Instance.CurrentState == IslandState.LiftingHome)
            {
                transform.SetLayerRecursively(invisibleLayer);
            }
            else
            {
                transform.SetLayerRecursively(visibleLayer);
            }
        }
    }
}
