/*
 * Animates a card image between its original parent and a photograph parent. On the way in it is
 * turned 90 degrees and sized to the canvas height; on the way out it returns to its original
 * parent's size with no rotation. The original parent is captured once in Init, before any
 * reparenting, so TransitionFromPhotograph needs Start to have run first.
 */
using Belretec.Common;
using Belretec.Constants;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.UI.CardDetail
{
    public class PhotographTransition : MonoBehaviour
    {
        [SerializeField] private RectTransformAutoMover photographSourceAutoMover = null; // 変化させたいもの

        private RectTransform photographSourceTransform = null;
        /// <summary>
        /// Resolves the mover's RectTransform once and then returns the cached value.
        /// </summary>
        private RectTransform PhotographSourceTransform
        {
            get
            {
                // キャッシュ
                if (this.photographSourceTransform != null)
                {
                    return this.photographSourceTransform;
                }

                this.photographSourceTransform = this.photographSourceAutoMover.transform as RectTransform;
                return this.photographSourceTransform;
            }
        }

        /// <summary>
        /// Set in Init to the source's starting parent and used as the return target.
        /// </summary>
        private RectTransform photographSourceParent;
        [SerializeField] private RectTransform photographParent = null; // 写真の親

        [SerializeField] private CanvasScaler canvasScaler = null; // 写真のサイズ

        #region Private fields

        private bool isInitialized = false;

        #endregion

        #region Unity methods

        void Start()
        {
            Init();
        }

        #endregion

        #region Private methods

        private void Init()
        {
            if (isInitialized)
            {
                return;
            }
            isInitialized = true;

            this.photographSourceParent = this.PhotographSourceTransform.parent as RectTransform;

            // The mover is initialized before any transition calls set its destinations.
            this.photographSourceAutoMover.Init(0.2f, 0.5f);
        }

        public void TransitionToPhotograph()
        {
            // Reparenting keeps the world pose, so the mover animates from where the image was; z
            // is zeroed so the image lies flat on the photograph parent's plane.
            this.PhotographSourceTransform.SetParent(this.photographParent, true);
            this.SetLocalPositionZ(this.PhotographSourceTransform, 0f);
            this.photographSourceAutoMover.SetPositionDestination(Vector3.zero);
            // With a 90 degree turn, width and height swap on screen. Example: canvas height 1080
            // gives a size of 1080 by 1440, which appears 1440 wide and 1080 tall, a 4:3 landscape
            // fitting the canvas height.
            this.photographSourceAutoMover.SetRotationDestination(new Vector3(0f, 0f, 90f));
            Vector2 canvasSize = this.canvasScaler.GetCanvasSize();
            this.photographSourceAutoMover.SetSizeDeltaDestination(new Vector2(canvasSize.y, canvasSize.y * 4f / 3f));
        }

        public void TransitionFromPhotograph()
        {
            // Returns to the parent captured in Init and targets that parent's sizeDelta, zero
            // rotation and zero position.
            this.PhotographSourceTransform.SetParent(this.photographSourceParent, true);
            this.photographSourceAutoMover.SetPositionDestination(Vector3.zero);
            this.photographSourceAutoMover.SetRotationDestination(Vector3.zero);
            this.photographSourceAutoMover.SetSizeDeltaDestination(this.photographSourceParent.sizeDelta);
        }

        private void SetLocalPositionZ(Transform t, float z)
        {
            Vector3 localPosition = t.localPosition;
            localPosition.z = z;
            t.localPosition = localPosition;
        }

        #endregion
    }
}
