/*
 * Plays a sequence of ILegacyAnimationState steps on a legacy Animation component, one at a time,
 * inside a coroutine. Each step is played, then polled every frame until it stops playing or a
 * skip is set; it is skipped if a skip is set, and then completed. Once set, the skip flag stays
 * on across later steps until CancelSkipping clears it, for example from a
 * BlockSkippingAnimationState. SkipAllAnimation also runs every remaining step as play, skip and
 * complete without waiting. ForceStop ends the run before the next step. Steps report particle
 * runners and their start times, which are used to fast-forward the particles on skip and are
 * shifted by each step's length.
 */
using System.Collections;
using System.Collections.Generic;
using Belretec.Common.Sounds.CriWare;
using UnityEngine;

namespace Belretec.Common.LegacyAnimation
{
    /// <summary>
    /// A zero-length step that only runs optional callbacks; IsPlaying is false, so the sequencer
    /// completes it straight after Play.
    /// </summary>
    public class ActionAnimationState : ILegacyAnimationState
    {
        System.Action onPlay, onSkip, onComplete;

        public ActionAnimationState(System.Action onPlay = null, System.Action onSkip = null,
            System.Action onComplete = null)
        {
            this.onPlay = onPlay;
            this.onSkip = onSkip;
            this.onComplete = onComplete;
        }

        public bool IsPlaying(LegacyAnimationSequencer sequencer)
        {
            return false;
        }

        public void Play(LegacyAnimationSequencer sequencer)
        {
            this.onPlay.SafeCall();
        }

        public void OnSkip(LegacyAnimationSequencer sequencer)
        {
            this.onSkip.SafeCall();
        }

        public void OnComplete(LegacyAnimationSequencer sequencer)
        {
            this.onComplete.SafeCall();
        }

        public float GetStateLength()
        {
            return 0;
        }
    }

    /// <summary>
    /// Clears the sequencer's skip flag when played, so a skip requested earlier stops here and
    /// later steps play normally. IsSkippingAll stays set, so a skip-all is not stopped.
    /// </summary>
    public class BlockSkippingAnimationState : ILegacyAnimationState
    {
        public bool IsPlaying(LegacyAnimationSequencer sequencer)
        {
            return false;
        }

        public void Play(LegacyAnimationSequencer sequencer)
        {
            sequencer.CancelSkipping();
        }

        public void OnSkip(LegacyAnimationSequencer sequencer)
        {
        }

        public void OnComplete(LegacyAnimationSequencer sequencer)
        {
        }

        public float GetStateLength()
        {
            return 0;
        }
    }

    public class LegacyAnimationSequencer : MonoBehaviour
    {
        [SerializeField] protected Animation animationRunner;

        ILegacyAnimationState currentState;
        AnimationState currentAnimationState;
        /// <summary>
        /// Per child path, the time when the particle became active, relative to the start of the
        /// current step; it is negative once that point is in an earlier step.
        /// </summary>
        Dictionary<string, float> particleAwakedTimes;
        Dictionary<string, ParticleRunner> particleRunners;

        [SerializeField] SoundHelper soundHelper;
        Dictionary<int, float> audioPlayedTimes;
        Dictionary<int, float> audioLengths;

        public Animation Animation { get { return this.animationRunner; } }

        public bool IsSkipping { get; protected set; }

        public bool IsPlaying { get; protected set; }

        public ILegacyAnimationState CurrentState
        {
            get { return this.currentState; }
        }

        public bool IsForceBreak { get; protected set; }

        public bool IsSkippingAll { get; protected set; }

        SoundHelper SoundHelper
        {
            get
            {
                if (this.soundHelper != null)
                {
                    return this.soundHelper;
                }
                this.soundHelper = GetComponent<SoundHelper>();
                return this.soundHelper;
            }
        }

        void Awake()
        {
            this.particleAwakedTimes = new Dictionary<string, float>();
            this.particleRunners = new Dictionary<string, ParticleRunner>();

            this.audioPlayedTimes = new Dictionary<int, float>();
            this.audioLengths = new Dictionary<int, float>();
        }

        public void SkipAnimation()
        {
            this.IsSkipping = true;
        }

        public void CancelSkipping()
        {
            if (!this.IsSkipping)
            {
                Debug.LogWarning("not skipping animation but called CancelSkipping");
            }
            this.IsSkipping = false;
        }

        public void SkipAllAnimation()
        {
            this.SkipAnimation();
            this.IsSkippingAll = true;
        }

        public void PlayAnimation(IEnumerable<ILegacyAnimationState> states, System.Action callback = null)
        {
            // A second call during a run is ignored with a warning, and its callback never runs.
            if (this.IsPlaying)
            {
                Debug.LogWarning("already playing animation!");
                return;
            }
            StartCoroutine(PlayAnimationCR(states, callback));
        }

        IEnumerator PlayAnimationCR(IEnumerable<ILegacyAnimationState> states, System.Action callback)
        {
            // StartCoroutine runs this synchronously up to the first yield, so IsPlaying is
            // already true when PlayAnimation returns. The flags are reset, so a skip or stop
            // requested before the run starts is discarded.
            this.IsPlaying = true;
            this.IsSkipping = false;
            this.IsForceBreak = false;
            this.IsSkippingAll = false;

            foreach (var state in states)
            {
                if (this.IsForceBreak)
                {
                    break;
                }
                // In skip-all mode each remaining step runs play, skip and complete in the same
                // frame, without becoming CurrentState and without any particle handling.
                if (this.IsSkippingAll)
                {
                    state.Play(this);
                    state.OnSkip(this);
                    state.OnComplete(this);
                    continue;
                }
                this.currentState = state;
                state.Play(this);

                // Exits at once if a skip from an earlier step is still set, so the skip carries
                // over to following steps.
                while (state.IsPlaying(this) && !this.IsSkipping)
                {
                    yield return null;
                }

                if (this.IsSkipping)
                {
                    // Particle fast-forwarding reads CurrentState, which is this step at this
                    // point.
                    this.SkipParticles();
                    state.OnSkip(this);
                }

                this.UpdateParticles();
                state.OnComplete(this);
            }
            this.currentState = null;
            // The callback runs before IsPlaying is cleared, so a PlayAnimation call made from the
            // callback is rejected with the warning. The callback also runs after a ForceStop.
            callback.SafeCall();

            this.IsPlaying = false;
        }

        /// <summary>
        /// The stop takes effect between steps: the skip flag releases the current step's wait, the
        /// step is skipped and completed, and the loop breaks before the next step.
        /// </summary>
        public void ForceStop()
        {
            this.SkipAnimation();
            this.IsForceBreak = true;
        }

        void AddClip(AnimationClip clip)
        {
            Animation.AddClip(clip, clip.name);
        }

        public void PlayClip(string clipName)
        {
            this.Animation.Play(clipName, PlayMode.StopAll);
            this.currentAnimationState = this.Animation[clipName];
        }

        public void FinishClip()
        {
            this.Animation.Stop();
            this.currentAnimationState = null;
        }

        /// <summary>
        /// Records when the particle at this child path becomes active within the current step. If
        /// no ParticleRunner is found at that path, it logs a warning and does nothing else.
        /// </summary>
        public void ReportPlayingParticleAtLastFrame(string path, float lastAwakedTime)
        {
            var runner = this.GetRunner(path);
            if (runner == null)
            {
                Debug.LogWarning("missing ParticleRunner: {0}".Fmt(path));
                return;
            }
            if (!this.particleAwakedTimes.ContainsKey(path))
            {
                this.particleAwakedTimes.Add(path, lastAwakedTime);
            }
            else
            {
                this.particleAwakedTimes[path] = lastAwakedTime;
            }
        }

        /// <summary>
        /// Runners are cached by path after the first successful lookup. Failed lookups are not
        /// cached and are retried on each report.
        /// </summary>
        ParticleRunner GetRunner(string path)
        {
            ParticleRunner runner;
            if (this.particleRunners.TryGetValue(path, out runner))
            {
                return runner;
            }
            var child = gameObject.GetChildByPath(path);
            if (child == null)
            {
                return null;
            }
            runner = child.GetComponent<ParticleRunner>();
            if (runner == null)
            {
                return null;
            }
            this.particleRunners.Add(path, runner);
            return runner;
        }

        void SkipParticles()
        {
            foreach (var path in this.particleRunners.Keys)
            {
                // Plays each runner as if it had already run for the step length minus its start
                // time. A particle that started at 1.2 in a 2.0-second step is played at 0.8.
                this.particleRunners[path].Play(this.CurrentState.GetStateLength() - this.particleAwakedTimes[path], false);
            }
        }

        void UpdateParticles()
        {
            // Zero-length steps, such as ActionAnimationState, leave the stored times unchanged.
            if (this.CurrentState.GetStateLength() <= 0)
            {
                return;
            }
            foreach (var path in this.particleRunners.Keys)
            {
                // Shifts times to be relative to the next step's start. The 1.2 entry becomes
                // -0.8, so skipping a following 1.5-second step plays that particle at 2.3.
                this.particleAwakedTimes[path] -= this.CurrentState.GetStateLength();
            }
        }
    }
}
