/*
 * Runs the tutorial summon conversation. StartTalk starts a coroutine that initialises the card
 * talk manager with the tutorial scenario and plays it. It then wires screen taps to advance the
 * talk and the all-skip button to skip it, and the callback is invoked when all talk finishes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common;
using Belretec.Common.Talk;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Common.UI.Input;
using Belretec.Common.UI.Input.Single;

namespace Belretec.Summon.Effect.Tutorial
{
    public class TutorialSummonTalkRoot : MonoBehaviour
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
        private SingleTouchEventTrigger touchSingleTouchEventTrigger;
        [SerializeField]
        private ButtonEventTrigger allSkip;
        [SerializeField]
        private CardTalkManager cardTalkManager;
        [SerializeField]
        private Image touchImage;

        public void StartTalk(System.Action callback)
        {
            StartCoroutine(InitAsync(callback));
        }

        private IEnumerator InitAsync(System.Action callback)
        {
            // Talk advances only manually, with no move animation, and the caller's callback
            // becomes the finish handler.
            var parameter = new CardTalkParameter()
            {
                doPlayAuto = false,
                onFinishAll = callback,
                moveDuration = 0f
            };

            // The scenario data is passed through unchanged.
            yield return cardTalkManager.InitAsync(
                Scenario.TutorialSummon,
                parameter,
                scenarioData => scenarioData);

            cardTalkManager.Play();

            touchSingleTouchEventTrigger.PointerClick.AddListener(
                eventData =>
                {
                    cardTalkManager.Next();
                });

            // Old skip listeners are removed, so only one skip handler remains across repeated
            // starts. Tap listeners, by contrast, are added on top of any existing ones.
            allSkip.onClick.RemoveAllListeners();
            allSkip.onClick.AddListener(() => cardTalkManager.SkipAll());
        }
    }
}
