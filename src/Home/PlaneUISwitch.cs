/*
 * Opens and closes a plane screen by driving a bool parameter on its Animator and playing sound
 * effects. It controls whether the screen takes input through its CanvasGroup's blocksRaycasts.
 * Open sets the flag to true and returns at once. Close clears the flag and then waits, frame by
 * frame, until layer 0 reaches the Close state. Whether the screen is ready comes from an
 * IPlaneUIStarter on the same GameObject, found the first time it is needed. Subclasses can change
 * the sounds, the state checks and the work done after opening.
 */
using System.Collections;
using Belretec.Common.Sounds.CriWare;
using Belretec.Constants;
using UnityEngine;

namespace Belretec.Home
{
    /// <summary>
    /// Unity adds the CanvasGroup and Animator when this component is added, so the GetComponent
    /// calls below find them.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup), typeof(Animator))]
    public class PlaneUISwitch : MonoBehaviour, IPlaneUISwitch
    {
        private const string OpenFlagFieldName = "IsOpen";
        private const string OpenStateName = "Open";
        private const string CloseStateName = "Close";
        private const float SoundBlockTimeSeconds = 0.25f;

        private IPlaneUIStarter planeUIStarter;

        [SerializeField]
        private Animator animator;

        [SerializeField]
        private CanvasGroup canvasGroup;

        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor. It starts the
        /// screen hidden and non-interactive until it is opened.
        /// </summary>
        private void Reset()
        {
            canvasGroup = GetComponent<CanvasGroup>();
            animator = GetComponent<Animator>();

            canvasGroup.blocksRaycasts = false;
            canvasGroup.alpha = 0;
        }

        /// <summary>
        /// Looks up the starter once and caches it. If none is found it logs an error and returns
        /// false, and it looks again on the next call.
        /// </summary>
        public virtual bool IsPrepared
        {
            get
            {
                if (planeUIStarter == null)
                {
                    planeUIStarter = GetComponent<IPlaneUIStarter>();
                }
                if (planeUIStarter == null)
                {
                    Debug.LogError("cannot find plane ui starter: " + name);
                    return false;
                }
                return planeUIStarter.IsPrepared;
            }
        }

        /// <summary>
        /// Falls back to GetComponent when the serialized reference is empty; CanvasGroup below
        /// does the same.
        /// </summary>
        protected Animator Animator
        {
            get
            {
                if (animator == null)
                {
                    animator = GetComponent<Animator>();
                }
                return animator;
            }
        }

        protected CanvasGroup CanvasGroup
        {
            get
            {
                if (canvasGroup == null)
                {
                    canvasGroup = GetComponent<CanvasGroup>();
                }
                return canvasGroup;
            }
        }

        public IEnumerator Prepare()
        {
            return null;
        }

        /// <summary>
        /// A missing Animator is logged but does not stop the open sound; canPlaySE lets the caller
        /// open the screen silently.
        /// </summary>
        public void Open(bool canPlaySE)
        {
            if (Animator == null)
            {
                Debug.LogError("cannot find animator: " + name);
            }
            else
            {
                Animator.SetBool(OpenFlagFieldName, true);
            }

            if (canPlaySE)
            {
                PlaySEs(OpenSE);
            }
        }

        /// <summary>
        /// Writes the serialized field directly rather than going through the CanvasGroup property,
        /// so the field must already be set.
        /// </summary>
        public void EnableRaycasts()
        {
            canvasGroup.blocksRaycasts = true;
        }

        public virtual void DoAfterOpenUI()
        {
        }

        public void DisableRaycasts()
        {
            canvasGroup.blocksRaycasts = false;
        }

        /// <summary>
        /// The close sound always plays; with no Animator the coroutine ends at once instead of
        /// waiting.
        /// </summary>
        public virtual IEnumerator Close()
        {
            if (Animator == null)
            {
                Debug.LogError("cannot find animator: " + name);
            }
            else
            {
                Animator.SetBool(OpenFlagFieldName, false);
            }

            PlaySEs(CloseSE);

            if (Animator != null)
            {
                // Polls once per frame; if the controller never enters a state named Close, this
                // loop does not end.
                while (!IsClosedState())
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Checks only the current state on layer 0; during a transition this is still the state
        /// being left.
        /// </summary>
        public virtual bool IsOpenedState()
        {
            return Animator.GetCurrentAnimatorStateInfo(0).IsName(OpenStateName);
        }

        public virtual bool IsClosedState()
        {
            return Animator.GetCurrentAnimatorStateInfo(0).IsName(CloseStateName);
        }

        /// <summary>
        /// A new array is built on each access, holding the move sound for opening.
        /// </summary>
        protected virtual ISoundPlayable[] OpenSE
        {
            get
            {
                return new ISoundPlayable[] { SoundConst.MoveUISEPath };
            }
        }

        /// <summary>
        /// Empty by default, so closing is silent unless a subclass overrides this.
        /// </summary>
        protected virtual ISoundPlayable[] CloseSE
        {
            get
            {
                return new ISoundPlayable[0];
            }
        }

        private void PlaySEs(ISoundPlayable[] ses)
        {
            foreach (var se in ses)
            {
                PlaySE(se);
            }
        }

        protected virtual void PlaySE(ISoundPlayable se)
        {
            se.Play();
        }
    }
}
