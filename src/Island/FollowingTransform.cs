/*
 * Keeps this object at the world position of a followed transform in each LateUpdate. When nothing
 * is followed, it moves the object far away, to 4096 on each axis. When the followed object's
 * layer differs from this object's, it copies that layer down this hierarchy, skipping the listed
 * fixed-layer transforms and their children.
 */
using System.Linq.Expressions;
using Belretec.Common;
using UnityEngine;

namespace Belretec.Island
{
    public class FollowingTransform : MonoBehaviour
    {
        private static readonly Vector3 InvisiblePosition = Vector3.one * 4096f;

        [SerializeField]
        private Transform[] fixedLayerTransforms;

        private Transform followedTransform;


        public void SetFollowedTransform(Transform followedTransform)
        {
            this.followedTransform = followedTransform;
            // Updates at once rather than waiting for the next LateUpdate.
            UpdatePosition();
        }

        protected virtual void LateUpdate()
        {
            UpdatePosition();
        }

        private void UpdatePosition()
        {
            if (followedTransform == null)
            {
                transform.position = InvisiblePosition;
                return;
            }

            transform.position = followedTransform.position;

            // The recursive pass runs only when this object's own layer differs from the followed
            // layer.
            if (gameObject.layer != followedTransform.gameObject.layer)
            {
                SetLayerRecursivelyExceptFixedLayerTransform(transform, followedTransform.gameObject.layer);
            }
        }

        private void SetLayerRecursivelyExceptFixedLayerTransform(Transform argTransform, int layer)
        {
            // A fixed transform stops the recursion, so its whole subtree keeps its layers.
            foreach (var fixedLayerTransform in fixedLayerTransforms)
            {
                if (argTransform == fixedLayerTransform)
                {
                    return;
                }
            }

            argTransform.gameObject.layer = layer;       // gameObject 自身のレイヤーを指定したレイヤーに設定

            foreach (Transform child in argTransform)     // 子ゲームオブジェクトに対してもこの処理を適応
            {
                SetLayerRecursivelyExceptFixedLayerTransform(child, layer);
            }
        }
    }
}
