using UnityEngine;

namespace Belretec.Common.UI.OrderShift
{
    /// <summary>
    /// An extra sorting order step that InheritedSortingLayerShift adds for this object.
    /// </summary>
    public class ReorderShift : MonoBehaviour
    {
        public int shift;
    }
}
