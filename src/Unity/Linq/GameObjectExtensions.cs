/*
 * Instantiates an object as a child of another GameObject, sets the clone's transform by the
 * chosen rule, and optionally sets its active state.
 */
using UnityEngine;

namespace Unity.Linq
{
    public static class GameObjectExtensions
    {
        /// <summary>
        /// Clones childOriginal under parent. The clone's transform keeps the original's local
        /// values, follows the parent, sits at the world origin, or is left as it came.
        /// </summary>
        public static GameObject Add(this GameObject parent, GameObject childOriginal, TransformCloneType cloneType = TransformCloneType.DoNothing, bool? setActive = null)
        {
            var child = Object.Instantiate(childOriginal);
            var transform = child.transform;
            // worldPositionStays is true only for DoNothing, so that clone keeps the world pose it
            // was instantiated with. The other types overwrite the transform below, so they keep
            // no world pose.
            transform.SetParent(parent.transform, cloneType == TransformCloneType.DoNothing);
            switch (cloneType)
            {
                case TransformCloneType.KeepOriginal:
                    transform.localPosition = childOriginal.transform.localPosition;
                    transform.localRotation = childOriginal.transform.localRotation;
                    transform.localScale = childOriginal.transform.localScale;
                    break;
                case TransformCloneType.FollowParent:
                    transform.localPosition = Vector3.zero;
                    transform.localRotation = Quaternion.identity;
                    transform.localScale = Vector3.one;
                    break;
                // Origin puts position and rotation at world zero but sets scale locally, so under
                // a parent scaled by 2 the clone still shows at twice its size.
                case TransformCloneType.Origin:
                    transform.position = Vector3.zero;
                    transform.rotation = Quaternion.identity;
                    transform.localScale = Vector3.one;
                    break;
            }
            // With null, the clone keeps the active state it was instantiated with.
            if (setActive.HasValue)
            {
                child.SetActive(setActive.Value);
            }
            return child;
        }
    }
}
