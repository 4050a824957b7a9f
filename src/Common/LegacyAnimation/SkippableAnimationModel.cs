/*
 * Asset data for SingleAnimationState: the clip to play and, for each child particle given by
 * path, the time within the clip at which it becomes active.
 */
using UnityEngine;

namespace Belretec.Common.LegacyAnimation
{
    public class SkippableAnimationModel : ScriptableObject
    {
        public AnimationClip clip;
        public ParticleModel[] lastFrameEnabledParticles;
    }

    [System.Serializable]
    public class ParticleModel
    {
        public string path;
        public float lastActiveTime;

        public ParticleModel(string path, float lastActiveTime)
        {
            this.path = path;
            this.lastActiveTime = lastActiveTime;
        }
    }
}
