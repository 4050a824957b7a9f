/*
 * Loads every combination appearance row and groups the rows by combination id, so that all
 * conditions of one combination can be checked together.
 */
using System.Collections.Generic;
using System.Linq;

namespace Belretec.Common.Storage
{
	public class CombinationAppearanceStorage : Storage.BaseStorage<CombinationAppearanceStorage, CombinationAppearanceData>
	{
		public CombinationAppearanceStorage() { }

		public Dictionary<long, List<CombinationAppearanceData>> GetAllDataGroupedByCombinationId()
		{
			return GetAll().GroupBy(data => data.combinationId)
						   .ToDictionary(dataGroup => dataGroup.Key, dataGroup => dataGroup.ToList())
						   ;
		}
	}
}
