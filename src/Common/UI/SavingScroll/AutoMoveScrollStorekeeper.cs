/*
 * Storekeeper that makes every one of its sites an AutoMoveScrollSite, so items glide to their
 * positions instead of snapping.
 */
namespace Belretec.Common.UI.SavingScroll
{
	public class AutoMoveScrollStorekeeper<TView, TItem>
	: ScrollStorekeeper<TView, TItem>
	where TView : AutoMoveScrollView
	where TItem : AutoMoveScrollItem
	{
		protected override ScrollSite<TView, TItem> CreateSite(IndexedId indexedId, ScrollViewUpdateState state)
		{
			return new AutoMoveScrollSite<TView, TItem>(indexedId, this, state);
		}
	}
}
