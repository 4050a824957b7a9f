/*
 * Storekeeper that, while preparing each item for init, runs the base setup and then copies the
 * view's current sort key into the item.
 */
namespace Belretec.Common.UI.SavingScroll
{
	public class OwnedCardScrollStorekeeper<TView, TItem> : CardScrollStorekeeper<TView, TItem>
	where TView : OwnedCardScrollView
	where TItem : OwnedCardScrollItem
	{
		public override void SetItemParametersToInit(TItem item)
		{
			base.SetItemParametersToInit(item);
			item.SetSortEnumValue(scrollView.SortKeyId);
		}
	}
}
