/*
 * Holds one record per quest group for whether its new-unlock notice was given. The constructors
 * call SetDefault, then store groupId as both the table id and groupId. The parameterless
 * constructor leaves id at -1, which IsValidId rejects.
 */
namespace Belretec.Common.Storage.Local {
	/// <Summary>
	///新規解放クエストグループ情報を保存する
	/// </Summary>
	public class NewOpenQuestGroupData : BaseLocalData {
		/// <summary>
		/// サーバークエストグループID
		/// </summary>
		public long groupId;

		/// <summary>
		/// 新規解放したかどうか
		/// </summary>
		public bool isNotified;

		public NewOpenQuestGroupData () {
			this.SetDefault ();
		}

      public NewOpenQuestGroupData (long groupId) {
			this.SetDefault ();
	      this.id = groupId;
	      this.groupId = groupId;
	      this.isNotified = false;
      }

		public NewOpenQuestGroupData (long groupId, bool isNotified) {
			this.SetDefault ();
			this.id = groupId;
			this.groupId = groupId;
			this.isNotified = isNotified;
		}
	}

	/// <summary>
	/// 新規解放クエストグループ情報（ローカル情報）
	/// </summary>
	public class NewOpenQuestGroupStorage : BaseLocalStorage<NewOpenQuestGroupStorage, NewOpenQuestGroupData> { }
}
