/*
 * Caller of the sort and filter UI: change and finish hooks, plus sort keys and filter groups.
 */
using Belretec.Common.Storage.Local;

namespace Belretec.Common.UI.SortAndFilter
{
	public interface ISortAndFilterUICaller
	{
		void ChangeSortAndFilter();

		void FinishChangingSortAndFilter();

		ISortKeys SortKeys { get; }

		IFilterGroups FilterGroups { get; }
	}
}
