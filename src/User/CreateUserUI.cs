/*
 * Modal canvas where the player enters a user name. Open places it on a scene's CanvasStack, and
 * IsNeedCreateUser decides whether it is needed. The caller registers callbacks with
 * SetCreateUserCallback and yields on Begin. OK runs OnClickOK, then CreateUser and Validate: a
 * valid name plays the Accepted animation, advances the tutorial state and passes the name to the
 * success callback, while an invalid one shows the error and fires the failure callback.
 * isProcessing blocks repeat clicks, and Reset must run before the canvas is reused.
 */
using System;
using System.Collections;
using Belretec.Common;
using Belretec.Common.Storage.Local;
using Belretec.Common.UI.UICanvas;
using Belretec.Network;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Belretec.User
{
	public class CreateUserUI : Belretec.Common.UI.UICanvas.UICanvasBehaviour
	{
		static readonly string PrefabPath = "Prefabs/User/CreateUserUI";
		private static readonly string AcceptedAnimName = "Accepted";

		[SerializeField] private Button buttonOK;
		[SerializeField] private Text userNameText;
		[SerializeField] private Text messageText;
		[SerializeField] private InputField inputField;
		[SerializeField] private AnimatorHelper animator;

		private bool isCompleted;
		private bool isProcessing;
		private System.Action<string> successCallback = GlobalEvent<string>.EmptyEvent;
		private System.Action failedCallback = GlobalEvent.EmptyEvent;

		public Text errorMessage;

		public override bool IsModal => true;

		void Start ()
		{
			// Clearing first leaves OnClickOK as the only click handler.
			buttonOK.onClick.RemoveAllListeners();
			buttonOK.onClick.AddListener(OnClickOK);
			
			// Formats the text's own template in place with 3, 20, 2 (ceiling of 1.5) and 10
			// (floor of 10) as {0} to {3}.
			messageText.text = string.Format(messageText.text,
				3,
				20,
				Mathf.CeilToInt(1.5f),
				Mathf.FloorToInt(10f));
			
			UserUtility.SetInputValidation(inputField);
		}

		public static bool IsNeedCreateUser()
		{
			var loginData = NetworkMaster.Instance.LoginData;

			// True when there is no login data, no access token, or a blank user name; any one of
			// these is enough.
			return loginData == null || !loginData.ExistAccessToken || loginData.UserName.IsNullOrWhiteSpace();
		}

		public static CreateUserUI Open(Scene scene)
		{
			return CanvasStack.GetInstance(scene).OpenCanvasByFullPath<CreateUserUI>(PrefabPath);
		}

		void EnableButton(bool enable)
		{
			buttonOK.interactable = enable;
			inputField.interactable = enable;
		}

		public IEnumerator Begin()
		{
			gameObject.SetActive(true);

			// Only OnAccepted's final step sets isCompleted, so this loop waits one frame at a
			// time until an accepted name has finished its animation.
			while (!isCompleted)
			{
				// processing
				yield return null;
			}

			gameObject.SetActive(false);
		}

		public void OnClickOK()
		{
			if (isProcessing)
			{
				return;
			}

			isProcessing = true;

			isProcessing = true;
			EnableButton(false);

			CreateUser();
		}

		public void CreateUser()
		{
			// On failure the controls are unlocked again so the player can retry.
			if (!Validate())
			{
				isProcessing = false;
				EnableButton(true);
				
				failedCallback.SafeCall();
				return;
			}
			
			// The name is read now and carried into the success callback, so later edits to the
			// text do not change it.
			OnAccepted(userNameText.text);
		}

		protected void OnAccepted(string userName)
		{
			var seq = new AnimationBlockLibrary.SequentialAnimationCollection();
			seq.Add(animator.PlayAnimationWithTrigger(AcceptedAnimName));
			seq.Add(this.WaitForSeconds(0.5f));
			// Runs after the animation and the half-second wait; buttons stay disabled after
			// success until Reset.
			seq.Execute(() =>
			{
				isCompleted = true;
				isProcessing = false;
				
				BaseLocalStorage<TutorialStatusStorage, TutorialStatusData>.Instance
					.UpdateState(Tutorial.TutorialState.TutorialAwaking);
				
				successCallback.SafeCall(userName);
			});
		}

		public bool Validate()
		{
			string causeMessage;
			if (UserUtility.ValidateUserName(userNameText.text, out causeMessage))
			{
				HideError();
				return true;
			}
			
			ShowError(causeMessage);
			return false;
		}

		private void ShowError(string message)
		{
			errorMessage.text = message;
			errorMessage.gameObject.SetActive(true);
		}

		private void HideError()
		{
			errorMessage.gameObject.SetActive(false);
		}

		public void Reset()
		{
			isCompleted = false;
			isProcessing = false;
			EnableButton(true);
		}

		public void SetCreateUserCallback(System.Action<string> success, System.Action failed = null)
		{
			// Null arguments become empty events, so the callback fields never hold null.
			successCallback = success ?? GlobalEvent<string>.EmptyEvent;
			failedCallback = failed ?? GlobalEvent.EmptyEvent;
		}

		public override bool OnSystemBack()
		{
			return false;
		}
	}
}
