/*
 * Runs the opening tutorial as two talks on one CardTalkManager: the TutorialOpening scenario,
 * then the TutorialName scenario. InitStartTalk loads the first scenario and sets
 * isTalkInitialized; StartTalk waits for that, plays, and waits for isTalkFinished, which the
 * scenario's finish callback sets. EndTalk loads the second scenario and waits on a local flag of
 * its own rather than the field. Playback never auto-advances; a touch moves one line and the skip
 * button skips all.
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
	public class TutorialOpeningTalkRoot : MonoBehaviour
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

		private bool isTalkInitialized = false;
		private bool isTalkFinished = false;

		public IEnumerator InitStartTalk()
		{
			yield return StartCoroutine(InitAsyncStartTalk(() => isTalkFinished = true));
			isTalkInitialized = true;
			// Clearing the flag after loading means StartTalk waits only for a finish reported
			// after this point.
			isTalkFinished = false;
		}

		public IEnumerator StartTalk()
		{
			while (!isTalkInitialized) { yield return null; }

			Play();

			while (!isTalkFinished)
			{
				yield return null;
			}
		}

		public IEnumerator EndTalk()
		{
			var isTalkFinished = false;
			yield return StartCoroutine(InitAsyncEndTalk(() => isTalkFinished = true));

			Play();

			while (!isTalkFinished)
			{
				yield return null;
			}
		}

		private IEnumerator InitAsync(Scenario scenario, System.Action callback)
        {
            var parameter = new CardTalkParameter();
            parameter.doPlayAuto = false;
            parameter.onFinishAll = callback;
            parameter.moveDuration = 0;

			// The manager's enumerator is returned directly rather than yielded, so nothing runs
			// until the caller iterates it.
			return cardTalkManager.InitAsync(scenario, parameter, scenarioData => scenarioData);
        }

		private void Play()
		{
			cardTalkManager.Play();

			// Each Play call replaces the touch listener, so a single touch calls Next once.
			touchSingleTouchEventTrigger.PointerClick.RemoveAllListeners();
			touchSingleTouchEventTrigger.PointerClick.AddListener(eventData =>
			{
				cardTalkManager.Next();
			});
			allSkip.onClick.RemoveAllListeners();
			allSkip.onClick.AddListener(() => cardTalkManager.SkipAll());
		}

		private IEnumerator InitAsyncStartTalk(System.Action callback)
		{
			return InitAsync(Scenario.TutorialOpening, callback);
		}

		private IEnumerator InitAsyncEndTalk(System.Action callback)
		{
			return InitAsync(Scenario.TutorialName, callback);
		}
    }
}
