/*
 * Persists sort keys per UI in one shared table and returns a UI's keys in ascending priority.
 */
namespace Belretec.Common.Storage.Local {
	using System.Collections.Generic;
	using System.Linq;

	public class SortKeyData : BaseLocalData {
		public int uiId;
		public int sortKeyId;
		public int priority;
		public bool reverseOrder;

		public SortKeyData () {}
	}

	public class SortKeyStorage : BaseLocalStorage<SortKeyStorage, SortKeyData> {
		const long FirstId = 1;

		public IEnumerable<SortKeyData> GetOrderedSortKeys (int uiId) {
			return GetAll().Values.Where(data => data.uiId == uiId).OrderBy(data => data.priority);
		}

		public void SaveSortKeySettings (int uiId, List<SortKeyData> dataList) {
			// Saving deletes the UI's old keys, then gives each new key the lowest free id from 1
			// upward and saves it.
			GetOrderedSortKeys (uiId).ToList().ForEach(data => Remove(data.id));

			dataList.ForEach(data => {
				data.id = GetEmptyId ();

				Save (data);
			});
		}

		/// <summary>
		/// Returns the first gap in the ids: with ids 1 and 3 present it returns 2. Ids below 1 are
		/// ignored.
		/// </summary>
		long GetEmptyId () {
			var emptyId = FirstId;

			foreach (var id in GetAll().Values.Select(data => data.id).Where(id => id >= FirstId).Distinct().OrderBy(id => id)) {
				//emptyIdでは無いIDが見つかった為、emptyIdが利用されていない
				if (id > emptyId) {
					return emptyId;
				}

				emptyId++;
			}

			return emptyId;
		}
	}
}
