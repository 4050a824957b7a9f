/*
 * A MonoBehaviour whose Start hook is empty, so attaching it does nothing at runtime.
 */
using UnityEngine;

using Belretec.Common;
using Belretec.Common.Enum;

namespace Belretec.Shop
{
    public class OpenShowcaseTest : MonoBehaviour
    {
        void Start()
        {
        }
    }
}
