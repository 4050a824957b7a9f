/*
 * Holds one record per area for whether its scenario-start notice was given. The constructors call
 * SetDefault, then use areaId as the table id, so lookups by area id hit the record directly.
 */
namespace Belretec.Common.Storage.Local {
	/// <Summary>
	///開始エリア情報を保存する。
	/// </Summary>
	public class StartQuestAreaScenarioData : BaseLocalData {

		public long areaId;

		public bool isNotified;

		public StartQuestAreaScenarioData () {
			SetDefault ();
		}

      public StartQuestAreaScenarioData (long areaId) {
			SetDefault ();
			id = areaId;
			this.areaId = areaId;
	      isNotified = false;
      }

		public StartQuestAreaScenarioData (long areaId, bool isNotified) {
			SetDefault ();
			id = areaId;
			this.areaId = areaId;
			this.isNotified = isNotified;
        }
	}

	public class StartQuestAreaScenarioStorage : BaseLocalStorage<StartQuestAreaScenarioStorage, StartQuestAreaScenarioData> { }
}
