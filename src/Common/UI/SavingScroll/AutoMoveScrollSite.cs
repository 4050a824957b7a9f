/*
 * Scroll site that moves its object toward the computed position through an AutoMoverLocal
 * component instead of jumping there. On a normal init, a site for a newly shown id starts off to
 * one side and slides in. PreInit records the world position and PostInit restores it.
 */
using UnityEngine;

namespace Belretec.Common.UI.SavingScroll
{
	public class AutoMoveScrollSite<TView, TItem> : ScrollSite<TView, TItem>
	where TView : SavingScrollView
	where TItem : ScrollItem
	{
		protected AutoMoverLocal autoMover;
		Vector3? worldPositionBeforeInit;

		public AutoMoveScrollSite(IndexedId indexedId, IScrollStorekeeper<TView, TItem> storekeeper,
			ScrollViewUpdateState state)
			: base(indexedId, storekeeper, state)
		{}


		protected override void CreateSite()
		{
			base.CreateSite();

			// The mover is added to the foundation that the base creates, so this line must come
			// after base.CreateSite.
			autoMover = foundation.AddComponent<AutoMoverLocal>();
		}

		/// <summary>Set the position of this site</summary>
		protected override void ResetPosition(
			ScrollViewUpdateState state, bool isNewId)
		{
			if (state == ScrollViewUpdateState.NormalInit) {
				var localPosition = GetSitePosition();

				if (isNewId) {
					// Arrange transition animation
					var localPointOffset = (storekeeper.ScrollView.directionToArrange != SavingScrollView.Axis.Horizontal)
					                       	? new Vector2(0f, -1440f)
					                       	: new Vector2(1920f, 0f);

					// A new id starts away from its target: 1440 units below for a non-horizontal
					// arrangement, or 1920 units to the right for a horizontal one. For example, a
					// target of (100, 200) starts at (100, -1240).
					foundation.transform.localPosition = (Vector3)localPosition + (Vector3)localPointOffset;
				}
				// Sites that were already shown keep their current place and glide from there;
				// only their destination changes.
				autoMover.SetDestination(localPosition);
			}
			else {
				base.ResetPosition(state, isNewId);
			}
		}

		public override void PreInit()
		{
			// Saved so that PostInit can put the site back at the same world position after the
			// init.
			worldPositionBeforeInit = foundation.transform.position;
		}

		public override void PostInit()
		{
			if (worldPositionBeforeInit != null) {
				foundation.transform.position = worldPositionBeforeInit.Value;
			}
		}

		public override void Hide()
		{
			base.Hide();
			// Stop movement of the site
			autoMover.Stop();
		}
		
	}
}
