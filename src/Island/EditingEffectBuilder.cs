/*
 * Specialises EffectBuilder for the tile currently being edited. It subscribes to the Changing
 * event of IslandVariables.EditingOwnedTileId and reports that variable's value as the target
 * tile. IslandStateFunctions decides whether the builder is enabled and which layer it is drawn
 * on.
 */
namespace Belretec.Island
{
    using Sound = Belretec.Common.Sounds.CriWare.ISoundPlayable;

    public class EditingEffectBuilder : EffectBuilder
    {
        protected override void AddHandler()
        {
            Belretec.Common.OneSceneSingletonMonoBehaviour<IslandVariables>.Instance.EditingOwnedTileId.Changing += OnOwnedTileIdChanging;
        }

        protected override void RemoveHandler()
        {
            // Removal is skipped when the IslandVariables singleton is already gone, so that
            // Instance is not dereferenced when it is null.
            if (Belretec.Common.OneSceneSingletonMonoBehaviour<IslandVariables>.Instance != null)
            {
                Belretec.Common.OneSceneSingletonMonoBehaviour<IslandVariables>.Instance.EditingOwnedTileId.Changing -= OnOwnedTileIdChanging;
            }
        }

        protected override bool IsEnabledState
        {
            get
            {
                return IslandStateFunctions.ShouldEnableEditingEffectBuilder();
            }
        }

        protected override long? OwnedTileId { get { return Belretec.Common.OneSceneSingletonMonoBehaviour<IslandVariables>.Instance.EditingOwnedTileId.Value; } }

        protected override void ShowAdditionally()
        {
            // Layer 2 is used when the state asks for the copy-camera layer, and layer 0
            // otherwise. The whole child hierarchy changes along with the root.
            if (IslandStateFunctions.ShouldEditingEffectBuilderBeOnCopyCameraLayer())
            {
                transform.SetLayerRecursively(2);
            }
            else {
                transform.SetLayerRecursively(0);
            }
        }
        /// <summary>
        /// A new one-element array holding the select-tile sound is created on each read.
        /// </summary>
        protected override Sound[] SEs { get { return new[] { IslandConstants.SelectTileSE }; } }
    }
}
