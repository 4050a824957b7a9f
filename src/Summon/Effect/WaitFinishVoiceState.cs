/*
 * Sequencer state that holds the summon animation until the captain controller reports that its
 * voice has finished, and it passes skips on to the controller. Play records the time the state
 * began, which GetStateLength uses to compute the total duration.
 */
using Belretec.Common.LegacyAnimation;
using UnityEngine;

namespace Belretec.Summon.Effect
{
    /// <summary>
    /// 音声の再生が終わるまで待機するアニメーション
    /// </summary>
    public class WaitFinishVoiceState : ILegacyAnimationState
    {
        SummonCaptainController controller;
        float awakedTime;

        public WaitFinishVoiceState(SummonCaptainController summonCaptainController)
        {
            controller = summonCaptainController;
        }

        public bool IsPlaying(LegacyAnimationSequencer sequencer)
        {
            return !controller.IsCompleteVoice;
        }

        /// <summary>
        /// Only records the start time; playing the voice is left to the controller.
        /// </summary>
        public void Play(LegacyAnimationSequencer sequencer)
        {
            awakedTime = Time.time;
        }

        public void OnSkip(LegacyAnimationSequencer sequencer)
        {
            controller.OnSkip();
        }

        public void OnComplete(LegacyAnimationSequencer sequencer)
        {
        }

        /// <summary>
        /// このアニメーションの長さを返す。
        /// </summary>
        /// <returns>このアニメーションの長さ</returns>
        public float GetStateLength()
        {
            // Gap between this state's start and the voice's start, plus the clip length. Example:
            // starting at 10.0 with the voice starting at 10.5 and lasting 3.0 gives 3.5 seconds.
            // The value is only meaningful after Play has run.
            return (controller.VoiceStartedTime - awakedTime) + controller.VoiceLength;
        }
    }
}
