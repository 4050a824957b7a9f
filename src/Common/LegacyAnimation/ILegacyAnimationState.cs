/*
 * One state of a legacy animation sequence; every method except GetStateLength receives the
 * driving sequencer.
 */
namespace Belretec.Common.LegacyAnimation
{
	public interface ILegacyAnimationState
	{
		bool IsPlaying(LegacyAnimationSequencer sequencer);

		void Play(LegacyAnimationSequencer sequencer);

		void OnSkip(LegacyAnimationSequencer sequencer);

		void OnComplete(LegacyAnimationSequencer sequencer);

		float GetStateLength();
	}
}
