/*
 * Plays a queue of stage area scenarios on a modal canvas opened from a prefab in the given scene.
 * OpenTalk opens the canvas and starts the Play coroutine on it. Play wires tap, skip and retire
 * to the CardTalkManager. Then, for each source, it starts the source's BGM, loads and plays its
 * scenario, and waits one frame at a time for it to finish. The retire button shares its flag with
 * that loop. At the end the after-talk BGM starts, the canvas closes, and exactly one of the two
 * callbacks runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.Talk;
using Belretec.Common.UI.Input;
using Belretec.Common.UI.Input.Single;
using Belretec.Common.UI.UICanvas;
using Elrezo;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Quest.UI
{
    /// <summary>
    /// Plays the scenarios of a stage area one after another, each with its own BGM, over the
    /// quest screen. A tap goes to the next line, skip ends the talk, and retire leaves it; then
    /// the quest BGM comes back and the canvas closes.
    /// </summary>
    public class StageAreaTalkRoot : UICanvasBehaviour
    {
        private const string PrefabPath = "Prefabs/Quest/StageAreaTalkUI";

        /// <summary>
        /// One scenario and the BGM played under it.
        /// </summary>
        public class TalkSource
        {
            public readonly long scenarioId;
            public readonly ISoundPlayable bgm;

            public TalkSource(long scenarioId, ISoundPlayable bgm)
            {
                this.scenarioId = scenarioId;
                this.bgm = bgm;
            }
        }

        [SerializeField]
        private CardTalkManager cardTalkManager;

        [SerializeField]
        private SingleTouchEventTrigger touchTrigger;

        [SerializeField]
        private ButtonEventTrigger skipButton;

        [SerializeField]
        private ButtonEventTrigger retireButton;

        private bool isRetired;

        public override bool IsPrefab => true;

        public override bool IsModal => true;

        public static StageAreaTalkRoot OpenTalk(TalkSource source, Scene scene, Action onFinished = null, Action onRetired = null, ISoundPlayable bgmAfterTalk = null)
        {
            // A single scenario is handled as a one-item list.
            return OpenTalk(new List<TalkSource> { source }, scene, onFinished, onRetired, bgmAfterTalk);
        }

        public static StageAreaTalkRoot OpenTalk(List<TalkSource> sources, Scene scene, Action onFinished = null, Action onRetired = null, ISoundPlayable bgmAfterTalk = null)
        {
            var root = CanvasStack.GetInstance(scene).OpenCanvasByFullPath<StageAreaTalkRoot>(PrefabPath);
            // The coroutine runs on the canvas itself, so it stops if that object is destroyed
            // before the talk ends.
            root.StartCoroutine(root.Play(sources, onFinished, onRetired, bgmAfterTalk));
            return root;
        }

        private IEnumerator Play(List<TalkSource> sources, Action onFinished, Action onRetired, ISoundPlayable bgmAfterTalk)
        {
            if (touchTrigger != null)
            {
                touchTrigger.PointerClick.AddListener(_ => cardTalkManager.Next());
            }
            if (skipButton != null)
            {
                skipButton.onClick.AddListener(() => cardTalkManager.SkipAll());
            }
            if (retireButton != null)
            {
                // The flag is set before SkipAll, and the loop reads it before each scenario. So
                // retire ends the talk without starting any later source. The skip button sets no
                // flag, so after a skip the next source still plays.
                retireButton.onClick.AddListener(() =>
                {
                    isRetired = true;
                    cardTalkManager.SkipAll();
                });
            }

            foreach (var source in sources)
            {
                if (isRetired)
                {
                    break;
                }
                // A source with no BGM leaves the previous BGM playing.
                if (source.bgm != null)
                {
                    SoundManager.Instance.StartBGM(source.bgm);
                }
                // Only onFinishAll sets finished, and the loop below polls it once a frame. If the
                // talk never reports its end, the coroutine keeps waiting and the canvas stays
                // open.
                var finished = false;
                var talkParameter = new CardTalkParameter();
                talkParameter.onFinishAll = () => finished = true;
                yield return cardTalkManager.InitAsync(source.scenarioId, talkParameter);
                cardTalkManager.Play();
                while (!finished)
                {
                    yield return null;
                }
            }

            // An empty list plays no scenario and comes straight here: the after-talk BGM starts,
            // the canvas closes and onFinished runs.
            if (bgmAfterTalk != null)
            {
                SoundManager.Instance.StartBGM(bgmAfterTalk);
            }
            // The canvas is closed before either callback runs.
            CloseCanvas();
            if (isRetired)
            {
                onRetired.SafeCall();
            }
            else
            {
                onFinished.SafeCall();
            }
        }

        /// <summary>
        /// The back key does not leave a talk.
        /// </summary>
        public override bool OnSystemBack()
        {
            return false;
        }
    }
}
