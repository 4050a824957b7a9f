/*
 * Copies the main camera's rotation onto this object once each time it is enabled, if a main
 * camera exists.
 */
using UnityEngine;

namespace Belretec.Common
{
	public class OneTimeBillboardScript : MonoBehaviour {

        void OnEnable()
        {
            if (Camera.main != null && transform.rotation != Camera.main.transform.rotation)
            {
                transform.rotation = Camera.main.transform.rotation;
            }
        }
    }
}
