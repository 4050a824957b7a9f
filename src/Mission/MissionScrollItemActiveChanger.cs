/*
 * Shows or hides its own GameObject from the cell's client-side mission status. The object is
 * active only while the status is one of activeStatuses, so an empty array keeps it hidden. The
 * status is applied at Start if it is already set, and again on every Changing event.
 */
using Belretec.Common;
using Belretec.Common.Enum;
using UnityEngine;

namespace Belretec.Mission
{
    public class MissionScrollItemActiveChanger : MonoBehaviour
    {
        [SerializeField]
        private MissionScrollItemStateHolder stateHolder;

        [SerializeField]
        private MissionStatusTypeOnClient[] activeStatuses;

        public void Start()
        {
            // The handler stays subscribed while the object is inactive, so a later status change
            // can turn it back on.
            stateHolder.Status.Changing += OnStateChanging;
            if (stateHolder.Status.IsInited)
            {
                UpdateActive(stateHolder.Status.Value);
            }
        }

        private void OnStateChanging(MissionStatusTypeOnClient newStatus)
        {
            UpdateActive(newStatus);
        }

        private void UpdateActive(MissionStatusTypeOnClient status)
        {
            gameObject.SetActive(IsActive(status));
        }

        private bool IsActive(MissionStatusTypeOnClient status)
        {
            foreach (var activeStatus in activeStatuses)
            {
                if (activeStatus == status)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
