/*
 * Storekeeper for card scroll views that builds CardScrollSite sites, so new cards appear in place
 * while existing ones glide.
 */
namespace Belretec.Common.UI.SavingScroll
{
	public class CardScrollStorekeeper<TView, TItem>
	: AutoMoveScrollStorekeeper<TView, TItem> 
	where TView : CardScrollView
	where TItem : CardScrollItem
	{
		
		protected override ScrollSite<TView, TItem> CreateSite(IndexedId indexedId, ScrollViewUpdateState state)
		{
			return new CardScrollSite<TView, TItem>(indexedId, this, state);
		}
	}
}
