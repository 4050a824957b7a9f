/*
 * Plays the awaking tutorial talk through a CardTalkManager and lets the caller wait for it.
 * StartTalk launches InitAsync as a separate coroutine and polls a local flag that the talk's
 * onFinishAll callback sets, so it returns once the whole scenario ends, whether played through or
 * skipped. InitAsync loads the TutorialAwaking scenario unchanged, starts playback without
 * auto-advance and then wires input: each touch advances one line and the skip button ends the
 * talk.
 */
using System.Collections;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Common.Talk;
using Belretec.Common.UI.Input.Single;
using UnityEngine;
using UnityEngine.UI;
using UIInput = Belretec.Common.UI.Input;

namespace Belretec.Title.Tutorial
{
	public class TutorialAwakingTalkRoot : MonoBehaviour
    {
        [SerializeField]
        private RectTransform cardTalkPortraitTransform;

        [SerializeField]
        private Text speakerNameText;

        [SerializeField]
        private Text speechContentText;

        [SerializeField]
        private GameObject cardTalkPortraitManagerPrefab;

        [SerializeField]
        private SingleTouchEventTrigger touchSingleTouchEventTrigger = null;

        [SerializeField]
        private UIInput.ButtonEventTrigger allSkip = null;

        [SerializeField]
        private CardTalkManager cardTalkManager = null;

        [SerializeField]
        private Image touchImage;

        public IEnumerator StartTalk()
        {
            var isTalkFinished = false;
            StartCoroutine(InitAsync(() => { isTalkFinished = true; }));
            while (!isTalkFinished)
            {
                yield return null;
            }
        }

        private IEnumerator InitAsync(System.Action callback)
        {
            CardTalkParameter parameter = new CardTalkParameter();
            parameter.doPlayAuto = false;
            parameter.onFinishAll = callback;
            parameter.moveDuration = 0;
            yield return cardTalkManager.InitAsync(Scenario.TutorialAwaking, parameter, scenarioData => scenarioData);

            cardTalkManager.Play();

            touchSingleTouchEventTrigger.PointerClick.AddListener(eventData =>
            {
                cardTalkManager.Next();
            });
            // Existing skip listeners are removed first, so only this talk's SkipAll runs.
            allSkip.onClick.RemoveAllListeners();
            allSkip.onClick.AddListener(() => cardTalkManager.SkipAll());
        }

    }
}
