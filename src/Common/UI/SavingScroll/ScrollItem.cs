/*
 * Gives each grid cell a ScrollItem that holds its id and passes Init and Hide to the parts
 * registered on it. It also forwards pointer down, drag and up to the owning view's ScrollRect as
 * begin-drag, drag and end-drag, so dragging over a cell still scrolls the list. Builder and
 * responder components find the ScrollItem on their own object at start and register themselves.
 * Parts and button components forward pointer events through an item given to them with
 * SetScrollItem.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Belretec.Common.UI.Input;
using Belretec.Common.UI.Input.Single;

namespace Belretec.Common.UI.SavingScroll {
	public class ScrollItem : EventResponder {
		private bool isInited;
		/// <summary>
		/// Id held from Awake until Init, so an item not yet bound reports -1.
		/// </summary>
		private const long UndefinedId = -1;
		private List<IScrollItemParts> partsList = new List<IScrollItemParts>();
		private SavingScrollView scrollView;

		public SavingScrollView ScrollView {
			get {
				return this.scrollView;
			}
		}
		private ScrollRect ScrollRect {
			get {
				if (this.scrollView == null) {
					return null;
				}
				return this.scrollView.ScrollRect;
			}
		}

		public long Id { get; protected set; }

		private void Awake() {
			this.Id = UndefinedId;
		}

		/// <summary>
		/// Parts are initialized after Id and name are set, so each part can read the item's Id
		/// during its own Init.
		/// </summary>
		public virtual void Init(long id) {
			this.isInited = true;
			this.Id = id;
			this.name = GetName(id);
			this.partsList.ForEach((IScrollItemParts parts) => parts.Init(id));
		}

		/// <summary>
		/// A part registered after Init is initialized at once with the current Id; one registered
		/// before Init, or after Hide, waits for the next Init.
		/// </summary>
		public void ResistParts(IScrollItemParts parts) {
			this.partsList.Add(parts);
			if (this.isInited) {
				parts.Init(this.Id);
			}
		}

		public void SetScrollView(SavingScrollView scrollView) {
			this.scrollView = scrollView;
		}

		public void SetPosition(float x, float y) {
			this.transform.localPosition = new Vector3(x, y, 0f);
		}

		/// <summary>
		/// Clears the initialized flag so parts registered while hidden are not bound to the old
		/// Id.
		/// </summary>
		public void Hide() {
			this.isInited = false;
			this.partsList.ForEach((IScrollItemParts parts) => parts.Hide());
		}

		protected virtual string GetName(long id) {
			return "id " + id;
		}

		/// <summary>
		/// Pointer down starts a drag on the ScrollRect, so a press on an item behaves like a press
		/// on the list itself.
		/// </summary>
		protected override void OnPointerDown(PointerEventData eventData) {
			PassPointerDownEventToScrollRect(eventData);
		}

		public void PassPointerDownEventToScrollRect(PointerEventData eventData) {
			if (ShouldPassEventDataToScrollRect()) {
				this.ScrollRect.OnBeginDrag(eventData);
			}
		}

		protected override void OnDrag(PointerEventData eventData) {
			PassDragEventToScrollRect(eventData);
		}

		public void PassDragEventToScrollRect(PointerEventData eventData) {
			if (ShouldPassEventDataToScrollRect()) {
				this.ScrollRect.OnDrag(eventData);
			}
		}

		protected override void OnPointerUp(PointerEventData eventData) {
			PassPointerUpEventToScrollRect(eventData);
		}

		public void PassPointerUpEventToScrollRect(PointerEventData eventData) {
			if (ShouldPassEventDataToScrollRect()) {
				this.ScrollRect.OnEndDrag(eventData);
			}
		}

		/// <summary>
		/// Events are forwarded only once SetScrollView has supplied a view with a ScrollRect;
		/// until then they are dropped.
		/// </summary>
		protected bool ShouldPassEventDataToScrollRect() {
			if (this.ScrollRect == null) {
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Base for item parts found on the same object as the item. Start registers the part, and Hide
	/// through the interface runs the subclass Hide before ReleaseResources.
	/// </summary>
	public abstract class ScrollItemBuilder<TItem> : PartsBuilder.BuilderBase, IScrollItemParts where TItem : ScrollItem {

		public TItem scrollItem;

		public long Id {
			get {
				return this.scrollItem.Id;
			}
		}

		protected abstract void Init(long id);
		protected abstract void Hide();

		/// <summary>
		/// When scrollItem is not assigned and no TItem is on this object, the part never registers
		/// and never receives Init or Hide.
		/// </summary>
		protected virtual void Start() {
			if (this.scrollItem == null) {
				this.scrollItem = GetComponent<TItem>();
			}
			if (this.scrollItem != null) {
				this.scrollItem.ResistParts(this);
			}
		}

		void IScrollItemParts.Init(long id) {
			Init(id);
		}

		void IScrollItemParts.Hide() {
			Hide();
			this.ReleaseResources();
		}
	}

	public class ScrollItemEventTrigger : SingleTouchEventTrigger {
		public override ClickRegulation ClickRegulation { get { return ClickRegulation.Allowance; } }
	}

	/// <summary>
	/// Event-receiving part registered from DoStart; Hide through the interface does nothing, and
	/// Init does nothing unless a subclass overrides it.
	/// </summary>
	public class ScrollItemResponder<TItem> : EventResponder, IScrollItemParts where TItem : ScrollItem {
		public TItem scrollItem;

		public virtual long Id {
			get {
				return this.scrollItem.Id;
			}
		}

		void IScrollItemParts.Init(long id) {
			Init(id);
		}

		void IScrollItemParts.Hide() {
		}

		protected override void DoStart() {
			base.DoStart();
			if (this.scrollItem == null) {
				this.scrollItem = GetComponent<TItem>();
			}
			if (this.scrollItem != null) {
				this.scrollItem.ResistParts(this);
			}
		}

		protected virtual void Init(long id) {
		}
	}

	/// <summary>
	/// For child objects that take pointer events themselves: each event is passed to the item's
	/// ScrollRect forwarding and then to the base handler, so the child's own handling still runs,
	/// even when no item is set.
	/// </summary>
	public class ScrollItemPartsResponder : EventResponder {
		private ScrollItem scrollItem;

		public void SetScrollItem(ScrollItem scrollItem) {
			this.scrollItem = scrollItem;
		}

		protected override void OnPointerDown(PointerEventData eventData) {
			if (this.scrollItem != null) {
				this.scrollItem.PassPointerDownEventToScrollRect(eventData);
			} else {
				Debug.LogError("missing scroll item");
			}
			base.OnPointerDown(eventData);
		}

		protected override void OnDrag(PointerEventData eventData) {
			if (this.scrollItem != null) {
				this.scrollItem.PassDragEventToScrollRect(eventData);
			} else {
				Debug.LogError("missing scroll item");
			}
			base.OnDrag(eventData);
		}

		protected override void OnPointerUp(PointerEventData eventData) {
			if (this.scrollItem != null) {
				this.scrollItem.PassPointerUpEventToScrollRect(eventData);
			} else {
				Debug.LogError("missing scroll item");
			}
			base.OnPointerUp(eventData);
		}
	}

	/// <summary>
	/// Button version of the same forwarding, so pressing and dragging on a button inside an item
	/// still scrolls the list and the button's own handlers still run.
	/// </summary>
	public class ScrollItemPartsButton : ButtonEventTrigger {
		private ScrollItem scrollItem;

		public override ClickRegulation ClickRegulation { get { return ClickRegulation.Allowance; } }
		
		public void SetScrollItem(ScrollItem scrollItem) {
			this.scrollItem = scrollItem;
		}

		protected override void PointerDown(PointerEventData eventData) {
			if (this.scrollItem != null) {
				this.scrollItem.PassPointerDownEventToScrollRect(eventData);
			} else {
				Debug.LogError("missing scroll item");
			}
			base.PointerDown(eventData);
		}

		protected override void Drag(PointerEventData eventData) {
			if (this.scrollItem != null) {
				this.scrollItem.PassDragEventToScrollRect(eventData);
			} else {
				Debug.LogError("missing scroll item");
			}
			base.Drag(eventData);
		}

		protected override void PointerUp(PointerEventData eventData) {
			if (this.scrollItem != null) {
				this.scrollItem.PassPointerUpEventToScrollRect(eventData);
			} else {
				Debug.LogError("missing scroll item");
			}
			base.PointerUp(eventData);
		}
	}
}
