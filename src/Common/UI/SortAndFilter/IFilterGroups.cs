/*
 * A set of filters keyed by FilterEnum: change one, enumerate or fetch them, an overall Enabled
 * flag, and snapshot, restore or confirm the state.
 */
using System.Collections.Generic;

namespace Belretec.Common.UI.SortAndFilter
{
	public interface IFilterGroups
	{
		void ChangeFilterEnabled(FilterEnum filterId, bool? enabled = null);

		IEnumerable<IFilter> EnumerateFilters();

		IFilter GetFilter(FilterEnum filterId);

		bool Enabled { get; }

		void SaveCurrentStatusToRestore();

		void RestoreStatus();

		void ConfirmChanges();
	}
}
