/*
 * A modal camera-mode canvas wraps the repatration confirmation popup. Open pushes the prefab onto
 * the scene's canvas stack and initialises it. Init wires the root's close callback so the canvas
 * hides first, and onOk runs only after hiding ends and only when the user confirmed.
 */
using Belretec.Card.UI;
using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using UICanvas = Belretec.Common.UI.UICanvas;
using Belretec.Common.UI.UICanvas;
using Belretec.Network;
using Belretec.Network.API.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Card.UI.Repatration
{
	public class RepatrationPopupUI : AnimationUICanvasBehaviour
	{
		[SerializeField]
		RepatrationPopupRoot repatrationRoot;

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

		public static void Open(List<OwnedCardInfo> cards, int maxMaterials, int expectedSellGold, GameObject prefab, Scene scene, Action onOk)
		{
			var repatrationPopupUI = CanvasStack.GetInstance(scene).OpenCanvasPrefab<RepatrationPopupUI>(prefab);
			// Without the root reference the method returns before Init, so Show is never called.
			if (repatrationPopupUI.repatrationRoot == null)
			{
				Debug.LogError("cannot find repatration popup root");
				return;
			}
			repatrationPopupUI.Init(cards, maxMaterials, expectedSellGold, onOk);
		}

		public void Init(List<OwnedCardInfo> cards, int maxMaterials, int expectedSellGold, Action onOk)
		{
			repatrationRoot.Init(
				selectingCards:	cards,
				maxMaterials:	maxMaterials,
				expectedSellGold:	expectedSellGold,
				onClose:	(isOK)=>
				{
					Hide(
						callback:	()=>
						{
							if (isOK)
							{
								onOk.SafeCall();
							}
						}
					);
				}
			);
			Show();
		}

		public override void OnModalClickWhenOpening()
		{
			// A click outside the modal hides it without calling onOk, just as cancel does.
			Hide();
		}
	}
}
