/*
 * Switches eye and mouth expressions on a face, both by shifting texture UVs and by driving an
 * Animator. The UV methods start coroutines that wait one frame and then write the configured
 * offset into _MainTex of the chosen material. The pose methods set the EyeState or MouthState
 * integer and fire a reset trigger. ExecuteInEditMode makes the component run in the editor as
 * well.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Belretec.CharacterBody {
    [ExecuteInEditMode]
    public class FaceAnimationHelper : MonoBehaviour {
        private const string TargetTextureName = "_MainTex";
        private const string EyePoseStateName = "EyeState";
        private const string ResetEyePoseTriggerName = "EyeReset";
        private const string MouthPoseStateName = "MouthState";
        private const string ResetMouthPoseTriggerName = "MouthReset";

        // This texture size is same in all faces.
        public static readonly Vector2 SingleEyeTextureSize = new Vector2(128f,128f);
        public static readonly Vector2 SingleMouthTextureSize = new Vector2(64f,64f);

        public Renderer targetRenderer;
        public Animator targetAnimator;
        public UvData eyeUvData;
        public UvData mouthUvData;

        public enum MouseState
        {
            None = 0,
            Open,
            Close
        }

        public enum EyeState
        {
            None = 0,
            Open,
            Close,
            Idle = 10
        }

        /// <summary>
        /// Index into targetRenderer.materials plus the offset written there; an index beyond the
        /// array throws when the coroutine runs.
        /// </summary>
        [Serializable]
        public struct UvData
        {
            public int targetMaterialNumber;
            public Vector2 uvOffset;
        }

        private IEnumerator ChangeEyeUvEventEnumerator() {
            // Defers the write by one frame, so the offset lands on the frame after the call.
            yield return null;
            var mat = targetRenderer.materials[eyeUvData.targetMaterialNumber];
            mat.SetTextureOffset(TargetTextureName, eyeUvData.uvOffset);
        }

        private IEnumerator ChangeMouthUvEventEnumerator() {
            yield return null;
            var mat = targetRenderer.materials[mouthUvData.targetMaterialNumber];
            mat.SetTextureOffset(TargetTextureName, mouthUvData.uvOffset);
        }

        public void ChangeEyeUvEvent() {
            StartCoroutine(ChangeEyeUvEventEnumerator());
        }

        public void ChangeMouthUvEvent() {
            StartCoroutine(ChangeMouthUvEventEnumerator());
        }

        /// <summary>
        /// Returns early when the animator already holds this number, so EyeReset fires only on a
        /// real change.
        /// </summary>
        public void ChangeEyePose(int poseNumber) {
            var currentPose = targetAnimator.GetInteger(EyePoseStateName);
            if(currentPose == poseNumber) {
                return;
            } 
            ForceChangeEyePose(poseNumber);
        }

        /// <summary>
        /// Writes the number and fires EyeReset even when the value is unchanged.
        /// </summary>
        public void ForceChangeEyePose(int poseNumber) {
            targetAnimator.SetInteger(EyePoseStateName, poseNumber);
            targetAnimator.SetTrigger(ResetEyePoseTriggerName);
        }

        /// <summary>
        /// Same early return as the eye version, keyed on MouthState.
        /// </summary>
        public void ChangeMouthPose(int poseNumber) {
            var currentPose = targetAnimator.GetInteger(MouthPoseStateName);
            if(currentPose == poseNumber) {
                return;
            } 
            ForceChangeMouthPose(poseNumber);
        }

        /// <summary>
        /// Writes the number and fires MouthReset even when the value is unchanged.
        /// </summary>
        public void ForceChangeMouthPose(int poseNumber) {
            targetAnimator.SetInteger(MouthPoseStateName, poseNumber);
            targetAnimator.SetTrigger(ResetMouthPoseTriggerName);
        }
    }
}
