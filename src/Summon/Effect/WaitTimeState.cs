/*
 * A sequencer step that only waits for its duration. Play starts a coroutine on the sequencer that
 * clears isWaiting after that many seconds, and the sequencer polls IsPlaying until then. Skipping
 * clears the flag at once, although the coroutine still runs out later. The duration also serves
 * as the step length when the sequencer shifts particle start times.
 */
using System.Collections;
using Belretec.Common.LegacyAnimation;
using UnityEngine;

namespace Belretec.Summon.Effect
{
    public class WaitTimeState : ILegacyAnimationState
    {
        private bool isWaiting;
        private float duration;
        
        public WaitTimeState(float duration)
        {
            this.duration = duration;
        }

        public bool IsPlaying(LegacyAnimationSequencer sequencer)
        {
            return this.isWaiting;
        }
        
        public void Play(LegacyAnimationSequencer sequencer)
        {
            this.isWaiting = true;
            sequencer.StartCoroutine(WaitTime());
        }

        IEnumerator WaitTime()
        {
            // WaitForSeconds uses scaled time, so Time.timeScale stretches or shortens the wait.
            yield return new WaitForSeconds(this.duration);
            
            this.isWaiting = false;
        }

        public void OnSkip(LegacyAnimationSequencer sequencer)
        {
            this.isWaiting = false;
        }

        public void OnComplete(LegacyAnimationSequencer sequencer)
        {
        }
        
        public float GetStateLength()
        {
            return this.duration;
        }
    }
}
