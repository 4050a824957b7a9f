namespace Belretec.Common.Storage
{
	/// <summary>
	/// NGワードストレージデータ
	/// </summary>
	public class NGWordData : BaseStorageData
	{
		/// <summary>
		/// NGワード
		/// </summary>
		public string word;
	}

	/// <summary>
	/// NGワードストレージ
	/// </summary>
	public class NGWordStorage : BaseStorage<NGWordStorage, NGWordData>
	{
	}
}
