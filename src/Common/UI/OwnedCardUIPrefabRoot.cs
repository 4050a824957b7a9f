/*
 * Builds and refreshes a scroll view of owned cards for a card screen, with a sort-and-filter
 * button wired back to this object. InstantiateMainScrollView creates the view and the button.
 * Each refresh reads all owned cards from the cache, filters and sorts them, and hands the
 * resulting ids to the view. The filter groups and sort keys are created lazily from UIId.
 * Changing the sort first pushes the top sort key into the view and then refreshes, so items can
 * pick their thumbnail decoration from that key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Belretec.Common.Storage;
using Belretec.Common.UI.SortAndFilter;
using Belretec.Network.API.Models;
using Elrezo;

namespace Belretec.Common.UI
{
	public abstract partial class OwnedCardUIPrefabRoot<T, TChildRoot, TScrollView>
	: CardUIPrefabRoot<T, TChildRoot, TScrollView>
	, ISortAndFilterButtonOwner
	where T : OwnedCardUIPrefabRoot<T, TChildRoot, TScrollView>
	where TChildRoot : CardUIPrefabChildRoot
	where TScrollView : SavingScroll.OwnedCardScrollView
	{
		/// <summary>
		/// Text given to every scroll view made here, as its message for an empty list.
		/// </summary>
		const string EmptyScrollViewMessage = "該当する武将がいません";

		[SerializeField]
		SortAndFilterButtonRoot sortAndFilterButtonPrefab;

		[SerializeField]
		RectTransform emptyScrollViewMessageParent;

		public abstract Storage.Local.UIUsingSortAndFilter UIId { get; }


		protected virtual void InstantiateMainScrollView(CardScrollViewParameters parameters,
			RectTransform parentTransform)
		{
			// mainScrollView is assigned before the button is created and given this owner, so the
			// view already exists once the button is wired.
			mainScrollView = InstantiateScrollView(parameters, parentTransform);

			var sortAndFilterButton = Instantiate(sortAndFilterButtonPrefab);
			// Passing false keeps the button's local layout under the new parent instead of
			// preserving its world position.
			sortAndFilterButton.transform.SetParent(parameters.sortAndFilterButtonParent, false);
			sortAndFilterButton.Init(this);
		}

		/// <summary>Create a scroll view and the contents</summary>
		protected virtual TScrollView InstantiateScrollView(CardScrollViewParameters parameters,
			RectTransform parentTransform)
		{
			var result = CardScrollInstantiater.InstantiateCardScrollView<TScrollView>(
				parentTransform, mainScrollViewPrefab, parameters);
			// The empty-list message is attached here, so every view made through this method gets
			// it, whether it is the main view or not.
			result.SetEmptyScrollViewMessage(emptyScrollViewMessageParent, EmptyScrollViewMessage);
			return result;
		}

		/// <summary>Update the contents of the main scroll view</summary>
		public virtual void UpdateMainScrollView(Action onUpdateFinished = null)
		{
			this.UpdateScrollView(mainScrollView, onUpdateFinished);
		}

		/// <summary>Initialize the contents of the scroll view</summary>
		public virtual void UpdateScrollView(TScrollView scrollView,
			Func<IEnumerable<OwnedCardInfo>, IEnumerable<OwnedCardInfo>> filterateAndSort,
			Action onUpdateFinished = null)
		{
			// The line count is recomputed from the view's current size before refilling; the
			// InitScrollView paths skip this step.
			scrollView.ResetLineCount();
			this.InitScrollView(scrollView, filterateAndSort, onUpdateFinished);
		}

		/// <summary>Initialize the contents of the scroll view</summary>
		public virtual void UpdateScrollView(TScrollView scrollView, Action onUpdateFinished = null)
		{
			scrollView.ResetLineCount();
			this.InitScrollView(scrollView, onUpdateFinished);
		}

		protected void InitMainScrollView(Action onUpdateFinished = null)
		{
			this.InitScrollView(this.mainScrollView, onUpdateFinished);
		}

		protected void InitScrollView(TScrollView scrollView, Action onUpdateFinished = null)
		{
			this.InitScrollView(scrollView, FilterateAndSort, onUpdateFinished);
		}

		/// <summary>
		/// Fills the scroll view with the owned cards that filterateAndSort keeps, in its order.
		/// </summary>
		protected void InitScrollView(TScrollView scrollView,
			Func<IEnumerable<OwnedCardInfo>, IEnumerable<OwnedCardInfo>> filterateAndSort,
			Action onUpdateFinished)
		{
			// An empty result from the cache becomes an empty list, so the view is still
			// initialised, just with no ids.
			var ownedCards = Cache.OwnedCardsCache.Instance.SafeGetAll().GetOrElse(new List<OwnedCardInfo>());
			// ToList runs the deferred filter and sort once. For example, if filterateAndSort
			// keeps cards 9 and 7 in that order, the view receives [9, 7].
			var ids = filterateAndSort(ownedCards).Select(info => info.id).ToList();
			scrollView.Init(ids, new SavingScroll.ScrollViewInitParameter().SetCallbackInitFinished(onUpdateFinished));
		}

		/// <summary>Get items by filtering and sorting the argument</summary>
		protected virtual IEnumerable<OwnedCardInfo> FilterateAndSort(IEnumerable<OwnedCardInfo> ownedCards)
		{
			// Filters first, then orders with the sort keys acting as the comparer. LINQ's OrderBy
			// is stable, so cards the keys rank as equal keep their cache order. Nothing is
			// evaluated until the result is enumerated.
			return ownedCards.Where(OwnedCardInfoFilterGroups.Filterate)
				.OrderBy(info => info, OwnedCardInfoSortKeys);
		}

		#region ISortAndFilterButtonOwner

		public virtual void ChangeSortAndFilter()
		{
			// The view's key must be set before the refresh, because OwnedCardScrollStorekeeper
			// copies it into each item while preparing that item for init.
			this.mainScrollView.SetSortKeyId(this.SortKeys.TopSortKey.Id);
			this.UpdateMainScrollView();
		}

		public virtual void FinishChangingSortAndFilter()
		{
			// Refreshes with the current keys and filters and leaves the view's sort key
			// unchanged.
			this.UpdateMainScrollView();
		}

		OwnedCardInfoSortKeys __ownedCardInfoSortKeys;
		protected OwnedCardInfoSortKeys OwnedCardInfoSortKeys {
			get {
				// Created on first access from UIId, so a derived class's UIId must already be
				// usable by then. The same instance then serves both the sorting and the SortKeys
				// interface.
				if (__ownedCardInfoSortKeys == null) { __ownedCardInfoSortKeys = CreateSortKeys(); }
				return __ownedCardInfoSortKeys;
			}
		}

		public ISortKeys SortKeys {
			get { return OwnedCardInfoSortKeys; }
		}

		/// <summary>Factory method to create an instance of OwnedCardInfoSortKeys</summary>
		protected OwnedCardInfoSortKeys CreateSortKeys()
		{
			return new OwnedCardInfoSortKeys(this.UIId);
		}

		OwnedCardInfoFilterGroups __ownedCardInfoFilterGroups;
		protected OwnedCardInfoFilterGroups OwnedCardInfoFilterGroups {
			get {
				// Same lazy pattern as the sort keys: one set of filter groups per instance, built
				// from UIId on first use.
				if (__ownedCardInfoFilterGroups == null) { __ownedCardInfoFilterGroups = CreateFilterGroups(); }
				return __ownedCardInfoFilterGroups;
			}
		}

		public IFilterGroups FilterGroups {
			get { return OwnedCardInfoFilterGroups; }
		}

		/// <summary>Factory method to create an instance of OwnedCardInfoFilterGroups</summary>
		protected OwnedCardInfoFilterGroups CreateFilterGroups()
		{
			return new OwnedCardInfoFilterGroups(this.UIId);
		}
		#endregion
	}
}
