/*
 * Holds one record per map for whether its scenario-clear notice was given. After SetDefault, the
 * constructors copy mapId into id, so the storage finds each map's record by its map id.
 */
namespace Belretec.Common.Storage.Local {
	/// <Summary>
	///マップシナリオクリア情報を保存する
	/// </Summary>
	public class ClearQuestMapScenarioData : BaseLocalData {

		public long mapId;

		public bool isNotified;

		public ClearQuestMapScenarioData () {
			SetDefault ();
		}
      public ClearQuestMapScenarioData (long mapId) {
			SetDefault ();
			id = mapId;
	      this.mapId = mapId;
         isNotified = false;
      }

		public ClearQuestMapScenarioData (long mapId, bool isNotified) {
			SetDefault ();

			id = mapId;
			this.mapId = mapId;
			this.isNotified = isNotified;
        }
	}

	public class ClearQuestMapScenarioStorage : BaseLocalStorage<ClearQuestMapScenarioStorage, ClearQuestMapScenarioData> { }
}
