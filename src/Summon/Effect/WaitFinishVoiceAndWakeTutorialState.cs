/*
 * A sequencer state that plays nothing. It counts as playing until the captain's voice has
 * completed, and then it closes the mouth, hides the talk words and force-stops the whole
 * sequencer.
 */
using Belretec.Common.LegacyAnimation;

namespace Belretec.Summon.Effect
{
    public class WaitFinishVoiceAndWakeTutorialState : ILegacyAnimationState
    {
        SummonCaptainController captainController;

        public WaitFinishVoiceAndWakeTutorialState(SummonCaptainController captainController)
        {
            this.captainController = captainController;
        }

        public bool IsPlaying(LegacyAnimationSequencer sequencer)
        {
            // Stays active while the voice is still going.
            return !captainController.IsCompleteVoice;
        }
        public void Play(LegacyAnimationSequencer sequencer) { }
        public void OnSkip(LegacyAnimationSequencer sequencer) { }

        public void OnComplete(LegacyAnimationSequencer sequencer)
        {
            captainController.CloseMouse();
            captainController.HideTalkWords();
            sequencer.ForceStop();
        }

        public float GetStateLength()
        {
            // A length of float.MaxValue, so any end of this state comes from IsPlaying rather
            // than from the length.
            return float.MaxValue;
        }
    }
}
