/*
 * Wraps a UserCall bound to one client and exposes each user endpoint as a Future, plus
 * make*RequestInfo methods that return a request object from UserCall without sending it. The
 * Enumerator methods add a completion handler to those futures. On success they write the returned
 * user info into the local cache, and the caller's callback runs afterwards whether or not the
 * request succeeded. ModifyNameEnumerator also copies the new name into the LoginData of the
 * NetworkMaster singleton, so the stored login reflects the change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Elrezo.Concurrent;
using Belretec.Common.Cache;
using Belretec.Common.Storage.Local;
using Belretec.Network.API;
using Belretec.Network.API.Calls;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Network.API.Models.Requests;
namespace Belretec.Network
{
	public class UserManager
	{
		/// <summary>
		/// Every call made through this manager uses this client. NetworkMaster builds managers
		/// lazily, so it is whatever client existed at that moment.
		/// </summary>
		private BelretecClient client;
		private UserCall userCall;

		public UserManager(BelretecClient client)
		{
			this.client = client;
			this.userCall = new UserCall(this.client);
		}

		public Future<UserResponseInfo> UserInfo()
		{
			// Each Future method builds its request through userCall, starts it with Call and
			// returns the future unchanged; none of these paths updates a cache.
			Future<UserResponseInfo> result = this.userCall.User().Call();
			return result;
		}
		
		public UserRequestInfo makeUserRequestInfo()
		{
			return this.userCall.makeUserRequestInfo();
		}
		
		public Future<GetUserResponseInfo> UserInfo(long id)
		{
			// This overload fetches the user with the given id and returns GetUserResponseInfo
			// rather than the UserResponseInfo of the parameterless overload.
			Future<GetUserResponseInfo> result = this.userCall.GetUser(id).Call();
			return result;
		}
		
		public GetUserRequestInfo makeGetUserRequestInfo(long id)
		{
			return this.userCall.makeGetUserRequestInfo(id);
		}
		
		public Future<UserStatusResponseInfo> UserStatus()
		{
			Future<UserStatusResponseInfo> result = this.userCall.UserStatus().Call();
			return result;
		}
		
		public UserStatusRequestInfo makeUserStatusRequestInfo()
		{
			return this.userCall.makeUserStatusRequestInfo();
		}

		public Future<LoginResponseInfo> Login()
		{
			Future<LoginResponseInfo> result = this.userCall.Login().Call();
			return result;
		}

		public Future<LoginGoogleAccountResponseInfo> LoginGoogleAccount(string idToken)
		{
			Future<LoginGoogleAccountResponseInfo> result = this.userCall.LoginGoogleAccount(idToken).Call();
			return result;
		}
		
		public Future<LinkedGoogleAccountResponseInfo> LinkedGoogleAccount()
		{
			Future<LinkedGoogleAccountResponseInfo> result = this.userCall.LinkedGoogleAccount().Call();
			return result;
		}

		public LinkedGoogleAccountRequestInfo makeLinkedGoogleAccountRequestInfo()
		{
			return this.userCall.makeLinkedGoogleAccountRequestInfo();
		}
		public Future<VerifyGoogleAccountResponseInfo> VerifyGoogleAccount(string idToken, bool force)
		{
			Future<VerifyGoogleAccountResponseInfo> result = this.userCall.VerifyGoogleAccount(idToken, force).Call();
			return result;
		}

		public Future<ModifyNameResponseInfo> ModifyName(ModifyNameInfo modifyNameInfo)
		{
			Future<ModifyNameResponseInfo> result = this.userCall.ModifyName(modifyNameInfo).Call();
			return result;
		}
		
		public Future<ModifyCommentResponseInfo> ModifyComment(string comment)
		{
			Future<ModifyCommentResponseInfo> result = this.userCall.ModifyComment(comment).Call();
			return result;
		}

		public Future<UpdateTokenResponseInfo> UpdateToken(DeviceTokenInfo info)
		{
			Future<UpdateTokenResponseInfo> result = this.userCall.UpdateToken(info).Call();
			return result;
		}
		
		public Future<GetSettingResponseInfo> GetSetting()
		{
			Future<GetSettingResponseInfo> result = this.userCall.GetSetting().Call();
			return result;
		}
		
		public GetSettingRequestInfo makeGetSettingRequestInfo()
		{
			return this.userCall.makeGetSettingRequestInfo();
		}
		
		public Future<UpdateSettingResponseInfo> UpdateSetting(SettingInfo setting)
		{
			Future<UpdateSettingResponseInfo> result = this.userCall.UpdateSetting(setting).Call();
			return result;
		}
		
		public Future<ModifyFlauntDeckNameResponseInfo> ModifyFlauntDeckName(string name)
		{
			Future<ModifyFlauntDeckNameResponseInfo> result = this.userCall.ModifyFlauntDeckName(name).Call();
			return result;
		}

		public Future<AddExtendMaxOwnedCardResponseInfo> AddExtendMaxOwnedCard()
		{
			// Logged at error level on every call because this path leaves the cache unchanged.
			// AddExtendMaxOwnedCardEnumerator sends the same request and does update the cache.
			UnityEngine.Debug.LogError("this function will not update cache! use AddExtendMaxOwnedCardEnumerator");
			Future<AddExtendMaxOwnedCardResponseInfo> result = this.userCall.AddExtendMaxOwnedCard().Call();
			return result;
		}

		public Future<CheckReceivedLoginBonusResponseInfo> CheckReceivedLoginBonus()
		{
			Future<CheckReceivedLoginBonusResponseInfo> result = this.userCall.CheckReceivedLoginBonus().Call();
			return result;
		}
		
		public CheckReceivedLoginBonusRequestInfo makeCheckReceivedLoginBonusRequestInfo()
		{
			return this.userCall.makeCheckReceivedLoginBonusRequestInfo();
		}
		
		public Future<ReceiveLoginBonusResponseInfo> ReceiveLoginBonus()
		{
			Future<ReceiveLoginBonusResponseInfo> result = this.userCall.ReceiveLoginBonus().Call();
			return result;
		}

		public IEnumerator ModifyNameEnumerator(string newName, Action<Result<ModifyNameResponseInfo>> onComplete) 
		{
			ModifyNameInfo modifyNameInfo = new ModifyNameInfo(newName);
			return ModifyName(modifyNameInfo)
				.CoComplete( (Result<ModifyNameResponseInfo> result) =>
				             {
				// The cache and the login name are touched only on success. onComplete receives
				// the full result either way, so the caller has to check Success itself.
				if(result.Success) 
				{
					// The response's cache-update method is applied to the user info the server
					// returned, so cached user data shows the new name before the callback runs.
					result.Result.UpdateUserInfoCache(result.Result.userInfo);
					var loginData = Belretec.Network.NetworkMaster.Instance.LoginData;
					loginData.SetUserName(result.Result.userInfo.userName);
				}
				onComplete.SafeCall(result);
			});
		}

		public IEnumerator ModifyCommentEnumerator(string comment, Action<Result<ModifyCommentResponseInfo>> onComplete) 
		{
			return ModifyComment(comment)
				.CoComplete( (Result<ModifyCommentResponseInfo> result) =>
				        {
							if(result.Success) 
							{
								// Same success-only cache update as the name path, but the login
								// data is left alone because only the comment changed.
								result.Result.UpdateUserInfoCache(result.Result.userInfo);
							}
							onComplete.SafeCall(result);
						});
		}
		
		public IEnumerator ModifyFlauntNameEnumerator(string newFlauntName, Action<Result<ModifyFlauntDeckNameResponseInfo>> onComplete) 
		{
			return ModifyFlauntDeckName(newFlauntName)
				.CoComplete( (Result<ModifyFlauntDeckNameResponseInfo> result) => 
				        {
							if(result.Success) 
							{
								// Unlike the name and comment paths, this wraps the returned user
								// info in a new UserResponseInfo and sets it on UserInfoCache
								// directly.
								UserInfoCache.Instance.Set(new UserResponseInfo(result.Result.userInfo));
							}
							onComplete.SafeCall(result);
						});	
		}

		public IEnumerator AddExtendMaxOwnedCardEnumerator(Action<Result<AddExtendMaxOwnedCardResponseInfo>> callback)
		{
			// Calls userCall directly rather than AddExtendMaxOwnedCard, so that method's error
			// log is not written on this path.
			Future<AddExtendMaxOwnedCardResponseInfo> future = this.userCall.AddExtendMaxOwnedCard().Call();
			return future.CoComplete(result =>
			{
				if(result.Success == true)
				{
					// The response updates its cached data before the callback runs, so the
					// callback reads the refreshed values.
					result.Result.UpdateCache();
				}
				callback.SafeCall(result);
			}
			);
		}
	}
}
