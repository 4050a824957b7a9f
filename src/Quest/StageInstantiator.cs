/*
 * Acts as a layout placeholder that spawns a configured StageSymbol. CreateStageSymbol creates the
 * prefab at this object's local position under the given parent. It then passes on the name state,
 * cloth, course line and hint.
 */
using AssetFileLoaders;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Quest
{
    public class StageInstantiator : MonoBehaviour
    {
        [SerializeField]
        private StageSymbol stagePrefab;

        [SerializeField]
        private Image courseLine;

        [SerializeField]
        private Sprite stageCloth; 

        [SerializeField]
        private StageNameState stageNameState; 

        [SerializeField]
        private GameObject stageHint; 

        private StageSymbol stageSymbol;

        private bool created;

        public StageSymbol CreateStageSymbol(Transform parent)
        {
            stageSymbol = Instantiate(stagePrefab);
            // Local position is set before SetParent with worldPositionStays false, so the new
            // parent keeps the copied value.
            stageSymbol.transform.localPosition = transform.localPosition;
            stageSymbol.transform.SetParent(parent, false);
            stageSymbol.InitStageNameState(stageNameState);
            stageSymbol.InitStageCloth(stageCloth);
            stageSymbol.InitCourseLine(courseLine);
            stageSymbol.InitStageHint(stageHint);

            created = true;

            return stageSymbol;
        }

        /// <summary>
        /// Waits one frame at a time until CreateStageSymbol has run, then calls RemoveFromOwner on
        /// this component.
        /// </summary>
        protected IEnumerator Start()
        {
            while (!created) yield return null;

            this.RemoveFromOwner();
        }
    }
}
