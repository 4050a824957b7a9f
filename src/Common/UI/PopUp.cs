/*
 * Provides a modal message dialog built from the shared UI prefab. OpenDialog fetches the screen
 * through ShowCommonModalScreen, which already calls Init, so the Window exists before the
 * parameter overload uses it. OpenDialog then sets the message, the OK button and the close
 * action, and calls Show. The SafeOpenDialog overloads defer the same work until the end of the
 * frame and return nothing. The window's close callback and the system back button both go through
 * the stored onClose.
 */
using System;
using Belretec;
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.Input;
using Belretec.Common.UI.UICanvas;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using AssetFileLoaders;

namespace Belretec.Common.UI {
	/// <summary>
	/// OpenDialog always applies windowSize to the base sizeDelta, so the default (0,0) is passed
	/// on unchanged; the close button is shown unless disabled.
	/// </summary>
	public class PopUpParameter {
		public string message;
		public Action onOk;
		public Vector2 windowSize;
		public bool isShowCloseButton = true;

		public PopUpParameter(string message) {
			this.message = message;
		}
	}

	public class PopUp : PopUpScreen {
		[SerializeField]
		protected Text messageText;

		[SerializeField]
		protected ButtonEventTrigger okButton;

		[SerializeField]
		protected RectTransform baseParent;
		[SerializeField]
		protected RectTransform windowParent;

		/// <summary>
		/// Set by SetCloseButton; the window lambda reads it when the callback fires, so a later
		/// SetCloseButton call still takes effect.
		/// </summary>
		Action onClose;

		Window window;

		protected Action onDestroyOk;

		public static void SafeOpenDialog(PopUpParameter parameter, Scene scene) {
			CoroutineRunner.Instance.SafeDoAfterEndOfFrame (
				() => {
					OpenDialog(parameter, scene);
				}
			);
		}

		public static void SafeOpenDialog(string message, Scene scene, Action onOK = null) {
			CoroutineRunner.Instance.SafeDoAfterEndOfFrame (
				() => {
					OpenDialog (message, scene, onOK);
				}
			);
		}

		public static PopUp OpenDialog(PopUpParameter parameter, Scene scene) {
			PopUp dialog = OpenDialog (parameter.message, scene, parameter.onOk);

			// Null when the scene is invalid or unloaded, or when it has no canvas stack.
			if(dialog == null) return null;

 			// SetCloseButton returns this same instance, so popUp and dialog are the same object.
 			PopUp popUp = dialog.SetCloseButton(parameter.onOk);
			popUp.SetWindowSize(parameter.windowSize.x, parameter.windowSize.y);
 			popUp.window.ShowCloseButton(parameter.isShowCloseButton);

			return popUp;
		}

		public static PopUp OpenDialog(string message, Scene scene, Action onOK = null) {
			PopUp popUp = ShowCommonModalScreen<PopUp>(scene);

			if(popUp == null) {
				return null;
			}

			popUp.MessageDialog(message, onOK).SetCloseButton(onOK);

			popUp.Show(null);

			return popUp;
		}

		public override void Init() {
			base.Init();

			window = WindowInstantiater.CreateWindow(windowParent, () => { onClose.SafeCall(); }, "確認");
		}

		public override bool IsPrefab {
			get {
				return true;
			}
		}

		public PopUp MessageDialog(string message, Action ok) {
			PopUp popUp = SetCloseButton(ok);

			return popUp.SetMessage(message).SetOkButton(ok);
		}

		/// <summary>
		/// Calls the optional callback that subclasses can set, whenever the object is destroyed.
		/// </summary>
		protected void OnDestroy() {
			if(onDestroyOk != null) {
				onDestroyOk();
			}
		}

		public PopUp SetMessage(string message) {
			messageText.text = message;

			return this;
		}

		public PopUp SetFontSize(int size) {
			messageText.fontSize = size;

			return this;
		}

		public PopUp SetMessageColor(Color color) {
			messageText.color = color;

			return this;
		}

		public PopUp SetMessagePosition(Vector3 position) {
			messageText.transform.localPosition = position;

			return this;
		}

		/// <summary>
		/// Adds an offset to the current local position, e.g. (5,5,0) plus (0,10,0) gives (5,15,0).
		/// </summary>
		public PopUp MoveMessagePosition(Vector3 diff) {
		    Vector3 position = messageText.transform.localPosition + diff;

			return SetMessagePosition(position);
		}

		public PopUp SetWindowSize(float width, float height) {
			baseParent.sizeDelta = new Vector2 (width, height);

			return this;
		}

		public PopUp SetOkButton(Action ok) {
			okButton.gameObject.SetActive(true);
			// Clearing first stops repeated calls from stacking several handlers on one click.
			okButton.onClick.RemoveAllListeners();
			okButton.onClick.AddListener(() => {
				Hide(ok);
			});

			return this;
		}

		public PopUp SetCloseButton(Action close) {
			onClose = () => {
				Hide(close);
			};

			return this;
		}

		/// <summary>
		/// The back button hides the dialog with the stored close action and, like the base class,
		/// returns false.
		/// </summary>
		public override bool OnSystemBackWhenOpening() {
			Hide(onClose);

			return false;
		}
	}
}
