/*
 * Stores one notice flag per map and difficulty, under the combined key mapId * 100 + difficulty,
 * and lets callers list all records for one map.
 */
namespace Belretec.Common.Storage.Local {
	using System.Collections.Generic;
	using System.Linq;

	/// <Summary>
	///解放難易度情報を保存する。
	/// </Summary>
	public class NewOpenDifficultyData : BaseLocalData {
      //マップIDに100を掛けて難易度を足した番号をPKとする。
      //以降、mapIdで参照することにする

      public long mapId;

      public int difficulty;

      public bool isNotified;

		public NewOpenDifficultyData () {
			SetDefault ();
		}

      public NewOpenDifficultyData (long mapId, int difficulty) {
	      SetDefault ();
			// Map 12 with difficulty 3 gives id 1203. For non-negative maps, difficulties 0 to 99
			// keep the keys of different maps apart.
			id = mapId * 100 + difficulty;
	      this.mapId = mapId;
	      this.difficulty = difficulty;
         isNotified = false;
      }

		public NewOpenDifficultyData (long mapId, int difficulty, bool isNotified) {
			SetDefault ();
			id = mapId * 100 + difficulty;
			this.mapId = mapId;
			this.difficulty = difficulty;
			this.isNotified = isNotified;
		}
	}

	public class NewOpenDifficultyStorage : BaseLocalStorage<NewOpenDifficultyStorage, NewOpenDifficultyData> {

		public List<NewOpenDifficultyData> GetDataByMapId (long mapId) {
			// LoadAll first fills the cache with the whole table, so filtering the dictionary sees
			// every stored row and not just earlier lookups.
			LoadAll ();

			return dataDictionary.Values.Where (data => data.mapId == mapId).ToList ();
		}
	}
}
