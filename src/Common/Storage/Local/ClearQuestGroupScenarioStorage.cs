/*
 * Holds one record per quest group for whether its clear notice was given. The constructors call
 * SetDefault, then key the record by groupId. The parameterless constructor leaves id at the
 * undefined -1, so such a record needs an id before it is saved.
 */
namespace Belretec.Common.Storage.Local {
	/// <Summary>
	///クエストグループクリア情報を保存する
	/// </Summary>
	public class ClearQuestGroupScenarioData : BaseLocalData {

		/// <summary>
		/// サーバークエストグループID
		/// </summary>
		public long groupId;

		/// <summary>
		/// 既読フラグ
		/// </summary>
		public bool isNotified;

		public ClearQuestGroupScenarioData () {
			this.SetDefault ();
		}

      public ClearQuestGroupScenarioData (long groupId) {
			this.SetDefault ();
			this.id = groupId;
	      this.groupId = groupId;
	      this.isNotified = false;
      }

		public ClearQuestGroupScenarioData (long groupId, bool isNotified) {
			this.SetDefault ();
			id = groupId;
			this.groupId = groupId;
			this.isNotified = isNotified;
		}
	}

	/// <summary>
	/// グループクリア情報（ローカル情報）
	/// </summary>
	public class ClearQuestGroupScenarioStorage : BaseLocalStorage<ClearQuestGroupScenarioStorage, ClearQuestGroupScenarioData> { }
}
