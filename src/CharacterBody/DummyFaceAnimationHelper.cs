/*
 * Offers FaceAnimationHelper's method names as virtual no-ops, so callers can invoke them with no
 * effect and subclasses can override any one.
 */
using UnityEngine;

namespace Belretec.CharacterBody {
    public class DummyFaceAnimationHelper : MonoBehaviour
    {
        public virtual void ChangeEyeUvEvent() { }

        public virtual void ChangeMouthUvEvent() { }

        public virtual void ChangeEyePose(int poseNumber) { }

        public virtual void ForceChangeEyePose(int poseNumber) { }

        public virtual void ChangeMouthPose(int poseNumber) { }

        public virtual void ForceChangeMouthPose(int poseNumber) { }
    }
}
