/*
 * Tints the warehouse image grey while the pointer is over the tile warehouse area during the
 * LiftingEditing state. A StateChanging handler switches per-frame tracking on only for that state
 * and restores white otherwise; LateUpdate then tests the pointer position stored in
 * IslandVariables. IsOnTileWarehouse with a pointer event gives other code the same area test. The
 * handler is added in Start and removed in OnDestroy before the base singleton teardown.
 */
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.Input;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Belretec.Island.UI.IslandEditing {
    public class IslandUIPointerOnWarehouseButton
        : IslandSingletonMonoBehaviour<IslandUIPointerOnWarehouseButton> {

        [SerializeField] private RectTransform tileWarehouseArea;
        [SerializeField] private Image tileWarehouseImage;

        /// <summary>
        /// Starts false, so the image is not tinted before the first state change.
        /// </summary>
        private bool needUpdate;

        private void Start() {
            AddEventHandlers();
        }

        protected override void OnDestroy() {
            RemoveEventHandlers();

            base.OnDestroy();
        }

        private void AddEventHandlers() {
            IslandSceneRoot.Instance.StateChanging +=
                OnStateChanging;
        }

        private void RemoveEventHandlers() {
            if(IslandSceneRoot.Instance != null) {
                IslandSceneRoot.Instance.StateChanging -=
                    OnStateChanging;
            }
        }

        private void OnStateChanging(
            int currentState,
            int newState
        ) {
            // Any other new state, including leaving LiftingEditing, resets the tint at once so
            // grey does not linger.
            needUpdate =
                newState == IslandState.LiftingEditing;
            if(!needUpdate) {
                ClearEnteringAreaIndication();
            }
        }

        private void LateUpdate() {
            if(needUpdate) {
                UpdateEnteringAreaIndication(
                    OneSceneSingletonMonoBehaviour<IslandVariables>
                        .Instance.PointerPosition
                );
            }
        }

        public bool IsOnTileWarehouse(PointerEventData eventData) {
            return IsOnTileWarehouse(eventData.position);
        }

        private bool IsOnTileWarehouse(Vector2 pointerPosition) {
            return UIUtility.IsOnRectTransform(
                tileWarehouseArea,
                pointerPosition
            );
        }

        private void UpdateEnteringAreaIndication(Vector2 pointerPosition) {
            // Grey while inside the area, white outside; white is also the colour the clear step
            // restores.
            tileWarehouseImage.color = IsOnTileWarehouse(pointerPosition) ?
                Color.gray :
                Color.white;
        }

        private void ClearEnteringAreaIndication() {
            tileWarehouseImage.color = Color.white;
        }
    }
}
