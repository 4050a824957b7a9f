/*
 * Enables the graphicCast component only while the mission UI is in the Waiting state, updating it
 * on each state change; the handler is attached in Start and detached on destroy if the root still
 * exists.
 */
using Belretec.Common.UI;
using UnityEngine;
using UnityEngine.UI.Extensions;

namespace Belretec.Mission
{
    public class MissionBlock : MonoBehaviour
    {
        [SerializeField] private GraphicCast graphicCast;

        private void Start()
        {
            MissionUIRoot.Instance.StateChanging += OnStateChanging;
        }

        private void OnStateChanging(int oldState, int newState)
        {
            graphicCast.enabled = (newState == MissionState.Waiting);
        }

        private void OnDestroy()
        {
            if (MissionUIRoot.Instance != null)
            {
                MissionUIRoot.Instance.StateChanging -= OnStateChanging;
            }
        }
    }
}
