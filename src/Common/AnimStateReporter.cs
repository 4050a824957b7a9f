/*
 * A StateMachineBehaviour that passes Animator state enter and exit callbacks to an
 * IAnimStateReportListener found on the animator's GameObject. For non-looping states it also
 * works out a pose-finish report. On each update it remembers the current state's hash, and it
 * reports a pose finish in one of two cases: the state changed since the last update, in which
 * case it names the state just left, or the current state reached 99% of its normalized time.
 * lastFiredPoseFinishStateHash stops the same state from being reported twice in a row.
 */
using UnityEngine;

namespace Belretec.Common
{
    public class AnimStateReporter : StateMachineBehaviour
    {
        /// <summary>
        /// Normalized time at or above which a pose counts as finished, so a 2-second non-looping
        /// clip is reported after 1.98 seconds.
        /// </summary>
        const float PoseFinishCutoffTime = 0.99f;

        int previousStateHash;
        int lastFiredPoseFinishStateHash;
        
        IAnimStateReportListener listener;
        
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            var impl = this.GetListener(animator);
            if (impl != null)
            {
                impl.ReportStateEnter(stateInfo);
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            var impl = this.GetListener(animator);
            if (impl != null)
            {
                impl.ReportStateExit(stateInfo);
            }
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            var impl = this.GetListener(animator);
            if (impl == null)
            {
                Debug.LogWarning("No listener for " + animator.GetInstanceID(), animator);
            }
            if (impl != null && !stateInfo.loop)
            {
                // Catches a state that was left before reaching the cutoff: the previous update's
                // state differs from the current one and was not reported yet, so it is reported
                // now under its own hash.
                if (this.lastFiredPoseFinishStateHash != this.previousStateHash && this.previousStateHash != stateInfo.shortNameHash)
                {
                    this.lastFiredPoseFinishStateHash = this.previousStateHash;
                    impl.ReportPoseFinish(stateInfo, this.previousStateHash);
                }
                else if (this.lastFiredPoseFinishStateHash != stateInfo.shortNameHash && stateInfo.normalizedTime >= PoseFinishCutoffTime)
                {
                    this.lastFiredPoseFinishStateHash = stateInfo.shortNameHash;
                    impl.ReportPoseFinish(stateInfo, stateInfo.shortNameHash);
                }
            }
            this.previousStateHash = stateInfo.shortNameHash;
        }

        /// <summary>
        /// The lookup is repeated on every call until a listener is found, and then the cached one
        /// is reused.
        /// </summary>
        IAnimStateReportListener GetListener(Animator animator)
        {
            if (this.listener == null)
            {
                this.listener = animator.gameObject.GetComponent<IAnimStateReportListener>();
            }
            return this.listener;
        }
    }
}
