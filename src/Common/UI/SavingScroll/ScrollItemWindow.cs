using UnityEngine;

namespace Belretec.Common.UI.SavingScroll
{
    /// <summary>
    /// A window that belongs to one scroll item and opens over the scroll.
    /// </summary>
    public class ScrollItemWindow : MonoBehaviour
    {
    }
}
