/*
 * Holds one user's credentials: numeric id, display name, consumer key and consumer secret. They
 * are filled field by field or copied from a create-user or tutorial-finish response.
 */
using Belretec.Network.API;
using Elrezo.Concurrent;
using Belretec.Network.API.Models;
using Belretec.Network.API.Calls;
using Belretec.Network.API.Models.Requests;
using Belretec.Network.API.Models.Responses;
using Elrezo.Http;
using UnityEngine;

namespace Belretec.Network {
	public class Account{
		public long id;
		public string userName;
		public string consumerKey;
		public string consumerSecret;
		
		public Account(){
		}
		public Account( long id, string userName, string consumerKey, string consumerSecret ){
			this.id = id;
			this.userName = userName;
			this.consumerKey = consumerKey;
			this.consumerSecret = consumerSecret;
		}
		/// <summary>
		/// Copies only id, key and secret; userName stays null until set separately, for example
		/// through LoginData.SetUserName.
		/// </summary>
		public Account( CreateUserResponseInfo createUserResponseInfo ){
			id = createUserResponseInfo.id;
			consumerKey = createUserResponseInfo.consumerKey;
			consumerSecret = createUserResponseInfo.consumerSecret;
		}
		public Account( TutorialFinishResponseInfo tutorialFinishResponseInfo ){
			id = tutorialFinishResponseInfo.id;
			consumerKey = tutorialFinishResponseInfo.consumerKey;
			consumerSecret = tutorialFinishResponseInfo.consumerSecret;
		}
		
		public override string ToString() {
			// String concatenation turns a null userName into empty text, so an account built from
			// a response prints "userName: ,".
			return "Account ( id: " + id + ", userName: " + userName + ", consumerKey: " + consumerKey + ", consumerSecret: " + consumerSecret + ")";
		}
	}
}
