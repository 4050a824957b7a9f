/*
 * An empty MonoBehaviour that adds no behaviour to the object it is attached to.
 */
using Belretec.Common.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Title
{
    public class TitleEntranceDebugBuilder : MonoBehaviour
    {
    }
}
