/*
 * Creates the server account from the locally stored tutorial status data. CreateAccount first
 * validates the stored name, and on failure shows a dialog and calls onFailed right away. It then
 * sends the user and tutorial progress to NetworkMaster, waits on the returned future in a
 * coroutine on this object, and on success logs and sends a value through FoxPlugin before calling
 * onSuccess. On failure an error dialog opens, and onFailed runs only after it closes.
 */
using System;
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Storage.Local;
using Belretec.Common.UI;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo.Concurrent;
using UnityEngine;

namespace Belretec.User
{
	/// <summary>
	///  ユーザの作成をやる
	/// </summary>
	public class UserConductor : Title.TitleSingletonMonoBehaviour<UserConductor>, IAutoCreate
	{
		public void SignUp(System.Action onSuccess, System.Action onFailed = null)
		{
			CreateAccount(onSuccess, onFailed);
		}
		
		CreateUserInfo CreateUserInfo(TutorialStatusData data)
		{
			var info = new CreateUserInfo();
			info.userName = data.userName;
			info.firstCaptain = data.firstCaptain;
			return info;
		}
		
		TutorialProgressInfo CreateTutorialProgressInfo(TutorialStatusData data)
		{
			var info = new TutorialProgressInfo();
			info.identifier = data.identifier;
			info.progressCount = data.currentState;
			info.metaParams = new List<TutorialProgressMetaInfo>(); // no meta for now
			return info;
		}
		
		protected void CreateAccount(Action onSuccess, Action onFailed)
		{
			var data = TutorialStatusStorage.Instance.GetTutorialStatusData();

			// The name comes from storage, so it must have been saved there before sign-up.
			if (!Validate(data.userName))
			{
				onFailed.SafeCall();
				
				return;
			}

			var user = data.GetCreateUserInfo();
			var progress = data.GetTutorialProgressInfo();
			
			Future<TutorialFinishResponseInfo> future = NetworkMaster.Instance.CreateAccount(user, progress);

			// The coroutine runs on this component, so the object must stay active until the reply
			// arrives.
			StartCoroutine(future.CoComplete(delegate (Result<TutorialFinishResponseInfo> result)
			{
				if (result.Success)
				{
					Debug.Log("create new user");
					FoxPlugin.sendLtv(8472);
					
					onSuccess.SafeCall();
				}
				else
				{
					Debug.LogError("failed to create account");
					result.ErrorHandling(errorCode =>
					{
						CommonDialog.OpenErrorDialogL(errorCode, gameObject.scene, () => onFailed.SafeCall());
					});
				}
			}));
		}

		public bool Validate(string userName)
		{
			if (UserUtility.ValidateUserName(userName, out var message))
			{
				return true;
			}
			
			// The dialog opens here, so callers only need the returned flag.
			CommonDialog.OpenDialog(message, gameObject.scene);
			return false;
		}
	}
}
