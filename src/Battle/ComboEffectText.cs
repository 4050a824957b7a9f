/*
 * Drives a combo number's animator: it fires a trigger named "EmptyTrigger" and sets the
 * high-count and is-self flags. The number itself goes into the exposed text.
 */
using Belretec.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Battle
{
    public class ComboEffectText : MonoBehaviour
    {
        #region Public Fields

        public AnimatorHelper animatorHelper;
        public Text text;

        #endregion Public Fields

        #region Public Methods

        public void ResetAnimation()
        {
            animatorHelper.animator.SetTrigger("EmptyTrigger");
        }

        /// <summary>
        /// These flags persist on the animator between shows, so the caller sets both each time a
        /// number is shown.
        /// </summary>
        public void SetHighCount(bool isHighCount)
        {
            animatorHelper.animator.SetBool("HighCount", isHighCount);
        }

        public void SetIsSelf(bool isSelf)
        {
            animatorHelper.animator.SetBool("IsSelf", isSelf);
        }

        #endregion Public Methods
    }
}
