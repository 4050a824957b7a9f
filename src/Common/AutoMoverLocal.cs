using UnityEngine;

namespace Belretec.Common
{
    /// <summary>
    /// Eases this object's local position toward a destination, covering a share of the gap each
    /// frame as RectTransformAutoMover does, and snaps once the gap is small.
    /// </summary>
    public class AutoMoverLocal : MonoBehaviour
    {
        private readonly RectTransformAutoMover.Vector3MoveParameter parameter =
            new RectTransformAutoMover.Vector3MoveParameter(Vector3.zero, true, true, true);

        public bool IsMoving
        {
            get { return parameter.IsMoving; }
        }

        public void Init(float ratio, float zeroDistance)
        {
            parameter.SetMoveSettings(ratio, zeroDistance);
        }

        public void SetDestination(Vector3 destination)
        {
            parameter.SetDestination(destination);
        }

        /// <summary>
        /// Stays where it is; the destination is kept but no longer followed.
        /// </summary>
        public void Stop()
        {
            parameter.isStableX = true;
            parameter.isStableY = true;
            parameter.isStableZ = true;
        }

        private void Update()
        {
            if (!parameter.IsMoving)
            {
                return;
            }
            var current = transform.localPosition;
            var diff = parameter.destination - current;
            var gap = new Vector3(parameter.isStableX ? 0f : diff.x, parameter.isStableY ? 0f : diff.y, parameter.isStableZ ? 0f : diff.z);
            var ratio = parameter.normalizedRatio;
            if (ratio > 0f && parameter.zeroDistanceSquare > gap.sqrMagnitude * Mathf.Min(1f, ratio))
            {
                transform.localPosition = current + gap;
                Stop();
            }
            else
            {
                transform.localPosition = current + gap * ratio;
            }
        }
    }
}
