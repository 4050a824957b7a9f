/*
 * A modal popup appears after cards are sold, shows the number of cards and the gold gained, and
 * plays a voice line for the first card. Open loads the prefab from the Card/UI/ directory onto
 * the scene's canvas stack, and Init starts InitAsync on the shared coroutine runner. InitAsync
 * keeps the canvas transparent while it builds a message window, moves the gold panel onto the
 * window's paper and fills the texts, then reveals and shows the popup. The OK button hides the
 * popup and then calls the stored onOK.
 */
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using UICanvas = Belretec.Common.UI.UICanvas;
using Belretec.Common.UI.UICanvas;
using Belretec.Network.API.Models;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Belretec.Card.UI.Repatration
{
	public class RepatrationResultPopupUI : AnimationUICanvasBehaviour
	{
		const string Title = "お別れ結果";
		const string Label = "{0}人の武将と別れを告げました";

		const string PrefabDir = "Card/UI/";

		[SerializeField]
		RectTransform windowTransform;
		[SerializeField]
		RectTransform paperChildTransform;
		[SerializeField]
		Text goldText;

		System.Action onOK;

		public override bool IsModal
		{
			get
			{
				return true;
			}
		}

		public override UICanvas.CanvasStackMode Mode
		{
			get
			{
				return UICanvas.CanvasStackMode.CameraMode;
			}
		}

		/// <summary>
		/// The voice talk lookup searches only the CardBye situation.
		/// </summary>
		static readonly List<Situation> Situations = new List<Situation> { Situation.CardBye };
		public static void Open(List<OwnedCardInfo> ownedCardList, int gold, Scene scene, System.Action onOk)
		{
			var popup = CanvasStack.GetInstance(scene).OpenCanvasByDirName<RepatrationResultPopupUI>(PrefabDir);
			popup.Init(ownedCardList, gold, onOk);
		}

		protected void Init(List<OwnedCardInfo> ownedCardList, int gold, System.Action onOK)
		{
			this.onOK = onOK;

			// Started on CoroutineRunner, so the coroutine is not tied to this popup object.
			CoroutineRunner.Instance.SafeStartCoroutine(InitAsync(ownedCardList, gold));
		}

		IEnumerator InitAsync(List<OwnedCardInfo> ownedCardList, int gold)
		{
			// Alpha stays at 0 while the window is built, so the half-built layout is not visible.
			CanvasGroup thisCanvasGroup = HideByCanvasGroup(gameObject);
			MessageWindow window = MessageWindowInstantiater.CreateWindow(windowTransform);
			window.Init(
				titleText:			Title,
				mainText:			Label.Fmt(ownedCardList.Count),
				okButtonAction:		Ok,
				cancelButtonAction:	null,
				buttonTexts:		null,
				onButtonClicks:		null
			);
			paperChildTransform.SetParent(window.paperTransform);
			goldText.text = "{0:#,0}".Fmt(gold);

			ShowCanvasGroup(thisCanvasGroup);

			Show();

			if (0 < ownedCardList.Count)
			{
				// An empty list plays no voice, and otherwise only the first card's voice plays.
				yield return PlayVoice(ownedCardList[0]);
			}
		}

		static IEnumerator PlayVoice(OwnedCardInfo ownedCardInfo)
		{
			long cardId = ownedCardInfo.cardId;
			// Once created, the voice plays its CardBye line, and its GameObject is destroyed when
			// playback completes.
			yield return CaptainVoice.CreateCR(
				cardId,
				talkSearchResult:	()=>	
				{
					var response = TalkStorage.Search(
						cardId:			cardId,
						situations:	Situations
					);
					return response;
				},
				callback:	(captainVoice)=>	captainVoice.Play(Situation.CardBye, ()=> Destroy(captainVoice.gameObject))
			);
		}

		void Ok()
		{
			WindowClose(onOK);
		}

		protected CanvasGroup HideByCanvasGroup(GameObject hideRoot)
		{
			// An existing CanvasGroup is reused, and one is added only if none exists.
			var canvasGroup = hideRoot.GetOrAddComponent<CanvasGroup>();
			canvasGroup.alpha = 0;
			return canvasGroup;
		}

		protected void ShowCanvasGroup(CanvasGroup canvasGroup)
		{
			canvasGroup.alpha = 1;
		}

		void WindowClose(System.Action action = null)
		{
			Hide(callback:	()=>	action.SafeCall());
		}
	}
}
