/*
 * Drives an open/close Animator through one bool parameter. Show and Hide set that bool, and when
 * a callback is given, WaitState checks each frame until layer 0 reaches the state with the
 * matching name, then runs the callback.
 */
using UnityEngine;
using System;
using System.Collections;

namespace Belretec.Common.UI
{
    [RequireComponent(typeof(Animator))]
    public class OpenCloseAnimatorOwner : MonoBehaviour
    {
        public const string BoolId = "IsOpen";
        public const string OpenStateName = "Open";
        public const string CloseStateName = "Close";

        [SerializeField]
        protected Animator animator;

        public Animator Animator { get { return animator; } }

        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor. It fills in the
        /// Animator from the same object, adding one if none exists.
        /// </summary>
        void Reset()
        {
            animator = GetComponent<Animator>();

            if (animator == null)
            {
                animator = gameObject.AddComponent<Animator>();
            }
        }

        public virtual void Show(System.Action callback = null)
        {
            animator.SetBool(BoolId, true);
            if (callback != null)
            {
                StartCoroutine(WaitState(IsOpenState, callback));
            }
        }

        public virtual void Hide(System.Action callback = null)
        {
            animator.SetBool(BoolId, false);
            if (callback != null)
            {
                StartCoroutine(WaitState(IsCloseState, callback));
            }
        }

        private bool IsState(string stateName)
        {
            return animator.GetCurrentAnimatorStateInfo(0).IsName(stateName);
        }

        public bool IsOpenState()
        {
            return IsState(OpenStateName);
        }

        public bool IsCloseState()
        {
            return IsState(CloseStateName);
        }

        private IEnumerator WaitState(System.Func<bool> isState, System.Action callback)
        {
            // If the animator never enters the state, the callback never runs. The coroutine also
            // stops if this object is deactivated.
            while (!isState())
            {
                yield return null;
            }

            callback.SafeCall();
        }
    }
}
