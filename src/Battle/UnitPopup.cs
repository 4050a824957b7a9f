/*
 * Popup that moves to a target position and plays as an animation block. When its animation fires
 * an event, it completes the block and hides itself.
 */
using Belretec.Common;
using UnityEngine;

namespace Belretec.Battle
{
    public class UnitPopup : MonoBehaviour
    {
        #region Public Fields

        public AnimatorHelper animatorHelper;

        #endregion

        #region Public Methods

        /// <summary>
        /// The position is set when the block is built, not when it runs.
        /// </summary>
        public AnimationBlockLibrary.AnimationBlock OpenPopup(Vector3 targetPosition)
        {
            transform.position = targetPosition;
            return new AnimationBlockLibrary.SingleAnimation(callback =>
            {
                // The listener is added before the object is activated, so the event from the
                // animation that starts is caught. The block's callback runs first, then the popup
                // hides.
                this.animatorHelper.AddAnimationEventOneTimeListener(() =>
                {
                    callback();
                    this.gameObject.SetActive(false);
                });
                this.gameObject.SetActive(true);
            });
        }

        #endregion
    }
}
