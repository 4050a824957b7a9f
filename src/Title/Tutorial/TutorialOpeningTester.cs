/*
 * Opens the opening talk canvas on Start and plays only its first talk, logging a message when it
 * ends; the closing talk and download from TutorialOpeningTalkUI.Begin are not run. Nothing plays
 * without a TutorialOpeningTalkRoot, and firstCaptain is not read here.
 */
using System.Collections;
using Belretec.Common;
using Belretec.Common.Enum;
using Elrezo;

namespace Belretec.Title.Tutorial
{
	public class TutorialOpeningTester : UnityEngine.MonoBehaviour
    {
        public FirstCaptain firstCaptain;

		private void Start()
		{
			StartTutorial();
		}

		private void StartTutorial()
		{
			TutorialOpeningTalkUI ui = TutorialOpeningTalkUI.Open(gameObject.scene);
			StartCoroutine(Talk(ui, () =>
			{
				UnityEngine.Debug.Log("opening tutorial is finished.");
			}));
		}

		private IEnumerator Talk(TutorialOpeningTalkUI ui, System.Action callback)
		{
			TutorialOpeningTalkRoot root = ui.GetComponent<TutorialOpeningTalkRoot>();
			if (root != null)
			{
				yield return StartCoroutine(root.InitStartTalk());
				yield return StartCoroutine(root.StartTalk());

				callback.SafeCall();
			}
		}
    }
}
