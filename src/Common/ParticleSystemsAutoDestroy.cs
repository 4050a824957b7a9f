/*
 * Destroys its own game object once none of the listed particle systems is alive. Null entries are
 * skipped, so an empty array, or one holding only nulls, destroys the object on the first Update.
 */
using UnityEngine;

namespace Belretec.Common
{
    public class ParticleSystemsAutoDestroy : MonoBehaviour
    {
        [SerializeField]
        ParticleSystem[] parts;

        void Update()
        {
            if (IsFinished())
            {
                GameObject.Destroy(gameObject);
            }
        }

        bool IsFinished()
        {
            foreach (ParticleSystem part in parts)
            {
                if (part != null && part.IsAlive())
                {
                    return false;
                }
            }
            return true;
        }
    }
}
