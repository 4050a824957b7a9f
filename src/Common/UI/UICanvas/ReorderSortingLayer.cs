using UnityEngine;

namespace Belretec.Common.UI.UICanvas
{
    /// <summary>
    /// Numbers the sorting orders of the parts under this object again from their parent
    /// canvases, for parts that were added or moved after they started.
    /// </summary>
    public class ReorderSortingLayer : MonoBehaviour
    {
        public void Renumbering()
        {
            foreach (var shift in GetComponentsInChildren<InheritedSortingLayerShift>(true))
            {
                shift.Shift();
            }
        }
    }
}
