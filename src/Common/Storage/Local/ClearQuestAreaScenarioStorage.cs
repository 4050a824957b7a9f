/*
 * Holds one record per area for whether the area scenario-clear notice was given. The constructors
 * reset through SetDefault, then set the table id equal to areaId, so a lookup by area id finds
 * the record directly.
 */
namespace Belretec.Common.Storage.Local {
	/// <Summary>
	///エリアシナリオクリア情報を保存する。
	/// </Summary>
	public class ClearQuestAreaScenarioData : BaseLocalData {

		public long areaId;

		public bool isNotified;

		public ClearQuestAreaScenarioData () {
			SetDefault ();
		}

      public ClearQuestAreaScenarioData (long areaId) {
			SetDefault ();
			id = areaId;
			this.areaId = areaId;
	      isNotified = false;
      }

		public ClearQuestAreaScenarioData (long areaId, bool isNotified) {
			SetDefault ();
			id = areaId;
			this.areaId = areaId;
			this.isNotified = isNotified;
        }
	}

	public class ClearQuestAreaScenarioStorage : BaseLocalStorage<ClearQuestAreaScenarioStorage, ClearQuestAreaScenarioData> { }
}
