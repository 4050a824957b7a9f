/*
 * Turns the serialized graphicCast component on while the present box root is in the Waiting state
 * and off in any other state, following each state change the root reports.
 */
using Belretec.Common.UI;
using UnityEngine;
using UnityEngine.UI.Extensions;

namespace Belretec.PresentBox {
    public class PresentBoxBlock : MonoBehaviour {
        [SerializeField]
        private GraphicCast graphicCast;

        private void Start() {
            PresentBoxUIRoot.Instance.StateChanging += OnStateChanging;
        }

        private void OnStateChanging(int oldState, int newState) {
            graphicCast.enabled = newState == PresentBoxState.Waiting;
        }

        private void OnDestroy() {
            // During teardown the root may already be destroyed, so unsubscribing is skipped then.
            if (PresentBoxUIRoot.Instance != null) {
                PresentBoxUIRoot.Instance.StateChanging -= OnStateChanging;
            }
        }
    }
}
