/*
 * Ordered sort keys: move one to the top, optionally with an order, flip the order, list the keys,
 * and snapshot, restore or confirm.
 */
using System.Collections.Generic;

namespace Belretec.Common.UI.SortAndFilter
{
	public interface ISortKeys
	{
		void MoveToTop(SortKeyEnum id, bool? order = null);

		void ChangeReverseOrder();

		IEnumerable<ISortKey> EnumerateSortKeysToDisplay();

		ISortKey TopSortKey { get; }

		void SaveCurrentStatusToRestore();

		void RestoreStatus();

		void ConfirmChanges();
	}
}
