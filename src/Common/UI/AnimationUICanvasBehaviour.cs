using System;
using Belretec.Common.UI.UICanvas;
using UnityEngine;

namespace Belretec.Common.UI
{
    /// <summary>
    /// A canvas that pops up and closes through its CanvasSwitch animation. Hide closes the
    /// canvas on its stack once the close animation has ended; without a switch both happen at
    /// once.
    /// </summary>
    public class AnimationUICanvasBehaviour : UICanvasBehaviour
    {
        [SerializeField]
        public CanvasSwitch canvasSwitch;

        private bool isShow = false;

        public bool IsShow
        {
            get { return isShow; }
        }

        /// <summary>
        /// Snaps to the closed state first, so the pop-up always animates from hidden.
        /// </summary>
        public virtual void Show(Action onShow = null)
        {
            isShow = true;
            CloseAnimation(true, null);
            PopUpAnimation(false, onShow);
        }

        public virtual void Hide(Action callback = null)
        {
            isShow = false;
            CloseAnimation(false, () =>
            {
                CloseCanvas();
                callback.SafeCall();
            });
        }

        /// <summary>
        /// Closes the canvas at once, without the close animation.
        /// </summary>
        public virtual void CloseScreen()
        {
            CloseCanvas();
        }

        /// <summary>
        /// Closes the canvas with its close animation, then runs the callback.
        /// </summary>
        public void Close(Action callback = null)
        {
            Hide(callback);
        }

        protected void PopUpAnimation(bool immediate, Action onMoved)
        {
            if (canvasSwitch != null)
            {
                canvasSwitch.Show(immediate, onMoved);
            }
            else
            {
                onMoved.SafeCall();
            }
        }

        protected void CloseAnimation(bool immediate, Action onMoved)
        {
            if (canvasSwitch != null)
            {
                canvasSwitch.Hide(immediate, onMoved);
            }
            else
            {
                onMoved.SafeCall();
            }
        }

        /// <summary>
        /// The back key acts only while the canvas is shown; the canvas then closes itself.
        /// </summary>
        public override bool OnSystemBack()
        {
            return isShow && OnSystemBackWhenOpening();
        }

        public virtual bool OnSystemBackWhenOpening()
        {
            Hide(null);
            return false;
        }

        public override void OnModalClick()
        {
            if (isShow)
            {
                OnModalClickWhenOpening();
            }
        }

        public virtual void OnModalClickWhenOpening()
        {
        }
    }
}
