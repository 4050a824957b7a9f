/*
 * Logs a line at error level for each click and each double click, so the two cases are easy to
 * tell apart in the console.
 */
using Belretec.Common.UI.Input.Single;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Belretec.Test
{
	public class TestEventResponder : EventResponder 
	{
		protected override void OnPointerClick(PointerEventData eventData)
		{
			Debug.LogError("### click");
		}

		protected override void OnPointerDoubleClick(PointerEventData eventData)
		{
			Debug.LogError("### double click");
		}
	}
}
