/*
 * Name entry that submits a new name to the server through the UserManager and blocks a Begin
 * coroutine until the server accepts it. Awake marks the step done when the login data already has
 * a token and a name, so Begin then ends at once. ModifyName checks the text with the text
 * validator, locks the button, and on failure shows a dialog; the lock is lifted only when that
 * dialog closes. The creating flag stops a second request while one is in flight.
 */
using System.Collections;
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Network;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.User
{
	public class ModifyNameUI : MonoBehaviour
	{

		[SerializeField] private Button buttonOK;
		[SerializeField] private Text userNameText;

		private bool isCompleted;
		private bool creating;

		public Text errorMessage;

		private void Awake()
		{
			LoginData loginData = NetworkMaster.Instance.LoginData;
			// All three conditions must hold for the step to be skipped, the reverse of
			// CreateUserUI.IsNeedCreateUser.
			if (loginData != null && loginData.ExistAccessToken && !loginData.UserName.IsNullOrWhiteSpace())
			{
				Debug.Log("Modify name skiped.");
				isCompleted = true;
			}
		}
		
		void EnableButton(bool enable)
		{
			buttonOK.interactable = enable;
		}

		public IEnumerator Begin()
		{
			gameObject.SetActive(true);

			while (!isCompleted)
			{
				// processing
				yield return null;
			}

			gameObject.SetActive(false);
		}

		public void ModifyName()
		{
			if (creating)
			{
				return;
			}

			if (!Validate())
			{
				return;
			}

			creating = true;
			EnableButton(false);

			StartCoroutine(NetworkMaster.Instance.UserManager.ModifyNameEnumerator(userNameText.text, (r) =>
			{
				// A null response, an error, or an empty result all count as failure.
				if (r != null && !r.HasError && r.Result != null)
				{
					Debug.Log("Modify name:" + r.Result.userInfo.userName);
					
					isCompleted = true;
				}
				else
				{
					Debug.Log("Modify name failed:" + userNameText.text);
					
					PopUp.SafeOpenDialog("その名前は使えません。", gameObject.scene, () =>
					{
						creating = false;
						EnableButton(true);
					});
				}
			}));
		}

		public bool Validate()
		{
			var validator = TextValidator.Instance;
			var validationList = new List<TextValidator.Validation>();

			// The name must pass both the pictograph check and the empty check.
			validationList.Add(validator.PictgraphValidation());
			validationList.Add(validator.EmptyValidation());

			if (validator.Validate(userNameText.text, validationList))
			{
				ShowError(false);
				return true;
			}
		
			ShowError(true);
			return false;
		}

		private void ShowError(bool isShow)
		{
			errorMessage.gameObject.SetActive(isShow);
		}

		public void Reset()
		{
			isCompleted = false;
			creating = false;
		}
	}
}
