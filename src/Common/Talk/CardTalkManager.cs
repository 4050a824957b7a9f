/*
 * Plays a scripted conversation across several CardTalkWindow instances, one per screen position.
 * InitAsync loads the scenario's lines and preloads their voices in list order. It then hands each
 * window the lines whose position equals that window's list index, keyed by sceneOrder, and waits
 * for every window to report ready. Playback runs scene by scene from Update: Play and Next only
 * set flags, and Update starts the scene on every window. Once all windows are idle, Update
 * reports the scene finished and advances either automatically or after Next. Skip and SkipAll
 * jump forward and report the end through onFinishAll.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Belretec;
using Belretec.Common.Storage;
using Belretec.Common.Sounds.CriWare;
using Belretec.Constants;
using Belretec.Common.Enum;

namespace Belretec.Common.Talk
{
    /// <summary>
    /// Per-conversation options and callbacks; onStartOne and onFinishOne receive the scene index.
    /// </summary>
    public class CardTalkParameter
    {
        public System.Action<long> onStartOne;
        public System.Action<long> onFinishOne;
        public System.Action onFinishAll;

        public float portraitSize = 200.0f;
        public float portraitSizeMini = 200.0f;
        /// <summary>
        /// When true, the next scene starts as soon as all windows finish the current one; when
        /// false, only Next advances.
        /// </summary>
        public bool doPlayAuto = true;
        public float moveDuration = 0.3f;
        public float slideDuration = 0.15f;
        public float stayDurationWhenNoAudio = 1f;
        /// <summary>
        /// Plays the OK sound effect when a scene is advanced through Next.
        /// </summary>
        public bool okSEOnNext = true;

        public CardTalkParameter()
        {
        }
    }

    public class CardTalkManager : MonoBehaviour
    {
        [SerializeField]
        List<CardTalkWindow> windowList;

        CardTalkParameter param = null;
        List<ScenarioWordsData> scenario = null;
        /// <summary>
        /// sceneOrder of the last loaded line, used as the final scene index; scenes run from 0 up
        /// to this value.
        /// </summary>
        long lastSceneIndex = 0;
        long sceneIndex = 0;
        bool isPlaying = false;
        /// <summary>
        /// Set when Next arrives while windows are still playing; the advance then happens once
        /// they go idle.
        /// </summary>
        bool waitingNext = false;
        bool doPlay = false;
        /// <summary>
        /// Requests from Play and Next, consumed by the next Update; doPlay is checked before
        /// doNext.
        /// </summary>
        bool doNext = false;

        public IEnumerator InitAsync(Scenario scenario, CardTalkParameter parameter, System.Converter<ScenarioWordsData, ScenarioWordsData> converter = null)
        {
            return InitAsync((long)scenario, parameter, converter);
        }

        public IEnumerator InitAsync(long scenarioId, CardTalkParameter parameter, System.Converter<ScenarioWordsData, ScenarioWordsData> converter = null)
        {
            scenario = ScenarioWordsStorage.Instance.GetByScenarioId(scenarioId);
            if (converter != null)
            {
                // ConvertAll builds a new list that replaces scenario; the list object returned by
                // storage is not modified.
                scenario = scenario.ConvertAll(converter);
            }

            param = parameter;
            lastSceneIndex = 0;
            if (scenario.Count > 0)
            {
                // Takes the last element's sceneOrder, so the list is expected in ascending
                // sceneOrder; an empty scenario leaves the value at 0.
                lastSceneIndex = scenario.Last().sceneOrder;
            }

            // 前回の残り表示をクリア
            for (int i = 0; i < windowList.Count; i++)
            {
                windowList[i].ClearnUp();
            }

            // 事前ロードはリスト順にしか取って来ない。
            // 特に position が重要なのに、position 順にならないのは問題になりそう。
            for (int i = 0; i < scenario.Count; i++)
            {
                yield return scenario[i].LoadVoice();
            }

            int initializing = 0;

            // position 順にフィルタリング＆初期化する。
            for (int i = 0; i < windowList.Count; i++)
            {
                var scenes = new Dictionary<long, ScenarioWordsData>();
                for (int j = 0; j < scenario.Count; j++)
                {
                    if (scenario[j].position == i)
                    {
                        // Dictionary.Add throws if two lines for the same position share a
                        // sceneOrder.
                        scenes.Add(scenario[j].sceneOrder, scenario[j]);
                    }
                }

                // Incremented before each Init and decremented by that window's callback. All the
                // callbacks share this one local, and the loop below yields frames until it
                // returns to zero.
                initializing++;
                void cb() { 
                    initializing--; 
                }

                windowList[i].Init(
                    scenes,
                    param.portraitSize,
                    param.portraitSizeMini,
                    param.moveDuration,
                    param.slideDuration,
                    param.stayDurationWhenNoAudio,
                    cb);
            }

            while (initializing > 0) yield return null;
        }

        public bool IsPlaying
        {
            get { return isPlaying; }
        }

        public void Play()
        {
            // Restarts from scene 0; the windows are started in the next Update.
            sceneIndex = 0;
            doPlay = true;
        }

        private void PlayNext(bool isManually)
        {
            // Already past the end, so the method returns without firing onFinishAll a second
            // time.
            if (sceneIndex > lastSceneIndex)
            {
                return;
            }

            sceneIndex += 1;

            // OKSE は一区切り進んだ時にだけ鳴らす。
            if (isManually && param.okSEOnNext)
            {
                ISoundPlayableExtension.Play(SoundConst.OKSEPath);
            }

            // Example: with lastSceneIndex 2, finishing scene 2 moves sceneIndex to 3 and fires
            // onFinishAll instead of playing.
            if (sceneIndex > lastSceneIndex)
            {
                param.onFinishAll.SafeCall();
                return;
            }

            Play(sceneIndex);
        }

        private void Play(long sceneIndex)
        {
            isPlaying = true;
            for (int i = 0; i < windowList.Count; i++)
            {
                windowList[i].Play(sceneIndex);
            }
            param.onStartOne.SafeCall(sceneIndex);
        }

        public void Next()
        {
            doNext = true;
        }

        //スキップする 
        public void Skip(long sceneCount, bool cleanUp = true)
        {
            // Stops and optionally clears all windows, but does not start the scene it lands on;
            // isPlaying is left false.
            for (int i = 0; i < windowList.Count; i++)
            {
                windowList[i].Stop(sceneIndex);
                if (cleanUp)
                {
                    windowList[i].ClearnUp();
                }
            }
            isPlaying = false;
            // Example: with sceneIndex 1 and lastSceneIndex 4, Skip(2) lands on 3, while Skip(10)
            // is capped at 5 and fires onFinishAll.
            sceneIndex = System.Math.Min(sceneIndex + sceneCount, lastSceneIndex + 1);
            if (sceneIndex > lastSceneIndex)
            {
                param.onFinishAll.SafeCall();
            }
        }

        public void SkipAll()
        {
            for (int i = 0; i < windowList.Count; i++)
            {
                windowList[i].Stop(sceneIndex);
            }
            isPlaying = false;
            // Fires onFinishAll on every call, even when playback had already ended.
            sceneIndex = lastSceneIndex + 1;
            param.onFinishAll.SafeCall();
        }

        private bool IsOutOfSequence(int sceneIndex)
        {
            return (sceneIndex < 0 || sceneIndex > lastSceneIndex);
        }

        void Update()
        {
            if (doPlay)
            {
                doPlay = false;
                Play(sceneIndex);
            }
            else if (doNext)
            {
                doNext = false;
                // If all windows are idle, the advance happens now as a manual step. Otherwise the
                // windows are stopped, and waitingNext defers the advance to the isPlaying branch
                // of a later Update.
                if (windowList.TrueForAll(p => !p.IsScenePlaying))
                {
                    PlayNext(true);
                }
                else
                {
                    waitingNext = true;
                    for (int i = 0; i < windowList.Count; i++)
                    {
                        windowList[i].Stop(sceneIndex);
                    }
                }
            }
            else if (isPlaying)
            {
                if (windowList.TrueForAll(p => !p.IsScenePlaying))
                {
                    isPlaying = false;
                    param.onFinishOne.SafeCall(sceneIndex);
                    // waitingNext both forces the advance when auto play is off and marks it as
                    // manual, so the OK sound plays.
                    if (param.doPlayAuto || waitingNext)
                    {
                        PlayNext(waitingNext);
                        waitingNext = false;
                    }
                }
            }
        }
    }
}
