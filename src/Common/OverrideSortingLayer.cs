/*
 * Copies the sorting layer and order from sampleRenderer onto r once, in Start, so r draws in the
 * same slot.
 */
using UnityEngine;

namespace Belretec.Common
{
    /// <summary>
    /// Also runs in the editor, so the copy is visible without entering play mode.
    /// </summary>
    [ExecuteInEditMode]
    public class OverrideSortingLayer : MonoBehaviour
    {
        public Renderer r;
        public Renderer sampleRenderer;
    

        private void Start()
        {
            // Later changes to sampleRenderer are not followed.
            r.sortingLayerID = sampleRenderer.sortingLayerID;
            r.sortingOrder = sampleRenderer.sortingOrder;

            Debug.Log("Sorting layer changed to " + r.sortingLayerName);
        }
    }

}
