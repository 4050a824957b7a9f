/*
 * Wraps a List<T> so that every Set, Add, Remove and Clear calls the registered listeners with the
 * current list and marks the wrapper as initialised. A listener can also ask to be called at once
 * when it registers. Reads go through Enumerable, Count, Empty and FindIndex rather than exposing
 * the list for mutation.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belretec.Common {
	public class ListWithChangedEvent<T> {
		public delegate void ChangedListener (List<T> newList);

		private bool isInited;

		private event ChangedListener Changed;

		private List<T> list = new List<T> ();
		public IEnumerable<T> Enumerable { get { return list; } }

		/// <summary>
		/// When doWhenAlreadyInited is true, the listener is called at once with the current list,
		/// even if IsInited is still false.
		/// </summary>
		public void ResistChangedListener (ChangedListener listener, bool doWhenAlreadyInited = false) {
			Changed += listener;
			if (doWhenAlreadyInited) {
				listener (list);
			}
		}

		public void UnresistChangedListener (ChangedListener listener) {
			Changed -= listener;
		}

		void DoWhenUpdated () {
			// isInited turns true on the first mutation and is never reset.
			isInited = true;
			if (Changed != null) {
				Changed (list);
			}
		}

		public void Set (List<T> newList) {
			// The caller's list is kept as is, not copied, so later changes the caller makes to it
			// show up here without firing Changed.
			this.list = newList;
			DoWhenUpdated ();
		}

		public void Add (T value) {
			this.list.Add (value);
			DoWhenUpdated ();
		}

		public void Remove (T value) {
			this.list.Remove (value);
			// Listeners fire even when the value was not in the list and nothing changed.
			DoWhenUpdated ();
		}

		public void Clear () {
			this.list.Clear ();
			DoWhenUpdated ();
		}

		public bool Empty { get { return this.list.Empty (); } }
		public int Count { get { return this.list.Count; } }

		public int FindIndex (Predicate<T> match) {
			return list.FindIndex (match);
		}

		public bool IsInited { get { return isInited; } }
	}
}
