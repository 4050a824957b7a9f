namespace Belretec.Common.Storage
{

	/// <summary>
	/// ログインボーナスのアイテム報酬情報ストレージデータ
	/// </summary>
	public class LoginBonusItemData : BaseStorageData
	{
		/// <summary>
		/// ログインボーナスID
		/// </summary>
		public long loginBonusId;
		/// <summary>
		/// アイテム種別
		/// </summary>
		public int itemType;
	}

	/// <summary>
	/// ログインボーナスのアイテム報酬情報
	/// </summary>
	public class LoginBonusItemStorage : BaseStorage<LoginBonusItemStorage, LoginBonusItemData>
	{
		/// <summary>
		/// ログインボーナスIDからアイテム報酬情報を取得
		/// </summary>
		/// <param name="loginBonusId">ログインボーナスID</param>
		/// <returns>アイテム報酬情報</returns>
		public Elrezo.Option<LoginBonusItemData> GetDataByLoginBonusId(long loginBonusId)
		{
			// LoadAll fills dataList first. Gives an empty Option when no row matches, otherwise
			// the first match.
			LoadAll();
			return dataList.FirstOpt(data => data.loginBonusId == loginBonusId);
		}
	}
}
