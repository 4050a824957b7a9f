/*
 * Sets the alpha of the start color on each ParticleSystem under this object, keeping its RGB;
 * children are collected once in Start, and Update rewrites colors only after alpha changes.
 */
using System;
using UnityEngine;

namespace Belretec.Island
{
    [Serializable]
    public class ParticleSystemAlpha : MonoBehaviour
    {
        ParticleSystem[] particleSystems;
        [SerializeField]
        float alpha = 1.0f;
        /// <summary>
        /// This starts equal to the default alpha, so an alpha left at 1 is never written to the
        /// systems.
        /// </summary>
        float previousAlpha = 1.0f;

        void Start()
        {
            this.particleSystems = GetComponentsInChildren<ParticleSystem>();
        }

        void Update()
        {
            if (this.previousAlpha == this.alpha)
            {
                return;
            }
            this.previousAlpha = this.alpha;

            foreach (ParticleSystem particleSystem in this.particleSystems)
            {
                particleSystem.startColor = new Color(particleSystem.startColor.r, particleSystem.startColor.g, particleSystem.startColor.b, this.alpha);
            }
        }
    }
}
