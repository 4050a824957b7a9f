/*
 * Describes a tree of GameObjects to clone and builds it on demand. Each builder pairs a source
 * object with child builders. Instantiate clones the root with GameObject.Instantiate, then walks
 * the children depth-first. It passes each child's source to Add on its parent's clone and
 * recurses into the returned object with the same clone type and active flag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Linq
{
    public class GameObjectBuilder
    {
        readonly GameObject original;
        readonly IEnumerable<GameObjectBuilder> children;

        /// <summary>
        /// The cast picks the IEnumerable constructor; without it, the call would bind back to this
        /// params constructor.
        /// </summary>
        public GameObjectBuilder(GameObject original, params GameObjectBuilder[] children)
            : this(original, (IEnumerable<GameObjectBuilder>)children)
        { }

        public GameObjectBuilder(GameObject original, IEnumerable<GameObjectBuilder> children)
        {
            this.original = original;
            // The sequence is stored as given, not copied, and is enumerated again on every
            // Instantiate.
            this.children = children;
        }

        public GameObject Instantiate()
        {
            return Instantiate(TransformCloneType.KeepOriginal);
        }

        public GameObject Instantiate(bool setActive)
        {
            return Instantiate(TransformCloneType.KeepOriginal, setActive);
        }

        public GameObject Instantiate(TransformCloneType cloneType)
        {
            var root = GameObject.Instantiate(original);
            InstantiateChildren(root, cloneType, null);
            return root;
        }

        public GameObject Instantiate(TransformCloneType cloneType, bool setActive)
        {
            var root = GameObject.Instantiate(original);
            // setActive is passed only to the children; the root clone itself never receives the
            // flag.
            InstantiateChildren(root, cloneType, setActive);
            return root;
        }

        /// <summary>
        /// A null setActive comes from the overloads without the flag and is handed to Add
        /// unchanged.
        /// </summary>
        void InstantiateChildren(GameObject root, TransformCloneType cloneType, bool? setActive)
        {
            foreach (var child in children)
            {
                var childGameObject = root.Add(child.original, cloneType, setActive);
                // Recursion walks the child builder's own children, so nesting depth follows the
                // builder tree.
                child.InstantiateChildren(childGameObject, cloneType, setActive);
            }
        }
    }
}
