/*
 * Target to which an input collector forwards single-pointer events: down, drag phases, up, click,
 * double click, long press, enter and exit. It also exposes the settings tied to those gestures:
 * click regulation, a drag allowance, long-press and double-click switches with their thresholds
 * in seconds, and a name.
 */
using System;
using Belretec.Common.Sounds;
using UnityEngine.EventSystems;

namespace Belretec.Common.UI.Input.Single
{
	public enum ClickRegulation
	{
		EnterExit,
		Allowance
	}

	public interface IPointerEventGenerator
	{
		void PointerDownByCollector(PointerEventData eventData);

		void BeginDragByCollector(PointerEventData eventData);

		void DragByCollector(PointerEventData eventData);

		void EndDragByCollector(PointerEventData eventData);

		void PointerUpByCollector(PointerEventData eventData);

		void PointerClickByCollector(PointerEventData eventData);

		void PointerDoubleClickByCollector(PointerEventData eventData);

		/// <summary>
		/// Takes no event data, unlike every other forwarded event here.
		/// </summary>
		void LongPressByCollector();

		void PointerEnterByCollector(PointerEventData eventData);

		void PointerExitByCollector(PointerEventData eventData);

		ClickRegulation ClickRegulation { get; }

		float NotDragAllowance { get; }

		bool CanLongPress { get; }

		float LongPressThresholdSeconds { get; }

		bool CanDoubleClick { get; }

		float DoubleClickThresholdSeconds { get; }

		string ObjectName { get; }
	}
}
