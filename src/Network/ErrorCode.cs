namespace Belretec.Network
{
	/// <summary>
	/// The resultCode of an API response. Success is the code of every answer that carries an
	/// entry; the others come with a 400 status or an error entry. The negative codes never come
	/// from the server: the client raises them itself. Texts are looked up as "Error.{code}".
	/// </summary>
	public enum ErrorCode
	{
		// 通信の結果（クライアント側で発生）
		AssetDownloadError = -4,
		DifferentResourceVersion = -3,
		TimeOut = -2,
		NetworkError = -1,

		Success = 1,

		// バージョン
		UnacceptableVersion = 54,

		// 対戦
		PairingRequestTimeOut = 60,
		OpponentParingAcceptTimeOut = 61,
		BattleSessionTimeout = 62,

		// 課金
		AlreadyVerifiedReceiptData = 70,
		WrongReceiptData = 71,

		// Google アカウント
		InvalidGoogleIdToken = 80,
		GoogleLinkNotFound = 81,
		NotLinkToGoogle = 82,
		AlreadyLinkedAnotherGid = 83,
		AlreadyLinkedAnotherAid = 84,
		AlreadyLinkedAnotherGidAndAid = 85,
	}
}
