/*
   SummonParticipateRoot内のGameObject構成

   SummonCaptainController
    ├─ WaitingTransform
    ├─ StageTransform
*/

using System.Collections;
using System.Collections.Generic;
using Belretec.CharacterBody;
using Belretec.Common;
using Belretec.Common.Effect;
using Belretec.Common.Enum;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.Storage;
using Elrezo;
using UnityEngine;

namespace Belretec.Summon.Effect {
    /// <summary>
    /// Keeps one loaded captain unit per card id under waitingTransform and moves the current one
    /// to stageTransform to pose. It also keeps each card's summon words and voice, and flags
    /// report when loading, pose and voice have finished.
    /// </summary>
    public class SummonCaptainController : EffectCaptainController {
        [SerializeField]
        private Transform stageTransform;

        [SerializeField]
        private Transform waitingTransform;

        [SerializeField]
        private VoiceWords voiceWords;

        public bool IsCompleteLoading {
            // completedLoadingCount starts at -1, so this is false before PreloadCaptainAssets.
            // After preloading 3 ids it stays false until all 3 onLoaded callbacks have run; with
            // no ids it is true at once.
            get { return completedLoadingCount >= loadingCount; }
        }

        public long CurrentCardId {
            get;
            set;
        }

        public bool IsCompleteVoice {
            // Both flags start true, so this is false until the pose and voice callbacks, or
            // OnSkip, clear them.
            get { return !isWaitingVoiceEnd && !isWaitingUnitPoseEnd; }
        }

        public float VoiceStartedTime {
            get;
            private set;
        }

        public float VoiceLength {
            get {
                // Returns 0 when the card has no words data. The indexer throws
                // KeyNotFoundException for a card id that was not preloaded.
                return scenarioWordsDataDictionary[CurrentCardId].Map(data => data.Sound.GetLength()).GetOrElse(0);
            }
        }

        public CaptainUnitBody CurrentUnitBody { get; private set; }

        protected Dictionary<long, CaptainUnitBody> captainUnitBodies;
        protected Dictionary<long, Option<ScenarioWordsData>> scenarioWordsDataDictionary;
        private int loadingCount;
        private int completedLoadingCount = -1;
        private bool isWaitingUnitPoseEnd = true;
        private bool isWaitingVoiceEnd = true;

        protected override void Awake() {
            base.Awake();
            captainUnitBodies = new Dictionary<long, CaptainUnitBody>();
            scenarioWordsDataDictionary = new Dictionary<long, Option<ScenarioWordsData>>();
        }

        public List<IEnumerator> PreloadCaptainAssets(IEnumerable<long> cardIds) {
            // Earlier units are destroyed and the counters reset. The returned coroutines are not
            // started here, so the caller must run them for loading to complete.
            ClearUnitBodies();
            ClearVoices();
            loadingCount = 0;
            completedLoadingCount = 0;

            var loadCaptainCoroutines = new List<IEnumerator>();
            foreach (long cardId in cardIds) {
                // A per-iteration copy, captured by both lambdas.
                long cardIdForDelegate = cardId;
                ++loadingCount;
                loadCaptainCoroutines.Add(
                    InitUnitBody(cardId: cardIdForDelegate,
                        parent: waitingTransform,
                        onLoaded: captainUnitBody => {
                            captainUnitBodies.Add(cardIdForDelegate, captainUnitBody);
                            ++completedLoadingCount;
                        }));
                // Add throws on a duplicate card id. Only the first words entry of the card's
                // summon scenario is kept; an empty list logs an error and stores None.
                scenarioWordsDataDictionary.Add(
                    cardIdForDelegate,
                    ScenarioStorage.Instance
                        .GetScenarioDataByCardIdAndScenarioType(cardIdForDelegate, ScenarioType.Summon)
                        .FlatMap(scenarioData => {
                            List<ScenarioWordsData> scenarioWordsDataList = scenarioData.ScenarioWordsDataList;
                            if (scenarioWordsDataList.IsNullOrEmpty()) {
                                Debug.LogError("cannot find scenario words data: scenarioId={0}"
                                    .Fmt(scenarioData.id));
                                return Option<ScenarioWordsData>.None();
                            }

                            return Option<ScenarioWordsData>.Some(scenarioWordsDataList[0]);
                        })
                );
            }

            return loadCaptainCoroutines;
        }

        public void ClearUnitBodies() {
            foreach (CaptainUnitBody captainUnitBody in captainUnitBodies.Values) {
                // Skips bodies whose objects were already destroyed. CurrentUnitBody is not
                // cleared here.
                if (captainUnitBody != null) {
                    Destroy(captainUnitBody.gameObject);
                }
            }

            captainUnitBodies.Clear();
        }

        public void ClearVoices() {
            scenarioWordsDataDictionary.Clear();
        }

        private CaptainUnitBody ShowCurrentUnit() {
            // A card id that was not preloaded logs an error in GetUnitBody and then fails at
            // unit.transform.
            CaptainUnitBody unit = GetUnitBody(CurrentCardId);
            Move(unit.transform, stageTransform);
            ShowUnit(unit);
            return unit;
        }

        public void AppearUnit() {
            // Any unit already on stage is returned to waitingTransform and hidden first.
            DisappearUnit();
            Debug.Log("Appear unit {0}".Fmt(CurrentCardId));

            CurrentUnitBody = ShowCurrentUnit();
            // Set before StartPose so IsCompleteVoice stays false until this pose's callback runs.
            isWaitingUnitPoseEnd = true;
            StartPose(CurrentUnitBody, CaptainUnitBody.Pose.Summon, () => {
                Debug.Log("pose finished");
                isWaitingUnitPoseEnd = false;
            });
        }

        public void DisappearUnit() {
            if (CurrentUnitBody == null) {
                Debug.Log("already disappear unit");
                return;
            }

            Debug.Log("Disappear unit {0}".Fmt(CurrentCardId));
            Move(CurrentUnitBody.transform, waitingTransform);
            HideUnit(CurrentUnitBody);
            CurrentUnitBody = null;
        }

        public void StartTurnAnim() {
            DisappearUnit();
            Debug.Log("Start Turn anim {0}".Fmt(CurrentCardId));

            CurrentUnitBody = ShowCurrentUnit();
            isWaitingUnitPoseEnd = true;
            StartPose(CurrentUnitBody, CaptainUnitBody.Pose.SummonTurn, () => {
                Debug.Log("pose finished");
                isWaitingUnitPoseEnd = false;
            });
        }

        public void StartTurnedAnim() {
            DisappearUnit();
            Debug.Log("Start Turned anim {0}".Fmt(CurrentCardId));

            CurrentUnitBody = ShowCurrentUnit();
            // There is no callback and no flag reset here, so isWaitingUnitPoseEnd keeps its
            // previous value.
            StartPose(CurrentUnitBody, CaptainUnitBody.Pose.SummonTurned, null);
        }

        public void DestroyUnit() {
            // Only hides the current unit and moves it back. The loaded bodies are destroyed by
            // ClearUnitBodies.
            DisappearUnit();
        }

        private CaptainUnitBody GetUnitBody(long cardId) {
            CaptainUnitBody unit;
            if (!captainUnitBodies.TryGetValue(cardId, out unit)) {
                Debug.LogError("not found CaptainUnitBody (cardId : {0})".Fmt(cardId.ToString()));
                return null;
            }

            return unit;
        }

        private void Move(Transform actor, Transform dest) {
            // With worldPositionStays false the zeroed local position is kept, so the actor lands
            // at dest's origin.
            actor.localPosition = Vector3.zero;
            actor.SetParent(dest, false);
        }


        public void PlayVoice() {
            isWaitingVoiceEnd = true;
            // Recorded so callers can measure elapsed time against VoiceLength. The indexer below
            // throws for an unknown card id.
            VoiceStartedTime = Time.time;
            StartVoice(scenarioWordsDataDictionary[CurrentCardId], () => {
                Debug.Log("Voice end");
                isWaitingVoiceEnd = false;
            });
        }

        public void UpdateTalkWords() {
            if (voiceWords == null) {
                Debug.LogError("missing talkWords text");
                return;
            }

            Option<ScenarioWordsData> data = scenarioWordsDataDictionary[CurrentCardId];
            if (data.IsDefined) {
                voiceWords.SetVoiceWord(data.Get().words);
                voiceWords.Show();
            } else {
                voiceWords.SetVoiceWord(string.Empty);
                voiceWords.Hide();
            }
        }

        public void HideTalkWords() {
            voiceWords.Hide();
        }

        public void OnSkip() {
            // Clearing both flags makes IsCompleteVoice true at once, even if the pose or voice
            // callbacks never arrive.
            isWaitingUnitPoseEnd = false;
            isWaitingVoiceEnd = false;
            DisappearUnit();
        }

        public void CloseMouse() {
            // Guard for when no unit is on stage, for example after DisappearUnit or OnSkip.
            if (CurrentUnitBody == null) {
                Debug.LogWarning("now hidden units");
                return;
            }

            CurrentUnitBody.FireGenericTrigger();
        }
    }
}
