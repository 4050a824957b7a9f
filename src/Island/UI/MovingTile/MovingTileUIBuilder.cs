/*
 * Places the moving-tile controls on the tile being moved through FollowingUI, with a correction
 * offset of (0, 144). Every island state change sets a dirty flag. The next LateUpdate hides the
 * UI unless IslandStateFunctions allows the moving-tile UI; otherwise it resolves the moving tile
 * id through IslandVariables and DisplayTileRepository, sets the confirm button from whether all
 * client tiles are in the placeable area, and then follows and shows the tile.
 */
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.Input;
using UnityEngine;

namespace Belretec.Island.UI.MovingTile {
    public class MovingTileUIBuilder
        : FollowingUI {

        protected override Vector2 correctionPosition {
            get {
                return new Vector2(0f, 144f);
            }
        }

        [SerializeField] private ConfirmMovingButton confirmMovingButton;

        /// <summary>
        /// Starts false, so this class neither shows nor hides anything until a state change.
        /// </summary>
        private bool needUpdate;

        protected override void Start() {
            base.Start();

            AddHandler();
        }

        private void OnDestroy() {
            RemoveHandler();
        }

        private void AddHandler() {
            IslandSceneRoot.Instance.StateChanging +=
                OnStateChanging;
        }

        private void RemoveHandler() {
            if(IslandSceneRoot.Instance != null) {
                IslandSceneRoot.Instance.StateChanging -=
                    OnStateChanging;
            }
        }

        private void OnStateChanging(
            int currentState,
            int newState
        ) {
            needUpdate = true;
        }

        protected override void LateUpdate() {
            // Runs every frame, whether or not a state change is pending.
            base.LateUpdate();

            if(!needUpdate) {
                return;
            }
            // Cleared before the checks, so a failed lookup is not retried until the next state
            // change.
            needUpdate = false;

            if (!IslandStateFunctions.ShouldEnableMovingTileUI()) {
                Hide();
                return;
            }
            var maybeOwnedTileId =
                OneSceneSingletonMonoBehaviour<IslandVariables>
                    .Instance.MovingOwnedTileId.Value;
            // Each failed lookup from here logs an error and hides, so the controls show only when
            // there is a tile to follow.
            if(maybeOwnedTileId == null) {
                Debug.LogError(
                    "moving owned tile id is null"
                );
                Hide();
                return;
            }
            var ownedTileId = maybeOwnedTileId.Value;

            var maybeTile = OneSceneSingletonMonoBehaviour<DisplayTileRepository>
                .Instance
                    .Get(ownedTileId);
            if(maybeTile.IsEmpty) {
                Debug.LogError(
                    "cannot find tile builder: " +
                    ownedTileId
                );
                Hide();
                return;
            }
            var tile = maybeTile.Get();
            // A defined but null value is handled like an empty result.
            if(tile == null) {
                Debug.LogError(
                    "missing tile object: " +
                    ownedTileId
                );
                Hide();
                return;
            }
            // Checks every client tile, not only the moved one, so any tile outside the area
            // disables confirm.
            if(OneSceneSingletonMonoBehaviour<ClientTileRepository>
                .Instance.AreAllTilesInPlacableArea()) {

                confirmMovingButton.SetEnabledState();
            }
            else {
                confirmMovingButton.SetDisabledState();
            }

            SetFollowingTransform(tile.transform);
            Show();
        }
    }
}
