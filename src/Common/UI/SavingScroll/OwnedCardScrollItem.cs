/*
 * Scroll item that remembers the sort key it was last given and whether the latest assignment
 * changed that key.
 */
using Belretec.Common.UI.SortAndFilter;

namespace Belretec.Common.UI.SavingScroll
{
	public class OwnedCardScrollItem : CardScrollItem
	{
		public SortKeyEnum SortKeyId { get; protected set; }
		public bool IsSortEnumValueChanged { get; protected set; }

		public void SetSortEnumValue(SortKeyEnum sortKeyId)
		{
			// The comparison runs before the assignment, so setting the same key twice leaves the
			// flag false after the second call.
			IsSortEnumValueChanged = (SortKeyId != sortKeyId);
			SortKeyId = sortKeyId;
		}

		/// <summary>Current response to OwnedCardInfo's changed</summary>
		public void SetIsSortEnumValueChanged(bool isChanged)
		{
			IsSortEnumValueChanged = isChanged;
		}
	}
}
