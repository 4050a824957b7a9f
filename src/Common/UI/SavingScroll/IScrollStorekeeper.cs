/*
 * Supplier behind a SavingScrollView: prefabs, hooks before and after init, and an update call
 * that receives the visible indexed ids, the update state and the init parameters. The generic
 * form adds a typed item prefab and a per-item setup step.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Common.UI.SavingScroll
{
	public interface IScrollStorekeeper
	{
		SavingScrollView ScrollView { get; }

		GameObject BeforeInitObjectPrefab { get; }

		void PreInit();

		void PostInit();

		void UpdateScrollItems(IEnumerable<IndexedId> visibleIds, ScrollViewUpdateState state, ScrollViewInitParameter parameter);
	}

	public interface IScrollStorekeeper<TView, TItem> : IScrollStorekeeper where TView : SavingScrollView where TItem : ScrollItem
	{
		TItem ItemPrefab { get; }

		void SetItemParametersToInit(TItem item);
	}

	public enum InitialPosition
	{
		Center,
		Top
	}
}
