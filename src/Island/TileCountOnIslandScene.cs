/*
 * Shows how many client tiles are displayed, castle excluded, through a TileValue alongside the
 * fixed figure 20. A dirty flag is set by Start, by a state change seen while IslandStateFunctions
 * reports an editing state, and by any client tile change. LateUpdate redraws at most once per
 * frame when the flag is set, so several changes in one frame cost one update. Handlers are added
 * in Start, each guarded against a missing singleton, and removed in OnDestroy.
 */
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Island.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Island {
    public class TileCountOnIslandScene
        : MonoBehaviour {

        [SerializeField] private TileValue tileValue;

        private bool needUpdate;

        private void Start() {
            AddHandlers();

            needUpdate = true;
        }

        private void OnDestroy() {
            RemoveHandlers();
        }

        private void AddHandlers() {
            if(IslandSceneRoot.Instance != null) {
                IslandSceneRoot.Instance.StateChanging +=
                    OnStateChanging;
            }
            Debug.LogWarning("### Add OnClientTilesChanged - " + this.GetType().Name);
            if(OneSceneSingletonMonoBehaviour<ClientTileRepository>
                    .Instance != null) {
                OneSceneSingletonMonoBehaviour<ClientTileRepository>
                    .Instance.ClientTilesChanged +=
                        OnClientTilesChanged;
            }
        }

        private void RemoveHandlers() {
            if(IslandSceneRoot.Instance != null) {
                IslandSceneRoot.Instance.StateChanging -=
                    OnStateChanging;
            }
            if (Belretec.Common.OneSceneSingletonMonoBehaviour<ClientTileRepository>
                    .Instance != null) {
                Belretec.Common.OneSceneSingletonMonoBehaviour<ClientTileRepository>
                    .Instance.ClientTilesChanged -=
                            OnClientTilesChanged;
            }
        }

        private void OnStateChanging(
            int currentState,
            int newState
        ) {
            // Reads the current editing check rather than the newState argument, so the result
            // depends on what it reports while the event fires.
            if(IslandStateFunctions.IsEditingState()) {
                needUpdate = true;
            }
        }

        private void OnClientTilesChanged(
            HashSet<long> changedClientTileIds
        ) {
            Debug.LogWarning("### Start OnClientTilesChanged - " + this.GetType().Name);
            needUpdate = true;
        }

        private void LateUpdate() {
            if(!needUpdate) {
                return;
            }
            // Cleared before drawing, so a change raised during the redraw sets it again for the
            // next frame.
            needUpdate = false;

            // For example, 7 non-castle tiles on display give the call Set(7, 20).
            this.tileValue.Set(
                Belretec.Common.OneSceneSingletonMonoBehaviour<ClientTileRepository>
                    .Instance.GetDisplayingClientTilesCountWithoutCastle(),
                20
            );
        }

    }
}
