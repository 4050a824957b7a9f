/*
 * Site variant whose sites for new ids appear directly at their position, without the slide-in.
 */
using UnityEngine;

namespace Belretec.Common.UI.SavingScroll
{
	/// <summary>Scroll site for some card UIs</summary>
	public class CardScrollSite<TView, TItem> : AutoMoveScrollSite<TView, TItem>
	where TView : SavingScrollView
	where TItem : ScrollItem
	{
		public CardScrollSite(IndexedId indexedId, IScrollStorekeeper<TView, TItem> storekeeper,
			ScrollViewUpdateState state)
			: base(indexedId, storekeeper, state)
		{}


		/// <summary>Set the position of this site</summary>
		protected override void ResetPosition(
			ScrollViewUpdateState state, bool isNewId)
		{
			if (state == ScrollViewUpdateState.Move) {
				// Move updates take AutoMoveScrollSite's path, which for any state other than
				// NormalInit falls back to the base positioning.
				base.ResetPosition(state, isNewId);
			}
			else {
				var localPosition = GetSitePosition();

				if (isNewId) {
					// A new id is placed straight at its target. The mover still receives the
					// destination, so sites that were already shown glide there.
					foundation.transform.localPosition = localPosition;
				}
				autoMover.SetDestination(localPosition);
			}
		}
	}
}
