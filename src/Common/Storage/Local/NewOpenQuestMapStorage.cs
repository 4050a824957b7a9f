/*
 * Holds one record per quest map for whether its new-unlock notice was given. The constructors
 * reset through SetDefault, then key the record by mapId, so each map has at most one row.
 */
namespace Belretec.Common.Storage.Local {
	/// <Summary>
	///新規解放クエストマップ情報を保存する
	/// </Summary>
	public class NewOpenQuestMapData : BaseLocalData {
		public long mapId;

		public bool isNotified;

		public NewOpenQuestMapData () {
			this.SetDefault ();
		}

      public NewOpenQuestMapData (long mapId) {
			this.SetDefault ();
	      this.id = mapId;
	      this.mapId = mapId;
	      this.isNotified = false;
      }

		public NewOpenQuestMapData (long mapId, bool isNotified) {
			this.SetDefault ();
			this.id = mapId;
			this.mapId = mapId;
			this.isNotified = isNotified;
		}
	}

	/// <summary>
	/// 新規解放クエストマップ情報（ローカル情報）
	/// </summary>
	public class NewOpenQuestMapStorage : BaseLocalStorage<NewOpenQuestMapStorage, NewOpenQuestMapData> { }
}
