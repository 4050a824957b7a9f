namespace Belretec.Common.Storage
{

	/// <summary>
	/// ログインボーナスのタイル報酬storageデータ
	/// </summary>
	public class LoginBonusTileData : BaseStorageData
	{
		/// <summary>
		/// ログインボーナスID
		/// </summary>
		public long loginBonusId;
		/// <summary>
		/// タイル報酬
		/// </summary>
		public long tileId;
	}

	/// <summary>
	/// ログインボーナスのタイル報酬情報storageデータ
	/// </summary>
	public class LoginBonusTileStorage : BaseStorage<LoginBonusTileStorage, LoginBonusTileData>
	{
		/// <summary>
		/// ログインボーナスIDからタイル報酬情報を取得
		/// </summary>
		/// <param name="loginBonusId">ログインボーナスID</param>
		/// <returns>タイル報酬情報</returns>
		public Elrezo.Option<LoginBonusTileData> GetDataByLoginBonusId(long loginBonusId)
		{
			// LoadAll fills dataList first. Gives an empty Option when no row matches, otherwise
			// the first match.
			LoadAll();
			return dataList.FirstOpt(data => data.loginBonusId == loginBonusId);
		}
	}
}
