/*
 * Defines the area-clear notice record and its storage. Each constructor calls SetDefault first,
 * then uses the area id both as the table key and as areaId, so there is one record per area.
 */
namespace Belretec.Common.Storage.Local {
	/// <Summary>
	///エリアクリア情報を保存する。
	/// </Summary>
	public class ClearQuestAreaEffectData : BaseLocalData {

		public long areaId;

		public bool isNotified;

		public ClearQuestAreaEffectData () {
			SetDefault ();
		}

      public ClearQuestAreaEffectData (long areaId) {
			SetDefault ();
			id = areaId;
			this.areaId = areaId;
	      isNotified = false;
      }

		public ClearQuestAreaEffectData (long areaId, bool isNotified) {
			SetDefault ();
			id = areaId;
			this.areaId = areaId;
			this.isNotified = isNotified;
        }
	}

	public class ClearQuestAreaEffectStorage : BaseLocalStorage<ClearQuestAreaEffectStorage, ClearQuestAreaEffectData> { }
}
