/*
 * Relays Unity pointer callbacks to SingleTouchCollector.Instance and exposes the events that come
 * back as UnityEvents. The public overrides are sealed: down, drag, up, enter and exit are
 * forwarded to the collector along with this object, while begin drag, end drag and click do
 * nothing. Those events are raised only when the collector calls back through the explicit
 * IPointerEventGenerator methods. Each callback runs the base EventTrigger handler, which fires
 * entries configured on the trigger, then invokes the matching UnityEvent. The virtual properties
 * supply the settings read through the generator interface, and subclasses can override them.
 */
using System;
using Belretec;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Belretec.Common.UI.Input.Single
{
	public class SingleTouchEventTrigger : EventTrigger, IPointerEventGenerator
	{
		[Serializable]
		public class UnityPointerEvents : UnityEvent<PointerEventData> { }

		[Serializable]
		public class UnityVoidEvents : UnityEvent { }
		
		/// <summary>
		/// Double click and long press each have two events, and both fire, the on-prefixed one
		/// first.
		/// </summary>
		public UnityVoidEvents onLongPress = new UnityVoidEvents();
		public UnityPointerEvents onPointerDoubleClick = new UnityPointerEvents();
		
		public UnityPointerEvents PointerDown = new UnityPointerEvents();
		public UnityPointerEvents BeginDrag = new UnityPointerEvents();
		public UnityPointerEvents Drag = new UnityPointerEvents();
		public UnityPointerEvents EndDrag = new UnityPointerEvents();
		public UnityPointerEvents PointerUp = new UnityPointerEvents();
		public UnityPointerEvents PointerEnter = new UnityPointerEvents();
		public UnityPointerEvents PointerExit = new UnityPointerEvents();
		public UnityPointerEvents PointerClick = new UnityPointerEvents();
		public UnityPointerEvents PointerDoubleClick = new UnityPointerEvents();
		public UnityEvent LongPress = new UnityEvent();

		void IPointerEventGenerator.PointerDownByCollector(PointerEventData eventData)
		{
			base.OnPointerDown(eventData);
			if (PointerDown != null)
			{
				PointerDown.Invoke(eventData);
			}
		}

		void IPointerEventGenerator.BeginDragByCollector(PointerEventData eventData)
		{
			base.OnBeginDrag(eventData);
			if (BeginDrag != null)
			{
				BeginDrag.Invoke(eventData);
			}
		}

		void IPointerEventGenerator.DragByCollector(PointerEventData eventData)
		{
			base.OnDrag(eventData);
			if (Drag != null)
			{
				Drag.Invoke(eventData);
			}
		}

		void IPointerEventGenerator.EndDragByCollector(PointerEventData eventData)
		{
			base.OnEndDrag(eventData);
			if (EndDrag != null)
			{
				EndDrag.Invoke(eventData);
			}
		}

		void IPointerEventGenerator.PointerUpByCollector(PointerEventData eventData)
		{
			base.OnPointerUp(eventData);
			if (PointerUp != null)
			{
				PointerUp.Invoke(eventData);
			}
		}

		void IPointerEventGenerator.PointerEnterByCollector(PointerEventData eventData)
		{
			base.OnPointerEnter(eventData);
			if (PointerEnter != null)
			{
				PointerEnter.Invoke(eventData);
			}
		}

		void IPointerEventGenerator.PointerExitByCollector(PointerEventData eventData)
		{
			base.OnPointerExit(eventData);
			if (PointerExit != null)
			{
				PointerExit.Invoke(eventData);
			}
		}

		void IPointerEventGenerator.PointerClickByCollector(PointerEventData eventData)
		{
			base.OnPointerClick(eventData);
			if (PointerClick != null)
			{
				PointerClick.Invoke(eventData);
			}
		}

		/// <summary>
		/// No base EventTrigger handler is called here or for long press, since EventTrigger has no
		/// entry type for either.
		/// </summary>
		void IPointerEventGenerator.PointerDoubleClickByCollector(PointerEventData eventData)
		{
			onPointerDoubleClick.Invoke(eventData);
			if (PointerDoubleClick != null)
			{
				PointerDoubleClick.Invoke(eventData);
			}
		}

		void IPointerEventGenerator.LongPressByCollector()
		{
			onLongPress.Invoke();
			if (LongPress != null)
			{
				LongPress.Invoke();
			}
		}

		/// <summary>
		/// EnterExit is the default; the processor then counts a release as a click when the
		/// pointer is still inside, rather than when no drag happened.
		/// </summary>
		public virtual ClickRegulation ClickRegulation
		{
			get { return ClickRegulation.EnterExit; }
		}

		public virtual bool CanLongPress
		{
			get { return true; }
		}
		
		public virtual bool CanDoubleClick
		{
			get { return false; }
		}

		/// <summary>
		/// Distance the pointer may move from the press point before a drag starts; the processor
		/// compares squared lengths, so 10 allows a move of up to 10 in any direction.
		/// </summary>
		public virtual float NotDragAllowance
		{
			get { return 10.0f; }
		}

		/// <summary>
		/// A press held longer than 0.3 seconds without dragging or releasing raises a long press.
		/// </summary>
		public virtual float LongPressThresholdSeconds
		{
			get { return 0.3f; }
		}
		
		/// <summary>
		/// Not virtual, so subclasses cannot change it; two clicks within 0.5 seconds on the same
		/// generator make a double click when CanDoubleClick is true.
		/// </summary>
		public float DoubleClickThresholdSeconds
		{
			get { return 0.5f; }
		}

		public virtual string ObjectName
		{
			get { return this.gameObject.name; }
		}

		/// <summary>
		/// Each forwarding override does nothing when no collector instance exists, so no events
		/// reach listeners at all.
		/// </summary>
		public sealed override void OnPointerDown(PointerEventData eventData)
		{
			if (SingleTouchCollector.Instance != null)
			{
				SingleTouchCollector.Instance.PointerDownByGenerator(eventData, this);
			}
		}

		public sealed override void OnDrag(PointerEventData eventData)
		{
			if (SingleTouchCollector.Instance != null)
			{
				SingleTouchCollector.Instance.DragByGenerator(eventData, this);
			}
		}

		/// <summary>
		/// Begin and end drag from the event system are ignored; listeners get them only through
		/// BeginDragByCollector and EndDragByCollector.
		/// </summary>
		public sealed override void OnBeginDrag(PointerEventData eventData)
		{
		}

		public sealed override void OnPointerUp(PointerEventData eventData)
		{
			if (SingleTouchCollector.Instance != null)
			{
				SingleTouchCollector.Instance.PointerUpByGenerator(eventData, this);
			}
		}

		public sealed override void OnEndDrag(PointerEventData eventData)
		{
		}

		/// <summary>
		/// Clicks likewise reach listeners only through PointerClickByCollector.
		/// </summary>
		public sealed override void OnPointerClick(PointerEventData eventData)
		{
		}

		public sealed override void OnPointerEnter(PointerEventData eventData)
		{
			if (SingleTouchCollector.Instance != null)
			{
				SingleTouchCollector.Instance.PointerEnterByGenerator(eventData, this);
			}
		}

		public sealed override void OnPointerExit(PointerEventData eventData)
		{
			if (SingleTouchCollector.Instance != null)
			{
				SingleTouchCollector.Instance.PointerExitByGenerator(eventData, this);
			}
		}
	}
}
