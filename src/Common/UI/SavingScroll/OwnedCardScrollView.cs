/*
 * Scroll view carrying the current sort key, which its owner sets and the storekeeper copies into
 * items.
 */
using Belretec.Common.UI.SortAndFilter;

namespace Belretec.Common.UI.SavingScroll
{
	public class OwnedCardScrollView : CardScrollView
	{
		public SortKeyEnum SortKeyId { get; protected set; }

		/// <summary>Called in OwnedCardScrollView's owner</summary>
		public void SetSortKeyId(SortKeyEnum sortKeyId)
		{
			this.SortKeyId = sortKeyId;
		}
	}
}
