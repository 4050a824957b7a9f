using System;
using System.Collections;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using UnityEngine;

namespace Belretec.Common.Talk
{
    /// <summary>
    /// A talk played a section at a time: each section is shown, runs for its number of scenes,
    /// and ends on the tap after its last scene; the next section picks up where it stopped.
    /// </summary>
    public abstract class PanctuatedCardTalkRoot : MonoBehaviour
    {
        [SerializeField]
        protected CardTalkManager cardTalkManager;

        private bool isStarted;
        private bool isInSection;
        private int remainingScenes;
        private bool hideOnFinish;
        private Action onSectionFinished;

        protected abstract void Show();

        protected abstract void Hide();

        public IEnumerator InitAsync(Scenario scenario, CardTalkParameter parameter, Converter<ScenarioWordsData, ScenarioWordsData> converter = null)
        {
            var onStartOne = parameter.onStartOne;
            parameter.onStartOne = sceneIndex =>
            {
                remainingScenes--;
                onStartOne.SafeCall(sceneIndex);
            };
            isStarted = false;
            return cardTalkManager.InitAsync(scenario, parameter, converter);
        }

        public void PlaySection(long sceneCount, Action onFinished, bool hideOnFinish)
        {
            remainingScenes = (int)sceneCount;
            onSectionFinished = onFinished;
            this.hideOnFinish = hideOnFinish;
            isInSection = true;
            Show();
            if (!isStarted)
            {
                isStarted = true;
                cardTalkManager.Play();
            }
            else
            {
                cardTalkManager.Next();
            }
        }

        /// <summary>
        /// Goes to the next scene of the section, or ends the section after its last scene.
        /// </summary>
        public void Next()
        {
            if (!isInSection)
            {
                return;
            }
            if (remainingScenes > 0)
            {
                cardTalkManager.Next();
            }
            else
            {
                FinishSection();
            }
        }

        /// <summary>
        /// Passes over the rest of the section's scenes and ends it.
        /// </summary>
        public void SkipSection()
        {
            if (!isInSection)
            {
                return;
            }
            cardTalkManager.Skip(Math.Max(0, remainingScenes), false);
            remainingScenes = 0;
            FinishSection();
        }

        private void FinishSection()
        {
            isInSection = false;
            if (hideOnFinish)
            {
                Hide();
            }
            var onFinished = onSectionFinished;
            onSectionFinished = null;
            onFinished.SafeCall();
        }
    }
}
