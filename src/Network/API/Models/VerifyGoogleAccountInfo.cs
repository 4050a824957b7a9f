/*
 * Data model that pairs a user id with a Google account id and mail address. It offers an empty
 * constructor and a full one, and ToString prints all three fields.
 */
using Belretec.Network;
using UnityEngine;

namespace Belretec.Network.API.Models
{
    [InfoType("VerifyGoogleAccountInfo")]
    public class VerifyGoogleAccountInfo : InfoBase
	{
		#region フィールド
		public long   userId;
		public string googleId;
        public string mailAddress;
		#endregion
		
		#region 初期化

		public VerifyGoogleAccountInfo()
		{

		}
		public VerifyGoogleAccountInfo(long userId, string googleId, string mailAddress)
		{
			this.userId  = userId;
			this.googleId = googleId;
            this.mailAddress = mailAddress;
		}

		/// <summary>
		/// Prints the mail address in full, so this text ends up wherever the object is logged.
		/// </summary>
		public override string ToString()
		{
			return $"VerifyGoogleAccountInfo ( userId: {userId}, googleId: {googleId}, mailAddress: {mailAddress})";
		}

		#endregion
		
	}

}
