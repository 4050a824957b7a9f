/*
 * Lets a looping effect end: EndLoop switches off looping on the particle systems of this
 * GameObject and its children, so each one stops after its current cycle instead of repeating.
 */
using UnityEngine;


namespace Belretec.Common
{
    /// <summary>
    /// ループ専用の
    /// </summary>
    public class LoopParticleSystemAutoDestroy : ParticleSystemAutoDestroy
    {
        public LoopParticleSystemAutoDestroy()
        {
        }

        /// <summary>
        /// ループ処理を終了させる
        /// </summary>
        public void EndLoop()
        {
            //自身とその子供のparticleのloopを全部ストップ
            var childrenPSs = gameObject.GetComponentsInChildren<ParticleSystem>();
            foreach (var ps in childrenPSs)
            {
                ps.loop = false;
            }
            var myPSs = gameObject.GetComponents<ParticleSystem>();
            foreach (var ps in myPSs)
            {
                ps.loop = false;
            }
        }
    }
}
