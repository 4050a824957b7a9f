using System;
using System.Collections;
using Belretec.Common.Talk;
using UnityEngine;

namespace Belretec.Common.UI.SceneTransition
{
    /// <summary>
    /// The talk played on a loading screen: the scenario plays by itself, and the loading screen
    /// stays open until it has been played or skipped.
    /// </summary>
    public class NowLoadingTalkRoot : MonoBehaviour
    {
        [SerializeField]
        private CardTalkManager cardTalkManager;

        public bool IsInited { get; private set; }

        public bool IsTalking { get; private set; }

        /// <summary>
        /// onInited runs once the scenario is loaded and starts playing; onFinished when the last
        /// line is done.
        /// </summary>
        public void Init(long scenarioId, Action onInited, Action onFinished)
        {
            StartCoroutine(InitAsync(scenarioId, onInited, onFinished));
        }

        private IEnumerator InitAsync(long scenarioId, Action onInited, Action onFinished)
        {
            var talkParameter = new CardTalkParameter();
            talkParameter.doPlayAuto = true;
            talkParameter.onFinishAll = () =>
            {
                IsTalking = false;
                onFinished.SafeCall();
            };
            yield return cardTalkManager.InitAsync(scenarioId, talkParameter);
            IsTalking = true;
            IsInited = true;
            onInited.SafeCall();
            cardTalkManager.Play();
        }

        public void OnClickSkip()
        {
            cardTalkManager.SkipAll();
        }
    }
}
