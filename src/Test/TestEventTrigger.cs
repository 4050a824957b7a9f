/*
 * Enables double clicks and turns off long presses, so quick second clicks are reported as double
 * clicks.
 */
using UnityEngine;

namespace Belretec.Test
{
	public class TestEventTrigger : Belretec.Common.UI.Input.Single.SingleTouchEventTrigger
	{
		public override bool CanDoubleClick
		{
			get { return true; }
		}

		public override bool CanLongPress
		{
			get { return false; }
		}
	}
}
