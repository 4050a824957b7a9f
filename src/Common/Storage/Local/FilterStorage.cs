/*
 * Persists filter toggles per UI. Records for all UIs share one table, and GetFilters selects the
 * rows of one UI.
 */
namespace Belretec.Common.Storage.Local {
	using System.Collections.Generic;
	using System.Linq;

	public class FilterData : BaseLocalData {
		public int uiId;
		public int filterId;
		public bool enabled;

		public FilterData () {}
	}

	public class FilterStorage : BaseLocalStorage<FilterStorage, FilterData> {
		const long FirstId = 1;

		public IEnumerable<FilterData> GetFilters (int uiId) {
			return GetAll ().Values.Where (data => data.uiId == uiId);
		}

		public void SaveFilterSettings (int uiId, List<FilterData> dataList) {
			// Replacing a UI's settings deletes its old rows first, then gives each new record the
			// lowest free id.
			GetFilters (uiId).ToList ().ForEach (data => Remove (data.id));

			dataList.ForEach(data => {
				data.id = GetEmptyId ();

				Save (data);
			});
		}

		/// <summary>
		/// Walks the sorted distinct ids from 1 and returns the first gap. With ids 1, 2, 4 it
		/// returns 3; with 1, 2, 3 it returns 4; with none it returns 1.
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
