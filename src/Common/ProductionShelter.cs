/*
 * Deactivates its own GameObject as soon as Start runs.
 */
using UnityEngine;

namespace Belretec.Common
{
    public class ProductionShelter : MonoBehaviour
    {
        void Start()
        {
            gameObject.SetActive(false);
        }
    }
}
