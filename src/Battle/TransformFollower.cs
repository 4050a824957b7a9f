/*
 * Copies a target transform's world position onto this object, axis by axis. X, Y and Z choose
 * which components follow, and the rest keep this object's own value.
 */
using UnityEngine;

namespace Belretec.Battle
{
    // 指定したoriginalのそれぞれの指定された要素を追従する
    public class TransformFollower : MonoBehaviour
    {
        private Transform parent;
        private Vector3 oldPos;

        public bool X = true;
        public bool Y = true;
        public bool Z = true;

        public void SetParent(Transform parent)
        {
            this.parent = parent;
            // SetParent needs a non-null transform. Because its position is recorded here, the
            // first copy waits until the target moves.
            oldPos = this.parent.transform.position;
        }

        void Update()
        {
            if (parent == null) return;

            if (oldPos == parent.transform.position)
            {
                return;
            }
            oldPos = parent.transform.position;

            var x = X ? parent.transform.position.x : this.transform.position.x;
            var y = Y ? parent.transform.position.y : this.transform.position.y;
            var z = Z ? parent.transform.position.z : this.transform.position.z;

            this.transform.position = new Vector3(x, y, z);
        }
    }
}
