/*
 * Drives a Unity Animator through a Play trigger, a Reset trigger and a Skip bool, and reports
 * skip, reset and finish to listeners. Init must be called before use: it adds two handlers to the
 * helper's StateEnter event. Entering the finish state or any skip-block state clears Skip, and
 * entering the finish state also raises onFinish. Play triggers at once, or while IsLoading
 * returns true it polls in a coroutine each frame. Subclasses may override the layer, the state
 * names and IsLoading.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Assertions;


namespace Belretec.Common.Effect
{
    /// <summary>
    /// このクラスを使用したいなら、以下の引数を持つTriggerをAnimatorController側にセットしてください
    /// 「再生」Play
    /// 「スキップ」Skip
    /// 「リセット」Reset
    /// </summary>
    public class AnimatorController : MonoBehaviour
    {
        /// <summary>
        /// These names must match the parameters defined in the Animator asset; the code sets Skip
        /// as a bool and Play and Reset as triggers.
        /// </summary>
        public class Parameters
        {
            public const string Play = "Play";
            public const string Skip = "Skip";
            public const string Reset = "Reset";
        }

        /// <summary>
        /// アニメーションをスキップしたときに発火
        /// </summary>
        public event Action<AnimatorStateInfo> onSkip;
        /// <summary>
        /// リセットされたときに発火
        /// </summary>
        public event Action<AnimatorStateInfo> onReset;
        /// <summary>
        /// アニメーションが終了したときに発火
        /// </summary>
        public event Action onFinish;

        [SerializeField]
        protected Animator animator;
        [SerializeField]
        protected AnimatorHelper helper;

        /// <summary>
        /// メインのレイヤーのindex
        /// </summary>
        protected virtual int MainLayer => 0;
        /// <summary>
        /// Skipをブロックするステートの名前
        /// </summary>
        protected virtual string[] SkipBlockState => new[] { "Finish" };
        /// <summary>
        /// 終了時のステートの名前
        /// </summary>
        protected virtual string FinishState => "Finish";

        /// <summary>
        /// 初期化を行う
        /// </summary>
        public virtual void Init()
        {
            SetFinishEvent();
            SetSkipBlockEvent();
        }

        private void SetFinishEvent()
        {
            // FinishState is read again on every state entry, so a subclass's override is
            // evaluated each time rather than captured once.
            helper.StateEnter += (_, e) =>
            {
                // 終了通知
                if (e.stateInfo.IsName(FinishState))
                {
                    animator.SetBool(Parameters.Skip, false);
                    onFinish.SafeCall();
                }
            };
        }

        private void SetSkipBlockEvent()
        {
            // AnimatorHelper生成は後段ですがイベントが取れないとかなり気になる事故が起こるので外で取得してキャプチャしておきます
            var skipBlockStateNames = SkipBlockState;

            helper.StateEnter += (_, e) =>
            {
                // With the defaults, SkipBlockState {"Finish"} and FinishState "Finish", entering
                // Finish clears Skip in both handlers; break stops at the first matching name.
                foreach (var state in skipBlockStateNames)
                {
                    // スキップブロックステートだったらスキップ状態を解除
                    if (e.stateInfo.IsName(state))
                    {
                        animator.SetBool(Parameters.Skip, false);
                        break;
                    }
                }
            };
        }

        /// <summary>
        /// ロード中かどうか
        /// </summary>
        public virtual bool IsLoading()
        {
            return false;
        }

        /// <summary>
        /// アニメーションをスキップする
        /// </summary>
        public void Skip()
        {
            // Skip stays true until StartAnimation or Reset runs, or the Animator enters a finish
            // or skip-block state.
            animator.SetBool(Parameters.Skip, true);
            // The state info comes from MainLayer and is the state current when Skip was called.
            onSkip.SafeCall(animator.GetCurrentAnimatorStateInfo(MainLayer));
        }

        /// <summary>
        /// ロードされていたらそのままアニメーション再生
        /// なってなかったらロード終わらせてアニメーションを再生する
        /// </summary>
        public void Play()
        {
            if (!IsLoading())
            {
                StartAnimation();
                return;
            }

            // The coroutine runs on this MonoBehaviour, so Unity stops it if the object is
            // disabled or destroyed before loading ends.
            StartCoroutine(PlayAfterLoading());
        }

        /// <summary>
        /// アニメーションをリセット
        /// </summary>
        public void Reset()
        {
            animator.SetBool(Parameters.Skip, false);
            // Skip is cleared before the Reset trigger so the reset run does not begin in skipped
            // mode.
            animator.SetTrigger(Parameters.Reset);

            onReset.SafeCall(animator.GetCurrentAnimatorStateInfo(MainLayer));
        }

        /// <summary>
        /// ロードが終わったらアニメーション
        /// </summary>
        public IEnumerator PlayAfterLoading()
        {
            //ロード終わるまで待つ
            while (IsLoading()) yield return null;

            // IsLoading is checked before the first yield, so if loading has already ended the
            // animation starts in the same frame the coroutine began.
            StartAnimation();
        }

        /// <summary>
        /// Clearing Skip before firing Play keeps a skip left over from an earlier run from
        /// carrying into the new one.
        /// </summary>
        private void StartAnimation()
        {
            // スキップ解除
            animator.SetBool(Parameters.Skip, false);
            // アニメーションスタート
            animator.SetTrigger(Parameters.Play);
        }
    }
}
