/*
 * Opens the composition confirmation popup as a modal canvas and passes on the player's choice.
 * Open puts the prefab on the scene's canvas stack, and Init fills the inner popup root, then
 * plays the show animation. The root's OK or Cancel hides the popup, and only OK then calls onOk.
 * A click outside the popup while it opens hides it without calling onOk.
 */
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.UICanvas;
using Belretec.Network.API.Models;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Card.UI.Composition
{
	public class CompositionPopupUI : AnimationUICanvasBehaviour
	{
		[SerializeField]
		CompositionPopupRoot compositionRoot;

		public override bool IsModal
		{
			get
			{
				return true;
			}
		}

		public override CanvasStackMode Mode
		{
			get
			{
				return CanvasStackMode.CameraMode;
			}
		}

		public static void Open(OwnedCardInfo target, List<OwnedCardInfo> consumes, int maxMaterials, GameObject prefab, Scene scene, Action onOk)
		{
			var compositionPopupUI = CanvasStack.GetInstance(scene).OpenCanvasPrefab<CompositionPopupUI>(prefab);
			if (compositionPopupUI.compositionRoot == null)
			{
				Debug.LogError("cannot find composition popup root");
				return;
			}
			compositionPopupUI.Init(target, consumes, maxMaterials, onOk);
		}

		public void Init(OwnedCardInfo target, List<OwnedCardInfo> consumes, int maxMaterials, Action onOk)
		{
			compositionRoot.Init(target, consumes, maxMaterials, (isOK) =>
			{
				// onOk runs only after the hide animation ends, and only for OK, so the composition
				// cannot start while the popup is still on screen.
				Hide(() =>
				{
					if (isOK)
					{
						onOk.SafeCall();
					}
				});
			});
			// Show comes after the root is filled, so the popup appears with its cards already
			// built.
			Show();
		}

		public override void OnModalClickWhenOpening()
		{
			Hide();
		}
	}
}
