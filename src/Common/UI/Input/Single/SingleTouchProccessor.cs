/*
 * Turns pointer events for one generator at a time into drag, click, double click and long press
 * callbacks on that generator. PointerDown binds the generator and resets the per-press state;
 * Drag, PointerUp, PointerEnter, PointerExit and Update reject any other generator with an error
 * log. Update must be called repeatedly during a press for long presses to be seen, since only it
 * checks elapsed time. Timestamps come from Time.realtimeSinceStartup.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Belretec.Common.UI.Input.Single
{
	public class SingleTouchProccessor
	{
		private IPointerEventGenerator generator;

		private bool pressing;
		private bool dragging;
		private bool clicked;
		private bool entering;

		private Vector2 downPosition;

		private bool longPressed;
		private float lastPointerDownTimeSecond;
		
		/// <summary>
		/// Kept across presses for double click detection; cleared when a press lands on a
		/// different generator or after a double click fires.
		/// </summary>
		private IPointerEventGenerator previousClickedGenerator;
		private float lastClickedTimeSecond;
		
		
		public void PointerDown(PointerEventData eventData, IPointerEventGenerator generator)
		{
			this.generator = generator;
			lastPointerDownTimeSecond = Time.realtimeSinceStartup;
			
			pressing = true;
			dragging = false;
			entering = true;
			clicked = false;
			longPressed = false;
			this.downPosition = eventData.position;

			// Pressing a different generator breaks a pending double click chain.
			if (previousClickedGenerator != generator)
			{
				previousClickedGenerator = null;
			}
			
			generator.PointerDownByCollector(eventData);
		}

		public void Drag(PointerEventData eventData, IPointerEventGenerator generator)
		{
			if (this.generator != generator)
			{
				Debug.LogError("invalid pointer event generator");
				return;
			}
			
			if (dragging == false)
			{
				// Until the pointer moves beyond NotDragAllowance from the press point, drag
				// events are dropped; with 10, a move of (6, 8) has squared length 100, which is
				// not above 100, so no drag starts.
				var offset = this.downPosition - eventData.position;
				if (offset.sqrMagnitude <= generator.NotDragAllowance * generator.NotDragAllowance)
				{
					return;
				}
				
				dragging = true;
				generator.BeginDragByCollector(eventData);
			}
			
			generator.DragByCollector(eventData);
		}

		public void PointerUp(PointerEventData eventData, IPointerEventGenerator generator)
		{
			if (this.generator != generator)
			{
				Debug.LogError("invalid pointer event generator");
				return;
			}
			
			if (dragging)
			{
				generator.EndDragByCollector(eventData);
			}

			// A double click clears previousClickedGenerator, so a third quick click counts as a
			// single click again.
			if (IsClicked(generator))
			{
				clicked = true;
				
				if (IsDoubleClicked(generator) == false)
				{
					previousClickedGenerator = generator;
					lastClickedTimeSecond = Time.realtimeSinceStartup;
					generator.PointerClickByCollector(eventData);
				}
				else
				{
					previousClickedGenerator = null;
					generator.PointerDoubleClickByCollector(eventData);
				}
			}

			// PointerUpByCollector fires last, after any end drag and click callbacks.
			pressing = false;
			generator.PointerUpByCollector(eventData);
		}

		private bool IsClicked(IPointerEventGenerator generator)
		{
			if (generator.ClickRegulation == ClickRegulation.EnterExit)
			{
				// In EnterExit mode a press that drags but is released inside still counts as a
				// click; in the other mode any drag cancels it. A long press cancels it in both.
				return entering && longPressed == false;
			}
			else
			{
				return dragging == false && longPressed == false;
			}
		}

		private bool IsDoubleClicked(IPointerEventGenerator generator)
		{
			if (generator.CanDoubleClick == false)
			{
				return false;
			}
			
			if (previousClickedGenerator != generator)
			{
				return false;
			}
		
			// With a first click at 10.0 s and a 0.5 s window, a second click at 10.4 s counts as
			// a double click, one at 10.6 s does not.
			if (lastClickedTimeSecond + generator.DoubleClickThresholdSeconds < Time.realtimeSinceStartup)
			{
				return false;
			}

			return true;
		}

		public void PointerEnter(PointerEventData eventData, IPointerEventGenerator generator)
		{
			if (this.generator != generator)
			{
				Debug.LogError("invalid pointer event generator");
				return;
			}

			this.entering = true;
		}

		public void PointerExit(PointerEventData eventData, IPointerEventGenerator generator)
		{
			if (this.generator != generator)
			{
				Debug.LogError("invalid pointer event generator");
				return;
			}

			this.entering = false;
		}

		public void Update(IPointerEventGenerator generator)
		{
			if (this.generator != generator)
			{
				Debug.LogError("invalid pointer event generator");
				return;
			}
			
			if (IsLongPressed(generator))
			{
				longPressed = true;
				generator.LongPressByCollector();
			}
		}

		private bool IsLongPressed(IPointerEventGenerator generator)
		{
			if (generator.CanLongPress == false)
			{
				return false;
			}
			
			if (pressing == false)
			{
				return false;
			}

			if (dragging)
			{
				return false;
			}

			// Once set, this flag keeps the long press callback to a single call per press.
			if (longPressed)
			{
				return false;
			}

			if (clicked)
			{
				return false;
			}

			return generator.LongPressThresholdSeconds < (Time.realtimeSinceStartup - lastPointerDownTimeSecond);
		}
	}
}
