/*
 * Root component of the shop scene; its Start method is empty.
 */
using UnityEngine;

namespace Belretec.Shop.UI
{
    public class ShopSceneRoot : MonoBehaviour
    {
        void Start()
        {
        }
    }
}
