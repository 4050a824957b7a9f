/*
 * Holds one record per quest area for whether its new-unlock notice was given. The constructors
 * call SetDefault, then use areaId as the table id. The parameterless constructor leaves the id at
 * the undefined -1.
 */
namespace Belretec.Common.Storage.Local {
	/// <Summary>
	/// 新規解放クエストエリア情報を保存する
	/// </Summary>
	public class NewOpenQuestAreaData : BaseLocalData {

		/// <summary>
		/// サーバークエストエリアID
		/// </summary>
		public long areaId;

		/// <summary>
		/// 新規解放したかどうか
		/// </summary>
		public bool isNotified;

		public NewOpenQuestAreaData () {
			this.SetDefault ();
		}

      public NewOpenQuestAreaData (long areaId) {
			this.SetDefault ();
	      this.id = areaId;
	      this.areaId = areaId;
	      this.isNotified = false;
      }

		public NewOpenQuestAreaData (long areaId, bool isNotified) {
			this.SetDefault ();
			this.id = areaId;
			this.areaId = areaId;
			this.isNotified = isNotified;
		}
	}

	/// <summary>
	/// 新規解放クエストエリア情報（ローカル情報）
	/// </summary>
	public class NewOpenQuestAreaStorage : BaseLocalStorage<NewOpenQuestAreaStorage, NewOpenQuestAreaData> { }
}
