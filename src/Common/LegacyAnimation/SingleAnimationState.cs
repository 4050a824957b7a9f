/*
 * A sequencer step that plays one legacy clip named in a SkippableAnimationModel. On Play it
 * reports the particles the model lists as active on the last frame, so the sequencer can
 * fast-forward them on skip. It counts as playing while the Animation component is playing that
 * clip. Skipping samples the clip at its full length so the GameObject takes the final pose at
 * once. Completion stops the Animation.
 */
using UnityEngine;

namespace Belretec.Common.LegacyAnimation
{
    public class SingleAnimationState : ILegacyAnimationState
    {
        public bool isBlockingSkip;

        public SingleAnimationState(SkippableAnimationModel model)
        {
            Model = model;
        }

        public SkippableAnimationModel Model { get; protected set; }

        public virtual bool IsPlaying(LegacyAnimationSequencer sequencer)
        {
            return sequencer.Animation.IsPlaying(this.Model.clip.name);
        }

        public virtual void Play(LegacyAnimationSequencer sequencer)
        {
            Debug.Log("Playing {0}".Fmt(this.Model.clip.name));
            sequencer.PlayClip(this.Model.clip.name);

            foreach (var particleModel in this.Model.lastFrameEnabledParticles)
            {
                sequencer.ReportPlayingParticleAtLastFrame(particleModel.path, particleModel.lastActiveTime);
            }
        }

        public virtual void OnSkip(LegacyAnimationSequencer sequencer)
        {
            var state = sequencer.Animation[Model.clip.name];
            state.clip.SampleAnimation(sequencer.Animation.gameObject, state.length);
        }

        public virtual void OnComplete(LegacyAnimationSequencer sequencer)
        {
            sequencer.FinishClip();
        }

        /// <summary>
        /// This clip length is also used by the sequencer to shift particle start times after the
        /// step.
        /// </summary>
        public float GetStateLength()
        {
            return this.Model.clip.length;
        }
    }
}
