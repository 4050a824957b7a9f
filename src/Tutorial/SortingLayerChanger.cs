/*
 * Temporarily moves every renderer and canvas under this object, including inactive ones, onto one
 * sorting layer and later restores their recorded layers. Each Apply first reverts any earlier
 * change. It then records each component's current layer, plus each canvas's overrideSorting flag,
 * before forcing overrideSorting on and setting the new layer. Revert writes the recorded values
 * back, skipping destroyed components, and clears the records, so Apply and Revert can alternate.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Tutorial
{
    public class SortingLayerChanger : MonoBehaviour
    {
        /// <summary>
        /// Records are keyed by component so Revert can restore each one; Add throws on a duplicate
        /// key, so these must be empty before recording, which the leading Revert in each Apply
        /// ensures.
        /// </summary>
        private Dictionary<Renderer, int> sortingLayerIdPerRenderer = new Dictionary<Renderer, int>();

        private Dictionary<SkinnedMeshRenderer, int> sortingLayerIdPerSkinnedMeshRenderer =
            new Dictionary<SkinnedMeshRenderer, int>();

        private Dictionary<Canvas, int> sortingLayerIdPerCanvas = new Dictionary<Canvas, int>();
        private Dictionary<Canvas, bool> enabledOverrideSortingPerCanvas = new Dictionary<Canvas, bool>();

        public void Apply(string sortingLayerName)
        {
            Revert();
            // Skinned renderers are recorded before the general pass changes them, since Revert
            // restores them from their own dictionary last.
            Apply(sortingLayerIdPerSkinnedMeshRenderer, sortingLayerName);
            Apply(sortingLayerIdPerRenderer, sortingLayerName);

            foreach (var canvas in GetComponentsInChildren<Canvas>(true))
            {
                // A nested canvas follows its parent's sorting unless overrideSorting is on, so it
                // is forced on here and the prior flag is saved for Revert.
                enabledOverrideSortingPerCanvas.Add(canvas, canvas.overrideSorting);
                canvas.overrideSorting = true;
                sortingLayerIdPerCanvas.Add(canvas, canvas.sortingLayerID);
                canvas.sortingLayerName = sortingLayerName;
            }
        }

        public void Apply(int sortingLayerID)
        {
            Revert();
            Apply(sortingLayerIdPerSkinnedMeshRenderer, sortingLayerID);
            Apply(sortingLayerIdPerRenderer, sortingLayerID);

            foreach (var canvas in GetComponentsInChildren<Canvas>(true))
            {
                enabledOverrideSortingPerCanvas.Add(canvas, canvas.overrideSorting);
                canvas.overrideSorting = true;
                sortingLayerIdPerCanvas.Add(canvas, canvas.sortingLayerID);
                canvas.sortingLayerID = sortingLayerID;
            }
        }

        /// <summary>
        /// Original IDs rather than names are recorded, so Revert restores by ID whichever overload
        /// applied the change.
        /// </summary>
        private void Apply<T>(Dictionary<T, int> originalLayerIds, string sortingLayerName) where T : Renderer
        {
            var renderers = GetComponentsInChildren<T>(true);
            for (var i = 0; i < renderers.Length; i++)
            {
                var renderer = renderers[i];
                originalLayerIds.Add(renderer, renderer.sortingLayerID);
                renderer.sortingLayerName = sortingLayerName;
            }
        }

        private void Apply<T>(Dictionary<T, int> originalLayerIds, int sortingLayerID) where T : Renderer
        {
            var renderers = GetComponentsInChildren<T>(true);
            for (var i = 0; i < renderers.Length; i++)
            {
                var renderer = renderers[i];
                originalLayerIds.Add(renderer, renderer.sortingLayerID);
                renderer.sortingLayerID = sortingLayerID;
            }
        }

        public void Revert()
        {
            Revert(sortingLayerIdPerRenderer);
            Revert(sortingLayerIdPerSkinnedMeshRenderer);

            foreach (var item in sortingLayerIdPerCanvas)
            {
                // Destroyed canvases compare equal to null in Unity and are skipped, yet still
                // leave the records through Clear below.
                if (item.Key == null)
                {
                    continue;
                }

                item.Key.sortingLayerID = item.Value;
                item.Key.overrideSorting = enabledOverrideSortingPerCanvas[item.Key];
            }

            sortingLayerIdPerCanvas.Clear();
            enabledOverrideSortingPerCanvas.Clear();
        }

        /// <summary>
        /// The records are cleared even for skipped destroyed renderers, so a repeated Revert
        /// restores nothing.
        /// </summary>
        private void Revert<T>(Dictionary<T, int> sortingLayerIdPerT) where T : Renderer
        {
            foreach (var item in sortingLayerIdPerT)
            {
                if (item.Key != null)
                {
                    item.Key.sortingLayerID = item.Value;
                }
            }

            sortingLayerIdPerT.Clear();
        }
    }
}
