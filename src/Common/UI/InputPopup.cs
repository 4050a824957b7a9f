/*
 * Shows a modal popup with a message, a text field and OK and cancel buttons, built from an
 * InputPopUpParameter. Open creates the screen through ShowCommonModalScreen and then Init fills
 * it: it creates a framed window and a paper backdrop under their parents, rebinds both buttons to
 * pass the field's current text and the popup to the callbacks, lets the caller adjust the field,
 * sets the texts and size, and shows it. The system back action is routed to the cancel button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Belretec.Common.UI.Input;
using UnityEngine.SceneManagement;

namespace Belretec.Common.UI
{
	/// <summary>
	/// Carries everything Init needs; onOk and onCancel receive the field's text at the moment of
	/// the press together with the popup, so they can act on it, for example through
	/// SetInteractable.
	/// </summary>
	public class InputPopUpParameter
	{
		public string title;
		public string message;
		public string inputDescription;

		public Vector2 windowSize;
		
		public Action<string, InputPopup> onOk;
		public Action<string, InputPopup> onCancel;

		public Action<InputField> inputCustomizer;

		public InputPopUpParameter(string title, string message, string inputDescription, Vector2 windowSize, Action<string, InputPopup> onOk, Action<string, InputPopup> onCancel, Action<InputField> inputCustomizer)
		{
			this.title = title;
			this.message = message;
			this.inputDescription = inputDescription;
			this.windowSize = windowSize;
			this.onOk = onOk;
			this.onCancel = onCancel;
			this.inputCustomizer = inputCustomizer;
		}
	}
	
	public class InputPopup : PopUpScreen
	{
		[SerializeField] protected Text messageText;
		[SerializeField] protected ButtonEventTrigger cancelButton;
		[SerializeField] protected ButtonEventTrigger okButton;
		[SerializeField] protected RectTransform baseParent;
		[SerializeField] protected RectTransform windowParent;
		[SerializeField] protected RectTransform paperParent;
		[SerializeField] protected Text inputDescriptionText;
		[SerializeField] protected InputField inputField;
		
		/// <summary>
		/// Applies to both buttons and the input field together.
		/// </summary>
		public void SetInteractable(bool interactable)
		{
			foreach (Selectable selectable in Selectables())
			{
				selectable.interactable = interactable;
			}
		}

		private IEnumerable<Selectable> Selectables()
		{
			yield return cancelButton;
			yield return okButton;
			yield return inputField;
		}

		public static void Open(InputPopUpParameter parameter, Scene scene)
		{
			var popup = ShowCommonModalScreen<InputPopup>(scene);
			popup.Init(parameter);
		}
		
		public void Init(InputPopUpParameter parameter)
		{
			var window = WindowInstantiater.CreateWindow(windowParent, parameter.title);
			window.ShowBottomBar(true);
			window.ShowCloseButton(false);
			window.ShowTitle(true);

			var paper = PaperWindowInstantiater.CreateWindow(paperParent);
			// Moved to first sibling so the paper is drawn behind the other children of its
			// parent.
			paper.SetAsFirstSibling();

			// Listeners are cleared before adding so that calling Init again on the same popup
			// does not stack handlers from an earlier parameter.
			this.okButton.onClick.RemoveAllListeners();
			this.cancelButton.onClick.RemoveAllListeners();

			this.okButton.onClick.AddListener(() => parameter.onOk.SafeCall(this.inputField.text, this));
			this.cancelButton.onClick.AddListener(() => parameter.onCancel.SafeCall(this.inputField.text, this));
			parameter.inputCustomizer.SafeCall(this.inputField);

			this.inputDescriptionText.text = parameter.inputDescription;
			this.messageText.text = parameter.message;

			// windowSize sets the size of the base container, not of the created window.
			this.baseParent.sizeDelta = parameter.windowSize;
			
			this.Show();
		}

		public override bool OnSystemBackWhenOpening()
		{
			// Back behaves as pressing cancel, so onCancel runs with the current text.
			cancelButton.onClick.Invoke();
			return false;
		}

		public override UICanvas.CanvasStackMode Mode
		{
			get { return UICanvas.CanvasStackMode.CameraMode; }
		}
	}	
}
