/*
 * Keeps inspector-assigned lists of game objects and components and destroys them, either deferred
 * or immediately. DestroyThis removes only this component.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Summon.Effect {
    public class NeedToRemoveObjects : MonoBehaviour {
        [SerializeField]
        public List<GameObject> removeGameObjects = new List<GameObject>();

        [SerializeField]
        public List<MonoBehaviour> removeBehaviours = new List<MonoBehaviour>();


        /// <summary>
        /// このスクリプトがアタッチされているオブジェクトの子の削除する
        /// </summary>
        public void DestroyObjects() {
            foreach (var removeGameObject in removeGameObjects) {
                // Destroy is deferred until after the current frame's update. The lists are not
                // cleared, so entries then compare equal to null.
                Destroy(removeGameObject);
            }

            foreach (var removeBehaviour in removeBehaviours) {
                Destroy(removeBehaviour);
            }
        }

        public void DestroyImmediateObjects(bool allowDestroyingAssets = false) {
            foreach (var removeGameObject in removeGameObjects) {
                // allowDestroyingAssets is passed through to Unity, which only then lets asset
                // objects be destroyed.
                DestroyImmediate(removeGameObject, allowDestroyingAssets);
            }

            foreach (var removeBehaviour in removeBehaviours) {
                DestroyImmediate(removeBehaviour, allowDestroyingAssets);
            }
        }

        public void DestroyThis() {
            Destroy(this);
        }
    }
}
