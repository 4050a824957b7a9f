/*
 * Owner of a sort and filter button; it has the members of ISortAndFilterUICaller plus a UIId.
 */
using Belretec.Common.Storage.Local;

namespace Belretec.Common.UI.SortAndFilter
{
	public interface ISortAndFilterButtonOwner
	{
		void ChangeSortAndFilter();

		void FinishChangingSortAndFilter();

		ISortKeys SortKeys { get; }

		IFilterGroups FilterGroups { get; }

		UIUsingSortAndFilter UIId { get; }
	}
}
