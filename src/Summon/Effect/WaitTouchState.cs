/*
 * Last state of the summon entrance sequence, which waits for a tap. Play shows the touch prompt,
 * and IsPlaying always returns true, so the state never ends by itself. OnComplete plays the touch
 * sound and hides the prompt. The reported length is the time elapsed since Play.
 */
using Belretec.Common.LegacyAnimation;
using Belretec.Common.Sounds.CriWare;
using UnityEngine;

namespace Belretec.Summon.Effect
{
    /// <summary>
    /// 召喚執行者の登場演出で最後に入力待ちのアニメ用
    /// </summary>
    public class WaitTouchState : ILegacyAnimationState
    {
        readonly ISoundPlayable touchSe;
        /// <summary>
        /// Starts at float.MinValue, so GetStateLength called before Play returns a very large
        /// value instead of a real duration.
        /// </summary>
        float awakedTime = float.MinValue;

        public WaitTouchState(ISoundPlayable touchSe)
        {
            this.touchSe = touchSe;
        }

        // 次のに行くまでtrueを返してやる処理
        public bool IsPlaying(LegacyAnimationSequencer sequencer) { return true; }

        public void Play(LegacyAnimationSequencer sequencer)
        {
            awakedTime = Time.time;
            // タッチを促すアイコン表示
            Common.OneSceneSingletonMonoBehaviour<SummonEffectRoot>.Instance.ui.ShowTouch();
        }

        public void OnSkip(LegacyAnimationSequencer sequencer)
        {
            // スキップ時は何もしない
        }

        /// <summary>
        /// The sound plays before the prompt is hidden, both when the sequencer moves past this
        /// state.
        /// </summary>
        public void OnComplete(LegacyAnimationSequencer sequencer)
        {
            touchSe.Play();
            // タッチを促すアイコン非表示
            Common.OneSceneSingletonMonoBehaviour<SummonEffectRoot>.Instance.ui.HideTouch();
        }

        public float GetStateLength()
        {
            return Time.time - awakedTime;
        }
    }
}
