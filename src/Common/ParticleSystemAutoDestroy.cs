/*
 * Destroys its own game object once the assigned particle system is no longer alive; with no
 * system assigned, it never does.
 */
using UnityEngine;

namespace Belretec.Common
{
    public class ParticleSystemAutoDestroy : MonoBehaviour
    {
        public ParticleSystem part;

        void Update()
        {
            if (part != null && !part.IsAlive())
            {
                GameObject.Destroy(gameObject);
            }
        }
    }
}
