/*
 * Drives the summon summary animation. Init wires the hall colour helpers and the encyclopedia
 * check into the sequence builder. Load or LoadTutorial builds the animation sequence and preloads
 * its assets, and Play waits for loading to finish before handing the sequence to the sequencer.
 * IsCompleteLoading is the shared gate: a load sets it false, then true, and raises
 * onCompleteLoading, and the end of playback clears it again, so each Play needs a fresh load.
 * Skip requests pass through a blocking flag that timers and explicit calls toggle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Belretec.Common;
using Belretec.Common.Effect;
using Belretec.Common.LegacyAnimation;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Summon.Effect.Tutorial;

namespace Belretec.Summon.Effect
{
    /// <summary>
    /// ガチャのサマリー演出を再生するクラス
    /// </summary>
    public class SummonEffectRoot : SummonSingletonMonoBehaviour<SummonEffectRoot>
    {
        [SerializeField]
        public LegacyAnimationSequencer sequencer;//演出シーケンスを実行する
        [SerializeField]
        public SummonEffectSequenceBuilder sequenceBuilder;//演出シーケンスを作る
        [SerializeField]
        public SummonEffectUI ui;

        private List<long> encyclopediaBeforeDraw;
        private List<ILegacyAnimationState> sequence;  // 演出シーケンス

        private bool isBlockingSkip = false;
        public bool IsCompleteLoading { get; protected set; }

        public event Action onCompleteLoading;

        void Awake()
        {
            IsCompleteLoading = false;
        }

        /// <summary>
        /// SummonEffectの使用準備
        /// </summary>
        public void Init(MeshRenderer hallMesh, MeshRenderer innerPlateMesh, List<long> encyclopediaBeforeDraw)
        {
            var colorChanger = GetComponent<HallColorChanger>();
            colorChanger.Init(hallMesh, innerPlateMesh);
            var flameChanger = GetComponent<FlameColorChanger>();
            flameChanger.SetInnerPlate(innerPlateMesh);
            this.encyclopediaBeforeDraw = encyclopediaBeforeDraw;
            // The predicate reads the field each time it is called, so it uses whatever list the
            // latest Init stored.
            sequenceBuilder.Init(cardId => this.encyclopediaBeforeDraw.Contains(cardId));
            ui.Show();
        }

        /// <summary>
        /// SummonEffectを再生する
        /// </summary>
        /// <param name="callback">演出再生後のコールバック</param>
        public void Play(Action callback = null)
        {
            StartCoroutine(PlayIEnumerator(callback));
        }

        /// <summary>
        /// SummonEffectを再生する
        /// </summary>
        /// <param name="callback">演出再生後のコールバック</param>
        private IEnumerator PlayIEnumerator(Action callback = null)
        {
            // Play may be called before loading ends. The coroutine polls every frame until a load
            // completes.
            while (IsCompleteLoading == false)
            {
                yield return null;
            }

            // Clears any block left over from an earlier run before playback starts.
            isBlockingSkip = false;

            Debug.Log("StartEffect");
            
            sequencer.PlayAnimation(sequence, ()=>
            {
                DelegateExtensions.SafeCall(callback);
                // The flag is cleared after the callback, so a second Play without a new Load
                // waits until the next load finishes.
                IsCompleteLoading = false;
            });
        }

        /// <summary>
        /// gachaEffect演出に必要な準備を行う
        /// </summary>
        /// <param name="gachaResponseInfo">実演出のベースとなるレスポンス</param>
        /// <returns>完了まで待つ</returns>
        public IEnumerator Load(DrawGachaResponseInfo gachaResponseInfo)
        {
            IsCompleteLoading = false;

            Debug.Log("EffectLoading");
            
            sequence = sequenceBuilder.BuildSequence(gachaResponseInfo);
            yield return null;
            // The PreloadAssets routine is yielded and IsCompletePreloadings is then polled as
            // well, so loading ends only once both report done.
            yield return sequenceBuilder.PreloadAssets(gachaResponseInfo);
            while (!sequenceBuilder.IsCompletePreloadings)
            {
                yield return null;
            }
            IsCompleteLoading = true;
            DelegateExtensions.SafeCall(onCompleteLoading);
        }

        /// <summary>
        /// SummonEffectのシーケンス再生順で次のアニメーションをスキップする
        /// </summary>
        public void Skip()
        {
            // While skipping is blocked, skip requests are dropped, not queued.
            if (isBlockingSkip == true)
            {
                return;
            }

            sequencer.SkipAnimation();
        }

        public void BlockSkippingFor(float time)
        {
            // Each call starts its own timer, and whichever timer ends first clears the flag.
            // WaitForSeconds runs on scaled time, so a changed Time.timeScale stretches or
            // shortens the wait.
            isBlockingSkip = true;
            StartCoroutine(UnlockBlockingIEnumerator(time));
        }

        /// <summary>
        /// SummonEffectのシーケンスをすべてスキップする。残りのアニメーションは瞬時に再生される
        /// </summary>
        public void SkipAll()
        {
            sequencer.SkipAllAnimation();
        }

        private IEnumerator UnlockBlockingIEnumerator(float time)
        {
            yield return new WaitForSeconds(time);
            isBlockingSkip = false;
        }

        public void BlockSkipping()
        {
            // Skipping stays blocked until UnlockBlockSkipping, Play or an unlock timer clears the
            // flag.
            isBlockingSkip = true;
        }

        public void UnlockBlockSkipping()
        {
            isBlockingSkip = false;
        }

        public static long GetGachaRewardCardId(RewardTreasureInfo info)
        {
            // A non-card reward logs an error and returns -1 instead of an id.
            if (info.IsCard == false)
            {
                Debug.LogError("GachaReward is not card : {0}".Fmt(info));
                return -1L;
            }
            return info.TreasureCardId;
        }

        public static int GetGachaRewardItemType(RewardTreasureInfo info)
        {
            // The same guard applies to items: -1 marks a reward that is not an item.
            if (info.IsItem == false)
            {
                Debug.LogError("GachaReward is not item : {0}".Fmt(info));
                return -1;
            }
            return info.TreasureItemType;
        }

        public IEnumerator LoadTutorial(DrawGachaResponseInfo gachaResponseInfo)
        {
            IsCompleteLoading = false;

            // LoadTutorial differs from Load only in this extra state, which is built on the
            // captain controller and passed into the sequence.
            var waitVoiceState = new WaitFinishVoiceAndWakeTutorialState(this.sequenceBuilder.captainController);

            Debug.Log("EffectLoading");

            this.sequence = sequenceBuilder.BuildSequence(gachaResponseInfo, waitVoiceState);
            yield return null;
            yield return sequenceBuilder.PreloadAssets(gachaResponseInfo);
            while (!sequenceBuilder.IsCompletePreloadings)
            {
                yield return null;
            }
            IsCompleteLoading = true;
            DelegateExtensions.SafeCall(onCompleteLoading);
        }
    }
}
