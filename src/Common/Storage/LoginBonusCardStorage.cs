namespace Belretec.Common.Storage
{
	/// <summary>
	/// ログインボーナスのカード報酬storageデータ
	/// </summary>
	public class LoginBonusCardData : BaseStorageData
	{
		/// <summary>
		/// ログインボーナスID
		/// </summary>
		public long loginBonusId;
		/// <summary>
		/// カードID
		/// </summary>
		public long cardId;
		/// <summary>
		/// カードの経験値
		/// </summary>
		public int exp;
		/// <summary>
		/// カードのレアリティ
		/// </summary>
		public int rarityPoint;
	}

	/// <summary>
	/// ログインボーナスのカード報酬Storageデータ
	/// </summary>
	public class LoginBonusCardStorage : BaseStorage<LoginBonusCardStorage, LoginBonusCardData>
	{
		/// <summary>
		/// ログインボーナスIDからカード報酬情報を取得
		/// </summary>
		/// <param name="loginBonusId">ログインボーナスID</param>
		/// <returns>カード報酬情報</returns>
		public Elrezo.Option<LoginBonusCardData> GetDataByLoginBonusId(long loginBonusId)
		{
			// LoadAll fills dataList before it is read. The result is empty when no row has this
			// ID, and the first row wins on duplicates.
			LoadAll();
			return dataList.FirstOpt(data => data.loginBonusId == loginBonusId);
		}
	}
}
