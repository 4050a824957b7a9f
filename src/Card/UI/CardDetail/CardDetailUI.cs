/*
 * Opens the card detail canvas from the scene's canvas stack and fills it a frame later. Each
 * public opener pushes the canvas, then starts a coroutine that activates it with the Canvas
 * disabled and yields one frame. The coroutine then calls the matching CardDetailRoot setter, and
 * only after that enables the Canvas.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Belretec.Network.API.Models;
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.UICanvas;

namespace Belretec.Card.UI.CardDetail
{
	public class CardDetailUI : UICanvasBehaviour
	{
		public CardDetailRoot cardDetailRoot;

		public static void OpenByCardId(long cardId, Scene scene)
		{
			var ui = CanvasStack.GetInstance(scene).OpenCanvasByDirName<CardDetailUI>(
				"Card/UI/"
			);
			CoroutineRunner.Instance.SafeStartCoroutine(
				InitCardDetailUIByCardId(ui, cardId),
				null
			);
		}

		/// <summary>
		/// Same as OpenByCardId but passes forReward as true, so only the card's own rarity tab is
		/// marked.
		/// </summary>
		public static void OpenByCardIdForReward(long cardId, Scene scene)
		{
			var ui = CanvasStack.GetInstance(scene).OpenCanvasByDirName<CardDetailUI>(
				"Card/UI/"
			);
			CoroutineRunner.Instance.SafeStartCoroutine(
				InitCardDetailUIByCardId(ui, cardId, true),
				null
			);
		}

		private static IEnumerator InitCardDetailUIByCardId(CardDetailUI ui, long cardId, bool forReward = false)
		{
			ui.gameObject.SetActive(true);
			// The disabled Canvas is not drawn, so the screen stays hidden until the card has been
			// set.
			ui.Canvas.enabled = false;
			yield return null; /* Skip frame: Resets the screen size, etc. */

			ui.cardDetailRoot.SetCardId(cardId, forReward);
			ui.Canvas.enabled = true;
		}

		public static void OpenByOwnedCardId(long ownedCardId, Scene scene, bool canLock = true)
		{
			var ui = CanvasStack.GetInstance(scene).OpenCanvasByDirName<CardDetailUI>(
				"Card/UI/"
			);
			CoroutineRunner.Instance.SafeStartCoroutine(
				InitCardDetailUIByOwnedCardId(ui, ownedCardId, canLock),
				null
			);
		}

		/// <summary>
		/// The cardId parameter receives the owned card id from OpenByOwnedCardId and passes it on
		/// to SetOwnedCardId.
		/// </summary>
		private static IEnumerator InitCardDetailUIByOwnedCardId(CardDetailUI ui, long cardId, bool canLock)
		{
			ui.gameObject.SetActive(true);
			ui.Canvas.enabled = false;
			yield return null; /* Skip frame: Resets the screen size, etc. */

			ui.cardDetailRoot.SetOwnedCardId(cardId, canLock);
			ui.Canvas.enabled = true;
		}

		public static void OpenByOwnedCardInfo(OwnedCardInfo ownedCardInfo, Scene scene, bool canLock = true)
		{
			var ui = CanvasStack.GetInstance(scene).OpenCanvasByDirName<CardDetailUI>(
				"Card/UI/"
			);
			CoroutineRunner.Instance.SafeStartCoroutine(
				InitCardDetailUIByOwnedCardInfo(ui, ownedCardInfo, canLock),
				null
			);
		}

		private static IEnumerator InitCardDetailUIByOwnedCardInfo(CardDetailUI ui, OwnedCardInfo ownedCardInfo, bool canLock)
		{
			ui.gameObject.SetActive(true);
			ui.Canvas.enabled = false;
			yield return null; /* Skip frame: Resets the screen size, etc. */

			ui.cardDetailRoot.SetOwnedCardInfo(ownedCardInfo, canLock);
			ui.Canvas.enabled = true;
		}

		/// <summary>
		/// Returns Canvas.enabled, so during the hidden setup frame this reports false.
		/// </summary>
		public override bool OnSystemBack()
		{
			return Canvas.enabled;
		}

		public override bool Has3dObject => true;
		public override bool IsModal => true;
	}
}
