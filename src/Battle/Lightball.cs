/*
 * Moves a light ball across the XZ plane to a target over flyTime seconds, keeping its height, and
 * calls a callback on arrival. From the start of a flight, LateUpdate keeps each listed static
 * transform at the flight's start point on XZ, so those parts stay behind while the ball moves.
 * OnEnable clears that pin.
 */
using System.Collections;
using System.Collections.Generic;
using Belretec.Common;
using UnityEngine;

namespace Belretec.Battle
{
    public class Lightball : MonoBehaviour
    {
        #region Public Fields

        public AnimatorHelper animator;
        public List<Transform> staticTransforms;
        public float flyTime;

        #endregion

        #region Private Fields

        private bool needOverwritePosition;
        private Vector2 overwritePosition;

        #endregion

        #region Public Methods

        public void TriggerBirth()
        {
            this.animator.animator.SetTrigger("Birth");
        }

        /// <summary>
        /// The 3D overload keeps only x and z, treating z as the 2D y.
        /// </summary>
        public void FlyTo(Vector3 target, System.Action callback)
        {
            this.FlyTo(new Vector2(target.x, target.z), callback);
        }

        public void FlyTo(Vector2 target, System.Action callback)
        {
            this.StartCoroutine(this.FlyToCR(target, callback));
        }

        #endregion

        #region Private Methods

        private IEnumerator FlyToCR(Vector2 target, System.Action callback)
        {
            var v = transform.position;
            var origin = new Vector2(v.x, this.transform.position.z);

            overwritePosition = origin;
            // Sets the pin before the first frame wait, so the static transforms are held from the
            // frame the flight starts.
            needOverwritePosition = true;

            // Waits one frame before moving.
            yield return null;

            float progress = 0.0f;
            while(progress < flyTime)
            {
                progress += Time.deltaTime;
                // Progress counts seconds, and the lerp fraction is progress over flyTime. With
                // flyTime 0.5 and 0.1-second frames, the fractions are 0.2, 0.4 and so on.
                // Vector2.Lerp clamps the fraction at 1, so the last frame cannot overshoot the
                // target.
                var newPos = Vector2.Lerp(origin, target, progress / flyTime);

                transform.position = new Vector3(newPos.x, transform.position.y, newPos.y);

                yield return null;
            }

            // Snaps exactly to the target after the loop; with flyTime zero or less, the loop is
            // skipped and this snap is the whole move.
            transform.position = new Vector3(target.x, transform.position.y, target.y);

            callback.SafeCall();
        }

        private void OnEnable()
        {
            needOverwritePosition = false;
        }

        /// <summary>
        /// Runs after animation updates in the frame, so the pinned positions override any animated
        /// positions of the static transforms.
        /// </summary>
        private void LateUpdate()
        {
            if(needOverwritePosition)
            {
                foreach (var t in this.staticTransforms)
                {
                    this.FlyToUpdate(t);
                }
            }
        }

        private void FlyToUpdate(Transform t)
        {
            var newPos = overwritePosition;
            t.position = new Vector3(newPos.x, t.position.y, newPos.y);
        }

        #endregion
    }
}
