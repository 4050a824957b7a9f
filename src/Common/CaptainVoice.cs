/*
 * Picks and plays a card's voice line for a given Situation. A CaptainVoice comes from a prefab
 * through CreateCR, or is set up by Init with a card id and a TalkSearchResult provider. GetVoice
 * draws a weighted-random TalkData for that card and situation. When nothing is found, or the
 * found sound cannot play, it falls back to a shared fallback cue sheet or the built-in title
 * call, except that Elite cards stay silent. Play routes the chosen sound through a CriAtomSource,
 * enabling the source only while something plays and disabling it again in the finish callback.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using Elrezo;
using Belretec;
using Belretec.Common.Storage;
using Belretec.Common.Sounds.CriWare;
using Belretec.Constants;
using Belretec.Common;
using Belretec.Common.Enum;
using AssetFileLoaders;
using AnimationBlockLibrary;

namespace Belretec.Common
{
    public class CaptainVoice : MonoBehaviour
    {
        /// <summary>
        /// Asset path of the prefab that CreateCR loads; the prefab must carry a CaptainVoice
        /// component.
        /// </summary>
        public static string CaptainVoicePrefabPath = "Common/Captain/CaptainVoice";
        /// <summary>
        /// Cue sheet used by LoadFallback for non-title situations; the cue name inside it is the
        /// Situation's enum name.
        /// </summary>
        public static string voiceFallbackSheet = "Download/Voice/Character/Fallback/Fallback";

        public long CardId { get; protected set; }
        protected string CaptainName {
            get {
                // Used only in log messages; yields "Unknown" when CardId has no CardStorage
                // entry.
                return BaseStorage<CardStorage, CardData>.Instance.GetDataById(CardId).Map(c => c.file).GetOrElse("Unknown");
            }
        }

        /// <summary>
        /// Stored as a function and invoked on every read of TalkSearchResult, so a caller can pass
        /// a result that is filled in later.
        /// </summary>
        Func<TalkSearchResult> talkSearchResult;
        public TalkSearchResult TalkSearchResult {
            get {
                if (talkSearchResult == null) {
                    Debug.LogError("TalkSearchResult has not been set! Did you forget to Init?");
                    return null;
                }

                var val = talkSearchResult();
                if (val == null) {
                    Debug.LogError("TalkSearchResult returned null!");
                }
                return val;
            }
        }
        /// <summary>
        /// Null until the first read; IsFallbackEnabled then computes the value and caches it for
        /// the rest of this object's life.
        /// </summary>
        bool? isFallbackEnabled = null;

        public bool IsFallbackEnabled {
            get {
                if (isFallbackEnabled == null) {
                    // Elite cards get false and play nothing on a miss; any other card type, or a
                    // card with no attribute data, gets true.
                    isFallbackEnabled =
                        BaseStorage<CardAttributeStorage, CardAttributeData>.Instance.GetDataByCardId(CardId)
                            .Map(a => a.cardType != (int)CardType.Elite)
                            .GetOrElse(true);
                }
                return isFallbackEnabled.Value;
            }
        }

        [SerializeField]
        CriAtomSource audioSource;

        /// <summary>
        /// Keeps an idle serialized source disabled until Play needs it.
        /// </summary>
        void Start()
        {
            if (audioSource != null)
            {
                if (!IsAnythingPlaying(audioSource))
                {
                    audioSource.enabled = false;
                }
            }
        }

        public static IEnumerator CreateCR(long cardId, TalkSearchResult talkSearchResult, Action<CaptainVoice> callback)
        {
            return CreateCR(cardId, () => talkSearchResult, callback);
        }

        /// <summary>
        /// Returns an enumerator that the caller must run as a coroutine. The callback receives the
        /// new instance only after the prefab finishes loading, and Init has already run by then.
        /// </summary>
        public static IEnumerator CreateCR(long cardId, Func<TalkSearchResult> talkSearchResult, Action<CaptainVoice> callback)
        {
            return OneSceneSingletonMonoBehaviour<AssetDownloadManager>.Instance.LoadAsync<GameObject>(
                CaptainVoicePrefabPath,
                prefabOption => {
                    var captainVoice = Instantiate(prefabOption.Value.GetComponent<CaptainVoice>());
                    captainVoice.Init(cardId, talkSearchResult);
                    callback(captainVoice);
                });
        }

        public void Init(long cardId, TalkSearchResult talkSearchResult)
        {
            Init(cardId, () => talkSearchResult);
        }

        /// <summary>
        /// Must be called before any voice lookup; until then TalkSearchResult logs an error and
        /// returns null.
        /// </summary>
        public void Init(long cardId, Func<TalkSearchResult> talkSearchResult)
        {
            CardId = cardId;
            this.talkSearchResult = talkSearchResult;
        }

        #region 専用のメソッド

        public ICollection<TalkData> GetTalks(Situation situation)
        {
            return TalkSearchResult.GetDataListByCardId(CardId, situation);
        }

        public TalkData ChooseVoice(Situation situation)
        {
            var talks = GetTalks(situation);

            if (talks.Count == 0)
            {
                return null;
            }

            //重複選択
            var voiceDic = new SortedDictionary<int, TalkData>();
            // sum becomes each talk's upper bound on a cumulative scale; ratioSum always ends
            // equal to it.
            var sum = 0;
            var ratioSum = 0;

            foreach (var talk in talks)
            {
                sum += talk.ratio;
                // A zero ratio after an earlier entry repeats that entry's total, and Add throws
                // on the duplicate key.
                voiceDic.Add(sum, talk);
                ratioSum += talk.ratio;
            }

            // Example: ratios 3, 1, 2 give keys 3, 4, 6, and rnd falls in 0..5 because the int
            // overload excludes the maximum. rnd 0-2 picks the first talk, 3 the second, and 4-5
            // the third. The first-match loop relies on SortedDictionary enumerating keys in
            // ascending order.
            var rnd = UnityEngine.Random.Range(0, ratioSum);
            foreach (var kv in voiceDic)
            {
                if (rnd < kv.Key)
                {
                    return kv.Value;
                }
            }

            // Reached when no key exceeds rnd, for example with a single talk of ratio 0, where
            // ratioSum and rnd are both 0.
            Debug.LogError("Couldn't choose a Voice!");
            return null;
        }

        public ISoundPlayable GetVoice(Situation situation)
        {
            var talkData = ChooseVoice(situation);
            if (talkData == null)
            {
                // 検索結果が見つからなかった
                if (!IsFallbackEnabled)
                {
                    // エリートは音声を流さない
                    return NoSoundInfo.NoSound();
                }
                Debug.LogWarning("Couldn't find voice data for {0} - {1}".Fmt(CaptainName, situation));
                // The situation lookup missed, so the fallback is loaded with no unplayable sound
                // to unload.
                return LoadFallback(situation);
            }

            var sound = talkData.Sound;
            if (sound.IsPlayable())
            {
                // No problem
                return sound;
            }
            Debug.LogWarning("Voice sound not playable for {0} - {1}".Fmt(CaptainName, situation));
            // The data exists but its cue cannot play; the cue is passed on so the title case can
            // evict its cue sheet.
            return LoadFallback(situation, sound);
        }

        ISoundPlayable LoadFallback(Situation situation, ISoundPlayable unplayableSound = null)
        {
            // Title situations return the built-in title call path instead of the fallback sheet,
            // and only this branch unloads the unplayable cue sheet.
            if (situation == Situation.Title)
            {
                // 再生できない音声のCueSheetをキャッシュから削除する
                if (unplayableSound != null)
                {
                    SoundManager.Instance.UnloadCueSheet(unplayableSound.Type, unplayableSound.CueSheet);
                }
                return SoundConst.BuildinTitleCallPath;
            }
			Debug.LogWarning("Fallback voice  for {0} - {1}".Fmt(CaptainName, situation));
            return SoundInfo.Voice(voiceFallbackSheet, situation.ToString());
        }

        bool IsAnythingPlaying(CriAtomSource audioSource)
        {
            if (audioSource != null && audioSource.player != null)
            {
                var status = audioSource.player.GetStatus();
                // Prep counts as playing, so a source whose sound is still starting stays enabled.
                if (status == CriAtomExPlayer.Status.Prep || status == CriAtomExPlayer.Status.Playing)
                {
                    return true;
                }
            }
            return false;
        }

        public void Play(Situation situation, Action onFinish = null, CriAtomSource audioSource = null)
        {
            Play(GetVoice(situation), onFinish, audioSource);
        }

        public void Play(ISoundPlayable sound, Action onFinish = null, CriAtomSource audioSource = null)
        {
            // onFinish still fires, so callers waiting on completion, such as PlayAB, still get
            // their callback.
            if (sound == null)
            {
                Debug.LogError("Loaded sound is null!");
                onFinish.SafeCall();
                return;
            }
            // An explicit source wins; otherwise the serialized one is used, and if that is also
            // null, sound.Play receives null.
            audioSource = audioSource ?? this.audioSource;

            if (audioSource != null)
            {
                // Stops whatever this source was playing before the new sound starts.
                audioSource.Stop();
                audioSource.enabled = true;
            }

            sound.Play(audioSource, () => {
                onFinish.SafeCall();
                // this != null uses Unity's destroyed-object check, because the finish callback
                // can arrive after the component is destroyed. The source is disabled only when
                // nothing else has started on it in the meantime.
                if (this != null && !IsAnythingPlaying(audioSource))
                {
                    audioSource.enabled = false;
                }
            });
        }

        public AnimationBlock PlayAB(Situation situation, CriAtomSource audioSource = null)
        {
            // The voice's finish is handed to the block's callback, so the block completes when
            // the sound's finish callback runs.
            return new SingleAnimation(
                callback => {
                    Play(situation, callback, audioSource);
                });
        }
        #endregion 専用のメソッド
    }
}
